/*
 * Exposes a fixed greeting string for the test view to bind to.
 */
using Prism.Mvvm;
using System.Linq;

namespace WPF.Modules.Test
{
    class TestViewModel: BindableBase
    {
        public string SayHello 
        {
            get { return "Hello from TestViewModel Binding Mechanism"; }
        }
    }
}
