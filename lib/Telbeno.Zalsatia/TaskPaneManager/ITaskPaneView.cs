namespace Telbeno.Zalsatia.TaskPaneManager
{
    /// <summary>
    /// A pane that fills itself with a report.
    /// </summary>
    public interface ITaskPaneView
    {
        /// <summary>
        /// Fills the pane.
        /// </summary>
        /// <returns>True if the report has at least one row.</returns>
        bool PopulateView();
    }
}
