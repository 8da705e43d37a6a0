using System;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Manager
{
    /// <summary>
    /// Tells the panes when the user clicks into a citation in Word, and when the citation
    /// format changes.
    /// </summary>
    public static class VBAMacros
    {
        private static Application _application;
        private static bool _selectionHandlerEnabled = true;

        /// <summary>
        /// Handles a click into a citation.
        /// </summary>
        public delegate void CiteClicked(object sender, ClickEventArgs e);

        /// <summary>
        /// Handles a change of the citation format.
        /// </summary>
        public delegate void OnCiteFormatChanged(object sender, EventArgs e);

        /// <summary>
        /// Raised when Word's selection moves into a citation bookmark.
        /// </summary>
        public static event CiteClicked citeClicked;

        /// <summary>
        /// Raised when the citation format of a window changes.
        /// </summary>
        public static event OnCiteFormatChanged citeFormatChanged;

        /// <summary>
        /// Follows the selection of a Word application; a later call with another application
        /// moves to it.
        /// </summary>
        /// <param name="application">The Word application.</param>
        public static void Attach(Application application)
        {
            if (_application == application)
            {
                return;
            }

            if (_application != null)
            {
                _application.WindowSelectionChange -= Application_WindowSelectionChange;
            }

            _application = application;
            _application.WindowSelectionChange += Application_WindowSelectionChange;
        }

        /// <summary>
        /// Stops reporting clicks, while the add-in moves the selection itself.
        /// </summary>
        public static void DisableSelectionHandler()
        {
            _selectionHandlerEnabled = false;
        }

        /// <summary>
        /// Reports clicks again.
        /// </summary>
        public static void EnableSelectionHandler()
        {
            _selectionHandlerEnabled = true;
        }

        /// <summary>
        /// Raises <see cref="citeFormatChanged"/>.
        /// </summary>
        /// <param name="sender">The window whose format changed.</param>
        public static void RaiseCiteFormatChanged(object sender)
        {
            citeFormatChanged?.Invoke(sender, EventArgs.Empty);
        }

        private static void Application_WindowSelectionChange(Selection sel)
        {
            if (!_selectionHandlerEnabled)
            {
                return;
            }

            try
            {
                Bookmark bookmark = sel.Range.Bookmarks.Cast<Bookmark>().FirstOrDefault(WordHelpers.IsAnyDocToolsBookmark);
                if (bookmark != null)
                {
                    citeClicked?.Invoke(sel, new ClickEventArgs(bookmark));
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// The citation bookmark the user clicked into.
        /// </summary>
        public class ClickEventArgs : EventArgs
        {
            /// <summary>
            /// Creates the arguments.
            /// </summary>
            /// <param name="bookmark">The bookmark.</param>
            public ClickEventArgs(Bookmark bookmark)
            {
                this.bookmark = bookmark;
            }

            /// <summary>
            /// The bookmark clicked into.
            /// </summary>
            public Bookmark bookmark { get; }
        }
    }
}
