namespace Telbeno.Zalsatia.TaskPane
{
    using Telbeno.Zalsatia.TaskPaneManager;
    using Telbeno.Zalsatia.TaskPane.Views;
    using Telbeno.Zalsatia.Common;

    public class TaskPaneAddinImpl : Telbeno.Zalsatia.TaskPaneManager.BaseAddInImpl
    {
        public TaskPaneAddinImpl()
        {
        }

        #region Override methods

        /// <summary>
        /// Supplies the factory that builds every pane this add-in shows.
        /// </summary>
        public override void SetupTaskPaneCreator()
        {
            _tpc = new TaskPaneControlFactory();
        }

        #endregion

    }
}
