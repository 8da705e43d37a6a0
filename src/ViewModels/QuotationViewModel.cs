/*
 * Turns one checked quotation into bindable state for the task pane. SetQuotationObject copies the
 * user's quote, the citation and the suggestions from a Dakota.Common.Quotation into properties,
 * builds a search link and picks the pinpoint and suggestion wording. It then scans the Word
 * bookmarks inside the quote's range for a user confirmation and finally calls SetIconIndicator.
 * SetIconIndicator reads SuggestionForCitation and IsUserConfirmed, so those must be set before it
 * runs, and it may overwrite IsEnabled, SuggestionVisibility and SuggestionForQuote. Every setter
 * raises OnPropertyChanged so bound views refresh. The two-argument constructor and
 * SetIconIndicator log exceptions to AddInTrace instead of throwing them.
 */
using Dakota.Common.Utilities;
using Microsoft.Office.Interop.Word;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using Telbeno.Zalsatia.Common;
using System.Web;
using System.Runtime.CompilerServices;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    /// <summary>
    /// ViewModel class to support Quotation Test - BrowserPane
    /// </summary>
    public class QuotationViewModel : BaseViewModel
    {
        #region Member Data
        private Dakota.Common.Quotation _quotation;                       //the CQ quotation
        private string _quotationText;
        private Visibility _showPinPointPage;
        private string _editedQuotationText;
        private string _markedquotationText;
        private string _suggestionForQuote;
        /// <summary>
        /// Starts true. The SuggestionForQuote setter also raises a change notice for
        /// SuggestionForQuoteRefresh without changing this value, so anything bound to the flag
        /// re-reads it whenever the suggested quote text changes.
        /// </summary>
        private bool _suggestionForQuoteRefresh = true;
        private string _citationText;
        private string _modifiedCitationText;
        /// <summary>
        /// These three option flags are only written together through the IsUseMyText, IsMarkMyText
        /// and IsEditMyText setters, which set the chosen flag to the assigned value and the other
        /// two to its negation.
        /// </summary>
        private bool _isUseMyText;
        private bool _isMarkMyText;
        private bool _isEditMyText;
        /// <summary>
        /// Starts true and is only cleared by this class when there is no usable suggestion: the
        /// quote compares as valid, or it has a fatal defect found in SetIconIndicator.
        /// </summary>
        private bool _isEnabled = true;
        private ObservableCollection<string> _suggestionForCitation;
        private string iconIndicator;
        private string iconIndicatorToolTip;
        private string useCurrentIconIndicator;
        private string useSuggestionIconIndicator;
        private string useSuggestionTooltip;
        private string useCurrentIconToolTip;
        private Visibility _suggestionVisibility;
        private Document _doc;
        /// <summary>
        /// Set to true in SetQuotationObject when a bookmark in the quote's range is recognised as
        /// a user confirmation; SetIconIndicator uses it to choose between plain and user-confirmed
        /// or user-rejected icons.
        /// </summary>
        private bool _isUserConfirmed;
        private int _suggestionCount;
        private bool _isManagedCite;
        private string _pinpointPageText;
        private string _pinpointPageTitle;
        /// <summary>
        /// Written directly by SetIconIndicator through the field, not through the IsCorrect
        /// setter, so no change notice is raised for it there.
        /// </summary>
        private bool isCorrect;
        private Uri suggestedDocUri;

        #endregion

        #region Properties
        public Dakota.Common.Quotation Quotation
        {
            get
            {
                return this._quotation;
            }
            set
            {
                this._quotation = value;
                this.OnPropertyChanged("Quotation");
            }
        }

        public string QuotationText
        {
            get
            {
                return this._quotationText;
            }
            set
            {
                this._quotationText = value;
                this.OnPropertyChanged("QuotationText");
            }
        }
        /// <summary>  
        /// Gets and sets the visibility of the pinpoint page in the double pane.  
        /// </summary>  
        public Visibility ShowPinPointPage
        {
            set
            {
                this._showPinPointPage = value;
                this.OnPropertyChanged("ShowPinPointPage");
            }
            get
            {
                return this._showPinPointPage;
            }
        }
        /// <summary>  
        /// Gets and sets the Edited quotation in the double pane.  
        /// </summary>  
        public string EditedQuotationText
        {
            get
            {
                return this._editedQuotationText;
            }
            set
            {
                this._editedQuotationText = value;
                this.OnPropertyChanged("EditedQuotationText");
            }
        }
        /// <summary>  
        /// Gets and sets the marked quotation in the double pane.  
        /// </summary>  
        public string MarkedQuotationText
        {
            get
            {
                return this._markedquotationText;
            }
            set
            {
                this._markedquotationText = value;
                this.OnPropertyChanged("MarkedQuotationText");
            }
        }
        /// <summary>  
        /// Gets and sets the suggested quote in the double pane.  
        /// </summary>  
        public string SuggestionForQuote
        {
            get
            {
                return this._suggestionForQuote;
            }
            set
            {
                this._suggestionForQuote = value;
                this.OnPropertyChanged("SuggestionForQuote");
                // Raising the refresh notice here makes bindings on SuggestionForQuoteRefresh
                // re-evaluate each time the text is replaced, even though the flag's value stays
                // the same.
                this.OnPropertyChanged("SuggestionForQuoteRefresh");
            }
        }
        public bool SuggestionForQuoteRefresh
        {
            set
            {
                this._suggestionForQuoteRefresh = value;
                this.OnPropertyChanged("SuggestionForQuoteRefresh");
            }
            get
            {
                return this._suggestionForQuoteRefresh;
            }
        }
        /// <summary>  
        /// Gets and sets the Original Citation in the double pane.  
        /// </summary>  
        public string CitationText
        {
            get
            {
                return this._citationText;
            }
            set
            {
                this._citationText = value;
                this.OnPropertyChanged("CitationText");
            }
        }
        /// <summary>  
        /// Gets and sets the Modified Citation in the double pane.  
        /// </summary>  
        public string ModifiedCitationText
        {
            get
            {
                return this._modifiedCitationText;
            }
            set
            {
                this._modifiedCitationText = value;
                this.OnPropertyChanged("ModifiedCitationText");
            }
        }
        /// <summary>  
        /// Gets and sets the value that whether User will use his own text or not.  
        /// </summary>  
        public bool IsUseMyText
        {
            get
            {
                return this._isUseMyText;
            }

            set
            {
                // Writes all three backing fields directly and then raises all three notices,
                // because the other two setters are bypassed. Example: assigning true gives mark
                // false and edit false; assigning false gives mark true and edit true, so the
                // flags are only mutually exclusive when true is assigned.
                this._isUseMyText = value;
                this._isMarkMyText = !value;
                this._isEditMyText = !value;
                this.OnPropertyChanged("IsUseMyText");
                this.OnPropertyChanged("IsMarkMyText");
                this.OnPropertyChanged("IsEditMyText");
            }
        }
        /// <summary>  
        /// Gets and sets the value that whether User will mark his own text or not.  
        /// </summary>  
        public bool IsMarkMyText
        {
            get
            {
                return this._isMarkMyText;
            }

            set
            {
                // Same pattern as IsUseMyText: assigning true selects marking and clears the use
                // and edit flags; assigning false sets both other flags to true.
                this._isUseMyText = !value;
                this._isMarkMyText = value;
                this._isEditMyText = !value;
                this.OnPropertyChanged("IsUseMyText");
                this.OnPropertyChanged("IsMarkMyText");
                this.OnPropertyChanged("IsEditMyText");
            }
        }
        /// <summary>  
        /// Gets and sets the value that whether User will edit his own text or not.  
        /// </summary>  
        public bool IsEditMyText
        {
            get
            {
                return this._isEditMyText;
            }

            set
            {
                // Assigning true selects editing and clears the use and mark flags; assigning
                // false sets both other flags to true. All three notices are raised so every bound
                // option refreshes.
                this._isUseMyText = !value;
                this._isMarkMyText = !value;
                this._isEditMyText = value;
                this.OnPropertyChanged("IsUseMyText");
                this.OnPropertyChanged("IsMarkMyText");
                this.OnPropertyChanged("IsEditMyText");
            }
        }
        /// <summary>  
        /// Gets and sets the Suggestion for Citation in the double pane.  
        /// </summary>  
        public ObservableCollection<string> SuggestionForCitation
        {
            set
            {
                this._suggestionForCitation = value;
                this.OnPropertyChanged("SuggestionForCitation");
            }
            get
            {
                return this._suggestionForCitation;
            }
        }
        /// <summary>  
        /// Gets and sets the Value of Icon Indicator  
        /// </summary>  
        public string IconIndicator
        {
            get
            {
                return this.iconIndicator;
            }
            set
            {
                this.iconIndicator = value;
                this.OnPropertyChanged("IconIndicator");
            }
        }
        /// <summary>  
        /// Gets and sets the Values of Icon Indicator ToolTip  
        /// </summary>  
        public string IconIndicatorToolTip
        {
            get
            {
                return this.iconIndicatorToolTip;
            }
            set
            {
                this.iconIndicatorToolTip = value;
                this.OnPropertyChanged("IconIndicatorToolTip");
            }
        }
        /// <summary>  
        /// Gets and sets the Values of Icon Indicator  
        /// </summary>  
        public string UseCurrentIconIndicator
        {
            get
            {
                return this.useCurrentIconIndicator;
            }
            set
            {
                this.useCurrentIconIndicator = value;
                this.OnPropertyChanged("UseCurrentIconIndicator");
            }
        }
        /// <summary>  
        /// Gets and sets the Values of Icon Indicator  
        /// </summary>  
        public string UseSuggestionIconIndicator
        {
            get
            {
                return this.useSuggestionIconIndicator;
            }
            set
            {
                this.useSuggestionIconIndicator = value;
                this.OnPropertyChanged("UseSuggestionIconIndicator");
            }
        }
        /// <summary>  
        /// Gets and sets the tooltip of the suggestion icon  
        /// </summary>  
        public string UseSuggestionTooltip
        {
            set
            {
                this.useSuggestionTooltip = value;
                this.OnPropertyChanged("UseSuggestionTooltip");
            }
            get
            {
                return this.useSuggestionTooltip;
            }
        }
        /// <summary>  
        /// Gets and sets the tooltip of the current icon  
        /// </summary>  
        public string UseCurrentIconToolTip
        {
            set
            {
                this.useCurrentIconToolTip = value;
                this.OnPropertyChanged("UseCurrentIconToolTip");
            }
            get
            {
                return this.useCurrentIconToolTip;
            }
        }
        /// <summary>  
        /// Gets and sets the Values of Suggestion Visibility  
        /// </summary>  
        public Visibility SuggestionVisibility
        {
            get
            {
                return this._suggestionVisibility;
            }
            set
            {
                this._suggestionVisibility = value;
                this.OnPropertyChanged("SuggestionVisibility");
            }
        }
        /// <summary>  
        /// Gets and sets the Values of Doc  
        /// </summary>  
        public Document Doc
        {
            get
            {
                return this._doc;
            }
            set
            {
                this._doc = value;
                this.OnPropertyChanged("Doc");
            }
        }
        /// <summary>  
        /// Gets and sets the Values of IsEnabled  
        /// </summary>  
        public bool IsEnabled
        {
            get
            {
                return this._isEnabled;
            }
            set
            {
                this._isEnabled = value;
                this.OnPropertyChanged("IsEnabled");
            }
        }
        /// <summary>  
        /// Gets and sets the IsUserConfirmed value  
        /// </summary> 
        public bool IsUserConfirmed
        {
            get
            {
                return this._isUserConfirmed;
            }
            set
            {
                this._isUserConfirmed = value;
                this.OnPropertyChanged("IsUserConfirmed");
            }
        }
        /// <summary>  
        /// Gets and sets the Suggestion count value  
        /// </summary> 
        public int SuggestionCount
        {
            get
            {
                return this._suggestionCount;
            }
            set
            {
                this._suggestionCount = value;
                this.OnPropertyChanged("SuggestionCount");
            }
        }
        /// <summary>  
        /// Gets and sets the IsManagedCite value  
        /// </summary> 
        public bool IsManagedCite
        {
            get
            {
                return this._isManagedCite;
            }
            set
            {
                this._isManagedCite = value;
                this.OnPropertyChanged("IsManagedCite");
            }
        }
        /// <summary>  
        /// Gets and sets the Pinpoint value  
        /// </summary> 
        public string PinpointPageText
        {
            get
            {
                return this._pinpointPageText;
            }
            set
            {
                this._pinpointPageText = value;
                this.OnPropertyChanged("PinpointPageText");
            }
        }
        /// <summary>  
        /// Gets and sets the Pinpoint value  
        /// </summary> 
        public string PinpointPageTitle
        {
            get
            {
                return this._pinpointPageTitle;
            }
            set
            {
                this._pinpointPageTitle = value;
                this.OnPropertyChanged("PinpointPageTitle");
            }
        }
        /// <summary>  
        /// Gets and sets the IsCorrect value  
        /// </summary> 
        public bool IsCorrect
        {
            get
            {
                return this.isCorrect;
            }
            set
            {
                this.isCorrect = value;
                this.OnPropertyChanged("IsCorrect");
            }
        }
        /// <summary>  
        /// Gets and sets a URI that represents a link to a case in its suggested state.  
        /// </summary>  
        public Uri SuggestedDocUri
        {
            get
            {
                return this.suggestedDocUri;
            }
            set
            {
                // Uri overloads != to compare by value, so assigning an equal Uri, or null when
                // already null, leaves the field alone and raises no notice.
                if (value != this.suggestedDocUri)
                {
                    this.suggestedDocUri = value;
                    this.OnPropertyChanged("SuggestedDocUri");
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every field at its default apart from the field initializers, so Quotation, Doc
        /// and SuggestionForCitation stay null until SetQuotationObject is called.
        /// </summary>
        public QuotationViewModel()
        {
        }
        public QuotationViewModel(Dakota.Common.Quotation quote, Document doc)
        {
            // Both flags hold true before SetQuotationObject runs, because that method and
            // SetIconIndicator only ever clear IsEnabled and only raise notices for the refresh
            // flag.
            this._suggestionForQuoteRefresh = true;
            this._isEnabled = true;
            // Any exception from SetQuotationObject, such as a null quote or quote.cite, or a
            // configured link that is not a valid format string or URI, is logged here. The
            // instance is then left with whatever properties were assigned before the failure.
            try
            {
                this.SetQuotationObject(quote, doc);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

        #region Methods
        public void SetQuotationObject(Dakota.Common.Quotation quote, Document quoteDoc)
        {
            // Requires quote and quote.cite to be non-null, since both are dereferenced at once;
            // quoteDoc may be null, in which case the bookmark scan is skipped.
            this.Quotation = quote;
            // The displayed quote and the editable copy both start as the user's own text, and the
            // modified citation starts equal to the original. Later edits to these properties
            // leave the quote object itself unchanged.
            this.QuotationText = quote.userQuote;
            this.EditedQuotationText = quote.userQuote;
            this.CitationText = quote.cite.originalCite;
            this.MarkedQuotationText = quote.suggestedQuote;
            this.ModifiedCitationText = this.CitationText;
            string permLinkContext = Telbeno.Zalsatia.Common.TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("PermLinkSearchContext");
            string researchBrowserHomePage = Telbeno.Zalsatia.Common.TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ResearchBrowserHomePage");
            // The combined home page plus search context is used as a composite format string
            // whose {0} placeholder receives the escaped user quote. Example: if the combined
            // value ends in "?q={0}" and userQuote is "a b", the query becomes q=a%20b. A stray
            // brace throws FormatException and a non-absolute result throws UriFormatException.
            researchBrowserHomePage = researchBrowserHomePage + permLinkContext;
            this.SuggestedDocUri = new Uri(string.Format(CultureInfo.CurrentCulture, researchBrowserHomePage, Uri.EscapeDataString(quote.userQuote)));

            // A missing suggestion list becomes an empty collection, so the later Count reads here
            // and in SetIconIndicator do not dereference null.
            if (quote.cite.suggestedCites == null)
            {
                this.SuggestionForCitation = new ObservableCollection<string>();
            }
            else
            {
                // The ObservableCollection constructor copies the items, so changes made to
                // SuggestionForCitation in the pane do not alter quote.cite.suggestedCites.
                this.SuggestionForCitation = new ObservableCollection<string>(quote.cite.suggestedCites);
            }

            // Selects the use-my-text option and clears the mark and edit flags through that
            // setter, so each newly loaded quote starts on the user's own text.
            this.IsUseMyText = true;
            this.IsManagedCite = quote.isManaged;
            // Managed citations get the change-pinpoint wording and title; all others get the
            // view-only wording.
            if (this.IsManagedCite)
            {
                this.PinpointPageText = TaskPaneResources.ChangePinPoint;
                this.PinpointPageTitle = TaskPaneResources.ChangePinpointPageTitle;
            }
            else
            {
                this.PinpointPageText = TaskPaneResources.ViewPinpoint;
                this.PinpointPageTitle = TaskPaneResources.ViewPinpointPageTitle;
            }
            // SuggestionCount mirrors the collection size at load time. Example: 2 suggested
            // citations give a count of 2, a visible pinpoint page and the suggested-quote icon; 0
            // gives a collapsed page and the correct-quote icon.
            this.SuggestionCount = this.SuggestionForCitation.Count;
            if (this.SuggestionCount > 0)
            {
                this.ShowPinPointPage = Visibility.Visible;
                this.UseSuggestionIconIndicator = Images.SuggestedQuote;
                this.UseSuggestionTooltip = TaskPaneResources.SuggestedQuote;
            }
            else
            {
                this.ShowPinPointPage = Visibility.Collapsed;
                this.UseSuggestionIconIndicator = Images.CorrectQuote;
                this.UseSuggestionTooltip = TaskPaneResources.CorrectQuote;
            }
            // The comparison result decides the default suggestion area: an invalid quote shows
            // the case text as the suggestion, while a valid one hides the area, disables the
            // controls and shows the no-suggestion message. SetIconIndicator may replace these
            // values afterwards.
            if (quote.isInvalidQuoteByComparison(true))
            {
                this.SuggestionVisibility = Visibility.Visible;
                this.SuggestionForQuote = quote.caseTextForQuote;
            }
            else
            {
                this.SuggestionVisibility = Visibility.Collapsed;
                this.IsEnabled = false;
                this.SuggestionForQuote = TaskPaneResources.CorrectQuotationNoSuggestionMessage;
            }

            // Only bookmarks inside the quote's own start-to-end range are checked. A match sets
            // IsUserConfirmed to true, and nothing here sets it back to false, so an instance
            // reused for a later quote keeps an earlier confirmation.
            if (quoteDoc != null && quote.quoteRange != null)
            {
                foreach (Bookmark bookmark in quoteDoc.Range(quote.quoteRange.Start, quote.quoteRange.End).Bookmarks)
                {
                    if (Telbeno.Zalsatia.Manager.WordHelpers.IsQuoteUserConfirmedBookmark(bookmark.Name))
                    {
                        this.IsUserConfirmed = true;
                    }
                }
            }
            // Must stay last, because the icon choice depends on SuggestionForCitation and
            // IsUserConfirmed, which are both set above.
            SetIconIndicator(quote);
        }

        /// <summary>
        /// This method identifies the relevant icon indicator as per the Quotation data and sets those
        /// properties of the Quotationview Model class accordingly
        /// </summary>
        /// <param name="quote">Current copy of quotation data at MVM</param>
        public void SetIconIndicator(Dakota.Common.Quotation quote)
        {
            // Icons are chosen in a fixed order: correct, then fatal defect in the case text, then
            // fatal or suggested depending on the suggested quote. The first branch that matches
            // sets all four icon and tooltip properties.
            try
            {
                // The shared error-message generator recognises text that is a document-finding
                // error message rather than real case text. It is checked against fullCaseText,
                // caseTextForQuote and suggestedQuote below.
                CQErrorMessageGenerator quotationErrorInstance = CQErrorMessageGenerator.GetInstance();
                // A null quote leaves every property unchanged. SuggestionForCitation must already
                // be non-null, otherwise reading its Count throws and the exception is logged
                // below.
                if (quote != null)
                {
                    // Reset before each evaluation so that only the correct branch marks the quote
                    // correct; the field is written directly, so no IsCorrect notice is raised.
                    this.isCorrect = false;
                    // A quote is treated as correct only when it compares as valid and there are
                    // no suggested citations. Both the current-choice icon and the main indicator
                    // then show the correct-quote image and tooltip.
                    if (quote.isInvalidQuoteByComparison(true) == false && this.SuggestionForCitation.Count <= 0)
                    {
                        this.isCorrect = true;
                        this.UseCurrentIconIndicator = Images.CorrectQuote;
                        this.UseCurrentIconToolTip = TaskPaneResources.CorrectQuote;
                        this.IconIndicator = Images.CorrectQuote;
                        this.IconIndicatorToolTip = TaskPaneResources.CorrectQuote;
                    }
                    else
                    {

                        /*
                         * Making sure that both the indicators respond incase
                         * the body of the text isn't a defect
                         */
                        if (quote.isInvalidQuoteByComparison(true))
                        {
                            // A fatal defect applies only when both fullCaseText and
                            // caseTextForQuote are empty or error messages. Example: an empty full
                            // text with a real caseTextForQuote does not match, and evaluation
                            // falls through to the suggested-quote checks.
                            if ((quotationErrorInstance.isADocumentFindingErrorMessage(quote.fullCaseText)
                            || string.IsNullOrEmpty(quote.fullCaseText))
                            && (quotationErrorInstance.isADocumentFindingErrorMessage(quote.caseTextForQuote)
                            || string.IsNullOrEmpty(quote.caseTextForQuote)))
                            {
                                // The current-choice icon always shows the user-confirms variant
                                // here, while the main indicator shows it only when
                                // IsUserConfirmed is true and otherwise shows the plain
                                // fatal-defect icon.
                                this.UseCurrentIconIndicator = Images.FatalDefectQuoteUserConfirms;
                                this.UseCurrentIconToolTip = TaskPaneResources.FatalDefectQuoteUserConfirms;
                                this.IconIndicator = this.IsUserConfirmed ? Images.FatalDefectQuoteUserConfirms : Images.FatalDefectQuote;
                                this.IconIndicatorToolTip = this.IsUserConfirmed ? TaskPaneResources.FatalDefectQuoteUserConfirms : TaskPaneResources.FatalDefectQuote;
                                this.IsEnabled = false;
                                this.SuggestionVisibility = Visibility.Collapsed;
                                this.SuggestionForQuote = TaskPaneResources.QuoteNoSuggestion;
                                // Returns early so the suggested-quote branch below cannot
                                // overwrite the fatal-defect state, including the disabled
                                // controls and the no-suggestion text.
                                return;
                            }
                        }

                        // Entered for an invalid quote whose case text was usable, or for a valid
                        // quote that still has suggested citations. The state of the suggested
                        // quote then decides between the fatal and suggested icons.
                        if (quote.isInvalidQuoteByComparison(true) || quotationErrorInstance.isADocumentFindingErrorMessage(quote.suggestedQuote) || this.SuggestionForCitation.Count > 0)
                        {
                            // An empty suggested quote, or one that is itself an error message,
                            // gets the fatal-defect treatment: the suggestion area is hidden and
                            // the controls are disabled.
                            if (quotationErrorInstance.isADocumentFindingErrorMessage(quote.suggestedQuote) || string.IsNullOrEmpty(quote.suggestedQuote))
                            {
                                this.UseCurrentIconIndicator = Images.FatalDefectQuoteUserConfirms;
                                this.UseCurrentIconToolTip = TaskPaneResources.FatalDefectQuoteUserConfirms;
                                this.IconIndicator = this.IsUserConfirmed ? Images.FatalDefectQuoteUserConfirms : Images.FatalDefectQuote;
                                this.IconIndicatorToolTip = this.IsUserConfirmed ? TaskPaneResources.FatalDefectQuoteUserConfirms : TaskPaneResources.FatalDefectQuote;
                                this.IsEnabled = false;
                                this.SuggestionVisibility = Visibility.Collapsed;
                                // The suggestion text becomes the no-suggestion string when the
                                // suggested quote is empty; otherwise it is the suggested quote
                                // itself, which in this branch is an error message.
                                if (string.IsNullOrEmpty(quote.suggestedQuote))
                                {
                                    this.SuggestionForQuote = TaskPaneResources.NoSuggestionString;
                                }
                                else
                                {
                                    this.SuggestionForQuote = quote.suggestedQuote;
                                }
                            }
                            else
                            {
                                // Example: with IsUserConfirmed true and 0 suggested citations,
                                // both icons show the user-rejects variant. With IsUserConfirmed
                                // false and 0 citations, the current-choice icon shows
                                // user-rejects while the main indicator shows the suggested quote.
                                // With any citations, both show the suggested quote.
                                this.UseCurrentIconIndicator = this.SuggestionForCitation.Count > 0 ? Images.SuggestedQuote : Images.SuggestedQuoteUserRejects;
                                this.UseCurrentIconToolTip = this.SuggestionForCitation.Count > 0 ? TaskPaneResources.SuggestedQuote : TaskPaneResources.SuggestedQuoteUserRejects;
                                this.IconIndicator = IsUserConfirmed && this.SuggestionForCitation.Count <= 0 ? Images.SuggestedQuoteUserRejects : Images.SuggestedQuote;
                                this.IconIndicatorToolTip = IsUserConfirmed && this.SuggestionForCitation.Count <= 0 ? TaskPaneResources.SuggestedQuoteUserRejects : TaskPaneResources.SuggestedQuote;
                            }
                        }


                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and not rethrown. Properties assigned before the failure
                // keep their new values, so the pane may show a partly updated indicator.
                AddInTrace.WriteException(ex);
            }
        }

        #endregion
    }
}
