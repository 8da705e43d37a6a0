/*
 * Shows a citation inside a chunk of surrounding document text and lets the user move its begin
 * and end points by re-selecting characters in a text box. A lazily built EditCiteBoundaryClass
 * supplies the chunk and the current citation offsets. PrepareUI copies that text to the view
 * model and highlights the citation. Show more text widens the chunk and runs PrepareUI again.
 * Submit checks the selection length, queues the commit on the UI dispatcher behind a modal
 * progress dialog, and then either closes this window or shows a mapped error with a highlighted
 * border.
 */
using Dakota.AbstractDocLibrary;
using Dakota.ClientFunctionality;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.TaskPane.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using static Telbeno.Zalsatia.Common.Extensions;

namespace Telbeno.Zalsatia.TaskPane.Views
{
    ///<Summary>
    /// Interaction Logic for ChangeBeginEndPointCitationView.xaml
    ///</Summary>
    public partial class ChangeBeginEndPointCitationView
    {
        private CheckCiteFormatViewModel _viewModel;

        /// <summary>
        /// Static, so every instance shares these offsets; they size the first chunk, and each Show
        /// more text click passes the same values to IncreaseRange.
        /// </summary>
        private static int _leftOffset = 50;
        private static int _rightOffset = 50;

        /// <summary>
        /// Backing field for the error flag that is set together with the warning text's
        /// visibility.
        /// </summary>
        private Visibility showInvalidCitationErrorMessage = Visibility.Collapsed;
        public Visibility ShowInvalidCitationErrorMessage
        {
            get
            {
                return showInvalidCitationErrorMessage;
            }
            set
            {
                showInvalidCitationErrorMessage = value;
            }
        }

        private string _citeBookmark = string.Empty;

        private EditCiteBoundaryClass _editCiteBoundary;
        public EditCiteBoundaryClass EditCiteBoundary
        {
            get
            {
                // Built on first access from the view model, so _viewModel and its
                // SelectedCitation must both be non-null by then, or reading Citation throws;
                // Window_Closing clears it, so a later access would build a new one.
                if (_editCiteBoundary == null)
                {
                    _editCiteBoundary = new EditCiteBoundaryClass(
                      _viewModel.CheckCiteFormat, _viewModel.SelectedCitation.Citation,
                      _leftOffset, _rightOffset /*leftOffset and rightOffset drives the initial chunk size*/);

                }
                return _editCiteBoundary;
            }
        }

        public string CiteBookmark
        {
            get
            {
                return _citeBookmark;
            }
            set
            {
                _citeBookmark = value;
            }
        }
        ///<Summary>
        /// Initializes a new instance of the ChangeBeginEndPointCitationView and decorates it with the supplied ViewModel.
        ///</Summary>
        public ChangeBeginEndPointCitationView(CheckCiteFormatViewModel viewModel)
        {
            try
            {
                InitializeComponent();

                this.DataContext = viewModel;
                // If the supplied view model is null, _viewModel stays null and PrepareUI skips
                // all UI setup.
                _viewModel = this.DataContext as CheckCiteFormatViewModel;
                txtCitationSelectWarning.Visibility = Visibility.Collapsed;
                ShowInvalidCitationErrorMessage = Visibility.Collapsed;
                PrepareUI();
            }
            catch (Exception ex)
            { 
                // Any failure while building the window is only logged, so the window can still be
                // shown in a partly prepared state.
                AddInTrace.WriteException(ex);                
            }
        }

