using System;
using System.Windows.Input;

namespace UndoRedoFramework
{
    /// <summary>
    /// A command that runs an action when its function says it can be executed.
    /// </summary>
    public class SimpleCommand : ICommand
    {
        private readonly Action m_execute;
        private readonly Func<bool> m_canExecute;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="execute">The action to run</param>
        /// <param name="canExecute">Tells whether the action can run</param>
        public SimpleCommand(Action execute, Func<bool> canExecute)
        {
            m_execute = execute;
            m_canExecute = canExecute;
        }

        /// <summary>
        /// Never raised: nothing tells the command when its answer changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Returns the answer of the canExecute function.
        /// </summary>
        public bool CanExecute(Object parameter)
        {
            return m_canExecute();
        }

        /// <summary>
        /// Runs the action.
        /// </summary>
        public void Execute(Object parameter)
        {
            m_execute();
        }
    }
}
