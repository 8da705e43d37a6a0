using System.Windows.Forms;

namespace Telbeno.Zalsatia.TaskPane.Views
{
    /// <summary>
    /// The WinForms web browser of the preview and report panes, with a text size that stays applied
    /// across the pages it loads.
    /// </summary>
    public class ExtendedWebBrowser : WebBrowser
    {
        private const int OLECMDID_ZOOM = 19;
        private const int OLECMDEXECOPT_DONTPROMPTUSER = 2;

        /// <summary>
        /// The text-size level last asked for (0 smallest to 4 largest); null until ChangeTextSize is called.
        /// </summary>
        private int? _textSize;

        /// <summary>
        /// Applies the text-size level now if a page is loaded, and again to every page that completes
        /// later.
        /// </summary>
        public void ChangeTextSize(int textSize)
        {
            _textSize = textSize;
            ApplyTextSize();
        }

        protected override void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
        {
            ApplyTextSize();
            base.OnDocumentCompleted(e);
        }

        private void ApplyTextSize()
        {
            if (_textSize.HasValue && Document != null && ActiveXInstance != null)
            {
                ((dynamic)ActiveXInstance).ExecWB(OLECMDID_ZOOM, OLECMDEXECOPT_DONTPROMPTUSER, _textSize.Value, null);
            }
        }
    }
}
