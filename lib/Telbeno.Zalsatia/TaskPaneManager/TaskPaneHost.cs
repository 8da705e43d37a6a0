using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace Telbeno.Zalsatia.TaskPaneManager
{
    /// <summary>
    /// The control Office places inside a custom task pane; it hosts a WPF pane.
    /// </summary>
    [ComVisible(true)]
    [ProgId(HostProgId)]
    [Guid("A1C3E5F7-2B4D-4F60-8A9C-0D1E2F3A4B5C")]
    public class TaskPaneHost : UserControl
    {
        /// <summary>
        /// The ProgId under which Office creates this control.
        /// </summary>
        public const string HostProgId = "Telbeno.Zalsatia.TaskPaneHost";

        private readonly ElementHost _host;

        /// <summary>
        /// Creates the host with an empty WPF area filling it.
        /// </summary>
        public TaskPaneHost()
        {
            _host = new ElementHost { Dock = DockStyle.Fill };
            Controls.Add(_host);
        }

        /// <summary>
        /// Shows a WPF pane in the host.
        /// </summary>
        /// <param name="control">The pane.</param>
        public void SetContent(System.Windows.Controls.UserControl control)
        {
            _host.Child = control;
        }
    }
}
