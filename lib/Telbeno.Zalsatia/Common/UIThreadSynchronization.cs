using System.Windows.Threading;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The dispatcher of the panes' UI thread, on which work is queued before a progress form is shown.
    /// </summary>
    public static class UIThreadSynchronization
    {
        /// <summary>
        /// The UI dispatcher; null until the first caller stores the current one.
        /// </summary>
        public static Dispatcher Dispatcher { get; set; }
    }
}
