namespace Telbeno.Zalsatia.TaskPane
{
    using Telbeno.Zalsatia.TaskPane.ViewModels;
    using System;
    using System.Windows.Input;

    public class RejectAndNextSuggestion :ICommand
    {
        NavigationViewModel navigationViewModel;

        public RejectAndNextSuggestion(NavigationViewModel navigationViewModel)
        {
            this.navigationViewModel = navigationViewModel;
        }
        /// <summary>
        /// Always reports the command as available, so this command never disables the bound
        /// button.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Actions to perform when the button is clicked
            WRManager.Current.RakeSetDocumentSelectionEntry(this.navigationViewModel.doc.Application);
            WRManager.Current.RejectGotoNext(this.navigationViewModel.doc.Application.ActiveDocument);
        }


    }
}
