/*
 * Shows a citation-format report for a Word document in a WPF task-pane control and runs the
 * per-citation and batch actions on it, handing the work to a view model that it takes from the
 * XAML DataContext. Long operations follow one pattern: the worker method is queued on the UI
 * dispatcher at Render priority, and then a modal ProgressForm is shown; the queued worker runs
 * inside the dialog's message loop and closes the form, which lets ShowDialog return. Command
 * handlers for the selected citation call the view model and then clear the grid selection, which
 * collapses that row's detail panel. Two narrow-by combo boxes filter the grid. Each rebind of the
 * grid or a combo detaches its handler first, so the change made in code does not re-enter the
 * handler. The isRowVisibleChanged flag is shared between the row-details event and the grid click
 * handler, so a row's second click closes its details.
 */
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.TaskPane.Helpers;
using Telbeno.Zalsatia.TaskPane.ViewModels;
using Telbeno.Zalsatia.TaskPaneManager;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Input;
using Microsoft.Office.Interop.Word;
using System.Windows.Data;
using System.Windows.Media;

namespace Telbeno.Zalsatia.TaskPane.Views
{
    #region CheckCiteFormatView
    public partial class CheckCiteFormatView : System.Windows.Controls.UserControl, ITaskPaneView
    {
        #region local variables
        /// <summary>
        /// The Word document the report belongs to. It is given to each CitationView when its row
        /// details open, and to the email and print helpers.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// Read from the DataContext declared in XAML. Every handler dereferences it without a
        /// check, so it must be set, which only the public constructor does.
        /// </summary>
        private CheckCiteFormatViewModel _viewModel;
        /// <summary>
        /// Set true when a row's details open or close, and read and reset by CCFDataGrid_Clicked.
        /// A click that has just toggled the details is therefore not taken as a request to close
        /// them again.
        /// </summary>
        private bool isRowVisibleChanged;
        #endregion

        #region Constructors
        /// <summary>
        /// Sets the DataContext to the control itself and never assigns _viewModel, so on this path
        /// the view-model handlers would hit a null reference.
        /// </summary>
        private CheckCiteFormatView()
        {
            try
            {
                InitializeComponent();
                DataContext = this;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public CheckCiteFormatView(Document doc, IOfficeWindow officeWindow)
        {
            try
            {
                _doc = doc;
                // InitializeComponent must run before the DataContext is read, because the view
                // model is created by the XAML.
                InitializeComponent();
                // If the DataContext is not a CheckCiteFormatViewModel the cast yields null, the
                // next line throws, and the catch only logs it, which leaves the control without
                // its view model.
                _viewModel = DataContext as CheckCiteFormatViewModel;
                _viewModel.Doc = doc;
                _viewModel.OfficeWindow = officeWindow;
                // The zoom comes from saved preferences and is applied at once, so the first
                // layout is already scaled.
                _viewModel.ZoomValue = Helper.Preferences.Current.CcfZoomValue;

                ApplyZoomValue();
                // SetScrollViewerProperty takes RoutedEventArgs, and the method-group conversion
                // accepts it for SizeChanged because SizeChangedEventArgs derives from
                // RoutedEventArgs. UserControl_Unloaded detaches it.
                SizeChanged += SetScrollViewerProperty;

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }



        }

        #endregion

        #region Populate CheckCiteFormat report UI

        /// <summary>
        /// Get the citation list
        /// </summary>
        /// <returns>isSuccess</returns>
        public bool PopulateView()
        {
            // Returns true only when the run was not cancelled, had no authentication or
            // job-polling failure, and produced at least one citation.
            return PrepareView();
        }

        /// <summary>
        /// Builds the report for the first time through PrepareReport and returns the same success
        /// value as PopulateView. Exceptions raised around the dialog are rethrown after the count
        /// grid is shown again.
        /// </summary>
        private bool PrepareView()
        {
            bool result = false;
            try
            {
                // The count grid stays hidden while the report runs and is made visible again on
                // both the normal path and the exception path.
                CiteCountGrid.Visibility = System.Windows.Visibility.Hidden;
                // Resets the filtered-report flag, so a later email or print covers the full
                // report unless a filter is chosen again.
                _viewModel.IsNarrowByApplied = false;
                using (ProgressForm progressScreen = new ProgressForm(DocumentOperation.CheckCiteFormat, false))
                {
                    // The shared dispatcher is captured lazily from the current thread the first
                    // time it is needed. Every long operation in this control queues its work on
                    // it.
                    if (UIThreadSynchronization.Dispatcher == null)
                    {
                        UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                    }
                    // BeginInvoke only queues PrepareReport, so the progress window opens first.
                    // The queued call then runs inside ShowDialog's nested loop and closes the
                    // form when it finishes.
                    UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() => PrepareReport(progressScreen)), DispatcherPriority.Render);

                    progressScreen.ShowDialog();

                    // ScreenResult is set by PrepareReport. It is false after a cancel or an
                    // authentication or polling failure, and if PrepareReport throws before
                    // setting it, it keeps whatever value the form started with.
                    if (progressScreen.ScreenResult)
                    {
                        //prepare NarrowBy list
                        _viewModel.PrepareNarrowByList();
                    }
                    // A run that succeeds but finds no citations still returns false. For example,
                    // ScreenResult true with a Count of 0 gives false.
                    result = progressScreen.ScreenResult && _viewModel.CitationsList.Count > 0;
                }
                CiteCountGrid.Visibility = System.Windows.Visibility.Visible;
                // Processes the queued window messages so the visibility change and the dialog
                // teardown are handled before the method continues.
                System.Windows.Forms.Application.DoEvents();

                // Collecting, waiting for finalizers and collecting again also reclaims objects
                // that became unreachable only after their finalizers ran.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();

            }
            catch
            {

                CiteCountGrid.Visibility = System.Windows.Visibility.Visible;
                // Rethrows to the caller once the grid is visible. Failures inside PrepareReport
                // itself are caught there and do not reach this point.
                throw;
            }

            return result;
        }

