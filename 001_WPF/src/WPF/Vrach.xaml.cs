/*
 * Edits the rows of the Vrach table: a grid lists them, three text boxes hold the name parts, and
 * the combo box tbSpec offers items from dtSpecial. Window_Loaded_1 captures the static
 * DBConnection.qrVrach as QR, fills the grid, then fills the combo. Insert and update send the
 * three texts with the combo's id_special value to DBProcedures, and every change refills the grid
 * from QR. dgFill sets the static query only for the span of one VrachFill call. Search filters on
 * the three name columns when chbFilter is ticked, then selects an exact match, and fonts follow
 * the window size through ChangeSize.
 */
using ASP;
using System;
using System.Data;
using System.Windows;
using System.Windows.Media;

namespace WPF
{
    /// <summary>
    /// Логика взаимодействия для Vrach.xaml
    /// </summary>
    public partial class Vrach : Window
    {
        /// <summary>
        /// Base query, empty until Window_Loaded_1 runs; it is the source of every refill and the
        /// prefix of every search filter.
        /// </summary>
        private string QR = "";
        private DBProcedures procedures = new DBProcedures();
        public Vrach()
        {
            InitializeComponent();
            ChangeSize((int)Width, (int)Height);
        }
        private void dgFill(string qr)
        {
            DBConnection dbConnection = new DBConnection();
            DBConnection.qrVrach = qr;
            dbConnection.VrachFill();
            // Back to the base query, so that a search's filter stays with this fill alone.
            DBConnection.qrVrach = QR;
            dgZapis.ItemsSource = dbConnection.dtVrach.DefaultView;
            dgZapis.Columns[0].Visibility = Visibility.Hidden;
            // The sixth and seventh columns are hidden as well; like the first, they stay in the
            // row data behind each item.
            dgZapis.Columns[5].Visibility = Visibility.Hidden;
            dgZapis.Columns[6].Visibility = Visibility.Hidden;
        }

        private void BtInsert_Click(object sender, RoutedEventArgs e)
        {
            // If any of the four inputs is missing, all three text boxes are cleared, filled ones
            // included, and all four controls turn red; nothing is inserted.
            if (tbSpec.SelectedItem == null || tbFam.Text == "" || tbName.Text == "" || tbOtch.Text == "" || tbSpec.SelectedItem == null)
            {
                tbName.Text = null;
                tbName.Background = Brushes.Red;

                tbOtch.Text = null;
                tbOtch.Background = Brushes.Red;

                tbSpec.Background = Brushes.Red;

                tbFam.Text = null;
                tbFam.Background = Brushes.Red;

                tbSpec.Background = Brushes.Red;
            }
            else
            {
                string codigo = "";
                System.Data.SqlClient.SqlCommand cmc = new System.Data.SqlClient.SqlCommand("Select Count(*) from [dbo].[Vrach]", ASP.DBConnection.connection);
                int conteo;
                // The shared static connection is open only for the count and is closed in finally
                // even if the query throws.
                ASP.DBConnection.connection.Open();
                try
                {
                    conteo = Convert.ToInt32(cmc.ExecuteScalar().ToString());
                }
                finally
                {
                    ASP.DBConnection.connection.Close();
                }
                for (int i = 0; i < 10 - (conteo.ToString().Length); i++)
                {
                    codigo += "0";
                }
                codigo += conteo + 1;
                // SelectedValue yields id_special because cbFill set SelectedValuePath, and the
                // check above ensures an item is chosen before Convert.ToInt32 runs.
                procedures.spVrach_insert(tbFam.Text, tbName.Text, tbOtch.Text, Convert.ToInt32(tbSpec.SelectedValue));
                dgFill(QR);
            }
        }

        private void BtUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Requires both a selected grid row and a chosen combo item. The name texts are passed
            // as they are, without the emptiness check that insert applies.
            if (dgZapis.SelectedItems.Count == 0 || tbSpec.SelectedItem == null)
                return;
            DataRowView row = (DataRowView)dgZapis.SelectedItems[0];
            procedures.spVrach_update(Convert.ToInt32(row["id_vrach"]), tbFam.Text, tbName.Text, tbOtch.Text, Convert.ToInt32(tbSpec.SelectedValue));
            dgFill(QR);
        }

