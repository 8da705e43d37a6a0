using System.Windows.Controls;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.TaskPaneManager
{
    /// <summary>
    /// Builds and fills the panes' controls; the add-in supplies it.
    /// </summary>
    public interface ITaskPaneControlFactory
    {
        /// <summary>
        /// The view of the control created last, if it is a report pane.
        /// </summary>
        ITaskPaneView View { get; }

        /// <summary>
        /// Creates the control for a pane kind.
        /// </summary>
        /// <returns>The control, or null for a kind the factory does not know.</returns>
        UserControl CreateUserControl(TaskPaneType tpt, Document doc, IOfficeWindow officeWindow);

        /// <summary>
        /// Forgets the control created last.
        /// </summary>
        void DeleteUserControl();

        /// <summary>
        /// The width a new pane gets in the given Word window.
        /// </summary>
        int GetDefaultTaskPaneWidth(object window);

        /// <summary>
        /// Fills a report pane.
        /// </summary>
        /// <returns>True if the pane has something to show.</returns>
        bool RefreshTaskPane(UserControl wpfTaskPane, TaskPaneType tpt);

        /// <summary>
        /// Fills the Navigate pane again from the document.
        /// </summary>
        void Refresh(UserControl wpfTaskPane, Document document);
    }
}
