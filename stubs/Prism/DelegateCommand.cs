// Stand-in for Prism's DelegateCommand and DelegateCommand<T>: commands that run a delegate.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        readonly Action execute;

        public DelegateCommand(Action execute)
        {
            this.execute = execute;
        }

        /// <summary>
        /// Handlers are dropped and CanExecute is always true here. Prism takes a canExecute
        /// delegate and raises this event.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }

    public class DelegateCommand<T> : ICommand
    {
        readonly Action<T> execute;

        public DelegateCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute(parameter is T value ? value : default);
        }
    }
}
