/*
 * Wraps an Action as an ICommand that always reports it can run, so Execute only invokes the
 * action and ignores its parameter.
 */
using System;
using System.Windows.Input;

namespace GarsaZa.Command
{
    /// <summary>
    /// A command that can always run and runs its action.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action m_Action;

        public DelegateCommand(Action action)
        {
            m_Action = action;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are not stored because CanExecute never changes, so subscribers are never
            // notified.
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            m_Action();
        }
    }
}
