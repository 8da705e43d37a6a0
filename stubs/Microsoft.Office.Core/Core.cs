// Stand-in for the Microsoft Office core API (Microsoft.Office.Core): custom task panes and the ribbon.
// A pane records what it was given and shows no UI. No COM.
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    public interface ICustomTaskPaneConsumer
    {
        void CTPFactoryAvailable(ICTPFactory CTPFactoryInst);
    }

    public interface ICTPFactory
    {
        CustomTaskPane CreateCTP(string CTPAxID, string CTPTitle, object CTPParentWindow);
    }

    public interface IRibbonUI
    {
        void InvalidateControl(string ControlID);
    }

    /// <summary>
    /// Stand-in only (Office's own factory has no public class): creates the pane's content as COM activation
    /// does for a registered .NET control, from the public class whose [ProgId] equals CTPAxID.
    /// </summary>
    public class CTPFactory : ICTPFactory
    {
        public CustomTaskPane CreateCTP(string CTPAxID, string CTPTitle, object CTPParentWindow)
        {
            Type control = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => a.GetExportedTypes())
                .FirstOrDefault(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => p.Value == CTPAxID));
            return new CustomTaskPane(CTPTitle, control == null ? null : Activator.CreateInstance(control));
        }
    }

    public class CustomTaskPane
    {
        internal CustomTaskPane(string title, object contentControl)
        {
            Title = title;
            ContentControl = contentControl;
        }

        public object ContentControl { get; }

        public string Title { get; }

        public int Width { get; set; }

        public bool Visible { get; set; }

        public void Delete()
        {
            Visible = false;
        }
    }
}
