namespace Telbeno.Zalsatia.TaskPaneManager
{
    /// <summary>
    /// The kinds of task pane. WordRake and WordRakeManager both ask for the Navigate pane.
    /// </summary>
    public enum TaskPaneType
    {
        CCF,
        CQ,
        TOA,
        Search,
        Navigate,
        WordRake,
        WordRakeManager
    }
}
