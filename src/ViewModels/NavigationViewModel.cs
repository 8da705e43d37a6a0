/*
 * Builds the list of rake suggestions found in a Word document and lets the pane step through
 * them. Populate enumerates suggestions through WRManager.Kernel, counts inserted and deleted
 * ones, picks a default or selection-based entry and registers this instance as
 * WRManager.Current.NavigationModel. Setting CurrentEntry moves the Word selection to that
 * suggestion, first re-finding its text when the stored range no longer holds it; PrevEntry
 * narrows that search. InvalidateRakebuttons repopulates after an action and, once nothing is
 * left, resets the ribbon and removes the task pane.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.TaskPaneManager;
using Microsoft.Office.Interop.Word;
using WordRake.Core;
using WordRake.Core.Windows;

namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    public class NavigationViewModel : BaseViewModel
    {
        #region Fields
        private static bool _isInDesignMode;

        /// <summary>
        /// Read by InvalidateRakebuttons, while CorrectSelectionRange reads the separate Doc
        /// property; both must be assigned for the two paths to work on the same document.
        /// </summary>
        public Document doc;
        /// <summary>
        /// Entry selected last by SetSelection; CorrectSelectionRange starts its search where it
        /// ended.
        /// </summary>
        private WRNavigationEntry PrevEntry;
        private ObservableCollection<WRNavigationEntry> _wRMatches;
        private WRNavigationEntry _currentEntry;
        private Visibility _insertVisibility;
        private Visibility _deleteVisibility;
        private int _insertionCount;
        private int _deletionCount;
        private string _totalCount;
        private Document _doc;
        private IOfficeWindow _officeWindow;
        /// <summary>
        /// Entry matching the user's position in the document. It is set by
        /// SetDocumentSelectionNavigationEntry and used by RakeUpdateSuggestionsList to find the
        /// entry to remove.
        /// </summary>
        private WRNavigationEntry _documentSelectionWRNavigationEntry;
        #endregion

        #region Constructors
        /// <summary>
        /// The design-mode check runs once for the type, not per instance.
        /// </summary>
        static NavigationViewModel()
        {
            _isInDesignMode = BaseViewModel.IsInDesignMode();
        }

        /// <summary>
        /// Initializes a new instance of the NavigationViewModel class.
        /// </summary>
        public NavigationViewModel()
        {
            _wRMatches = new ObservableCollection<WRNavigationEntry>();

            AcceptSuggestionCommand = new AcceptSuggestion(this);
            AcceptAndNextSuggestionCommand = new AcceptAndNextSuggestion(this);
            RejectAndNextSuggestionCommand = new RejectAndNextSuggestion(this);
            RejectSuggestionCommand = new RejectSuggestion(this);
            RejectAllSuggestionCommand = new RejectAllSuggestion(this);
        }
        #endregion


        #region EventHandlers
        public ICommand AcceptSuggestionCommand { get; set; }

        public ICommand AcceptAndNextSuggestionCommand { get; set; }

        public ICommand RejectAndNextSuggestionCommand { get; set; }

        public ICommand RejectSuggestionCommand { get; set; }

        public ICommand RejectAllSuggestionCommand { get; set; }
        #endregion EventHandlers

        #region Properties
        public ObservableCollection<WRNavigationEntry> WRMatches
        {
            get
            {
                return _wRMatches;
            }
        }

        public WRNavigationEntry CurrentEntry
        {
            get
            {
                return _currentEntry;
            }

            // Assigning null skips the selection move but still raises the notification; any other
            // value selects its range in Word before notifying.
            set
            {
                _currentEntry = value;

                if (_currentEntry != null)
                {
                    SetSelection();
                }

                OnPropertyChanged("CurrentEntry");
            }
        }

        public Visibility InsertVisibility
        {
            get { return _insertVisibility; }

            set
            {
                _insertVisibility = value;
                OnPropertyChanged("InsertVisibility");
            }
        }

        public Visibility DeleteVisibility
        {
            get { return _deleteVisibility; }

            set
            {
                _deleteVisibility = value;
                OnPropertyChanged("DeleteVisibility");
            }
        }

        public int InsertionCount
        {
            get
            {
                return _insertionCount;
            }
            set
            {
                _insertionCount = value;

                OnPropertyChanged("InsertionCount");
            }
        }

        public int DeletionCount
        {
            get
            {
                return _deletionCount;
            }
            set
            {
                _deletionCount = value;

                OnPropertyChanged("DeletionCount");
            }
        }

        public string TotalCount
        {
            get
            {
                return _totalCount;
            }
            set
            {
                _totalCount = value;

                OnPropertyChanged("TotalCount");
            }
        }

        public Document Doc
        {
            get
            {
                return _doc;
            }

            set
            {
                _doc = value;

                OnPropertyChanged("Doc");
            }
        }

        public IOfficeWindow OfficeWindow
        {
            get
            {
                return _officeWindow;
            }

            set
            {
                _officeWindow = value;

                OnPropertyChanged("OfficeWindow");
            }
        }

        public WRNavigationEntry DocumentSelectionWRNavigationEntry
        {
            get
            {
                return _documentSelectionWRNavigationEntry;
            }

            set
            {
                _documentSelectionWRNavigationEntry = value;

                OnPropertyChanged("DocumentSelectionWRNavigationEntry");
            }
        }

        private bool _isSuggestionListRepopulationNeeded = true;
        public bool IsSuggestionListRepopulationNeeded
        {
            get
            {
                return _isSuggestionListRepopulationNeeded;
            }
            set
            {
                _isSuggestionListRepopulationNeeded = value;

                OnPropertyChanged("IsSuggestionListRepopulationNeeded");
            }
        }

        #endregion

        #region PublicMethods
        /// <summary>
        /// Each suggestion's action type is stored as its string form, and the counts compare
        /// against those strings, so types other than Suggested and Deleted are listed but not
        /// counted. Example: 3 suggested and 2 deleted give TotalCount "5 suggestions"; none give
        /// "0 suggestions".
        /// </summary>
        public void Populate(Document document)
        {
            WRMatches.Clear();
            foreach (var s in SuggestionEnumerator.ForDocument(WRManager.Kernel, document))
            {
                WRMatches.Add(new WRNavigationEntry(Convert.ToString(s.ActionType), s.Range.Text, s.Range.Start, s.Range.End, s.Range));
            }
            // Must run after the list is refilled, since it reads WRMatches.
            SetDocumentSelectionNavigationEntry(document);
            InsertionCount = WRMatches.Count(a => a.ActionType == Convert.ToString(ActionType.Suggested));
            DeletionCount = WRMatches.Count(a => a.ActionType == Convert.ToString(ActionType.Deleted));
            int count = InsertionCount + DeletionCount;

            if (count > 0)
            {
                TotalCount = Convert.ToString(count) + " suggestions";
            }
            else
            {
                TotalCount = "0 suggestions";
            }

            // Registers this instance globally; InvalidateRakebuttons checks that registration's
            // list after repopulating.
            WRManager.Current.NavigationModel = this;
        }

        /// <summary>
        /// Leaves the entry unchanged when the list is empty, or when an entry already exists and
        /// the selection text is empty.
        /// </summary>
        private void SetDocumentSelectionNavigationEntry(Document document)
        {
            // This means that this the 1st population and hence need to set the default selection
            if (DocumentSelectionWRNavigationEntry == null && WRMatches.Count > 0)
            {
                // A new entry built from the first match's values, not the same object as
                // WRMatches[0].
                DocumentSelectionWRNavigationEntry = new WRNavigationEntry(WRMatches[0].ActionType, WRMatches[0].Entry, WRMatches[0].Start, WRMatches[0].End, WRMatches[0].TextRange);
            }
            else if (WRMatches.Count > 0 && !document.Application.Selection.Text.Equals(string.Empty))
            {
                // Prefers a match with the same text that starts at or after the selection start,
                // then falls back to the first match ending at or after it; both can yield null.
                DocumentSelectionWRNavigationEntry =
                        (from match in WRMatches
                         where match.Entry.Equals(document.Application.Selection.Text) && match.Start >= document.Application.Selection.Range.Start
                         select match).FirstOrDefault();

                if (DocumentSelectionWRNavigationEntry == null)
                {
                    DocumentSelectionWRNavigationEntry = (from nvEntry in WRMatches
                                                          where nvEntry.End >= document.Application.Selection.Range.Start
                                                          select nvEntry).FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Chooses what to drop from the list. With a current entry and one match, it drops that
        /// entry; with a current entry and more matches, the document-selection entry. Without a
        /// current entry, it drops the first match equal to the document-selection entry in start,
        /// end, text and action type, ignoring case for the action type. When none of these
        /// applies, it only clears the repopulation flag.
        /// </summary>
        private void RakeUpdateSuggestionsList(Document document)
        {
            // Last selection is being processed
            if (CurrentEntry != null && WRMatches.Count == 1)
            {
                WRMatches.Remove(CurrentEntry);
            }
            else if (CurrentEntry != null)
            {
                WRMatches.Remove(DocumentSelectionWRNavigationEntry);
            }
            else if (WRMatches.Count > 0 && document.Application.Selection != null && DocumentSelectionWRNavigationEntry != null)
            {
                var entry = (from match in WRMatches
                             where match.Start.Equals(DocumentSelectionWRNavigationEntry.Start)
                                && match.End.Equals(DocumentSelectionWRNavigationEntry.End)
                                && match.Entry.Equals(DocumentSelectionWRNavigationEntry.Entry)
                                && match.ActionType.Equals(DocumentSelectionWRNavigationEntry.ActionType, StringComparison.OrdinalIgnoreCase)
                             select match).FirstOrDefault();
                if (entry != null)
                {
                    WRMatches.Remove(entry);
                }
            }
            else if (IsSuggestionListRepopulationNeeded)
            {
                IsSuggestionListRepopulationNeeded = false;
            }
        }

        public void InvalidateRakebuttons(DocumentWrapper wrapper)
        {
            // The list is rebuilt from the document's suggestions, so the entry just acted on is gone.
            Populate(doc);
            // Only when the repopulated list is empty, the window's rake-clicked flag is cleared,
            // three ribbon controls are invalidated by id and the pane is removed through the
            // wrapper. With suggestions left, only the list changes.
            if (WRManager.Current.NavigationModel != null && WRManager.Current.NavigationModel.WRMatches.Count <= 0)
            {
                OfficeWindowManager.Current.HaveOfficeWindow(doc).IsWordRakeClicked = false;
                OfficeWindowManager.Current.Ribbon.Invalidate("btnwordRake");
                OfficeWindowManager.Current.Ribbon.Invalidate("sbAccept");
                OfficeWindowManager.Current.Ribbon.Invalidate("sbRejectNext");
                wrapper.RemoveTaskPane();
            }
        }

        /// <summary>
        /// CurrentEntry must not be null; the setter guarantees this. The stored range counts as
        /// stale when its text is null, differs from the entry text, or has no strikethrough
        /// (Font.StrikeThrough of 0); a stale range is re-found before being selected.
        /// </summary>
        public void SetSelection()
        {
            if (CurrentEntry.TextRange.Text == null
                || !CurrentEntry.TextRange.Text.Equals(CurrentEntry.Entry)
                || CurrentEntry.TextRange.Font.StrikeThrough == 0)
            {
                CorrectSelectionRange();
            }

            CurrentEntry.TextRange.Select();
            PrevEntry = CurrentEntry;
        }

        /// <summary>
        /// Searches for the entry text in a window that ends at the entry's end, or at the document
        /// end when the entry reaches it. The window starts at the previous entry's end unless that
        /// lies after the current entry, in which case it starts at 0. Example: previous end 120,
        /// current end 200 and content end 500 give range 120 to 200; previous end 300 gives 0 to
        /// 200.
        /// </summary>
        private void CorrectSelectionRange()
        {
            object findText = CurrentEntry.Entry;
            object unmatchedType = null;
            Range suggestionRange = null;
            if (CurrentEntry.End < Doc.Content.End)
            {
                if (PrevEntry == null)
                {
                    suggestionRange = Doc.Range(0, CurrentEntry.End);
                }
                else if (PrevEntry.End > CurrentEntry.End)
                {
                    suggestionRange = Doc.Range(0, CurrentEntry.End);
                }
                else
                {
                    suggestionRange = Doc.Range(PrevEntry.End, CurrentEntry.End);
                }
            }
            else
            {
                if (PrevEntry == null)
                {
                    suggestionRange = Doc.Range(0, Doc.Content.End);
                }
                else if (PrevEntry.End > CurrentEntry.End)
                {
                    suggestionRange = Doc.Range(0, Doc.Content.End);
                }
                else
                {
                    suggestionRange = Doc.Range(PrevEntry.End, Doc.Content.End);
                }
            }

            // Only the find text is given; every other argument is the same null object. On a
            // match, Word narrows suggestionRange to the found text, which becomes the entry's
            // range. With no match, the old range is kept and still selected.
            if (suggestionRange.Find.Execute(
                        ref findText,
                        ref unmatchedType,
                        ref unmatchedType,
                        ref unmatchedType,
                        ref unmatchedType,
                        ref unmatchedType,
                        ref unmatchedType,
                        ref unmatchedType,
                        ref unmatchedType,
                        ref unmatchedType,
                        ref unmatchedType,
                        ref unmatchedType,
                        ref unmatchedType,
                        ref unmatchedType,
                        ref unmatchedType))
            {
                CurrentEntry.TextRange = suggestionRange;
            }
        }
        #endregion
    }
}
