using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.TaskPane.Helpers;
using Telbeno.Zalsatia.TaskPane.ViewModels;
using Telbeno.Zalsatia.TaskPaneManager;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Telbeno.Zalsatia.Diagnostics.Service;

namespace Telbeno.Zalsatia.TaskPane.Views
{
    public partial class TableOfAuthoritiesView : UserControl, ITaskPaneView
    {
        #region Private Declarations
        TableOfAuthoritiesViewModel _viewModel;
        Microsoft.Office.Interop.Word.Document _doc;
        private string _searchString = string.Empty;
        private bool _isSearch;
        private bool _isFirst = true;
        #endregion

        private TableOfAuthoritiesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor with Document having TOA present/absent
        /// </summary>
        public TableOfAuthoritiesView(Microsoft.Office.Interop.Word.Document doc, IOfficeWindow officeWindow)
        {
            _searchString = string.Empty;
            _isFirst = true;
            try
            {
                InitializeComponent();

                _doc = doc;

                _viewModel = DataContext as TableOfAuthoritiesViewModel;
                // The view model exists only after InitializeComponent, because the XAML creates
                // it as the DataContext. These assignments must therefore come after that call.
                _viewModel.Doc = doc;
                _viewModel.OfficeWindow = officeWindow;
                _viewModel.ZoomValue = Telbeno.Zalsatia.Helper.Preferences.Current.ToaZoomValue;
                // The saved zoom preference is applied before the view is first shown.
                ApplyZoomValue();

                // Refreshes the TOA view based on the selected citation from the document
                VBAMacros.citeClicked += new VBAMacros.CiteClicked(CitationSelectedInDocument);

                //Bug# 335375: Disable the button until any action is performed
                AddHeading.IsEnabled = false;
            }
            catch (Exception ex)
            {
                // A failure here is only logged, so the view can exist with no view model.
                // Handlers that use _viewModel would then throw.
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Scrolls to the citation in the Document.
        /// </summary>
        /// <param name="sender">Contains the returned object.</param>
        /// <param name="e">Contains the Bookmark of the Selected Citation</param>
        private void CitationSelectedInDocument(object sender, VBAMacros.ClickEventArgs e)
        {
            try
            {
                //Instrumentation Service for Citation Selected in Document
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.CitationSelectedText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.CitationSelectedText));

                // The bookmark from the clicked citation drives the scroll in the task pane, the
                // opposite direction of dgTOA_SelectionChanged.
                _viewModel.ScrollToSelectedCiteInDocument(e.bookmark);
            }
            catch (TableOfAuthorityException ex)
            {
                HandleDTException(ex.Message);
                AddInTrace.WriteException(ex);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #region ITaskPaneView Members

        /// <summary>
        /// Displays the TOA for the document if TOA is present.
        /// </summary>
        public bool PopulateView()
        {
            return PrepareToa();
        }

        /// <summary>
        /// Prepare the TOA
        /// </summary>
        /// <returns></returns>
        bool PrepareToa()
        {
            // Stays false when the dialog is cancelled, when preparation fails, when it yields no
            // entries, or when any non-rethrown exception occurs.
            bool result = false;
            DocumentOperation docOperation = DocumentOperation.TOA;

            try
            {
                //Determine the Loader to display
                if (_viewModel.WordControl.TOAExists(_doc))//TOA is present
                {
                    docOperation = DocumentOperation.TOAReport;
                }

                using (var progressScreen = new ProgressForm(docOperation, false))
                {
                    // The dispatcher that runs the queued work falls back to the current thread's
                    // dispatcher. The work touches dgTOA, so it has to run on the UI thread.
                    if (UIThreadSynchronization.Dispatcher == null)
                    {
                        UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    }
                    // The work is queued before ShowDialog because ShowDialog blocks this method.
                    // The queued call runs inside the dialog's message loop, and its finally block
                    // closes the form, which is what lets ShowDialog return.
                    UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() => { PrepareToaReport(progressScreen); }), System.Windows.Threading.DispatcherPriority.Render);

                    //Display the Loader in a modal window
                    progressScreen.ShowDialog();
                    result = progressScreen.ScreenResult;

                    if (result)
                    {
                        // A finished preparation that found no entries still counts as failure, so
                        // callers get false for an empty table.
                        result = _viewModel.TOAEntries.Count > 0;
                    }

                    //Fetch Headings List after TOA preparation
                    if (result)
                    {
                        // The heading list is only loaded when there is at least one entry, so it
                        // is never fetched for an empty table.
                        _viewModel.GetHeadingList();
                    }

                    // Each flag is reset before its exception is thrown, so a later call does not
                    // throw again for the same failure. Only one of the two is reported per call,
                    // and the authentication failure takes precedence.
                    if (_viewModel.AuthenticationException)
                    {
                        _viewModel.AuthenticationException = false;
                        throw new TelbenoAuthenticationException();
                    }
                    else if (_viewModel.JobPollException)
                    {
                        _viewModel.JobPollException = false;
                        throw new JobSubmissionServerException();
                    }
                }

                //To Avoid Crash - Quote from MSDN - will not block on repeated calls, meant to be called in a loop. When calling UI methods from background workers, those calls are placed in queue and sometimes when the queue is swamped with calls, it can become full (there is a limit) and cause a crash deep inside .net code. So we are letting UI code run whenever it can catch up by doing the below after closing the progress window
                System.Windows.Forms.Application.DoEvents();
                //To Avoid Leak : Memory Leak when closing the Toa window
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
            }
            catch (TelbenoAuthenticationException)
            {
                // A fresh exception of the same type is thrown so these two failures reach the
                // caller. Every other exception is only logged, and the method then returns false.
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException)
            {
                // The job server failure is rethrown carrying the "onetouchtoa" argument. The
                // exception caught inside the try is created without it.
                throw new JobSubmissionServerException("onetouchtoa");
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Refreshes the TOA Report
        /// </summary>
        public bool RefreshView()
        {
            bool result = false;
            DocumentOperation docOperation = DocumentOperation.TOA;

            try
            {
                //Determine the Loader to display
                if (_viewModel.WordControl.TOAExists(_doc))//TOA is present
                {
                    docOperation = DocumentOperation.TOAReport;
                }

                using (var progressScreen = new ProgressForm(docOperation, false))
                {
                    if (UIThreadSynchronization.Dispatcher == null)
                    {
                        UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    }
                    // Same ordering as in PrepareToa: the refresh work is queued first, and it
                    // runs while the modal progress dialog pumps messages.
                    UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() => { PrepareToaReport(progressScreen); }), System.Windows.Threading.DispatcherPriority.Render);

                    //Display the Loader in a modal window
                    progressScreen.ShowDialog();
                    // Unlike PrepareToa, a refresh counts as successful even when it yields zero
                    // entries, and it does not reload the heading list. The grid is rebound here
                    // as well as in PrepareToaReport.
                    if (progressScreen.ScreenResult)
                    {
                        dgTOA.ItemsSource = _viewModel.TOAEntries;
                        dgTOA.SelectedIndex = -1;
                    }
                    result = progressScreen.ScreenResult;

                    if (_viewModel.AuthenticationException)
                    {
                        _viewModel.AuthenticationException = false;
                        throw new TelbenoAuthenticationException();
                    }
                    else if (_viewModel.JobPollException)
                    {
                        _viewModel.JobPollException = false;
                        throw new JobSubmissionServerException();
                    }
                }

                //To Avoid Crash - Quote from MSDN - will not block on repeated calls, meant to be called in a loop. When calling UI methods from background workers, those calls are placed in queue and sometimes when the queue is swamped with calls, it can become full (there is a limit) and cause a crash deep inside .net code. So we are letting UI code run whenever it can catch up by doing the below after closing the progress window
                System.Windows.Forms.Application.DoEvents();
                //To Avoid Leak : Memory Leak when closing the Toa window
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
            }
            catch (TelbenoAuthenticationException)
            {
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException)
            {
                throw new JobSubmissionServerException("onetouchtoa");
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return result;
        }

        /// <summary>
        /// Prepares the TOA report while the progress screen is shown
        /// </summary>
        private void PrepareToaReport(ProgressForm progressScreen)
        {
            try
            {
                _viewModel.PrepareTOA(progressScreen);

                // A cancelled run always reports false, even if the authentication and job flags
                // are clear.
                if (!progressScreen.ViewModel.CancelToken.IsCancellationRequested)
                {
                    // ScreenResult is true only when neither the authentication flag nor the
                    // job-poll flag was set during preparation.
                    progressScreen.ScreenResult = !(_viewModel.AuthenticationException || _viewModel.JobPollException);
                }
                else
                {
                    progressScreen.ScreenResult = false;
                }

                if (progressScreen.ScreenResult)
                {
                    SetCCFHelpVisibility();
                    // ItemsSource is reassigned on the code side after preparation, and
                    // SelectedIndex -1 leaves no row selected. That keeps SelectionChanged from
                    // scrolling the document to a stale citation.
                    dgTOA.ItemsSource = _viewModel.TOAEntries;
                    dgTOA.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }
                AddInTrace.WriteException(ex);
            }
            finally
            {
                // Close runs here on every path, including after the catch block has already
                // closed the form. Closing is what ends the modal ShowDialog in the caller.
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }
            }
        }

