using System;
using System.Windows.Controls;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;

namespace Telbeno.Zalsatia.TaskPaneManager
{
    /// <summary>
    /// A document and the one task pane it shows at a time.
    /// </summary>
    public class DocumentWrapper
    {
        private readonly Document _document;
        private TaskPaneType _paneKind;
        private UserControl _paneControl;
        private CustomTaskPane _pane;

        internal DocumentWrapper(Document document)
        {
            _document = document;
        }

        /// <summary>
        /// Whether the WordRake pane is wanted. Removing the pane leaves it as it is.
        /// </summary>
        public bool WordRakeVisible { get; set; }

        /// <summary>
        /// True while the document shows a Table of Authorities pane the user has not closed.
        /// </summary>
        public bool TOAVisible
        {
            get { return _pane != null && _paneKind == TaskPaneType.TOA && _pane.Visible; }
        }

        /// <summary>
        /// Shows and fills the pane of a kind, replacing a pane of another kind. A report pane
        /// that finds nothing is removed again.
        /// </summary>
        /// <param name="type">The kind of pane.</param>
        public void CreateTaskPane(TaskPaneType type)
        {
            ITaskPaneControlFactory factory = AddinContext.ControlFactory;
            if (factory == null || AddinContext.PaneFactory == null)
            {
                throw new InvalidOperationException("The add-in has not been started.");
            }

            TaskPaneType kind = type == TaskPaneType.WordRake || type == TaskPaneType.WordRakeManager ? TaskPaneType.Navigate : type;
            // A control that has hidden itself (the TOA pane after inserting the table) is replaced.
            if (_pane != null && _paneKind == kind && _paneControl.Visibility == System.Windows.Visibility.Visible)
            {
                _pane.Visible = true;
            }
            else
            {
                RemoveTaskPane();
                UserControl control = factory.CreateUserControl(kind, _document, OfficeWindowManager.Current.HaveOfficeWindow(_document));
                if (control == null)
                {
                    return;
                }

                CustomTaskPane pane = AddinContext.PaneFactory.CreateCTP(TaskPaneHost.HostProgId, CommonFunctions.GetFromResource("ZalsaRenCaption"), _document.ActiveWindow);
                ((TaskPaneHost)pane.ContentControl).SetContent(control);
                pane.Width = factory.GetDefaultTaskPaneWidth(_document.ActiveWindow);
                pane.Visible = true;
                _pane = pane;
                _paneKind = kind;
                _paneControl = control;

                // The factory has already populated a new Navigate pane.
                if (kind == TaskPaneType.Navigate)
                {
                    return;
                }
            }

            try
            {
                if (kind == TaskPaneType.Navigate)
                {
                    factory.Refresh(_paneControl, _document);
                }
                else if (!factory.RefreshTaskPane(_paneControl, kind))
                {
                    RemoveTaskPane();
                }
            }
            catch (Exception ex) when (ex is TelbenoAuthenticationException || ex is JobSubmissionServerException)
            {
                RemoveTaskPane();
                throw;
            }
        }

        /// <summary>
        /// Closes the document's pane, if it shows one.
        /// </summary>
        public void RemoveTaskPane()
        {
            if (_pane == null)
            {
                return;
            }

            _pane.Delete();
            AddinContext.ControlFactory.DeleteUserControl();
            _pane = null;
            _paneControl = null;
        }
    }
}
