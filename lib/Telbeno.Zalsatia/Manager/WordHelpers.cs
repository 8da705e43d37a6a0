using System;
using Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.Manager
{
    /// <summary>
    /// Recognises the add-in's bookmarks by the prefix of their names (ignoring case).
    /// </summary>
    public static class WordHelpers
    {
        /// <summary>
        /// Whether the bookmark marks a citation, ignored or not ("DT_").
        /// </summary>
        public static bool IsAnyDocToolsBookmark(Bookmark bookmark)
        {
            return bookmark.Name.StartsWith("DT_", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether the bookmark marks a citation the user said is not one ("DT_Ignore_").
        /// </summary>
        public static bool IsCitrusIgnoreBookmark(Bookmark bookmark)
        {
            return bookmark.Name.StartsWith("DT_Ignore_", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether the bookmark name marks a quotation the user confirmed ("CQ_Confirmed_").
        /// </summary>
        public static bool IsQuoteUserConfirmedBookmark(string bookmarkName)
        {
            return bookmarkName.StartsWith("CQ_Confirmed_", StringComparison.OrdinalIgnoreCase);
        }
    }
}
