/*
 * Supplies one shared WPF RoutedCommand for each task-pane action, so the page elements that raise
 * an action and the controls that handle it refer to the same object. Each public property creates
 * its command on the first read and stores it in the matching static field, and once that field is
 * set every read returns the stored instance. A routed command holds no logic or data of its own.
 * When an element executes one, WPF routes the request up the element tree until it finds a
 * CommandBinding registered for that exact instance.
 */
using System.Windows.Input;

namespace Telbeno.Zalsatia.TaskPane
{
    /// <summary>
    /// Crossover commands from pages
    /// </summary>
    public static class TaskPaneCommands
    {
        #region Private Fields

        /// <summary>
        /// The backing fields start as null and are filled lazily by their properties. Inside this
        /// class they are read only through those properties, so callers never see a null command.
        /// </summary>
        static RoutedCommand _useCurrent;
        static RoutedCommand _notACitation;
        static RoutedCommand _notAQuotation;
        static RoutedCommand _useSuggestion;
        static RoutedCommand _undoCite;
        static RoutedCommand _getSuggestedDocument;
        static RoutedCommand _searchTelbeno;
        static RoutedCommand _changeParent;
        static RoutedCommand _autoCorrect;
        static RoutedCommand _useCurrentAll;
        static RoutedCommand _checkParent;
        static RoutedCommand _submitChangeParent;
        static RoutedCommand _moveTOAEntry;
        static RoutedCommand _deleteTOAEntry;
        static RoutedCommand _moveUp;
        static RoutedCommand _moveDown;
        static RoutedCommand _cancel;
        static RoutedCommand _addCitation;
        static RoutedCommand _refreshReport;
        static RoutedCommand _moveCitations;
        static RoutedCommand _formatOptions;
        static RoutedCommand _addHeading;
        static RoutedCommand _insertToa;
        static RoutedCommand _changeBeginEndPointCitation;
        static RoutedCommand _changeBeginEndPointCitationSubmit;
        static RoutedCommand _changeBeginEndPointShowMoreText;
        static RoutedCommand _revertToCitation;
        static RoutedCommand _changePinPointPage;
        static RoutedCommand _citationSubmit;
        static RoutedCommand _getShepardsReport;
        static RoutedCommand _addCategory;
        static RoutedCommand _manageCitation;
        /// <summary>
        /// Backs the DeleteCitations property even though the field name is singular.
        /// </summary>
        static RoutedCommand _deleteCitation;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Every property below uses the same getter: a null check on the backing field, a one-time
        /// creation, then a return of the stored object.
        /// </summary>
        public static RoutedCommand UseCurrent
        {
            // For a button or menu item bound to this command, WPF asks along the route whether it
            // can execute. With no matching CommandBinding above that element the answer is false,
            // so the element is shown disabled.
            get
            {
                // This null check keeps one command per process. Without it each read would return
                // a new RoutedCommand, and a CommandBinding registered for one read would never
                // match an element that executed another.
                if (_useCurrent == null)
                {
                    // The parameterless constructor gives the command no owner type and no input
                    // gestures, so any keyboard shortcut has to be attached where the command is
                    // used.
                    _useCurrent = new RoutedCommand();
                }
                // Both the source that executes the command and the handler's CommandBinding
                // compare against this instance, so reading the property in either place yields
                // the same object.
                return _useCurrent;
            }
        }

        public static RoutedCommand NotACitation
        {
            get
            {
                if (_notACitation == null)
                {
                    _notACitation = new RoutedCommand();
                }
                return _notACitation;
            }
        }

        public static RoutedCommand NotAQuotation
        {
            get
            {
                if (_notAQuotation == null)
                {
                    _notAQuotation = new RoutedCommand();
                }
                return _notAQuotation;
            }
        }

        public static RoutedCommand UseSuggestion
        {
            get
            {
                if (_useSuggestion == null)
                {
                    _useSuggestion = new RoutedCommand();
                }
                return _useSuggestion;
            }
        }

        public static RoutedCommand UndoCite
        {
            get
            {
                if (_undoCite == null)
                {
                    _undoCite = new RoutedCommand();
                }
                return _undoCite;
            }
        }

        public static RoutedCommand GetSuggestedDocument
        {
            get
            {
                if (_getSuggestedDocument == null)
                {
                    _getSuggestedDocument = new RoutedCommand();
                }
                return _getSuggestedDocument;
            }
        }

        public static RoutedCommand SearchTelbeno
        {
            get
            {
                if (_searchTelbeno == null)
                {
                    _searchTelbeno = new RoutedCommand();
                }
                return _searchTelbeno;
            }
        }

