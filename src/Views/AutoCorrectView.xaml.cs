namespace Telbeno.Zalsatia.TaskPane.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Telbeno.Zalsatia.Diagnostics.Service;
    using Telbeno.Zalsatia.Helper;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.TaskPane.Helpers;
    using Telbeno.Zalsatia.TaskPane.ViewModels;

    /// <summary>
    /// Interaction logic for AutoCorrectView.xaml
    /// </summary>
    public partial class AutoCorrectView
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
        /// <param name="viewModel"> What is viewModel </param>
        public AutoCorrectView(CheckCiteFormatViewModel viewModel)
        {
            // Any failure while building the dialog is only traced, so the window can still open
            // with an empty grid rather than throwing to the caller.
            try
            {
                this.InitializeComponent();

                this._viewModel = viewModel;
                // Runs after the view model is stored, because PrepareUI reads it to bind the
                // grid.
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
                // The base handler is called before DragMove, and DragMove lets the borderless
                // window (WindowStyle None) be moved by dragging anywhere on it.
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
        private void CloseAutoCorrectDialog(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Apply Autocorrect
        /// </summary>
        /// <param name="sender">specifies sender</param>
        /// <param name="e">event</param>
        private void AutoCorrectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                                                         NetInsightResources.CheckCiteFormat,
                                                         NetInsightResources.AutoCorrectSubmitText,
                                                         Telbeno.Zalsatia.Common.OfficeAppType.Word.ToString(),
                                                         null,
                                                         null,
                                                         null,
                                                         null,
                                                         NetInsightResources.AutoCorrectClicked));

                // Both buttons are disabled before the work starts, so a second click cannot run
                // the correction twice or close the dialog while it is still running.
                this.btnAutoCorrect.IsEnabled = false;
                this.btnCancel.IsEnabled = false;

                // The wait cursor is an application-wide override and stays in place until it is
                // set back to null, so every exit path has to clear it.
                Mouse.OverrideCursor = Cursors.Wait;
                // Corrections are applied before the dialog closes; if this throws, the catch
                // clears the cursor, logs and shows the error, and enables both buttons again.
                this._viewModel.AutoCorrectAllExecuted();
                this.CloseAutoCorrectDialog(sender, e);
                Mouse.OverrideCursor = null;
            }
            catch (Exception exception)
            {
                // Cleared here too because an exception skips the reset in the try block.
                Mouse.OverrideCursor = null;
                AddInTrace.WriteException(exception);
                this.btnAutoCorrect.IsEnabled = true;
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
                // The sender is always a TextBlock from the cell template, because only those
                // TextBlocks are wired to this handler.
                TextBlock textBlockSuggestion = (TextBlock)sender;

                // The data context is checked because a row container can carry another context,
                // for example while rows are being recycled.
                if (textBlockSuggestion.DataContext is CitationViewModel)
                {
                    // The caption only shows when there is at least one suggestion, so an empty
                    // list leaves a blank line rather than a label with no text under it.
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

                    // Only the first suggestion is rendered; any further entries in the list are
                    // not shown.
                    if (citationViewModel.SuggestionsForCitation.Count > 0)
                    {
                        MarkupTextConverterHelper.ConvertSuggestion(citationViewModel.SuggestionsForCitation[0], textBlockSuggestion);
                    }
                    else
                    {
                        // The inlines are cleared so a recycled row does not keep showing the
                        // previous citation's suggestion.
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
                // Binds the grid directly to the view model's list, so later changes to that
                // collection show up in the grid as far as the collection raises change
                // notifications.
                this.AutocorrectDataGrid.ItemsSource = this._viewModel.AutoCorrectCitationList;
            }
            catch
            {
                throw;
            }
        }
        #endregion Methods
    }
}
