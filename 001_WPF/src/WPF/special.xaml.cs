/*
 * Speciality window: one name field, a grid filled through DBConnection.SpecialFill, and insert,
 * update and delete through a single DBProcedures instance kept for the window's lifetime.
 * Window_Loaded copies the static base query DBConnection.qrSpecial into QR before the first fill.
 * dgFill applies any query for one fill only and then restores QR. Search filters by name when the
 * checkbox is on and then selects an exact match, and ChangeSize sets font sizes from the window
 * size.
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
    /// Логика взаимодействия для Special.xaml
    /// </summary>
    public partial class Special : Window
    {
        /// <summary>
        /// Base query from DBConnection.qrSpecial. Refreshes and name filters are built from it.
        /// </summary>
        private string QR = "";
        /// <summary>
        /// One instance is shared by insert, update and delete instead of being created per click.
        /// </summary>
        private DBProcedures procedures = new DBProcedures();

        public Special()
        {
            InitializeComponent();

            ChangeSize((int)this.Width, (int)this.Height);
        }

        /// <summary>
        /// SpecialFill reads the static qrSpecial, so the query is set first, and the grid then
        /// binds to the refilled dtSpecial. Only column 0 is hidden, so the result needs at least
        /// one column.
        /// </summary>
        private void dgFill(string qr)
        {
            DBConnection dBConnection = new DBConnection();
            DBConnection.qrSpecial = qr;
            dBConnection.SpecialFill();
            // Back to the base query, so that a search's filter stays with this fill alone.
            DBConnection.qrSpecial = QR;
            dgZapis.ItemsSource = dBConnection.dtSpecial.DefaultView;
            //скрываем столбец идентификатора
            dgZapis.Columns[0].Visibility = System.Windows.Visibility.Collapsed;
        }

        private void BtInsert_Click(object sender, RoutedEventArgs e)
        {
            string b = "";

            // An empty name clears the box, paints it red, and inserts nothing.
            if (tbSpecial.Text == null || tbSpecial.Text == "")
            {
                tbSpecial.Text = null;
                tbSpecial.Background = Brushes.Red;
                return;
            }

            SqlCommand count = new SqlCommand("Select Count(*) from [dbo].[Special]", DBConnection.connection);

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
            // Only the name is sent. The reload with QR drops any active filter.
            procedures.spSpecial_insert(tbSpecial.Text);
            dgFill(QR);
        }

        private void BtUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Without a selected row nothing happens. Otherwise the first selected row's
            // id_special gets the box's current text as its new name.
            if (dgZapis.SelectedItems.Count == 0)
                return;
            DataRowView dataRow = (DataRowView)dgZapis.SelectedItems[0];
            procedures.spSpecial_update(Convert.ToInt32(dataRow["id_special"]), tbSpecial.Text);
            dgFill(QR);
        }

        private void BtDelete_Click(object sender, RoutedEventArgs e)
        {
            // Only the first selected row is deleted, after the user confirms.
            if (dgZapis.SelectedItems.Count == 0)
                return;
            if (System.Windows.MessageBox.Show("Удалить запись?", "Удаление записи", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.Yes)
            {
                DataRowView dataRow = (DataRowView)dgZapis.SelectedItems[0];

                procedures.spSpecial_delete(Convert.ToInt32(dataRow["id_special"]));
                dgFill(QR);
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
                // Quotes are doubled so the text stays inside the LIKE literal; a'b becomes
                // '%a''b%'.
                string search = tbSearch.Text.Replace("'", "''");
                string qr = QR + $"where [name_special] like '%{search}%'";
                dgFill(qr);
            }

            // Selects the last row whose column 1 equals the text exactly, whether or not the grid
            // was just filtered.
            foreach (DataRowView item in dgZapis.ItemsSource)
            {
                if (item.Row.ItemArray[1].ToString() == tbSearch.Text)
                {

                    dgZapis.SelectedItem = item;
                }
            }
        }

        private void ChbFilter_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking the filter shows all rows again.
            dgFill(QR);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // QR must be captured before dgFill, because dgFill writes it back into the static
            // field.
            QR = DBConnection.qrSpecial;
            dgFill(QR);
        }

        private void ChangeSize(int X, int Y)
        {
            // Example: 700x500 is under both limits, so it gets 10-point text and an 18-point
            // title.
            if ((X >= 0 || Y >= 0) && (X < 800 || Y < 600))
            {
                lblTitle.FontSize = 18;
                lbSpecial.FontSize = 10;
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
                lbSpecial.FontSize = 13;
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
                lbSpecial.FontSize = 17;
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
                lbSpecial.FontSize = 20;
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
            // Each resize re-runs the band choice with the new truncated size.
            ChangeSize((int)e.NewSize.Width, (int)e.NewSize.Height);
        }
    }
}
