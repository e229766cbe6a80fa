/*
 * Keeps the rows of the Type_zapis table editable in a grid: a text box supplies the value for
 * insert and update, and delete asks for a Yes first. Window_Loaded copies the static
 * DBConnection.qrType_zapis into QR. Every refresh goes through dgFill, which sets that shared
 * static query for one fill and then puts QR back. Insert, update and delete each call a
 * DBProcedures method and then refill the grid from QR. ChangeSize sets font sizes from the window
 * size, at construction and on each resize.
 */
using ASP;
using System.Data;
using System.Windows;
using System;
using System.Windows.Media;

namespace WPF
{
    /// <summary>
    /// Логика взаимодействия для Type_Zapis.xaml
    /// </summary>
    public partial class Type_Zapis : Window
    {
        /// <summary>
        /// Base query, empty until Window_Loaded copies it from the static field; searches append a
        /// where clause to it, and every change refills from it.
        /// </summary>
        private string QR = "";
        private DBProcedures procedures = new DBProcedures();
        public Type_Zapis()
        {
            InitializeComponent();
            ChangeSize((int)Width, (int)Height);
        }
        /// <summary>
        /// Type_zapisFill is called on a new DBConnection while the shared static query holds qr,
        /// and the grid then binds to that connection's dtType_zapis view; callers pass QR for the
        /// full list or QR plus a filter.
        /// </summary>
        private void dgFill(string qr)
        {
            DBConnection dbConnection = new DBConnection();
            DBConnection.qrType_zapis = qr;
            dbConnection.Type_zapisFill();
            // Back to the base query, so that a search's filter stays with this fill alone.
            DBConnection.qrType_zapis = QR;
            dgZapis.ItemsSource = dbConnection.dtType_zapis.DefaultView;
            // Hiding the column only affects the display; the handlers still read id_type_zapis
            // from the row behind the selection.
            dgZapis.Columns[0].Visibility = Visibility.Hidden;
        }

        private void BtInsert_Click(object sender, RoutedEventArgs e)
        {
            string codigo = "";
            if (tbTypeZapis.Text == null || tbTypeZapis.Text == "")
            {
                tbTypeZapis.Text = null;
                tbTypeZapis.Background = Brushes.Red;
            }
            else
            {
                System.Data.SqlClient.SqlCommand cmc = new System.Data.SqlClient.SqlCommand("Select Count(*) from [dbo].[Type_zapis]", DBConnection.connection);
                int conteo;
                // The shared static connection stays open only for the count, and the finally
                // closes it even if ExecuteScalar throws.
                DBConnection.connection.Open();
                try
                {
                    conteo = Convert.ToInt32(cmc.ExecuteScalar().ToString());
                }
                finally
                {
                    DBConnection.connection.Close();
                }
                for (int i = 0; i < 10 - (conteo.ToString().Length); i++)
                {
                    codigo += "0";
                }
                codigo += conteo + 1;
                procedures.spType_zapis_insert(tbTypeZapis.Text);
                // Refilling with QR drops any search filter, even when chbFilter is still ticked.
                dgFill(QR);
            }
        }

        private void BtUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (dgZapis.SelectedItems.Count == 0)
                return;
            DataRowView row = (DataRowView)dgZapis.SelectedItems[0];
            procedures.spType_zapis_update(Convert.ToInt32(row["id_type_zapis"]), tbTypeZapis.Text);
            dgFill(QR);
        }

        private void BtDelete_Click(object sender, RoutedEventArgs e)
        {
            if (dgZapis.SelectedItems.Count == 0)
                return;
            // Nothing is deleted unless the user answers Yes, and only the first selected row is
            // removed.
            MessageBoxResult result = MessageBox.Show("Удалить запись?", "Удаление записи", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
            {
                DataRowView row = (DataRowView)dgZapis.SelectedItems[0];
                procedures.spType_zapis_delete(Convert.ToInt32(row["id_type_zapis"]));
                dgFill(QR);
            }
            else
            {
                return;
            }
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
                // Doubling quotes keeps the text inside the SQL literal, so ab'c becomes like
                // '%ab''c%'; QR must end so that where follows it as a separate word.
                s = QR + "where [type_zapis] like '%" + tbSearch.Text.Replace("'", "''") + "%'";
                dgFill(s);
            }
            // Selects a row whose second column equals the search text exactly. It looks in the
            // filtered rows if the filter ran, and otherwise in the rows already shown; with
            // several matches the last one wins, and with none the selection stays as it was.
            foreach (DataRowView dataRowView in dgZapis.ItemsSource)
            {
                if (dataRowView.Row.ItemArray[1].ToString() == tbSearch.Text)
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
            QR = DBConnection.qrType_zapis;
            dgFill(QR);
        }

        /// <summary>
        /// Four font tiers are tried in order, and the first whose inner test passes sets the sizes
        /// and returns. The inner tests use ||, so the smaller dimension decides: 1024×768 and
        /// 1700×800 both get 13, while 1920×1080 fails every inner test and falls through to 30 and
        /// 20.
        /// </summary>
        void ChangeSize(int X, int Y) // user-defined method to change the size
        {
            if (X >= 0 || Y >= 0)
            {
                if (X < 800 || Y < 600)
                {
                    lblTitle.FontSize = 18;
                    lbTypeZapis.FontSize = 10;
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
                    lbTypeZapis.FontSize = 13;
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
                    lbTypeZapis.FontSize = 17;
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
                lbTypeZapis.FontSize = 20;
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
            ChangeSize((int)e.NewSize.Width, (int)e.NewSize.Height);
        }
    }
}
