using System.Windows.Controls;

namespace WPF.Modules.OrderBook
{
    /// <summary>
    /// Логика взаимодействия для OrderBookView.xaml
    /// </summary>
    public partial class OrderBookView : UserControl
    {
        public OrderBookView()
        {
            InitializeComponent();
        }
    }
}
