/*
 * Runs a quotation check on a Word document and shows the results in a task-pane grid, with a
 * details panel per row, a narrow-by filter, zoom control and a split-pane web preview.
 * PopulateView and RefreshView reach PrepareReport through the same pattern. The report work is
 * queued on the dispatcher, and then a modal ProgressForm is shown while DoCheckQuotes runs and
 * the grid is bound. Most state lives in the view model that the XAML assigns as DataContext: the
 * document, the quotation and filter lists, and the authentication and job-poll flags that
 * PrepareCheckQuotes turns into exceptions. Inside the view, isRowVisibleChanged links the
 * row-details handler to the grid click handler. m_waitControl and _url link the opening of a
 * preview to its page-completed event and the view-in-browser button.
 */
namespace Telbeno.Zalsatia.TaskPane.Views
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Diagnostics.Service;
    using Telbeno.Zalsatia.ExceptionHandler;
    using Telbeno.Zalsatia.Helper;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.Preferences.UserControls;
    using Telbeno.Zalsatia.TaskPane.Helpers;
    using Telbeno.Zalsatia.TaskPane.ViewModels;
    using Telbeno.Zalsatia.TaskPaneManager;
    using Microsoft.Office.Interop.Word;

    /// <summary>
    /// Interaction logic for CheckQuotesView.xaml
    /// </summary>
    public partial class CheckQuotesView : UserControl, ITaskPaneView
    {
        /// <summary>
        /// The Word document being checked; it is handed to each details view that opens and is
        /// used to show the quote in Word.
        /// </summary>
        private Document _doc;
        private CheckQuotesViewModel _viewModel;
        /// <summary>
        /// Set when a row's details panel has just opened, so the grid click that follows does not
        /// close it again; the click handler clears it after every click.
        /// </summary>
        private bool isRowVisibleChanged;
        /// <summary>
        /// Wait control shown over the web preview while a page loads; null when none is shown.
        /// </summary>
        private WaitControl m_waitControl;
        /// <summary>
        /// Address last opened in the preview, kept so the view-in-browser button opens the same
        /// page; empty until a preview has been opened.
        /// </summary>
        private string _url = string.Empty;

        /// <summary>
        /// This parameterless path binds the control to itself rather than to a view model, so
        /// _viewModel stays null here; load failures are only logged.
        /// </summary>
        private CheckQuotesView()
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

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckQuotesView"/> class
        /// </summary>
        /// <param name="doc">passing the Document</param>
        /// <param name="officeWindow">passing the officeWindow</param>
        public CheckQuotesView(Document doc, IOfficeWindow officeWindow)
        {
            try
            {
                _doc = doc;

                // InitializeComponent must run before the DataContext cast below, since the view
                // model is whatever the XAML assigned.
                InitializeComponent();

                // If the DataContext is not a CheckQuotesViewModel, _viewModel is null and the
                // next line throws; the catch only logs it, leaving a view without a model.
                _viewModel = DataContext as CheckQuotesViewModel;
                _viewModel.Doc = doc;
                _viewModel.OfficeWindow = officeWindow;
                // The zoom percentage is restored from the saved preferences and applied to the
                // grid and browser at once.
                _viewModel.ZoomValue = Helper.Preferences.Current.CqZoomValue;
                ApplyZoomValue();
                // The preview pane starts collapsed so the quotation grid fills the view.
                MinimizeWebPagePreview();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Populate the view
        /// </summary>
        /// <returns>Returns whether the Populate the view is success or failed.</returns>
        public bool PopulateView()
        {
            // The filter toolbar stays hidden while the report is built and is shown again once
            // PrepareCheckQuotes returns or throws.
            headerToolBar.Visibility = Visibility.Hidden;
            try
            {
                return PrepareCheckQuotes();
            }
            finally
            {
                headerToolBar.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Refresh the view
        /// </summary>
        /// <returns>Returns whether the Refresh the view is success or failed.</returns>
        public bool RefreshView()
        {
            var result = false;
            try
            {
                // A refresh clears the narrow-by flag, so the rebuilt report starts unfiltered.
                _viewModel.IsNarrowByApplied = false;
                // Unlike PrepareCheckQuotes, the report is built with isNewDoc false, and the
                // authentication and job-poll flags are not turned into exceptions here; any
                // failure just yields false.
                using (var progressScreen = new ProgressForm(DocumentOperation.CheckQuotation, false))
                {
                    // The shared dispatcher is taken from the current thread on first use and
                    // reused afterwards.
                    UIThreadSynchronization.Dispatcher = UIThreadSynchronization.Dispatcher ?? System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    // The work is queued before ShowDialog is called. The modal dialog runs its
                    // own message loop, so the queued PrepareReport runs while the progress form
                    // is up. It closes the form when done, which lets ShowDialog return.
                    UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.PrepareReport(progressScreen, false);
                    }), System.Windows.Threading.DispatcherPriority.Render);
                    progressScreen.ShowDialog();

                    // ScreenResult is set by PrepareReport: true only when the check was not
                    // cancelled and raised neither the authentication nor the job-poll flag.
                    if (progressScreen.ScreenResult)
                    {
                        // Once the dialog has closed, the narrow-by list is rebuilt again and
                        // rebound to the combo.
                        _viewModel.PrepareNarrowByList();
                        NarrowByCombo.ItemsSource = _viewModel.NarrowByQuotationList;
                    }

                    result = progressScreen.ScreenResult;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

            return result;
        }

        /// <summary>
        /// Method used to prepare the check quotes view
        /// </summary>
        /// <returns>True, if the check succeeded and found quotations; otherwise false.</returns>
        public bool PrepareCheckQuotes()
        {
            var result = false;
            try
            {
                // Same queue-then-ShowDialog pattern as RefreshView, with isNewDoc left at its
                // default of true.
                using (var progressScreen = new ProgressForm(DocumentOperation.CheckQuotation, false))
                {
                    UIThreadSynchronization.Dispatcher = UIThreadSynchronization.Dispatcher ?? System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.PrepareReport(progressScreen);
                    }), System.Windows.Threading.DispatcherPriority.Render);
                    progressScreen.ShowDialog();

                    // A successful run that finds no quotations still yields false; for example,
                    // ScreenResult true with an empty QuotationsList returns false.
                    result = progressScreen.ScreenResult && _viewModel.QuotationsList.Count > 0;

                    // Each flag is reset before its exception is thrown, so a later run does not
                    // see a stale failure; the matching catch below passes the exception on to the
                    // caller.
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

                // After the dialog, pending Windows Forms messages are pumped. Garbage is then
                // collected, finalizers are run, and a second collection reclaims what those
                // finalizers released.
                System.Windows.Forms.Application.DoEvents();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
            catch (TelbenoAuthenticationException)
            {
                // Authentication failures leave this method as a new
                // TelbenoAuthenticationException, while other exceptions are logged and turned
                // into false.
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException)
            {
                // Job-poll failures are rethrown as a new JobSubmissionServerException carrying
                // the onetouchcq argument.
                throw new JobSubmissionServerException("onetouchcq");
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }

            return result;
        }

        /// <summary>
        /// Runs on the dispatcher while the progress form is modal. It performs the check, records
        /// success on the form, binds the results and closes the form on every path, so the
        /// caller's ShowDialog returns. isNewDoc is passed on to DoCheckQuotes; RefreshView passes
        /// false.
        /// </summary>
        private void PrepareReport(ProgressForm progressScreen, bool isNewDoc = true)
        {
            try
            {
                // The progress view model is read through dynamic binding, so CancelToken is
                // resolved at run time; if it has no such member, the binder throws and the catch
                // below reports a general error.
                dynamic progressViewModel = progressScreen.ViewModel;
                _viewModel.DoCheckQuotes(progressScreen, isNewDoc);
                if (!progressViewModel.CancelToken.IsCancellationRequested)
                {
                    // Success needs a run that was not cancelled and neither failure flag set;
                    // PrepareCheckQuotes reads the same flags afterwards to choose its exception.
                    progressScreen.ScreenResult = !_viewModel.AuthenticationException && !_viewModel.JobPollException;
                }
                else
                {
                    progressScreen.ScreenResult = false;
                }

                if (progressScreen.ScreenResult)
                {
                    SetCCFHelpVisibility();
                    CQDataGrid.ItemsSource = _viewModel.QuotationsList;
                    // Detaching before attaching keeps a single subscription however many times a
                    // report is built.
                    CQDataGrid.RowDetailsVisibilityChanged -= CQDataGrid_RowDetailsVisibilityChanged;
                    CQDataGrid.RowDetailsVisibilityChanged += CQDataGrid_RowDetailsVisibilityChanged;
                    _viewModel.PrepareNarrowByList();
                    NarrowByCombo.ItemsSource = _viewModel.NarrowByQuotationList;
                }
            }
            catch (Exception ex)
            {
                // On failure the form is closed before the general error message appears, and the
                // error is logged.
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }

                AddInTrace.WriteException(ex);
                MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            finally
            {
                // The form is closed on every path, which ends the caller's modal ShowDialog.
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }
            }
        }

        /// <summary>
        /// Runs when a row's details open or close. On opening, the details view is given the
        /// document, its pending changes are dropped through RemoveChanges, and the quote is shown
        /// in Word. The row's Tag marks the details as open for the click handler.
        /// </summary>
        private void CQDataGrid_RowDetailsVisibilityChanged(object sender, DataGridRowDetailsEventArgs e)
        {
            try
            {
                if (e.Row.DetailsVisibility == Visibility.Visible)
                {
                    // Set first, so the grid click that opened the details is not taken as a
                    // request to close them.
                    isRowVisibleChanged = true;
                    var quotationView = e.DetailsElement as QuotationView;
                    if (quotationView != null)
                    {
                        var viewModel = e.DetailsElement.DataContext as QuotationViewModel;
                        quotationView.SetDocument(_doc);
                        quotationView.RemoveChanges(viewModel);
                        viewModel.Quotation.showWordQuote(_doc, false);
                        e.Row.Tag = true;
                        // The selected row is scrolled into view at the first column and made
                        // current; with no selected cells, indexing SelectedCells throws and the
                        // catch logs it.
                        this.CQDataGrid.ScrollIntoView(this.CQDataGrid.SelectedItem, this.CQDataGrid.Columns[0]);
                        this.CQDataGrid.CurrentCell = this.CQDataGrid.SelectedCells[0];
                    }
                }
                else
                {
                    // A row whose details are closed has no Tag, so a later click on it leaves the
                    // selection alone.
                    e.Row.Tag = null;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Logs the close action to instrumentation, then closes the details by clearing the
        /// selection.
        /// </summary>
        private void QuotationCloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckQuotes, NetInsightResources.QuotationDetailsCloseText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.QuotationDetailsCloseClicked));
            CloseQuotationDetailsDialog();
        }

        /// <summary>
        /// Closing the details panel is done by clearing the grid selection; the command handlers
        /// here use this step.
        /// </summary>
        private void CloseQuotationDetailsDialog()
        {
            CQDataGrid.SelectedIndex = -1;
        }

        private void RefreshReport_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckQuotes, NetInsightResources.RefreshReportText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.RefreshReportClicked));
                // Refresh re-runs the check only after the user accepts the warning; Cancel leaves
                // the current report as it is.
                if (System.Windows.Forms.MessageBox.Show(TaskPaneResources.RefreshReportDialogResultCQMessage,
                    TaskPaneResources.TelbenoForMicrosoftOfficeText, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }

                RefreshView();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        private void GetSuggestedDocumentExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The view model supplies the address of the suggested document, which is then
                // opened in the split-pane preview.
                MaximizeWebPagePreview(_viewModel.OpenSuggestedDocumentInResearchBrowser());
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void SearchTelbenoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckQuotes, NetInsightResources.SearchTelbenoText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.SearchTelbenoClicked));
                // The view model supplies the search address, which opens in the same split-pane
                // preview.
                MaximizeWebPagePreview(_viewModel.SearchTelbenoInResearchBrowser());
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void ChangePinPointPageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // A case-insensitive match of the pinpoint text against the ChangePinPoint
                // resource only chooses which instrumentation event is logged; the same dialog
                // opens either way.
                if (string.Compare(_viewModel.SelectedQuotation.PinpointPageText, TaskPaneResources.ChangePinPoint, true).Equals(0))
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckQuotes, NetInsightResources.ReAssignPinPointPageText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.ReAssignPinPointClicked));
                }
                else
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckQuotes, NetInsightResources.ViewPinPointPageText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.ViewPinPointClicked));
                }

                // The dialog is given the shared view model and shown modally.
                var changeWindow = new ChangePinPointView(_viewModel);
                changeWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void UseCurrentExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // After the view model applies the current text, the narrow-by list is rebuilt and
                // rebound so the filter matches the changed data, and the details panel is closed.
                _viewModel.UseCurrent();
                _viewModel.PrepareNarrowByList();
                NarrowByCombo.ItemsSource = _viewModel.NarrowByQuotationList;
                CloseQuotationDetailsDialog();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void UseSuggestionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Same sequence as UseCurrentExecuted, applying the suggestion instead.
                _viewModel.UseSuggestion();
                _viewModel.PrepareNarrowByList();
                NarrowByCombo.ItemsSource = _viewModel.NarrowByQuotationList;
                CloseQuotationDetailsDialog();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        /// This function will help user to ignore the selected quote.
        private void NotAQuotationExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The quotation is marked only when the user confirms with OK; any other answer
                // leaves it unchanged.
                if (CustomMessageBox.Show("You have selected to mark this text as “not a quotation.” If you continue, the text will be removed from the list of quotations and will be ignored if you perform additional checks. To include the text again, you must first remove all citation metadata from the document and start the process again.", "Telbeno® for Microsoft® Office", CustomMessageButtons.OKCancel, CustomMessageIcons.Warning) == CustomMessageReturn.OK)
                {
                    _viewModel.MarkNotAQuote();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void CheckQuotesUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // When the control unloads, the view model's event subscriptions are released;
                // failures are only logged.
                _viewModel.UnSubscribeEvent();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #region Toolbar
        /// <summary>
        /// Looks up named parts of the toolbar template. The overflow area is shown only while
        /// items overflow, and the main panel then gets an 11-pixel right margin beside it. Parts
        /// missing from the template are skipped.
        /// </summary>
        private void ToolBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = toolBar.HasOverflowItems ? Visibility.Visible : Visibility.Collapsed;
            }

            var mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
            if (mainPanelBorder != null)
            {
                Thickness thickness = new Thickness(0, 0, 11, 0);
                mainPanelBorder.Margin = toolBar.HasOverflowItems ? thickness : new Thickness(0);
            }
        }
        #endregion

        /// <summary>
        /// Walks up the visual tree from the clicked element to its DataGridRow. If that row's
        /// details are open (Tag set) and this click did not just open them, the selection is
        /// cleared, which closes the details.
        /// </summary>
        private void CQDataGrid_Click(object sender, MouseButtonEventArgs e)
        {
            if (!isRowVisibleChanged)
            {
                DependencyObject element = (DependencyObject)sender;

                while (element != null && !(element is DataGridRow))
                {
                    element = System.Windows.Media.VisualTreeHelper.GetParent(element);
                }

                if (element == null)
                {
                    return;
                }

                if (element is DataGridRow)
                {
                    DataGridRow row = element as DataGridRow;
                    if (!isRowVisibleChanged && row.Tag != null)
                    {
                        CQDataGrid.SelectedIndex = -1;
                    }
                }
            }

            // Reset after every click, so the skip applies to a single click.
            isRowVisibleChanged = false;
        }

        private void btnCQEmail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckQuotes, NetInsightResources.CqEmailClicked, OfficeAppType.Word.ToString(), null, null, null, null, null));
                // Any narrow-by choice above index 0 is recorded as an applied filter before the
                // report goes to the delivery helper; index 0 is the unfiltered entry.
                _viewModel.IsNarrowByApplied = NarrowByCombo.SelectedIndex > 0;
                DeliveryReportHelper.ReportEmail(_viewModel, DocumentOperation.CheckQuotation, null);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void btnCQPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckQuotes, NetInsightResources.CqPrintClicked, OfficeAppType.Word.ToString(), null, null, null, null, null));
                // Same filter rule as the email report.
                _viewModel.IsNarrowByApplied = NarrowByCombo.SelectedIndex > 0;
                DeliveryReportHelper.ReportPrint(_viewModel, DocumentOperation.CheckQuotation, null);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Method to refresh the filter.
        /// </summary>
        private void RefreshReportFilter()
        {
            // Does nothing before a view model exists.
            if (this._viewModel != null)
            {
                if (NarrowByCombo.SelectedItem != null)
                {
                    if (NarrowByCombo.SelectedItem is QuotationNarrowByDetails)
                    {
                        var details = NarrowByCombo.SelectedItem as QuotationNarrowByDetails;
                        // QuotationTypeIndex 0 means no filter, so the grid goes back to the full
                        // list. Any higher index filters the quotations and binds the filtered
                        // list instead.
                        if (details.QuotationTypeIndex > 0)
                        {
                            _viewModel.IsNarrowByApplied = true;
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckQuotes, NetInsightResources.NarrowByComboClicked, OfficeAppType.Word.ToString(), null, null, null, null, null));
                            this._viewModel.GetFilteredQuotation(details, details.QuotationTypeIndex);
                            CQDataGrid.ItemsSource = _viewModel.FilteredQuotationsList;
                        }
                        else
                        {
                            _viewModel.IsNarrowByApplied = false;
                            CQDataGrid.ItemsSource = _viewModel.QuotationsList;
                        }
                    }

                    // After every filter change the combo source and the row-details handler are
                    // set again, with the handler still subscribed only once.
                    NarrowByCombo.ItemsSource = this._viewModel.NarrowByQuotationList;
                    CQDataGrid.RowDetailsVisibilityChanged -= CQDataGrid_RowDetailsVisibilityChanged;
                    CQDataGrid.RowDetailsVisibilityChanged += CQDataGrid_RowDetailsVisibilityChanged;
                }
                else
                {
                    // With no selection and a non-empty list, index 0 is chosen; setting
                    // SelectedIndex raises SelectionChanged, so this method runs again with that
                    // item selected.
                    if (this._viewModel.NarrowByQuotationList.Count > 0)
                    {
                        NarrowByCombo.SelectedIndex = 0;
                    }
                }
            }
        }

        private void NarrowByCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshReportFilter();
            // After the filter is applied, the toolbar's overflow popup is closed.
            headerToolBar.IsOverflowOpen = false;
        }

        /// <summary>
        /// Increase/Decrease the zoom
        /// </summary>
        /// <param name="sender">passing the Sender object </param>
        /// <param name="e">passing the event handle</param>
        private void TextBlock_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The zoom dialog edits the view model's ZoomValue; whatever value it holds when the
            // dialog closes is applied.
            var zoomDialog = new ZoomDialog(_viewModel);
            zoomDialog.ShowDialog();
            ApplyZoomValue();
        }

        /// <summary>
        /// Method to apply zoom value.
        /// </summary>
        private void ApplyZoomValue()
        {
            // ZoomValue is a percentage applied to the grid as a layout scale; for example, 150
            // gives a scale of 1.5.
            double zoom = _viewModel.ZoomValue / 100d;
            System.Windows.Media.ScaleTransform scaleTransform = new System.Windows.Media.ScaleTransform(zoom, zoom);
            CQMainGrid.LayoutTransform = scaleTransform;

            // Browser text size comes from the same factor, with Convert.ToInt32 rounding to the
            // nearest integer and ties going to even: 50 percent gives 0.5 and size 0, 75 gives 1,
            // 100 gives 2, 150 gives 3.
            int browserZoomValue = zoom < 1 ? Convert.ToInt32(zoom) : Convert.ToInt32(zoom * 2);
            if (browserZoomValue > 0 || browserZoomValue < 4)
            {
                cqWebBrowser.BrowserControl.ChangeTextSize(browserZoomValue);
            }
        }

        private void CloseWebPage_Click(object sender, RoutedEventArgs e)
        {
            MinimizeWebPagePreview();
        }

        private void ViewInBrowser_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing until a preview has set an address.
            if (!string.IsNullOrWhiteSpace(_url))
            {
                _viewModel.OpenInBrowser(_url);
            }
        }

        private void MinimizeWebPagePreview()
        {
            // Star heights of 1, 0 and 0 give the whole height to the quotation grid and hide the
            // splitter and preview rows.
            cqgridRow.Height = new GridLength(1, GridUnitType.Star);
            gridSplitterRow.Height = new GridLength(0, GridUnitType.Star);
            webPageViewRow.Height = new GridLength(0, GridUnitType.Star);
            //this would help to reduce to hide the progress bar, IF redirection does not work as expect
            RemoveProgressControl();
        }

        private void MaximizeWebPagePreview(string url)
        {
            _url = url;
            AddProgressControl();
            // Grid and preview share the height equally at 0.50 star each, with a 5-pixel splitter
            // row between them.
            cqgridRow.Height = new GridLength(0.50, GridUnitType.Star);
            gridSplitterRow.Height = new GridLength(5, GridUnitType.Pixel);
            webPageViewRow.Height = new GridLength(0.50, GridUnitType.Star);
            // The browser control is initialised before navigating; the wait control added above
            // stays until the document-completed handler removes it.
            cqWebBrowser.InitializeBrowserControl();
            AssignBrowserData(url);
            // The wait control is removed when the browser raises its document-completed event;
            // the handler is subscribed once however often a preview opens.
            cqWebBrowser.OnDocumentCompletedEventHandler -= cqWebBrowser_OnDocumentCompletedEventHandler;
            cqWebBrowser.OnDocumentCompletedEventHandler += cqWebBrowser_OnDocumentCompletedEventHandler;
        }

        private void AddProgressControl()
        {
            try
            {
                // A wait control left by an earlier preview is removed before a new one is added.
                RemoveProgressControl();
                // The wait control takes the content's place only while ContentGrid is a child of
                // WebBrowserGrid; otherwise nothing is added.
                if (WebBrowserGrid.Children.Contains(ContentGrid))
                {
                    m_waitControl = new WaitControl();
                    m_waitControl.InitializeControl();
                    this.ContentGrid.Visibility = Visibility.Hidden;
                    WebBrowserGrid.Children.Add(m_waitControl);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void RemoveProgressControl()
        {
            try
            {
                // Does nothing unless the stored wait control is in the grid; otherwise the
                // content is shown again and the control is cleaned up and released.
                if (WebBrowserGrid.Children.Contains(m_waitControl))
                {
                    WebBrowserGrid.Children.Remove(m_waitControl);
                    ContentGrid.Visibility = Visibility.Visible;
                    m_waitControl.Cleanup();
                    m_waitControl = null;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void AssignBrowserData(string url)
        {
            try
            {
                // Navigation errors are logged; the wait control then stays until the preview is
                // closed or a later page completes.
                cqWebBrowser.BrowserControl.Navigate(url);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Raised by the browser when a page finishes loading; it takes down the wait control.
        /// </summary>
        private void cqWebBrowser_OnDocumentCompletedEventHandler()
        {
            RemoveProgressControl();
        }

        private void imgHelp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The help address is the CQHelpURL configuration value, formatted under the invariant
            // culture with the current user's entitlement mapping; it opens in a window shown
            // without blocking.
            HelpWindow helpWindow = new HelpWindow(string.Format(CultureInfo.InvariantCulture, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CQHelpURL"), Preferences.Current.GetEntitlementMappingForCurrentUser()));
            helpWindow.Show();
        }

        /// <summary>
        /// Shows the help icon and text only for the one-touch check quotes adaptation.
        /// </summary>
        private void SetCCFHelpVisibility()
        {
            // Collapsed, rather than hidden, takes the icon and text out of the layout for other
            // adaptations.
            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.OneTouchCheckQuotes))
            {
                imgHelp.Visibility = Visibility.Visible;
                tbHelp.Visibility = Visibility.Visible;
                return;
            }

            imgHelp.Visibility = Visibility.Collapsed;
            tbHelp.Visibility = Visibility.Collapsed;
        }
    }
}
