// Stand-in for Prism's BindableBase: a view model base that raises PropertyChanged.
using System.ComponentModel;

[assembly: System.Windows.Markup.XmlnsDefinition("http://prismlibrary.com/", "Prism")]
[assembly: System.Windows.Markup.XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: System.Windows.Markup.XmlnsDefinition("http://prismlibrary.com/", "Prism.Navigation.Regions")]

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name is required here. Prism defaults it through CallerMemberName and also adds
        /// SetProperty.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
