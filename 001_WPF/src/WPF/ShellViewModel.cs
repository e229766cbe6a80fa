/*
 * Exposes a fixed greeting string for the shell window to bind to.
 */
using Prism.Mvvm;

namespace WPF
{
    class ShellViewModel: BindableBase
    {
        public string SayHello
        {
            get { return "Hello From ShellViewModel"; }
        }
    }
}
