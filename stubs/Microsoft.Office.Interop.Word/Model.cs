// Stand-in for the Microsoft Word interop API (Microsoft.Office.Interop.Word): the text model behind every
// Word type of this folder. Plain in-memory behaviour, no COM and no layout: a story is a string, '\f' is a
// page break, positions are 0-based character offsets, and every span handed out stays live across edits.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>A text story: the main text of a document.</summary>
    internal sealed class Story
    {
        internal Story(_Document document, string text)
        {
            Document = document;
            Text = text ?? string.Empty;
        }

        internal _Document Document { get; }
        internal string Text { get; private set; }
        /// <summary>The struck-through parts of the text, live spans kept through edits.</summary>
        internal List<Span> Struck { get; } = new List<Span>();

        /// <summary>
        /// Replaces [start, end) with text. Offsets at or after the end shift by the change in length, offsets
        /// inside the removed span move to its start; this holds for every live span of this story, except that
        /// text inserted at the end of a span stays outside it, as Word keeps it out of a bookmark.
        /// </summary>
        internal void Replace(int start, int end, string text)
        {
            text = text ?? string.Empty;
            Text = Text.Substring(0, start) + text + Text.Substring(end);
            int delta = text.Length - (end - start);
            foreach (Span span in Document.LiveSpans(this))
            {
                bool endsAtInsertion = start == end && span.End == start && span.Start < start;
                span.Start = Shift(span.Start, start, end, delta);
                if (!endsAtInsertion) span.End = Shift(span.End, start, end, delta);
            }
        }

        private static int Shift(int offset, int start, int end, int delta)
        {
            if (offset >= end) return offset + delta;
            return offset > start ? start : offset;
        }
    }

    /// <summary>A live (story, Start, End) span, kept up to date by the story's edits.</summary>
    internal sealed class Span
    {
        internal Span(Story story, int start, int end)
        {
            Story = story;
            Start = start;
            End = end;
        }

        internal Story Story { get; set; }
        internal int Start { get; set; }
        internal int End { get; set; }

        internal bool Overlaps(Span other)
        {
            if (other.Story != Story) return false;
            if (Start == End) return other.Start <= Start && Start < other.End;
            return other.Start < End && Start < other.End;
        }
    }

    public delegate void ApplicationEvents4_WindowSelectionChangeEventHandler(Selection Sel);

    public enum WdInformation { wdActiveEndAdjustedPageNumber = 1 }

    public enum WdSelectionType { wdSelectionIP = 1, wdSelectionNormal = 2 }

    public enum WdHeaderFooterIndex { wdHeaderFooterPrimary = 1, wdHeaderFooterFirstPage = 2, wdHeaderFooterEvenPages = 3 }

    public enum WdPageNumberStyle { wdPageNumberStyleArabic = 0, wdPageNumberStyleUppercaseRoman = 1, wdPageNumberStyleLowercaseRoman = 2 }

    internal static class Args
    {
        internal static bool IsDefault(object value)
        {
            return value == null || value == System.Type.Missing;
        }

        internal static void RequireDefault(object value, string name)
        {
            if (!IsDefault(value)) throw new NotSupportedException("The Word stand-in does not honour " + name + ".");
        }
    }
}
