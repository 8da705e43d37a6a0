/*
 * Holds one navigation item: an action type, its text, its start and end positions and the Word
 * range it covers. Each setter stores the value and then raises OnPropertyChanged with the
 * property's name, so bound views refresh. WRManager matches the Word selection against Entry, End
 * and Start.
 */
namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    public class WRNavigationEntry : BaseViewModel
    {
        private string _actionType;
        private string _entry;
        private int _start;
        private int _end;
        private Microsoft.Office.Interop.Word.Range _textrange;

        public string ActionType
        {
            get { return _actionType; }
            set
            {
                _actionType = value;
                OnPropertyChanged(nameof(ActionType));
            }
        }

        public string Entry
        {
            get { return _entry; }
            set
            {
                _entry = value;
                OnPropertyChanged(nameof(Entry));
            }
        }

        public int Start
        {
            get { return _start; }
            set
            {
                _start = value;
                OnPropertyChanged(nameof(Start));
            }
        }

        public int End
        {
            get { return _end; }
            set
            {
                _end = value;
                OnPropertyChanged(nameof(End));
            }
        }

        public Microsoft.Office.Interop.Word.Range TextRange
        {
            get { return _textrange; }
            set
            {
                _textrange = value;
                OnPropertyChanged(nameof(TextRange));
            }
        }

        /// <summary>
        /// Assigns through the properties rather than the fields, so each of the five values raises
        /// its change notification during construction; the values are stored as given.
        /// </summary>
        public WRNavigationEntry(string actiontype, string entry, int start, int end, Microsoft.Office.Interop.Word.Range textrange)
        {
            ActionType = actiontype;
            Entry = entry;
            Start = start;
            End = end;
            TextRange = textrange;
        }
    }
}
