using Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.TaskPane.Helpers
{
    public static partial class PageNumberHelper
    {
        /// <summary>
        /// Gets the range of a citation: a cite's name is the name of the bookmark that spans it.
        /// </summary>
        /// <param name="citeName">Name of the citation's bookmark</param>
        /// <param name="doc">Document holding the citation</param>
        /// <returns>The bookmark's range, or null when there is no document or no such bookmark</returns>
        public static Range get_cite_range(string citeName, _Document doc)
        {
            if (doc == null)
            {
                return null;
            }
            foreach (Bookmark bookmark in doc.Bookmarks)
            {
                if (bookmark.Name == citeName)
                {
                    return bookmark.Range;
                }
            }
            return null;
        }
    }
}
