/*
 * Drives a Word task pane that lists the citations found in the active document, counts them by
 * status, and offers filter lists by status and by signal. Commands apply a suggestion, keep the
 * user's text, mark or revert "not a citation", or run batch corrections, and each then rebuilds
 * or merges the bound citation list. The shared CheckCiteFormat object is created lazily from Doc
 * and thrown away whenever Doc changes. The _SuggestRequiresRefresh flag decides whether
 * RefreshCitations runs a full report refresh under a progress dialog or only re-reads the cites.
 * Long operations queue their work on the dispatcher at Render priority and then open the progress
 * dialog modally, so the work runs inside the dialog's loop and closes it when done. Counts
 * gathered by CitationCount while a list is built feed PrepareCitationNarrowByList, so a list
 * update has to come before the filter lists are rebuilt.
 */
using Dakota.AbstractDocLibrary;
using Dakota.ClientFunctionality;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Manager;
using Telbeno.ZALSATIA.Manager.Client;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Reflection;
using System.Web;
using System.Xml.Linq;
using MicDoc = Microsoft.Office.Interop.Word.Document;
using MicFootnote = Microsoft.Office.Interop.Word.Footnote;
using InstrumentationService = Telbeno.Zalsatia.Diagnostics.Service;
using System.Collections.ObjectModel;
using System.Linq;

namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    public partial class CheckCiteFormatViewModel : BaseViewModel
    {
        #region Constructor

        /// <summary>
        /// Runs once per type, so the design-mode check is made a single time and shared by every
        /// instance.
        /// </summary>
        static CheckCiteFormatViewModel()
        {
            _isInDesignMode = BaseViewModel.IsInDesignMode();
        }

        public CheckCiteFormatViewModel()
        {
        }

        #endregion Constructor

        #region Fields

        private static bool _isInDesignMode;
        /// <summary>
        /// Items for the status filter. The first item is always the "All Citations" entry with
        /// CitationIndex 0, followed by one entry per non-empty status category.
        /// </summary>
        private ObservableCollection<NarrowByDetails> _narrowCiteList = new ObservableCollection<NarrowByDetails>();
        /// <summary>
        /// Snapshot of the status filter selection taken before the filter list is rebuilt.
        /// SetSelectedNarrowBy swaps it for the matching new item, so the user's choice survives
        /// the rebuild.
        /// </summary>
        private NarrowByDetails _prevSelectedNarrowByItem;
        /// <summary>
        /// Same role as _prevSelectedNarrowByItem, but for the signal filter list. Here the match
        /// is made on the Signal value.
        /// </summary>
        private NarrowByDetails _prevSelectedSignalNarrowByItem;
        private ObservableCollection<NarrowByDetails> _narrowSignalList = new ObservableCollection<NarrowByDetails>();
        private NarrowByDetails _narrowBySelectedCite;
        private NarrowByDetails _signalNarrowBySelectedCite;
        /// <summary>
        /// When true, the next RefreshCitations runs a full report refresh under a progress dialog
        /// instead of re-reading cites. The EditCiteBoundaryText setter and CheckCurrent set it.
        /// The SelectedCitation setter, the correct-text path of UseCurrent, a successful
        /// RefreshReport and the batch "not a citation" run clear it.
        /// </summary>
        private bool _SuggestRequiresRefresh;
        /// <summary>
        /// Set by the catch blocks for authentication failures in place of showing a message. In
        /// this class only the public setter can clear it again.
        /// </summary>
        private bool _authenticationException;
        /// <summary>
        /// Set when a job submission server exception is caught, in the same way as
        /// _authenticationException.
        /// </summary>
        private bool _jobPollException;
        private ObservableCollection<CitationViewModel> _citationsList = new ObservableCollection<CitationViewModel>();
        private int _zoomValue;
        private bool _isNarrowByApplied;
        private bool _isSignalNarrowByApplied;
        private CitationViewModel _selectedCitation;
        private ObservableCollection<CitationViewModel> _autoCorrectCitationList = new ObservableCollection<CitationViewModel>();
        private ObservableCollection<CitationViewModel> _batchUseCurrentAllList = new ObservableCollection<CitationViewModel>();
        /// <summary>
        /// Filled by GetAutoCorrectCitationList and consumed by PerformAutoCorrectAll. The list
        /// must therefore be fetched before AutoCorrectAllExecuted runs.
        /// </summary>
        private List<DocToolsCite> _autoCorrectCites;
        private MicDoc _doc;
        private IOfficeWindow _officeWindow;
        private bool _isCitationClicked;
        private string _citeFormat;
        private ObservableCollection<CitationViewModel> _batchNotACitationList;
        private string _selectedSuggestion;
        private Visibility isCheckParentErrorMessageVisible = Visibility.Collapsed;
        private Visibility _showShepardSignalToolBar = Visibility.Collapsed;
        private int _recognizedCitationNoSuggestions;
        private int _recognizedCitationWithSuggestions;
        private int _currentCitationWithSuggestions;
        private int _notACitationNoSuggestions;
        private int _notACitationUserConfirms;
        private int _userDefinedNotACitation;
        private int _totalCitations;
        /// <summary>
        /// Copied from TotalCitations after each list build. UpdateCitationList and
        /// RefreshCitationList zero it before a nested refresh and then compare it with the cite
        /// count to tell whether that refresh already produced the list.
        /// </summary>
        private int _totalCitationCount;
        private int _totalSignals;
        /// <summary>
        /// Holds the suggestion text applied by UseSuggestion. CitationListFormat compares it with
        /// a cite's fullText to pick which text the single-suggestion markup is diffed from.
        /// </summary>
        private string _updatedCitation;
        private string _docCaption;
        private bool _contentScrollable;
        private string _editCiteBoundaryText;
        /// <summary>
        /// Raw markup returned by the last CheckCurrent. UseSuggestion writes it back as the
        /// citation text when the displayed suggestions no longer match the original ones.
        /// </summary>
        private string _modifiedCitation;
        /// <summary>
        /// True only while UndoSuggestion is running. It makes RefreshCitationList insert new items
        /// at their reading-order position rather than append them.
        /// </summary>
        private bool _undoProcessing;

        #endregion Fields

        #region Public Properties

        public NarrowByDetails PrevSelectedNarrowByItem
        {
            get { return _prevSelectedNarrowByItem; }
            set
            {
                _prevSelectedNarrowByItem = value;
                OnPropertyChanged("PrevSelectedNarrowByItem");
            }
        }

        public NarrowByDetails PrevSelectedSignalNarrowByItem
        {
            get { return _prevSelectedSignalNarrowByItem; }
            set
            {
                _prevSelectedSignalNarrowByItem = value;
                OnPropertyChanged("PrevSelectedSignalNarrowByItem");
            }
        }

        public ObservableCollection<NarrowByDetails> NarrowCiteList
        {
            get { return _narrowCiteList; }
            set
            {
                _narrowCiteList = value;
                OnPropertyChanged("NarrowCiteList");
            }
        }

        public NarrowByDetails NarrowBySelectedCite
        {
            get { return _narrowBySelectedCite; }
            set
            {
                _narrowBySelectedCite = value;
                OnPropertyChanged("NarrowBySelectedCite");
            }
        }

        public ObservableCollection<NarrowByDetails> NarrowSignalList
        {
            get { return _narrowSignalList; }
            set
            {
                _narrowSignalList = value;
                OnPropertyChanged("NarrowSignalList");
            }
        }

        public NarrowByDetails SignalNarrowBySelectedCite
        {
            get { return _signalNarrowBySelectedCite; }
            set
            {
                _signalNarrowBySelectedCite = value;
                OnPropertyChanged("SignalNarrowBySelectedCite");
            }
        }

        /// <summary>
        /// A plain property with no change notification, so bindings are not told when it changes.
        /// </summary>
        public bool AuthenticationException
		{
            get { return _authenticationException; }
            set { _authenticationException = value; }
		}

		public bool JobPollException
		{
            get { return _jobPollException; }
            set { _jobPollException = value; }
		}

		public ObservableCollection<CitationViewModel> CitationsList
        {
            get { return _citationsList; }
            set
            {
                _citationsList = value;
                OnPropertyChanged("CitationsList");
            }
        }

        public int ZoomValue
        {
            get { return _zoomValue; }
            set
            {
                _zoomValue = value;
                OnPropertyChanged("ZoomValue");
            }
        }

        public bool IsNarrowByApplied
        {
            get { return _isNarrowByApplied; }
            set
            {
                _isNarrowByApplied = value;
                OnPropertyChanged("IsNarrowByApplied");
            }
        }

        public bool IsSignalNarrowByApplied
        {
            get { return _isSignalNarrowByApplied; }
            set
            {
                _isSignalNarrowByApplied = value;
                OnPropertyChanged("IsSignalNarrowByApplied");
            }
        }

        /// <summary>
        /// Setting a selection clears _SuggestRequiresRefresh, so a boundary edit made on the
        /// previous citation no longer forces a full refresh.
        /// </summary>
        public CitationViewModel SelectedCitation
        {
            get { return _selectedCitation; }
            set
            {
                _SuggestRequiresRefresh = false;
                _selectedCitation = value;
                OnPropertyChanged("SelectedCitation");
            }
        }

        public ObservableCollection<CitationViewModel> AutoCorrectCitationList
        {
            get { return _autoCorrectCitationList; }
            set
            {
                _autoCorrectCitationList = value;
                OnPropertyChanged("AutoCorrectCitationList");
            }
        }

        public ObservableCollection<CitationViewModel> BatchUseCurrentAllCitationList
        {
            get { return _batchUseCurrentAllList; }
            set
            {
                _batchUseCurrentAllList = value;
                OnPropertyChanged("BatchUseCurrentAllCitationList");
            }
        }

        /// <summary>
        /// Assigning a document disposes and drops the cached CheckCiteFormat and WordControl. The
        /// next access then rebuilds both against the new document.
        /// </summary>
        public MicDoc Doc
        {
            get { return _doc; }
            set
            {
                _doc = value;
                OnPropertyChanged("Doc");
                ResetDakotaInterfaces();
            }
        }

        public IOfficeWindow OfficeWindow
        {
            get { return _officeWindow; }
            set
            {
                _officeWindow = value;
                OnPropertyChanged("OfficeWindow");
            }
        }

        public bool IsCitationClicked
        {
            get { return _isCitationClicked; }
            set
            {
                _isCitationClicked = value;
                OnPropertyChanged("IsCitationClicked");
            }
        }

        public string CiteFormat
        {
            get { return _citeFormat; }
            set
            {
                _citeFormat = value;
                OnPropertyChanged("CiteFormat");
            }
        }

        public ObservableCollection<CitationViewModel> BatchNotACitationList
        {
            get { return _batchNotACitationList; }
            set
            {
                _batchNotACitationList = value;
                OnPropertyChanged("BatchNotACitationList");
            }
        }

        public string SelectedSuggestion
        {
            get { return _selectedSuggestion; }
            set
            {
                _selectedSuggestion = value;
                OnPropertyChanged("SelectedSuggestion");
            }
        }

        public Visibility IsCheckParentErrorMessageVisible
        {
            get { return isCheckParentErrorMessageVisible; }
            set { isCheckParentErrorMessageVisible = value; OnPropertyChanged("IsCheckParentErrorMessageVisible"); }
        }

        public int RecognizedCitationNoSuggestions
        {
            get { return _recognizedCitationNoSuggestions; }
            set
            {
                _recognizedCitationNoSuggestions = value;
                OnPropertyChanged("RecognizedCitationNoSuggestions");
            }
        }

        public int RecognizedCitationWithSuggestions
        {
            get { return _recognizedCitationWithSuggestions; }
            set
            {
                _recognizedCitationWithSuggestions = value;
                OnPropertyChanged("RecognizedCitationWithSuggestions");
            }
        }

        public int CurrentCitationWithSuggestions
        {
            get { return _currentCitationWithSuggestions; }
            set
            {
                _currentCitationWithSuggestions = value;
                OnPropertyChanged("CurrentCitationWithSuggestions");
            }
        }

        public int NotACitationNoSuggestions
        {
            get { return _notACitationNoSuggestions; }
            set
            {
                _notACitationNoSuggestions = value;
                OnPropertyChanged("NotACitationNoSuggestions");
            }
        }

        public int NotACitationUserConfirms
        {
            get { return _notACitationUserConfirms; }
            set
            {
                _notACitationUserConfirms = value;
                OnPropertyChanged("NotACitationUserConfirms");
            }
        }

        public int UserDefinedNotACitation
        {
            get { return _userDefinedNotACitation; }
            set
            {
                _userDefinedNotACitation = value;
                OnPropertyChanged("UserDefinedNotACitation");
            }
        }

        public int TotalCitations
        {
            get { return _totalCitations; }
            set
            {
                _totalCitations = value;
                OnPropertyChanged("TotalCitations");
            }
        }

        /// <summary>
        /// Unlike the other counters this raises no change notification. It is used internally as a
        /// bookkeeping value rather than for display.
        /// </summary>
        public int TotalCitationCount
        {
            get { return _totalCitationCount; }
            set { _totalCitationCount = value; }
        }

        /// <summary>
        /// Every assignment also recalculates the signal toolbar visibility. That is why
        /// PrepareSignalNarrowByList, which adds to this value repeatedly, keeps the toolbar in
        /// step as it goes.
        /// </summary>
        public int TotalSignals
        {
            get { return _totalSignals; }
            set
            {
                _totalSignals = value;
                if (Helper.Preferences.Current.IsCcfShepSignal && TotalSignals > 0)
                {
                    ShowShepardSignalToolBar = Visibility.Visible;
                }
                else
                {
                    ShowShepardSignalToolBar = Visibility.Collapsed;
                }
                OnPropertyChanged("TotalSignals");
            }
        }

        /// <summary>
        /// The getter ignores the backing field and recomputes the value from the preference and
        /// TotalSignals. The setter only stores the value and raises the change event, so bindings
        /// re-read the computed getter.
        /// </summary>
        public Visibility ShowShepardSignalToolBar
        {
            get
            {
                if (Helper.Preferences.Current.IsCcfShepSignal && TotalSignals > 0)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
            set
            {
                _showShepardSignalToolBar = value;
                OnPropertyChanged("ShowShepardSignalToolBar");
            }
        }

        /// <summary>
        /// Has no change notification. It is read only by CitationListFormat while lists are built.
        /// </summary>
        public string UpdatedCitation
        {
            get { return _updatedCitation; }
            set
            {
                _updatedCitation = value;
            }
        }

        /// <summary>
        /// The stored value gets the report prefix. For example, assigning "Brief.docx" makes the
        /// getter return "Check Cite Format Report for Brief.docx", so feeding the getter's result
        /// back in would repeat the prefix.
        /// </summary>
        public string DocCaption
        {
            get { return _docCaption; }
            set
            {
                _docCaption = "Check Cite Format Report for " + value; OnPropertyChanged("DocCaption");
            }
        }

        public bool ContentScrollable
        {
            get { return _contentScrollable; }
            set
            {
                _contentScrollable = value;
                OnPropertyChanged("ContentScrollable");
            }
        }

        /// <summary>
        /// Created on first use from the current Doc. The list-update event and the two static
        /// macro events are subscribed only at creation time, and UnSubscribeEvent removes them.
        /// The macro events are static, so every live view model hears every click and must check
        /// its own document.
        /// </summary>
        public CheckCiteFormat CheckCiteFormat
        {
            get
            {
                if (_checkCiteFormat == null)
                {
                    _checkCiteFormat = new CheckCiteFormat(Doc);
                    _checkCiteFormat.OnCiteListUpdate += CheckCiteFormat_OnCiteListUpdate;
                    VBAMacros.citeClicked += CitationClicked;
                    VBAMacros.citeFormatChanged += CiteFormatChangedHandler;
                }
                return _checkCiteFormat;
            }
        }

        /// <summary>
        /// Created lazily from Doc and dropped by ResetDakotaInterfaces when Doc changes.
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

        /// <summary>
        /// A boundary edit marks the selected citation as needing a full refresh. The next
        /// RefreshCitations then reprocesses the document instead of only re-reading cites.
        /// </summary>
        public string EditCiteBoundaryText
        {
            get { return _editCiteBoundaryText; }
            set
            {
                _SuggestRequiresRefresh = true;
                _editCiteBoundaryText = value;
                OnPropertyChanged("EditCiteBoundaryText");
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Rebuilds the whole list from the supplied cites and recounts every category.
        /// </summary>
        public void PopulateFullCitationList(IEnumerable<DocToolsCite> cites, DocToolsCite selectedCite)
        {
            UpdateCitationList(cites, selectedCite);
        }

        /// <summary>
        /// The status filter is always rebuilt. The signal filter is rebuilt only when the signal
        /// preference is on, so it keeps its previous contents otherwise.
        /// </summary>
        public void PrepareNarrowByList()
        {
            PrepareCitationNarrowByList();
            if (Helper.Preferences.Current.IsCcfShepSignal)
            {
                PrepareSignalNarrowByList();
            }
        }

        /// <summary>
        /// Rebuilds the status filter from the counters set by CitationCount, so those must be
        /// current when this runs. CitationIndex is fixed per category (1 to 6), not by position,
        /// which is what GetFilteredCitation switches on. For example, counts 3, 0, 2, 0, 0 and 1
        /// give "All Citations", then "3" with index 1, "2" with index 3 and "1" with index 6. The
        /// selection first falls back to All, and the snapshot is restored at the end when a new
        /// item replaced it.
        /// </summary>
        public void PrepareCitationNarrowByList()
        {
            _prevSelectedNarrowByItem = _narrowBySelectedCite;
            _narrowCiteList.Clear();
            // Each status entry below shows its count as the indicator text and a category image.
            // That image is what SetSelectedNarrowBy uses to recognise the same category after a
            // rebuild.
            using (var allCitation = new NarrowByDetails { CitationIndicator = "All Citations", CitationIndicatorDetail = string.Empty, ImagePath = string.Empty, CitationIndex = 0 })
            {
                _narrowCiteList.Add(allCitation);
                NarrowBySelectedCite = allCitation;
            }

            if (RecognizedCitationNoSuggestions > 0)
            {
                using (var model = new NarrowByDetails { CitationIndicator = RecognizedCitationNoSuggestions.ToString(), CitationIndicatorDetail = TaskPaneResources.RecognizedNoSuggestionsForCCFScorecard, ImagePath = Images.RecognizedNoSuggestions, CitationIndex = 1 })
                {
                    _narrowCiteList.Add(model);
                    SetSelectedNarrowBy(model);
                }
            }

            if (RecognizedCitationWithSuggestions > 0)
            {
                using (var model = new NarrowByDetails { CitationIndicator = RecognizedCitationWithSuggestions.ToString(), CitationIndicatorDetail = TaskPaneResources.RecognizedWithSuggestionsForCCFScorecard, ImagePath = Images.RecognizedWithSuggestions, CitationIndex = 2 })
                {
                    _narrowCiteList.Add(model);
                    SetSelectedNarrowBy(model);
                }
            }
            if (CurrentCitationWithSuggestions > 0)
            {
                using (var model = new NarrowByDetails { CitationIndicator = CurrentCitationWithSuggestions.ToString(), CitationIndicatorDetail = TaskPaneResources.RecognizedWithSuggestionsUserConfirmedForCCFScorecard, ImagePath = Images.RecognizedWithSuggestionsUserConfirmed, CitationIndex = 3 })
                {
                    _narrowCiteList.Add(model);
                    SetSelectedNarrowBy(model);
                }
            }

            if (NotACitationNoSuggestions > 0)
            {
                using (var model = new NarrowByDetails { CitationIndicator = NotACitationNoSuggestions.ToString(), CitationIndicatorDetail = TaskPaneResources.NotRecognizedForCCFScorecard, ImagePath = Images.NotRecognized, CitationIndex = 4 })
                {
                    _narrowCiteList.Add(model);
                    SetSelectedNarrowBy(model);
                }
            }

            if (NotACitationUserConfirms > 0)
            {
                using (var model = new NarrowByDetails { CitationIndicator = NotACitationUserConfirms.ToString(), CitationIndicatorDetail = TaskPaneResources.NotRecognizedUserConfirmedForCCFScorecard, ImagePath = Images.NotRecognizedUserConfirmed, CitationIndex = 5 })
                {
                    _narrowCiteList.Add(model);
                    SetSelectedNarrowBy(model);
                }
            }

            if (UserDefinedNotACitation > 0)
            {
                using (var model = new NarrowByDetails { CitationIndicator = UserDefinedNotACitation.ToString(), CitationIndicatorDetail = TaskPaneResources.NotACitationForCCFScorecard, ImagePath = Images.NotACitation, CitationIndex = 6 })
                {
                    _narrowCiteList.Add(model);
                    SetSelectedNarrowBy(model);
                }
            }

            // When SetSelectedNarrowBy swapped the snapshot for a new item of the same category,
            // that item is in the list and becomes selected again. Otherwise the selection stays
            // on All Citations.
            if (_narrowCiteList.Contains(PrevSelectedNarrowByItem))
            {
                NarrowBySelectedCite = PrevSelectedNarrowByItem;
            }
        }

        /// <summary>
        /// Builds the signal filter from the current CitationsList, so that list must already be
        /// populated. Cites with a blank signal link are left out. The rest are grouped by signal
        /// value, and groups whose signal has no image location are skipped and not counted.
        /// Indexes run 1 to n over the shown signals only. For example, cites with signals A, A, B
        /// and C, where C has no image, give "2" for A with index 1 and "1" for B with index 2, and
        /// TotalSignals ends at 3.
        /// </summary>
        public void PrepareSignalNarrowByList()
        {
            _prevSelectedSignalNarrowByItem = _signalNarrowBySelectedCite;

            _narrowSignalList.Clear();
            // Resetting to zero before the loop hides the signal toolbar until at least one signal
            // with an image has been counted.
            TotalSignals = 0;
            using (var allSignal = new NarrowByDetails { CitationIndicator = "All Signals", CitationIndicatorDetail = string.Empty, ImagePath = string.Empty, CitationIndex = 0 })
            {
                _narrowSignalList.Add(allSignal);
                SignalNarrowBySelectedCite = allSignal;
            }

            var results = _citationsList
                .Where(cite => !string.IsNullOrWhiteSpace(cite.Citation.CiteShepSignalLink))
                 .GroupBy(cite => cite.Citation.CiteShepSignal)
                 .Select(g => new { Signal = g.Key, Count = g.Count() })
                 .ToList();

            int index = 0;

            foreach (var signals in results)
            {
                string signalimagelocation = SignalList.GetImageLocation(signals.Signal);
                if (!string.IsNullOrWhiteSpace(signalimagelocation))
                {
                    index++;
                    TotalSignals = TotalSignals + signals.Count;
                    using (var model = new NarrowByDetails
                    {
                        CitationIndicator = signals.Count.ToString(),
                        CitationIndicatorDetail = SignalList.GetTitle(signals.Signal),
                        ImagePath = $"{TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath}{signalimagelocation}",
                        CitationIndex = index,
                        Signal = signals.Signal
                    })
                    {
                        _narrowSignalList.Add(model);
                        SetSelectedSignalNarrowBy(model);
                    }
                }
            }

            if (_narrowSignalList.Contains(PrevSelectedSignalNarrowByItem))
            {
                SignalNarrowBySelectedCite = PrevSelectedSignalNarrowByItem;
            }
        }

        /// <summary>
        /// Re-reads the full list from CheckCiteFormat first, so every filter starts from current
        /// data. It then narrows by status category (index 1 to 6) and optionally by signal. The
        /// result replaces the contents of the same CitationsList instance, so bindings stay
        /// attached. With index 0 and no signal filter the full list is left as is. An index above
        /// 6 leaves the filtered list empty, which clears the visible list.
        /// </summary>
        public void GetFilteredCitation(NarrowByDetails signalNarrowByItem, int citationIndex, bool isSignalFilter)
        {
            List<CitationViewModel> filteredByCitationIndex = new List<CitationViewModel>();
            //Update citation list from CheckCiteFormat.Cites, to reflect any update.
            UpdateCitationList(CheckCiteFormat.Cites, CheckCiteFormat.SelectedCitation);

            // Index 1 keeps cites that are correct both in the document model and in the view
            // model.
            if (citationIndex.Equals(1))
            {
                filteredByCitationIndex = CitationsList.Where(s => (s.Citation.isCorrect && s.IsCorrect)).ToList();
            }
            else if (citationIndex.Equals(2))
            {
                filteredByCitationIndex = CitationsList.Where(s => (
                (s.Citation.isAmbiguous || s.Citation.isCorrectable || s.IsParentCorrectable)
                    && !s.Citation.isIgnored
                        && (!s.Citation.isConfirmed || (s.IsParentCorrectable && !s.IsParentCorrectableConfirmed)))).ToList();
            }
            else if (citationIndex.Equals(3))
            {
                filteredByCitationIndex = CitationsList.Where(s => ((s.Citation.isAmbiguous || s.Citation.isCorrectable || s.IsParentCorrectable)
                    && !s.Citation.isIgnored
                        && (s.Citation.isConfirmed && (!s.IsParentCorrectable || s.IsParentCorrectableConfirmed)))).ToList();
            }
            else if (citationIndex.Equals(4))
            {
                filteredByCitationIndex = CitationsList.Where(s => ((s.Citation.isNotUnderstandable || s.IsParentUnknown)
                    && (!s.Citation.isConfirmed || (s.IsParentUnknown && !s.IsParentUnknownConfirmed)))).ToList();
            }
            else if (citationIndex.Equals(5))
            {
                filteredByCitationIndex = CitationsList.Where(s => ((s.Citation.isNotUnderstandable || s.IsParentUnknown)
                    && s.Citation.isConfirmed && (!s.IsParentUnknown || s.IsParentUnknownConfirmed))).ToList();
            }
            else if (citationIndex.Equals(6))
            {
                filteredByCitationIndex = CitationsList.Where(s => s.Citation.isIgnored).ToList();
            }

            // With a status index the signal filter narrows the status result. With index 0 it
            // filters the full list by signal alone.
            if (isSignalFilter)
            {
                if (citationIndex > 0)
                {
                    filteredByCitationIndex = filteredByCitationIndex.Where(s => s.Citation.CiteShepSignal == signalNarrowByItem.Signal).ToList();
                }
                else
                {
                    filteredByCitationIndex = CitationsList.Where(s => s.Citation.CiteShepSignal == signalNarrowByItem.Signal).ToList();
                }
            }

            if (isSignalFilter || citationIndex > 0)
            {
                CitationsList.Clear();
                foreach (CitationViewModel parentCitation in filteredByCitationIndex)
                {
                    CitationsList.Add(parentCitation);
                }
            }
        }

        /// <summary>
        /// Shows a progress dialog while the cite trees are reanalysed. The work is queued on the
        /// dispatcher at Render priority before ShowDialog, so it runs inside the modal loop, and
        /// RefreshParentChildTree closes the dialog in its finally block to end ShowDialog. If no
        /// dispatcher was recorded yet, the current thread's dispatcher is stored for later use. A
        /// failed run sets ScreenResult to false and returns early, skipping the DoEvents call.
        /// </summary>
        private void ProcessParentChildTree(List<DocToolsCite> citelist, List<DocToolsCite> secondTree, string operation)
        {
            using (ProgressForm progressScreen = new ProgressForm(DocumentOperation.CitationReportCreation, false))
            {
                progressScreen.ViewModel.SetCancelVisiblity(false);
                if (UIThreadSynchronization.Dispatcher == null)
                    UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

                UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RefreshParentChildTree(progressScreen, citelist, secondTree, operation);

                }), System.Windows.Threading.DispatcherPriority.Render);

                progressScreen.ShowDialog();
                if (!progressScreen.ScreenResult)
                {
                    return;
                }
            }
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Analyses the first tree, then the optional second tree, with the same operation name,
        /// and then merges the result into the citation list. Every exception is logged and turned
        /// into ScreenResult false, with no message and no flag set. The finally block always
        /// closes the dialog so the modal loop in the caller ends.
        /// </summary>
        private void RefreshParentChildTree(ProgressForm progressScreen, List<DocToolsCite> parentTree, List<DocToolsCite> secondTree, string operation)
        {
            try
            {
                AnalyzeParentTreeAction analyzeParentTree = new AnalyzeParentTreeAction(_checkCiteFormat);
                if (parentTree.Count > 0)
                {
                    analyzeParentTree.AnalyzeParentTree(parentTree, operation, progressScreen.ViewModel);
                }

                if (secondTree != null && secondTree.Count > 0)
                {
                    analyzeParentTree.AnalyzeParentTree(secondTree, operation, progressScreen.ViewModel);
                }

                CompleteRefresh(progressScreen.ViewModel, _checkCiteFormat);
            }
            catch (TelbenoAuthenticationException aex)
            {
                AddInTrace.WriteException(aex);
                // do not show the message immediately
                progressScreen.ScreenResult = false;
            }
            catch (JobSubmissionServerException uex)
            {
                AddInTrace.WriteException(uex);
                // do not show the message immediately
                progressScreen.ScreenResult = false;
            }
            catch (System.Exception exception)
            {
                AddInTrace.WriteException(exception);
                // do not show the message immediately
                progressScreen.ScreenResult = false;
            }
            finally
            {
                progressScreen?.Close();
            }
        }

        /// <summary>
        /// DoCheckCiteFormat public method
        /// </summary>
        /// <param name="newDoc">new doc</param>
        /// <param name="progressScreen">progressscreen.</param>
        public void DoCheckCiteFormat(bool newDoc, ProgressForm progressScreen)
        {
            try
            {
                // The report caption comes from the caption of the document's active window. The
                // DocCaption setter adds the report prefix.
                DocCaption = _doc.ActiveWindow.Caption;

                // Analysis and completion run in order on the caller's thread. Authentication and
                // job submission failures only set their flags and are swallowed, while any other
                // exception is logged and rethrown to the caller.
                CheckCiteFormat checkCiteFormat = Analyze(newDoc, progressScreen.ViewModel);
                CompleteAnalyze(checkCiteFormat, progressScreen);
            }
            catch (TelbenoAuthenticationException aex)
            {
                AddInTrace.WriteException(aex);
                _authenticationException = true;
            }
            catch (JobSubmissionServerException uex)
            {
                AddInTrace.WriteException(uex);
                _jobPollException = true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                throw;
            }
        }

        /// <summary>
        /// Re-reads the document's cites, timing that step in PerformanceTimer. It then merges them
        /// into the existing list and rebuilds both filters. With no cites it clears the list,
        /// zeroes the counters and tells the user that none were found.
        /// </summary>
        public void UpdateCitations()
        {
            CheckCiteFormat checkCiteFormat = CheckCiteFormat;
            // step 1: identify key doctools bookmarks that represent doctools cites in the word doc
            // return a list of doctools cite objects.
            PerformanceTimer.DTProcessStart = DateTime.Now;
            new Dakota.ClientFunctionality.CheckCiteFormatHelpers(checkCiteFormat.ODoc).UpdateDocumentCites(checkCiteFormat);
            PerformanceTimer.DTProcessEnd = DateTime.Now;
            // form the citation list view
            if (checkCiteFormat.Cites != null && checkCiteFormat.Cites.Count > 0)
            {
                RefreshCitationList(checkCiteFormat.Cites, checkCiteFormat.SelectedCitation);
                PrepareNarrowByList();
            }
            else
            {
                CitationsList.Clear();
                ResetCitationsCount();
                MessageBox.Show(TaskPaneResources.NoCitationsFound, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Takes one of two paths, chosen by _SuggestRequiresRefresh. When a refresh is pending, a
        /// full report refresh runs: inside the caller's dialog if one is passed, otherwise inside
        /// a new dialog using the same queued-work pattern as ProcessParentChildTree. When no
        /// refresh is pending, the cites are optionally re-read and merged straight into the list.
        /// Neither path rebuilds the filter lists, so callers that need them call
        /// PrepareNarrowByList afterwards.
        /// </summary>
        public void RefreshCitations(string messageToDisplay, bool shouldUpdateCites = true, ProgressForm progressForm = null)
        {
            if (_SuggestRequiresRefresh)
            {
                if (progressForm != null)
                {
                    RefreshCitationReport(progressForm);
                    System.Windows.Forms.Application.DoEvents();
                }
                else
                {
                    using (ProgressForm progressScreen = new ProgressForm(DocumentOperation.CitationReportCreation, false))
                    {
                        progressScreen.ViewModel.SetCancelVisiblity(false);
                        if (UIThreadSynchronization.Dispatcher == null)
                            UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

                        UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            RefreshCitationReport(progressScreen);

                        }), System.Windows.Threading.DispatcherPriority.Render);

                        progressScreen.ShowDialog();
                        if (!progressScreen.ScreenResult)
                        {
                            return;
                        }
                    }
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            else
            {
                CheckCiteFormat checkCiteFormat = CheckCiteFormat;
                if (shouldUpdateCites)
                {
                    new Dakota.ClientFunctionality.CheckCiteFormatHelpers(checkCiteFormat.ODoc).UpdateDocumentCites(checkCiteFormat);
                }
                // form the citation list view
                if (checkCiteFormat != null && checkCiteFormat.Cites != null && checkCiteFormat.Cites.Count > 0)
                {
                    RefreshCitationList(checkCiteFormat.Cites, checkCiteFormat.SelectedCitation);
                }
                else
                {
                    CitationsList.Clear();
                    ResetCitationsCount();
                    MessageBox.Show(TaskPaneResources.NoCitationsFound, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// When the user's text is already correct, it is applied through the suggestion path,
        /// passing the pending-refresh flag, and the flag is then cleared. The cite is also managed
        /// when it has no parent, or a correct parent, and is itself correct. Otherwise the text is
        /// applied as-is. Because the flag was cleared on the correct path, the final
        /// RefreshCitations takes the fast path there. On the other path it may still run a full
        /// refresh in the supplied dialog.
        /// </summary>
        public void UseCurrent(ProgressForm progressForm)
        {
            InstrumentationService.Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, TaskPaneResources.UseCurrentText, OfficeAppType.Document.ToString(), null, null, null, null, $"{NetInsightResources.UseCurrentClickedCite} {SelectedCitation.ModifiedCitationText}"));

            if (SelectedCitation.IsCorrect)
            {
                new UseSuggestionAction(CheckCiteFormat).UseSuggestion(SelectedCitation.Citation, SelectedCitation.ModifiedCitationText, _SuggestRequiresRefresh, SelectedCitation.IsCorrect, false);
                _SuggestRequiresRefresh = false;
                if ((SelectedCitation.ParentCitation == null || SelectedCitation.IsParentCorrect) && (SelectedCitation.Citation.isCorrect))
                {
                    new CheckCiteFormatHelpers(Doc).ManageCite(SelectedCitation.Citation, false);
                }
            }
            else
            {
                new UseCurrentAction(CheckCiteFormat).UseCurrent(SelectedCitation.Citation, SelectedCitation.ModifiedCitationText);
            }
            RefreshCitations(TaskPaneResources.UpdatingCitationsMessage, true, progressForm);
        }

        /// <summary>
        /// Validates the user's edited text for the selected citation and replaces its suggestions
        /// with at most the one returned suggestion. A markup result that is non-empty and does not
        /// contain the no-suggestion marker (compared case-insensitively) counts as a suggestion.
        /// If that suggestion, with its tags removed, equals the user's text, the text is treated
        /// as correct and the suggestion is dropped. Otherwise the suggestion stays available. An
        /// empty result marks the text as unrecognised but confirmed. Setting
        /// _SuggestRequiresRefresh makes the next refresh a full one.
        /// </summary>
        public void CheckCurrent()
        {
            InstrumentationService.Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, TaskPaneResources.CheckCurrentText, OfficeAppType.Document.ToString(), null, null, null, null, $"{NetInsightResources.CheckCurrentClicked} {SelectedCitation.ModifiedCitationText}"));
            SelectedCitation.SuggestionsForCite.Clear();
            _SuggestRequiresRefresh = true;
            ValidateUserCiteAction validateUserCiteAction = new ValidateUserCiteAction();
            Opinion_T result = validateUserCiteAction.ValidateUserCite(CheckCiteFormat, SelectedCitation.Citation, SelectedCitation.ModifiedCitationText);
            SelectedCitation.ShortText = result.short_text;
            SelectedCitation.SuggestionsForCite.Clear();
            SelectedCitation.SetControls(true);
            SelectedCitation.IsCheckCurrentExecuted = true;
            SelectedCitation.IsTextChanged = true;

            if (!String.IsNullOrEmpty(result.markup) && !result.markup.ToLower().Contains(TaskPaneResources.NoSuggestionString.ToLower()))
            {
                // The raw markup is kept in _modifiedCitation for UseSuggestion. The local copy is
                // then replaced by a markup of its differences from the cite's original full text.
                string checkCurrentResult = _modifiedCitation = result.markup;
                if (!string.IsNullOrEmpty(checkCurrentResult))
                {
                    //Get Matched Checkcurrent result sequences & star
                    checkCurrentResult = CheckCiteFormat.MarkUpDifferences(SelectedCitation.Citation.fullText, checkCurrentResult);
                    SelectedCitation.SuggestionsForCite.Add(checkCurrentResult);
                }

                if (SelectedCitation.SuggestionsForCite != null && SelectedCitation.SuggestionsForCite.Count > 0)
                {
                    SelectedCitation.IsSuggestionEnabled = true;
                    SelectedCitation.SuggestionVisibility = Visibility.Visible;
                    SelectedCitation.SuggestionsVisiblity = Visibility.Visible;
                    SelectedCitation.UndoVisibility = Visibility.Collapsed;
                }
                SelectedCitation.SelectedSuggestion = SelectedCitation.SuggestionsForCite.FirstOrDefault();
                // Tags are stripped from the difference markup, so the comparison below is between
                // plain texts. For example, "<i>Roe</i> v. Wade" becomes "Roe v. Wade".
                string emptyResult = RemoveTags(checkCurrentResult);


                if (!string.IsNullOrEmpty(emptyResult))
                {
                    // string.Compare without options is case-sensitive and culture-aware, so a
                    // difference in case alone keeps the suggestion.
                    if (string.Compare(SelectedCitation.ModifiedCitationText, emptyResult) == 0)
                    {
                        SelectedCitation.IsCorrect = true;
                        SelectedCitation.CitationOriginalText = _modifiedCitation;
                        SelectedCitation.EditedCitationText = _modifiedCitation;

                        // The icon for the Use Current action follows the parent's confirmed
                        // state: a correctable parent, an unknown parent, or neither.
                        if (SelectedCitation.IsParentCorrectableConfirmed)
                        {
                            SelectedCitation.UseCurrentIconIndicator = Images.RecognizedWithSuggestions;
                            SelectedCitation.UseCurrentIconToolTip = TaskPaneResources.RecognizedWithSuggestions;
                        }
                        else if (SelectedCitation.IsParentUnknownConfirmed)
                        {
                            SelectedCitation.UseCurrentIconIndicator = Images.NotRecognized;
                            SelectedCitation.UseCurrentIconToolTip = TaskPaneResources.NotRecognized;
                        }
                        else
                        {
                            SelectedCitation.UseCurrentIconIndicator = Images.RecognizedNoSuggestions;
                            SelectedCitation.UseCurrentIconToolTip = TaskPaneResources.RecognizedNoSuggestions;
                        }
                        SelectedCitation.IsSuggestionEnabled = false;
                        SelectedCitation.IsUseCurrentEnabled = true;
                        SelectedCitation.CheckCurrent = false;
                        SelectedCitation.SuggestionsForCite.Clear();
                        SelectedCitation.SelectedSuggestion = string.Empty;
                    }
                    else
                    {
                        if (SelectedCitation.IsParentCorrectableConfirmed)
                        {
                            SelectedCitation.UseCurrentIconIndicator = Images.RecognizedWithSuggestionsUserConfirmed;
                            SelectedCitation.UseCurrentIconToolTip = TaskPaneResources.RecognizedWithSuggestionsUserConfirmed;

                            SelectedCitation.UseSuggestionIconIndicator = Images.RecognizedWithSuggestions;
                            SelectedCitation.UseSuggestionIconToolTip = TaskPaneResources.RecognizedWithSuggestions;
                        }
                        else if (SelectedCitation.IsParentUnknownConfirmed)
                        {
                            SelectedCitation.UseSuggestionIconIndicator = Images.NotRecognized;
                            SelectedCitation.UseSuggestionIconToolTip = TaskPaneResources.NotRecognized;

                            SelectedCitation.UseCurrentIconIndicator = Images.NotRecognized;
                            SelectedCitation.UseCurrentIconToolTip = TaskPaneResources.NotRecognized;
                        }
                        else
                        {
                            SelectedCitation.UseCurrentIconIndicator = Images.RecognizedWithSuggestionsUserConfirmed;
                            SelectedCitation.UseCurrentIconToolTip = TaskPaneResources.RecognizedWithSuggestionsUserConfirmed;
                        }

                        SelectedCitation.IsSuggestionEnabled = true;
                        // When the underlying cite is already correct, Use Current is disabled and
                        // its icon cleared, leaving only the suggestion action.
                        if (SelectedCitation.Citation.isCorrect)
                        {
                            SelectedCitation.IsUseCurrentEnabled = false;
                            SelectedCitation.UseCurrentIconIndicator = null;
                            SelectedCitation.UseCurrentIconToolTip = null;
                        }
                    }
                }
            }
            else
            {
                SelectedCitation.IsSuggestionEnabled = false;
                SelectedCitation.IsUseCurrentEnabled = true;
                SelectedCitation.IsCorrect = false;
                SelectedCitation.EditedCitationText = SelectedCitation.ModifiedCitationText;
                SelectedCitation.UseCurrentIconIndicator = Images.NotRecognizedUserConfirmed;
                SelectedCitation.UseCurrentIconToolTip = TaskPaneResources.NotRecognizedUserConfirmed;
                SelectedCitation.CheckCurrent = false;
            }

            // When a suggestion is still selected, the displayed and edited text becomes a markup
            // of the differences between that suggestion and the user's text.
            if (!string.IsNullOrEmpty(SelectedCitation.ModifiedCitationText) && !string.IsNullOrEmpty(SelectedCitation.SelectedSuggestion))
            {
                string metadata = CheckCiteFormat.MarkUpDifferences(SelectedCitation.SelectedSuggestion, SelectedCitation.ModifiedCitationText);
                SelectedCitation.CitationOriginalText = metadata;
                SelectedCitation.EditedCitationText = metadata;
                SelectedCitation.CheckCurrent = false;
            }
            SelectedCitation.IsCheckCurrentResultEnabled = false;
            SelectedCitation.IsBeginningEnabled = false;
        }

        /// <summary>
        /// Splitting on the tag strings with RemoveEmptyEntries and joining the pieces removes
        /// every listed tag. Bold tags are not in the list and stay, unlike in
        /// CiteSuggestionFormat.
        /// </summary>
        private string RemoveTags(string entry)
        {
            string[] tags = new string[] { "<i>", "</i>", "<u>", "</u>", "<added>", "</added>" };
            return string.Join("", entry.Split(tags, System.StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// SetCiteNotACitation returns the cites it added and also fills the list passed to it.
        /// Both lists are then reanalysed as parent and child trees under the "NotACitation"
        /// operation before the filters are rebuilt.
        /// </summary>
        public void MarkNotACite()
        {
            InstrumentationService.Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.NotACitationText, OfficeAppType.Document.ToString(), null, null, null, null, $"{NetInsightResources.NotACitationClicked} {SelectedCitation.CitationText}"));

            List<DocToolsCite> cites = new List<DocToolsCite>();
            List<DocToolsCite> addedCites = new SetOrRevertToCiteActions(CheckCiteFormat).SetCiteNotACitation(SelectedCitation.Citation, cites);
            ProcessParentChildTree(addedCites, cites, "NotACitation");
            PrepareNarrowByList();
        }

        /// <summary>
        /// Works like MarkNotACite, but for the cite chosen by GetCiteToRevert. Recognised engine
        /// messages from CheckCiteFormatException are shown in friendly form, and other failures
        /// are only logged.
        /// </summary>
        public void RevertToCitation()
        {
            try
            {
                SetOrRevertToCiteActions setOrRevertToCite = new SetOrRevertToCiteActions(CheckCiteFormat);
                DocToolsCite citeToRevert = setOrRevertToCite.GetCiteToRevert();
                List<DocToolsCite> CiteTobeDelete = new List<DocToolsCite>();
                List<DocToolsCite> NewCitations = setOrRevertToCite.RevertToCitation(citeToRevert, CiteTobeDelete);
                ProcessParentChildTree(NewCitations, CiteTobeDelete, "RevertToCitation");
            }
            catch (TelbenoAuthenticationException aex)
            {
                AddInTrace.WriteException(aex);
                _authenticationException = true;
            }
            catch (JobSubmissionServerException uex)
            {
                AddInTrace.WriteException(uex);
                _jobPollException = true;
            }
            catch (CheckCiteFormatException ex)
            {
                string errorMessage = GetDisplayMessage(ex.Message);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    MessageBox.Show(errorMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Applies the selected suggestion with markup tags stripped. If the first displayed
        /// suggestion still equals the first original one, the applied text is recorded in
        /// UpdatedCitation for CitationListFormat. Otherwise CheckCurrent replaced the suggestions,
        /// so the citation text is reset to the raw markup from that check. The refresh passes
        /// false for re-reading cites, but a pending full refresh, for example after CheckCurrent,
        /// still runs under its own dialog. The filters are rebuilt last.
        /// </summary>
        public void UseSuggestion()
        {
            InstrumentationService.Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.UseSuggestionText, OfficeAppType.Document.ToString(), null, null, null, null, $"{NetInsightResources.UseSuggestionClicked} {SelectedCitation.SelectedSuggestion} {NetInsightResources.PipeCitationText} {SelectedCitation.CitationText}"));
            CheckCiteFormat checkCiteFormat = CheckCiteFormat;
            string FirstSuggestion = SelectedCitation.SuggestionsForCitation.FirstOrDefault();
            // SuggestionsForCitation keeps the suggestions as built, while CheckCurrent rewrites
            // only SuggestionsForCite. Comparing their first items therefore shows whether a check
            // replaced them.
            if (SelectedCitation.SuggestionsForCite.FirstOrDefault().Equals(FirstSuggestion))
            {
                SelectedCitation.SelectedSuggestion = CiteSuggestionFormat(SelectedCitation.SelectedSuggestion);
                UpdatedCitation = SelectedCitation.SelectedSuggestion;
            }
            else
            {
                SelectedCitation.CitationText = _modifiedCitation;
                SelectedCitation.SelectedSuggestion = CiteSuggestionFormat(SelectedCitation.SelectedSuggestion);
            }
            new UseSuggestionAction(CheckCiteFormat).UseSuggestion(SelectedCitation.Citation, SelectedCitation.SelectedSuggestion, _SuggestRequiresRefresh, false, false);
            SelectedCitation.IsSuggestionSelected = true;
            // The cite's original text, read back from its Word variable, marks the citation as
            // having an applied suggestion that can be undone.
            string originalText = checkCiteFormat.ReadOriginalTextFromWordVariable(SelectedCitation.Citation.name);
            if (!string.IsNullOrWhiteSpace(originalText))
            {
                SelectedCitation.SetSuggestionStatus(originalText, true);
            }
            RefreshCitations(TaskPaneResources.UpdatingCitationsMessage, false);

            PrepareNarrowByList();
        }

        /// <summary>
        /// Clears the selected citation's suggestion status and undoes the applied suggestion in
        /// the document, reporting progress to the given dialog. _undoProcessing stays true only
        /// for the duration of the call, because the finally block resets it.
        /// </summary>
        public void UndoSuggestion(ProgressForm progressScreen)
        {
            try
            {
                InstrumentationService.Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, TaskPaneResources.UndoSuggestionText, OfficeAppType.Document.ToString(), null, null, null, null, $"{NetInsightResources.UndoSuggestionClickedCite} {SelectedCitation.ModifiedCitationText}"));
                CheckCiteFormat checkCiteFormat = CheckCiteFormat;
                _undoProcessing = true;
                SelectedCitation.SetSuggestionStatus(string.Empty, false);
                new UseSuggestionAction(checkCiteFormat).UndoSuggestion(SelectedCitation.Citation, progressScreen.ViewModel);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                _undoProcessing = false;
            }
        }

        /// <summary>
        /// Replaces BatchNotACitationList with a new collection each call, so bindings receive a
        /// new instance. For each bookmark name found in the selection, every list item with that
        /// cite name is added. The two messages thrown by GetCitesInRange are matched by exact
        /// text. Anything else goes through GetDisplayMessage and falls back to the general
        /// message.
        /// </summary>
        public void GetCitationsinRange()
        {
            BatchNotACitationList = new ObservableCollection<CitationViewModel>();
            try
            {
                List<string> batchNotaCite = new List<string>();
                batchNotaCite = GetCitesInRange();
                foreach (var bmName in batchNotaCite)
                {
                    foreach (CitationViewModel cite in CitationsList.Where(cite => cite.Citation.name == bmName))
                    {
                        BatchNotACitationList.Add(cite);
                    }
                }

            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
                if ("Selection too short to contain a valid citation.".Equals(ex.Message))
                {
                    MessageBox.Show(TaskPaneResources.BatchNotACiteException, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else if ("No citations were found in the selected text.".Equals(ex.Message))
                {
                    MessageBox.Show("No citations were found in the selected text.", TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    string batchNotaCiteErrorMsg = GetDisplayMessage(ex.Message);
                    if (!string.IsNullOrEmpty(batchNotaCiteErrorMsg))
                    {
                        MessageBox.Show(batchNotaCiteErrorMsg, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }

            }

        }
	/// <summary>
	/// Authentication and job submission failures only set their flags. An engine validation error
	/// closes the progress dialog, shows the mapped message and is rethrown. Any other exception is
	/// logged and rethrown.
	/// </summary>
	public void AddCitation(ProgressForm progressScreen, DocumentOperation operation)
        {
            try
            {
                AddCitrusCite(progressScreen.ViewModel, operation);
            }
            catch (TelbenoAuthenticationException aex)
            {
                AddInTrace.WriteException(aex);
                _authenticationException = true;
            }
            catch (JobSubmissionServerException uex)
            {
                AddInTrace.WriteException(uex);
                _jobPollException = true;
            }
            catch (CheckCiteFormatException ex)
            {
                if (progressScreen != null)
                    progressScreen.Close();

                string exceptionMessage = GetDisplayMessage(ex.Message);
                if (!string.IsNullOrEmpty(exceptionMessage))
                {
                    MessageBox.Show(exceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                throw;
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
                throw;
            }
        }

        /// <summary>
        /// Loads the cites that auto-correct would change and wraps each in a view model for
        /// preview. It must run before AutoCorrectAllExecuted, which acts on the stored list. An
        /// empty list shows an information message. When the document has no cite list, the preview
        /// stays empty without a message.
        /// </summary>
        public void GetAutoCorrectCitationList()
        {
            try
            {
                AutoCorrectCitationList.Clear();
                CheckCiteFormat checkCiteFormat = CheckCiteFormat;
                _autoCorrectCites = checkCiteFormat.GetAutoCorrectList();
                if (_autoCorrectCites.Count > 0)
                {
                    if (checkCiteFormat.Cites != null)
                    {
                        foreach (DocToolsCite citationToGet in _autoCorrectCites)
                        {
                            AutoCorrectCitationList.Add(CitationListFormat(checkCiteFormat, citationToGet));
                        }
                    }
                }
                else
                {
                    MessageBox.Show(TaskPaneResources.CorrectAllMessage, TaskPaneResources.CorrectAllText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Fills the preview for the batch Use Current action. DoBatchCurrentAll later requests the
        /// list again instead of using this preview.
        /// </summary>
        public void GetBatchUseCurrentCitationList()
        {
            try
            {
                BatchUseCurrentAllCitationList.Clear();
                CheckCiteFormat checkCiteFormat = CheckCiteFormat;
                var batchUseCurrentlist = checkCiteFormat.GetBatchUseCurrentCiteList();
                if (batchUseCurrentlist.Count > 0)
                {
                    if (checkCiteFormat.Cites != null)
                    {
                        foreach (DocToolsCite citationToGet in batchUseCurrentlist)
                        {
                            BatchUseCurrentAllCitationList.Add(CitationListFormat(checkCiteFormat, citationToGet));
                        }
                    }
                }
                else
                {
                    MessageBox.Show(TaskPaneResources.UseCurrentAllMessage, TaskPaneResources.UseCurrentText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs the correction without a progress dialog of its own. Only a pending full refresh
        /// inside RefreshCitations shows one.
        /// </summary>
        public void AutoCorrectAllExecuted()
        {
            InstrumentationHelper.SetPerformanceParameters();
            PerformAutoCorrectAll();
        }

        /// <summary>
        /// Uses the queued-work and modal-dialog pattern. PerformBatchUseCurrentAll closes the
        /// dialog in its finally block, which lets ShowDialog return.
        /// </summary>
        public void BatchUseCurrentAllExecuted()
        {
            InstrumentationHelper.SetPerformanceParameters();
            using (ProgressForm progressScreen = new ProgressForm(DocumentOperation.CitationReportCreation, false))
            {
                progressScreen.ViewModel.SetCancelVisiblity(false);
                if (UIThreadSynchronization.Dispatcher == null)
                    UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

                UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() =>
                {
                    PerformBatchUseCurrentAll(progressScreen);

                }), System.Windows.Threading.DispatcherPriority.Render);

                progressScreen.ShowDialog();
            }
        }

        /// <summary>
        /// Same pattern as BatchUseCurrentAllExecuted. The queued PerformBatchNotACite closes the
        /// dialog when it finishes or fails.
        /// </summary>
        public void BatchNotACiteExecuted()
        {
            using (ProgressForm progressForm = new ProgressForm(DocumentOperation.CitationReportCreation, false))
            {
                progressForm.ViewModel.SetCancelVisiblity(false);
                if (UIThreadSynchronization.Dispatcher == null)
                    UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

                UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() =>
                {
                    PerformBatchNotACite(progressForm);

                }), System.Windows.Threading.DispatcherPriority.Render);

                progressForm.ShowDialog();
            }
        }

        public void OpenSuggestedDocumentInResearchBrowser()
        {
            InstrumentationService.Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.GetSuggestedDocumentText, OfficeAppType.Document.ToString(), null, null, null, null, NetInsightResources.GetSuggestedDocumentClickedCite+ SelectedCitation.ShortText));
            // PermLinkSearchContext is a format string whose {0} takes the encoded short text, and
            // the result is appended to the research home page. EscapeDataString escapes spaces as
            // %20, so "12 F.3d 34" becomes "12%20F.3d%2034". Process.Start hands the URL to the
            // system's default handler.
            string Path = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("PermLinkSearchContext");

            string Searchfor = Uri.EscapeDataString(SelectedCitation.ShortText);
            string SearchForDocument = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ResearchBrowserHomePage") + string.Format(Path, Searchfor);

            Process.Start(SearchForDocument);
        }

        /// <summary>
        /// Opens the configured research home page through the system's default handler.
        /// </summary>
        public void SearchTelbenoInResearchBrowser()
        {
            string SearchTelbeno = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ResearchBrowserHomePage");
            Process.Start(SearchTelbeno);
        }

        /// <summary>
        /// Does nothing when the selected cite has no signal link. Otherwise the link is logged and
        /// opened with the default handler.
        /// </summary>
        public void OpenShepardsReportInBrowser()
        {
            if (!string.IsNullOrWhiteSpace(SelectedCitation.Citation.CiteShepSignalLink))
            {
                InstrumentationService.Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.GetShepardsReportText, OfficeAppType.Document.ToString(), null, null, null, null, NetInsightResources.GetShepardsReportClicked + SelectedCitation.ShortText));
                Process.Start(SelectedCitation.Citation.CiteShepSignalLink);
            }
        }

        /// <summary>
        /// Shows the title of the format currently chosen in the Office window. Any failure is only
        /// logged and leaves CiteFormat unchanged.
        /// </summary>
        public void GetCiteFormat()
        {
            try
            {
                if (OfficeWindow != null && OfficeWindow.CurrentCitationFormat != null)
                {
                    CitationFormat UsedCitationFormat = CitationFormat.GetCitationFormat(OfficeWindow.CurrentCitationFormat);
                    CiteFormat = UsedCitationFormat.Title;
                }
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Handles a static macro event that every instance receives, so a click is ignored unless
        /// this view model's document is the active one. The clicked bookmark name is matched
        /// without regard to case. With no match, SelectedCitation becomes null.
        /// </summary>
        public void CitationClicked(object sender, VBAMacros.ClickEventArgs e)
        {
            try
            {
                if (!_doc.Equals(_doc.Application.ActiveDocument))
                {
                    return;
                }
                if (CitationsList != null)
                {
                    SelectedCitation = CitationsList.Where(cite => string.Compare(cite.Citation.name, e.bookmark.Name, true) == 0).FirstOrDefault();
                    IsCitationClicked = true;
                }
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Detaches the three handlers attached when CheckCiteFormat was first created, then
        /// disposes it. It must only be called after that property has been read, since
        /// _checkCiteFormat is used directly.
        /// </summary>
        public void UnSubscribeEvent()
        {
            _checkCiteFormat.OnCiteListUpdate -= CheckCiteFormat_OnCiteListUpdate;
            VBAMacros.citeClicked -= CitationClicked;
            VBAMacros.citeFormatChanged -= CiteFormatChangedHandler;
            _checkCiteFormat.Dispose();
            _checkCiteFormat = null;
            ResetDakotaInterfaces();
        }

        #endregion Public Methods

        #region Private & Internal Methods

        /// <summary>
        /// Maps exact engine error texts to user-facing resource strings. Two texts are shown
        /// unchanged. Any other text yields an empty string, and callers respond to that by showing
        /// the general error message.
        /// </summary>
        public string GetDisplayMessage(string errorMessage)
        {
            string displayMessage = string.Empty;
            switch (errorMessage)
            {
                case "Selection contains known citation.":
                    displayMessage = TaskPaneResources.SelectionKnownCite;
                    break;

                case "Selection contains multiple recognized citations.":
                    displayMessage = TaskPaneResources.SelectionMulitpleCites;
                    break;

                case "Selection too large to contain a valid citation (e.g. multiple paragraphs).":
                    displayMessage = TaskPaneResources.SelectionTooLarge;
                    break;

                case "Selection too short to contain a valid citation.":
                    displayMessage = TaskPaneResources.SelectionTooShort;
                    break;

                case "Selection contains invalid element(s).":
                case "Selection contains no recognized citation.":
                    displayMessage = errorMessage;
                    break;

                // ELSE:  display nothing: fall to bottom of method
            }
            return displayMessage;
        }

        /// <summary>
        /// Replaces the first existing ccfzoom element in the user preferences with a new one and
        /// saves the whole preferences document. For example, 120 is stored as &lt;ccfzoom
        /// value="120" /&gt;.
        /// </summary>
        public void SaveZoomValue(int zoomValue)
        {
            XElement parentElement = Helper.Preferences.Current.UserPreferencesElement;
            if (parentElement.Elements("ccfzoom").Any())
            {
                parentElement.Element("ccfzoom").Remove();
            }
            XElement element = new XElement(
                "ccfzoom",
                   new XAttribute("value", zoomValue)
                   );

            parentElement.Add(element);
            new UserPreferenceManager().SaveUserPreferenceToDb(parentElement.ToString());
        }

        /// <summary>
        /// Runs inside the batch dialog. Unless the dialog was cancelled, it either reports that no
        /// cites remain or reselects the citation the engine marks as selected. Authentication and
        /// job submission errors set their flags. Other errors close the dialog and are mapped to
        /// messages the same way as in GetCitationsinRange. The finally block always closes the
        /// dialog so the modal loop ends.
        /// </summary>
        private void PerformBatchNotACite(ProgressForm progressScreen)
        {
            try
            {
                var checkCiteFormat = PerformBatchNotACite(progressScreen.ViewModel);
                if (!progressScreen.CancelToken.IsCancellationRequested)
                {
                    // form the citation list view

                    if (checkCiteFormat == null || checkCiteFormat.Cites == null || checkCiteFormat.Cites.Count <= 0)
                    {
                        CitationsList.Clear();
                        ResetCitationsCount();
                        MessageBox.Show(TaskPaneResources.NoCitationsFound, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else if (checkCiteFormat.SelectedCitation != null)
                    {
                        SelectedCitation = CitationsList.Where(cite => cite.Citation.name == checkCiteFormat.SelectedCitation.name).FirstOrDefault();
                    }
                }
            }
            catch (TelbenoAuthenticationException aex)
            {
                AddInTrace.WriteException(aex);
                _authenticationException = true;
            }
            catch (JobSubmissionServerException uex)
            {
                AddInTrace.WriteException(uex);
                _jobPollException = true;
            }
            catch (System.Exception ex)
            {
                if (progressScreen != null)
                    progressScreen.Close();

                AddInTrace.WriteException(ex);
                if ("Selection too short to contain a valid citation.".Equals(ex.Message))
                {
                    MessageBox.Show(TaskPaneResources.BatchNotACiteException, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else if ("No citations were found in the selected text.".Equals(ex.Message))
                {
                    MessageBox.Show("No citations were found in the selected text.", TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    string batchNotaCiteErrorMsg = GetDisplayMessage(ex.Message);
                    if (!string.IsNullOrEmpty(batchNotaCiteErrorMsg))
                    {
                        MessageBox.Show(batchNotaCiteErrorMsg, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
            finally
            {
                if (progressScreen != null)
                    progressScreen.Close();
            }
        }

        /// <summary>
        /// Applies the stored auto-correct list, then clears both lists and refreshes. The refresh
        /// runs in its own dialog only when a full refresh is pending. Errors are logged and mapped
        /// through GetDisplayMessage.
        /// </summary>
        private void PerformAutoCorrectAll()
        {
            try
            {
                new AutoCorrectAction(CheckCiteFormat).AutoCorrect(_autoCorrectCites);
                AutoCorrectCitationList.Clear();
                CitationsList.Clear();
                RefreshCitations(TaskPaneResources.CorrectingCitationsMessage);

                InstrumentationHelper.ShowPerformanceMessage(MethodBase.GetCurrentMethod().Name);
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
                string autoCorrectAllErrorMsg = GetDisplayMessage(ex.Message);
                if (!string.IsNullOrEmpty(autoCorrectAllErrorMsg))
                {
                    MessageBox.Show(autoCorrectAllErrorMsg, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// Reports progress, applies Use Current to the batch list, clears both lists and refreshes
        /// without a dialog argument. Any error closes the dialog and is mapped to a message. The
        /// finally block always closes the dialog.
        /// </summary>
        private void PerformBatchUseCurrentAll(ProgressForm progressScreen)
        {
            try
            {
                progressScreen.ViewModel.UpdateProgress("UpdatingDoc");
                System.Windows.Forms.Application.DoEvents();
                DoBatchCurrentAll(progressScreen.ViewModel);
                AutoCorrectCitationList.Clear();
                CitationsList.Clear();
                RefreshCitations(TaskPaneResources.CorrectingCitationsMessage);
                InstrumentationHelper.ShowPerformanceMessage(MethodBase.GetCurrentMethod().Name);
                progressScreen.ViewModel.UpdateProgress("ProcessingDoc");
                System.Windows.Forms.Application.DoEvents();

                if (progressScreen.ViewModel.CancelToken.IsCancellationRequested)
                {
                    return;
                }
            }
            catch (System.Exception ex)
            {
                if (progressScreen != null)
                    progressScreen.Close();
                AddInTrace.WriteException(ex);
                string autoCorrectAllErrorMsg = GetDisplayMessage(ex.Message);
                if (!string.IsNullOrEmpty(autoCorrectAllErrorMsg))
                {
                    MessageBox.Show(autoCorrectAllErrorMsg, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            finally
            {
                if (progressScreen != null)
                    progressScreen.Close();
            }
        }

        /// <summary>
        /// Applies Use Current to a freshly requested batch list rather than to the preview shown
        /// to the user.
        /// </summary>
        private CheckCiteFormat DoBatchCurrentAll(object progressScreen)
        {
            CheckCiteFormat checkCiteFormat = CheckCiteFormat;
            new UseCurrentAction(CheckCiteFormat).AutoUseCurrentAll(checkCiteFormat.GetBatchUseCurrentCiteList());
            return checkCiteFormat;
        }

        /// <summary>
        /// RefreshReport closes the dialog before returning. CompleteRefresh then merges the
        /// result, and when RefreshReport returned null after an error it clears the list and
        /// reports that no citations were found.
        /// </summary>
        private void RefreshCitationReport(ProgressForm progressScreen)
        {
            CheckCiteFormat checkCiteFormat = RefreshReport(progressScreen);
            CompleteRefresh(progressScreen.ViewModel, checkCiteFormat);
        }

        /// <summary>
        /// Performs the full analysis of the document, updating the dialog first and timing the
        /// analysis step.
        /// </summary>
        private CheckCiteFormat Analyze(bool newDoc, ProgressFormViewModel progressView)
        {
            progressView.UpdateProgress("PreparingDoc");
            System.Windows.Forms.Application.DoEvents();

            CheckCiteFormat checkCiteFormat = CheckCiteFormat;
            PerformanceTimer.DTProcessStart = DateTime.Now;
            new CCFAnalyzeAction(checkCiteFormat).Analyze(progressView, newDoc);
            PerformanceTimer.DTProcessEnd = DateTime.Now;

            return checkCiteFormat;
        }

        /// <summary>
        /// Reprocesses the document's cites and clears _SuggestRequiresRefresh only on success. The
        /// finally block sets ScreenResult to true and closes the dialog on every path, including
        /// after an error. A caller checking ScreenResult therefore continues, and the null return
        /// is what signals the failure.
        /// </summary>
        private CheckCiteFormat RefreshReport(ProgressForm progressScreen)
        {
            CheckCiteFormat checkCiteFormat = null;
            try
            {
                progressScreen.ViewModel.UpdateProgress("UpdatingDoc");
                System.Windows.Forms.Application.DoEvents();

                // step 1: identify key doctools bookmarks that represent doctools cites in the word doc
                // return a list of doctools cite objects.
                checkCiteFormat = CheckCiteFormat;
                PerformanceTimer.DTProcessStart = DateTime.Now;

                new RefreshDocumentCites().Process(checkCiteFormat);
                _SuggestRequiresRefresh = false;

                PerformanceTimer.DTProcessEnd = DateTime.Now;
            }
            catch (TelbenoAuthenticationException aex)
            {
                AddInTrace.WriteException(aex);
                _authenticationException = true;
            }
            catch (JobSubmissionServerException uex)
            {
                AddInTrace.WriteException(uex);
                _jobPollException = true;
            }
            catch (System.Exception ex)
            {
                if (progressScreen != null)
                    progressScreen.Close();
                AddInTrace.WriteException(ex);
                MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return null;
            }
            finally
            {
                // close screen
                if (progressScreen != null)
                {
                    progressScreen.ScreenResult = true;
                    progressScreen.Close();
                }
            }

            return checkCiteFormat;
        }

        /// <summary>
        /// Adds a cite at the current selection, or reverts one when isRevertToCite is true. It
        /// then updates progress and selects the list item whose name matches the engine's selected
        /// cite. The parameter is dynamic, so UpdateProgress is resolved at run time against
        /// whatever object the caller passes.
        /// </summary>
        private void AddCitrusCite(dynamic progressScreen, DocumentOperation operation, bool isRevertToCite = false)
        {
            var addCiteAction = new AddCiteAction();
            addCiteAction.Process(CheckCiteFormat, progressScreen, isRevertToCite);

            if (operation.Equals(DocumentOperation.AddCitation))
            {
                progressScreen.UpdateProgress("UpdatingDoc");
                System.Windows.Forms.Application.DoEvents();
            }
            else
            {
                progressScreen.UpdateProgress("RevertingtoCite");
                System.Windows.Forms.Application.DoEvents();
            }

            SelectedCitation = CitationsList.Where(cite => cite.Citation.name == CheckCiteFormat.SelectedCitation.name).FirstOrDefault();
        }

        /// <summary>
        /// Ignored unless this view model's document is active. Otherwise it refreshes the format
        /// title, rebuilds the list (the display depends on the format) and rebuilds the filters.
        /// </summary>
        private void CiteFormatChangedHandler(object sender, EventArgs e)
        {
            if (!_doc.Equals(_doc.Application.ActiveDocument))
            {
                return;
            }
            GetCiteFormat();
            UpdateCitationList(CheckCiteFormat.Cites, CheckCiteFormat.SelectedCitation);
            PrepareNarrowByList();
        }

        /// <summary>
        /// Does nothing once cancellation has been requested. Otherwise it merges the cites into
        /// the full list, or clears the list and counters and reports that none were found.
        /// </summary>
        private void CompleteRefresh(dynamic progressScreen, CheckCiteFormat checkCiteFormat)
        {
            if (!progressScreen.CancelToken.IsCancellationRequested)
            {
                // form the citation list view

                if (checkCiteFormat != null && checkCiteFormat.Cites != null && checkCiteFormat.Cites.Count > 0)
                {
                    UpdateCitationList(checkCiteFormat.Cites, checkCiteFormat.SelectedCitation);
                }
                else
                {
                    CitationsList.Clear();
                    ResetCitationsCount();
                    MessageBox.Show(TaskPaneResources.NoCitationsFound, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// After a completed, uncancelled analysis, an empty result clears the list, closes the
        /// dialog and tells the user. Otherwise the content is made scrollable only above 1000
        /// cites, so 1001 cites gives true and 1000 gives false.
        /// </summary>
        private void CompleteAnalyze(CheckCiteFormat checkCiteFormat, ProgressForm progressScreen)
        {
            {
                if (!progressScreen.ViewModel.CancelToken.IsCancellationRequested)
                {
                    if (checkCiteFormat == null || checkCiteFormat.Cites == null || checkCiteFormat.Cites.Count <= 0)
                    {
                        CitationsList.Clear();
                        ResetCitationsCount();
                        if (progressScreen != null)
                            progressScreen.Close();

                        MessageBox.Show(TaskPaneResources.NoCitationsFound, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        ContentScrollable = checkCiteFormat.Cites.Count > 1000;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the selected range as not a citation and clears _SuggestRequiresRefresh, because
        /// the batch action has already reprocessed the cites.
        /// </summary>
        private CheckCiteFormat PerformBatchNotACite(ProgressFormViewModel progressViewModel)
        {
            progressViewModel.UpdateProgress("UpdatingDoc");
            System.Windows.Forms.Application.DoEvents();
            CheckCiteFormat checkCiteFormat = CheckCiteFormat;
            new BatchNotCiteAction(checkCiteFormat).BatchNotCite(progressViewModel);
            _SuggestRequiresRefresh = false;
            return checkCiteFormat;
        }

        /// <summary>
        /// Removes the added, bold, italic and underline tags. For example, "&lt;b&gt;Roe&lt;/b&gt;
        /// v. &lt;added&gt;Wade&lt;/added&gt;" becomes "Roe v. Wade".
        /// </summary>
        private string CiteSuggestionFormat(string Suggestion)
        {
            return Suggestion.Replace("<added>", string.Empty).Replace("</added>", string.Empty).Replace("<b>", string.Empty).Replace("</b>", string.Empty).Replace("<i>", string.Empty).Replace("</i>", string.Empty).Replace("<u>", string.Empty).Replace("</u>", string.Empty);
        }

        /// <summary>
        /// Builds a display model for one cite. Each suggestion is turned into a difference markup
        /// against the cite's full text, and both suggestion lists are filled with the same
        /// results. A single suggestion is preselected and enabled. With several, none is
        /// preselected and the action stays disabled until the user picks one. With none, the
        /// original text saved in the cite's Word variable, if any, restores the "suggestion
        /// applied" state that allows undo.
        /// </summary>
        private CitationViewModel CitationListFormat(CheckCiteFormat checkCiteFormat, DocToolsCite cite)
        {
            CitationViewModel citeViewModel = new CitationViewModel(cite);

            List<String> suggestionsForCitation = citeViewModel.SuggestionsForCitation.ToList();
            citeViewModel.SuggestionsForCitation.Clear();
            citeViewModel.SuggestionsForCite.Clear();

            foreach (string suggestion in suggestionsForCitation)
            {
                // When a suggestion equals the cite's own markup after tags are stripped and
                // corrected, the raw markup is diffed instead. That keeps the engine's markup for
                // the main suggestion.
                string metaData = CommonFunctions.CorrectMarkUp(CiteSuggestionFormat(cite.markup));
                string mrkupText = string.Empty;
                if (metaData.Equals(suggestion))
                {
                    mrkupText = checkCiteFormat.MarkUpDifferences(cite.fullText, cite.markup);
                }
                else
                {
                    mrkupText = checkCiteFormat.MarkUpDifferences(cite.fullText, suggestion);
                }
                citeViewModel.SuggestionsForCitation.Add(mrkupText);
                citeViewModel.SuggestionsForCite.Add(mrkupText);
            }

            citeViewModel.SelectedSuggestion = citeViewModel.SuggestionsForCite.FirstOrDefault();
            citeViewModel.CitationMarkupText = citeViewModel.CitationText;

            if (citeViewModel.SuggestionsForCite.Count.Equals(1))
            {
                string FinalSuggestion = string.Empty;

                // Right after UseSuggestion applied this very text, the display diffs the rich
                // text against the full text. Otherwise it diffs the engine markup against the
                // full text.
                if (!string.IsNullOrEmpty(UpdatedCitation) && UpdatedCitation.Equals(cite.fullText))
                {
                    FinalSuggestion = checkCiteFormat.MarkUpDifferences(citeViewModel.CitationRichText, cite.fullText);
                }
                else
                {
                    FinalSuggestion = checkCiteFormat.MarkUpDifferences(cite.markup, cite.fullText);
                }
                citeViewModel.CitationMarkupText = citeViewModel.CitationOriginalText = FinalSuggestion;

                citeViewModel.IsSuggestionEnabled = true;
            }
            else if (citeViewModel.SuggestionsForCite.Count > 1)
            {
                citeViewModel.SelectedSuggestion = string.Empty;
                citeViewModel.IsSuggestionEnabled = false;
            }
            if (citeViewModel.SuggestionsForCite.Count.Equals(0))
            {
                string originalText = checkCiteFormat.ReadOriginalTextFromWordVariable(cite.name);
                if (!string.IsNullOrWhiteSpace(originalText))
                {
                    citeViewModel.SetSuggestionStatus(originalText, true);
                }
            }
            return citeViewModel;
        }

        /// <summary>
        /// Raised by the engine when its cite list changes. It rebuilds the full list and then the
        /// filters.
        /// </summary>
        private void CheckCiteFormat_OnCiteListUpdate(object sender, EventArgs e)
        {
            UpdateCitationList(CheckCiteFormat.Cites, CheckCiteFormat.SelectedCitation);
            PrepareNarrowByList();
        }

        //Dispose dakota interfaces
        private void ResetDakotaInterfaces()
        {
            if (_checkCiteFormat != null)
            {
                _checkCiteFormat.Dispose();
                _checkCiteFormat = null;
            }

            if (_wordControl != null)
            {
                _wordControl = null;
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch and recounts every category, then reselects the given
        /// cite by name. If ManageCites managed any cite, a nested refresh runs first. When that
        /// refresh already produced as many items as there are cites, the rebuild is skipped. A
        /// null cite list clears everything, and exceptions are only logged. cites is enumerated
        /// more than once, so it must be safe to enumerate repeatedly.
        /// </summary>
        private void UpdateCitationList(IEnumerable<DocToolsCite> cites, DocToolsCite selectedCite)
        {
            try
            {
                if (cites != null)
                {
                    if (ManageCites())
                    {
                        //This will recount citation and update cites list, since MC flag is being set.
                        TotalCitationCount = 0;
                        RefreshCitations(TaskPaneResources.UpdatingCitationsMessage);
                        if (cites != null && cites.Count() == TotalCitationCount)
                        {
                            return;
                        }
                    }
                    CitationsList.Clear();
                    ResetCitationsCount();
                    foreach (var cite in cites)
                    {
                        using (var citeViewModel = CitationListFormat(CheckCiteFormat, cite))
                        {
                            CitationsList.Add(citeViewModel);
                            CitationCount(citeViewModel);
                        }
                    }
                    TotalCitationCount = TotalCitations;

                    if (selectedCite != null)
                    {
                        SelectedCitation = CitationsList.Where(cite => cite.Citation.name == selectedCite.name).FirstOrDefault();
                    }
                }
                else
                {
                    CitationsList.Clear();
                    ResetCitationsCount();
                }
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Merges cites into the existing list instead of rebuilding it, so existing items keep
        /// their identity in the view. Items matched by name are updated in place and counted. New
        /// cites are formatted and appended, or inserted in reading order during an undo. Items
        /// that nothing marked as processed during the loop are removed afterwards. The ManageCites
        /// shortcut works as in UpdateCitationList.
        /// </summary>
        private void RefreshCitationList(IEnumerable<DocToolsCite> cites, DocToolsCite selectedCite)
        {
            try
            {
                if (cites != null)
                {
                    if (ManageCites())
                    {
                        //This will recount citation and update cites list, since MC flag is being set.
                        TotalCitationCount = 0;
                        RefreshCitations(TaskPaneResources.UpdatingCitationsMessage);
                        if (cites != null && cites.Count() == TotalCitationCount)
                        {
                            return;
                        }
                    }

                    ResetCitationsListFlag();
                    ResetCitationsCount();

                    foreach (var cite in cites)
                    {
                        // Pumping Windows messages for each cite keeps the pane responsive on long
                        // documents, but it also lets other UI handlers run in the middle of the
                        // merge.
                        System.Windows.Forms.Application.DoEvents();
                        var citationVM = FindCiteInList(cite);
                        if (citationVM != null)
                        {
                            citationVM.UpdateCite(cite, CheckCiteFormat);
                            CitationCount(citationVM);
                            // A cite without suggestions shows its rich text as the markup text.
                            if (cite.suggestions == null)
                            {
                                citationVM.CitationMarkupText = citationVM.CitationRichText;
                            }
                        }
                        else
                        {
                            using (var citeViewModel = CitationListFormat(CheckCiteFormat, cite))
                            {
                                if (_undoProcessing)
                                {
                                    SortCitationList(citeViewModel);
                                }
                                else
                                {
                                    CitationsList.Add(citeViewModel);
                                }

                                CitationCount(citeViewModel);
                            }
                        }
                    }
                    RemoveDeletedCitations();
                    TotalCitationCount = TotalCitations;
                    if (selectedCite != null)
                    {
                        SelectedCitation = CitationsList.Where(cite => cite.Citation.name == selectedCite.name).FirstOrDefault();
                    }
                }
                else
                {
                    CitationsList.Clear();
                    ResetCitationsCount();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Finds where a new item belongs by adding it to a copy of the list, sorting the copy by
        /// reading order and taking the item's position. The list is assumed to be in reading order
        /// already. For example, existing indexes 1, 3 and 5 with a new 4 sort to 1, 3, 4, 5, so
        /// the item is inserted at position 2.
        /// </summary>
        private void SortCitationList(CitationViewModel citationVM)
        {
            List<CitationViewModel> citationVMList = CitationsList.ToList();

            citationVMList.Add(citationVM);

            int citationIndex = citationVMList.OrderBy(x => x.Citation.readOrderIndex).ToList().IndexOf(citationVM);

            CitationsList.Insert(citationIndex, citationVM);
        }

        /// <summary>
        /// Linear search by cite name using string.CompareTo, which is culture-aware and
        /// case-sensitive, unlike the case-insensitive match in CitationClicked. The first match
        /// wins, and null is returned when no item matches.
        /// </summary>
        private CitationViewModel FindCiteInList(DocToolsCite cite)
        {
            CitationViewModel returnCite = null;

            foreach (CitationViewModel item in CitationsList)
            {
                if (item.Citation.name.CompareTo(cite.name) == 0)
                {
                    returnCite = item;
                    break;
                }
            }

            return returnCite;
        }

        /// <summary>
        /// Clears every item's Processed mark before a merge, so RemoveDeletedCitations can tell
        /// which items the merge did not reach.
        /// </summary>
        private void ResetCitationsListFlag()
        {
            foreach (CitationViewModel cite in CitationsList)
            {
                cite.Processed = false;
            }
        }

        /// <summary>
        /// Unreached items are collected first and removed afterwards, because removing items from
        /// an ObservableCollection while enumerating it throws.
        /// </summary>
        private void RemoveDeletedCitations()
        {
            ObservableCollection<CitationViewModel> deletedCitationsList = new ObservableCollection<CitationViewModel>();
            foreach (CitationViewModel cite in CitationsList)
            {
                if (!cite.Processed)
                {
                    deletedCitationsList.Add(cite);
                }
            }
            if (deletedCitationsList.Count > 0)
            {
                foreach (CitationViewModel cite in deletedCitationsList)
                {
                    CitationsList.Remove(cite);
                }
            }
        }

        /// <summary>
        /// Manages each correct, unmanaged cite that either refers to nothing or refers to a cite
        /// that is itself correct and managed. It returns true if any cite was managed, which tells
        /// the list builders to recount through a nested refresh. When the engine object is missing
        /// it is created directly, without the event subscriptions made by the CheckCiteFormat
        /// property.
        /// </summary>
        private bool ManageCites()
        {
            if (_checkCiteFormat == null)
                _checkCiteFormat = new CheckCiteFormat(Doc);

            bool recountCites = false;

            foreach (DocToolsCite cite in _checkCiteFormat.Cites)
            {
                if (cite.isCorrect && !cite.isManaged)
                {
                    if (cite.refers_to == null)
                    {
                        new CheckCiteFormatHelpers(Doc).ManageCite(cite, false);
                        recountCites = true;
                    }
                    else if (cite.refers_to.isCorrect && cite.refers_to.isManaged)
                    {
                        new CheckCiteFormatHelpers(Doc).ManageCite(cite, false);
                        recountCites = true;
                    }
                }
            }
            return recountCites;
        }

        /// <summary>
        /// Puts each cite in exactly one category, with priority given in this order: ignored, then
        /// unrecognised or under an unknown parent, then with suggestions, then correct. A cite in
        /// none of these still adds to TotalCitations. A cite counts as confirmed only when it is
        /// confirmed itself and has no problem parent or a confirmed one. For example, a confirmed
        /// correctable cite under an unconfirmed correctable parent counts as recognised with
        /// suggestions.
        /// </summary>
        private void CitationCount(CitationViewModel citeViewModel)
        {
            DocToolsCite citation = citeViewModel.Citation;

            if (citation == null)
            {
                return;
            }

            TotalCitations = TotalCitations + 1;

            if (citation.isIgnored)
            {
                UserDefinedNotACitation = UserDefinedNotACitation + 1;
            }
            else if (citation.isNotUnderstandable || citeViewModel.IsParentUnknown)
            {
                if ((citation.isConfirmed && !citeViewModel.IsParentUnknown) || (citation.isConfirmed && citeViewModel.IsParentUnknownConfirmed))
                {
                    NotACitationUserConfirms = NotACitationUserConfirms + 1;
                }
                else
                {
                    NotACitationNoSuggestions = NotACitationNoSuggestions + 1;
                }
            }
            else if (citation.isAmbiguous || citation.isCorrectable || citeViewModel.IsParentCorrectable)
            {
                if ((citation.isConfirmed && !citeViewModel.IsParentCorrectable) || (citation.isConfirmed && citeViewModel.IsParentCorrectableConfirmed))
                {
                    CurrentCitationWithSuggestions = CurrentCitationWithSuggestions + 1;
                }
                else
                {
                    RecognizedCitationWithSuggestions = RecognizedCitationWithSuggestions + 1;
                }
            }
            else if (citation.isCorrect)
            {
                RecognizedCitationNoSuggestions = RecognizedCitationNoSuggestions + 1;
            }
        }

        /// <summary>
        /// Zeroes every category counter and both totals, but not TotalSignals, which
        /// PrepareSignalNarrowByList resets itself.
        /// </summary>
        private void ResetCitationsCount()
        {
            RecognizedCitationNoSuggestions = 0;
            RecognizedCitationWithSuggestions = 0;
            CurrentCitationWithSuggestions = 0;
            NotACitationNoSuggestions = 0;
            NotACitationUserConfirms = 0;
            UserDefinedNotACitation = 0;
            TotalCitations = 0;
            TotalCitationCount = 0;
        }

        /// <summary>
        /// Matches on ImagePath, because the count text of an entry can change between rebuilds
        /// while the category image stays the same.
        /// </summary>
        private void SetSelectedNarrowBy(NarrowByDetails narrowByDetail)
        {
            //Set only if it exists on new updated list
            if (narrowByDetail != null && _prevSelectedNarrowByItem != null && _prevSelectedNarrowByItem.ImagePath.Equals(narrowByDetail.ImagePath))
            {
                _prevSelectedNarrowByItem = narrowByDetail;
            }
        }

        /// <summary>
        /// Matches on the Signal value, which identifies a signal entry across rebuilds, because
        /// indexes and counts can shift.
        /// </summary>
        private void SetSelectedSignalNarrowBy(NarrowByDetails narrowByDetail)
        {
            //Set only if it exists on new updated list
            if (narrowByDetail != null && _prevSelectedSignalNarrowByItem != null)
            {
                if (_prevSelectedSignalNarrowByItem.Signal.Equals(narrowByDetail.Signal))
                {
                    _prevSelectedSignalNarrowByItem = narrowByDetail;
                }
            }
        }
        #endregion Private & Internal Methods
        /// <summary>
        /// Returns the names of the tool bookmarks in the current selection, body first and then
        /// footnotes, leaving out ignore bookmarks and footnote duplicates. An insertion point or a
        /// selection shorter than 3 characters (for example "ab") throws the too-short message. No
        /// tool bookmark in the body or in any footnote throws the not-found message, and so does
        /// an empty result. The selection handler is disabled while bookmarks are walked and
        /// enabled again afterwards. Exceptions are logged and rethrown, and the method exit is
        /// logged in the finally block.
        /// </summary>
        public List<string> GetCitesInRange()
        {
            List<string> batchNotACitations = new List<string>();
            DakotaClientMethodLogger dakotalogger = new DakotaClientMethodLogger(MethodBase.GetCurrentMethod());

            try
            {
                Microsoft.Office.Interop.Word.Selection seln = Doc.Application.Selection;
                bool isFootnoteSelected = false;
                // Footnotes are checked first, because bookmarks inside a selected footnote are
                // not in the selection's own bookmark collection. Without this, such a selection
                // would be rejected as containing no citations.
                if (seln.Footnotes.Count > 0)
                {
                    foreach (MicFootnote footnote in seln.Footnotes)
                    {
                        if (footnote.Range.Bookmarks.Cast<Microsoft.Office.Interop.Word.Bookmark>().Any(WordHelpers.IsAnyDocToolsBookmark))
                        {
                            isFootnoteSelected = true;
                            break;
                        }
                    }
                }

                if (seln.Type == Microsoft.Office.Interop.Word.WdSelectionType.wdSelectionIP || seln.Range.Text.Length < 3)
                {
                    throw new CheckCiteFormatException("Selection too short to contain a valid citation.");
                }
                else if (!(seln.Bookmarks.Cast<Microsoft.Office.Interop.Word.Bookmark>().Any(WordHelpers.IsAnyDocToolsBookmark)) && !isFootnoteSelected)
                {
                    throw new CheckCiteFormatException("No citations were found in the selected text.");
                }
                int count = 0;
                VBAMacros.DisableSelectionHandler();
                foreach (Microsoft.Office.Interop.Word.Bookmark bm in seln.Bookmarks)
                {
                    if (WordHelpers.IsAnyDocToolsBookmark(bm))
                    {
                        if (!WordHelpers.IsCitrusIgnoreBookmark(bm))
                        {
                            batchNotACitations.Add(bm.Name);
                            count++;
                        }
                    }
                }
                if (seln.Footnotes.Count > 0)
                {
                    foreach (MicFootnote footnote in seln.Footnotes)
                    {
                        foreach (Microsoft.Office.Interop.Word.Bookmark bm in footnote.Range.Bookmarks)
                        {
                            if (WordHelpers.IsAnyDocToolsBookmark(bm))
                            {
                                if (!WordHelpers.IsCitrusIgnoreBookmark(bm) && !batchNotACitations.Contains(bm.Name))
                                {
                                    batchNotACitations.Add(bm.Name);
                                    count++;
                                }
                            }
                        }
                    }
                }
                VBAMacros.EnableSelectionHandler();
                if (count == 0)
                {
                    throw new CheckCiteFormatException("No citations were found in the selected text.");
                }
            }
            catch (Exception e)
            {
                DakotaClientLoggingManager.Instance.LogException(MethodBase.GetCurrentMethod(), e);
                throw e;
            }
            finally
            {
                dakotalogger.LogMethodExit();
            }

            return batchNotACitations;
        }
    }
}
