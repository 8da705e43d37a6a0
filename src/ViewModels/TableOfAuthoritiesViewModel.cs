/*
 * Backs the Word task pane that shows a document's table of authorities. PrepareTOA has DirectTOA
 * analyze the document. UpdateTOAList then flattens DirectTOA.TOA_List, a list of heading and
 * entries pairs, into TOAEntries, a flat list where each heading row is followed by its entry
 * rows. User actions (add, rename, delete, move, format) call DirectTOA; its OnTOAListUpdate event
 * and some callers rebuild the list, and selectedFullText carries the row to reselect across that
 * rebuild. Doc must be set before DirectTOA or WordControl is first read, because both are built
 * lazily from it, and long operations are queued on the UI dispatcher while a modal ProgressForm
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.TaskPane.Views;
using Telbeno.Zalsatia.TaskPaneManager;
using Telbeno.ZALSATIA.Manager.Client;
using MessageBox = System.Windows.MessageBox;

using Dakota.AbstractDocLibrary;
using Dakota.ClientFunctionality;
using Telbeno.Zalsatia.Diagnostics.Service;
using Microsoft.Office.Interop.Word;
using static Telbeno.Zalsatia.Helper.InstrumentationHelper;
using DialogResult = System.Windows.Forms.DialogResult;
using TOA_Entry = Telbeno.Zalsatia.Manager.WordAbstractDoc.TOA_Entry;
using TOAPreferencesViewModel = Telbeno.Zalsatia.Preferences.ViewModel.TableOfAuthoritiesViewModel;


namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    public class TableOfAuthoritiesViewModel : BaseViewModel
    {
        #region Variables

        /// <summary>
        /// Set once per process by the static constructor below.
        /// </summary>
        private static bool _isInDesignMode;
        /// <summary>
        /// Backing field for Doc; DirectTOA and WordControl are built from it on first access, and
        /// the event handlers compare it with the application's active document.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// Set by DeleteTOAEntry just before it calls DeleteTOA: true means delete only
        /// SelectedCitation, false means delete the whole entry or heading. DeleteTOA sets it back
        /// to false when it finishes.
        /// </summary>
        private bool isInstance;
        static TableOfAuthoritiesViewModel()
        {
            _isInDesignMode = IsInDesignMode();
        }

        /// <summary>
        /// Filled by GetHeadingList and read by PopulateWordwheel; until GetHeadingList runs it is
        /// empty, so the wordwheel offers nothing.
        /// </summary>
        private List<string> _headingList = new List<string>();

        /// <summary>
        /// Full text of the row to reselect after the next UpdateTOAList; add, rename, move and
        /// instance-delete set it, and UpdateTOAList uses it once and clears it.
        /// </summary>
        private string selectedFullText = string.Empty;

        #endregion

        #region Properties

        /// <summary>
        /// Set by PrepareTOA when an authentication exception is caught; the setter raises no
        /// change notification, so callers read it after PrepareTOA returns.
        /// </summary>
        private bool _authenticationException;
        public bool AuthenticationException
        {
            get { return _authenticationException; }
            set { _authenticationException = value; }
        }
        private bool _isNoHeading;
        public bool IsNoHeading
        {
            get { return _isNoHeading; }
            set
            {
                _isNoHeading = value;
                OnPropertyChanged("IsNoHeading");
            }
        }
        private bool _isMultiMoveEnabled;
        public bool IsMultiMoveEnabled
        {
            get { return _isMultiMoveEnabled; }
            set
            {
                _isMultiMoveEnabled = value;
                OnPropertyChanged("IsMultiMoveEnabled");
            }
        }
        private bool _isMultiDeleteEnabled;
        public bool IsMultiDeleteEnabled
        {
            get { return _isMultiDeleteEnabled; }
            set
            {
                _isMultiDeleteEnabled = value;
                OnPropertyChanged("IsMultiDeleteEnabled");
            }
        }
        private bool _showAddHeading;
        public bool ShowAddHeading
        {
            get { return _showAddHeading; }
            set
            {
                _showAddHeading = value;
                OnPropertyChanged("ShowAddHeading");
            }
        }
        private bool _showUpdateCiteMenu;
        public bool ShowUpdateCiteMenu
        {
            get { return _showUpdateCiteMenu; }
            set
            {
                _showUpdateCiteMenu = value;
                OnPropertyChanged("ShowUpdateCiteMenu");
            }
        }
        private ObservableCollection<string> _headingsWordWheel = new ObservableCollection<string>();

        public ObservableCollection<string> HeadingsWordWheel
        {
            get { return _headingsWordWheel; }
            set
            {
                _headingsWordWheel = value;
                OnPropertyChanged("HeadingsWordWheel");
            }
        }

        public Document Doc
        {
            get { return _doc; }
            set
            {
                _doc = value;
                OnPropertyChanged("Doc");
            }
        }

        /// <summary>
        /// Set by PrepareTOA when a job submission exception is caught; like
        /// AuthenticationException it raises no notification.
        /// </summary>
        private bool _jobPollException;
        public bool JobPollException
        {
            get { return _jobPollException; }
            set { _jobPollException = value; }
        }

        private string _docCaption;
        public string DocCaption
        {
            get { return _docCaption; }
            set
            {
                // The setter stores the value with a fixed prefix, so setting "Brief.docx" stores
                // "Table of Authorities Report for Brief.docx"; assigning the getter's result back
                // would add the prefix twice.
                _docCaption = "Table of Authorities Report for " + value;
                OnPropertyChanged("DocCaption");
            }
        }

        private bool _contentScrollable;
        public bool ContentScrollable
        {
            get { return _contentScrollable; }
            set
            {
                _contentScrollable = value;
                OnPropertyChanged("ContentScrollable");
            }
        }

        private IOfficeWindow _officeWindow;
        public IOfficeWindow OfficeWindow
        {
            get { return _officeWindow; }
            set
            {
                _officeWindow = value;
                OnPropertyChanged("OfficeWindow");
            }
        }

        private ObservableCollection<TOAEntryViewModel> _TOAEntries = new ObservableCollection<TOAEntryViewModel>();
        public ObservableCollection<TOAEntryViewModel> TOAEntries
        {
            get { return _TOAEntries; }
            set
            {
                _TOAEntries = value;
                OnPropertyChanged("TOAEntries");
            }
        }

        private TOAEntryViewModel _selectedTOAEntry;
        public TOAEntryViewModel SelectedTOAEntry
        {
            get
            {
                return _selectedTOAEntry;
            }

            // The backing field is assigned first because GetTOAEntries reads SelectedTOAEntry.
            // For a non-null row with a matching entry, SelectedCitation becomes that entry's
            // first cite; with no match, SelectedCitation keeps its old value.
            set
            {
                _selectedTOAEntry = value;
                if (_selectedTOAEntry != null)
                {
                    List<TOA_Entry> matchingTOAEntryList = GetTOAEntries();

                    if (matchingTOAEntryList.Count > 0)
                    {
                        SelectedCitation = matchingTOAEntryList[0].cites[0];
                    }
                }
                OnPropertyChanged("SelectedTOAEntry");
            }
        }

        /// <summary>
        /// The multi-selection that DeleteMultipleTOAEntry, MoveTOAMultipleCitation and
        /// PopulateTOAHeaderList work through.
        /// </summary>
        private ObservableCollection<TOAEntryViewModel> _selectedTOAEntryList = new ObservableCollection<TOAEntryViewModel>();

        public ObservableCollection<TOAEntryViewModel> SelectedTOAEntryList
        {
            get
            {
                return _selectedTOAEntryList;
            }

            set
            {
                _selectedTOAEntryList = value;
                OnPropertyChanged("SelectedTOAEntryList");
            }
        }

        /// <summary>
        /// Rebuilt by PopulateTOAHeaderList with one row per named heading.
        /// </summary>
        private ObservableCollection<TOAHeaderList> _TOAEntriesHeaderList = new ObservableCollection<TOAHeaderList>();
        public ObservableCollection<TOAHeaderList> TOAEntriesHeaderList
        {
            get { return _TOAEntriesHeaderList; }
            set
            {
                _TOAEntriesHeaderList = value;
                OnPropertyChanged("TOAEntriesHeaderList");
            }
        }

        private TOAPreferencesViewModel _preferences;
        public TOAPreferencesViewModel Preferences
        {
            get { return _preferences; }
            set
            {
                _preferences = value;
                OnPropertyChanged("Preferences");
            }
        }

        /// <summary>
        /// Reading this creates DirectTOA if it does not exist yet, so Doc must already be set.
        /// </summary>
        public bool ContainsCustomLayout => DirectTOA.hasCustomTOALayout();

        private DirectTOA _directTOA;
        /// <summary>
        /// Created on first read from the current Doc and subscribed to OnTOAListUpdate once;
        /// setting Doc later does not replace it.
        /// </summary>
        public DirectTOA DirectTOA
        {
            get
            {
                if (_directTOA == null)
                {
                    _directTOA = new DirectTOA(Doc);
                    _directTOA.OnTOAListUpdate += DirectTOA_OnTOAListUpdate;
                }

                return _directTOA;
            }
        }

        private WordControl _wordControl;

        /// <summary>
        /// Created on first read from the current Doc; setting Doc later does not replace it.
        /// </summary>
        public WordControl WordControl
        {
            get
            {
                if (_wordControl == null)
                {
                    _wordControl = new WordControl(Doc);
                }

                return _wordControl;
            }
        }

        private DocToolsCite _selectedCitation;
        /// <summary>
        /// The single cite that instance deletion, page navigation and scrolling act on; it raises
        /// no change notification.
        /// </summary>
        public DocToolsCite SelectedCitation
        {
            get { return _selectedCitation; }
            set { _selectedCitation = value; }
        }

        private string _toaAction;
        public string ToaAction
        {
            get { return _toaAction; }
            set
            {
                _toaAction = value;
                OnPropertyChanged("ToaAction");
            }
        }

        private string _toaToolTip;
        public string ToaToolTip
        {
            get { return _toaToolTip; }
            set
            {
                _toaToolTip = value;
                OnPropertyChanged("ToaToolTip");
            }
        }

        private string _toaSelectedHeader;
        public string ToaSelectedHeader
        {
            get { return _toaSelectedHeader; }
            set
            {
                _toaSelectedHeader = value;
                OnPropertyChanged("ToaSelectedHeader");
            }
        }

        private bool _insertTOAEnabled;
        public bool InsertTOAEnabled
        {
            get { return _insertTOAEnabled; }
            set
            {
                _insertTOAEnabled = value;
                OnPropertyChanged("InsertTOAEnabled");
            }
        }

        /// <summary>
        /// SaveZoomValue persists a zoom value without writing this property.
        /// </summary>
        private int _zoomValue;

        public int ZoomValue
        {
            get { return _zoomValue; }
            set
            {
                _zoomValue = value;
                OnPropertyChanged("ZoomValue");
            }
        }

        #endregion

        #region Public Methods
        public TableOfAuthoritiesViewModel()
        {
            // The event is static, so it keeps this instance reachable until UnSubscribeEvent
            // removes the handler; removing with a new delegate works because delegates compare
            // equal by target and method.
            VBAMacros.citeFormatChanged += new VBAMacros.OnCiteFormatChanged(CiteFormatChangedHandler);
        }

        /// <summary>
        /// Advanced Formatting.
        /// </summary>
        public void GetAdvFormatting()
        {
            string preferencesXml;
            // Snapshot of the preferences before the dialog opens; RetrievePreferences also forces
            // the custom-layout flags when the document has a custom layout.
            string toaPreferencesXml = RetrievePreferences();
            var formattingWindow = new ToaAdvFormattingView(_doc, OfficeWindow, Preferences);
            formattingWindow.ShowDialog();

            // LoadPreferences replaces Preferences with a new object read from configuration and
            // the document, so the XML taken below reflects what is stored, not the dialog's own
            // object.
            LoadPreferences();
            if (formattingWindow.IsFormatApplied)
            {
                preferencesXml = Preferences.ToXml();

                using (ProgressForm progressScreen = new ProgressForm(DocumentOperation.UpdatingDoc, false))
                {
                    // Falls back to the current thread's dispatcher when none has been registered
                    // yet.
                    if (UIThreadSynchronization.Dispatcher == null)
                    {
                        UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    }
                    // Queued at Render priority so PerformFormatting runs only once the ShowDialog
                    // call below is pumping messages; ShowDialog then blocks until
                    // PerformFormatting closes the form.
                    UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() => PerformFormatting(progressScreen, preferencesXml)), System.Windows.Threading.DispatcherPriority.Render);

                    progressScreen.ShowDialog();
                }
            }
            else
            {
                // When the dialog was not applied, the earlier snapshot is loaded into the freshly
                // loaded Preferences object.
                Preferences.FromXml(toaPreferencesXml);
            }
        }

        /// <summary>
        /// Maps exact engine message strings to resource text; the last two cases pass the message
        /// through, and any other string, including null, yields an empty string because there is
        /// no default case.
        /// </summary>
        public string GetDisplayMessage(string errorMessage)
        {
            string displayMsg = string.Empty;
            switch (errorMessage)
            {
                case "Selection contains known citation.":
                    displayMsg = TaskPaneResources.SelectionKnownCiteTOA;
                    break;

                case "Selection contains multiple recognized citations.":
                    displayMsg = TaskPaneResources.SelectionMulitpleCitesTOA;
                    break;

                case "Selection too large to contain a valid citation (e.g. multiple paragraphs).":
                    displayMsg = TaskPaneResources.SelectionTooLarge;
                    break;

                case "Selection too short to contain a valid citation.":
                    displayMsg = TaskPaneResources.SelectionTooShort;
                    break;

                case "Selection contains invalid element(s).":
                case "Selection contains no recognized citation.":
                    displayMsg = errorMessage;
                    break;
            }
            return displayMsg;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Advanced Formatting and Apply
        /// </summary>
        /// <param name="progressScreen">Progress Screen</param>
        private void PerformFormatting(ProgressForm progressScreen, string preferencesXml)
        {
            try
            {
                // ScreenResult is false when the user cancelled during UpdatePreferences and true
                // otherwise; on cancel the list is not rebuilt.
                progressScreen.ViewModel.UpdateProgress("PreparingDoc");
                DirectTOA.UpdatePreferences(preferencesXml, progressScreen);
                if (progressScreen.CancelToken.IsCancellationRequested)
                {
                    progressScreen.ScreenResult = false;
                    return;
                }
                progressScreen.ScreenResult = true;
                UpdateTOAList();
            }
            catch (Exception ex)
            {
                // Closes the progress form before showing the warning; the finally block closes it
                // again on every path, including the cancel return.
                progressScreen.Close();
                AddInTrace.WriteException(ex);
                MessageBox.Show(GetErrorMessage(ex.Message), TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            finally
            {
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }
            }
        }

        /// <summary>
        /// Event Handler raised when cite format changed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">event Arguments</param>
        private void CiteFormatChangedHandler(object sender, EventArgs e)
        {
            // The cite-format event is static and reaches every instance, so only the instance
            // whose document is active rebuilds its list.
            if (!_doc.Equals(_doc.Application.ActiveDocument))
            {
                return;
            }
            UpdateTOAList();
        }

        /// <summary>
        /// Runs the first analysis: caption, preferences, analysis, then either the no-citations
        /// message or a list rebuild. InsertTOAEnabled is set even after a cancel, from whatever
        /// TOAEntries holds. Authentication and job errors only set their flags and log, with no
        /// message; any other error shows the general message.
        /// </summary>
        public void PrepareTOA(ProgressForm progressScreen)
        {
            try
            {
                DocCaption = _doc.ActiveWindow.Caption;
                LoadPreferences();

                //TOA Analyze
                ToaAnalyze(progressScreen.ViewModel);
                DirectTOA directTOA = DirectTOA;

                if (!progressScreen.ViewModel.CancelToken.IsCancellationRequested)
                {
                    // A null or empty TOA_List counts as no citations; the progress form is closed
                    // before the information box is shown.
                    if (directTOA.TOA_List == null || (directTOA.TOA_List != null && directTOA.TOA_List.Count <= 0))
                    {
                        TOAEntries.Clear();
                        progressScreen.Close();
                        MessageBox.Show(TaskPaneResources.NoCitationsFound, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        UpdateTOAList();
                        // Large results make the content scrollable: 1001 cites gives true, 1000
                        // gives false.
                        ContentScrollable = directTOA.Cites.Count > 1000;
                    }
                }
                InsertTOAEnabled = TOAEntries.Count != 0;
            }
            catch (TelbenoAuthenticationException ex)
            {
                AuthenticationException = true;
                AddInTrace.WriteException(ex);
            }
            catch (JobSubmissionServerException jobSub)
            {
                JobPollException = true;
                AddInTrace.WriteException(jobSub);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                MessageBox.Show(GetErrorMessage(TaskPaneResources.GeneralExceptionMessage), TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Receives the progress view model as dynamic, so UpdateProgress is resolved at run time.
        /// </summary>
        private void ToaAnalyze(dynamic progressScreen)
        {
            progressScreen.UpdateProgress("PreparingDoc");
            // Lets pending messages run so the progress text repaints before the long Analyze
            // call.
            System.Windows.Forms.Application.DoEvents();
            string preferencesXml = RetrievePreferences();
            PerformanceTimer.DTProcessStart = DateTime.Now;
            DirectTOA.Analyze(preferencesXml, false, progressScreen);
            PerformanceTimer.DTProcessEnd = DateTime.Now;

            // The action label and tooltip switch between update and insert depending on whether
            // the document already holds a table of authorities.
            if (WordControl.TOAExists(Doc))
            {
                ToaAction = TaskPaneResources.UpdateTOALabel;
                ToaToolTip = TaskPaneResources.TOAUpdateToolTip;
            }
            else
            {
                ToaAction = TaskPaneResources.InsertTOALabel;
                ToaToolTip = TaskPaneResources.TOAInsertToolTip;
            }
        }

        /// <summary>
        /// Has a side effect: the custom-layout flags are adjusted before serializing, so a
        /// document with a custom layout always serializes with the custom layout selected.
        /// </summary>
        private string RetrievePreferences()
        {
            SetCustomLayoutVisibility(ContainsCustomLayout);
            return Preferences.ToXml();
        }

        private void SetCustomLayoutVisibility(bool customLayoutVisible)
        {
            // Collapsed first, so it stays collapsed when there is no custom layout; in that case
            // the four layout flags are left as they were.
            Preferences.CustomLayoutVisibility = System.Windows.Visibility.Collapsed;
            if (customLayoutVisible)
            {
                Preferences.CustomLayoutVisibility = System.Windows.Visibility.Visible;
                Preferences.IsGeneralPurposeTOALayout = false;
                Preferences.IsJurisdictionTOALayout = false;
                Preferences.IsCasesStatutesTOALayout = false;
                Preferences.IsCustomTOALayout = true;
            }
        }

        /// <summary>
        /// Populate the heading in Add/Rename TOA Heading dialog's Wordwheel. 
        /// </summary>
        /// <param name="searchedString">Wordwheel searched string.</param>
        public void PopulateWordwheel(string searchedString)
        {
            // Keeps headings that start with the search text, ignoring case in the current
            // culture: "ca" matches "Cases" but not "Other Cases". An empty search string matches
            // at index 0, so every non-empty heading is listed; a null search string makes IndexOf
            // throw.
            HeadingsWordWheel.Clear();
            foreach (string headingText in _headingList)
            {
                if (!string.IsNullOrEmpty(headingText))
                {
                    if (headingText.IndexOf(searchedString, StringComparison.CurrentCultureIgnoreCase).Equals(0))
                    {
                        HeadingsWordWheel.Add(headingText);
                    }
                }
            }
        }

        /// <summary>
        /// Fetch the TOA heading list.
        /// </summary>
        public void GetHeadingList()
        {
            // Reads the field, not the DirectTOA property, so DirectTOA must already have been
            // created, for example by PrepareTOA; otherwise this throws NullReferenceException.
            _headingList = _directTOA.system_category_list;
        }

        /// <summary>
        /// Add a new TOA heading.
        /// </summary>
        /// <param name="heading">New heading as string</param>
        public void AddHeading(string heading)
        {
            // Duplicate check is an exact ordinal match on heading rows. A duplicate shows a
            // warning and selects the existing heading; a new heading is remembered so the next
            // UpdateTOAList selects it.
            TOAEntryViewModel entry = FindHeadingItem(heading);
            if (entry == null)
            {
                DirectTOA.AddTOAHeading(heading);
                selectedFullText = heading;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(TaskPaneResources.AddTOAExistingHeading, TaskPaneResources.TelbenoForMicrosoftOfficeText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                SelectedTOAEntry = entry;
            }
        }

        /// <summary>
        /// Finds the heading Item.
        /// </summary>
        /// <param name="heading">TOA Heading.</param>
        /// <returns>Returns TOA Heading item.</returns>
        private TOAEntryViewModel FindHeadingItem(string heading)
        {
            return TOAEntries.Where(x => x.IsHeading && string.CompareOrdinal(x.FullText, heading) == 0).FirstOrDefault();
        }

        /// <summary>
        /// Rename a Heading.
        /// </summary>
        /// <param name="newHeading">Rename heading with new value.</param>
        public bool RenameHeading(string newHeading)
        {
            // Returns true only when the heading was renamed. Renaming to the same text returns
            // false silently; a name already used by another heading shows a warning and returns
            // false; no selection returns false.
            if (SelectedTOAEntry != null)
            {
                if (string.CompareOrdinal(newHeading, SelectedTOAEntry.FullText) == 0)
                {
                    return false;
                }

                if (string.CompareOrdinal(newHeading, SelectedTOAEntry.FullText) != 0 && FindHeadingItem(newHeading) == null)
                {
                    // DirectTOA identifies the heading by entry_text alone, so only that field is
                    // filled in.
                    TOA_Entry toaItem = new TOA_Entry { entry_text = SelectedTOAEntry.FullText };
                    DirectTOA.RenameHeading(toaItem, newHeading);
                    selectedFullText = newHeading;
                    return true;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(TaskPaneResources.AddTOAExistingHeading, TaskPaneResources.TelbenoForMicrosoftOfficeText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Add TOA citation.
        /// </summary>
        public void AddCitation()
        {
            DirectTOA.AddToaEntry();
            // The selection text is trimmed at the end before being remembered, so "Smith v.
            // Jones\r" becomes "Smith v. Jones".
            var selection = _doc.Application.Selection;
            if (selection != null && selection.Range != null)
            {
                selectedFullText = selection.Text.TrimEnd();
            }
            Instrumentation.Current.InstrumentLog(PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.AddCitationText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.AddCitationClickedCite + selectedFullText));
        }

        /// <summary>
        /// Insert TOA.
        /// </summary>
        /// <returns>insertTOA returns true if TOA gets inserted in document.</returns>
        public bool InsertTOA()
        {
            // Returns false only when the user is stopped or cancels; it also returns true when
            // TOA_List is null and nothing was inserted.
            if (DirectTOA.TOA_List != null)
            {
                bool bTOAExists = false;

                bTOAExists = WordControl.TOAExists(Doc);

                Selection docSelection = _doc.Application.Selection;

                // Insertion needs an insertion point: a selection with non-whitespace text shows a
                // message and returns false, while a selection of trailing whitespace alone trims
                // to empty and is allowed.
                if (!string.IsNullOrEmpty(docSelection.Text.TrimEnd()) && !string.IsNullOrEmpty(docSelection.Range.Text))
                {
                    if (!bTOAExists)
                    {
                        System.Windows.Forms.MessageBox.Show(TaskPaneResources.TOAInsertMsgWithSelection, TaskPaneResources.TelbenoForMicrosoftOfficeText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(TaskPaneResources.TOAUpdateMsgWithSelection, TaskPaneResources.TelbenoForMicrosoftOfficeText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    }
                    return false;
                }

                // Only a first insertion asks for confirmation; updating an existing table goes
                // straight to InsertTOA.
                if (!bTOAExists)
                {
                    DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(TaskPaneResources.TOAInsertMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    if (dialogResult.Equals(DialogResult.Cancel))
                    {
                        return false;
                    }
                }

                PerformanceTimer.DTProcessStart = DateTime.Now;
                DirectTOA.InsertTOA();
                PerformanceTimer.DTProcessEnd = DateTime.Now;
            }
            return true;
        }

        /// <summary>
        /// Delete selected TOA entry.
        /// </summary>
        public void DeleteTOAEntry()
        {
            // Expects a selected row, and for entry rows a matching entry from GetTOAEntries,
            // since index 0 is read directly.
            if (SelectedTOAEntry.IsHeading)
            {
                // A heading is deleted only when no entries are filed under it; the count sums the
                // entries of every category whose name equals the heading text.
                if (DirectTOA.TOA_List.Where(Entry => Entry.Item1 == SelectedTOAEntry.FullText).SelectMany(singleEntry => singleEntry.Item2).Count() == 0)
                {
                    Instrumentation.Current.InstrumentLog(PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.DeleteHeadingText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.DeleteHeadingClicked + SelectedTOAEntry.FullText));
                    TOA_Entry headingEntry = new TOA_Entry { entry_text = SelectedTOAEntry.FullText };
                    isInstance = false;
                    DeleteTOA(headingEntry);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(TaskPaneResources.TOADeleteHeadingWithEntry, TaskPaneResources.TelbenoForMicrosoftOfficeText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
            else
            {
                List<TOA_Entry> matchingTOAEntryList = GetTOAEntries();

                // With more than one cite the dialog lets the user delete just the selected
                // citation (isInstance true) or the whole entry; with one cite it only asks to
                // confirm deleting the entry.
                if (matchingTOAEntryList[0].cites.Count > 1)
                {
                    var deleteMessage = new TOADeleteMessage(matchingTOAEntryList[0].entry_text);
                    deleteMessage.ShowDialog();

                    if (deleteMessage.ViewModel.IsCitation)
                    {
                        if (SelectedCitation != null)
                        {
                            Instrumentation.Current.InstrumentLog(PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.DeleteToaEntryText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.DeleteToaEntryClickedEntry + SelectedTOAEntry.FullText));
                            // Only instance deletion remembers the text, because the entry itself
                            // stays and should be reselected after the rebuild.
                            selectedFullText = SelectedTOAEntry.FullText;
                            isInstance = true;
                            DeleteTOA(matchingTOAEntryList[0]);
                        }
                    }
                    else if (deleteMessage.ViewModel.IsEntry)
                    {
                        Instrumentation.Current.InstrumentLog(PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.DeleteToaEntryText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.DeleteToaEntryClickedEntry + matchingTOAEntryList[0].entry_text));
                        isInstance = false;
                        DeleteTOA(matchingTOAEntryList[0]);
                    }
                }
                else
                {
                    var deleteMessage = new TOADeleteMessage(matchingTOAEntryList[0].entry_text, true);
                    deleteMessage.ShowDialog();

                    if (deleteMessage.ViewModel.IsDelete)
                    {
                        Instrumentation.Current.InstrumentLog(PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.DeleteToaEntryText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.DeleteToaEntryClickedEntry + matchingTOAEntryList[0].entry_text));
                        isInstance = false;
                        DeleteTOA(matchingTOAEntryList[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Delete a TOA citation/ TOA heading.
        /// </summary>
        /// <param name="toaItem">TOA Entry</param>
        private void DeleteTOA(TOA_Entry toaItem)
        {
            try
            {
                // Reads SelectedTOAEntry again, so it must still be the row DeleteTOAEntry
                // examined.
                if (SelectedTOAEntry.IsHeading)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(TaskPaneResources.TOADeleteHeadingMsg, "\n\n" + SelectedTOAEntry.FullText), TaskPaneResources.TelbenoForMicrosoftOfficeText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    DirectTOA.DeleteEntry(toaItem);
                }
                else
                {
                    if (isInstance == true)
                    {
                        // Removes only the one cite, leaving the entry and its other cites in
                        // place.
                        DirectTOA.DeleteEntry(SelectedCitation);
                    }
                    else
                    {
                        DirectTOA.DeleteEntry(toaItem);
                    }
                }
                //Update TOA Entries List
                UpdateTOAList();
            }
            catch (TableOfAuthorityException ex)
            {
                // Table-of-authority errors are mapped to display text and shown; any other error
                // is only logged.
                AddInTrace.WriteException(ex);
                MessageBox.Show(GetErrorMessage(ex.Message), TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            // Reached on every path because both catch blocks swallow the exception.
            isInstance = false;
        }

        /// <summary>
        /// TOA multi select delete.
        /// </summary>
        public void DeleteMultipleTOAEntry()
        {
            // Collects the matching entry for each selected row and asks for confirmation once for
            // all of them; rows without a match are skipped.
            Collection<string> entrynames = new Collection<string>();
            List<TOA_Entry> citeEntryList = new List<TOA_Entry>();
            foreach (TOAEntryViewModel toaEntry in SelectedTOAEntryList)
            {
                // Each row is made the current selection so GetTOAEntries can match it; afterwards
                // SelectedTOAEntry and SelectedCitation are left on the last selected row.
                SelectedTOAEntry = toaEntry;
                List<TOA_Entry> matchingTOAEntryList = GetTOAEntries();
                if (matchingTOAEntryList != null && matchingTOAEntryList.Count > 0)
                {
                    citeEntryList.Add(matchingTOAEntryList[0]);
                    entrynames.Add(matchingTOAEntryList[0].entry_text);
                }
            }
            if (citeEntryList.Count > 0)
            {
                var toaDeleteMessage = new TOAMultiDeleteMessage(entrynames);
                toaDeleteMessage.ShowDialog();
                if (toaDeleteMessage.ViewModel.IsDelete)
                {
                    using (ProgressForm progressScreen = new ProgressForm(DocumentOperation.UpdatingDoc, false))
                    {
                        if (UIThreadSynchronization.Dispatcher == null)
                        {
                            UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                        }
                        // Queued at Render priority so the deletion runs inside the progress
                        // form's modal loop started on the next line.
                        UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() => DeleteMultipleCitations(citeEntryList, progressScreen)), System.Windows.Threading.DispatcherPriority.Render);

                        progressScreen.ShowDialog();
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Deletes each entry in order and rebuilds the list once at the end; if one deletion
        /// throws, the rest are skipped, the form is closed and the error is logged.
        /// </summary>
        private void DeleteMultipleCitations(List<TOA_Entry> citeEntryList, ProgressForm progressScreen)
        {
            try
            {
                foreach (TOA_Entry toaEntry in citeEntryList)
                {
                    DirectTOA.DeleteEntry(toaEntry);
                }
                //Update TOA Entries List
                UpdateTOAList();
                progressScreen.Close();
            }
            catch (Exception ex)
            {
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Move the Toa / heading up
        /// </summary>
        public void MoveUp()
        {
            // Remembers the row so it stays selected after the list is rebuilt; headings are moved
            // by a TOA_Entry carrying only the heading text, entries by their matched TOA_Entry.
            selectedFullText = SelectedTOAEntry.FullText;
            if (SelectedTOAEntry.IsHeading)
            {
                Instrumentation.Current.InstrumentLog(PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.MoveUpHeading, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.MoveUpClickedHeading + SelectedTOAEntry.FullText));
                TOA_Entry toaItemHeading = new TOA_Entry { entry_text = SelectedTOAEntry.FullText };
                DirectTOA.MoveHeadingUp(toaItemHeading);
            }
            else
            {
                List<TOA_Entry> matchingTOAEntryList = GetTOAEntries();
                Instrumentation.Current.InstrumentLog(PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.MoveUpCitation, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.MoveUpClickedEntry + matchingTOAEntryList[0].entry_text));
                DirectTOA.MoveEntryUp(matchingTOAEntryList[0]);
            }
        }

        /// <summary>
        /// Move the Toa / heading down
        /// </summary>
        public void MoveDown()
        {
            // Mirrors MoveUp; whether a row may move down is decided by IsMoveDownEnabled in
            // UpdateTOAList.
            selectedFullText = SelectedTOAEntry.FullText;
            if (SelectedTOAEntry.IsHeading)
            {
                Instrumentation.Current.InstrumentLog(PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.MoveDownHeading, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.MoveDownClickedHeading + SelectedTOAEntry.FullText));
                TOA_Entry toaItem = new TOA_Entry { entry_text = SelectedTOAEntry.FullText };
                DirectTOA.MoveHeadingDown(toaItem);
            }
            else
            {
                List<TOA_Entry> matchingTOAEntryList = GetTOAEntries();
                Instrumentation.Current.InstrumentLog(PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.MoveDownCitation, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.MoveDownClickedEntry + matchingTOAEntryList[0].entry_text));
                DirectTOA.MoveEntryDown(matchingTOAEntryList[0]);
            }
        }

        /// <summary>
        /// Matches on both heading and entry text, so the same entry text under two headings
        /// resolves to the one under this row's heading; returns every match, callers use the
        /// first, and an empty list means no match.
        /// </summary>
        private List<TOA_Entry> GetTOAEntries()
        {
            return (from toaCategories in DirectTOA.TOA_List
                    from toaEntry in toaCategories.Item2
                    where toaCategories.Item1 == SelectedTOAEntry.HeadingText
                        && toaEntry.entry_text == SelectedTOAEntry.FullText
                    select toaEntry).ToList();
        }

        /// <summary>
        /// Finds the entry whose cite has the bookmark's name, then returns the first row with the
        /// same full text; the row lookup compares text only, not heading.
        /// </summary>
        private TOAEntryViewModel GetTOAEntryFromBookmarkName(string bookmarkName)
        {

            TOA_Entry entryItem = (from toaCategories in DirectTOA.TOA_List
                                   from singleTOAEntry in toaCategories.Item2
                                   from singleCite in singleTOAEntry.cites
                                   where singleCite.name == bookmarkName
                                   select singleTOAEntry).FirstOrDefault();

            // entryItem is null when no cite carries the bookmark name; no entry is returned then.
            return (from toaEntry in TOAEntries
                    where entryItem != null && toaEntry.FullText == entryItem.entry_text
                    select toaEntry).FirstOrDefault();
        }

        /// <summary>
        /// Updates TOA Entries List
        /// </summary>
        private void UpdateTOAList()
        {
            // Rebuilds TOAEntries from TOA_List and clears the multi-select and add-heading flags.
            // Errors are logged and swallowed, which can leave the list partly filled.
            try
            {
                TOAEntries.Clear();
                IsMultiMoveEnabled = false;
                IsMultiDeleteEnabled = false;
                ShowAddHeading = false;

                // True when TOA_List has zero or one category.
                IsNoHeading = !(DirectTOA.TOA_List.Count > 1);
                // Counts only named headings, starting at -1 so the first one is 0. With three
                // named headings and no unnamed category the indices are 0, 1 and 2: the first
                // cannot move up, and the last, since 2 equals Count - 1, cannot move down.
                int headingCount = -1;
                foreach (var toaCategories in DirectTOA.TOA_List)
                {
                    // Entries in the NO_HEADING_NAME category get no heading row and appear
                    // directly in the list.
                    if (toaCategories.Item1 != DirectTOA.NO_HEADING_NAME)
                    {
                        headingCount++;
                        TOAEntries.Add(
                               new TOAEntryViewModel
                               {
                                   FullText = toaCategories.Item1,
                                   IsHeading = true,
                                   HeadingText = null,
                                   ChkMoveChecked = false,
                                   IsMoveUpEnabled = !headingCount.Equals(0),
                                   IsMoveDownEnabled = !headingCount.Equals(DirectTOA.TOA_List.Count - 1)
                               });
                    }
                    // Counts only entries with text, compared with Item2.Count - 1: for entries
                    // "A" and "B", A cannot move up and B cannot move down; entries with empty
                    // text get no row.
                    int entryCount = -1;
                    foreach (var toaEntry in toaCategories.Item2)
                    {
                        if (!string.IsNullOrEmpty(toaEntry.entry_text))
                        {
                            entryCount++;
                            TOAEntries.Add(
                                   new TOAEntryViewModel
                                   {
                                       FullText = toaEntry.entry_text,
                                       HeadingText = toaCategories.Item1,
                                       IsHeading = false,
                                       PageNumbers = GetPageNumbers(toaCategories.Item1, toaEntry.entry_text),
                                       ChkMoveChecked = false,
                                       IsMoveUpEnabled = !entryCount.Equals(0),
                                       IsMoveDownEnabled = !entryCount.Equals(toaCategories.Item2.Count - 1)
                                   });
                        }
                    }
                }

                if (TOAEntries.Count != 0)
                {
                    InsertTOAEnabled = true;
                }
                else
                {
                    InsertTOAEnabled = false;
                }

                // Reselects the first row whose text matches, going through the property so
                // SelectedCitation is refreshed too; if the text is gone the selection becomes
                // null. Clearing the field makes this happen only once.
                if (!string.IsNullOrEmpty(selectedFullText))
                {
                    SelectedTOAEntry = TOAEntries.Where(Entry => Entry.FullText == selectedFullText).FirstOrDefault();
                    selectedFullText = string.Empty;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Page numbers are turned into strings, so pages 3 and 12 become "3" and "12".
        /// </summary>
        private ObservableCollection<string> GetPageNumbers(string heading, string entry)
        {
            return new ObservableCollection<string>(DirectTOA.get_toa_entry_pages(heading, entry).Select(pageno => pageno.ToString()));
        }

        private void DirectTOA_OnTOAListUpdate(object sender, EventArgs e)
        {
            // Queues the rebuild on the registered UI dispatcher rather than running it inline;
            // that dispatcher must already be set.
            UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() => UpdateTOAList()), System.Windows.Threading.DispatcherPriority.Render);
        }


        /// <summary>
        /// Set page number for the selected TOA citation
        /// </summary>
        public void SetPageNumber(string pageNumber)
        {
            // An empty string does nothing. Expects a selected row with a matching entry and a
            // non-null SelectedCitation.
            if (pageNumber != string.Empty)
            {
                TOA_Entry matchingTOAEntry = GetTOAEntries().FirstOrDefault();
                // A different page selects that entry's first cite on the page; the same page
                // again steps to the next cite there. With cites on pages 3, 3 and 5 and the first
                // selected, "3" moves to the second cite, "3" again stays put (index 1 of 2), and
                // "5" moves to the third.
                if (SelectedCitation.page != pageNumber)
                {
                    if (matchingTOAEntry.cites != null)
                    {
                        SelectedCitation = matchingTOAEntry.cites.Where(singleCite => singleCite.page == pageNumber).FirstOrDefault();
                        if (SelectedCitation != null)
                        {
                            WordControl.ScrollToCite(SelectedCitation);
                        }
                    }
                }
                else
                {
                    if (matchingTOAEntry.cites != null)
                    {
                        var allCitingCites = matchingTOAEntry.cites.Where(singleCite => singleCite.page == SelectedCitation.page).ToList();
                        int index = allCitingCites.IndexOf(SelectedCitation);
                        if ((index + 1) < allCitingCites.Count)
                        {
                            SelectedCitation = allCitingCites[index + 1];
                            WordControl.ScrollToCite(SelectedCitation);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scroll to the selected TOA citation.
        /// </summary>
        /// <param name="bookmark">Bookmark name.</param>
        public void ScrollToSelectedCiteInDocument(Bookmark bookmark)
        {
            //Condition added to check if the current document being processed is the documnet actually the clicked document.
            if (!_doc.Equals(_doc.Application.ActiveDocument))
            {
                return;
            }

            // Acts only when the document's wrapper reports the table-of-authorities pane as
            // visible.
            if (AddinContext.GetDocumentWrapper(_doc).TOAVisible)
            {
                // Assigns the backing field, skipping the setter, so SelectedCitation is not reset
                // to the entry's first cite; it is set below to the exact cite carrying the
                // bookmark name. With no matching row the selection becomes null and
                // SelectedCitation keeps its old value.
                _selectedTOAEntry = GetTOAEntryFromBookmarkName(bookmark.Name);
                if (_selectedTOAEntry != null)
                {
                    DocToolsCite matchingDocToolsCite = (from toaCategories in DirectTOA.TOA_List
                                                         from singleTOAEntry in toaCategories.Item2
                                                         from singleCite in singleTOAEntry.cites
                                                         where singleCite.name == bookmark.Name
                                                         select singleCite).FirstOrDefault();

                    SelectedCitation = matchingDocToolsCite;
                }
                // Raised by hand because the setter was bypassed.
                OnPropertyChanged("SelectedTOAEntry");
            }
        }

        /// <summary>
        /// Load TOA preferences from the configuration and the document.
        /// </summary>
        private void LoadPreferences()
        {
            try
            {
                // Combines the Configuration element with the user preferences element, builds
                // Preferences from it, then overlays the preferences stored in the document. If
                // the overlay throws, Preferences keeps the configuration values; if an earlier
                // step throws, the previous Preferences stays.
                var configDocument = Telbeno.Zalsatia.Helper.Preferences.Current.ConfigDocument.Element(TaskPaneResources.Configuration);
                configDocument.Add(Telbeno.Zalsatia.Helper.Preferences.Current.UserPreferencesElement);
                Preferences = new TOAPreferencesViewModel(configDocument);
                Preferences.FromXml(OfficeWindow.RetrieveTOAPreferencesFromDocument());
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Display error message if any.
        /// </summary>
        /// <param name="toaErrorMsg">Error message.</param>
        /// <returns>Display error message.</returns>
        public string GetErrorMessage(string toaErrorMsg)
        {
            // Unlike GetDisplayMessage, unknown messages pass through unchanged, and both
            // known-citation messages map to one resource.
            string errorMessage = string.Empty;
            switch (toaErrorMsg)
            {
                case "Selection contains text that would be deleted by inserting the Table of Authorities.":
                    errorMessage = toaErrorMsg;
                    break;
                case "Selection contains invalid element(s).":
                    errorMessage = toaErrorMsg;
                    break;
                case "Selection contains known citation.":
                case "Selection contains multiple recognized citations.":
                    errorMessage = TaskPaneResources.TOASelectionContainsKnownCite;
                    break;
                case "Selection too short to contain a valid citation.":
                    errorMessage = TaskPaneResources.SelectionTooShort;
                    break;
                case "Selection too large to contain a valid citation (e.g. multiple paragraphs).":
                    errorMessage = TaskPaneResources.SelectionTooLarge;
                    break;
                case "Table of Authority heading cannot be null or empty.":
                    errorMessage = TaskPaneResources.TOAHeadingNullOrEmpty;
                    break;
                default:
                    errorMessage = toaErrorMsg;
                    break;
            }
            return errorMessage;
        }

        /// <summary>
        /// Unsubscribe the addin event.
        /// </summary>
        public void UnSubscribeEvent()
        {
            // Must be called when the pane is done with this instance, because the static event
            // otherwise keeps calling CiteFormatChangedHandler.
            VBAMacros.citeFormatChanged -= new VBAMacros.OnCiteFormatChanged(CiteFormatChangedHandler);
        }

        /// <summary>
        /// Populate TOA header list.
        /// </summary>
        public void PopulateTOAHeaderList()
        {
            // One row per named heading; a heading is checked when it equals the heading of the
            // first selected row, and only that first row is considered.
            TOAEntriesHeaderList.Clear();
            if (DirectTOA.TOA_List.Count > 0)
            {
                foreach (var toaCategories in DirectTOA.TOA_List)
                {
                    if (toaCategories.Item1 != DirectTOA.NO_HEADING_NAME)
                    {
                        TOAHeaderList toaHeader = new TOAHeaderList();
                        toaHeader.TOAListHeadertext = toaCategories.Item1;
                        toaHeader.IsChecked = false;
                        if (SelectedTOAEntryList != null && SelectedTOAEntryList.Count > 0)
                        {
                            toaHeader.IsChecked = SelectedTOAEntryList[0].HeadingText.Equals(toaCategories.Item1);
                        }
                        TOAEntriesHeaderList.Add(toaHeader);
                    }
                }
            }
        }

        /// <summary>
        /// Move TOA Entry to another heading.
        /// </summary>
        /// <param name="newHeading">TOA Entry new heading as string</param>
        public void MoveTOACitation(string newHeading)
        {
            // Moving to the current heading does nothing; otherwise the first entry matched by
            // GetTOAEntries is moved.
            if (SelectedTOAEntry.HeadingText.Equals(newHeading))
            {
                return;
            }

            List<TOA_Entry> matchingTOAEntryList = GetTOAEntries();
            DirectTOA.MoveTOACitation(matchingTOAEntryList[0], newHeading);
        }

        /// <summary>
        /// Save zoom value in the user preferences.
        /// </summary>
        /// <param name="zoomValue">Slider Zoom Value</param>
        public void SaveZoomValue(int zoomValue)
        {
            // Replaces the toazoom element in the shared user preferences element in place, then
            // saves the whole element; 150 is stored as <toazoom value="150" />. ZoomValue is not
            // changed.
            UserPreferenceManager userpref = new UserPreferenceManager();
            XElement UserPrefElement = Telbeno.Zalsatia.Helper.Preferences.Current.UserPreferencesElement;
            if (UserPrefElement.Elements("toazoom").Any())
            {
                UserPrefElement.Element("toazoom").Remove();
            }
            XElement zoomValueElement = new XElement("toazoom", new XAttribute("value", zoomValue));
            UserPrefElement.Add(zoomValueElement);
            userpref.SaveUserPreferenceToDb(UserPrefElement.ToString());
        }

        /// <summary>
        /// TOA multi select move.
        /// </summary>
        /// <param name="newHeading">Move multi selected citation to another heading.</param>
        public void MoveTOAMultipleCitation(string newHeading, ProgressForm progressScreen)
        {
            // Moves each selected row to the new heading while advancing the progress bar, then
            // rebuilds the list once. On error the form is closed, the error is logged and the
            // remaining rows are not moved.
            try
            {
                double currentProgress = 1;
                double operationProgress = 0;
                if (SelectedTOAEntryList.Count() > 0)
                {
                    // Progress starts at 1 and gains 100/n per row: with n = 4 it shows 26, 51, 76
                    // and 101; with n = 1 it shows 101.
                    operationProgress = (SelectedTOAEntryList.Count() == 1) ? 100 : (100d / (SelectedTOAEntryList.Count()));
                }

                foreach (TOAEntryViewModel TOAEntry in SelectedTOAEntryList)
                {
                    if (progressScreen != null)
                    {
                        currentProgress = currentProgress + operationProgress;
                        progressScreen.ViewModel.UpdateProgress((Convert.ToInt32(currentProgress)), "UpdatingDoc");
                        // Lets the progress form repaint between moves, since this loop runs on
                        // the UI thread.
                        System.Windows.Forms.Application.DoEvents();
                    }
                    // Makes each row current so MoveTOACitation and GetTOAEntries act on it;
                    // SelectedTOAEntry ends on the last row.
                    SelectedTOAEntry = TOAEntry;
                    MoveTOACitation(newHeading);
                }
                //Update TOA Entries List
                UpdateTOAList();
                if (progressScreen != null)
                {
                    progressScreen.Close();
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
        }
        #endregion
    }
}
