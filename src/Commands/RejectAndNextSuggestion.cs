/*
 * Sends a command invocation to WRManager.Current.RejectGotoNext with the application's active
 * document; the command parameter is not used.
 */
using Telbeno.Zalsatia.TaskPane.ViewModels;
using System;
using System.Windows.Input;

namespace Telbeno.Zalsatia.TaskPane.Commands
{
    /// <summary>
    /// A command that rejects current suggestion and goes to next suggestion
    /// </summary>
    public class RejectAndNextSuggestion : ICommand
    {
        NavigationViewModel navigationViewModel;

        public RejectAndNextSuggestion(NavigationViewModel navigationViewModel)
        {
            this.navigationViewModel = navigationViewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Nothing in this class raises this event, which fits CanExecute always returning true.
        /// </summary>
        public event EventHandler CanExecuteChanged;


        public void Execute(object parameter)
        {
            // The view model only supplies the route to the application; the active document is
            // read when the command runs.
            WRManager.Current.RejectGotoNext(navigationViewModel.doc.Application.ActiveDocument);
        }
    }
}
