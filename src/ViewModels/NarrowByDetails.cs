/*
 * Holds display data for one indicator entry as bindable properties. Each setter raises a change
 * notification under the property's own name so a bound view refreshes; the class has no logic of
 * its own.
 */
namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    public class NarrowByDetails : BaseViewModel
    {
        /// <summary>
        /// String fields start empty rather than null, so bindings read empty text before the first
        /// assignment; the two int fields start at zero.
        /// </summary>
        private string _citationIndicator = string.Empty;
        private string _citationIndicatorDetail = string.Empty;
        private string _imagePath = string.Empty;
        private int _citationIndex;
        private int _signal;

        public string CitationIndicator
        {
            get { return _citationIndicator; }
            set
            {
                _citationIndicator = value;
                OnPropertyChanged("CitationIndicator");
            }
        }

        public string CitationIndicatorDetail
        {
            get { return _citationIndicatorDetail; }
            set
            {
                _citationIndicatorDetail = value;
                OnPropertyChanged("CitationIndicatorDetail");
            }
        }

        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;
                OnPropertyChanged("ImagePath");
            }
        }

        public int CitationIndex
        {
            get { return _citationIndex; }
            set
            {
                _citationIndex = value;
                OnPropertyChanged("CitationIndex");
            }
        }

        public int Signal
        {
            get { return _signal; }
            set
            {
                _signal = value;
                OnPropertyChanged("Signal");
            }
        }
    }
}
