/*
 * Employee window: dgZapis shows rows from DBConnection.SotrFill, and a position combo box filled
 * from DoljFill supplies the position id that insert and update send to DBProcedures.
 * Window_Loaded copies the static base query DBConnection.qrSotr into QR, fills the grid, and then
 * fills the combo. Each refresh goes through dgFill, which applies a query for one fill and then
 * restores QR. Search filters by LIKE when the checkbox is on and then selects an exact match.
 * ChangeSize sets font sizes from the window size.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data;
using ASP;
using System.Data.SqlClient;

namespace WPF
{
    /// <summary>
    /// Логика взаимодействия для Sotr.xaml
    /// </summary>
    public partial class Sotr : Window
    {
        /// <summary>
        /// Base query captured in Window_Loaded. dgFill writes it back into DBConnection.qrSotr
        /// after every fill.
        /// </summary>
        private string QR = "";
        public Sotr()
        {
            InitializeComponent();

            ChangeSize((int)this.Width, (int)this.Height);
        }

        /// <summary>
        /// SotrFill reads the static qrSotr, so the query is set before the call, and the grid is
        /// bound to the refilled dtSotr.
        /// </summary>
        private void dgFill(string qr)
        {
            DBConnection dBConnection = new DBConnection();
            DBConnection.qrSotr = qr;
            dBConnection.SotrFill();
            // Back to the base query, so that a search's filter stays with this fill alone.
            DBConnection.qrSotr = QR;
            dgZapis.ItemsSource = dBConnection.dtSotr.DefaultView;
            //скрываем столбцы
            dgZapis.Columns[0].Visibility = System.Windows.Visibility.Collapsed;
            // Hidden by index, so the result needs at least five columns. Column 4 is still
            // compared by the search loop even though it is not shown.
            dgZapis.Columns[4].Visibility = System.Windows.Visibility.Collapsed;

        }

        private void BtInsert_Click(object sender, RoutedEventArgs e)
        {
            // Surname, name, patronymic and a chosen position are all required. On failure, only
            // the three text fields are cleared and painted red, and the combo keeps its value.
            if (cbDolj.SelectedItem == null || string.IsNullOrEmpty(tbFam.Text) || string.IsNullOrEmpty(tbNameSotr.Text) || string.IsNullOrEmpty(cbOtch.Text))
            {
                tbFam.Text = null;
                tbFam.Background = Brushes.Red;
                tbNameSotr.Text = null;
                tbNameSotr.Background = Brushes.Red;
                cbOtch.Background = Brushes.Red;
                cbOtch.Text = null;
                return;
            }

            DBProcedures dBProcedures = new DBProcedures();

            string b = "";

            SqlCommand count = new SqlCommand("Select Count(*) from [dbo].[Sotr]", DBConnection.connection);

            int id;
            DBConnection.connection.Open();
            try
            {
                id = Convert.ToInt32(count.ExecuteScalar().ToString());
            }
            finally
            {
                DBConnection.connection.Close();
            }

            for (int i = 0; i < 10 - id.ToString().Length; i++)
            {
                b += '0';
            }

            b += (id + 1);
            // SelectedValue is the row's id_dolj because of the SelectedValuePath set in cbFill.
            dBProcedures.spSotr_insert(tbFam.Text, tbNameSotr.Text, cbOtch.Text, Convert.ToInt32(cbDolj.SelectedValue));

            dgFill(QR);
        }

        private void BtUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Update silently does nothing unless both a grid row and a position are selected.
            if (dgZapis.SelectedItems.Count == 0 || cbDolj.SelectedItem == null)
                return;
            DBProcedures procedures = new DBProcedures();
            DataRowView dataRow = (DataRowView)dgZapis.SelectedItems[0];

            // Uses the first selected row's id_sotr together with the current field and combo
            // values.
            procedures.spsotr_update(Convert.ToInt32(dataRow["id_sotr"]), tbFam.Text, tbNameSotr.Text, cbOtch.Text, Convert.ToInt32(cbDolj.SelectedValue));
            dgFill(QR);
        }

        private void BtDelete_Click(object sender, RoutedEventArgs e)
        {
            // Only the first selected row is deleted, after a Yes answer.
            if (dgZapis.SelectedItems.Count == 0)
                return;
            if (System.Windows.MessageBox.Show("Удалить запись?", "Удаление записи", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.Yes)
            {
                DataRowView dataRow = (DataRowView)dgZapis.SelectedItems[0];

                DBProcedures dBProcedures = new DBProcedures();

                dBProcedures.spSotr_delete(Convert.ToInt32(dataRow["id_sotr"]));
                dgFill(QR);
            }
        }

        private void BtSearch_Click(object sender, RoutedEventArgs e)
        {

            if (chbFilter.IsChecked == true)
            {
                // Doubling single quotes keeps the typed text inside the quoted LIKE patterns.
                string search = tbSearch.Text.Replace("'", "''");
                // Matches on surname, name, patronymic or position name, so typing a position
                // lists everyone who holds it.
                string qr = QR + $"where [fam_sotr] like '%{search}%' or [name_sotr] like '%{search}%' or" +
                    $"[otch_sotr] like '%{search}%' or[name_dolj] like '%{search}%'";
                dgFill(qr);
            }

            // Selects the last row whose column 1, 2, 3 or 4 equals the text exactly. With the
            // filter off, this is the only effect of the button.
            foreach (DataRowView item in dgZapis.ItemsSource)
            {
                if (item.Row.ItemArray[1].ToString() == tbSearch.Text || item.Row.ItemArray[2].ToString() == tbSearch.Text
                    || item.Row.ItemArray[3].ToString() == tbSearch.Text || item.Row.ItemArray[4].ToString() == tbSearch.Text)
                {
                    dgZapis.SelectedItem = item;
                }
            }
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ChbFilter_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking reloads the unfiltered base query.
            dgFill(QR);
        }

        /// <summary>
        /// Binds the combo to the position table. It shows the column titled "Название должности"
        /// and yields id_dolj as the selected value.
        /// </summary>
        private void cbFill()
        {
            DBConnection dBConnection = new DBConnection();
            dBConnection.DoljFill();
            cbDolj.ItemsSource = dBConnection.dtDolj.DefaultView;
            cbDolj.SelectedValuePath = "id_dolj";
            cbDolj.DisplayMemberPath = "Название должности";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            QR = DBConnection.qrSotr;
            // The grid is filled before the combo. Both fills happen after QR is captured, so
            // dgFill restores the right query.
            dgFill(QR);
            cbFill();
        }

        private void ChangeSize(int X, int Y)
        {
            // Example: 1920x1080 fails the first two bands and passes the third, because 1080 <
            // 900 is false but 1920 < 1600 is also false. That makes the whole AND false, so the
            // last band applies: 20-point text and a 30-point title.
            if ((X >= 0 || Y >= 0) && (X < 800 || Y < 600))
            {
                lblTitle.FontSize = 18;
                lbFam.FontSize = 10;
                lbNameSotr.FontSize = 10;
                lbOtch.FontSize = 10;
                lbDolj.FontSize = 10;
                btInsert.FontSize = 10;
                btDelete.FontSize = 10;
                btUpdate.FontSize = 10;
                btSearch.FontSize = 10;
                btClose.FontSize = 10;
                chbFilter.FontSize = 10;
            }
            else if ((X >= 800 || Y >= 600) && (X < 1280 || Y < 1024))
            {
                lblTitle.FontSize = 20;
                lbFam.FontSize = 13;
                lbNameSotr.FontSize = 13;
                lbOtch.FontSize = 13;
                lbDolj.FontSize = 13;
                btInsert.FontSize = 13;
                btDelete.FontSize = 13;
                btUpdate.FontSize = 13;
                btSearch.FontSize = 13;
                btClose.FontSize = 13;
                chbFilter.FontSize = 13;
            }
            else if ((X >= 1280 || Y >= 1024) && (X < 1600 || Y < 900))
            {
                lblTitle.FontSize = 25;
                lbFam.FontSize = 17;
                lbNameSotr.FontSize = 17;
                lbOtch.FontSize = 17;
                lbDolj.FontSize = 17;
                btInsert.FontSize = 17;
                btDelete.FontSize = 17;
                btUpdate.FontSize = 17;
                btSearch.FontSize = 15;
                btClose.FontSize = 17;
                chbFilter.FontSize = 17;
            }
            else if (X >= 1600 || Y >= 900)
            {
                lblTitle.FontSize = 30;
                lbFam.FontSize = 20;
                lbNameSotr.FontSize = 20;
                lbOtch.FontSize = 20;
                lbDolj.FontSize = 20;
                btInsert.FontSize = 20;
                btDelete.FontSize = 20;
                btUpdate.FontSize = 20;
                btSearch.FontSize = 15;
                btClose.FontSize = 20;
                chbFilter.FontSize = 20;
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Width and height are truncated to int before a band is chosen.
            ChangeSize((int)e.NewSize.Width, (int)e.NewSize.Height);
        }
    }
}
