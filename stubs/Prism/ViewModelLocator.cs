// Stand-in for Prism's ViewModelLocator: sets a view's DataContext to its view model, XxxView -> XxxViewModel.
using System.Windows;
using Prism.Ioc;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, OnAutoWireViewModelChanged));

        public static bool GetAutoWireViewModel(DependencyObject element)
        {
            return (bool)element.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(DependencyObject element, bool value)
        {
            element.SetValue(AutoWireViewModelProperty, value);
        }

        // The application's container, which builds the view models.
        internal static IContainerProvider Container;

        static void OnAutoWireViewModelChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (Container == null || !(bool)e.NewValue || !(element is FrameworkElement view))
                return;
            string name = view.GetType().FullName;
            // Looks only in the view's own namespace. Prism's default first maps a .Views.
            // namespace to .ViewModels.
            var viewModelType = view.GetType().Assembly.GetType(name + (name.EndsWith("View") ? "Model" : "ViewModel"));
            if (viewModelType != null)
                view.DataContext = Container.Resolve(viewModelType);
        }
    }
}
