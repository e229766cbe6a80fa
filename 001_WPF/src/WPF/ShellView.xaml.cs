/*
 * Main window; its title is set in code after InitializeComponent, replacing any title the markup
 * assigns.
 */
using System.Windows;

namespace WPF
{
    /// <summary>
    /// Логика взаимодействия для ShellView.xaml
    /// </summary>
    public partial class ShellView : Window
    {
        public ShellView()
        {
            InitializeComponent();
            this.Title = "Norlania Prof Trader Desktop. Pre beta: 1.0.2";
        }
    }
}
