/*
 * Prepares the text for a delete message about one or several entries. PrepareDisplay strips
 * formatting tag markers from the raw entry text, stores the result in Caption or CaptionList,
 * then sets IsCitation. IsDelete can only be set from within the assembly and starts false.
 */
using System;
using System.Collections.ObjectModel;

namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    public class TOADeleteMessageViewModel : BaseViewModel
    {
        #region Fields
        /// <summary>
        /// Computed once for the type by the static constructor.
        /// </summary>
        private static bool _isInDesignMode;
        private string _caption;
        private ObservableCollection<string> _captionList;
        private bool _isCitation;
        private bool _isEntry;
        #endregion

        #region Constructors
        static TOADeleteMessageViewModel()
        {
            _isInDesignMode = BaseViewModel.IsInDesignMode();
        }

        /// <summary>
        /// TOADeleteMessageViewModel.
        /// </summary>
        public TOADeleteMessageViewModel()
        {
        }
        #endregion

        #region Properties
        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                _caption = value;
                OnPropertyChanged("Caption");
            }
        }

        public ObservableCollection<string> CaptionList
        {
            get
            {
                return _captionList;
            }
            set
            {
                _captionList = value;
                OnPropertyChanged("CaptionList");
            }
        }

        public bool IsCitation
        {
            get
            {
                return _isCitation;
            }
            set
            {
                _isCitation = value;
                OnPropertyChanged("IsCitation");
            }
        }

        public bool IsEntry
        {
            get
            {
                return _isEntry;
            }
            set
            {
                _isEntry = value;
                OnPropertyChanged("IsEntry");
            }
        }

        public bool IsDelete
        {
            get;
            internal set;
        }
        #endregion Properties

        #region PublicMethods
        /// <summary>
        /// Removes italic and underline markers only, unlike the list overload, which also removes
        /// bold markers. Every occurrence of each marker is removed; for example, an entry wrapped
        /// in italic begin and end markers comes out as its inner text. toaEntry must not be null,
        /// since Replace is called on it directly.
        /// </summary>
        public void PrepareDisplay(string toaEntry)
        {
            string caption = toaEntry.Replace(ConstantResources.ItalicTagBegin, string.Empty).Replace(ConstantResources.ItalicTagEnd, string.Empty).Replace(ConstantResources.UnderlineTagBegin, string.Empty).Replace(ConstantResources.UnderlineTagEnd, string.Empty);
            Caption = caption;
            IsCitation = true;
        }

        /// <summary>
        /// Creates CaptionList on first use and clears it afterwards, so a bound view keeps the
        /// same collection instance and never sees entries from an earlier call. Entries keep their
        /// order. An empty input leaves an empty list, but IsCitation is still set.
        /// </summary>
        public void PrepareDisplay(Collection<string> toaEntries)
        {
            if (CaptionList == null)
            {
                CaptionList = new ObservableCollection<string>();
            }
            else
            {
                CaptionList.Clear();
            }

            foreach (string toaEntry in toaEntries)
            {
                string caption = toaEntry.Replace(ConstantResources.ItalicTagBegin, string.Empty).Replace(ConstantResources.ItalicTagEnd, string.Empty).Replace(ConstantResources.UnderlineTagBegin, string.Empty).Replace(ConstantResources.UnderlineTagEnd, string.Empty).Replace(ConstantResources.BoldTagBegin, string.Empty).Replace(ConstantResources.BoldTagEnd, string.Empty);
                CaptionList.Add(caption);
            }

            IsCitation = true;
        }
        #endregion PublicMethods
    }
}
