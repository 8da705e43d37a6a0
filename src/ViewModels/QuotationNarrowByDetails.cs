using System.Windows;

namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    /// <summary>
    /// Indicates whether DQP items are opened from Narrow by or Citations details
    /// </summary>
    public class QuotationNarrowByDetails : BaseViewModel
    {

        #region Properties  

        /// <summary>
        /// Text fields start empty, not null, so bound text shows blank before any value is
        /// assigned.
        /// </summary>
        private string _quotationIndicator = string.Empty;
        private string _quotationIndicatorDetail = string.Empty;
        private string _imagePath = string.Empty;
        /// <summary>
        /// Both numeric fields start at 0 until assigned; what each number means is decided by the
        /// code that sets and reads them.
        /// </summary>
        private int _quotationTypeIndex;
        private int _signal;

        /// <summary>  
        /// Gets and sets the indicator.  
        /// </summary>  
        public string QuotationIndicator
        {
            get
            {
                return this._quotationIndicator;
            }
            set
            {
                // Every set raises a change, even with the same value, so bound views always
                // re-read it.
                this._quotationIndicator = value;
                this.OnPropertyChanged("QuotationIndicator");
            }
        }

        /// <summary>  
        /// Gets and sets the indicator detail.  
        /// </summary>  
        public string QuotationIndicatorDetail
        {
            get
            {
                return this._quotationIndicatorDetail;
            }
            set
            {
                this._quotationIndicatorDetail = value;
                this.OnPropertyChanged("QuotationIndicatorDetail");
            }
        }
        /// <summary>  
        /// Gets and sets the Image path.  
        /// </summary>  
        public string ImagePath
        {
            set
            {
                this._imagePath = value;
                this.OnPropertyChanged("ImagePath");
            }
            get
            {
                return this._imagePath;
            }
        }
        /// <summary>  
        /// Gets and sets the Quotation type.  
        /// </summary>  
        public int QuotationTypeIndex
        {
            set
            {
                this._quotationTypeIndex = value;
                this.OnPropertyChanged("QuotationTypeIndex");
            }
            get
            {
                return this._quotationTypeIndex;
            }
        }
        /// <summary>  
        /// Gets and sets the Quotation Signal.  
        /// </summary>  
        public int Signal
        {
            set
            {
                this._signal = value;
                this.OnPropertyChanged("Signal");
            }
            get
            {
                return this._signal;
            }
        }
        #endregion
    }
}
