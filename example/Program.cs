// Plays Word's part for the add-in, as the host would: it creates the Word stand-in with one document,
// connects TaskPaneAddinImpl, hands over the (stand-in) Office pane factory, opens the pane named by the
// first argument (CCF, CQ, TOA, Search or WordRake; CCF when none) as its ribbon button would, and shows
// that pane's control in a window. WPF needs Windows.
using System;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Telbeno.Zalsatia.TaskPaneManager;

namespace Telbeno.Zalsatia.TaskPane.Example
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            var word = new Microsoft.Office.Interop.Word.Application();
            var doc = new Microsoft.Office.Interop.Word.Document(word, "Brief",
                "As held in Smith v Jones 1 U.S. 2, 5 (1990), \u201cthe facts are plain\u201d Smith v. Jones, 1 U.S. 2, 3 (1990). "
                + "Id. at 7.\rThe court found \u201cthe law is quite settled here\u201d Id. at 3, and rejected \u201cnothing of the kind\u201d Id. at 5.\r"
                + "See Brown v. Board of Education, 347 U.S. 483 (1954). See also 42 U.S.C. \u00a71983. "
                + "It is very clear that we act in order to win, and very glad.");
            doc.ActiveWindow.Width = 1600;

            var addIn = new TaskPaneAddinImpl();
            addIn.OnConnection(word);
            var panes = new PaneFactory();
            addIn.CTPFactoryAvailable(panes);

            DocumentWrapper dw = AddinContext.GetDocumentWrapper(doc);
            var type = (TaskPaneType)Enum.Parse(typeof(TaskPaneType), args.Length > 0 ? args[0] : "CCF", true);
            if (type == TaskPaneType.WordRake)
            {
                Telbeno.Zalsatia.Client.OfficeWindowManager.Current.HaveOfficeWindow(doc).IsWordRakeClicked = true;
                new WordRakeTPManager().WordRakeAction(dw, true);
            }
            else
            {
                dw.CreateTaskPane(type);
            }

            var window = new Form { Text = panes.Last.Title, Width = panes.Last.Width, Height = 800 };
            var control = (Control)panes.Last.ContentControl;
            control.Dock = DockStyle.Fill;
            window.Controls.Add(control);
            Application.Run(window);
        }

        /// <summary>
        /// Office's pane factory, keeping the last pane it makes, the one that is open, so that it can be shown.
        /// </summary>
        private class PaneFactory : ICTPFactory
        {
            private readonly CTPFactory _office = new CTPFactory();

            public CustomTaskPane Last { get; private set; }

            public CustomTaskPane CreateCTP(string CTPAxID, string CTPTitle, object CTPParentWindow)
            {
                Last = _office.CreateCTP(CTPAxID, CTPTitle, CTPParentWindow);
                return Last;
            }
        }
    }
}
