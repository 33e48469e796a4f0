using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TalviTra.Commons
{
    /// <summary>
    /// A command that runs an async delegate; code may also await it directly with ExecuteAsync.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Func<object, Task> execute;

        public DelegateCommand(Func<object, Task> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter);
        }

        public Task ExecuteAsync(object parameter = null)
        {
            return execute(parameter);
        }
    }
}