        /// <summary>
        /// Handles the repetitive UI preparations
        /// </summary>
        private void PrepareUI()
        {
            try
            {
                // With no view model or no selected citation, the text box keeps whatever it had
                // and nothing is selected.
                if (_viewModel != null && _viewModel.SelectedCitation != null)
                {
                    _viewModel.EditCiteBoundaryText = EditCiteBoundary.Text;
                    CitationTextBox.Focus();
                    // Select takes a start and a length, so the length is citeEnd - citeStart; for
                    // example, citeStart 50 and citeEnd 80 select 30 characters from offset 50.
                    CitationTextBox.Select(EditCiteBoundary.citeStart, (EditCiteBoundary.citeEnd - EditCiteBoundary.citeStart));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles submit button click
        /// </summary>
        private void ChangeBeginEndPointCitationSubmitExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                InstrumentationHelper docInstArgs = InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat,
                NetInsightResources.ChangeCiteBoundariesSubmitText, OfficeAppType.Word.ToString(), activityResult:
                 NetInsightResources.ChangeCiteBoundariesSubmitClicked);

                Instrumentation.Current.InstrumentLog(docInstArgs);
                txtCitationSelectWarning.Visibility = Visibility.Collapsed;
                ShowInvalidCitationErrorMessage = Visibility.Collapsed;

                // A selection of at least 3 characters goes ahead; 2 or fewer shows the boundary
                // error and the highlighted border instead.
                if (CitationTextBox.SelectedText.Length >= 3)//to allow small cites
                {
                    // Records the name of the citation being edited before the commit.
                    CiteBookmark = _viewModel.SelectedCitation.Citation.name;
                    citationContentBorder.BorderBrush = Brushes.Black;
                    citationContentBorder.BorderThickness = new System.Windows.Thickness(0.1);
                    using (var progressForm = new ProgressForm(DocumentOperation.ChangeBeginEndPointCitation, isOperationCancellable: false))
                    {
                        progressForm.ViewModel.SetCancelVisiblity(false);

                        // Falls back to the current thread's dispatcher when the shared one has
                        // not been set.
                        if (UIThreadSynchronization.Dispatcher == null)
                        {
                            UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                        }
                        // ShowDialog blocks until the progress dialog closes, so the commit is
                        // queued first; it then runs from the dispatcher while the dialog is up
                        // and closes the dialog itself on success or failure.
                        UIThreadSynchronization.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            ChangeBeginEndPointCitation(progressForm);
                        }), DispatcherPriority.Render);

                        progressForm.ShowDialog();
                    }
                }
                else
                {
                    txtCitationSelectWarning.Text = TaskPaneResources.ChangeCiteBoundariesErrorMessage;
                    txtCitationSelectWarning.Visibility = Visibility.Visible;
                    ShowInvalidCitationErrorMessage = Visibility.Visible;
                    BrushConverter bc = new BrushConverter();
                    citationContentBorder.BorderBrush = (Brush)bc.ConvertFrom("#ed1c24");
                    citationContentBorder.BorderThickness = new System.Windows.Thickness(2);
                }

            }
            catch (Exception ex)
            {               
                AddInTrace.WriteException(ex);               
            }

        }

        ///<Summary>
        /// Handles change begin/end point functionality and displays results on UI
        ///</Summary>

        private void ChangeBeginEndPointCitation(ProgressForm progressForm)
        {
            try
            {
                progressForm.ViewModel.UpdateProgress("UpdatingDoc");
                // Pumps pending messages so the progress text update is drawn before the long
                // commit starts.
                System.Windows.Forms.Application.DoEvents();
                // Commit applies the selected text as the new boundary and returns the name of the
                // resulting citation, which is used below to find it again in the list.
                string citeName = EditCiteBoundary.Commit(CitationTextBox.SelectedText, progressForm.ViewModel);

                if (!progressForm.CancelToken.IsCancellationRequested)
                {
                    progressForm?.Close();
                    Close();
                    // Re-selects the edited citation by name; FirstOrDefault yields null when no
                    // entry in CitationsList has that name.
                    _viewModel.SelectedCitation = _viewModel.CitationsList.Where(cite => (cite.Citation.name == citeName)).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                progressForm?.Close();
                // The dialog is closed first so the error is shown in this window, which stays
                // open for another attempt.
                string displayMessage = GetDisplayMessage(ex.Message);
                AddInTrace.WriteException(ex);
                if (!string.IsNullOrEmpty(displayMessage))
                {
                    txtCitationSelectWarning.Text = displayMessage;
                    txtCitationSelectWarning.Visibility = Visibility.Visible;
                    ShowInvalidCitationErrorMessage = Visibility.Visible;
                    BrushConverter bc = new BrushConverter();
                    citationContentBorder.BorderBrush = (Brush)bc.ConvertFrom("#ed1c24");
                    citationContentBorder.BorderThickness = new System.Windows.Thickness(2);
                }
            }
        }
        /// <summary>
        /// Handles show more text link
        /// </summary>
        private void ChangeBeginEndPointShowMoreTextExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                InstrumentationHelper docInstArgs = InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat,
                NetInsightResources.ChangeCiteBoundariesExpand, OfficeAppType.Word.ToString(), activityResult:
                 NetInsightResources.ChangeCiteBoundariesShowMoreTextClicked);

                Instrumentation.Current.InstrumentLog(docInstArgs);
                citationContentBorder.BorderBrush = Brushes.Black;
                citationContentBorder.BorderThickness = new System.Windows.Thickness(0.1);
                txtCitationSelectWarning.Visibility = Visibility.Collapsed;
                ShowInvalidCitationErrorMessage = Visibility.Collapsed;
                // Grows the chunk by the same left and right offsets; PrepareUI then reloads the
                // text and re-highlights the citation at its new offsets.
                EditCiteBoundary.IncreaseRange(_leftOffset, _rightOffset);
                PrepareUI();
            }
            catch (Exception ex)
            {              
                AddInTrace.WriteException(ex);
            }
        }
        /// <summary>
        /// Handles Left MouseButton
        ///<para>Allows user to drag around the task pane</para>
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws if the left button is no longer pressed; that exception is only
                // logged.
                base.OnMouseLeftButtonDown(e);
                this.DragMove();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// On submit handles cancel and invalid selection
        /// </summary>
        /// <param name="errorMessage">Error message</param>
        /// <returns>returns display message string</returns>
        private string GetDisplayMessage(string errorMessage)
        {
            // Matches the exception message exactly and case-sensitively; any other message,
            // including one that differs only in wording, gets the generic incorrect-selection
            // text.
            switch (errorMessage)
            {
                case "Selection contains known citation.":
                // Both known-citation messages share one display text.
                case "Selection contains multiple recognized citations.":
                    return TaskPaneResources.SelectionKnownCiteCCB;
                case "Selection too large to contain a valid citation (e.g. multiple paragraphs).":
                    return TaskPaneResources.SelectionTooLarge;
                case "Selection too short to contain a valid citation.":
                    return TaskPaneResources.SelectionTooShort;
                default: return TaskPaneResources.ChangeBoundaryIncorrectSelectionMessage;
            }


        }
        /// <summary>
        /// Handles Cancel button click event
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            InstrumentationHelper docInstArgs = InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat,
            NetInsightResources.ChangeCiteBoundariesCancelText, OfficeAppType.Word.ToString(), activityResult:
             NetInsightResources.ChangeCiteBoundariesCancelClicked);

            Instrumentation.Current.InstrumentLog(docInstArgs);
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Releases the boundary editor and clears the field so the EditCiteBoundary getter
            // would create a fresh one.
            _editCiteBoundary?.Dispose();
            _editCiteBoundary = null;
        }
    }
}
