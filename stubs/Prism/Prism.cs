// Stand-in for the members of the Prism library (Microsoft.Practices.Prism) that the OPC UA client (038, 039) calls:
// DelegateCommand<T>, a command that runs a delegate, and the AddRange extension of collections.
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Microsoft.Practices.Prism
{
    public static class CollectionExtensions
    {
        public static ICollection<T> AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items) collection.Add(item);
            return collection;
        }
    }
}

namespace Microsoft.Practices.Prism.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(T parameter) { return canExecute == null || canExecute(parameter); }
        public void Execute(T parameter) { execute(parameter); }
        public void RaiseCanExecuteChanged() { if (CanExecuteChanged != null) CanExecuteChanged(this, EventArgs.Empty); }
        bool ICommand.CanExecute(object parameter) { return CanExecute((T)parameter); }
        void ICommand.Execute(object parameter) { Execute((T)parameter); }
    }
}
