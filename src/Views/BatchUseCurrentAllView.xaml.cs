namespace Telbeno.Zalsatia.TaskPane.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.TaskPane.Helpers;
    using Telbeno.Zalsatia.TaskPane.ViewModels;

    /// <summary>
    /// Interaction logic for BatchUseCurrentAllView.xaml
    /// </summary>
    public partial class BatchUseCurrentAllView
    {
        #region Fields
        /// <summary>
        /// View Model
        /// </summary>
        private CheckCiteFormatViewModel _viewModel;
        #endregion Fields

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel">contains data</param>
        public BatchUseCurrentAllView(CheckCiteFormatViewModel viewModel)
        {
            // Errors during construction are only traced, so the dialog can still be shown with
            // nothing bound.
            try
            {
                this.InitializeComponent();

                this._viewModel = viewModel;
                this.PrepareUI();
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }
        #endregion Constructor

        #region EventHandlers
        /// <summary>
        /// handle the mouse left button down event
        /// </summary>
        /// <param name="sender"> What is sender </param>
        /// <param name="e"> What is e </param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove makes the borderless window movable by dragging its body.
                this.OnMouseLeftButtonDown(e);
                this.DragMove();
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        ///  Close button functionality
        /// </summary>
        /// <param name="sender"> Clicked Object </param>
        /// <param name="e"> parameters </param>
        private void CloseUseCurrentAllDialog(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Apply Autocorrect
        /// </summary>
        /// <param name="sender">What is sender</param>
        /// <param name="e"> What type is e </param>
        private void UseCurrentAllExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Disabled first so the bulk action cannot be started twice or cancelled halfway
                // through.
                this.btnUseCurrentAll.IsEnabled = false;
                this.btnCancel.IsEnabled = false;

                // The message is read before any work starts and is then passed to the refresh
                // step.
                string message = TaskPaneResources.UpdateCitationsMessage;
                Mouse.OverrideCursor = Cursors.Wait;

                // The current citations are accepted first; the refresh afterwards works on the
                // updated state.
                this._viewModel.BatchUseCurrentAllExecuted();

                // The dialog closes before the refresh, so the refresh runs on the caller's view
                // while the wait cursor is still shown.
                this.CloseUseCurrentAllDialog(sender, e);

                // The null argument and the true flag are passed straight to the view model; their
                // meaning is defined there.
                this._viewModel.RefreshCitations(message, true, null);

                Mouse.OverrideCursor = null;
            }
            catch (Exception exception)
            {
                // Resets the global cursor that was set before the failure and lets the user retry
                // or cancel; if the failure came after the close, the dialog is already gone.
                Mouse.OverrideCursor = null;
                AddInTrace.WriteException(exception);
                this.btnUseCurrentAll.IsEnabled = true;
                this.btnCancel.IsEnabled = true;
                MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Update suggestion caption
        /// </summary>
        /// <param name="sender"> What is sender </param>
        /// <param name="e"> What is e </param>
        private void TextBlockSuggestionCaption_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                TextBlock textBlockSuggestion = (TextBlock)sender;

                if (textBlockSuggestion.DataContext is CitationViewModel)
                {
                    // The caption is blank when there are no suggestions, so rows without one show
                    // no label.
                    if (((CitationViewModel)textBlockSuggestion.DataContext).SuggestionsForCitation.Count > 0)
                    {
                        textBlockSuggestion.Text = "Suggestion: ";
                    }
                    else
                    {
                        textBlockSuggestion.Text = string.Empty;
                    }
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Update suggestion
        /// </summary>
        /// <param name="sender"> What is sender </param>
        /// <param name="e"> What is e </param>
        private void TextBlockSuggestion_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                TextBlock textBlockSuggestion = (TextBlock)sender;

                if (textBlockSuggestion.DataContext is CitationViewModel)
                {
                    CitationViewModel citationViewModel = (CitationViewModel)textBlockSuggestion.DataContext;

                    // Only the first suggestion is converted into formatted inlines.
                    if (citationViewModel.SuggestionsForCitation.Count > 0)
                    {
                        MarkupTextConverterHelper.ConvertSuggestion(citationViewModel.SuggestionsForCitation[0], textBlockSuggestion);
                    }
                    else
                    {
                        // Clears leftover inlines from a row that is being reused.
                        textBlockSuggestion.Inlines.Clear();
                    }
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }
        #endregion EventHandelers

        #region Methods
        /// <summary>
        /// Prepare Datagrid Data
        /// </summary>
        public void PrepareUI()
        {
            try
            {
                // The grid shows the batch list, which is separate from the autocorrect list.
                this.BatchUseCurrentAllDataGrid.ItemsSource = this._viewModel.BatchUseCurrentAllCitationList;
            }
            catch
            {
                throw;
            }
        }
        #endregion Methods
    }
}