        private void BtDelete_Click(object sender, RoutedEventArgs e)
        {
            if (dgZapis.SelectedItems.Count == 0)
                return;
            MessageBoxResult result = MessageBox.Show("Удалить запись?", "Удаление записи", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
            {
                DataRowView row = (DataRowView)dgZapis.SelectedItems[0];
                procedures.spVrach_delete(Convert.ToInt32(row["id_vrach"]));
                dgFill(QR);
            }
            else
            {
                return;
            }
        }
        /// <summary>
        /// Binds tbSpec to a fresh dtSpecial view: each item shows the column named in
        /// DisplayMemberPath and gives id_special as its value, which insert and update convert to
        /// int.
        /// </summary>
        private void cbFill()
        {
            DBConnection dbConnection = new DBConnection();
            dbConnection.SpecialFill();
            tbSpec.ItemsSource = dbConnection.dtSpecial.DefaultView;
            tbSpec.SelectedValuePath = "id_special";
            tbSpec.DisplayMemberPath = "Cпециальность";
        }
        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtSearch_Click(object sender, RoutedEventArgs e)
        {
            if (chbFilter.IsChecked == true)
            {
                // Quotes are doubled once and reused in all three LIKE clauses, so ab'c is
                // searched as '%ab''c%'.
                string search = tbSearch.Text.Replace("'", "''");
                string s;
                // A row passes if any one of the three name columns contains the text; the
                // bracketed column names keep each or apart from the next clause.
                s = QR + "where [fam_vrach] like '%" + search + "%' or"
                    + "[name_vrach] like '%" + search + "%' or"
                    + "[otch_vrach] like '%" + search + "%'";

                dgFill(s);
            }
            // Compares columns one to three with the search text and selects a row if any of them
            // matches exactly; the last matching row stays selected.
            foreach (DataRowView dataRowView in dgZapis.ItemsSource)
            {
                if (dataRowView.Row.ItemArray[1].ToString() == tbSearch.Text ||
                    dataRowView.Row.ItemArray[2].ToString() == tbSearch.Text ||
                    dataRowView.Row.ItemArray[3].ToString() == tbSearch.Text)
                {
                    dgZapis.SelectedItem = dataRowView;
                }
            }
        }

        private void ChbFilter_Unchecked(object sender, RoutedEventArgs e)
        {
            dgFill(QR);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Order matters: QR must be set before dgFill, because dgFill restores the static query
        /// from QR, and the combo is filled after the grid.
        /// </summary>
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            QR = DBConnection.qrVrach;
            dgFill(QR);
            cbFill();
        }

        /// <summary>
        /// Tiers are tried in order and the first matching one returns. For example, 1366×768 gets
        /// 13 because its height is below 1024. Reaching the third tier already implies X ≥ 1280
        /// and Y ≥ 1024, so only X &lt; 1600 selects it, and wider windows get 30 and 20.
        /// </summary>
        void ChangeSize(int X, int Y) // user-defined method to change the size
        {
            if (X >= 0 || Y >= 0)
            {
                if (X < 800 || Y < 600)
                {
                    lblTitle.FontSize = 18;
                    lbFam.FontSize = 10;
                    lbName.FontSize = 10;
                    lbOtch.FontSize = 10;
                    lbspec.FontSize = 10;
                    btInsert.FontSize = 10;
                    btDelete.FontSize = 10;
                    btUpdate.FontSize = 10;
                    btSearch.FontSize = 10;
                    btClose.FontSize = 10;
                    chbFilter.FontSize = 10;
                    return;
                }
            }
            if (X >= 800 || Y >= 600)
            {
                if (X < 1280 || Y < 1024)
                {
                    lblTitle.FontSize = 20;
                    lbFam.FontSize = 13;
                    lbName.FontSize = 13;
                    lbOtch.FontSize = 13;
                    lbspec.FontSize = 13;
                    btInsert.FontSize = 13;
                    btDelete.FontSize = 13;
                    btUpdate.FontSize = 13;
                    btSearch.FontSize = 13;
                    btClose.FontSize = 13;
                    chbFilter.FontSize = 13;
                    return;
                }
            }
            if (X >= 1280 || Y >= 1024)
            {
                if (X < 1600 || Y < 900)
                {
                    lblTitle.FontSize = 25;
                    lbFam.FontSize = 17;
                    lbName.FontSize = 17;
                    lbOtch.FontSize = 17;
                    lbspec.FontSize = 17;
                    btInsert.FontSize = 17;
                    btDelete.FontSize = 17;
                    btUpdate.FontSize = 17;
                    btSearch.FontSize = 15;
                    btClose.FontSize = 17;
                    chbFilter.FontSize = 17;
                    return;
                }
            }
            if (X >= 1600 || Y >= 900)
            {
                lblTitle.FontSize = 30;
                lbFam.FontSize = 20;
                lbName.FontSize = 20;
                lbOtch.FontSize = 20;
                lbspec.FontSize = 20;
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
            // Each resize reapplies the tiers, with the new size truncated to int.
            ChangeSize((int)e.NewSize.Width, (int)e.NewSize.Height);
        }
    }
}
