/*
 * Hands a command invocation to WRManager.Current.Reject, passing the active document reached
 * through the stored view model.
 */
using Telbeno.Zalsatia.TaskPane.ViewModels;
using System;
using System.Windows.Input;

namespace Telbeno.Zalsatia.TaskPane.Commands
{
    /// <summary>
    /// A command that rejects current suggestion without navigating to other suggestions
    /// </summary>
    public class RejectSuggestion : ICommand
    {
        NavigationViewModel navigationViewModel;

        /// <summary>
        /// The view model must have its doc set before Execute runs, since Execute dereferences it.
        /// </summary>
        public RejectSuggestion(NavigationViewModel navigationViewModel)
        {
            this.navigationViewModel = navigationViewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;


        /// <summary>
        /// The parameter is ignored; the target always comes from ActiveDocument.
        /// </summary>
        public void Execute(object parameter)
        {
            WRManager.Current.Reject(navigationViewModel.doc.Application.ActiveDocument);
        }
    }
}
