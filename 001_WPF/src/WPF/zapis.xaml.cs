/*
 * Manages the Zapis table in a WPF window. It shows the rows in a grid, fills the doctor, visit
 * type, record type and patient combo boxes from lookup tables, and runs stored procedures to
 * insert, update and delete rows. After each change it reloads the grid. On load, the base query
 * is copied from the static ASP.DBConnection.qrZapis into QR. dgFill swaps in a filtered query for
 * a search, then restores QR. ChangeSize sets font sizes from the window size.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WPF
{
    public partial class Zapis : Window
    {
        /// <summary>
        /// Empty until Window_Loaded. dgFill copies this value back into the static qrZapis after
        /// each fill, so a fill before Loaded would blank the static query.
        /// </summary>
        string QR = "";
        ASP.DBProcedures procedures = new ASP.DBProcedures();
        public Zapis()
        {
            InitializeComponent();
            // Sets font sizes for the window's declared size before any SizeChanged event.
            ChangeSize((int)this.Width, (int)this.Height);
        }
        /// <summary>
        /// Points the static qrZapis at the given query, fills dtZapis on a fresh DBConnection and
        /// binds its DefaultView to the grid.
        /// </summary>
        void dgFill(string qr)
        {
            ASP.DBConnection dBConnection = new ASP.DBConnection();
            ASP.DBConnection.qrZapis = qr;
            dBConnection.ZapisFill();
            // Back to the base query, so that a search's filter stays with this fill alone.
            ASP.DBConnection.qrZapis = QR;
            dgZapis.ItemsSource = dBConnection.dtZapis.DefaultView;
            // Columns 0 and 3 to 6 are hidden by index, so the query's column order must keep them
            // there.
            dgZapis.Columns[0].Visibility = Visibility.Hidden;
            dgZapis.Columns[3].Visibility = Visibility.Hidden;
            dgZapis.Columns[4].Visibility = Visibility.Hidden;
            dgZapis.Columns[5].Visibility = Visibility.Hidden;
            dgZapis.Columns[6].Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Each combo box shows a named column and yields an id column as SelectedValue, which the
        /// handlers convert to int for the procedures.
        /// </summary>
        void cbFill()
        {
            ASP.DBConnection dBConnection = new ASP.DBConnection();
            dBConnection.VrachFill();
            cbVrach.ItemsSource = dBConnection.dtVrach.DefaultView;
            cbVrach.SelectedValuePath = "id_vrach";
            cbVrach.DisplayMemberPath = "Фамилия врача";

            dBConnection.Type_priemFill();
            cbTypePriem.ItemsSource = dBConnection.dtType_priem.DefaultView;
            cbTypePriem.SelectedValuePath = "id_type_priem";
            cbTypePriem.DisplayMemberPath = "Тип приёма";

            dBConnection.Type_zapisFill();
            cbTypeZapis.ItemsSource = dBConnection.dtType_zapis.DefaultView;
            cbTypeZapis.SelectedValuePath = "id_type_zapis";
            cbTypeZapis.DisplayMemberPath = "Тип записи";

            dBConnection.PacientFill();
            cbPacient.ItemsSource = dBConnection.dtPacient.DefaultView;
            cbPacient.SelectedValuePath = "id_pacient";
            cbPacient.DisplayMemberPath = "ФИО пациента";

            // This second VrachFill rebinds cbVrach, so "ФИО врача" is the display column that
            // stays in effect, not "Фамилия врача".
            dBConnection.VrachFill();
            cbVrach.ItemsSource = dBConnection.dtVrach.DefaultView;
            cbVrach.SelectedValuePath = "id_vrach";
            cbVrach.DisplayMemberPath = "ФИО врача";
        }
        private void BtInsert_Click(object sender, RoutedEventArgs e)
        {
            string ID = "";
            int indexVrach = cbVrach.SelectedIndex;
            int indexTypePriem = cbTypePriem.SelectedIndex;
            // If any combo box is unset or the date or time text is empty, the insert stops.
            if (cbPacient.SelectedItem == null || cbVrach.SelectedItem == null || cbTypePriem.SelectedItem == null ||
                    cbTypeZapis.SelectedItem == null || string.IsNullOrEmpty(tbDate.Text) ||
                    string.IsNullOrEmpty(tbTime.Text) || tbDate.Text == null || tbTime.Text == null)
            {
                // On failure, both text boxes are cleared and all six inputs are painted red,
                // whichever of them was missing. Nothing resets them to another colour here.
                tbDate.Text = null;
                tbDate.Background = System.Windows.Media.Brushes.Red;
                tbTime.Text = null;
                tbTime.Background = System.Windows.Media.Brushes.Red;
                cbVrach.Background = System.Windows.Media.Brushes.Red;
                cbTypePriem.Background = System.Windows.Media.Brushes.Red;
                cbTypeZapis.Background = System.Windows.Media.Brushes.Red;
                cbPacient.Background = System.Windows.Media.Brushes.Red;
                return;
            }
            
            SqlCommand getRow = new SqlCommand
               ("Select Count(*) from [dbo].[Zapis]", ASP.DBConnection.connection);
            Int32 countRow;
            // The shared static connection is opened only for the count and closed in finally, so
            // it is left closed even when the query throws.
            ASP.DBConnection.connection.Open();
            try
            {
                countRow = Convert.ToInt32(getRow.ExecuteScalar().ToString());
            }
            finally
            {
                ASP.DBConnection.connection.Close();
            }
            // Pads the row count to ten digits and appends count + 1. With 7 rows, nine zeros are
            // added and ID becomes "00000000008".
            for (int i = 0; i < 10 - countRow.ToString().Length; i++)
            {
                ID += "0";
            }
            ID += countRow + 1;
            // Date and time are passed as the text typed, and the four combo box ids are converted
            // to int.
            procedures.spZapis_insert(tbDate.Text, tbTime.Text, Convert.ToInt32(cbVrach.SelectedValue), Convert.ToInt32(cbTypePriem.SelectedValue),
                Convert.ToInt32(cbPacient.SelectedValue), Convert.ToInt32(cbTypeZapis.SelectedValue));
            // Reloads with the base query, so a filtered view is replaced by all rows.
            dgFill(QR);
        }



        private void BtUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Needs a selected row and all four combo box choices. The date and time text is
            // passed as typed, without an emptiness check here.
            if (dgZapis.SelectedItems.Count == 0 || cbVrach.SelectedItem == null || cbTypePriem.SelectedItem == null ||
                cbPacient.SelectedItem == null || cbTypeZapis.SelectedItem == null)
                return;
            DataRowView row = (DataRowView)dgZapis.SelectedItems[0];
            // Only the first selected row is changed, found by its id_zapis value.
            procedures.spZapis_update(Convert.ToInt32(row["id_zapis"]), tbDate.Text, tbTime.Text, Convert.ToInt32(cbVrach.SelectedValue), Convert.ToInt32(cbTypePriem.SelectedValue),
                Convert.ToInt32(cbPacient.SelectedValue), Convert.ToInt32(cbTypeZapis.SelectedValue));
            dgFill(QR);
        }

        private void BtDelete_Click(object sender, RoutedEventArgs e)
        {
            if (dgZapis.SelectedItems.Count == 0)
                return;
            // The row is deleted only if the user answers Yes.
            MessageBoxResult dialogResult = MessageBox.Show("Удалить запись?", "Удаление записи", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (dialogResult == MessageBoxResult.Yes)
            {
                DataRowView row = (DataRowView)dgZapis.SelectedItems[0];
                procedures.spZapis_delete(Convert.ToInt32(row["id_zapis"]));
                dgFill(QR);
                return;
            }
            else
            {
                return;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The base query must be captured before the first dgFill, which restores the static
            // query from QR.
            QR = ASP.DBConnection.qrZapis;
            dgFill(QR);
            cbFill();
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtSearch_Click(object sender, RoutedEventArgs e)
        {
            if (chbFilter.IsChecked == true)
            {
                // Doubling single quotes keeps the search text inside the SQL literals; for
                // example, O'Neil becomes O''Neil.
                string search = tbSearch.Text.Replace("'", "''");
                string Qr = QR + "where " +
                 "[date_priem] like '%" + search + "%'" +
                  " or " +
                  "[time_priem] like '%" + search + "%'" +
                  " or" +
                  "[name_vrach] like '%" + search + "%'" +
                  " or" +
                  "[fam_vrach] like '%" + search + "%'" +
                  " or" +
                  "[otch_vrach] like '%" + search + "%'" +
                   " or" +
                  "[type_zapis] like '%" + search + "%'" +
                  " or" +
                  "[name_pacient] like '%" + search + "%'" +
                  " or" +
                   "[fam_pacient] like '%" + search + "%'" +
                  " or" +
                  "[otch_pacient] like '%" + search + "%'" +
                  " or" +
                  "[type_priem] like '%" + search + "%'";
                dgFill(Qr);
            }
            // Runs with or without the filter, over the rows now bound. A row is selected when the
            // text of any of columns 1 to 5, hidden ones included, equals the search text exactly,
            // and the last match stays selected.
            foreach (DataRowView row in (DataView)dgZapis.ItemsSource)
            {
                if (row.Row.ItemArray[1].ToString() == tbSearch.Text || row.Row.ItemArray[2].ToString() == tbSearch.Text ||
                    row.Row.ItemArray[3].ToString() == tbSearch.Text || row.Row.ItemArray[4].ToString() == tbSearch.Text ||
                      row.Row.ItemArray[5].ToString() == tbSearch.Text)
                {
                    dgZapis.SelectedItem = row;
                }
            }
        }

        private void ChbFilter_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void ChbFilter_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking the filter puts the unfiltered base query back into the grid.
            dgFill(QR);
        }
        void ChangeSize(int X, int Y)
        {
            // Picks one band and returns. 700x500 or 900x500 lands here since one side is under
            // its limit, while 1024x768 falls through to the middle band.
            if ((X < 800 || Y < 600) && (X >= 0 || Y >= 0))
            {
                // small
                lblTitle.FontSize = 18;
                lbDate.FontSize = 10;
                lbTime.FontSize = 10;
                lbVrach.FontSize = 10;
                lbTypePriem.FontSize = 10;
                lbPacient.FontSize = 10;
                lbTypeZapis.FontSize = 10;
                btInsert.FontSize = 10;
                btDelete.FontSize = 10;
                btUpdate.FontSize = 10;
                btSearch.FontSize = 10;
                btClose.FontSize = 10;
                chbFilter.FontSize = 10;
                return;

            }
            // Any size that is not small, with width below 1280 or height below 1024, lands here.
            // For example, 1280x800 qualifies because its height is under 1024.
            if ((X >= 800 || Y >= 600) && (X < 1280 || Y < 1024))
            {
                // middle

                lblTitle.FontSize = 20;
                lbDate.FontSize = 13;
                lbTime.FontSize = 13;
                lbVrach.FontSize = 13;
                lbTypePriem.FontSize = 13;
                btInsert.FontSize = 13;
                lbPacient.FontSize = 13;
                lbTypeZapis.FontSize = 13;
                btDelete.FontSize = 13;
                btUpdate.FontSize = 13;
                btSearch.FontSize = 13;
                btClose.FontSize = 13;
                chbFilter.FontSize = 13;
                return;
            }
            // Needs width at least 1280 and height at least 1024, for example 1400x1100. At
            // 1920x1080 both tests in the second half fail, so the last band applies.
            if ((X >= 1280 || Y >= 1024) && (X < 1600 || Y < 900))
            {
                // big

                lblTitle.FontSize = 25;
                lbDate.FontSize = 17;
                lbTime.FontSize = 17;
                lbVrach.FontSize = 17;
                lbTypePriem.FontSize = 17;
                lbPacient.FontSize = 17;
                lbTypeZapis.FontSize = 17;
                btInsert.FontSize = 17;
                btDelete.FontSize = 15;
                btUpdate.FontSize = 17;
                btSearch.FontSize = 15;
                btClose.FontSize = 17;
                chbFilter.FontSize = 17;
                return;
            }
            if (X >= 1600 || Y >= 900)
            {
                // very big
                lblTitle.FontSize = 30;
                lbDate.FontSize = 20;
                lbTime.FontSize = 20;
                lbVrach.FontSize = 20;
                lbTypePriem.FontSize = 20;
                lbPacient.FontSize = 20;
                lbTypeZapis.FontSize = 20;
                btInsert.FontSize = 20;
                btDelete.FontSize = 15;
                btUpdate.FontSize = 20;
                btSearch.FontSize = 15;
                btClose.FontSize = 20;
                chbFilter.FontSize = 20;
                return;
            }
        }
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The new size is truncated to int before the bands are compared.
            ChangeSize((int)e.NewSize.Width, (int)e.NewSize.Height);
        }
    }
}
