using System.Windows.Controls;

namespace WPF.Modules.LeftMenu
{
    /// <summary>
    /// Логика взаимодействия для LeftMenuView.xaml
    /// </summary>
    public partial class LeftMenuView : UserControl
    {
        public LeftMenuView()
        {
            InitializeComponent();
        }
    }
}