        #region Delete TOA Entry Command
        /// <summary>
        /// Delete the Selected TOA entry (via delete key)
        /// </summary>
        private void DeleteTOAEntryExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Bound to the Delete key and the context menu. Any failure is only logged and not
                // shown to the user.
                _viewModel.DeleteTOAEntry();                
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

        #region Move Up Command
        /// <summary>
        /// Move up the TOA entry
        /// </summary>
        private void MoveUpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                _viewModel.MoveUp();
            }
            catch (TableOfAuthorityException ex)
            {
                HandleDTException(ex.Message);
                AddInTrace.WriteException(ex);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

        #region Move Down Command
        /// <summary>
        /// Move Down the TOA entry
        /// </summary>
        private void MoveDownExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {   
                _viewModel.MoveDown();
            }
            catch (TableOfAuthorityException ex)
            {
                HandleDTException(ex.Message);
                AddInTrace.WriteException(ex);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

        #region Format Options Command
        /// <summary>
        /// Shows the Format Options Pop up window
        /// </summary>
        private void FormatOptionsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                //Instrumentationr logging for FormatOptions
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.FormatOptionsText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.FormatOptionsClicked));

                _viewModel.GetAdvFormatting();
            }
            catch (TableOfAuthorityException ex)
            {
                HandleDTException(ex.Message);
                AddInTrace.WriteException(ex);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

        #region Add Command
        /// <summary>
        /// Add the newly found citn. to the list
        /// </summary>
        private void AddCitationExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                using (var progressScreen = new ProgressForm(DocumentOperation.AddCitation, false))
                {
                    if (UIThreadSynchronization.Dispatcher == null)
                    {
                        UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    }
                    // Same pattern as report preparation: the add work is queued at Render
                    // priority and runs while the modal progress dialog is shown.
                    UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() => { AddCitationToList(progressScreen); }), System.Windows.Threading.DispatcherPriority.Render);

                    progressScreen.ShowDialog();
                }
            }
            catch (TableOfAuthorityException ex)
            {
                HandleDTException(ex.Message);
                AddInTrace.WriteException(ex);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void AddCitationToList(ProgressForm progressScreen)
        {
            try
            {
                _viewModel.AddCitation();
                if (!progressScreen.ViewModel.CancelToken.IsCancellationRequested)
                {
                    // The result mirrors PrepareToaReport: true only when not cancelled and when
                    // no authentication or job-poll failure was flagged.
                    progressScreen.ScreenResult = !(_viewModel.AuthenticationException || _viewModel.JobPollException);
                }
                else
                {
                    progressScreen.ScreenResult = false;
                }
            }
            catch (Exception exception)
            {
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }
                // The view model maps the raw exception text to a user-facing message. When no
                // mapping exists, the general message is shown instead, so the user always sees
                // some text.
                string message = _viewModel.GetDisplayMessage(exception.Message);
                if (!string.IsNullOrEmpty(message))
                {
                    MessageBox.Show(message, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                AddInTrace.WriteException(exception);
            }
            finally
            {
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }
            }
        }

        #endregion

        #region Move Citations Command
        /// <summary>
        /// Move the Citations
        /// </summary>
        private void MoveCitationsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The checked rows are copied into SelectedTOAEntryList, which the move dialog
                // reads through the view model.
                var lstSelectedTOAEntries =
                    _viewModel.TOAEntries.Where(x => x.ChkMoveChecked).ToList();
                _viewModel.SelectedTOAEntryList.Clear();
                foreach (var item in lstSelectedTOAEntries)
                {
                    _viewModel.SelectedTOAEntryList.Add(item);
                }

                if (_viewModel.SelectedTOAEntryList != null)
                {
                    if (_viewModel.SelectedTOAEntryList.Count <= 0)
                    {
                        MessageBox.Show("No TOA entry has been selected", TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }

                    //Bug# 260122
                    //Check if you have chosen citations from more than 1 headings. 
                    //If yes then prompt the user and don't perform the action.
                    var selectedHeadings = _viewModel.SelectedTOAEntryList.Select(x => x.HeadingText).Distinct().ToList();
                    if (selectedHeadings != null && selectedHeadings.Count > 1)
                    {
                        MessageBox.Show(TaskPaneResources.TOAMoveCiteErrorMsg, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }

                    //Start Logging to Move Citation Window with menu
                    AddInTrace.WriteInfo("Move Citation - Before Populate TOA Header List");

                    // The heading list is filled before the dialog is created, because the dialog
                    // receives the view model in its constructor.
                    _viewModel.PopulateTOAHeaderList();

                    //End Logging to Move Citation Window with menu
                    AddInTrace.WriteInfo("Move Citation - Before TOAMoveCitation Dialog constructor");

                    var toaMoveCitationDialog = new TOAMoveCitation(_viewModel);

                    //Start Logging to Move Citation Window with menu
                    AddInTrace.WriteInfo("Move Citation - Before TOAMoveCitation Dialog ShowDialog");

                    var dialogResult = toaMoveCitationDialog.ShowDialog();

                    //Logging to Move Citation Window with menu
                    if (dialogResult != null)
                    {
                        AddInTrace.WriteInfo("Move Citation - After TOAMoveCitation Dialog ShowDialog - return value = " + dialogResult.ToString());
                    }
                    else
                    {
                        AddInTrace.WriteInfo("Move Citation - After TOAMoveCitation Dialog ShowDialog");
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

        #region Refresh Report Command
        /// <summary>
        /// On Click of Refresh Report Button, refresh TOA Report
        /// </summary>
        private void RefreshReportExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                //Determining the DialogResult of Yes or No presses in confirmation box
                CustomMessageReturn refreshResult = CustomMessageBox.Show(TaskPaneResources.RefreshReportDialogTOAResultMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, CustomMessageButtons.YesNo, CustomMessageIcons.None);

                //Not to Refresh Report unless Yes is pressed
                if (refreshResult != CustomMessageReturn.Yes)
                {
                    return;
                }

                //Instrumentationr logging for RefreshReport
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.RefreshReportText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.RefreshReportClicked));
                RefreshView();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

        #region Insert TOA Command
        /// <summary>
        /// Insert TOA entry
        /// </summary>
        private void InsertToaExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                //Instrumentation
                InstrumentationHelper.SetPerformanceParameters();

                string toaOperation = _viewModel.ToaAction;

                // The label on the button decides which instrumentation event is logged. Any other
                // label logs nothing but still runs InsertTOA.
                if (toaOperation == TaskPaneResources.InsertTOALabel)
                {
                    //Instrumentation-5.9
                    //Instrumentationr logging for InsertTOA
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, toaOperation, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.InsertToaClicked));
                }
                else if (toaOperation == TaskPaneResources.UpdateTOALabel)
                {
                    //Instrumentationr logging for UpdateTOA
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, toaOperation, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.UpdateToaClicked));
                }

                // The whole pane is hidden once the table has been inserted or updated in the
                // document.
                if (_viewModel.InsertTOA())
                {
                    Visibility = Visibility.Hidden;
                }

                //Instrumentation : Displaying Date
                InstrumentationHelper.ShowPerformanceMessage("Insert TOA");
            }
            catch (TableOfAuthorityException ex)
            {
                HandleDTException(ex.Message);
                AddInTrace.WriteException(ex);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

        #region Select Page No
        /// <summary>
        /// This is invoked when user selects the page number
        /// </summary>        
        private void SelectPageNoExecuted(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink page = (Hyperlink)sender;
                // The page number comes from the hyperlink's CommandParameter, which is bound to
                // one of the row's PageNumbers.
                _viewModel.SetPageNumber(page.CommandParameter.ToString());
                //Instrumentation
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.SelectPageText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.SelectPageClicked + page.CommandParameter.ToString()));
            }
            catch (TableOfAuthorityException ex)
            {
                HandleDTException(ex.Message);
                AddInTrace.WriteException(ex);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

        #region Unloaded

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing with a new delegate works because delegates compare equal by target
            // and method. Without this, the static event would keep the view alive and keep
            // calling it.
            VBAMacros.citeClicked -= new VBAMacros.CiteClicked(CitationSelectedInDocument);

            _viewModel.UnSubscribeEvent();
        }

        #endregion

        #region Edit Heading

        /// <summary>
        /// Start the EditMode on DoubleClick
        /// </summary>
        private void txtHeading_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //if all the three setting are not done for RichTextBox it doesn't react to mouse click or double, so it is set explanatory
            RichTextBox rtf = (RichTextBox)sender;
            // A read-only box with the default look does not react to clicks. Read-only mode,
            // background and caret are all changed to make edit mode visible and usable.
            rtf.IsReadOnly = false;
            rtf.Background = Brushes.LightSkyBlue;
            rtf.CaretBrush = Brushes.Black;
            //to Manually set the LostFocus
            rtf.LostFocus -= new RoutedEventHandler(txtHeading_LostFocus);
            rtf.LostFocus += new RoutedEventHandler(txtHeading_LostFocus);
        }


        /// <summary>
        /// End the EditMode on LostFocus
        /// </summary>
        private void txtHeading_LostFocus(object sender, RoutedEventArgs e)
        {
            RichTextBox rtf = (RichTextBox)sender;
            try
            {
                //Convert the FlowDocument to  Markup only text to prepare the english text to save
                var engText = MarkupTextConverterHelper.ReturnCompleteText(rtf.Document);

                if (!string.IsNullOrEmpty(engText))
                {
                    // editToggle is looked up by name in the same row template, so the toggle is
                    // reset on the row being edited.
                    var editToggle = (ToggleButton)rtf.FindName("editToggle");

                    //on renaming - if heading changes update in the child and LostFocus is performed
                    if (_viewModel.RenameHeading(engText.Trim()))
                    {
                        if (rtf.DataContext is TOAEntryViewModel)
                        {
                            //Editing the toa entry into RichTextBox has lost all its formatting
                            ((TOAEntryViewModel)rtf.DataContext).FullText = engText;
                        }
                    }
                    else
                    {
                        rtf.GetBindingExpression(Control.IsEnabledProperty).UpdateTarget();
                    }

                    // Read-only mode and the unchecked toggle are restored only for non-empty
                    // text. An empty heading leaves the box editable.
                    rtf.IsReadOnly = true;
                    editToggle.IsChecked = false;
                }
                else
                {
                    throw new TableOfAuthorityException("Table of Authority heading cannot be null or empty.");
                }
            }
            catch (TableOfAuthorityException aex)
            {
                HandleDTException(aex.Message);
                AddInTrace.WriteException(aex);

                // PWR:5.7 we need to Set Document manually only for Richtextbox binding since
                //Telbeno.Zalsatia.TaskPane.Helpers.RichTextBox don't support Mode=TwoWay, so we can't use UpdateSource()
                rtf.GetBindingExpression(BindableRichTextBox.DocumentProperty).UpdateTarget();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        //Targetupdate is fired only when there is new value and after setting this new value.
        private void txtHeading_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            try
            {
                RichTextBox rtf = (RichTextBox)sender;

                if (rtf.DataContext is TOAEntryViewModel context)
                {
                    //We need to get the RichtextBox content against markup xml
                    var document = MarkupTextConverterHelper.ConvertSuggestionDocument(context.FullText);
                    if (document != null)
                    {
                        rtf.Document = document;
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void txtCitation_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            try
            {
                RichTextBox rtf = (RichTextBox)sender;
                //We only support TOAEntryViewModel
                if (rtf.DataContext is TOAEntryViewModel context)
                {
                    //We need to get the RichtextBox content against markup xml
                    var document = MarkupTextConverterHelper.ConvertSuggestionDocument(context.FullText);
                    if (document != null)
                    {
                        rtf.Document = document;
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        //Edit toggle button
        private void editToggle_Checked(object sender, RoutedEventArgs e)
        {
            //Instrumentationr logging for EditHeadingText
            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.EditHeadingTextClick, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.EditHeadingTextClick));

            ToggleButton toggleBtn = (ToggleButton)sender;
            // txtHeading is found in the toggle's name scope, which is the row template, so only
            // this row's heading becomes editable.
            RichTextBox rtf = (RichTextBox)toggleBtn.FindName("txtHeading");
            rtf.IsReadOnly = false;
            // Removing the handler before adding it keeps a single LostFocus subscription however
            // many times editing is started.
            rtf.LostFocus -= new RoutedEventHandler(txtHeading_LostFocus);
            rtf.LostFocus += new RoutedEventHandler(txtHeading_LostFocus);
            rtf.Focus();
        }
        #endregion

        #region Selection Changed        

        private void dgTOA_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            //Highlight the citation.
            if ((_viewModel.SelectedTOAEntry != null) && (!_viewModel.SelectedTOAEntry.IsHeading) && (_viewModel.SelectedCitation != null))
            {
                _viewModel.WordControl.ScrollToCite(_viewModel.SelectedCitation);
            }

            // Keeps the selected row visible when the selection is changed from code, for example
            // by a citation clicked in the document.
            if (dgTOA.SelectedItem != null)
                dgTOA.ScrollIntoView(dgTOA.SelectedItem);
        }

        #endregion

        #region Show Error Message

        private void HandleDTException(string toaErrorMsg)
        {
            // The raw exception text is mapped by the view model before it is shown, so the user
            // sees its wording.
            MessageBox.Show(_viewModel.GetErrorMessage(toaErrorMsg), TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }


        #endregion

        #region Word Wheel

        /// <summary>
        /// To set the Combobox popup from 'top' to 'bottom'
        /// </summary>
        private void cmbSearch_Loaded(object sender, RoutedEventArgs e)
        {
            // PART_Popup only exists after the template is applied, which is why this runs on
            // Loaded. A template without that part leaves the placement unchanged.
            Popup popup = cmbSearch.Template.FindName("PART_Popup", cmbSearch) as Popup;

            if (popup != null)
                popup.Placement = PlacementMode.Bottom;
        }

        /// <summary>
        /// Focus to the combobox textbox when dropdown closes
        /// </summary>
        private void cmbSearch_DropDownClosed(object sender, System.EventArgs e)
        {
            try
            {
                //Work around for the focus issue.
                //When you select an item from the drop down, focus is lost
                //We disabled that.
                TextBox textBox = (TextBox)cmbSearch.Template.FindName("PART_EditableTextBox", cmbSearch);
                int pos = textBox.CaretIndex;
                Point mousePosition = Mouse.GetPosition(this);
                // Hit-tests at the mouse position. FilterCallback moves focus to the first
                // focusable control under the pointer and stops there, so a click outside the
                // combo still lands focus where the user clicked.
                VisualTreeHelper.HitTest(
                  this,
                  new HitTestFilterCallback(FilterCallback),
                  new HitTestResultCallback(ResultCallback),
                  new PointHitTestParameters(mousePosition));

                // With no selection, focus goes back to the combo's text box and the caret returns
                // to its saved index, so typing can continue where it left off.
                if (cmbSearch.SelectedValue != null)
                {
                    // A selection that arrives while _isSearch is set leaves the typed letters in
                    // place. The flag is cleared so the next close is not treated as a search
                    // again.
                    if (_isSearch && cmbSearch.Text.Length > 0)
                    {
                        //If we landed here and isSearch is true then it is wrong input,
                        //we keep the typed letters
                        //but lose control.Hence setting IsSearch to false in TO case.
                        _isSearch = false;
                    }
                }
                else
                {
                    //Changed the code to maintain focus in combobox for WINDOWS7 OS
                    cmbSearch.Focus();
                    //Move the caret to the position remembered
                    textBox.Select(pos, 0);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Close the dropdown when it opens with out any typed text.
        /// </summary>
        private void cmbSearch_DropDownOpened(object sender, EventArgs e)
        {
            // An empty box has nothing to filter, so the dropdown is closed as soon as it opens.
            if (string.IsNullOrEmpty(cmbSearch.Text))
                cmbSearch.IsDropDownOpen = false;
        }

        /// <summary>
        /// Callback for hit testing
        /// </summary>
        private HitTestFilterBehavior FilterCallback(DependencyObject o)
        {
            //Find the control with Focus
            Control control = o as Control;
            //Does it support focus
            if (control != null && !(o is TableOfAuthoritiesView))
            {
                if (control.Focusable)
                {
                    control.Focus();
                    return HitTestFilterBehavior.Stop;
                }
            }
            return HitTestFilterBehavior.Continue;
        }

        private HitTestResultBehavior ResultCallback(HitTestResult r)
        {
            return HitTestResultBehavior.Continue;
        }

        //This is called when you the cell has the focus
        private void AddHeadingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AddTOAHeading();
        }

        /// <summary>
        /// KeyDown event handler to verify if the user has pressed 'Enter' key after typing.
        /// If yes then the TOA heading is added from the current 'SearchText' attribute 
        /// of the textbox.
        /// </summary>        
        private void cmbSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter with empty text is ignored, matching the disabled Add button.
            if ((e.Key == Key.Return) && !(string.IsNullOrEmpty(cmbSearch.Text)))
            {
                AddTOAHeading();
            }
        }

        /// <summary>
        /// Event to populate the WW items on a changed in the IDE text
        /// This gets called both for Wordwheel selection and text change
        /// in the IDE  combo
        /// There is a corresponding handler for Wordwheel selction that
        /// calls its own specific actions
        /// </summary>  
        private void ComboBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            //Bug# 343374 - Enhanced AddNewHeading name with Drop down.
            try
            {
                // Marks that the text came from typing or selection. cmbSearch_DropDownClosed
                // reads this flag to decide whether a selection replaced typed text.
                _isSearch = true;
                //Bug# 335375: Clear the Validation message once user selects the another headings for typing
                txtSearchBlock.Text = string.Empty;

                TextBox textBox = (TextBox)cmbSearch.Template.FindName("PART_EditableTextBox", cmbSearch);
                int pos = textBox.CaretIndex;
                if (!string.IsNullOrEmpty(cmbSearch.Text))
                {
                    //Get the search string from control
                    //Bug# 259866
                    if (_isFirst)
                    {
                        _searchString = cmbSearch.Text;
                    }
                    else
                    {
                        _isFirst = true;
                        cmbSearch.Text = _searchString;
                    }

                    //If the Combobox text is not empty then populate the combobox 
                    //with Heading list. 
                    if (!_searchString.Equals(string.Empty))
                    {
                        //Bug# 343374 - Enhanced AddNewHeading name with Drop down.
                        //Changing the logic of populating the WW popup to ensure when
                        //a user clicks on a item with down arrow, through keyboard then 
                        //the WW is not populated, because there is nothing in the filter.
                        //Even if the index is -1 we need to check the search string, 
                        //because the user who types in the string, can still click on the list.
                        if (cmbSearch.SelectedValue == null
                            || (cmbSearch.SelectedValue != null
                            && !(cmbSearch.SelectedValue.Equals(_searchString))))
                        {
                            //Set_isFirts to false, because we don't want to type as text and another type in WW popup.
                            _isFirst = false;
                            //WW issue #487
                            //On click of down arrow, the drop down in collapsed state
                            //selected index should change to -1 for the previously selected heading in WW 
                            cmbSearch.SelectedIndex = -1;
                            //Once the index is cleared, revert it back to true.
                            _isFirst = true;
                            //Update the wordwheel source based on the new text.
                            _viewModel.PopulateWordwheel(_searchString);
                            //If there are values in the HeadingsWordWheel then
                            //open the combobox popup and set the focus to the
                            //textbox.
                            if (_viewModel.HeadingsWordWheel.Count > 0)
                            {
                                //When closed and opened only the data was updating, rest the state was not
                                //updating. WW fails. To avoid this.
                                cmbSearch.IsDropDownOpen = false;
                                // Closing and reopening forces the popup to refresh its state, not
                                // just its items. The text and the cleared index are then put
                                // back, because opening the dropdown can replace the text.
                                cmbSearch.IsDropDownOpen = true;
                                cmbSearch.Text = _searchString;
                                //WW issue #487
                                //Clear the selected Index before retaining the search string
                                cmbSearch.SelectedIndex = -1;
                            }
                            else
                            {
                                //Work around for the Bug# 261269
                                cmbSearch.Text = _searchString;
                                //If there are no search values then close the popup
                                cmbSearch.IsDropDownOpen = false;
                            }
                            // StaysOpenOnEdit keeps the popup open while the user goes on typing
                            // in the editable box.
                            cmbSearch.StaysOpenOnEdit = true;
                        }
                    }
                    else
                    {
                        //if the search string is emtpy then close the 
                        //drop down popup, and disable the AddNewHeading
                        //and clear the SearchText property and clear the
                        //HeadingsWordWheel and cmbSearch selected index.
                        cmbSearch.IsDropDownOpen = false;
                        // Both the field and the box are cleared together, so the next keystroke
                        // starts a new search from empty.
                        _searchString = cmbSearch.Text = string.Empty;
                        _viewModel.HeadingsWordWheel.Clear();
                        //WW issue #487
                        //On click of 'X' button clear, the last selected index
                        cmbSearch.SelectedIndex = -1;
                    }
                    //After each change in text,       
                    //restore the caret position again, to the place, after we dismissed the popup.
                    textBox.Select(pos, 0);
                    //Bug# 335375: Enable the button once text is typed
                    AddHeading.IsEnabled = true;
                }
                else
                {
                    //Puting else, as we have other conditions as well above.
                    //if _isFirst is false. this need not true for all.
                    cmbSearch.IsDropDownOpen = false;
                    //Bug# 335375: Disable the button until any action is performed
                    AddHeading.IsEnabled = false;
                }
            }
            catch (Exception generalEx)
            {
                // On any failure the popup is closed and Add is disabled, so a half-updated word
                // wheel cannot be used to add a heading.
                cmbSearch.IsDropDownOpen = false;
                AddHeading.IsEnabled = false;
                AddInTrace.WriteException(generalEx);
            }
            finally
            {
                //Bug#-288782
                if (_viewModel.TOAEntries.Count == 0)
                {
                    AddHeading.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Adding the TOA heading by checking if the pressed key in the 
        /// window is "Enter".
        /// </summary>
        private void AddTOAHeading()
        {
            try
            {
                string heading = cmbSearch.Text;
                // The heading is trimmed before it is added. The box is cleared only after
                // AddHeading succeeds, so a rejected heading stays in the box for correction.
                _viewModel.AddHeading(heading.Trim());
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.AddHeadingText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.AddHeadingClicked + heading));
                cmbSearch.Text = string.Empty;
            }
            catch (TableOfAuthorityException ex)
            {
                HandleDTException(ex.Message);
                AddInTrace.WriteException(ex);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #endregion


        //to print the Toa Report
        private void btnTOAPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.TOAPrintClicked, OfficeAppType.Word.ToString(), string.Empty, null, null, null, null));
                DeliveryReportHelper.ReportPrint(_viewModel, DocumentOperation.TOA, null);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        //to Mail the Toa Report as Attachment
        private void btnTOAEmail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.TOAEmailClicked, OfficeAppType.Word.ToString(), string.Empty, null, null, null, null));
                DeliveryReportHelper.ReportEmail(_viewModel, DocumentOperation.TOA, null);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        //To show the Zoom popup
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ZoomDialog zoomDialog = new ZoomDialog(_viewModel);
            zoomDialog.ShowDialog();
            // The zoom is reapplied after the dialog closes, because the dialog changes ZoomValue
            // on the shared view model.
            ApplyZoomValue();
        }

        //To apply the Zoom
        private void ApplyZoomValue()
        {
            // ZoomValue is a percentage, so 150 becomes a scale of 1.5. LayoutTransform makes the
            // grid re-measure at the new size, so scrollbars follow the zoom.
            double val = _viewModel.ZoomValue / 100d;
            ScaleTransform transform = new ScaleTransform(val, val);
            TOAMainGrid.LayoutTransform = transform;
        }

        //To Disable/Enable the Move/Delete button based on multiple CheckBox selection when Category CheckBox is checked
        private void chkMoveCategory_Checked(object sender, RoutedEventArgs e)
        {
            //Enable Move by default - Bug524511
            _viewModel.IsMultiMoveEnabled = true;

            //Enable Delete by default - Bug524511
            _viewModel.IsMultiDeleteEnabled = true;

            //Get the list of entries having same active category.
            var categoryToMove = _viewModel.TOAEntries.Where(x => x.ChkMoveChecked).Select(x => x.HeadingText).Distinct().ToList();

            //Check if the selected citations are more than one and the heading(active categories) are different; If Yes, then the non-active menus will be disabled, else enabled.
            if (categoryToMove != null && categoryToMove.Count > 1)
            {
                MessageBox.Show(TaskPaneResources.TOAMoveCiteErrorMsg, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                //Then disable Move if multiple selection occurred
                _viewModel.IsMultiMoveEnabled = false;

                //Then disable Delete if multiple selection occurred
                _viewModel.IsMultiDeleteEnabled = false;
            }
        }

        //To Disable/Enable the Move/Delete button based on multiple CheckBox selection when Category CheckBox is unchecked
        private void chkMoveCategory_Unchecked(object sender, RoutedEventArgs e)
        {
            //Get the list of entries having same active category.
            var categoryToMove = _viewModel.TOAEntries.Where(x => x.ChkMoveChecked).Select(x => x.HeadingText).Distinct().ToList();

            //Check if the selected citations are more than one and the selected heading(active categories) are same; If Yes, then the non-active menus will be disabled, else enabled.
            if (categoryToMove != null && categoryToMove.Count <= 1)
            {
                //Then enable Move if multiple selection not occurred
                _viewModel.IsMultiMoveEnabled = true;

                //Then enable Delete if multiple selection not occurred
                _viewModel.IsMultiDeleteEnabled = true;

                //Disable Move/Delete if no rows are found on uncheck event than minimum '1'
                if (categoryToMove.Count == 0)
                {
                    _viewModel.IsMultiMoveEnabled = false;
                    _viewModel.IsMultiDeleteEnabled = false;
                }
            }
        }

        //Bug#-344067
        private void AddCategoryExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The Add Category button toggles the heading panel rather than only showing it.
            _viewModel.ShowAddHeading = !_viewModel.ShowAddHeading;
        }

        //PWR2.3- Manage Citation Command
        private void ManageCitationExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var citeToMoveDelete = _viewModel.TOAEntries.Where(x => x.ChkMoveChecked).ToList();

            // With nothing checked, the menu is suppressed and a message explains why. Mixed
            // headings are refused with the same rule as Move.
            if (citeToMoveDelete == null || citeToMoveDelete.Count < 1)
            {
                MessageBox.Show("You must first select one or more citations before completing the actions available from Manage Citations.", TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                _viewModel.ShowUpdateCiteMenu = false;
            }
            else if (citeToMoveDelete.Select(x => x.HeadingText).Distinct().ToList().Count > 1)
            {
                MessageBox.Show(TaskPaneResources.TOAMoveCiteErrorMsg, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                //Then disable Move if multiple selection occurred
                _viewModel.IsMultiMoveEnabled = false;

                //Then disable Delete if multiple selection occurred
                _viewModel.IsMultiDeleteEnabled = false;

                _viewModel.ShowUpdateCiteMenu = false;

            }
            else
            {
                _viewModel.ShowUpdateCiteMenu = true;
            }
            //Context menu open
            var cm = this.FindResource("cmUpdateCite") as System.Windows.Controls.ContextMenu;
            // The menu opens only when the checks above passed. It takes its DataContext from
            // PlacementTarget, which is the Manage Citations button.
            //Rendering the context menu next to button control
            cm.PlacementTarget = ManageCitationBtn;
            cm.Placement = PlacementMode.Bottom;
            cm.IsOpen = _viewModel.ShowUpdateCiteMenu;
        }

        //PWR2.3- Delete multiple Citation Command
        private void DeleteCitationsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var lstSelectedTOAEntries =
                _viewModel.TOAEntries.Where(x => x.ChkMoveChecked).ToList();
            // Same selection copy as for moving, so DeleteMultipleTOAEntry sees exactly the
            // checked rows.
            _viewModel.SelectedTOAEntryList.Clear();
            foreach (var item in lstSelectedTOAEntries)
            {
                _viewModel.SelectedTOAEntryList.Add(item);
            }

            if (_viewModel.SelectedTOAEntryList != null)
            {
                if (_viewModel.SelectedTOAEntryList.Count <= 0)
                {
                    MessageBox.Show("No TOA entry has been selected", TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                _viewModel.DeleteMultipleTOAEntry();
            }
        }
        //PWR2.3- Close Manage Citation Popup
        private void cmUpdateCite_ContextMenuClosed(object sender, RoutedEventArgs e)
        {
            // Closing the menu by any means resets the flag, so the next click re-validates the
            // selection.
            _viewModel.ShowUpdateCiteMenu = false;
        }

        //To open the help window - on click of ?.
        private void imgHelp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The help link is built from a configured format string, with the current user's
            // entitlement mapping filled into its placeholder.
            string url = string.Format(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("TOAHelpURL"), string.Format(Telbeno.Zalsatia.Helper.Preferences.Current.GetEntitlementMappingForCurrentUser()));
            Telbeno.Zalsatia.Helper.HelpWindow helpWindow = new Telbeno.Zalsatia.Helper.HelpWindow(url);
            helpWindow.Show();
        }

        //Display the '?' button and help text only for the matching adaptation.
        private void SetCCFHelpVisibility()
        {
            // The help icon and text are shown only for the CCAGPWR adaptation and are hidden for
            // every other one. This runs after each successful report preparation.
            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.CCAGPWR))
            {
                imgHelp.Visibility = Visibility.Visible;
                tbHelp.Visibility = Visibility.Visible;
            }
            else
            {
                imgHelp.Visibility = Visibility.Collapsed;
                tbHelp.Visibility = Visibility.Collapsed;
            }
        }
    }
}
