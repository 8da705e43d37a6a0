using System.Windows.Forms.Integration;

namespace Telbeno.Zalsatia.TaskPane.Views
{
    /// <summary>
    /// Hosts the WinForms web browser inside the WPF preview pane (BrowserContent).
    /// </summary>
    public class AdvancedWindowsFormsHost : WindowsFormsHost
    {
    }
}
