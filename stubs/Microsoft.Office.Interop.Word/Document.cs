// Stand-in for the Microsoft Word interop API (Microsoft.Office.Interop.Word): a document, its window and
// its selection. Plain in-memory behaviour, no COM.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    public abstract class _Document
    {
        private readonly List<WeakReference<Span>> _spans = new List<WeakReference<Span>>();
        internal readonly List<Bookmark> BookmarkList = new List<Bookmark>();
        internal readonly List<Variable> VariableList = new List<Variable>();
        internal readonly List<TableOfAuthorities> TableList = new List<TableOfAuthorities>();

        internal _Document(Application application, string name, string text)
        {
            Application = application;
            MainStory = new Story(this, text);
            ActiveWindow = new Window(name, new Selection(this, NewSpan(MainStory, 0, 0)));
        }

        internal Story MainStory { get; }

        internal Section Section { get; } = new Section();

        public Application Application { get; }

        public Window ActiveWindow { get; }

        public Range Content { get { return new Range(NewSpan(MainStory, 0, MainStory.Text.Length)); } }

        /// <summary>A new range over the main text; both values are clamped, an End below Start becomes Start.</summary>
        public Range Range(int Start, int End)
        {
            int length = MainStory.Text.Length;
            int start = Math.Max(0, Math.Min(Start, length));
            int end = Math.Max(start, Math.Min(End, length));
            return new Range(NewSpan(MainStory, start, end));
        }

        public Bookmarks Bookmarks { get { return new Bookmarks(this, null); } }

        public Variables Variables { get { return new Variables(this); } }

        public TablesOfAuthorities TablesOfAuthorities { get { return new TablesOfAuthorities(this); } }

        internal Span NewSpan(Story story, int start, int end)
        {
            Span span = new Span(story, start, end);
            _spans.RemoveAll(w => !w.TryGetTarget(out _));
            _spans.Add(new WeakReference<Span>(span));
            return span;
        }

        internal IEnumerable<Span> LiveSpans(Story story)
        {
            foreach (WeakReference<Span> reference in _spans.ToArray())
            {
                if (reference.TryGetTarget(out Span span) && span.Story == story) yield return span;
            }
        }

        /// <summary>1 + the number of page breaks before the main-text position.</summary>
        internal int PageAt(int position)
        {
            // Word also breaks pages by layout. Here only '\f' characters start a new page.
            string text = MainStory.Text;
            int page = 1;
            for (int i = 0; i < position && i < text.Length; i++)
            {
                if (text[i] == '\f') page++;
            }
            return page;
        }
    }

    public class Document : _Document
    {
        /// <summary>Creates the main text, one section and one window, and becomes the active document.</summary>
        public Document(Application Application, string Name, string Text)
            : base(Application, Name, Text)
        {
            Application.Open(this);
        }
    }

    public class Window
    {
        internal Window(string caption, Selection selection)
        {
            Caption = caption;
            Selection = selection;
        }

        public string Caption { get; }

        public Selection Selection { get; }

        /// <summary>
        /// Setting Width in Word resizes the window; this stub only stores the value.
        /// </summary>
        public int Width { get; set; }
    }

    public class Selection
    {
        private readonly _Document _document;

        internal Selection(_Document document, Span span)
        {
            _document = document;
            Span = span;
        }

        internal Span Span { get; }

        /// <summary>The selected text; for an insertion point the one character after it, as Word does.</summary>
        public string Text
        {
            get
            {
                string text = Span.Story.Text;
                if (Span.Start == Span.End) return Span.Start < text.Length ? text.Substring(Span.Start, 1) : string.Empty;
                return text.Substring(Span.Start, Span.End - Span.Start);
            }
        }

        public int Start { get { return Span.Start; } }

        public Range Range { get { return new Range(_document.NewSpan(Span.Story, Span.Start, Span.End)); } }

        public Bookmarks Bookmarks { get { return Range.Bookmarks; } }

        /// <summary>Always empty: the stand-in holds no footnotes.</summary>
        public Footnotes Footnotes { get { return new Footnotes(new List<Footnote>()); } }

        /// <summary>
        /// Word also reports other kinds of selection, such as a column, a shape or no selection;
        /// this stub gives only an insertion point or a normal selection.
        /// </summary>
        public WdSelectionType Type { get { return Span.Start == Span.End ? WdSelectionType.wdSelectionIP : WdSelectionType.wdSelectionNormal; } }

        /// <summary>Moves by characters only: a selection collapses to its end, an insertion point moves one character.</summary>
        public int Move(ref object Unit, ref object Count)
        {
            // Word honours Unit and Count. This stub throws NotSupportedException unless both are
            // null or Type.Missing, so it only ever moves by one character.
            Args.RequireDefault(Unit, "Unit");
            Args.RequireDefault(Count, "Count");
            int moved = 1;
            if (Span.Start != Span.End)
            {
                Span.Start = Span.End;
            }
            else if (Span.End < Span.Story.Text.Length)
            {
                Span.Start = Span.End = Span.End + 1;
            }
            else
            {
                moved = 0;
            }
            _document.Application.RaiseSelectionChange((Document)_document, this);
            return moved;
        }

        internal void Set(Span span)
        {
            Span.Story = span.Story;
            Span.Start = span.Start;
            Span.End = span.End;
            _document.Application.RaiseSelectionChange((Document)_document, this);
        }
    }
}
