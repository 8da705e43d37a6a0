// Plays Word's part for the add-in, as the host would: it creates the Word stand-in with one document,
// connects TaskPaneAddinImpl, hands over the (stand-in) Office pane factory, opens each pane and the
// WordRake pane, and shows the first pane's control in a window. WPF needs Windows.
using System;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Telbeno.Zalsatia.TaskPaneManager;

namespace Telbeno.Zalsatia.TaskPane.Example
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var word = new Microsoft.Office.Interop.Word.Application();
            var doc = new Microsoft.Office.Interop.Word.Document(word, "Brief",
                "As held in Smith v Jones 1 U.S. 2, 5 (1990), \u201cthe facts are plain\u201d Smith v. Jones, 1 U.S. 2, 3 (1990). "
                + "Id. at 7. See also 42 U.S.C. \u00a71983. It is very clear that we act in order to win.");
            doc.ActiveWindow.Width = 1600;

            var addIn = new TaskPaneAddinImpl();
            addIn.OnConnection(word);
            var panes = new PaneFactory();
            addIn.CTPFactoryAvailable(panes);

            DocumentWrapper dw = AddinContext.GetDocumentWrapper(doc);
            foreach (TaskPaneType type in new[] { TaskPaneType.CCF, TaskPaneType.CQ, TaskPaneType.TOA, TaskPaneType.Search })
            {
                dw.CreateTaskPane(type);
            }
            new WordRakeTPManager().WordRakeAction(dw, true);

            var window = new Form { Text = panes.First.Title, Width = panes.First.Width, Height = 800 };
            var control = (Control)panes.First.ContentControl;
            control.Dock = DockStyle.Fill;
            window.Controls.Add(control);
            Application.Run(window);
        }

        /// <summary>
        /// Office's pane factory, keeping the first pane it makes so that it can be shown.
        /// </summary>
        private class PaneFactory : ICTPFactory
        {
            private readonly CTPFactory _office = new CTPFactory();

            public CustomTaskPane First { get; private set; }

            public CustomTaskPane CreateCTP(string CTPAxID, string CTPTitle, object CTPParentWindow)
            {
                CustomTaskPane pane = _office.CreateCTP(CTPAxID, CTPTitle, CTPParentWindow);
                First = First ?? pane;
                return pane;
            }
        }
    }
}
