/*
 * Manages the Zapis table in a WPF window. It shows the rows in a grid, fills four combo boxes
 * from lookup tables, and inserts, updates or deletes rows through stored procedures. After each
 * change it reloads the grid. On load, the base query is copied from the static
 * ASP.DBConnection.qrDolj into QR. dgFill swaps in a filtered query for a search, then writes QR
 * back. ChangeSize sets font sizes by window size, and one button opens Word with an empty header
 * table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WPF
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Stays empty until Window_Loaded fills it. Because dgFill writes this value back into the
        /// static qrDolj after every fill, any fill before Loaded would leave the static query
        /// empty.
        /// </summary>
        string QR = "";
        ASP.DBProcedures procedures = new ASP.DBProcedures();
        public MainWindow()
        {
            InitializeComponent();
            // Applies font sizes for the size declared on the window, before any SizeChanged event
            // arrives.
            ChangeSize((int)this.Width, (int)this.Height);
        }
        /// <summary>
        /// Runs the given query by pointing the static qrDolj at it, filling a fresh DBConnection's
        /// dtDolj, and binding that table's DefaultView to the grid.
        /// </summary>
        void dgFill(string qr)
        {
            ASP.DBConnection dBConnection = new ASP.DBConnection();
            ASP.DBConnection.qrDolj = qr;
            dBConnection.DoljFill();
            // Back to the base query, so that a search's filter stays with this fill alone.
            ASP.DBConnection.qrDolj = QR;
            dgDolj.ItemsSource = dBConnection.dtDolj.DefaultView;
            // Columns are hidden by position, so the query must keep the two columns meant to be
            // hidden at indexes 0 and 4.
            dgDolj.Columns[0].Visibility = Visibility.Hidden;
            dgDolj.Columns[4].Visibility = Visibility.Hidden;
        }
        void statisticFill()
        {
            SqlCommand getRow = new SqlCommand("", ASP.DBConnection.connection);
            ASP.DBConnection.connection.Close();
            getRow.CommandText = "SELECT COUNT(*) FROM [dbo].[Dolj]";
            ASP.DBConnection.connection.Open();
            ASP.DBConnection.connection.Close();
        }
        /// <summary>
        /// SelectedValue yields the id_obraz column, which the insert and update handlers convert
        /// to an int. The Образование column is what the user sees.
        /// </summary>
        void cbFill()
        {
            ASP.DBConnection dBConnection = new ASP.DBConnection();
            dBConnection.ObrazFill();
            cbObraz.ItemsSource = dBConnection.dtObraz.DefaultView;
            cbObraz.SelectedValuePath = "id_obraz";
            cbObraz.DisplayMemberPath = "Образование";
                    }
        private void BtInsert_Click(object sender, RoutedEventArgs e)
        {
     
            // Checks run in order and stop at the first empty field, which is painted red. Each
            // field that passes is reset to LightGray, so a field that was red before loses its
            // red once it is filled in.
            if (tbNameDolj.Text == "")
            {
                tbNameDolj.Background = System.Windows.Media.Brushes.Red;
                return;
            }
            else
                tbNameDolj.Background = System.Windows.Media.Brushes.LightGray;
            if (tbZarp.Text == "")
            {
                tbZarp.Background = System.Windows.Media.Brushes.Red;
                return;
            }
            else
                tbZarp.Background = System.Windows.Media.Brushes.LightGray;
            if (tbChasi.Text == "")
            {
                tbChasi.Background = System.Windows.Media.Brushes.Red;
                return;
            }
            else
                tbChasi.Background = System.Windows.Media.Brushes.LightGray;
            // The combo box is painted red when nothing is chosen, but it is not reset here once a
            // value is picked.
            if (cbObraz.SelectedValue == null)
            {
                cbObraz.Background = System.Windows.Media.Brushes.Red;
                return;
            }
            // Both numbers must parse as int and the salary may not be negative. For example,
            // "1500" passes, while "-5" or "15.5" shows the error box and inserts nothing.
            if (!int.TryParse(tbZarp.Text, out int zarp) || zarp < 0 || !int.TryParse(tbChasi.Text, out int chasi))
            {
                MessageBox.Show("Ошибка введенных значений");
                return;
            }
            string ID = "";
            SqlCommand getRow = new SqlCommand
               ("Select Count(*) from [dbo].[Dolj]", ASP.DBConnection.connection);
            Int32 countRow;
            // The shared static connection is open only around the count and is closed in finally,
            // so it is closed again even when the query throws.
            ASP.DBConnection.connection.Open();
            try
            {
                countRow = Convert.ToInt32(getRow.ExecuteScalar().ToString());
            }
            finally
            {
                ASP.DBConnection.connection.Close();
            }
            // Pads the count to ten digits and appends count + 1. With 42 rows, "42" has 2 digits,
            // so eight zeros are added and ID becomes "0000000043".
            for (int i = 0; i < 10 - countRow.ToString().Length; i++)
            {
                ID += "0";
            }
            ID += countRow + 1;
            procedures.spDolj_insert(tbNameDolj.Text, zarp, chasi,Convert.ToInt32(cbObraz.SelectedValue));
            // Reloads the grid with the base query so the new row shows, even if a search filter
            // was active before.
            dgFill(QR); statisticFill();  cbFill();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The base query must be captured before the first dgFill, since dgFill restores the
            // static query from QR.
            QR = ASP.DBConnection.qrDolj;
            dgFill(QR);
            statisticFill();
            cbFill();
        }

        private void BtSearch_Click(object sender, RoutedEventArgs e)
        {
            if (chbFilter.IsChecked == true)
            {
                // Doubling single quotes keeps the search text inside the SQL string literals; for
                // example, O'Neil becomes O''Neil.
                string search = tbSearch.Text.Replace("'", "''");
                string Qr = QR + "where " +
                 "[name_dolj] like '%" + search + "%'" +
                  " or " +
                  "[zarp_dolj] like '%" + search + "%'" +
                  " or" +
                  "[chasi_dolj] like '%" + search + "%'" +
                  " or" +
                  "[obraz] like '%" + search + "%'" ;
                dgFill(Qr);
            }
            // Runs whether or not the filter is on, over the rows now bound to the grid. Any row
            // whose column 1 or 2 text equals the search text exactly is selected, and with
            // several matches the last one stays selected.
            foreach (DataRowView row in (DataView)dgDolj.ItemsSource)
            {
                if (row.Row.ItemArray[1].ToString() == tbSearch.Text || row.Row.ItemArray[2].ToString() == tbSearch.Text)
                {
                    dgDolj.SelectedItem = row;
                }
            }
        }

        private void ChbFilter_Unloaded(object sender, RoutedEventArgs e)
        {
            // Puts the unfiltered base query back into the grid.
            dgFill(QR);
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtUpdate_Click(object sender, RoutedEventArgs e)
        {
     
            if (tbNameDolj.Text == "")
            {
                tbNameDolj.Background = System.Windows.Media.Brushes.Red;
                return;
            }
            else
                tbNameDolj.Background = System.Windows.Media.Brushes.LightGray;
            if (tbZarp.Text == "")
            {
                tbZarp.Background = System.Windows.Media.Brushes.Red;
                return;
            }
            else
                tbZarp.Background = System.Windows.Media.Brushes.LightGray;
            if (tbChasi.Text == "")
            {
                tbChasi.Background = System.Windows.Media.Brushes.Red;
                return;
            }
            else
                tbChasi.Background = System.Windows.Media.Brushes.LightGray;
            if (cbObraz.SelectedValue == null)
            {
                cbObraz.Background = System.Windows.Media.Brushes.Red;
                return;
            }
            if (!int.TryParse(tbZarp.Text, out int zarp) || !int.TryParse(tbChasi.Text, out int chasi))
            {
                MessageBox.Show("Ошибка введенных значений");
                return;
            }
            // The selection is checked only after the field checks, so with no row picked the
            // fields can still be painted but nothing is updated.
            if (dgDolj.SelectedItems.Count == 0)
                return;
            // Only the first selected row is changed, identified by its id_dolj value.
            DataRowView row = (DataRowView)dgDolj.SelectedItems[0];
            procedures.spDolj_update(Convert.ToInt32(row["id_dolj"]), tbNameDolj.Text, zarp, chasi, Convert.ToInt32(cbObraz.SelectedValue));
            dgFill(QR); statisticFill();
        }

        private void BtDelete_Click(object sender, RoutedEventArgs e)
        {
            if (dgDolj.SelectedItems.Count == 0)
                return;
            // Nothing is deleted unless the user answers Yes.
            MessageBoxResult dialogResult = MessageBox.Show("Удалить запись?", "Удаление записи", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (dialogResult == MessageBoxResult.Yes)
            {
                DataRowView row = (DataRowView)dgDolj.SelectedItems[0];
                procedures.spDolj_delete(Convert.ToInt32(row["id_dolj"]));
                dgFill(QR); statisticFill();
                return;
            }
            else
            {
                return;
            }    
        }
        void ChangeSize(int X, int Y)
        {
            // Picks one band and returns. 700x500 or 900x500 lands here because either side is
            // below its limit; 1024x768 and 1280x800 fail this test and fall to the middle band.
            if ((X < 800 || Y < 600) && (X >= 0 || Y >= 0))
            {
                // small
                lblTitle.FontSize = 18;
                lbNameDolj.FontSize = 10;
                lbZarpDolj.FontSize = 10;
                lbChasi.FontSize = 10;
                lbIDObraz.FontSize = 10;
                btInsert.FontSize = 10;
                btDelete.FontSize = 10;
                btUpdate.FontSize = 10;
                btSearch.FontSize = 10;
                btClose.FontSize = 10;
                chbFilter.FontSize = 10;
                return;

            }
            if ((X >= 800 || Y >= 600) && (X < 1280 || Y < 1024))
            {
                // middle

                lblTitle.FontSize = 20;
                lbNameDolj.FontSize = 13;
                lbZarpDolj.FontSize = 13;
                lbChasi.FontSize = 13;
                lbIDObraz.FontSize = 13;
                btInsert.FontSize = 13;
                btDelete.FontSize = 13;
                btUpdate.FontSize = 13;
                btSearch.FontSize = 13;
                btClose.FontSize = 13;
                chbFilter.FontSize = 13;
                return;
            }
            // Reached only when width is at least 1280 and height at least 1024, for example
            // 1400x1100. At 1920x1080 both tests in this condition's second half fail, so the last
            // band is used.
            if ((X >= 1280 || Y >= 1024) && (X < 1600 || Y < 900))
            {
                // big

                lblTitle.FontSize = 25;
                lbNameDolj.FontSize = 17;
                lbZarpDolj.FontSize = 17;
                lbChasi.FontSize = 17;
                lbIDObraz.FontSize = 17;
                btInsert.FontSize = 17;
                btDelete.FontSize = 17;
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
                lbNameDolj.FontSize = 20;
                lbZarpDolj.FontSize = 20;
                lbChasi.FontSize = 20;
                lbIDObraz.FontSize = 20;
                btInsert.FontSize = 20;
                btDelete.FontSize = 20;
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

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Starts Word through COM interop.
            var wordApp = new Microsoft.Office.Interop.Word.Application();
            object missing = System.Reflection.Missing.Value;
            // Missing.Value stands for each optional argument of Documents.Add.
            wordApp.Documents.Add(ref missing, ref missing, ref missing, ref missing);
            var document = wordApp.ActiveDocument;
            var range = wordApp.Selection.Range;
            // Adds a table with one row and seven columns at the selection. Tables[1] below refers
            // to it, since Word collections count from 1.
            document.Tables.Add(range, 1, 7);
            // Вставляем текст
            document.Tables[1].Cell(1, 1).Range.Text = "Имя";
            document.Tables[1].Cell(1, 2).Range.Text = "Фамилия";
            document.Tables[1].Cell(1, 3).Range.Text = "Отчество";
            document.Tables[1].Cell(1, 4).Range.Text = "Паспорт";
            document.Tables[1].Cell(1, 5).Range.Text = "Карта";
            document.Tables[1].Cell(1, 6).Range.Text = "Почта";
            document.Tables[1].Cell(1, 7).Range.Text = "Телефон";

            // Word is shown only after the header cells are filled.
            wordApp.Visible = true;
        }
    }
}
