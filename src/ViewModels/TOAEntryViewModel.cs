using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Telbeno.Zalsatia.Logger;
using System.Windows;

namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    /// <summary>
    /// TOA entry type for the TOA list view
    /// </summary>
    public class TOAEntryViewModel : BaseViewModel
    {
        #region Members

        /// <summary>
        /// Computed once per type by the static constructor, so every entry shares one design-mode
        /// answer for the life of the process.
        /// </summary>
        private static bool _isInDesignMode;
        private string _fullText;
        private string _headingText;
        private bool _isHeading;
        private ObservableCollection<string> _pageNumbers;
        private bool _isMoveUpEnabled;
        private bool _isMoveDownEnabled;
        private bool _chkMoveChecked;
        /// <summary>
        /// Starts true so a binding on FullTextRefresh sees a set flag before FullText is ever
        /// assigned.
        /// </summary>
        private bool _fullTextRefresh = true;

        #endregion

        #region Properties
        /// <summary>  
        /// Gets and sets the full text of the TOA entry.  
        /// </summary>  
        public string FullText
        {
            set
            {
                // Setting FullText also raises FullTextRefresh, so views bound to the flag re-read
                // it, though the flag's own value is left unchanged.
                this._fullText = value;
                this.OnPropertyChanged("FullText");
                this.OnPropertyChanged("FullTextRefresh");
            }
            get
            {
                return this._fullText;
            }
        }
        public bool FullTextRefresh
        {
            set
            {
                // Raises a change even when the value is unchanged, so toggling or re-setting it
                // can force a bound view to refresh.
                this._fullTextRefresh = value;
                this.OnPropertyChanged("FullTextRefresh");
            }
            get
            {
                return this._fullTextRefresh;
            }
        }
        /// <summary>  
        /// Gets and sets the heading text of the TOA entry.  
        /// </summary>  
        public string HeadingText
        {
            set
            {
                this._headingText = value;
                this.OnPropertyChanged("HeadingText");
            }
            get
            {
                return this._headingText;
            }
        }

        /// <summary>  
        /// Gets and sets if the TOA entry is a heading or not.  
        /// </summary>  
        public bool IsHeading
        {
            set
            {
                this._isHeading = value;
                this.OnPropertyChanged("IsHeading");
            }
            get
            {
                return this._isHeading;
            }
        }

        /// <summary>  
        /// Gets and sets the page numbers for the TOA entry.  
        /// </summary>  
        public ObservableCollection<string> PageNumbers
        {
            set
            {
                // Replaces the whole collection and raises a change; edits made inside the
                // collection are reported by the collection itself, not by this property.
                this._pageNumbers = value;
                this.OnPropertyChanged("PageNumbers");
            }
            get
            {
                return this._pageNumbers;
            }
        }
        /// <summary>  
        /// Gets and sets if the up arrow is to be shown or not.  
        /// </summary>  
        public bool IsMoveUpEnabled
        {
            set
            {
                // No bounds logic lives here, so whoever builds the list must clear this flag on
                // the first entry and IsMoveDownEnabled on the last.
                this._isMoveUpEnabled = value;
                this.OnPropertyChanged("IsMoveUpEnabled");
            }
            get
            {
                return this._isMoveUpEnabled;
            }
        }
        /// <summary>  
        /// Gets and sets if the down arrow is to be shown or not.  
        /// </summary>  
        public bool IsMoveDownEnabled
        {
            set
            {
                this._isMoveDownEnabled = value;
                this.OnPropertyChanged("IsMoveDownEnabled");
            }
            get
            {
                return this._isMoveDownEnabled;
            }
        }
        /// <summary>  
        /// Gets or sets if the check box is checked or not.  
        /// </summary>  
        public bool ChkMoveChecked
        {
            set
            {
                this._chkMoveChecked = value;
                this.OnPropertyChanged("ChkMoveChecked");
            }
            get
            {
                return this._chkMoveChecked;
            }
        }
        #endregion

        #region Constructors

        /// <summary>  
        /// Static Constructor for the TOAEntryViewModel class  
        /// </summary>  
        static TOAEntryViewModel()
        {
            // Runs before the first instance is created, so the flag is already set inside any
            // instance constructor.
            _isInDesignMode = IsInDesignMode();
        }
        /// <summary>  
        /// Constructor for the TOAEntryViewModel class  
        /// </summary>  
        public TOAEntryViewModel() { }
        #endregion
    }
}