        /// <summary>
        /// ChangeParent, CheckParent and SubmitChangeParent are three separate instances. A binding
        /// for one does not receive executions of the others, because routing matches by instance
        /// and not by name.
        /// </summary>
        public static RoutedCommand ChangeParent
        {
            get
            {
                if (_changeParent == null)
                {
                    _changeParent = new RoutedCommand();
                }
                return _changeParent;
            }
        }

        public static RoutedCommand AutoCorrect
        {
            get
            {
                if (_autoCorrect == null)
                {
                    _autoCorrect = new RoutedCommand();
                }
                return _autoCorrect;
            }
        }

        public static RoutedCommand UseCurrentAll
        {
            get
            {
                if (_useCurrentAll == null)
                {
                    _useCurrentAll = new RoutedCommand();
                }
                return _useCurrentAll;
            }
        }

        public static RoutedCommand CheckParent
        {
            get
            {
                if (_checkParent == null)
                {
                    _checkParent = new RoutedCommand();
                }
                return _checkParent;
            }
        }

        /// <summary>
        /// Because this submit step is a separate command from ChangeParent, a page can handle
        /// opening a change and confirming it in different places.
        /// </summary>
        public static RoutedCommand SubmitChangeParent
        {
            get
            {
                if (_submitChangeParent == null)
                {
                    _submitChangeParent = new RoutedCommand();
                }
                return _submitChangeParent;
            }
        }

        /// <summary>
        /// Which entry to move or delete cannot travel inside the command, since it holds no data.
        /// The executing element has to pass that as the command parameter, which reaches the
        /// handler in the event arguments.
        /// </summary>
        public static RoutedCommand MoveTOAEntry
        {
            get
            {
                if (_moveTOAEntry == null)
                {
                    _moveTOAEntry = new RoutedCommand();
                }
                return _moveTOAEntry;
            }
        }

        public static RoutedCommand DeleteTOAEntry
        {
            get
            {
                if (_deleteTOAEntry == null)
                {
                    _deleteTOAEntry = new RoutedCommand();
                }
                return _deleteTOAEntry;
            }
        }

        /// <summary>
        /// MoveUp and MoveDown are independent instances. Hiding or disabling one through its
        /// CanExecute handler does not affect the other.
        /// </summary>
        public static RoutedCommand MoveUp
        {
            get
            {
                if (_moveUp == null)
                {
                    _moveUp = new RoutedCommand();
                }
                return _moveUp;
            }
        }

        public static RoutedCommand MoveDown
        {
            get
            {
                if (_moveDown == null)
                {
                    _moveDown = new RoutedCommand();
                }
                return _moveDown;
            }
        }

        /// <summary>
        /// This Cancel belongs to the task pane and is not any of WPF's built-in commands. A
        /// binding for a built-in command will not catch it.
        /// </summary>
        public static RoutedCommand Cancel
        {
            get
            {
                if (_cancel == null)
                {
                    _cancel = new RoutedCommand();
                }
                return _cancel;
            }
        }

        /// <summary>
        /// Like every command here, AddCitation only starts a route. Whatever adds the citation
        /// runs in the handler of the CommandBinding that the route reaches first.
        /// </summary>
        public static RoutedCommand AddCitation
        {
            get
            {
                if (_addCitation == null)
                {
                    _addCitation = new RoutedCommand();
                }
                return _addCitation;
            }
        }

        public static RoutedCommand RefreshReport
        {
            get
            {
                if (_refreshReport == null)
                {
                    _refreshReport = new RoutedCommand();
                }
                return _refreshReport;
            }
        }

        /// <summary>
        /// MoveCitations is separate from MoveTOAEntry, so a handler for one has no effect on
        /// executions of the other.
        /// </summary>
        public static RoutedCommand MoveCitations
        {
            get
            {
                if (_moveCitations == null)
                {
                    _moveCitations = new RoutedCommand();
                }
                return _moveCitations;
            }
        }

        public static RoutedCommand FormatOptions
        {
            get
            {
                if (_formatOptions == null)
                {
                    _formatOptions = new RoutedCommand();
                }
                return _formatOptions;
            }
        }

        public static RoutedCommand AddHeading
        {
            get
            {
                if (_addHeading == null)
                {
                    _addHeading = new RoutedCommand();
                }
                return _addHeading;
            }
        }

        public static RoutedCommand InsertToa
        {
            get
            {
                if (_insertToa == null)
                {
                    _insertToa = new RoutedCommand();
                }
                return _insertToa;
            }
        }

