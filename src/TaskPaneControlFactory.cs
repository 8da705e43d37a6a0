namespace Telbeno.Zalsatia.TaskPane
{
    using System.Windows.Controls;
    using Telbeno.Zalsatia.TaskPane.Views;
    using Telbeno.Zalsatia.TaskPaneManager;
    using Microsoft.Office.Interop.Word;
    using Telbeno.Zalsatia.Common;

    public class TaskPaneControlFactory : ITaskPaneControlFactory
    {
        /// <summary>
        /// Holds the last created control that implements ITaskPaneView. DeleteUserControl clears
        /// it, and View exposes it.
        /// </summary>
        private ITaskPaneView _view;

        public UserControl CreateUserControl(TaskPaneType tpt, Microsoft.Office.Interop.Word.Document doc, Telbeno.Zalsatia.Common.IOfficeWindow officeWindow)
        {
            UserControl _taskPane = null;
            switch (tpt)
            {
                case TaskPaneType.CCF:
                    _taskPane = new CheckCiteFormatView(doc, officeWindow);
                    break;
                case TaskPaneType.CQ:
                    _taskPane = new CheckQuotesView(doc, officeWindow);
                    break;
                case TaskPaneType.TOA:
                    _taskPane = new TableOfAuthoritiesView(doc, officeWindow);
                    break;
                case TaskPaneType.Search:
                    _taskPane = new SearchView(doc, officeWindow);
                    break;
                case TaskPaneType.Navigate:
                    // Only the navigation pane is populated at creation. The other views get no
                    // populate call here.
                    NavigationView navigation = new NavigationView(doc, officeWindow);
                    navigation.Populate(doc);
                    _taskPane = navigation;
                    break;
                // An unknown type leaves _taskPane null, so null is returned and _view keeps its
                // previous value.
                default:
                    break;
            }
            if (_taskPane != null)
            {
                // The as cast yields null if the created view does not implement ITaskPaneView, so
                // View can be null even after a control was created.
                _view = _taskPane as ITaskPaneView;
                return _taskPane;
            }
            else
            {
                return null;
            }
        }

        public void DeleteUserControl()
        {
            _view = null;
        }

        public ITaskPaneView View
        {
            get { return _view; }
        }

        #region DefaultTaskPaneWidth
        /// <summary>
        /// Returns half the Word window's width using integer division, so 1601 gives 800. A value
        /// that is not a Word Window, including null, gives 1000, and so does an exception while
        /// reading Width.
        /// </summary>
        public int GetDefaultTaskPaneWidth(object window)
        {
            //Default task pane width for now(I am keeping it as 1000)
            int width = 1000;
            try
            {
                Microsoft.Office.Interop.Word.Window w = window as Microsoft.Office.Interop.Word.Window;
                if (w != null)
                {
                    width = w.Width / 2;
                }
            }
            catch
            {
                //"1000" is the default width of the taskpane.
                width = 1000;
            }
            return width;
        }

        #endregion

        #region Refresh Task Pane
        /// <summary>
        /// Refresh the taskpane results.
        /// </summary>
        /// <param name="_wpfTaskPane">TaskPane View</param>
        /// <param name="tpt">Taskpane Type</param>
        /// <returns></returns>
        public bool RefreshTaskPane(System.Windows.Controls.UserControl _wpfTaskPane, TaskPaneType tpt)
        {
            // Stays false for Navigate and unknown types, which are not refreshed here. The
            // control passed must be of the view class that matches tpt, since each case calls
            // PopulateView on the cast result without a null check.
            bool blnHit=false;
            switch (tpt)
            {
                case TaskPaneType.CCF:
                    CheckCiteFormatView ccfView = _wpfTaskPane as CheckCiteFormatView;
                    blnHit = ccfView.PopulateView();
                    break;
                case TaskPaneType.CQ:
                    CheckQuotesView cqView = _wpfTaskPane as CheckQuotesView;
                    blnHit = cqView.PopulateView();
                    break;
                case TaskPaneType.TOA:
                    TableOfAuthoritiesView toaView = _wpfTaskPane as TableOfAuthoritiesView;
                    blnHit = toaView.PopulateView();
                    break;
                case TaskPaneType.Search:
                    SearchView svview = _wpfTaskPane as SearchView;
                    blnHit = svview.PopulateView();
                    break;
                default:
                    break;
            }
            return blnHit;
        }
        #endregion

        #region Refresh TaskPane
        /// <summary>
        /// Refresh the Navigation taskpane results.
        /// </summary>
        /// <param name="_wpfTaskPane">TaskPane View</param>
        /// <param name="document">Current Document</param>
        public void Refresh(System.Windows.Controls.UserControl _wpfTaskPane, Document document)
        {
            // Expects a NavigationView. Populate is called with the document passed in, which can
            // differ from the one used at creation.
            NavigationView docnavigate = _wpfTaskPane as NavigationView;
            docnavigate.Populate(document);
        }
        #endregion
    }
}
