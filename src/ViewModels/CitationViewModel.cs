/*
 * Turns one DocToolsCite into the bindable state of a citation row in the task pane: plain and
 * formatted text, a signal icon, parent links, suggestion lists, and a status icon with its
 * tooltip. UpdateCite does most of the work. It strips the markup through GetFormattedEntry,
 * rebuilds formatted text from the markup, fills both suggestion collections, and builds a nested
 * view model for the refers_to parent, which repeats the process up the chain. It ends with
 * CalculateStatus, which walks the parent chain to pick the icons and parent flags. Most setters
 * raise PropertyChanged, and several also raise it for a paired Refresh flag. ChangeCitation,
 * SetControls, DisableAllControls and SetSuggestionStatus later switch text and control state for
 * the pane.
 */
using Dakota.AbstractDocLibrary;
using Dakota.ClientFunctionality;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using Microsoft.Office.Interop.Word;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Xml.Linq;

namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    /// <summary>
    /// Each instance mirrors one cite. A parent cite gets its own instance in ParentCitation, so a
    /// chain of refers_to links becomes a chain of view models.
    /// </summary>
    public class CitationViewModel : BaseViewModel
    {
        /// <summary>
        /// Set to true only at the very end of UpdateCite, so it stays false if UpdateCite never
        /// ran or logged an exception before reaching that point. The Processed setter raises no
        /// notification.
        /// </summary>
        private bool _processed = false;
        /// <summary>
        /// This class only ever assigns true to the Refresh flags. The PreviousCitation setter also
        /// raises PropertyChanged for PreviousCitationRefresh, so anything bound to the flag is
        /// told to re-read each time the text changes.
        /// </summary>
        private bool _previousCitationRefresh = true;
        public bool Processed
        {
            get { return this._processed; }
            set { this._processed = value; }
        }
        /// <summary>
        /// SetSuggestionStatus fills this with the cite text from before a suggestion was applied,
        /// when undo is possible. Its other branch leaves the value as it was.
        /// </summary>
        private string _previousCitation = null;
        public string PreviousCitation
        {
            get => this._previousCitation;
            set
            {
                this._previousCitation = value;
                this.OnPropertyChanged(nameof(PreviousCitation));
                this.OnPropertyChanged(nameof(PreviousCitationRefresh));
            }
        }

        public bool PreviousCitationRefresh
        {
            get { return this._previousCitationRefresh; }
            set
            {
                this._previousCitationRefresh = value;
                this.OnPropertyChanged(nameof(PreviousCitationRefresh));
            }
        }

        private bool _isRowDetailVisible = false;
        public bool IsRowDetailVisible
        {
            get => this._isRowDetailVisible;
            set
            {
                this._isRowDetailVisible = value;
                this.OnPropertyChanged(nameof(IsRowDetailVisible));
            }
        }
        /// <summary>
        /// The cite last passed to UpdateCite, or null after the parameterless constructor or a
        /// null cite. SetControls reads Citation.isIgnored, so this must be set before that call.
        /// </summary>
        private DocToolsCite _citation = null;
        public DocToolsCite Citation
        {
            get => this._citation;
            set
            {
                this._citation = value;
                this.OnPropertyChanged(nameof(Citation));
            }
        }

        /// <summary>
        /// Image chosen by CalculateStatus from the cite's status; set to an empty string for a
        /// null cite.
        /// </summary>
        private string _iconIndicator = null;
        public string IconIndicator
        {
            get => this._iconIndicator;
            set
            {
                this._iconIndicator = value;
                this.OnPropertyChanged(nameof(IconIndicator));
            }
        }

        private string _iconIndicatorToolTip = null;
        public string IconIndicatorToolTip
        {
            get => this._iconIndicatorToolTip;
            set
            {
                this._iconIndicatorToolTip = value;
                this.OnPropertyChanged(nameof(IconIndicatorToolTip));
            }
        }

        /// <summary>
        /// Copied straight from cite.fullText by UpdateCite; unlike CitationRichText it never
        /// receives markup.
        /// </summary>
        private string _citationText = null;
        public string CitationText
        {
            get => this._citationText;
            set
            {
                this._citationText = value;
                this.OnPropertyChanged(nameof(CitationText));
            }
        }

        /// <summary>
        /// Starts as cite.fullText in UpdateCite. It may then be replaced by the raw markup, or by
        /// the full text with formatting tags inserted. Its setter also notifies
        /// CitationRichTextRefresh.
        /// </summary>
        private string _citationRichText = null;
        public string CitationRichText
        {
            get => this._citationRichText;
            set
            {
                this._citationRichText = value;
                this.OnPropertyChanged(nameof(CitationRichText));
                this.OnPropertyChanged(nameof(CitationRichTextRefresh));
            }
        }

        private bool _citationRichTextRefresh = true;
        public bool CitationRichTextRefresh
        {
            get { return this._citationRichTextRefresh; }
            set
            {
                this._citationRichTextRefresh = value;
                this.OnPropertyChanged(nameof(CitationRichTextRefresh));
            }
        }

        /// <summary>
        /// The getter ignores this field and derives the width as 9 times the character count of
        /// CitationRichText: a 20-character text gives 180, and a null or empty text gives 0. The
        /// setter only stores the field and notifies.
        /// </summary>
        private int _citationRichTextWidth = 0;
        public int CitationRichTextWidth
        {
            get
            {
                if (String.IsNullOrEmpty(_citationRichText))
                    return 0;
                else
                    return this._citationRichText.Length * 9;
            }
            set
            {
                this._citationRichTextWidth = value;
                this.OnPropertyChanged(nameof(CitationRichTextWidth));
            }
        }

        /// <summary>
        /// Full path made from TelbenoFolderPath plus the image location for cite.CiteShepSignal.
        /// It is empty when the cite has no signal link or no image location is returned.
        /// </summary>
        private string _iconShepardSignal = null;
        public string IconShepardSignal
        {
            get => this._iconShepardSignal;
            set
            {
                this._iconShepardSignal = value;
                this.OnPropertyChanged(nameof(IconShepardSignal));
            }
        }

        /// <summary>
        /// Visible only when the cite has a non-empty CiteShepSignalLink, even if no icon path was
        /// found for it.
        /// </summary>
        private System.Windows.Visibility _showShepardSignal = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility ShowShepardSignal
        {
            get => this._showShepardSignal;
            set
            {
                this._showShepardSignal = value;
                this.OnPropertyChanged(nameof(ShowShepardSignal));
            }
        }

        /// <summary>
        /// Visible only when the cite has a refers_to parent. ShowChangeParentLink is also visible
        /// for an Id. short form with no parent.
        /// </summary>
        private System.Windows.Visibility _showParentLink = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility ShowParentLink
        {
            get => this._showParentLink;
            set
            {
                this._showParentLink = value;
                this.OnPropertyChanged(nameof(ShowParentLink));
            }
        }

        private System.Windows.Visibility _showChangeParentLink = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility ShowChangeParentLink
        {
            get => this._showChangeParentLink;
            set
            {
                this._showChangeParentLink = value;
                this.OnPropertyChanged(nameof(ShowChangeParentLink));
            }
        }

        /// <summary>
        /// UpdateCite builds this as a new view model over cite.refers_to. For an Id. short form
        /// without a parent it wraps a null cite. When neither case applies, the previous value is
        /// left in place.
        /// </summary>
        private CitationViewModel _parentCitation = null;
        public CitationViewModel ParentCitation
        {
            get => this._parentCitation;
            set
            {
                this._parentCitation = value;
                this.OnPropertyChanged(nameof(ParentCitation));
            }
        }
        /// <summary>
        /// Both suggestion collections receive the same items in the same order. UpdateCite clears
        /// and refills existing instances when a CheckCiteFormat is supplied, and assigns new
        /// instances otherwise.
        /// </summary>
        private ObservableCollection<string> _suggestionsForCitation = null;
        public ObservableCollection<string> SuggestionsForCitation
        {
            get => this._suggestionsForCitation;
            set
            {
                this._suggestionsForCitation = value;
                this.OnPropertyChanged(nameof(SuggestionsForCitation));
                this.OnPropertyChanged(nameof(SuggestionsForCitationRefresh));
            }
        }

        private bool _suggestionsForCitationRefresh = true;
        public bool SuggestionsForCitationRefresh
        {
            get { return this._suggestionsForCitationRefresh; }
            set
            {
                this._suggestionsForCitationRefresh = value;
                this.OnPropertyChanged(nameof(SuggestionsForCitationRefresh));
            }
        }

        /// <summary>
        /// Set by UpdateCite to the first entry of SuggestionsForCite whenever the cite has
        /// suggestions. The setter also notifies SelectedSuggestionRefresh.
        /// </summary>
        private string _selectedSuggestion = null;
        public string SelectedSuggestion
        {
            get => this._selectedSuggestion;
            set
            {
                this._selectedSuggestion = value;
                this.OnPropertyChanged(nameof(SelectedSuggestion));
                this.OnPropertyChanged(nameof(SelectedSuggestionRefresh));
            }
        }
        private bool _selectedSuggestionRefresh = true;
        public bool SelectedSuggestionRefresh
        {
            get { return this._selectedSuggestionRefresh; }
            set
            {
                this._selectedSuggestionRefresh = value;
                this.OnPropertyChanged(nameof(SelectedSuggestionRefresh));
            }
        }

        /// <summary>
        /// Has no initializer, so it starts at the enum default, Visible. UpdateCite shows it when
        /// suggestions exist and collapses it otherwise. It is separate from SuggestionsVisiblity
        /// below, which SetSuggestionStatus also sets.
        /// </summary>
        private System.Windows.Visibility _suggestionVisibility;
        public System.Windows.Visibility SuggestionVisibility
        {
            get => this._suggestionVisibility;
            set
            {
                this._suggestionVisibility = value;
                this.OnPropertyChanged(nameof(SuggestionVisibility));
            }
        }

        private Document _doc = null;
        public Document Doc
        {
            get => this._doc;
            set
            {
                this._doc = value;
                this.OnPropertyChanged(nameof(Doc));
            }
        }

        private bool _isEnabled = true;
        public bool IsEnabled
        {
            get => this._isEnabled;
            set
            {
                this._isEnabled = value;
                this.OnPropertyChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// Cleared by UpdateCite when there are no suggestions and by DisableAllControls.
        /// SetSuggestionStatus re-enables it only when no undo applies.
        /// </summary>
        private bool _isSuggestionEnabled = true;
        public bool IsSuggestionEnabled
        {
            get => this._isSuggestionEnabled;
            set
            {
                this._isSuggestionEnabled = value;
                this.OnPropertyChanged(nameof(IsSuggestionEnabled));
            }
        }

        /// <summary>
        /// Set true by CalculateStatus for a correct cite, and false by SetSuggestionStatus when no
        /// undo applies.
        /// </summary>
        private bool _isCorrect = false;
        public bool IsCorrect
        {
            get => this._isCorrect;
            set
            {
                this._isCorrect = value;
                this.OnPropertyChanged(nameof(IsCorrect));
            }
        }

        /// <summary>
        /// Recomputed by SetControls and cleared by DisableAllControls.
        /// </summary>
        private bool _isBeginningEnabled = true;
        public bool IsBeginningEnabled
        {
            get => this._isBeginningEnabled;
            set
            {
                this._isBeginningEnabled = value;
                this.OnPropertyChanged(nameof(IsBeginningEnabled));
            }
        }

        /// <summary>
        /// UpdateCite starts it at the use-current text; SetControls switches it between the
        /// use-current and check-current texts.
        /// </summary>
        private string _buttonContent = null;
        public string ButtonContent
        {
            get => this._buttonContent;
            set
            {
                this._buttonContent = value;
                this.OnPropertyChanged(nameof(ButtonContent));
            }
        }

        private bool _isReadOnly = false;
        public bool IsReadOnly
        {
            get => this._isReadOnly;
            set
            {
                this._isReadOnly = value;
                this.OnPropertyChanged(nameof(IsReadOnly));
            }
        }

        /// <summary>
        /// Starts collapsed; CalculateStatus collapses it again for an ignored cite.
        /// </summary>
        private System.Windows.Visibility _notACiteVisibility = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility NotACiteVisibility
        {
            get => this._notACiteVisibility;
            set
            {
                this._notACiteVisibility = value;
                this.OnPropertyChanged(nameof(NotACiteVisibility));
            }
        }

        /// <summary>
        /// Made visible by CalculateStatus only for an ignored cite.
        /// </summary>
        private System.Windows.Visibility _revertVisibility = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility RevertVisibility
        {
            get => this._revertVisibility;
            set
            {
                this._revertVisibility = value;
                this.OnPropertyChanged(nameof(RevertVisibility));
            }
        }

        /// <summary>
        /// Shown or hidden by SetSuggestionStatus depending on whether undo applies.
        /// </summary>
        private System.Windows.Visibility _undoVisibility = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility UndoVisibility
        {
            get => this._undoVisibility;
            set
            {
                this._undoVisibility = value;
                this.OnPropertyChanged(nameof(UndoVisibility));
            }
        }

        /// <summary>
        /// Distinct from SuggestionVisibility. This one starts Collapsed, and only
        /// SetSuggestionStatus changes it.
        /// </summary>
        private System.Windows.Visibility _suggestionsVisibility = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility SuggestionsVisiblity
        {
            get => this._suggestionsVisibility;
            set
            {
                this._suggestionsVisibility = value;
                this.OnPropertyChanged(nameof(SuggestionsVisiblity));
            }
        }

        /// <summary>
        /// Starts as cite.fullText. ChangeCitation stashes it on an unchecked call and may replace
        /// it from those stashes on a checked call.
        /// </summary>
        private string _modifiedCitationText = null;
        public string ModifiedCitationText
        {
            get => this._modifiedCitationText;
            set
            {
                this._modifiedCitationText = value;
                this.OnPropertyChanged(nameof(ModifiedCitationText));
            }
        }
        private ObservableCollection<string> _suggestionsForCite = null;
        public ObservableCollection<string> SuggestionsForCite
        {
            get => this._suggestionsForCite;
            set
            {
                this._suggestionsForCite = value;
                this.OnPropertyChanged(nameof(SuggestionsForCite));
            }
        }

        /// <summary>
        /// Chosen by CalculateStatus from the cite's status and cleared by DisableAllControls. The
        /// branches for an unconfirmed unknown or correctable parent leave it unchanged.
        /// </summary>
        private string _useCurrentIconIndicator = null;
        public string UseCurrentIconIndicator
        {
            get => this._useCurrentIconIndicator;
            set
            {
                this._useCurrentIconIndicator = value;
                this.OnPropertyChanged(nameof(UseCurrentIconIndicator));
            }
        }
        private string _useCurrentIconToolTip = null;
        public string UseCurrentIconToolTip
        {
            get => this._useCurrentIconToolTip;
            set
            {
                this._useCurrentIconToolTip = value;
                this.OnPropertyChanged(nameof(UseCurrentIconToolTip));
            }
        }
        /// <summary>
        /// UpdateCite resets it to the recognized-no-suggestions image before CalculateStatus.
        /// CalculateStatus overrides it only when a confirmed unknown or correctable parent was
        /// found.
        /// </summary>
        private string _useSuggestionIconIndicator = null;
        public string UseSuggestionIconIndicator
        {
            get => this._useSuggestionIconIndicator;
            set
            {
                this._useSuggestionIconIndicator = value;
                this.OnPropertyChanged(nameof(UseSuggestionIconIndicator));
            }
        }

        /// <summary>
        /// Set by SetSuggestionStatus when undo applies, together with its tooltip.
        /// </summary>
        private string _undoIconIndicator = null;
        public string UndoIconIndicator
        {
            get => this._undoIconIndicator;
            set
            {
                this._undoIconIndicator = value;
                this.OnPropertyChanged(nameof(UndoIconIndicator));
            }
        }

        private string _undoIconToolTip = null;
        public string UndoIconToolTip
        {
            get => this._undoIconToolTip;
            set
            {
                this._undoIconToolTip = value;
                this.OnPropertyChanged(nameof(UndoIconToolTip));
            }
        }

        private string _useSuggestionIconToolTip = null;
        public string UseSuggestionIconToolTip
        {
            get => this._useSuggestionIconToolTip;
            set
            {
                this._useSuggestionIconToolTip = value;
                this.OnPropertyChanged(nameof(UseSuggestionIconToolTip));
            }
        }

        /// <summary>
        /// Snapshot of UseCurrentIconIndicator taken at the end of CalculateStatus for a non-null
        /// cite. It raises no notification, and DisableAllControls leaves it intact when it clears
        /// the live icon.
        /// </summary>
        private string _originalUseCurrentIconIndicator = null;
        public string OriginalUseCurrentIconIndicator
        {
            get => this._originalUseCurrentIconIndicator;
            set
            {
                this._originalUseCurrentIconIndicator = value;
            }
        }

        /// <summary>
        /// Tooltip counterpart of the snapshot above, taken at the same moment.
        /// </summary>
        private string _originalUseCurrentIconToolTip = null;
        public string OriginalUseCurrentIconToolTip
        {
            get => this._originalUseCurrentIconToolTip;
            set
            {
                this._originalUseCurrentIconToolTip = value;
            }
        }

        /// <summary>
        /// Starts Visible. SetControls uses Hidden rather than Collapsed when disabling, so the
        /// icon keeps its layout space.
        /// </summary>
        private System.Windows.Visibility _useCurrentIconVisibility = System.Windows.Visibility.Visible;
        public System.Windows.Visibility UseCurrentIconVisibility
        {
            get => this._useCurrentIconVisibility;
            set
            {
                this._useCurrentIconVisibility = value;
                this.OnPropertyChanged(nameof(UseCurrentIconVisibility));
            }
        }

        private bool _citationOriginalTextRefresh = true;
        public bool CitationOriginalTextRefresh
        {
            get { return this._citationOriginalTextRefresh; }
            set
            {
                this._citationOriginalTextRefresh = value;
                this.OnPropertyChanged(nameof(CitationOriginalTextRefresh));
            }
        }

        /// <summary>
        /// The setter rewrites every AddedTagBegin and AddedTagEnd marker into RemovedTagBegin and
        /// RemovedTagEnd before storing; a null value is stored as is. ChangeCitation assigns
        /// through this setter in both directions, so the rewrite applies on each assignment.
        /// </summary>
        private string _citationOriginalText = null;
        public string CitationOriginalText
        {
            get => this._citationOriginalText;
            set
            {
                this._citationOriginalText = value;
                if (this._citationOriginalText != null)
                {
                    this._citationOriginalText = this._citationOriginalText
                        .Replace(ConstantResources.AddedTagBegin, ConstantResources.RemovedTagBegin)
                        .Replace(ConstantResources.AddedTagEnd, ConstantResources.RemovedTagEnd);
                }
                this.OnPropertyChanged(nameof(CitationOriginalText));
                this.OnPropertyChanged(nameof(CitationOriginalTextRefresh));
            }
        }

        /// <summary>
        /// Holds CitationOriginalText as it stood before a checked ChangeCitation overwrote it, and
        /// an unchecked call writes it back. It stays null until the first checked call.
        /// </summary>
        private string _editedCitationText = null;
        public string EditedCitationText
        {
            get => this._editedCitationText;
            set
            {
                this._editedCitationText = value;
            }
        }

        /// <summary>
        /// Changing this flag copies the same value into IsCheckCurrentExecuted, with no
        /// notification for that property. Assigning the current value again changes neither flag.
        /// </summary>
        private bool _isTextChanged = false;
        public bool IsTextChanged
        {
            get => this._isTextChanged;
            set
            {
                if (this._isTextChanged != value)
                {
                    this._isTextChanged = value;
                    this._isCheckCurrentExecuted = value;
                    this.OnPropertyChanged(nameof(IsTextChanged));
                }
            }
        }
        private string _citationMarkupText;
        public string CitationMarkupText
        {
            get => this._citationMarkupText;
            set
            {
                this._citationMarkupText = value;
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, as do the later setters
        /// with the same guard.
        /// </summary>
        private bool _checkCurrent = false;
        public bool CheckCurrent
        {
            get => this._checkCurrent;
            set
            {
                if (this._checkCurrent != value)
                {
                    this._checkCurrent = value;
                    this.OnPropertyChanged(nameof(CheckCurrent));
                }
            }
        }
        /// <summary>
        /// An unchecked ChangeCitation fills it from ModifiedCitationText when IsTextChanged is
        /// set. A checked call moves a non-empty value back into ModifiedCitationText and empties
        /// it.
        /// </summary>
        private string _changedText = null;
        public string ChangedText
        {
            get => this._changedText;
            set
            {
                this._changedText = value;
            }
        }

        /// <summary>
        /// Follows IsTextChanged whenever that flag changes, and can also be set directly. An
        /// unchecked ChangeCitation reads it to decide whether to fill OriginalText.
        /// </summary>
        private bool _isCheckCurrentExecuted = false;
        public bool IsCheckCurrentExecuted
        {
            get => this._isCheckCurrentExecuted;
            set
            {
                this._isCheckCurrentExecuted = value;
            }
        }

        private string _shortText = null;
        public string ShortText
        {
            get => this._shortText;
            set
            {
                this._shortText = value;
            }
        }

        /// <summary>
        /// DisableAllControls is the only code here that turns it off.
        /// </summary>
        private bool _isUseCurrentEnabled = true;
        public bool IsUseCurrentEnabled
        {
            get => this._isUseCurrentEnabled;
            set
            {
                if (this._isUseCurrentEnabled != value)
                {
                    this._isUseCurrentEnabled = value;
                    this.OnPropertyChanged(nameof(IsUseCurrentEnabled));
                }
            }
        }

        private bool _isCheckCurrentResultEnabled = true;
        public bool IsCheckCurrentResultEnabled
        {
            get => this._isCheckCurrentResultEnabled;
            set
            {
                if (this._isCheckCurrentResultEnabled != value)
                {
                    this._isCheckCurrentResultEnabled = value;
                    this.OnPropertyChanged(nameof(IsCheckCurrentResultEnabled));
                }
            }
        }
        /// <summary>
        /// Written by an unchecked ChangeCitation from ModifiedCitationText, only when
        /// IsCheckCurrentExecuted is set.
        /// </summary>
        private string _originalText = null;
        public string OriginalText
        {
            get => this._originalText;
            set
            {
                this._originalText = value;
            }
        }
        private bool _useCurrentStatus = false;
        public bool UseCurrentStatus
        {
            get => this._useCurrentStatus;
            set
            {
                this._useCurrentStatus = value;
            }
        }
        /// <summary>
        /// True after CalculateStatus finds a correct cite, and false after SetSuggestionStatus
        /// runs without undo. It raises no notification.
        /// </summary>
        private bool _isSuggestionSelected = false;
        public bool IsSuggestionSelected
        {
            get => this._isSuggestionSelected;
            set
            {
                this._isSuggestionSelected = value;
            }
        }
        /// <summary>
        /// Written on every unchecked ChangeCitation and consumed by the next checked one. There it
        /// takes precedence over ChangedText because it is applied second.
        /// </summary>
        private string _modifiedText = null;
        public string ModifiedText
        {
            get => this._modifiedText;
            set
            {
                this._modifiedText = value;
            }
        }
        /// <summary>
        /// Starts true and is reset to true by UpdateCite. CalculateStatus clears it when the
        /// parent walk ends on an unconfirmed unknown parent, or its nearest correctable parent is
        /// unconfirmed. SetControls then disables the beginning control.
        /// </summary>
        private bool _isParentCorrect = true;
        public bool IsParentCorrect
        {
            get => this._isParentCorrect;
            set
            {
                if (this._isParentCorrect != value)
                {
                    this._isParentCorrect = value;
                    this.OnPropertyChanged(nameof(IsParentCorrect));
                }
            }
        }
        /// <summary>
        /// Set by CalculateStatus when the nearest correctable parent is confirmed. It is reset to
        /// false at the start of every CalculateStatus run.
        /// </summary>
        private bool _isParentCorrectableConfirmed = false;
        public bool IsParentCorrectableConfirmed
        {
            get => this._isParentCorrectableConfirmed;
            set
            {
                if (this._isParentCorrectableConfirmed != value)
                {
                    this._isParentCorrectableConfirmed = value;
                    this.OnPropertyChanged(nameof(IsParentCorrectableConfirmed));
                }
            }
        }
        /// <summary>
        /// Set by CalculateStatus when the unknown parent that ended the walk is confirmed. It is
        /// reset to false at the start of every CalculateStatus run.
        /// </summary>
        private bool _isParentUnknownConfirmed = false;
        public bool IsParentUnknownConfirmed
        {
            get => this._isParentUnknownConfirmed;
            set
            {
                if (this._isParentUnknownConfirmed != value)
                {
                    this._isParentUnknownConfirmed = value;
                    this.OnPropertyChanged(nameof(IsParentUnknownConfirmed));
                }
            }
        }
        /// <summary>
        /// Reset to false by UpdateCite. CalculateStatus sets it when a correctable parent was
        /// found and the cite reaches the correctable branch, that is, it is neither ignored nor
        /// unknown.
        /// </summary>
        private bool _isParentCorrectable = false;
        public bool IsParentCorrectable
        {
            get => this._isParentCorrectable;
            set
            {
                if (value != this._isParentCorrectable)
                {
                    this._isParentCorrectable = value;
                    this.OnPropertyChanged(nameof(IsParentCorrectable));
                }
            }
        }
        /// <summary>
        /// Reset to false by UpdateCite. CalculateStatus sets it when the parent walk stopped on an
        /// unknown or not understandable ancestor and the cite is not ignored.
        /// </summary>
        private bool _isParentUnknown = false;
        public bool IsParentUnknown
        {
            get => this._isParentUnknown;
            set
            {
                if (value != this._isParentUnknown)
                {
                    this._isParentUnknown = value;
                    this.OnPropertyChanged(nameof(IsParentUnknown));
                }
            }
        }
        /// <summary>
        /// Leaves every field at its initializer. Citation stays null, so SetControls cannot be
        /// used until UpdateCite has run.
        /// </summary>
        public CitationViewModel()
        {
        }
        /// <summary>
        /// Writes the backing fields directly, so these defaults raise no PropertyChanged; the
        /// values match the field initializers.
        /// </summary>
        public CitationViewModel(DocToolsCite cite)
        {
            this._previousCitationRefresh = true;
            this._citationRichTextRefresh = true;
            this._showShepardSignal = System.Windows.Visibility.Collapsed;
            this._showParentLink = System.Windows.Visibility.Collapsed;
            this._showChangeParentLink = System.Windows.Visibility.Collapsed;
            this._suggestionsForCitationRefresh = true;
            this._selectedSuggestionRefresh = true;
            this._isEnabled = true;
            this._isSuggestionEnabled = true;
            this._revertVisibility = System.Windows.Visibility.Collapsed;
            this._undoVisibility = System.Windows.Visibility.Collapsed;
            this._citationOriginalTextRefresh = true;
            this._isUseCurrentEnabled = true;
            this._isCheckCurrentResultEnabled = true;
            this._isParentCorrect = true;

            // A non-null cite goes through UpdateCite. A null cite is assigned through the
            // Citation setter, which only raises its notification. UpdateCite uses this
            // constructor for the parent, so parent view models are built recursively along
            // refers_to.
            if (cite != null)
                this.UpdateCite(cite);
            else
                Citation = cite;
        }

        /// <summary>
        /// Strips the &lt;b&gt;, &lt;i&gt;, &lt;u&gt; and &lt;added&gt; tags from markup, then
        /// passes the result through CorrectMarkUp. Each pass picks one tag kind by priority: bold,
        /// then italic, then underline, then added. It copies any text before the first such tag,
        /// unwraps the first tagged run and appends it; a bold pass also drops italic and underline
        /// tags from what it copies. Example: "&lt;i&gt;a&lt;/i&gt; &lt;b&gt;b&lt;/b&gt;" picks
        /// bold, copies "a " without its italics, unwraps "b" and yields "a b". A null or empty
        /// entry skips the loop.
        /// </summary>
        private string GetFormattedEntry(string entry)
        {
            string alteredEntry = string.Empty;
            try
            {
                string italicsBegin = "<i>";
                string italicsEnd = "</i>";
                string underLineBegin = "<u>";
                string underlineEnd = "</u>";
                string added = "<added>";
                string endAdded = "</added>";

                // Each pass either shortens entry, or re-queues the collected text with one tag
                // pair fewer, so the loop moves forward.
                while (entry != null && entry.Length > 0)
                {

                    string sboldItalicEntry;
                    string beginTag = string.Empty;
                    string endTag = string.Empty;

                    // The tag chosen here only decides which run is unwrapped in this pass. The
                    // fall-through to <added> also covers entries holding none of the four tags,
                    // which reach the else branch below and are appended whole.
                    if (entry.Contains("<b>"))
                    {
                        beginTag = "<b>";
                        endTag = "</b>";
                    }
                    else if (entry.Contains(italicsBegin))
                    {
                        beginTag = italicsBegin;
                        endTag = italicsEnd;
                    }
                    else if (entry.Contains(underLineBegin))
                    {
                        beginTag = underLineBegin;
                        endTag = underlineEnd;
                    }
                    else
                    {
                        beginTag = added;
                        endTag = endAdded;
                    }

                    if (entry.Contains(beginTag))
                    {
                        // Text before the chosen tag is moved to alteredEntry first, so after this
                        // block the tag sits at index 0 of entry.
                        if (entry.IndexOf(beginTag) != 0)
                        {
                            sboldItalicEntry = entry.Substring(0, entry.IndexOf(beginTag));
                            entry = entry.Remove(0, entry.IndexOf(beginTag));
                            if (beginTag.Contains("<b>"))
                            {
                                sboldItalicEntry = sboldItalicEntry.Replace(italicsBegin, string.Empty)
                                    .Replace(italicsEnd, string.Empty).Replace(underLineBegin, string.Empty).Replace(underlineEnd, string.Empty);
                            }
                            alteredEntry = alteredEntry + sboldItalicEntry;
                        }
                        // The begin tag is now at index 0, so the start is 0 and the length runs
                        // to the end of the first end tag. A begin tag without its end tag gives
                        // IndexOf -1, and the Remove of the end tag then throws. The catch logs
                        // it, and the text collected so far still goes through CorrectMarkUp.
                        sboldItalicEntry = entry.Substring(entry.IndexOf(beginTag), entry.IndexOf(endTag) + endTag.Length);
                        entry = entry.Remove(entry.IndexOf(beginTag), (entry.IndexOf(endTag) + endTag.Length));
                        // Drops the outer begin and end tags from the run, keeping everything
                        // between them.
                        sboldItalicEntry = sboldItalicEntry.Remove(sboldItalicEntry.IndexOf(beginTag), beginTag.Length);
                        sboldItalicEntry = sboldItalicEntry.Remove(sboldItalicEntry.IndexOf(endTag), endTag.Length);
                        if (beginTag.Contains("<b>"))
                        {
                            sboldItalicEntry = sboldItalicEntry.Replace(italicsBegin, string.Empty)
                                .Replace(italicsEnd, string.Empty).Replace(underLineBegin, string.Empty).Replace(underlineEnd, string.Empty);
                        }
                        alteredEntry = alteredEntry + sboldItalicEntry;
                        if (alteredEntry.Contains(italicsBegin) || alteredEntry.Contains(underLineBegin) || alteredEntry.Contains(added))
                        {
                            // Re-queues the text collected so far, the unwrapped run included, so
                            // lower-priority tags are removed in the next pass. Example:
                            // "<b><i>x</i></b>" loses its inner tags in the bold branch, but
                            // "<i><u>x</u></i>" needs a second pass to drop the underline.
                            entry = alteredEntry + entry;
                            alteredEntry = string.Empty;
                        }
                    }
                    else
                    {
                        // None of the four tags is left, so the rest is appended and the loop
                        // ends.
                        alteredEntry = alteredEntry + entry;
                        entry = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
            }
            // Runs even after a logged exception, on whatever was collected up to that point.
            alteredEntry = CommonFunctions.CorrectMarkUp(alteredEntry);
            return alteredEntry;
        }

        /// <summary>
        /// Fills every display property from cite in one pass, and must run before SetControls,
        /// which reads Citation. The reset steps for the parent flags, links and suggestion lists
        /// let the same view model be updated with a new cite. A null cite throws on the first
        /// line. Like any other exception here it is only logged: properties set before the failure
        /// keep their new values, and Processed is not set.
        /// </summary>
        public void UpdateCite(Dakota.AbstractDocLibrary.DocToolsCite cite, CheckCiteFormat checkCiteFormat = null)
        {
            try
            {
                // markupText is the tag-free form of cite.markup. It is compared against fullText
                // below to decide whether the markup matches this text.
                var markupText = GetFormattedEntry(cite.markup);

                this.Citation = cite;
                this.CitationText = cite.fullText;
                this.CitationRichText = cite.fullText;
                this.ButtonContent = TaskPaneResources.UseCurrentText;
                this.ModifiedCitationText = cite.fullText;
                // The signal is collapsed first, so a cite without a signal link clears any
                // earlier state.
                this.ShowShepardSignal = System.Windows.Visibility.Collapsed;
                if (!string.IsNullOrEmpty(cite.CiteShepSignalLink))
                {
                    this.ShowShepardSignal = System.Windows.Visibility.Visible;
                    string imageLocation = SignalList.GetImageLocation(cite.CiteShepSignal);
                    if (!string.IsNullOrWhiteSpace(imageLocation))
                    {
                        this.IconShepardSignal = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + imageLocation;
                    }
                    else this.IconShepardSignal = string.Empty;
                }
                else this.IconShepardSignal = string.Empty;

                // The rich text is derived from markup only when the tag-free markup is found
                // inside fullText; otherwise it stays as the plain fullText set above. Without
                // suggestions, the markup is used as it stands.
                if (!string.IsNullOrEmpty(markupText) && cite.fullText.Contains(markupText))
                {
                    if (cite.suggestions == null)
                    {
                        this.CitationRichText = cite.markup;
                    }
                    else
                    {
                        // Underline is the default emphasis, but italic replaces it whenever the
                        // markup has any <i>. A markup using both carries only italic and bold
                        // into the rich text.
                        string formatBegin = "<u>";
                        string formatEnd = "</u>";
                        if (cite.markup.Contains("<i>"))
                        {
                            formatBegin = "<i>";
                            formatEnd = "</i>";
                        }
                        if (cite.markup.Contains(formatBegin) || cite.markup.Contains("<b>"))
                        {
                            IEnumerable<XNode> nodes;
                            var splittedMarkup = cite.fullText;
                            var tempMarkup = CommonFunctions.CorrectString(cite.markup);
                            string xMLString = string.Empty;
                            List<string> textFormat = null;
                            // Adjacent runs such as "</u><u>" and "</b><b>" are merged before
                            // conversion, so a run split in two becomes one node and one
                            // replacement.
                            xMLString = CommonFunctions.ConvertToXml(tempMarkup.Replace(formatEnd+formatBegin, string.Empty).Replace("</b>"+"<b>", string.Empty));
                            if (!string.IsNullOrWhiteSpace(xMLString))
                            {
                                // The wrapper element gives the fragment a single root so it
                                // parses. Each top-level node is then a text run or a formatted
                                // element.
                                nodes = XElement.Parse("<converted>" + xMLString + "</converted>").Nodes();
                                textFormat = new List<string>();
                                foreach (XNode element in nodes)
                                {

                                    string currentElement = element.ToString();

                                    string alteredString = string.Empty;
                                    if (currentElement.Contains(formatBegin) ||
                                        currentElement.Contains("<b>"))
                                    {
                                        // Bold goes outside the other tag. A node holding both
                                        // gives "<b><i>" before the text and "</i></b>" after, so
                                        // the tags stay properly nested.
                                        string formattingBegin = (currentElement.Contains("<b>") ? "<b>" : string.Empty)
                                            + (currentElement.Contains(formatBegin) ? formatBegin : string.Empty);
                                        string formattingEnd = (currentElement.Contains(formatBegin) ? formatEnd : string.Empty)
                                            + (currentElement.Contains("<b>") ? "</b>" : string.Empty);
                                        alteredString = XElement.Parse(currentElement).Value;
                                        if (!string.IsNullOrWhiteSpace(alteredString))
                                        {
                                            // Each entry is "plain\0formatted"; cite text holds no
                                            // '\0', so the split below gives both parts whole.
                                            textFormat.Add(alteredString + "\0" + formattingBegin + alteredString + formattingEnd);
                                        }
                                    }
                                }
                            }
                            // Example: markup "<i>Alpha</i> v. Beta" yields the pair "Alpha" and
                            // "<i>Alpha</i>", which turns fullText "Alpha v. Beta, 1 X 2" into
                            // "<i>Alpha</i> v. Beta, 1 X 2". Replace acts on every occurrence. A
                            // pair is skipped when its formatted form is already present, so a run
                            // is not wrapped twice.
                            if (textFormat != null)
                            {
                                if (textFormat.Count > 0)
                                {
                                    foreach (string format in textFormat)
                                    {
                                        string replacingText = format.Split(new char[] { '\0' })[0];
                                        string replacedText = format.Split(new char[] { '\0' })[1];
                                        if (splittedMarkup.Contains(replacingText) && !splittedMarkup.Contains(replacedText))
                                            splittedMarkup = splittedMarkup.Replace(replacingText, replacedText);
                                    }
                                }
                            }
                            // With a single string argument, Join has nothing to separate, so the
                            // built text is assigned unchanged.
                            this.CitationRichText = String.Join(" ", splittedMarkup);
                        }
                    }
                }

                // The parent flags and links are reset before the refers_to check. CalculateStatus
                // only ever moves them one way, so a reused view model would otherwise keep an old
                // parent state.
                this.IsParentCorrect = true;

                this.IsParentCorrectable = false;
                this.IsParentUnknown = false;
                this.ShowParentLink = System.Windows.Visibility.Collapsed;
                this.ShowChangeParentLink = System.Windows.Visibility.Collapsed;

                // A real parent shows both links and gets its own view model, whose constructor
                // runs UpdateCite on the parent in turn.
                if (cite.refers_to != null)
                {
                    this.ShowParentLink = System.Windows.Visibility.Visible;
                    this.ShowChangeParentLink = System.Windows.Visibility.Visible;

                    this.ParentCitation = new CitationViewModel(cite.refers_to);
                }
                // Check if Short Form Citation
                else if (System.Text.RegularExpressions.Regex.IsMatch(cite.fullText, @"\bId\.", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    // The pattern needs a word boundary before "Id." and ignores case, so "See id.
                    // at 12" matches but "Ibid." does not. Such a cite has no parent, so only the
                    // change-parent link appears.
                    this.ShowChangeParentLink = System.Windows.Visibility.Visible;

                    // refers_to is null in this branch, so the parent view model wraps a null cite
                    // and has no Citation.
                    this.ParentCitation = new CitationViewModel(cite.refers_to);
                }

                if (cite.suggestions != null && cite.suggestions.Count > 0)
                {
                    this.SuggestionVisibility = System.Windows.Visibility.Visible;
                    // With a CheckCiteFormat, each suggestion is turned into a difference markup
                    // against fullText. Existing collections are cleared rather than replaced, so
                    // bound views keep the same instances.
                    if (checkCiteFormat != null)
                    {
                        if (this.SuggestionsForCitation == null)
                            this.SuggestionsForCitation = new ObservableCollection<string>();
                        else
                            this.SuggestionsForCitation.Clear();

                        if (this.SuggestionsForCite == null)
                            this.SuggestionsForCite = new ObservableCollection<string>();
                        else
                            this.SuggestionsForCite.Clear();

                        foreach (string suggestion in cite.suggestions)
                        {
                            // citeformat is the markup with every tag removed, then corrected; it
                            // does not depend on the suggestion. When a suggestion equals it, the
                            // difference is taken against cite.markup; otherwise against the
                            // suggestion text.
                            var citeformat = CommonFunctions.CorrectMarkUp(CiteSuggestionFormat(cite.markup));
                            var markUp = string.Empty;

                            if (citeformat.Equals(suggestion))
                            {
                                markUp = checkCiteFormat.MarkUpDifferences(cite.fullText, cite.markup);
                            }
                            else
                            {
                                markUp = checkCiteFormat.MarkUpDifferences(cite.fullText, suggestion);
                            }

                            this.SuggestionsForCitation.Add(markUp);
                            this.SuggestionsForCite.Add(markUp);
                        }
                        this.SelectedSuggestion = this.SuggestionsForCite.FirstOrDefault();
                    }
                    else
                    {
                        // Without a CheckCiteFormat, the raw suggestion strings are copied into
                        // two new collections.
                        this.SuggestionsForCitation = new ObservableCollection<string>(cite.suggestions);
                        this.SuggestionsForCite = new ObservableCollection<string>(cite.suggestions);
                        this.SelectedSuggestion = this.SuggestionsForCite.FirstOrDefault();
                    }
                }
                else
                {
                    // With no suggestions, the suggestion controls are disabled and hidden, and
                    // both lists become empty new collections rather than null.
                    this.IsSuggestionEnabled = false;
                    this.SuggestionVisibility = System.Windows.Visibility.Collapsed;
                    this.SuggestionsForCitation = new ObservableCollection<string>();
                    this.SuggestionsForCite = new ObservableCollection<string>();
                }

                // A default that CalculateStatus may overwrite for a confirmed unknown or
                // correctable parent.
                this.UseSuggestionIconIndicator = Images.RecognizedNoSuggestions;
                this.UseSuggestionIconToolTip = TaskPaneResources.RecognizedNoSuggestions;

                // CalculateStatus logs its own exceptions, so Processed is set once every step
                // before it has succeeded.
                this.CalculateStatus(cite);
                this.Processed = true;
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Removes the same four tag pairs as GetFormattedEntry, but by plain replacement with no
        /// pass logic. For example, "&lt;b&gt;&lt;i&gt;x&lt;/i&gt;&lt;/b&gt; y" becomes "x y".
        /// </summary>
        private string CiteSuggestionFormat(string Suggestion)
        {
            return Suggestion.Replace("<added>", string.Empty).Replace("</added>", string.Empty)
                .Replace("<b>", string.Empty).Replace("</b>", string.Empty)
                .Replace("<i>", string.Empty).Replace("</i>", string.Empty)
                .Replace("<u>", string.Empty).Replace("</u>", string.Empty);
        }
        /// <summary>
        /// Picks the status icon, its tooltip and the parent flags from the cite's own flags and
        /// from its refers_to chain. Precedence is ignored, then unknown or not understandable,
        /// then ambiguous or correctable, then correct. A cite matching none of these keeps its
        /// current icons.
        /// </summary>
        private void CalculateStatus(DocToolsCite cite)
        {
            try
            {
                bool parentIsCorrectable = false;
                bool parentIsUnknown = false;
                bool parentIsConfirmed = false;

                // The confirmed flags are cleared on every run; the other parent flags rely on the
                // reset in UpdateCite.
                this.IsParentCorrectableConfirmed = false;
                this.IsParentUnknownConfirmed = false;

                // A null cite only clears the icon and skips the snapshot at the end.
                if (cite == null)
                {
                    this.IconIndicator = string.Empty;
                }
                else
                {
                    if (cite.refers_to != null)
                    {
                        DocToolsCite parentCite = cite.refers_to;
                        // The walk stops at the first unknown or not understandable ancestor,
                        // which wins outright and supplies the confirmed state, even if a
                        // correctable ancestor came earlier. Otherwise it reaches the top of the
                        // chain, and only the nearest ambiguous or correctable ancestor supplies
                        // the confirmed state. Example: a confirmed correctable parent with an
                        // unconfirmed unknown grandparent ends with parentIsUnknown true and
                        // parentIsConfirmed false.
                        while (parentCite != null)
                        {
                            if (parentCite.isNotUnderstandable || parentCite.isUnknown)
                            {
                                parentIsCorrectable = false;
                                parentIsUnknown = true;
                                parentIsConfirmed = parentCite.isConfirmed;
                                break;
                            }
                            if (parentCite.isAmbiguous || parentCite.isCorrectable)
                            {
                                if (!parentIsCorrectable)
                                {
                                    parentIsConfirmed = parentCite.isConfirmed;
                                }
                                parentIsCorrectable = true;
                            }
                            parentCite = parentCite.refers_to;
                        }
                    }

                    // Ignored wins over every other flag, including a problem parent, and it
                    // empties both suggestion lists.
                    if (cite.isIgnored)
                    {
                        this.IconIndicator = Images.NotACitation;
                        this.IconIndicatorToolTip = TaskPaneResources.NotACitation;
                        this.NotACiteVisibility = System.Windows.Visibility.Collapsed;
                        this.RevertVisibility = System.Windows.Visibility.Visible;
                        this.SuggestionsForCitation = new ObservableCollection<string>();
                        this.SuggestionsForCite = new ObservableCollection<string>();
                    }
                    else if ((cite.isNotUnderstandable || cite.isUnknown) || parentIsUnknown)
                    {
                        this.IconIndicator = cite.isConfirmed ? Images.NotRecognizedUserConfirmed : Images.NotRecognized;
                        this.IconIndicatorToolTip = cite.isConfirmed ? TaskPaneResources.NotRecognizedUserConfirmed : TaskPaneResources.NotRecognized;
                        // An unconfirmed unknown parent marks the parent as not correct and leaves
                        // the use-current icon untouched. Otherwise the use-current icon becomes
                        // the confirmed variant, and a confirmed unknown parent also sets the
                        // suggestion icon to not recognized.
                        if (parentIsUnknown && !parentIsConfirmed)
                        {
                            IsParentCorrect = false;
                            IsParentUnknown = true;
                        }
                        else
                        {
                            if (parentIsUnknown && parentIsConfirmed)
                            {
                                IsParentUnknownConfirmed = true;
                                IsParentUnknown = true;
                                this.UseSuggestionIconIndicator = Images.NotRecognized;
                                this.UseSuggestionIconToolTip = TaskPaneResources.NotRecognized;
                            }
                            this.UseCurrentIconIndicator = Images.NotRecognizedUserConfirmed;
                            this.UseCurrentIconToolTip = TaskPaneResources.NotRecognizedUserConfirmed;
                        }
                    }
                    else if ((cite.isAmbiguous || cite.isCorrectable) || parentIsCorrectable)
                    {
                        this.IconIndicator = cite.isConfirmed ? Images.RecognizedWithSuggestionsUserConfirmed : Images.RecognizedWithSuggestions;
                        this.IconIndicatorToolTip = cite.isConfirmed ? TaskPaneResources.RecognizedWithSuggestionsUserConfirmed : TaskPaneResources.RecognizedWithSuggestions;
                        // Mirrors the unknown branch, using the correctable images and flags.
                        if (parentIsCorrectable && !parentIsConfirmed)
                        {
                            IsParentCorrect = false;
                            IsParentCorrectable = true;
                        }
                        else
                        {
                            if (parentIsCorrectable && parentIsConfirmed)
                            {
                                IsParentCorrectableConfirmed = true;
                                IsParentCorrectable = true;
                                this.UseSuggestionIconIndicator = Images.RecognizedWithSuggestions;
                                this.UseSuggestionIconToolTip = TaskPaneResources.RecognizedWithSuggestions;
                            }
                            this.UseCurrentIconIndicator = Images.RecognizedWithSuggestionsUserConfirmed;
                            this.UseCurrentIconToolTip = TaskPaneResources.RecognizedWithSuggestionsUserConfirmed;
                        }
                    }
                    else if (cite.isCorrect)
                    {
                        // Only a correct cite sets IsCorrect and IsSuggestionSelected here; the
                        // other branches leave them as they were.
                        this.IsCorrect = true;
                        this.IsSuggestionSelected = true;
                        this.IconIndicator = Images.RecognizedNoSuggestions;
                        this.IconIndicatorToolTip = TaskPaneResources.RecognizedNoSuggestions;
                        this.UseCurrentIconIndicator = Images.RecognizedNoSuggestions;
                        this.UseCurrentIconToolTip = TaskPaneResources.RecognizedNoSuggestions;
                    }
                    // The snapshot is taken for every non-null cite, even when no branch changed
                    // the use-current icon, so it may hold an earlier value or null.
                    this.OriginalUseCurrentIconIndicator = this.UseCurrentIconIndicator;
                    this.OriginalUseCurrentIconToolTip = this.UseCurrentIconToolTip;
                }
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Makes the row read-only and switches off each control flag. The use-current icon and
        /// tooltip are cleared, while their Original snapshots are kept.
        /// </summary>
        public void DisableAllControls()
        {
            this.IsEnabled = false;
            this.IsUseCurrentEnabled = false;
            this.IsSuggestionEnabled = false;
            this.IsBeginningEnabled = false;
            this.IsReadOnly = true;
            this.UseCurrentIconIndicator = null;
            this.UseCurrentIconToolTip = null;
        }

        /// <summary>
        /// Enabled shows the use-current text and icon; disabled shows the check-current text and
        /// hides the icon. The beginning control is off for an ignored cite or a parent that is not
        /// correct. Otherwise a changed text forces it off, because the expression yields !true,
        /// and only an unchanged text lets it follow isEnabled. Example: IsTextChanged true with
        /// isEnabled true gives false. Citation must be non-null, since its isIgnored flag is read.
        /// </summary>
        public void SetControls(bool isEnabled)
        {
            if (isEnabled)
            {
                this.ButtonContent = TaskPaneResources.UseCurrentText;
                this.UseCurrentIconVisibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.ButtonContent = TaskPaneResources.CheckCurrentText;
                this.UseCurrentIconVisibility = System.Windows.Visibility.Hidden;
            }

            //set Beginning too.....
            if (this.Citation.isIgnored || !this.IsParentCorrect)
                this.IsBeginningEnabled = false;
            else
                this.IsBeginningEnabled = this.IsTextChanged ? !this.IsTextChanged : isEnabled;
        }

        /// <summary>
        /// Swaps the text held in CitationOriginalText by check-box state, stashing text in private
        /// fields between calls. A checked call saves CitationOriginalText in EditedCitationText
        /// and then shows ModifiedCitationText, refreshed first from any stashed ChangedText and
        /// then ModifiedText. An unchecked call stashes ModifiedCitationText and restores
        /// EditedCitationText. If the first call is unchecked, EditedCitationText is still null,
        /// and null is restored.
        /// </summary>
        public void ChangeCitation(bool isChecked)
        {
            try
            {
                if (isChecked)
                {
                    this.EditedCitationText = CitationOriginalText;
                    if (!string.IsNullOrEmpty(_changedText))
                    {
                        ModifiedCitationText = _changedText;
                        _changedText = string.Empty;
                    }
                    // ModifiedText is applied after ChangedText, so it wins when both are set.
                    // Each stash is emptied once used, so it is not applied again.
                    if (!string.IsNullOrEmpty(_modifiedText))
                    {
                        ModifiedCitationText = _modifiedText;
                        _modifiedText = string.Empty;
                    }
                    // Goes through the CitationOriginalText setter, so added-tag markers in the
                    // modified text are rewritten as removed-tag markers.
                    CitationOriginalText = ModifiedCitationText;
                }
                else
                {
                    if (this.IsTextChanged)
                    {
                        _changedText = ModifiedCitationText;
                    }
                    if (this.IsCheckCurrentExecuted)
                    {
                        _originalText = ModifiedCitationText;
                    }
                    // Stored on every unchecked call, so the next checked call brings back the
                    // text shown now, unless that text is empty.
                    _modifiedText = ModifiedCitationText;
                    CitationOriginalText = EditedCitationText;
                }
            }
            catch
            {
                // The bare throw passes any exception to the caller with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Returns the plain text of a WPF FlowDocument, or an empty string for null. When the text
        /// ends with NewLineCharacter, Remove from its last index drops exactly that trailing
        /// occurrence, since the last occurrence is the one at the end.
        /// </summary>
        public string ReturnCompleteText(FlowDocument doc)
        {
            string completeText = string.Empty;
            if (doc != null)
            {
                TextRange tr = new TextRange(doc.ContentStart, doc.ContentEnd);
                completeText = tr.Text;
                if (completeText.EndsWith(TaskPaneResources.NewLineCharacter))
                    completeText = completeText.Remove(completeText.LastIndexOf(TaskPaneResources.NewLineCharacter));
            }
            return completeText;
        }

        /// <summary>
        /// Switches the row between the state after a suggestion was applied and the state where
        /// suggestions can be chosen. With undo, it records originalCite in PreviousCitation, shows
        /// the undo icon, and disables and hides the suggestions. Without undo, it hides undo,
        /// re-enables suggestions, and clears IsCorrect and IsSuggestionSelected. The second case
        /// sets both SuggestionVisibility and SuggestionsVisiblity, while the first sets only
        /// SuggestionsVisiblity.
        /// </summary>
        public void SetSuggestionStatus(string originalCite, bool isUndoApplicable)
        {
            if (isUndoApplicable)
            {
                this.PreviousCitation = originalCite;
                this.UndoVisibility = System.Windows.Visibility.Visible;
                this.IsSuggestionEnabled = false;

                this.UndoIconIndicator = Images.UndoRecognized;
                this.UndoIconToolTip = TaskPaneResources.UndoSuggestion;
                this.SuggestionsVisiblity = Visibility.Collapsed;
            }
            else
            {
                this.IsSuggestionSelected = false;
                this.UndoVisibility = System.Windows.Visibility.Collapsed;
                this.SuggestionVisibility = System.Windows.Visibility.Visible;
                this.IsCorrect = false;
                this.IsSuggestionEnabled = true;
                this.SuggestionsVisiblity = Visibility.Visible;
            }
        }
    }
}
