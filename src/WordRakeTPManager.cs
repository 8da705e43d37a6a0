using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.TaskPaneManager;

namespace Telbeno.Zalsatia.TaskPane
{
    /// <summary>
    /// business logic class for WordRake operations.
    /// </summary>
    public class WordRakeTPManager
    {
        /// <summary>
        /// Shows the WordRake task pane when the WordRake button is pressed, otherwise removes the task pane.
        /// </summary>
        /// <param name="dw">Wrapper of the document whose task pane is changed.</param>
        /// <param name="isPressed">Whether the WordRake button is pressed.</param>
        public void WordRakeAction(DocumentWrapper dw, bool isPressed)
        {
            try
            {
                if (isPressed)
                {
                    // The visibility flag is set before the pane is rebuilt, so that
                    // CreateTaskPane and anything it triggers already see the style pane as
                    // wanted.
                    dw.WordRakeVisible = true;
                    // The current pane is removed first, so the document ends up holding only the
                    // newly created style pane.
                    dw.RemoveTaskPane();
                    dw.CreateTaskPane(TaskPaneType.WordRake);
                }
                else
                {
                    // When the button is released, the pane is removed, but this branch does not
                    // change WordRakeVisible.
                    dw.RemoveTaskPane();
                }
            }
            catch
            {
                // Rethrowing with a bare throw keeps the original stack trace, so callers see
                // exactly where the failure happened.
                throw;
            }
        }
    }
}
