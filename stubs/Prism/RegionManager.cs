// Stand-in for Prism's region manager: named ContentControls that show registered or navigated views.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Navigation.Regions
{
    public interface IRegionManager
    {
        IRegionManager RegisterViewWithRegion<TView>(string regionName);
        /// <summary>
        /// There are no overloads with a navigation callback or parameters here, unlike Prism.
        /// </summary>
        void RequestNavigate(string regionName, string source);
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static string GetRegionName(DependencyObject element)
        {
            return (string)element.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject element, string value)
        {
            element.SetValue(RegionNameProperty, value);
        }

        // The application's region manager, which the RegionName property reports new regions to.
        internal static RegionManager Current;

        readonly Container container;
        readonly Dictionary<string, ContentControl> regions = new Dictionary<string, ContentControl>();
        readonly Dictionary<string, Type> registeredViews = new Dictionary<string, Type>();
        readonly Dictionary<(string, Type), object> views = new Dictionary<(string, Type), object>();

        internal RegionManager(Container container)
        {
            this.container = container;
        }

        static void OnRegionNameChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            // Only a ContentControl becomes a region here. Prism's adapters also accept an
            // ItemsControl and a Selector.
            if (Current != null && element is ContentControl control && e.NewValue is string name)
            {
                Current.regions[name] = control;
                if (Current.registeredViews.TryGetValue(name, out Type view))
                    Current.Show(name, view);
            }
        }

        public IRegionManager RegisterViewWithRegion<TView>(string regionName)
        {
            registeredViews[regionName] = typeof(TView);
            if (regions.ContainsKey(regionName))
                Show(regionName, typeof(TView));
            return this;
        }

        /// <summary>
        /// An unknown view name or region makes this call do nothing here. Prism reports a failed
        /// navigation result instead.
        /// </summary>
        public void RequestNavigate(string regionName, string source)
        {
            Type view = container.NavigationTarget(source);
            if (view != null && regions.ContainsKey(regionName))
                Show(regionName, view);
        }

        // A view made for a region once is shown again there, not made anew.
        void Show(string regionName, Type viewType)
        {
            if (!views.TryGetValue((regionName, viewType), out object view))
            {
                view = container.Resolve(viewType);
                views[(regionName, viewType)] = view;
            }
            regions[regionName].Content = view;
        }
    }
}
