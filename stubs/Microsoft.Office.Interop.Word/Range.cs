// Stand-in for the Microsoft Word interop API (Microsoft.Office.Interop.Word): ranges, find and font.
// Plain in-memory behaviour, no COM.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public class Range
    {
        internal Range(Span span)
        {
            Span = span;
        }

        internal Span Span { get; }

        private _Document Doc { get { return Span.Story.Document; } }

        public int Start { get { return Span.Start; } }

        /// <summary>The setter clamps into the story; an End below Start moves Start to it.</summary>
        public int End
        {
            get { return Span.End; }
            set
            {
                Span.End = Math.Max(0, Math.Min(value, Span.Story.Text.Length));
                if (Span.End < Span.Start) Span.Start = Span.End;
            }
        }

        /// <summary>Reads the story text from Start to End; setting it replaces that text, keeping every position live.</summary>
        public string Text
        {
            get { return Span.Story.Text.Substring(Span.Start, Span.End - Span.Start); }
            set
            {
                int start = Span.Start;
                Span.Story.Replace(start, Span.End, value);
                Span.Start = start;
                Span.End = start + (value ?? string.Empty).Length;
            }
        }

        public Font Font { get { return new Font(Span); } }

        public Find Find { get { return new Find(this); } }

        public Application Application { get { return Doc.Application; } }

        /// <summary>Sets the document window's selection to this range.</summary>
        public void Select()
        {
            Doc.ActiveWindow.Selection.Set(Span);
        }

        public Bookmarks Bookmarks { get { return new Bookmarks(Doc, Span); } }

        /// <summary>The document's one section.</summary>
        public Sections Sections { get { return new Sections(new List<Section> { Doc.Section }); } }

        private int ActiveEnd { get { return Span.End > Span.Start ? Span.End - 1 : Span.Start; } }

        /// <summary>Only wdActiveEndAdjustedPageNumber: the page of the active-end character.</summary>
        public int get_Information(WdInformation Type)
        {
            if (Type != WdInformation.wdActiveEndAdjustedPageNumber) throw new NotSupportedException("The Word stand-in answers only wdActiveEndAdjustedPageNumber.");
            return Doc.PageAt(ActiveEnd);
        }
    }

    public class Find
    {
        private readonly Range _range;

        internal Find(Range range)
        {
            _range = range;
        }

        /// <summary>
        /// Searches case-insensitively within the range, or from its start to the story end when it is
        /// collapsed; a hit moves the owning range onto the match.
        /// </summary>
        public bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards, ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format, ref object ReplaceWith, ref object Replace, ref object MatchKashida, ref object MatchDiacritics, ref object MatchAlefHamza, ref object MatchControl)
        {
            foreach (object argument in new[] { MatchCase, MatchWholeWord, MatchWildcards, MatchSoundsLike, MatchAllWordForms, Forward, Wrap, Format, ReplaceWith, Replace, MatchKashida, MatchDiacritics, MatchAlefHamza, MatchControl })
            {
                Args.RequireDefault(argument, "a Find option");
            }
            string needle = Convert.ToString(FindText);
            Span span = _range.Span;
            string text = span.Story.Text;
            int end = span.Start == span.End ? text.Length : span.End;
            if (string.IsNullOrEmpty(needle)) return false;
            int hit = text.Substring(span.Start, end - span.Start).IndexOf(needle, StringComparison.OrdinalIgnoreCase);
            if (hit < 0) return false;
            span.Start += hit;
            span.End = span.Start + needle.Length;
            return true;
        }
    }

    /// <summary>The font of a range; the stand-in keeps struck-through text and no other formatting.</summary>
    public class Font
    {
        private readonly Span _span;

        internal Font(Span span)
        {
            _span = span;
        }

        /// <summary>
        /// -1 (True) when the range lies inside struck-through text, else 0 (False). Setting a value other than 0
        /// strikes the range through; setting 0 clears it from the range.
        /// </summary>
        public int StrikeThrough
        {
            get
            {
                return _span.Story.Struck.Any(s => s.Start <= _span.Start && _span.End <= s.End && s.Start < s.End) ? -1 : 0;
            }
            set
            {
                Story story = _span.Story;
                int start = _span.Start, end = _span.End;
                foreach (Span struck in story.Struck.Where(s => s.Start < end && start < s.End).ToList())
                {
                    story.Struck.Remove(struck);
                    if (struck.Start < start) story.Struck.Add(story.Document.NewSpan(story, struck.Start, start));
                    if (end < struck.End) story.Struck.Add(story.Document.NewSpan(story, end, struck.End));
                }
                if (value != 0) story.Struck.Add(story.Document.NewSpan(story, start, end));
            }
        }
    }
}