        /// <summary>
        /// To load ChangeCitationBeginEndPointControl
        /// </summary>
        public static RoutedCommand ChangeBeginEndPointCitation
        {
            // The summary describes loading a control, but the command itself loads nothing. The
            // load happens only if an ancestor of the executing element binds this instance.
            get
            {
                if (_changeBeginEndPointCitation == null)
                {
                    _changeBeginEndPointCitation = new RoutedCommand();
                }
                return _changeBeginEndPointCitation;
            }
        }

        /// <summary>
        /// To raise event when submit button clicked in ChangeCitationBeginEndPointControl
        /// </summary>
        public static RoutedCommand ChangeBeginEndPointCitationSubmit
        {
            // The three begin/end point commands are distinct instances. The control can raise the
            // submit and show-more-text actions without triggering the loading command.
            get
            {
                if (_changeBeginEndPointCitationSubmit == null)
                {
                    _changeBeginEndPointCitationSubmit = new RoutedCommand();
                }
                return _changeBeginEndPointCitationSubmit;
            }
        }

        /// <summary>
        /// To raise event when show more text button clicked in ChangeCitationBeginEndPointControl
        /// </summary>
        public static RoutedCommand ChangeBeginEndPointShowMoreText
        {
            get
            {
                if (_changeBeginEndPointShowMoreText == null)
                {
                    _changeBeginEndPointShowMoreText = new RoutedCommand();
                }
                return _changeBeginEndPointShowMoreText;
            }
        }

        /// <summary>
        /// Executing RevertToCitation from an element with no matching binding above it does
        /// nothing. WPF raises no error in that case.
        /// </summary>
        public static RoutedCommand RevertToCitation
        {
            get
            {
                if (_revertToCitation == null)
                {
                    _revertToCitation = new RoutedCommand();
                }
                return _revertToCitation;
            }
        }

        /// <summary>
        /// To initiate the state where an enter pinpoint page is diplayed to update citation with pinpoint
        /// </summary>
        public static RoutedCommand ChangePinPointPage
        {
            // The summary describes entering a state, but this command holds none. Any page state
            // is kept by whichever handler receives it.
            get
            {
                if (_changePinPointPage == null)
                {
                    _changePinPointPage = new RoutedCommand();
                }
                return _changePinPointPage;
            }
        }

        /// <summary>
        /// To handle response from UI to Citation Validation Page
        /// </summary>
        public static RoutedCommand CitationSubmit
        {
            // The summary pairs this command with the validation page. A response from the UI
            // reaches that page only if the page, or an element above the sender, binds this exact
            // instance.
            get
            {
                if (_citationSubmit == null)
                {
                    _citationSubmit = new RoutedCommand();
                }
                return _citationSubmit;
            }
        }

        /// <summary>
        /// To get shepards report for the selected citation
        /// </summary>
        public static RoutedCommand GetShepardsReport
        {
            // GetShepardsReport and RefreshReport are separate commands, so a handler registered
            // for one is never called when the other runs.
            get
            {
                if (_getShepardsReport == null)
                {
                    _getShepardsReport = new RoutedCommand();
                }
                return _getShepardsReport;
            }
        }

        /// <summary>
        /// To add category to Citation CategoryBucket
        /// </summary>
        public static RoutedCommand AddCategory
        {
            // The category to add has to arrive as the command parameter, because the command
            // stores no value.
            get
            {
                if (_addCategory == null)
                {
                    _addCategory = new RoutedCommand();
                }
                return _addCategory;
            }
        }

        /// <summary>
        /// To initiate the state where user can manage Citation Group's properties
        /// </summary>
        public static RoutedCommand ManageCitation
        {
            // ManageCitation starts the route for editing a citation group's properties. The group
            // it targets comes from the parameter or from the handler's own state, not from the
            // command.
            get
            {
                if (_manageCitation == null)
                {
                    _manageCitation = new RoutedCommand();
                }
                return _manageCitation;
            }
        }

        /// <summary>
        /// To delete one or more citations from a document
        /// </summary>
        public static RoutedCommand DeleteCitations
        {
            // The summary mentions one or more citations, yet the command holds no list. How many
            // citations are removed depends on the parameter and on the handler bound to this
            // instance.
            get
            {
                // The creation and return here are the same as in every other property; the only
                // difference is the field name.
                if (_deleteCitation == null)
                {
                    _deleteCitation = new RoutedCommand();
                }
                return _deleteCitation;
            }
        }

        #endregion Public Properties
    }
}
