using System;
using Dakota.AbstractDocLibrary;
using Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.Manager
{
    /// <summary>
    /// What the panes do in the Word document they belong to.
    /// </summary>
    public class WordControl
    {
        private readonly Document _document;

        /// <summary>
        /// Creates the control for a document.
        /// </summary>
        /// <param name="document">The document.</param>
        public WordControl(Document document)
        {
            _document = document;
        }

        /// <summary>
        /// Selects a cite in the document. The selection change is not reported back as a click.
        /// Does nothing for a null cite or one whose bookmark is gone.
        /// </summary>
        /// <param name="cite">The cite; its name is its bookmark's name.</param>
        public void ScrollToCite(DocToolsCite cite)
        {
            if (cite == null)
            {
                return;
            }

            foreach (Bookmark bookmark in _document.Bookmarks)
            {
                if (string.Equals(bookmark.Name, cite.name, StringComparison.OrdinalIgnoreCase))
                {
                    VBAMacros.DisableSelectionHandler();
                    try
                    {
                        bookmark.Range.Select();
                    }
                    finally
                    {
                        VBAMacros.EnableSelectionHandler();
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Whether the document holds a Table of Authorities.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>True if it holds at least one.</returns>
        public bool TOAExists(Document document)
        {
            return document.TablesOfAuthorities.Count > 0;
        }
    }
}
