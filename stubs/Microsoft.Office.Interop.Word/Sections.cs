// Stand-in for the Microsoft Word interop API (Microsoft.Office.Interop.Word): sections, headers, footers
// and their page-number settings. Plain in-memory behaviour, no COM.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    public class Sections
    {
        private readonly _Document _document;
        private readonly List<Section> _sections;

        internal Sections(_Document document, List<Section> sections)
        {
            _document = document;
            _sections = sections;
        }

        public int Count { get { return _sections.Count; } }

        /// <summary>1-based, ordered by start.</summary>
        public Section this[int Index] { get { return _sections[Index - 1]; } }

        /// <summary>Starts a new section, with fresh page-number settings, at Range.Start.</summary>
        public Section Add(Range Range)
        {
            Section section = new Section(_document.NewSpan(_document.MainStory, Range.Start, Range.Start));
            _document.SectionList.Add(section);
            return section;
        }
    }

    public class Section
    {
        internal Section(Span start)
        {
            StartSpan = start;
            Settings = new PageNumberSettings();
            Headers = new HeadersFooters(Settings);
            Footers = new HeadersFooters(Settings);
        }

        internal Span StartSpan { get; }

        internal PageNumberSettings Settings { get; }

        public HeadersFooters Headers { get; }

        public HeadersFooters Footers { get; }
    }

    /// <summary>The page-numbering settings shared by all headers and footers of one section.</summary>
    internal sealed class PageNumberSettings
    {
        internal WdPageNumberStyle NumberStyle = WdPageNumberStyle.wdPageNumberStyleArabic;
        internal bool RestartNumberingAtSection;
        internal int StartingNumber = 1;
    }

    public class HeadersFooters
    {
        private readonly PageNumberSettings _settings;
        private readonly Dictionary<WdHeaderFooterIndex, HeaderFooter> _items = new Dictionary<WdHeaderFooterIndex, HeaderFooter>();

        internal HeadersFooters(PageNumberSettings settings)
        {
            _settings = settings;
        }

        public HeaderFooter this[WdHeaderFooterIndex Index]
        {
            get
            {
                if (!_items.TryGetValue(Index, out HeaderFooter item))
                {
                    item = new HeaderFooter(new PageNumbers(_settings));
                    _items[Index] = item;
                }
                return item;
            }
        }
    }

    public class HeaderFooter
    {
        internal HeaderFooter(PageNumbers pageNumbers)
        {
            PageNumbers = pageNumbers;
        }

        public PageNumbers PageNumbers { get; }
    }

    public class PageNumbers
    {
        private readonly PageNumberSettings _settings;

        internal PageNumbers(PageNumberSettings settings)
        {
            _settings = settings;
        }

        /// <summary>How many times Add was called on this header or footer.</summary>
        public int Count { get; private set; }

        public void Add()
        {
            Count++;
        }

        public WdPageNumberStyle NumberStyle
        {
            get { return _settings.NumberStyle; }
            set { _settings.NumberStyle = value; }
        }

        public bool RestartNumberingAtSection
        {
            get { return _settings.RestartNumberingAtSection; }
            set { _settings.RestartNumberingAtSection = value; }
        }

        public int StartingNumber
        {
            get { return _settings.StartingNumber; }
            set { _settings.StartingNumber = value; }
        }
    }
}
