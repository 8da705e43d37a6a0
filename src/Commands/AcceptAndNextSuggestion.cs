/*
 * Routes a command invocation to WRManager.Current.AcceptGotoNext with the application's active
 * document, ignoring the command parameter.
 */
using Telbeno.Zalsatia.TaskPane.ViewModels;
using System;
using System.Windows.Input;

namespace Telbeno.Zalsatia.TaskPane.Commands
{
    /// <summary>
    /// A command that accepts current suggestion and then navigates to the next suggestion
    /// </summary>
    public class AcceptAndNextSuggestion : ICommand
    {
        NavigationViewModel navigationViewModel;

        public AcceptAndNextSuggestion(NavigationViewModel navigationViewModel)
        {
            this.navigationViewModel = navigationViewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;


        public void Execute(object parameter)
        {
            // Reads Application.ActiveDocument when the command runs rather than passing doc
            // itself, so the call acts on whichever document is active at that moment.
            WRManager.Current.AcceptGotoNext(navigationViewModel.doc.Application.ActiveDocument);
        }
    }
}