        /// <summary>
        /// Runs the same dialog flow as PrepareView but queues RefreshReport, which re-runs the
        /// check with false and does not rebind the grid or the combos. The narrow-by list is
        /// rebuilt here after a successful run.
        /// </summary>
        private bool RefreshView()
        {
            bool result = false;
            try
            {
                CiteCountGrid.Visibility = System.Windows.Visibility.Hidden;
                _viewModel.IsNarrowByApplied = false;
                using (ProgressForm progressScreen = new ProgressForm(DocumentOperation.CheckCiteFormat, false))
                {
                    if (UIThreadSynchronization.Dispatcher == null)
                    {
                        UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                    }
                    // Queues the refresh worker, which closes the progress form when done, just as
                    // PrepareReport does.
                    UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() => RefreshReport(progressScreen)), DispatcherPriority.Render);

                    progressScreen.ShowDialog();

                    if (progressScreen.ScreenResult)
                    {
                        //prepare NarrowBy list
                        _viewModel.PrepareNarrowByList();
                    }
                    result = progressScreen.ScreenResult && _viewModel.CitationsList.Count > 0;
                }
                CiteCountGrid.Visibility = System.Windows.Visibility.Visible;
                System.Windows.Forms.Application.DoEvents();

                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();

            }
            catch
            {

                CiteCountGrid.Visibility = System.Windows.Visibility.Visible;
                throw;
            }

