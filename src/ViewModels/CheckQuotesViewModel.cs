/*
 * Runs the quotation check for one Word document and drives the task pane built on it.
 * DoCheckQuotes calls Initialize and then CompleteInitialize: the first prepares the checker, and
 * the second wraps each returned Quotation in a QuotationViewModel, sorts them into five status
 * counters and builds a narrow-by list from the counters that are not zero. User actions (use
 * current text, use suggestion, mark as not a quote, set citation) write to the document through
 * the lazily created CheckQuotes object and then recount; some of them also rebuild the narrow-by
 * list. Static VBAMacros events carry cite clicks and cite-format changes back into the instance
 * until UnSubscribeEvent detaches them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Dakota.AbstractDocLibrary;
using Dakota.Common;
using Dakota.Common.Utilities;
using Dakota.ClientFunctionality;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.ZALSATIA.Manager.Client;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.TaskPaneManager;
using WordRake.Core.Windows;
using WordRake.Core.Word.Windows;

namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    public partial class CheckQuotesViewModel : BaseViewModel
    {
        /// <summary>
        /// Set once per type by the static constructor from BaseViewModel.IsInDesignMode.
        /// </summary>
        private static bool _isInDesignMode;
        /// <summary>
        /// Holds the narrow-by entry to restore after PrepareNarrowByList rebuilds the list.
        /// SetSelectedNarrowBy swaps it for the rebuilt entry that has the same ImagePath.
        /// </summary>
        private QuotationNarrowByDetails _previousSelectedNarrowByItem;
        /// <summary>
        /// DoCheckQuotes sets this to true when the check fails with an authentication exception,
        /// and sets _jobPollException for a JobSubmissionServerException. This class only ever sets
        /// them to true, and their properties raise no change notification.
        /// </summary>
        private bool _authenticationException;
        private bool _jobPollException;
        /// <summary>
        /// Holds every quotation from the last load. The counters are computed from it, and
        /// GetFilteredQuotation copies matching items into _filteredquotationsList.
        /// </summary>
        private ObservableCollection<QuotationViewModel> _quotationsList;
        private ObservableCollection<QuotationViewModel> _filteredquotationsList;
        private ObservableCollection<QuotationNarrowByDetails> _narrowByQuotationList;
        private QuotationNarrowByDetails _narrowBySelectedQuotation;
        private int _zoomValue;
        private bool _isNarrowByApplied;
        private QuotationViewModel _selectedQuotation;
        private Microsoft.Office.Interop.Word.Document _doc;
        private string _docCaption;
        private IOfficeWindow _officeWindow;
        private string _currentCitationText;
        /// <summary>
        /// Per-status tallies filled by QuotationCount. Each quote adds one to _totalQuotation and
        /// at most one to the other five, so the sum of the five can be lower than the total.
        /// </summary>
        private int _recognizedQuotationNoSuggestions;
        private int _recognizedQuotationWithSuggestions;
        private int _currentQuotationWithSuggestions;
        private int _notAQuotationNoSuggestions;
        private int _notAQuotationUserConfirms;
        private int _totalQuotation;
        public QuotationNarrowByDetails PreviousSelectedNarrowByItem { get { return this._previousSelectedNarrowByItem; } set { this._previousSelectedNarrowByItem = value; this.OnPropertyChanged("PreviousSelectedNarrowByItem"); } }
        public bool AuthenticationException { get { return this._authenticationException; } set { this._authenticationException = value; } }
        public bool JobPollException { get { return this._jobPollException; } set { this._jobPollException = value; } }
        public ObservableCollection<QuotationViewModel> QuotationsList { get { return this._quotationsList; } set { this._quotationsList = value; this.OnPropertyChanged("QuotationsList"); } }
        public ObservableCollection<QuotationViewModel> FilteredQuotationsList { get { return this._filteredquotationsList; } set { this._filteredquotationsList = value; this.OnPropertyChanged("FilteredQuotationsList"); } }
        public ObservableCollection<QuotationNarrowByDetails> NarrowByQuotationList { get { return this._narrowByQuotationList; } set { this._narrowByQuotationList = value; this.OnPropertyChanged("NarrowByQuotationList"); } }
        public QuotationNarrowByDetails NarrowBySelectedQuotation { get { return this._narrowBySelectedQuotation; } set { this._narrowBySelectedQuotation = value; this.OnPropertyChanged("NarrowBySelectedQuotation"); } }
        public int ZoomValue { get { return this._zoomValue; } set { this._zoomValue = value; this.OnPropertyChanged("ZoomValue"); } }
        public bool IsNarrowByApplied { get { return this._isNarrowByApplied; } set { this._isNarrowByApplied = value; this.OnPropertyChanged("IsNarrowByApplied"); } }
        public QuotationViewModel SelectedQuotation { get { return this._selectedQuotation; } set { this._selectedQuotation = value; this.OnPropertyChanged("SelectedQuotation"); } }
        /// <summary>
        /// Created on first read from whatever Doc holds at that moment and cached afterwards. Doc
        /// must therefore be set before the first access, and later changes to Doc do not reach the
        /// cached instance.
        /// </summary>
        public WordControl WordControl { get { if (this._wordControl == null) this._wordControl = new WordControl(this.Doc); return this._wordControl; } }
        public Microsoft.Office.Interop.Word.Document Doc { get { return this._doc; } set { this._doc = value; this.OnPropertyChanged("Doc"); } }
        /// <summary>
        /// The setter stores a prefixed value, so reading the property back differs from what was
        /// assigned: assigning "Brief.docx" reads back as "Check Quotations Report for Brief.docx".
        /// </summary>
        public string DocCaption { get { return this._docCaption; } set { this._docCaption = "Check Quotations Report for " + value; this.OnPropertyChanged("DocCaption"); } }
        public IOfficeWindow OfficeWindow { get { return this._officeWindow; } set { this._officeWindow = value; this.OnPropertyChanged("OfficeWindow"); } }
        /// <summary>
        /// Built lazily like WordControl. Every check, confirm and not-a-quote action goes through
        /// this single instance, bound to the Doc that was in place at first use.
        /// </summary>
        public Dakota.ClientFunctionality.CheckQuotes CheckQuotes { get { if (this._checkQuotes == null) this._checkQuotes = new Dakota.ClientFunctionality.CheckQuotes(this.Doc); return this._checkQuotes; } }
        public string CurrentCitationText { get { return this._currentCitationText; } set { this._currentCitationText = value; this.OnPropertyChanged("CurrentCitationText"); } }
        public int RecognizedQuotationNoSuggestions { get { return this._recognizedQuotationNoSuggestions; } set { this._recognizedQuotationNoSuggestions = value; this.OnPropertyChanged("RecognizedQuotationNoSuggestions"); } }
        public int RecognizedQuotationWithSuggestions { get { return this._recognizedQuotationWithSuggestions; } set { this._recognizedQuotationWithSuggestions = value; this.OnPropertyChanged("RecognizedQuotationWithSuggestions"); } }
        public int CurrentQuotationWithSuggestions { get { return this._currentQuotationWithSuggestions; } set { this._currentQuotationWithSuggestions = value; this.OnPropertyChanged("CurrentQuotationWithSuggestions"); } }
        public int NotAQuotationNoSuggestions { get { return this._notAQuotationNoSuggestions; } set { this._notAQuotationNoSuggestions = value; this.OnPropertyChanged("NotAQuotationNoSuggestions"); } }
        public int NotAQuotationUserConfirms { get { return this._notAQuotationUserConfirms; } set { this._notAQuotationUserConfirms = value; this.OnPropertyChanged("NotAQuotationUserConfirms"); } }
        public int TotalQuotation { get { return this._totalQuotation; } set { this._totalQuotation = value; this.OnPropertyChanged("TotalQuotation"); } }
        static CheckQuotesViewModel()
        {
            _isInDesignMode = BaseViewModel.IsInDesignMode();
        }
        /// <summary>
        /// Subscribes this instance to the static VBAMacros events, which then hold a reference to
        /// it. UnSubscribeEvent has to be called when the pane goes away; otherwise the handlers
        /// keep firing on this instance and it stays alive.
        /// </summary>
        public CheckQuotesViewModel()
        {
            this._quotationsList = new ObservableCollection<QuotationViewModel>();
            this._filteredquotationsList = new ObservableCollection<QuotationViewModel>();
            this._narrowByQuotationList = new ObservableCollection<QuotationNarrowByDetails>();
            VBAMacros.citeClicked += this.CitationClicked;
            VBAMacros.citeFormatChanged += this.CiteFormatChangedHandler;
        }
        /// <summary>
        /// First stage of DoCheckQuotes. It reports progress and pumps the Windows Forms message
        /// queue so the progress screen can repaint before the long check. It then stamps the start
        /// time and runs the checker, passing isNewDoc through unchanged.
        /// </summary>
        private void Initialize(ProgressFormViewModel progressScreen, bool isNewDoc = true)
        {
            progressScreen.UpdateProgress("PreparingDoc");
            System.Windows.Forms.Application.DoEvents();
            PerformanceTimer.DTProcessStart = DateTime.Now;
            this.CheckQuotes.Initialize(progressScreen, isNewDoc);
        }
        /// <summary>
        /// Second stage of DoCheckQuotes, skipped entirely when the user cancelled during
        /// Initialize, which leaves the old list in place. Otherwise it rebuilds QuotationsList
        /// from the checker, counts the statuses and rebuilds the narrow-by list, in that order,
        /// because PrepareNarrowByList reads the counters.
        /// </summary>
        private void CompleteInitialize(ProgressForm progressScreen)
        {
            if (!progressScreen.ViewModel.CancelToken.IsCancellationRequested)
            {
                try
                {
                    this.QuotationsList.Clear();
                    List<Quotation> quotes = this.CheckQuotes.getQuoteList();
                    // getQuoteList can return null. Both a null and an empty result close the
                    // progress screen and then show the no-quotations message. An empty list still
                    // falls through, so the counts reset to zero and the narrow-by list holds only
                    // the All Quotations entry.
                    if (quotes == null || (quotes != null && quotes.Count <= 0))
                    {
                        if (progressScreen != null)
                        {
                            progressScreen.Close();
                        }
                        System.Windows.MessageBox.Show(TaskPaneResources.NoQuotationsFound, TaskPaneResources.TelbenoForMicrosoftOfficeText, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                    }
                    if (quotes != null)
                    {
                        foreach (Quotation quote in quotes)
                        {
                            QuotationViewModel quotationViewModel = new QuotationViewModel(quote, this.Doc);
                            this.QuotationsList.Add(quotationViewModel);
                        }
                        this.QuotationCount();
                    }
                    // Stamped even when the list is empty; it pairs with the DTProcessStart set in
                    // Initialize.
                    PerformanceTimer.DTProcessEnd = DateTime.Now;
                    this.PrepareNarrowByList();
                }
                catch (Exception ex)
                {
                    // A failure while loading is logged and swallowed. The list can be left partly
                    // filled, and the counters keep their previous values if QuotationCount was
                    // not reached.
                    AddInTrace.WriteException(ex);
                }
            }
        }
        /// <summary>
        /// Performs the same reload as CompleteInitialize but without the cancel check, the
        /// progress screen or the narrow-by rebuild. It serves cite-format changes and
        /// PopulateFullQuotationList, so the narrow-by entries keep their old count text until
        /// PrepareNarrowByList runs again.
        /// </summary>
        private void UpdateQuotationList()
        {
            try
            {
                this.QuotationsList.Clear();
                List<Quotation> quotes = this.CheckQuotes.getQuoteList();
                if (quotes == null || (quotes != null && quotes.Count <= 0))
                {
                    System.Windows.MessageBox.Show(TaskPaneResources.NoQuotationsFound, TaskPaneResources.TelbenoForMicrosoftOfficeText, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                }
                if (quotes != null)
                {
                    foreach (Quotation quote in quotes)
                    {
                        QuotationViewModel quotationViewModel = new QuotationViewModel(quote, this.Doc);
                        this.QuotationsList.Add(quotationViewModel);
                    }
                    this.QuotationCount();
                }
                PerformanceTimer.DTProcessEnd = DateTime.Now;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        /// <summary>
        /// Runs at the start of each recount so QuotationCount rebuilds the tallies from zero
        /// instead of adding to the previous ones.
        /// </summary>
        private void ResetQuotationsCount()
        {
            this.RecognizedQuotationNoSuggestions = 0;
            this.RecognizedQuotationWithSuggestions = 0;
            this.CurrentQuotationWithSuggestions = 0;
            this.NotAQuotationNoSuggestions = 0;
            this.NotAQuotationUserConfirms = 0;
            this.TotalQuotation = 0;
        }
        /// <summary>
        /// Sorts every quotation into one status bucket through an if/else chain whose order
        /// matters: the first test that matches wins. A quote that fails all three tests still
        /// raises TotalQuotation only. For example, a quote that is valid by comparison and has a
        /// citation suggestion, but has no suggested cites and a normal suggested quote, fails all
        /// three.
        /// </summary>
        private void QuotationCount()
        {
            try
            {
                // Fetched once per recount and reused for every error-message test in the loop.
                CQErrorMessageGenerator cqErrorMsgGenerator = CQErrorMessageGenerator.GetInstance();
                this.ResetQuotationsCount();
                foreach (QuotationViewModel qvm in this.QuotationsList)
                {
                    // Valid by comparison with no citation suggestion: this is the bucket shown by
                    // narrow-by index 1.
                    if (!qvm.Quotation.isInvalidQuoteByComparison(true) && qvm.SuggestionForCitation.Count <= 0)
                    {
                        this.RecognizedQuotationNoSuggestions++;
                    }
                    else if (qvm.Quotation.isInvalidQuoteByComparison(true)
                        && (cqErrorMsgGenerator.isADocumentFindingErrorMessage(qvm.Quotation.fullCaseText) || string.IsNullOrEmpty(qvm.Quotation.fullCaseText))
                        && (cqErrorMsgGenerator.isADocumentFindingErrorMessage(qvm.Quotation.caseTextForQuote) || string.IsNullOrEmpty(qvm.Quotation.caseTextForQuote)))
                    {
                        // Reached when the quote is invalid and neither the full case text nor the
                        // case text for the quote is usable, each being empty or a
                        // document-finding error message. Confirmation then chooses between the
                        // two not-a-quotation buckets.
                        if (qvm.IsUserConfirmed)
                        {
                            this.NotAQuotationUserConfirms++;
                        }
                        else
                        {
                            this.NotAQuotationNoSuggestions++;
                        }
                    }
                    else if ((qvm.Quotation.isInvalidQuoteByComparison(true)) || cqErrorMsgGenerator.isADocumentFindingErrorMessage(qvm.Quotation.suggestedQuote) || (qvm.Quotation.cite.suggestedCites.Count > 0))
                    {
                        // Reached when the quote is invalid, its suggested quote is a
                        // document-finding error, or its cite has suggested cites. Without a
                        // usable suggested quote it counts as not a quotation, as in the branch
                        // above.
                        if (cqErrorMsgGenerator.isADocumentFindingErrorMessage(qvm.Quotation.suggestedQuote) || string.IsNullOrEmpty(qvm.Quotation.suggestedQuote))
                        {
                            if (qvm.IsUserConfirmed)
                            {
                                this.NotAQuotationUserConfirms++;
                            }
                            else
                            {
                                this.NotAQuotationNoSuggestions++;
                            }
                        }
                        else if (qvm.IsUserConfirmed && qvm.SuggestionForCitation.Count <= 0)
                        {
                            // The user confirmed the quote and no citation suggestion remains,
                            // which is the state UseCurrent leaves behind.
                            this.CurrentQuotationWithSuggestions++;
                        }
                        else
                        {
                            // Every other case here counts as recognized with suggestions,
                            // including confirmed quotes that still have a citation suggestion.
                            this.RecognizedQuotationWithSuggestions++;
                        }
                    }
                    // Runs for every quote, whichever bucket it landed in, or none.
                    this.TotalQuotation++;
                }
            }
            catch (Exception ex)
            {
                // An exception midway leaves the tallies partly counted; it is only logged.
                AddInTrace.WriteException(ex);
            }
        }
        /// <summary>
        /// Public entry that reloads the list from the checker; UpdateQuotationList describes what
        /// it leaves untouched.
        /// </summary>
        public void PopulateFullQuotationList()
        {
            this.UpdateQuotationList();
        }
        /// <summary>
        /// Fills FilteredQuotationsList with the quotations whose status matches the narrow-by
        /// index set in PrepareNarrowByList. The indexes are: 1 recognized without suggestions, 2
        /// recognized with suggestions, 3 not a quotation and unconfirmed, 4 confirmed with
        /// suggestions, 5 not a quotation and confirmed. Index 0 (All Quotations) and any other
        /// value match no branch, so the filtered list comes out empty.
        /// </summary>
        public void GetFilteredQuotation(QuotationNarrowByDetails narrowByItem, int QuotationTypeIndex)
        {
            List<QuotationViewModel> quotes = new List<QuotationViewModel>();
            if (QuotationTypeIndex.Equals(1))
            {
                quotes = this.QuotationsList.Where(s => !s.Quotation.isInvalidQuoteByComparison(true) && !(s.SuggestionForCitation.Count > 0)).ToList();
            }
            else if (QuotationTypeIndex.Equals(2))
            {
                CQErrorMessageGenerator cqErrorMsgGenerator = CQErrorMessageGenerator.GetInstance();
                // Each predicate states its bucket on its own, without the exclusions that
                // QuotationCount gets from its if/else order, and it guards suggestedCites against
                // null. Here the suggested quote must be usable, and the quote must be unconfirmed
                // or still carry a citation suggestion.
                quotes = this.QuotationsList.Where(s => (s.Quotation.isInvalidQuoteByComparison(true) || cqErrorMsgGenerator.isADocumentFindingErrorMessage(s.Quotation.suggestedQuote) || (s.Quotation.cite.suggestedCites != null && s.Quotation.cite.suggestedCites.Count > 0)) && !(cqErrorMsgGenerator.isADocumentFindingErrorMessage(s.Quotation.suggestedQuote)) && !string.IsNullOrEmpty(s.Quotation.suggestedQuote) && (!s.IsUserConfirmed || s.SuggestionForCitation.Count > 0)).ToList();
            }
            else if (QuotationTypeIndex.Equals(3))
            {
                CQErrorMessageGenerator cqErrorMsgGenerator = CQErrorMessageGenerator.GetInstance();
                // True when the quote meets either not-a-quotation condition used in
                // QuotationCount and the user has not confirmed it.
                quotes = this.QuotationsList.Where(s => ((s.Quotation.isInvalidQuoteByComparison(true) && ((cqErrorMsgGenerator.isADocumentFindingErrorMessage(s.Quotation.fullCaseText) || string.IsNullOrEmpty(s.Quotation.fullCaseText)) && (cqErrorMsgGenerator.isADocumentFindingErrorMessage(s.Quotation.caseTextForQuote) || string.IsNullOrEmpty(s.Quotation.caseTextForQuote)))) || ((s.Quotation.isInvalidQuoteByComparison(true) || cqErrorMsgGenerator.isADocumentFindingErrorMessage(s.Quotation.suggestedQuote) || (s.Quotation.cite.suggestedCites != null && s.Quotation.cite.suggestedCites.Count > 0)) && (cqErrorMsgGenerator.isADocumentFindingErrorMessage(s.Quotation.suggestedQuote) || string.IsNullOrEmpty(s.Quotation.suggestedQuote)))) && !s.IsUserConfirmed).ToList();
            }
            else if (QuotationTypeIndex.Equals(4))
            {
                CQErrorMessageGenerator cqErrorMsgGenerator = CQErrorMessageGenerator.GetInstance();
                // Same as index 2 with the confirmation test reversed: the quote is confirmed and
                // has no citation suggestion.
                quotes = this.QuotationsList.Where(s => (s.Quotation.isInvalidQuoteByComparison(true) || cqErrorMsgGenerator.isADocumentFindingErrorMessage(s.Quotation.suggestedQuote) || (s.Quotation.cite.suggestedCites != null && s.Quotation.cite.suggestedCites.Count > 0)) && !(cqErrorMsgGenerator.isADocumentFindingErrorMessage(s.Quotation.suggestedQuote)) && !string.IsNullOrEmpty(s.Quotation.suggestedQuote) && (s.IsUserConfirmed && !(s.SuggestionForCitation.Count > 0))).ToList();
            }
            else if (QuotationTypeIndex.Equals(5))
            {
                CQErrorMessageGenerator cqErrorMsgGenerator = CQErrorMessageGenerator.GetInstance();
                // Same conditions as index 3, but for quotes the user has confirmed.
                quotes = this.QuotationsList.Where(s => ((s.Quotation.isInvalidQuoteByComparison(true) && ((cqErrorMsgGenerator.isADocumentFindingErrorMessage(s.Quotation.fullCaseText) || string.IsNullOrEmpty(s.Quotation.fullCaseText)) && (cqErrorMsgGenerator.isADocumentFindingErrorMessage(s.Quotation.caseTextForQuote) || string.IsNullOrEmpty(s.Quotation.caseTextForQuote)))) || ((s.Quotation.isInvalidQuoteByComparison(true) || cqErrorMsgGenerator.isADocumentFindingErrorMessage(s.Quotation.suggestedQuote) || (s.Quotation.cite.suggestedCites != null && s.Quotation.cite.suggestedCites.Count > 0)) && (cqErrorMsgGenerator.isADocumentFindingErrorMessage(s.Quotation.suggestedQuote) || string.IsNullOrEmpty(s.Quotation.suggestedQuote)))) && s.IsUserConfirmed).ToList();
            }
            // The collection is cleared and refilled in place rather than replaced, so views bound
            // to it keep the same instance and see the change through collection notifications.
            this.FilteredQuotationsList.Clear();
            foreach (QuotationViewModel item in quotes)
            {
                this.FilteredQuotationsList.Add(item);
            }
        }
        /// <summary>
        /// Lets the saved selection survive a rebuild. When a freshly built entry shows the same
        /// image as the previously selected one, the saved reference is pointed at the new entry,
        /// so the Contains check in PrepareNarrowByList can find it.
        /// </summary>
        private void SetSelectedNarrowBy(QuotationNarrowByDetails narrowByDetail)
        {
            if (this._previousSelectedNarrowByItem != null && this._previousSelectedNarrowByItem.ImagePath.Equals(narrowByDetail.ImagePath))
            {
                this._previousSelectedNarrowByItem = narrowByDetail;
            }
        }
        /// <summary>
        /// Rebuilds the narrow-by list from the current counters, so QuotationCount must run first.
        /// The first entry is always All Quotations, and each non-zero counter adds one entry whose
        /// indicator is the count as text. For example, counts of 3 recognized without suggestions
        /// and 2 not-a-quotation unconfirmed give All Quotations, "3" and "2", with type indexes 0,
        /// 1 and 3.
        /// </summary>
        public void PrepareNarrowByList()
        {
            // Saved before the list is cleared. The field is written directly, so no change
            // notification is raised for it.
            this._previousSelectedNarrowByItem = this._narrowBySelectedQuotation;
            this._narrowByQuotationList.Clear();
            // Always added, and kept as the fallback selection at the end.
            QuotationNarrowByDetails allQuotes = new QuotationNarrowByDetails() { QuotationIndicator = "All Quotations", QuotationIndicatorDetail = string.Empty, ImagePath = string.Empty, QuotationTypeIndex = 0 };
            this._narrowByQuotationList.Add(allQuotes);
            if (this.RecognizedQuotationNoSuggestions > 0)
            {
                using (QuotationNarrowByDetails correctQuote = new QuotationNarrowByDetails())
                {
                    correctQuote.QuotationIndicator = this.RecognizedQuotationNoSuggestions.ToString();
                    correctQuote.QuotationIndicatorDetail = TaskPaneResources.CorrectQuote;
                    correctQuote.ImagePath = Images.CorrectQuote;
                    correctQuote.QuotationTypeIndex = 1;
                    this._narrowByQuotationList.Add(correctQuote);
                    this.SetSelectedNarrowBy(correctQuote);
                }
            }
            if (this.RecognizedQuotationWithSuggestions > 0)
            {
                using (QuotationNarrowByDetails suggestedQuote = new QuotationNarrowByDetails())
                {
                    suggestedQuote.QuotationIndicator = this.RecognizedQuotationWithSuggestions.ToString();
                    suggestedQuote.QuotationIndicatorDetail = TaskPaneResources.SuggestedQuote;
                    suggestedQuote.ImagePath = Images.SuggestedQuote;
                    suggestedQuote.QuotationTypeIndex = 2;
                    this._narrowByQuotationList.Add(suggestedQuote);
                    this.SetSelectedNarrowBy(suggestedQuote);
                }
            }
            if (this.NotAQuotationNoSuggestions > 0)
            {
                using (QuotationNarrowByDetails fatalDefectQuote = new QuotationNarrowByDetails())
                {
                    fatalDefectQuote.QuotationIndicator = this.NotAQuotationNoSuggestions.ToString();
                    fatalDefectQuote.QuotationIndicatorDetail = TaskPaneResources.FatalDefectQuote;
                    fatalDefectQuote.ImagePath = Images.FatalDefectQuote;
                    fatalDefectQuote.QuotationTypeIndex = 3;
                    this._narrowByQuotationList.Add(fatalDefectQuote);
                    this.SetSelectedNarrowBy(fatalDefectQuote);
                }
            }
            if (this.CurrentQuotationWithSuggestions > 0)
            {
                using (QuotationNarrowByDetails suggestedQuoteUserRejects = new QuotationNarrowByDetails())
                {
                    suggestedQuoteUserRejects.QuotationIndicator = this.CurrentQuotationWithSuggestions.ToString();
                    suggestedQuoteUserRejects.QuotationIndicatorDetail = TaskPaneResources.SuggestedQuoteUserRejects;
                    suggestedQuoteUserRejects.ImagePath = Images.SuggestedQuoteUserRejects;
                    suggestedQuoteUserRejects.QuotationTypeIndex = 4;
                    this._narrowByQuotationList.Add(suggestedQuoteUserRejects);
                    this.SetSelectedNarrowBy(suggestedQuoteUserRejects);
                }
            }
            if (this.NotAQuotationUserConfirms > 0)
            {
                using (QuotationNarrowByDetails fatalDefectQuoteUserConfirms = new QuotationNarrowByDetails())
                {
                    fatalDefectQuoteUserConfirms.QuotationIndicator = this.NotAQuotationUserConfirms.ToString();
                    fatalDefectQuoteUserConfirms.QuotationIndicatorDetail = TaskPaneResources.FatalDefectQuoteUserConfirms;
                    fatalDefectQuoteUserConfirms.ImagePath = Images.FatalDefectQuoteUserConfirms;
                    fatalDefectQuoteUserConfirms.QuotationTypeIndex = 5;
                    this._narrowByQuotationList.Add(fatalDefectQuoteUserConfirms);
                    this.SetSelectedNarrowBy(fatalDefectQuoteUserConfirms);
                }
            }
            // When the previously selected bucket no longer has any quotes, or nothing was
            // selected before, the selection falls back to All Quotations.
            if (this._narrowByQuotationList.Contains(this.PreviousSelectedNarrowByItem))
            {
                this.NarrowBySelectedQuotation = this.PreviousSelectedNarrowByItem;
            }
            else
            {
                this.NarrowBySelectedQuotation = allQuotes;
            }
        }
        /// <summary>
        /// Raised through the static VBAMacros event for every document, so it acts only when this
        /// pane's document is the active one. It reloads and recounts the list but leaves the
        /// narrow-by entries as they were.
        /// </summary>
        private void CiteFormatChangedHandler(object sender, EventArgs e)
        {
            if (!this._doc.Equals(this._doc.Application.ActiveDocument))
            {
                return;
            }
            this.UpdateQuotationList();
        }
        /// <summary>
        /// Entry point for a check run: it sets the report caption, then calls Initialize and
        /// CompleteInitialize in that order. Authentication and job-submission failures are logged
        /// and flagged for the caller through AuthenticationException and JobPollException. Any
        /// other failure is logged and closes the timing span.
        /// </summary>
        public void DoCheckQuotes(ProgressForm progressScreen, bool isNewDoc = true)
        {
            try
            {
                // Read through ActiveWindow, so Doc must be set and must have a window; the
                // DocCaption setter adds the report prefix.
                this.DocCaption = this._doc.ActiveWindow.Caption;
                this.Initialize(progressScreen.ViewModel, isNewDoc);
                this.CompleteInitialize(progressScreen);
            }
            catch (TelbenoAuthenticationException ex)
            {
                AddInTrace.WriteException(ex);
                this._authenticationException = true;
            }
            catch (JobSubmissionServerException ex)
            {
                AddInTrace.WriteException(ex);
                this._jobPollException = true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                PerformanceTimer.DTProcessEnd = DateTime.Now;
            }
        }
        /// <summary>
        /// Logs the click and returns the research-browser link for the source of the selected
        /// quote's cite, so SelectedQuotation must be set. For a tab name "A B" and pin 12, the
        /// result is the home page, then the search format filled with "A%20B", then ", 12". The
        /// pin goes in unescaped.
        /// </summary>
        public string OpenSuggestedDocumentInResearchBrowser()
        {
            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckQuotes, NetInsightResources.GetSuggestedDocumentText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.GetSuggestedDocumentClickedQuote + this.SelectedQuotation.Quotation.cite.tabName));
            // The tab name is escaped into the configured search format, and the pin is
            // appended after it with a comma and a space.
            string url = string.Format(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("PermLinkSearchContext"), Uri.EscapeDataString(this.SelectedQuotation.Quotation.cite.tabName)) + string.Format(", {0}", this.SelectedQuotation.Quotation.cite.citationPin);
            url = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ResearchBrowserHomePage") + url;
            return url;
        }
        /// <summary>
        /// Returns the bare research-browser home page unless the selected quote shows the
        /// fatal-defect icon. In that case it appends a search for the user's quote wrapped in
        /// double quotes: to be becomes "to be", which escapes to %22to%20be%22.
        /// </summary>
        public string SearchTelbenoInResearchBrowser()
        {
            string url = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ResearchBrowserHomePage");
            if (this.SelectedQuotation.IconIndicator.Equals(Images.FatalDefectQuote))
            {
                string parameter = "\"" + this.SelectedQuotation.Quotation.userQuote + "\"";
                string tabScript = string.Format(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("PermLinkSearchContext"), Uri.EscapeDataString(parameter));

                url += tabScript;
                // Caps the result at 2082 characters, so a 2100-character URL is cut down to its
                // first 2082.
                if (url.Length >= 2083)
                {
                    url = url.Substring(0, 2082);
                }
            }
            return url;
        }
        /// <summary>
        /// Passes the URL to Process.Start; a start failure is not caught here and reaches the
        /// caller.
        /// </summary>
        public void OpenInBrowser(string url)
        {
            Process.Start(url);
        }
        /// <summary>
        /// Writes the user's chosen version of the selected quote into the document and marks it
        /// confirmed. The text comes from the first mode flag that is set, in the order use, mark,
        /// edit; with none set, an empty string is written. Nothing happens when no quote is
        /// selected.
        /// </summary>
        public void UseCurrent()
        {
            QuotationViewModel quotationViewModel = this.SelectedQuotation;
            if (quotationViewModel != null)
            {
                string savedText = string.Empty;
                if (quotationViewModel.IsUseMyText)
                {
                    savedText = quotationViewModel.QuotationText;
                }
                else if (quotationViewModel.IsMarkMyText)
                {
                    savedText = quotationViewModel.MarkedQuotationText;
                }
                else if (quotationViewModel.IsEditMyText)
                {
                    savedText = quotationViewModel.EditedQuotationText;
                }
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckQuotes, TaskPaneResources.UseCurrentText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.UseCurrentClickedQuote + savedText));
                // Order matters. The document changes first, then the checker records the
                // confirmation, then the view model reloads from the updated Quotation and sets
                // its confirmed flag and icon, and finally the counters are recomputed. The
                // narrow-by list is not rebuilt here.
                quotationViewModel.Quotation.setWordQuote(this.Doc, savedText);
                this.CheckQuotes.SetQuoteAsUserConfirmed(this.SelectedQuotation.Quotation);
                this.SelectedQuotation.SetQuotationObject(quotationViewModel.Quotation, this.Doc);
                this.SelectedQuotation.IsUserConfirmed = true;
                this.SelectedQuotation.SetIconIndicator(this.SelectedQuotation.Quotation);
                this.QuotationCount();
            }
        }
        /// <summary>
        /// Replaces the selected quote in the document with the suggested source text and recounts.
        /// Unlike UseCurrent, it does not set IsUserConfirmed or call SetIconIndicator, and it
        /// leaves the narrow-by list as it was.
        /// </summary>
        public void UseSuggestion()
        {
            QuotationViewModel quotationViewModel = this.SelectedQuotation;
            if (quotationViewModel != null)
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckQuotes, NetInsightResources.UseSourceText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.UseSourceTextClicked + quotationViewModel.SuggestionForQuote + NetInsightResources.PipeQuotationText + quotationViewModel.QuotationText));
                string savedText = quotationViewModel.SuggestionForQuote;
                this.SelectedQuotation.Quotation.setWordQuote(this.Doc, savedText);
                this.SelectedQuotation.SetQuotationObject(quotationViewModel.Quotation, this.Doc);
                this.QuotationCount();
            }
        }
        /// <summary>
        /// Requires a selected quote. The checker records it as not a quotation, it is dropped from
        /// QuotationsList, and then the counters and the narrow-by list are rebuilt.
        /// SelectedQuotation and FilteredQuotationsList still refer to the removed item afterwards.
        /// </summary>
        public void MarkNotAQuote()
        {
            this.CheckQuotes.SetQuoteAsNotAQuotation(this.SelectedQuotation.Quotation);
            this.QuotationsList.Remove(this.SelectedQuotation);
            this.QuotationCount();
            this.PrepareNarrowByList();
        }
        /// <summary>
        /// Writes the chosen citation into the document, reloads the selected view model, switches
        /// off the edit and mark modes, and then runs a RefreshDocumentCites pass with a
        /// CheckCiteFormat over the document. CitationText is replaced only for a non-empty
        /// suggestion; for null or empty it keeps its old value, although setWordCite has already
        /// run with that value. The counters and narrow-by list are rebuilt last.
        /// </summary>
        public void SetCitation(string SelectedSuggestion)
        {
            this.SelectedQuotation.Quotation.cite.setWordCite(this.Doc.Application, SelectedSuggestion);
            this.SelectedQuotation.SetQuotationObject(this.SelectedQuotation.Quotation, this.Doc);
            this.SelectedQuotation.IsEditMyText = false;
            this.SelectedQuotation.IsMarkMyText = false;
            CheckCiteFormat citeVerifier = new CheckCiteFormat(this.Doc);
            RefreshDocumentCites refreshOperation = new RefreshDocumentCites();
            refreshOperation.Process(citeVerifier, true, null, true);
            if (!string.IsNullOrEmpty(SelectedSuggestion))
            {
                this.SelectedQuotation.CitationText = SelectedSuggestion;
            }
            this.QuotationCount();
            this.PrepareNarrowByList();
        }
        public void SetControlText()
        {
            // SelectedQuotation must be set before this copy.
            this.CurrentCitationText = this.SelectedQuotation.CitationText;
        }
        /// <summary>
        /// Acts only for this pane's document and selects the quotation whose cite ID equals the
        /// clicked bookmark's name; with no match, SelectedQuotation becomes null. Errors are
        /// logged and swallowed so they do not propagate back to the event source.
        /// </summary>
        public void CitationClicked(object sender, VBAMacros.ClickEventArgs e)
        {
            try
            {
                if (!this._doc.Equals(this._doc.Application.ActiveDocument))
                {
                    return;
                }
                if (this.QuotationsList != null)
                {
                    this.SelectedQuotation = (this.QuotationsList.Where(quote => quote.Quotation.cite.CiteID == e.bookmark.Name)).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        /// <summary>
        /// Detaches both handlers added in the constructor, so the static events stop calling this
        /// instance.
        /// </summary>
        public void UnSubscribeEvent()
        {
            VBAMacros.citeClicked -= this.CitationClicked;
            VBAMacros.citeFormatChanged -= this.CiteFormatChangedHandler;
        }
        /// <summary>
        /// Stores the zoom level in the user preferences XML as a cqzoom element, so 120 becomes
        /// &lt;cqzoom value="120" /&gt;, replacing the first existing cqzoom child. The whole
        /// serialized preferences element is then saved through UserPreferenceManager. ZoomValue
        /// itself is not changed here.
        /// </summary>
        public void SaveZoomValue(int zoomValue)
        {
            XElement ele = Telbeno.Zalsatia.Helper.Preferences.Current.UserPreferencesElement;
            if (ele.Elements("cqzoom").Any())
            {
                ele.Element("cqzoom").Remove();
            }
            XElement zoom = new XElement("cqzoom", new XAttribute("value", zoomValue));
            ele.Add(zoom);
            UserPreferenceManager prefManager = new UserPreferenceManager();
            prefManager.SaveUserPreferenceToDb(ele.ToString());
        }
    }
}
