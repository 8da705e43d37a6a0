// Stand-in for the Microsoft Word interop API (Microsoft.Office.Interop.Word): sections, headers, footers
// and their page numbers. A document has one section; its headers and footers hold no page numbers and
// number pages in Arabic numerals. Plain in-memory behaviour, no COM.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    public class Sections
    {
        private readonly List<Section> _sections;

        internal Sections(List<Section> sections)
        {
            _sections = sections;
        }

        public int Count { get { return _sections.Count; } }

        /// <summary>1-based.</summary>
        public Section this[int Index] { get { return _sections[Index - 1]; } }
    }

    public class Section
    {
        public HeadersFooters Headers { get; } = new HeadersFooters();

        public HeadersFooters Footers { get; } = new HeadersFooters();
    }

    public class HeadersFooters
    {
        private readonly Dictionary<WdHeaderFooterIndex, HeaderFooter> _items = new Dictionary<WdHeaderFooterIndex, HeaderFooter>();

        public HeaderFooter this[WdHeaderFooterIndex Index]
        {
            get
            {
                if (!_items.TryGetValue(Index, out HeaderFooter item))
                {
                    item = new HeaderFooter();
                    _items[Index] = item;
                }
                return item;
            }
        }
    }

    public class HeaderFooter
    {
        public PageNumbers PageNumbers { get; } = new PageNumbers();
    }

    public class PageNumbers
    {
        /// <summary>The page numbers in this header or footer; the stand-in adds none.</summary>
        public int Count { get { return 0; } }

        public WdPageNumberStyle NumberStyle { get { return WdPageNumberStyle.wdPageNumberStyleArabic; } }
    }
}