            return result;
        }

        /// <summary>
        /// The first-run worker. It runs on the UI thread inside the progress dialog's loop, checks
        /// the document, then loads the formatted results and binds them. Its finally block always
        /// closes the form, ending ShowDialog in PrepareView.
        /// </summary>
        private void PrepareReport(ProgressForm progressScreen)
        {
            try
            {
                _viewModel.DoCheckCiteFormat(true, progressScreen);
                // Cancellation is tested first, so a cancelled run counts as a failure even when
                // neither exception flag is set.
                if (!progressScreen.ViewModel.CancelToken.IsCancellationRequested)
                {
                    progressScreen.ScreenResult = !(_viewModel.AuthenticationException || _viewModel.JobPollException);
                }
                else
                {
                    progressScreen.ScreenResult = false;
                }
                if (progressScreen.ScreenResult)
                {
                    // The results are loaded only after a successful check, and the help link's
                    // visibility is set alongside them.
                    _viewModel.GetCiteFormat();

                    SetCCFHelpVisibility();

                    // Detaching the handler keeps RowDetailsVisibilityChanged from firing for rows
                    // the rebind regenerates. It is reattached right after the new ItemsSource is
                    // set.
                    CCFDataGrid.RowDetailsVisibilityChanged -= CCFDataGrid_RowDetailsVisibilityChanged; //unsubscribe the event
                    CCFDataGrid.ItemsSource = _viewModel.CitationsList;
                    CCFDataGrid.RowDetailsVisibilityChanged += CCFDataGrid_RowDetailsVisibilityChanged; //subscribe the event

                    //prepare NarrowBy list
                    _viewModel.PrepareNarrowByList();

                    // Setting a combo's ItemsSource can change its selection and raise
                    // SelectionChanged. That would run the filter logic while the lists are still
                    // being filled, so the handler is detached around each rebind.
                    NarrowByCombo.SelectionChanged -= NarrowByCombo_SelectionChanged;
                    NarrowByCombo.ItemsSource = _viewModel.NarrowCiteList;
                    NarrowByCombo.SelectionChanged += NarrowByCombo_SelectionChanged;

                    SignalNarrowByCombo.SelectionChanged -= SignalNarrowByCombo_SelectionChanged;
                    SignalNarrowByCombo.ItemsSource = _viewModel.NarrowSignalList;
                    SignalNarrowByCombo.SelectionChanged += SignalNarrowByCombo_SelectionChanged;
                }
            }
            catch (Exception ex)
            {

                // The form is closed before the message box so the error appears once the progress
                // dialog is gone. The finally block closes it again on every path.
                if (progressScreen != null)
                    progressScreen.Close();
                AddInTrace.WriteException(ex);

                System.Windows.MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            finally
            {
                if (progressScreen != null)
                    progressScreen.Close();
            }

        }
        /// <summary>
        /// Make the Citation Count designation text visble or not 
        /// </summary>
        private void SetCCFHelpVisibility()
        {
            // The help image and text appear only when the configured adaptation is CCFHelp.
            // Otherwise they are collapsed so they take no space.
            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.CCFHelp)
            {
                imgHelp.Visibility = System.Windows.Visibility.Visible;
                tbHelp.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                imgHelp.Visibility = System.Windows.Visibility.Collapsed;
                tbHelp.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        #endregion

        #region Click events


        /// <summary>
        /// Logs the click, has the view model build the list of citations that can be
        /// auto-corrected, and opens AutoCorrectView modally only when that list has entries. The
        /// narrow-by list is rebuilt whether or not the dialog opened.
        /// </summary>
        private void AutoCorrectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {


                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat
                                                                                                    , NetInsightResources.AutoCorrectAllText, Convert.ToString(OfficeAppType.Word)
                                                                                                    , null
                                                                                                    , null
                                                                                                    , null
                                                                                                    , null
                                                                                                    , NetInsightResources.AutoCorrectAllClicked));

                // Fills AutoCorrectCitationList, which is read on the next line.
                _viewModel.GetAutoCorrectCitationList();

                if (_viewModel.AutoCorrectCitationList != null && _viewModel.AutoCorrectCitationList.Count > 0)
                {
                    AutoCorrectView autoCorrect = new AutoCorrectView(_viewModel);
                    autoCorrect.ShowDialog();
                }
                //prepare NarrowBy list
                _viewModel.PrepareNarrowByList();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Same pattern as AutoCorrectAll_Click, using the batch "use current" list and
        /// BatchUseCurrentAllView. The dialog opens only for a non-empty list, and the narrow-by
        /// list is rebuilt afterwards.
        /// </summary>
        private void UseCurrentAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {


                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat
                                                                                                    , NetInsightResources.AutoCorrectAllText, Convert.ToString(OfficeAppType.Word)
                                                                                                    , null
                                                                                                    , null
                                                                                                    , null
                                                                                                    , null
                                                                                                    , NetInsightResources.AutoCorrectAllClicked));

                _viewModel.GetBatchUseCurrentCitationList();

                if (_viewModel.BatchUseCurrentAllCitationList != null && _viewModel.BatchUseCurrentAllCitationList.Count > 0)
                {
                    BatchUseCurrentAllView useCurrentAllView = new BatchUseCurrentAllView(_viewModel);
                    useCurrentAllView.ShowDialog();
                }
                //prepare NarrowBy list
                _viewModel.PrepareNarrowByList();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Asks for confirmation before re-running the report. Any answer other than Yes leaves the
        /// current report untouched.
        /// </summary>
        private void RefreshReport_Button_Click(object sender, RoutedEventArgs e)
        {
            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.RefreshReportText,
                                                           Convert.ToString(OfficeAppType.Word), null, null, null, null, NetInsightResources.RefreshReportClicked));

            //Show a message
            var dialogResult = CustomMessageBox.Show(TaskPaneResources.RefreshReportDialogResultMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, CustomMessageButtons.YesNo, CustomMessageIcons.Question);
            if (dialogResult != CustomMessageReturn.Yes)
            {
                return;
            }
            // The success value that RefreshView returns is not used here.
            RefreshView();
        }

        /// <summary>
        /// Add a citation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddACitation_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The progress form is tagged with the AddCitation operation, which the worker
                // passes on to the view model. AddCitation is queued first and closes the form
                // when done.
                using (ProgressForm progressScreen = new ProgressForm(DocumentOperation.AddCitation, false))
                {
                    // The cancel control is hidden through the form's view model before the dialog
                    // is shown.
                    progressScreen.ViewModel.SetCancelVisiblity(false);
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.AddCitationText,
                                                                  Convert.ToString(OfficeAppType.Word), null, null, null, null, NetInsightResources.AddACitationClicked));

                    if (UIThreadSynchronization.Dispatcher == null)
                    {
                        UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                    }
                    UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() => AddCitation(progressScreen)), DispatcherPriority.Render);
                    progressScreen.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }



        /// <summary>
        /// The worker for adding a citation. It calls the view model with the form and its
        /// Operation, sets ScreenResult as the report workers do, and always closes the form in
        /// finally.
        /// </summary>
        private void AddCitation(ProgressForm progressScreen)
        {
            try
            {
                _viewModel.AddCitation(progressScreen, progressScreen.Operation);
                if (!progressScreen.ViewModel.CancelToken.IsCancellationRequested)
                {
                    progressScreen.ScreenResult = !(_viewModel.AuthenticationException || _viewModel.JobPollException);
                }
                else
                {
                    progressScreen.ScreenResult = false;
                }
            }
            catch (Exception ex)
            {
                // Failures here are only logged, with no message box, unlike PrepareReport.
                if (progressScreen != null)
                    progressScreen.Close();
                AddInTrace.WriteException(ex);
            }
            finally
            {
                if (progressScreen != null)
                    progressScreen.Close();
            }
        }

        /// <summary>
        /// Turns a raw exception message into display text through the view model. A null or empty
        /// result shows no box at all. RevertToCitation is its caller.
        /// </summary>
        private void ShowErrorMessage(string errorMessage)
        {
            string message = _viewModel.GetDisplayMessage(errorMessage);
            if (!string.IsNullOrEmpty(message))
                System.Windows.MessageBox.Show(message, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }



        #region Instance Identification
        /// <summary>
        /// Clearing the grid selection collapses the open detail panel.
        /// </summary>
        private void CitationCloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            CloseCitationsDetailDialog();
        }

        #endregion

        #region Instance Usage

        /// <summary>
        /// Chooses the action by comparing the command parameter's text with the UseCurrentText and
        /// CheckCurrentText resources. A null event, a null parameter or any other text does
        /// nothing. Both branches use the UpdateCitation progress form and the queued-worker
        /// pattern.
        /// </summary>
        private void UseCurrentExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (e != null && e.Parameter != null)
                {
                    if (e.Parameter.ToString() == TaskPaneResources.UseCurrentText)
                    {
                        using (ProgressForm progressScreen = new ProgressForm(DocumentOperation.UpdateCitation, false))
                        {
                            progressScreen.ViewModel.SetCancelVisiblity(false);
                            if (UIThreadSynchronization.Dispatcher == null)
                            {
                                UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                            }
                            UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() => UseCurrent(progressScreen)), DispatcherPriority.Render);
                            progressScreen.ShowDialog();
                        }
                    }
                    else if (e.Parameter.ToString() == TaskPaneResources.CheckCurrentText)
                    {
                        using (ProgressForm progressScreen = new ProgressForm(DocumentOperation.UpdateCitation, false))
                        {
                            progressScreen.ViewModel.SetCancelVisiblity(false);
                            if (UIThreadSynchronization.Dispatcher == null)
                            {
                                UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                            }
                            UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() => CheckCurrent(progressScreen)), DispatcherPriority.Render);
                            progressScreen.ShowDialog();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                System.Windows.MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }



        /// <summary>
        /// The check-current worker. It updates the progress text, scrolls Word to the selected
        /// cite, then runs the view model's check. Unlike UseCurrent, it neither closes the row
        /// details nor rebuilds the narrow-by list.
        /// </summary>
        private void CheckCurrent(ProgressForm progressScreen)
        {
            try
            {

                // "UpdatingDoc" is the key handed to the progress view model to choose the text it
                // shows.
                progressScreen.ViewModel.UpdateProgress("UpdatingDoc");
                // Processing pending messages lets the new progress text render before the Word
                // work begins.
                System.Windows.Forms.Application.DoEvents();
                //scroll to the highlighted cite before Checking current
                if (_viewModel.SelectedCitation != null && _viewModel.SelectedCitation.Citation != null)
                {
                    _viewModel.WordControl.ScrollToCite(_viewModel.SelectedCitation.Citation);
                }

                _viewModel.CheckCurrent();
            }

            catch (Exception ex)
            {

                if (progressScreen != null)
                    progressScreen.Close();
                AddInTrace.WriteException(ex);
            }
            finally
            {
                if (progressScreen != null)
                    progressScreen.Close();
            }
        }



        /// <summary>
        /// The use-current worker. After the view model applies the change, it clears the selection
        /// to close the details and rebuilds the narrow-by counts, all before finally closes the
        /// form.
        /// </summary>
        private void UseCurrent(ProgressForm progressScreen)
        {
            try
            {

                progressScreen.ViewModel.UpdateProgress("UpdatingDoc");
                System.Windows.Forms.Application.DoEvents();
                _viewModel.UseCurrent(progressScreen);
                CloseCitationsDetailDialog();

                //refresh narrow by list
                _viewModel.PrepareNarrowByList();
            }

            catch (Exception ex)
            {

                if (progressScreen != null)
                    progressScreen.Close();
                AddInTrace.WriteException(ex);
            }
            finally
            {
                if (progressScreen != null)
                    progressScreen.Close();
            }
        }

        #endregion

        #region Instance UnDesignation

        /// <summary>
        /// Marks the selected citation as not a citation through the view model, then collapses its
        /// details. Failures are logged and a general message is shown.
        /// </summary>
        private void NotACitationExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                _viewModel.MarkNotACite();
                CloseCitationsDetailDialog();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                System.Windows.MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }


        #endregion
        #region Use Suggestion
        /// <summary>
        /// Applies the suggestion synchronously on the UI thread, showing a wait cursor instead of
        /// a progress dialog.
        /// </summary>
        private void UseSuggestionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The wait cursor is cleared on success and, if UseSuggestion throws, in the catch.
                Mouse.OverrideCursor = Cursors.Wait;
                _viewModel.UseSuggestion();
                CloseCitationsDetailDialog();
                Mouse.OverrideCursor = null;
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                AddInTrace.WriteException(ex);
                System.Windows.MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        #endregion

        #region Undo Suggestion
        /// <summary>
        /// Runs the undo through the progress-dialog pattern. Once ShowDialog returns it collapses
        /// the details and points NarrowByCombo at the view model's current cite list.
        /// </summary>
        private void UndoSuggestionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                using (ProgressForm progressScreen = new ProgressForm(DocumentOperation.UpdateCitation, false))
                {
                    progressScreen.ViewModel.SetCancelVisiblity(false);
                    if (UIThreadSynchronization.Dispatcher == null)
                    {
                        UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                    }
                    UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() => UndoSuggestion(progressScreen)), DispatcherPriority.Render);
                    progressScreen.ShowDialog();
                }
                CloseCitationsDetailDialog();
                NarrowByCombo.ItemsSource = _viewModel.NarrowCiteList;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// The undo worker. It sets ScreenResult the same way the other workers do, shows the
        /// general error message on failure, and always closes the form.
        /// </summary>
        private void UndoSuggestion(ProgressForm progressScreen)
        {
            try
            {
                _viewModel.UndoSuggestion(progressScreen);
                if (!progressScreen.ViewModel.CancelToken.IsCancellationRequested)
                {
                    progressScreen.ScreenResult = !(_viewModel.AuthenticationException || _viewModel.JobPollException);
                }
                else
                {
                    progressScreen.ScreenResult = false;
                }
            }
            catch (Exception ex)
            {
                if (progressScreen != null)
                    progressScreen.Close();
                AddInTrace.WriteException(ex);
                System.Windows.MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            finally
            {
                if (progressScreen != null)
                    progressScreen.Close();
            }
        }
        #endregion

        #region Open Suggested citation in research browser
        /// <summary>
        /// Opens the selected citation's suggested document through the view model. Failures are
        /// logged and a general message is shown.
        /// </summary>
        private void GetSuggestedDocumentExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                _viewModel.OpenSuggestedDocumentInResearchBrowser();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                System.Windows.MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Logs the click, then has the view model run the search in the research browser.
        /// </summary>
        private void SearchTelbenoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.SearchTelbenoText,
                                                               Convert.ToString(OfficeAppType.Word), null, null, null, null, NetInsightResources.SearchTelbenoClicked));

                _viewModel.SearchTelbenoInResearchBrowser();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                System.Windows.MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

        }

        /// <summary>
        /// Opens ChangeParentView modally with the report model, the selected citation and its
        /// parent. Afterwards it reselects the grid row whose citation name matches the model's
        /// SelectedCitation, scrolls Word and the grid to it, and closes the details.
        /// </summary>
        private void ChangeParentExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.ChangeParentText,
                                                               Convert.ToString(OfficeAppType.Word), null, null, null, null, NetInsightResources.ChangeParentClicked));

                ChangeParentView changeParentView = new ChangeParentView();
                // Needs a selected citation. Without one, SelectedCitation.Citation throws, and
                // the catch logs it and shows the general message.
                changeParentView.PrepareUI(_viewModel.CheckCiteFormat, _viewModel.SelectedCitation.Citation, _viewModel.SelectedCitation.ParentCitation);
                changeParentView.ShowDialog();
                if (_viewModel.CheckCiteFormat.SelectedCitation != null)
                {
                    // Rows are matched by Citation.name. With duplicate names FirstOrDefault takes
                    // the first row, and with no match SelectedCitation becomes null, which skips
                    // the Word scroll below.
                    _viewModel.SelectedCitation = _viewModel.CitationsList.Where(cite => cite.Citation.name == _viewModel.CheckCiteFormat.SelectedCitation.name).FirstOrDefault();
                }
                if (_viewModel.SelectedCitation != null && _viewModel.SelectedCitation.Citation != null)
                {
                    _viewModel.WordControl.ScrollToCite(_viewModel.SelectedCitation.Citation);
                }
                // Both lines assume a row is selected: SelectedCells[0] on an empty collection
                // throws, and the exception goes to the catch.
                CCFDataGrid.ScrollIntoView(CCFDataGrid.SelectedItem, CCFDataGrid.Columns[0]);
                CCFDataGrid.CurrentCell = CCFDataGrid.SelectedCells[0];
                // Closing the details comes last, after the scrolling has used the selection.
                CloseCitationsDetailDialog();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                System.Windows.MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        #endregion

        #region Detail view of each citation (Undesignation Instance Title, Description, Change Parent, Change Citation Ref and Revert)

        /// <summary>
        /// Runs when a row's details open or close. On open it gives the CitationView the document,
        /// marks the row's view model visible, discards pending changes, tags the row, and scrolls
        /// Word and the grid to the cite. The flag set first tells CCFDataGrid_Clicked that the
        /// click it is about to handle only toggled the details.
        /// </summary>
        private void CCFDataGrid_RowDetailsVisibilityChanged(object sender, DataGridRowDetailsEventArgs e)
        {
            try
            {
                isRowVisibleChanged = true;

                if (e.Row.DetailsVisibility == Visibility.Visible)
                {
                    // DetailsElement is expected to be a CitationView. If it is not, the open path
                    // does nothing further.
                    CitationView citeView = e.DetailsElement as CitationView;

                    if (citeView != null)
                    {
                        citeView.SetDocument(_doc);
                        //set the Visibility
                        (e.DetailsElement.DataContext as CitationViewModel).IsRowDetailVisible = true;

                        // RemoveChanges receives the row's CitationViewModel each time the details
                        // open.
                        citeView.RemoveChanges(e.DetailsElement.DataContext as CitationViewModel);
                        //add a tag to row
                        e.Row.Tag = true;

                        // When the view model reports IsCitationClicked, the toggle flag is
                        // cleared here instead of by the next grid click, and the view-model flag
                        // is reset.
                        if (_viewModel.IsCitationClicked)
                        {
                            isRowVisibleChanged = false;
                            _viewModel.IsCitationClicked = false;
                        }
                        //scroll to the citation Rich String
                        if (_viewModel.SelectedCitation != null && _viewModel.SelectedCitation.Citation != null)
                        {
                            _viewModel.WordControl.ScrollToCite(_viewModel.SelectedCitation.Citation);
                        }
                        // Brings the selected row into view at its first column and makes its
                        // first cell current, so the grid and the document show the same cite.
                        CCFDataGrid.ScrollIntoView(CCFDataGrid.SelectedItem, CCFDataGrid.Columns[0]);
                        CCFDataGrid.CurrentCell = CCFDataGrid.SelectedCells[0];
                    }
                }
                else
                {
                    // On close, the row's view model is marked hidden and the Tag is cleared, so
                    // later clicks no longer treat the row as open.
                    if (e.Row.DataContext is CitationViewModel)
                        (e.DetailsElement.DataContext as CitationViewModel).IsRowDetailVisible = false;

                    e.Row.Tag = null;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }


        /// <summary>
        /// Collapsing the detail panel is done by clearing the selection. The guard leaves an
        /// already empty selection as it is.
        /// </summary>
        private void CloseCitationsDetailDialog()
        {
            if (CCFDataGrid.SelectedIndex > -1)
            {
                CCFDataGrid.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Logs the click, then opens the begin/end-point dialog modally with the view model.
        /// Afterwards it scrolls Word and the grid to the selected cite and collapses the details.
        /// </summary>
        private void ChangeBeginEndPointCitationExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.ChangeCiteBoundariesText,
                                                               Convert.ToString(OfficeAppType.Word), null, null, null, null, NetInsightResources.ChangeCiteBoundariesClicked));

                ChangeBeginEndPointCitationView beginEndView = new ChangeBeginEndPointCitationView(_viewModel);

                beginEndView.ShowDialog();
                //scroll the doc with highlighted cite
                if (_viewModel.SelectedCitation != null && _viewModel.SelectedCitation.Citation != null)
                {
                    _viewModel.WordControl.ScrollToCite(_viewModel.SelectedCitation.Citation);
                }
                CCFDataGrid.ScrollIntoView(CCFDataGrid.SelectedItem, CCFDataGrid.Columns[0]);
                CloseCitationsDetailDialog();


            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                System.Windows.MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// The log label has the selected citation's text appended, so a null SelectedCitation
        /// throws before any revert and ends in the catch.
        /// </summary>
        private void RevertToCitationExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.RevertToCitationText,
                                                                Convert.ToString(OfficeAppType.Word), null, null, null, null, NetInsightResources.RevertToCitationClicked + _viewModel.SelectedCitation.CitationText));
                // Errors from the revert are handled inside RevertToCitation, so the details still
                // close and the narrow-by list is still rebuilt afterwards.
                RevertToCitation();
                CloseCitationsDetailDialog();

                //refresh narrow by list
                _viewModel.PrepareNarrowByList();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                System.Windows.MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Errors are logged and mapped to display text through ShowErrorMessage, instead of the
        /// general message the other commands show.
        /// </summary>
        private void RevertToCitation()
        {
            try
            {
                _viewModel.RevertToCitation();

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                ShowErrorMessage(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Opens the report for the selected citation through the view model. Failures are logged
        /// and a general message is shown.
        /// </summary>
        private void GetShepardsReportExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //invoke Shepardize here
            try
            {
                _viewModel.OpenShepardsReportInBrowser();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                System.Windows.MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

        }

        /// <summary>
        /// Detaches every handler this class attaches in code (grid, both combos and SizeChanged)
        /// and asks the view model to drop its own subscriptions.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                CCFDataGrid.RowDetailsVisibilityChanged -= CCFDataGrid_RowDetailsVisibilityChanged; //unsubscribe the event
                NarrowByCombo.SelectionChanged -= NarrowByCombo_SelectionChanged;
                SignalNarrowByCombo.SelectionChanged -= SignalNarrowByCombo_SelectionChanged;
                SizeChanged -= SetScrollViewerProperty;
                _viewModel.UnSubscribeEvent();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Adjusts the toolbar template when its size changes. The overflow grid is visible only
        /// while items overflow, and the main panel then gets an 11-unit right margin. FindName
        /// returns null when the template has no part of that name, and each adjustment is skipped
        /// in that case.
        /// </summary>
        private void ToolBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;

            // Retrieve the overflow grid
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;

            // If we're in the overflow top-level panel, then we need to handle ourselves a little differently
            if (overflowGrid != null)
            {
                // Show the overflow grid if the ToolBar is in the overflow panel	
                // This ensures that the overflow toggle button (down arrow) is always shown
                overflowGrid.Visibility = toolBar.HasOverflowItems ?
                    Visibility.Visible : Visibility.Collapsed;
            }

            // The Panel is the part of the template our Adorner should be concerned with
            var mainPanelBorder = toolBar.Template.FindName
                                  ("MainPanelBorder", toolBar) as FrameworkElement;

            if (mainPanelBorder != null)
            {
                // If the ToolBar is in the overflow panel, then we need to add some extra
                // space to the right for the overflow button that isn't there.
                Thickness marginOffset = new Thickness(0, 0, 11, 0);

                // With overflow items the margin is (0,0,11,0); without them it is zero on all
                // sides.
                mainPanelBorder.Margin = toolBar.HasOverflowItems ?
                                       marginOffset : new Thickness(0);
            }

            VisualTreeHelper.GetOffset(toolBar);
            toolBar.TransformToAncestor(this);
            VisualTreeHelper.GetYSnappingGuidelines(toolBar);

            if (mainPanelBorder != null)
            {
                var mainPanelPoint = mainPanelBorder.PointToScreen(new Point(0, 0));

                var windowPoint = this.PointToScreen(new Point(0, 0));
                mainPanelPoint.X = windowPoint.X - mainPanelPoint.X;
                mainPanelPoint.Y = windowPoint.Y - mainPanelPoint.Y;
            }
        }

        /// <summary>
        /// Turns a second click on a row whose details are open into a close. It walks up the
        /// visual tree from the sender to a DataGridCell and then to its DataGridRow. Example, when
        /// the details event runs first: the first click opens the details, setting the flag and
        /// the Tag, and this handler only resets the flag. A later click finds the flag false and
        /// the Tag set, so it clears the selection.
        /// </summary>
        private void CCFDataGrid_Clicked(object sender, MouseButtonEventArgs e)
        {
            var dep = (DependencyObject)sender;
            // iteratively traverse the visual tree
            while ((dep != null) && !(dep is DataGridCell))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }

            // No DataGridCell among the ancestors means the click was not on a cell, so it is
            // ignored.
            if (dep == null)
                return;

            // After the loop and the null check, dep can only be a cell, so this branch always
            // runs.
            if (dep is DataGridCell)
            {
                while ((dep != null) && !(dep is DataGridRow))
                {
                    dep = VisualTreeHelper.GetParent(dep);
                }
                var row = dep as DataGridRow;
                if (!isRowVisibleChanged)
                {
                    if (row != null && row.Tag != null)
                    {
                        CCFDataGrid.SelectedIndex = -1;
                    }
                }
                // Reset on every cell click, so the suppression covers only the click that toggled
                // the details.
                isRowVisibleChanged = false;
            }
        }

        /// <summary>
        /// The refresh worker. It re-runs the check with false and sets ScreenResult. RefreshView
        /// rebuilds the narrow-by list only when that result is true.
        /// </summary>
        private void RefreshReport(ProgressForm progressScreen)
        {
            try
            {
                _viewModel.DoCheckCiteFormat(false, progressScreen);
                if (!progressScreen.ViewModel.CancelToken.IsCancellationRequested)
                {
                    progressScreen.ScreenResult = !(_viewModel.AuthenticationException || _viewModel.JobPollException);
                }
                else
                {
                    progressScreen.ScreenResult = false;
                }
            }
            catch (Exception ex)
            {
                if (progressScreen != null)
                    progressScreen.Close();
                AddInTrace.WriteException(ex);

                System.Windows.MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            finally
            {
                if (progressScreen != null)
                    progressScreen.Close();
            }

        }

        #endregion

        /// <summary>
        /// Logs the click, then emails the report. The filtered-report flag is true when either
        /// combo has any entry past the first one selected.
        /// </summary>
        private void btnCCFEmail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.CcfEmailClicked,
                                                                 Convert.ToString(OfficeAppType.Word), null, null, null, null, null));
                //set flag to show filtered report when required
                _viewModel.IsNarrowByApplied = NarrowByCombo.SelectedIndex > 0 || SignalNarrowByCombo.SelectedIndex > 0;
                DeliveryReportHelper.ReportEmail(_viewModel, DocumentOperation.CheckCiteFormat, _doc);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Same as the email handler, but prints the report.
        /// </summary>
        private void btnCCFPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.CcfPrintClicked,
                                                                 Convert.ToString(OfficeAppType.Word), null, null, null, null, null));
                //set flag to show filtered report when required
                _viewModel.IsNarrowByApplied = NarrowByCombo.SelectedIndex > 0 || SignalNarrowByCombo.SelectedIndex > 0;
                DeliveryReportHelper.ReportPrint(_viewModel, DocumentOperation.CheckCiteFormat, _doc);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);

            }
        }

        #region Narrow By Combo Box
        /// <summary>
        /// Applies the cite filter and then closes the header toolbar's overflow popup.
        /// </summary>
        private void NarrowByCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshReportFilter();
            headerToolBar.IsOverflowOpen = false;
        }

        /// <summary>
        /// Applies the signal filter and then closes the signal toolbar's overflow popup.
        /// </summary>
        private void SignalNarrowByCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshReportSignalFilter();
            headerSignalToolBar.IsOverflowOpen = false;
        }

        /// <summary>
        /// Applies the cite narrow-by choice. An entry with CitationIndex above 0 filters the list;
        /// an entry with 0 or less restores the full list, but only if a filter was active.
        /// Example: choosing index 3 filters and sets the flag; choosing the 0 entry next
        /// repopulates everything and clears it. The grid and combo are then rebound with their
        /// handlers detached.
        /// </summary>
        private void RefreshReportFilter()
        {
            if (_viewModel != null)
            {

                if (NarrowByCombo.SelectedItem != null)
                {
                    if (NarrowByCombo.SelectedItem is NarrowByDetails)
                    {
                        NarrowByDetails narrowByDt = NarrowByCombo.SelectedItem as NarrowByDetails;

                        if (narrowByDt.CitationIndex > 0)
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.NarrowByComboClicked,
                                                                              Convert.ToString(OfficeAppType.Word)));

                            // The false argument asks for the cite filter alone, without combining
                            // a signal filter.
                            _viewModel.GetFilteredCitation(narrowByDt, narrowByDt.CitationIndex, false);
                            //only when shep signal is in the ccf report
                            if (Helper.Preferences.Current.IsCcfShepSignal)
                            {
                                //reset when shep or pinpoint signals are filtered
                                SignalNarrowByCombo.SelectedIndex = 0;
                                _viewModel.PrepareSignalNarrowByList();
                            }
                            _viewModel.IsNarrowByApplied = true;
                        }
                        else
                        {
                            if (_viewModel.IsNarrowByApplied)
                            {
                                _viewModel.IsNarrowByApplied = false;
                                // Rebuilds the full list from the model's cites, keeping its
                                // selected citation.
                                _viewModel.PopulateFullCitationList(_viewModel.CheckCiteFormat.Cites, _viewModel.CheckCiteFormat.SelectedCitation);
                                //only when shep signal is in the ccf report
                                if (Helper.Preferences.Current.IsCcfShepSignal)
                                {
                                    //reset when shep or pinpoint signals are filtered
                                    SignalNarrowByCombo.SelectedIndex = 0;
                                    _viewModel.PrepareSignalNarrowByList();
                                }
                            }
                        }
                    }
                    CCFDataGrid.RowDetailsVisibilityChanged -= CCFDataGrid_RowDetailsVisibilityChanged; //unsubscribe the event
                    CCFDataGrid.ItemsSource = _viewModel.CitationsList;
                    CCFDataGrid.RowDetailsVisibilityChanged += CCFDataGrid_RowDetailsVisibilityChanged; //subscribe the event

                    NarrowByCombo.SelectionChanged -= NarrowByCombo_SelectionChanged;
                    NarrowByCombo.ItemsSource = _viewModel.NarrowCiteList;
                    NarrowByCombo.SelectionChanged += NarrowByCombo_SelectionChanged;

                }
                else
                {
                    // With nothing selected, the first entry is chosen when one exists. That
                    // raises SelectionChanged again, and the handler re-enters with a non-null
                    // item.
                    if (_viewModel.NarrowCiteList.Count > 0)
                    {
                        NarrowByCombo.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the signal narrow-by choice on top of the current cite filter. A signal entry
        /// with CitationIndex above 0 filters with true, passing the cite filter's index, or 0 when
        /// there is none. Clearing the signal filter reapplies the cite filter alone, or restores
        /// the full list when no cite filter is active.
        /// </summary>
        private void RefreshReportSignalFilter()
        {
            if (_viewModel != null)
            {

                if (SignalNarrowByCombo.SelectedItem != null)
                {
                    if (SignalNarrowByCombo.SelectedItem is NarrowByDetails)
                    {
                        NarrowByDetails narrowByDt = SignalNarrowByCombo.SelectedItem as NarrowByDetails;

                        if (narrowByDt.CitationIndex > 0)
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.NarrowByComboClicked,
                                                                              Convert.ToString(OfficeAppType.Word)));

                            // Example: cite filter at index 3 and a signal entry chosen gives
                            // GetFilteredCitation(signalEntry, 3, true).
                            _viewModel.GetFilteredCitation(narrowByDt, _viewModel.NarrowBySelectedCite != null ? _viewModel.NarrowBySelectedCite.CitationIndex : 0, true);
                            
                            _viewModel.IsSignalNarrowByApplied = true;
                        }
                        else
                        {
                            if (_viewModel.IsSignalNarrowByApplied)
                            {
                                _viewModel.IsSignalNarrowByApplied = false;
                                if (_viewModel.NarrowBySelectedCite != null)
                                {
                                    // The false argument keeps only the cite filter, dropping the
                                    // signal part.
                                    _viewModel.GetFilteredCitation(narrowByDt, _viewModel.NarrowBySelectedCite != null ? _viewModel.NarrowBySelectedCite.CitationIndex : 0, false);
                                }
                                else
                                {
                                    _viewModel.PopulateFullCitationList(_viewModel.CheckCiteFormat.Cites, _viewModel.CheckCiteFormat.SelectedCitation);
                                }
                            }
                        }
                    }
                    CCFDataGrid.RowDetailsVisibilityChanged -= CCFDataGrid_RowDetailsVisibilityChanged; //unsubscribe the event
                    CCFDataGrid.ItemsSource = _viewModel.CitationsList;
                    CCFDataGrid.RowDetailsVisibilityChanged += CCFDataGrid_RowDetailsVisibilityChanged; //subscribe the event

                    SignalNarrowByCombo.SelectionChanged -= SignalNarrowByCombo_SelectionChanged;
                    SignalNarrowByCombo.ItemsSource = _viewModel.NarrowSignalList;
                    SignalNarrowByCombo.SelectionChanged += SignalNarrowByCombo_SelectionChanged;

                }
                else
                {
                    if (_viewModel.NarrowSignalList.Count > 0)
                    {
                        SignalNarrowByCombo.SelectedIndex = 0;
                    }
                }
            }
        }
        #endregion

        #region Batch Not A citation
        /// <summary>
        /// Batch not-a-citation. When a cite filter is active the full list is restored first, so
        /// the range is taken from every citation. The dialog opens only for a non-empty batch
        /// list. Afterwards the details are collapsed and the narrow-by list is rebuilt.
        /// </summary>
        private void BatchNotACitation_Click(object sender, RoutedEventArgs e)
        {
            if (NarrowByCombo.Items != null && NarrowByCombo.Items.Count > 0 && NarrowByCombo.SelectedIndex > 0)
            {
                _viewModel.PopulateFullCitationList(_viewModel.CheckCiteFormat.Cites, _viewModel.CheckCiteFormat.SelectedCitation);
            }
            _viewModel.GetCitationsinRange();
            if (_viewModel.BatchNotACitationList != null && _viewModel.BatchNotACitationList.Count > 0)
            {
                BatchNotACiteView notACiteView = new BatchNotACiteView(_viewModel);
                notACiteView.ShowDialog();
            }
            CloseCitationsDetailDialog();
            _viewModel.PrepareNarrowByList();
        }
        #endregion
        #region Zoom
        /// <summary>
        /// Opens the zoom dialog modally with the view model. ApplyZoomValue then reads ZoomValue
        /// after the dialog returns, so whatever value the dialog leaves there is applied.
        /// </summary>
        private void TextBlock_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ZoomDialog zoomDialog = new ZoomDialog(_viewModel);
            zoomDialog.ShowDialog();
            ApplyZoomValue();
        }
        #endregion

        #region Markup
        /// <summary>
        /// TargetUpdated fires when a binding transfers a new value to this TextBlock. Only the
        /// first suggestion is rendered as marked-up inlines, and the inlines are cleared when
        /// there are none.
        /// </summary>
        private void TextBlockSuggestion_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                System.Windows.Controls.TextBlock tbSugg = (System.Windows.Controls.TextBlock)sender;
                if (tbSugg.DataContext is CitationViewModel)
                {
                    CitationViewModel viewModel = (CitationViewModel)tbSugg.DataContext;
                    if (viewModel.SuggestionsForCitation.Count > 0)
                        MarkupTextConverterHelper.ConvertSuggestion(viewModel.SuggestionsForCitation[0], tbSugg);
                    else
                        tbSugg.Inlines.Clear();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// The caption shows the literal "Suggestion: " only when the citation has at least one
        /// suggestion, and is empty otherwise.
        /// </summary>
        private void TextBlockSuggestionCaption_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                System.Windows.Controls.TextBlock tbSuggCaption = (System.Windows.Controls.TextBlock)sender;
                if (tbSuggCaption.DataContext is CitationViewModel)
                {
                    if (((CitationViewModel)tbSuggCaption.DataContext).SuggestionsForCitation.Count > 0)
                        tbSuggCaption.Text = "Suggestion: ";
                    else
                        tbSuggCaption.Text = string.Empty;
                }

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Renders the citation's marked-up text into the TextBlock together with its signal icon
        /// and correctness flag, each time the binding updates.
        /// </summary>
        private void tbCitationRich_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                System.Windows.Controls.TextBlock tbcRich = (System.Windows.Controls.TextBlock)sender;
                if (tbcRich.DataContext is CitationViewModel)
                {
                    CitationViewModel viewModel = (CitationViewModel)tbcRich.DataContext;
                    MarkupTextConverterHelper.ConvertMarkUp(viewModel.CitationRichText, tbcRich, viewModel.IconShepardSignal, viewModel.IsCorrect);
                }

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

        /// <summary>
        /// Converts the percentage zoom into a uniform scale, for example 150 becomes 1.5. A
        /// LayoutTransform is used so layout and scrollbars account for the scaled size, and a
        /// ZoomValue of 0 would shrink the grid to nothing.
        /// </summary>
        void ApplyZoomValue()
        {
            double zoomScale = _viewModel.ZoomValue / 100d;
            var transform = new ScaleTransform(zoomScale, zoomScale);
            CcfMainGrid.LayoutTransform = transform;
        }


        /// <summary>
        /// At a scale of exactly 1 (96 DPI or lower) the grid's horizontal scrollbar is disabled.
        /// Any other value, including 1.5 at 144 DPI or the 0.0 returned on failure, turns it to
        /// Auto.
        /// </summary>
        private void SetScrollViewerProperty(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GetDPIPercentage(PresentationSource.FromVisual(this)).Equals(1))
                {
                    CCFDataGrid.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
                }
                else
                {
                    CCFDataGrid.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
                }
            }
            catch (Exception ex)
            {

                AddInTrace.WriteException(ex);
            }
        }
        private static double GetDPIPercentage(PresentationSource presentationSource)
        {
            double dpiXNumeric = 0.0;
            double dpiPercentage = 0.0;

            try
            {
                // M11 is the horizontal scale from device-independent units to pixels, so only the
                // X axis is considered. For example, an M11 of 1.25 gives 120 DPI and a return
                // value of 1.25.
                dpiXNumeric = 96.0 * presentationSource.CompositionTarget.TransformToDevice.M11;

                // At 96 DPI or lower, the method returns exactly 1, and SetScrollViewerProperty
                // takes 1 to mean no scaling. Above 96 it returns the scale over 96 instead:
                // 144 DPI gives 144 / 96 = 1.5, and 192 DPI gives 2.0.
                if (dpiXNumeric > 96.0)
                {
                    dpiPercentage = dpiXNumeric / 96.0;
                }
                else
                {
                    dpiPercentage = 1;
                }

                return dpiPercentage;
            }
            catch (Exception ex)
            {
                // If the presentation source is null or has no composition target, the exception
                // lands here. The method then returns whatever dpiPercentage held at that point,
                // which is 0.0 if the first calculation failed.
                AddInTrace.WriteException(ex);
                return dpiPercentage;
            }
        }

        #region Help
        private void imgHelp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Builds the help URL by substituting the current user's entitlement mapping into the
            // configured CCFHelpURL format. A format without a {0} placeholder simply drops the
            // mapping.
            HelpWindow helpWindow = new HelpWindow(string.Format(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CCFHelpURL"),
                String.Format(Helper.Preferences.Current.GetEntitlementMappingForCurrentUser())));

            // Show opens the help window without blocking, unlike the modal dialogs elsewhere in
            // this control.
            helpWindow.Show();
        }
        #endregion
    }
    #endregion
}
