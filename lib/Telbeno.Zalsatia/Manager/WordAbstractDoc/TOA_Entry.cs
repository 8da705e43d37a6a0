using System.Collections.Generic;
using Dakota.AbstractDocLibrary;

namespace Telbeno.Zalsatia.Manager.WordAbstractDoc
{
    /// <summary>
    /// One entry of a Table of Authorities (or, where only the text is filled in, a heading):
    /// the authority's text and the cites that refer to it.
    /// </summary>
    public class TOA_Entry
    {
        /// <summary>
        /// The entry's text as markup, or the heading's name.
        /// </summary>
        public string entry_text;

        /// <summary>
        /// The cites of the authority, in document order.
        /// </summary>
        public List<DocToolsCite> cites = new List<DocToolsCite>();
    }
}
