using System;
using System.Windows.Input;
/// <summary>  
/// This class contains the relay command methods for all the buttons.  
/// </summary>  
namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    /// <summary>  
    ///  Class implements ICommand  
    /// </summary>  
    public class RelayCommand : ICommand
    {
        /// <summary>  
        /// Initializes a new instance of the <see cref="RelayCommand"/> class  
        /// </summary>  
        /// <param name="execute">The Execute</param>  
        public RelayCommand(Action<object> execute)
        {
            // This overload does not null-check execute, so a null action fails only later, when
            // Execute is called.
            this._execute = execute;
        }

        /// <summary>  
        /// Initializes a new instance of the <see cref="RelayCommand"/> class  
        /// </summary>  
        /// <param name="execute">The Execute</param>  
        /// <param name="canExecute">The Can Execute</param>  
        public RelayCommand(Action<object> execute, Func<bool> canExecute)
        {
            // Unlike the one-argument overload, this one rejects a null action at construction.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            this._execute = execute;
            // canExecute may be null; the command is then always enabled.
            this._canExecute = canExecute;
        }

        /// <summary>  
        /// Occurs when changes occur that affect whether or not the command should execute.  
        /// </summary>  
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Handlers are attached only when a canExecute check exists; commands without one
                // never re-query because their state cannot change.
                if (this._canExecute != null)
                {
                    // RequerySuggested is raised by WPF on input and focus changes, so the enabled
                    // state is refreshed without explicit calls.
                    CommandManager.RequerySuggested += value;
                }
            }

            remove
            {
                if (this._canExecute != null)
                {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }

        /// <summary>  
        /// Determines whether this RelayCommand can execute in its current state.  
        /// </summary>  
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to <see langword="null"/> </param> 
        /// <returns>True if this command can be executed; otherwise, false.</returns>  
        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // No check means always executable; the parameter is ignored because the check takes
            // no argument.
            return this._canExecute == null || this._canExecute();
        }

        readonly Action<object> _execute;
        readonly Func<bool> _canExecute;

        /// <summary>  
        /// Defines the method to be called when the command is invoked.  
        /// </summary>  
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to <see langword="null"/></param>  
        public void Execute(object parameter)
        {
            // The parameter goes straight to the action; any exception from the action reaches the
            // caller.
            this._execute(parameter);
        }
    }
}
