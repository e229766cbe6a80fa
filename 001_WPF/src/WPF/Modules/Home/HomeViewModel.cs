/*
 * Exposes a fixed greeting string for the home view to bind to.
 */
using Prism.Mvvm;
using System.Linq;

namespace WPF.Modules.Home
{
    class HomeViewModel: BindableBase
    {
        public string SayHello
        {
            get { return "Hello from Home"; }
        }
    }
}
