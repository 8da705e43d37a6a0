using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Manager;

namespace Telbeno.Zalsatia.TaskPaneManager
{
    /// <summary>
    /// The add-in Word loads. The derived class supplies the pane factory.
    /// </summary>
    public abstract class BaseAddInImpl : ICustomTaskPaneConsumer
    {
        /// <summary>
        /// The pane factory, set by <see cref="SetupTaskPaneCreator"/>.
        /// </summary>
        protected ITaskPaneControlFactory _tpc;

        /// <summary>
        /// Sets <see cref="_tpc"/>.
        /// </summary>
        public abstract void SetupTaskPaneCreator();

        /// <summary>
        /// Called by Word when it loads the add-in: sets up the pane factory, follows Word's
        /// selection, and registers the documents already open.
        /// </summary>
        /// <param name="Application">The Word application.</param>
        public void OnConnection(object Application)
        {
            Microsoft.Office.Interop.Word.Application app = (Microsoft.Office.Interop.Word.Application)Application;
            SetupTaskPaneCreator();
            AddinContext.ControlFactory = _tpc;
            VBAMacros.Attach(app);
            foreach (Document document in app.Documents)
            {
                AddinContext.GetDocumentWrapper(document);
            }
        }

        /// <summary>
        /// Called by Office to hand over its task pane factory.
        /// </summary>
        /// <param name="CTPFactoryInst">The factory.</param>
        public void CTPFactoryAvailable(ICTPFactory CTPFactoryInst)
        {
            AddinContext.PaneFactory = CTPFactoryInst;
        }
    }
}
