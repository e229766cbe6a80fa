/*
 * Edits the rows of the Type_priem table through a grid and one text box, on the same pattern as
 * Type_Zapis. Window_Loaded saves the static ASP.DBConnection.qrType_priem as QR, and dgFill runs
 * a given query by setting that static field for one Type_priemFill call before restoring QR.
 * Insert, update and delete each call a DBProcedures method and refill from QR. Searching either
 * refills with a LIKE filter or only selects a matching row, and ChangeSize scales fonts with the
 * window.
 */
using System.Data;
using System.Windows;
using System;
using System.Windows.Media;

namespace WPF
{
    /// <summary>
    /// Логика взаимодействия для Type_priem.xaml
    /// </summary>
    public partial class Type_priem : Window
    {
        /// <summary>
        /// Unfiltered base query; it is read from the static field on load and used to restore that
        /// field after every fill.
        /// </summary>
        private string QR = "";
        private ASP.DBProcedures procedures = new ASP.DBProcedures();
        public Type_priem()
        {
            InitializeComponent();
            ChangeSize((int)Width, (int)Height);
        }
        private void dgFill(string qr)
        {
            ASP.DBConnection dbConnection = new ASP.DBConnection();
            ASP.DBConnection.qrType_priem = qr;
            dbConnection.Type_priemFill();
            // Back to the base query, so that a search's filter stays with this fill alone.
            ASP.DBConnection.qrType_priem = QR;
            // The grid rebinds to the fresh dtType_priem of this call's own DBConnection, so each
            // fill replaces the whole list.
            dgZapis.ItemsSource = dbConnection.dtType_priem.DefaultView;
            dgZapis.Columns[0].Visibility = Visibility.Hidden;
        }

        private void BtInsert_Click(object sender, RoutedEventArgs e)
        {
            // Only an exact empty string is rejected: the entry is kept, the box turns red, and
            // nothing is inserted.
            if (tbTypepriem.Text == "")
            {
                tbTypepriem.Background = Brushes.Red;
            }
            else
            {
                string codigo = "";
                System.Data.SqlClient.SqlCommand cmc = new System.Data.SqlClient.SqlCommand("Select Count(*) from [dbo].[Type_priem]", ASP.DBConnection.connection);
                int conteo;
                ASP.DBConnection.connection.Open();
                try
                {
                    conteo = Convert.ToInt32(cmc.ExecuteScalar().ToString());
                }
                finally
                {
                    // Closing in finally keeps the shared static connection closed even when the
                    // count throws.
                    ASP.DBConnection.connection.Close();
                }
                for (int i = 0; i < 10 - (conteo.ToString().Length); i++)
                {
                    codigo += "0";
                }
                codigo += conteo + 1;
                procedures.spType_priem_insert(tbTypepriem.Text);
                dgFill(QR);
            }
        }

        private void BtDelete_Click(object sender, RoutedEventArgs e)
        {
            if (dgZapis.SelectedItems.Count == 0)
                return;
            // The Yes/No prompt guards the delete; answering No leaves the table and the grid
            // untouched.
            MessageBoxResult result = MessageBox.Show("Удалить запись?", "Удаление записи", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
            {
                DataRowView row = (DataRowView)dgZapis.SelectedItems[0];
                procedures.spType_priem_delete(Convert.ToInt32(row["id_type_priem"]));
                dgFill(QR);
            }
            else
            {
                return;
            }
        }

        private void BtUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (dgZapis.SelectedItems.Count == 0)
                return;
            DataRowView row = (DataRowView)dgZapis.SelectedItems[0];
            // The first selected row's id_type_priem and the current text go to the update
            // procedure; an empty text is passed as it is.
            procedures.spType_priem_update(Convert.ToInt32(row["id_type_priem"]), tbTypepriem.Text);
            dgFill(QR);
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtSearch_Click(object sender, RoutedEventArgs e)
        {
            if (chbFilter.IsChecked == true)
            {
                string s;
                // With the filter ticked, the list is reloaded as QR + where [type_priem] like
                // '%text%', with quotes doubled so that ab'c stays one literal.
                s = QR + "where [type_priem] like '%" + tbSearch.Text.Replace("'", "''") + "%'";
                dgFill(s);
            }
            // An exact match on the second column selects the row, and later matches overwrite
            // earlier ones; this also runs without the filter, over the rows already shown.
            foreach (DataRowView dataRowView in dgZapis.ItemsSource)
            {
                if (dataRowView.Row.ItemArray[1].ToString() == tbSearch.Text)
                {
                    dgZapis.SelectedItem = dataRowView;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            QR = ASP.DBConnection.qrType_priem;
            dgFill(QR);
        }

        /// <summary>
        /// Unticking reloads the unfiltered list.
        /// </summary>
        private void ChbFilter_Unchecked(object sender, RoutedEventArgs e)
        {
            dgFill(QR);
        }

        /// <summary>
        /// Tier order decides the sizes: 640×480 gets 18/10, and 1366×768 gets 13 because its
        /// height is under 1024. Only sizes at least 1600 wide and 1024 high reach the last tier,
        /// where the search button grows to 25.
        /// </summary>
        void ChangeSize(int X, int Y) // user-defined method to change the size
        {
            if (X >= 0 || Y >= 0)
            {
                if (X < 800 || Y < 600)
                {
                    lblTitle.FontSize = 18;
                    lbtypePriem.FontSize = 10;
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
                    lbtypePriem.FontSize = 13;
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
                    lbtypePriem.FontSize = 17;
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
                lbtypePriem.FontSize = 20;
                btInsert.FontSize = 20;
                btDelete.FontSize = 20;
                btUpdate.FontSize = 20;
                btSearch.FontSize = 25;
                btClose.FontSize = 20;
                chbFilter.FontSize = 20;
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every resize reapplies the tiers, with the new size truncated to int.
            ChangeSize((int)e.NewSize.Width, (int)e.NewSize.Height);
        }
    }
}
