// Stand-in for the Microsoft Word interop API (Microsoft.Office.Interop.Word): bookmarks, footnotes (none),
// variables and tables of authorities. Plain in-memory behaviour, no COM.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>The bookmarks of a document, or those overlapping a range or selection, ordered by Start.</summary>
    public class Bookmarks : IEnumerable
    {
        private readonly _Document _document;
        private readonly Span _within;

        internal Bookmarks(_Document document, Span within)
        {
            _document = document;
            _within = within;
        }

        public IEnumerator GetEnumerator()
        {
            IEnumerable<Bookmark> marks = _document.BookmarkList;
            if (_within != null) marks = marks.Where(b => _within.Overlaps(b.Span));
            return marks.OrderBy(b => b.Span.Start).ToList().GetEnumerator();
        }

        /// <summary>Adds the bookmark over the range, replacing any bookmark of the same name.</summary>
        public Bookmark Add(string Name, Range Range)
        {
            // This stub takes any name; Word rejects a bookmark name that does not start with a
            // letter, holds characters other than letters, digits and underscores, or runs past 40
            // characters.
            _document.BookmarkList.RemoveAll(b => b.Name == Name);
            Bookmark bookmark = new Bookmark(_document, Name, _document.NewSpan(Range.Span.Story, Range.Start, Range.End));
            _document.BookmarkList.Add(bookmark);
            return bookmark;
        }
    }

    public class Bookmark
    {
        private readonly _Document _document;

        internal Bookmark(_Document document, string name, Span span)
        {
            _document = document;
            Name = name;
            Span = span;
        }

        internal Span Span { get; }

        public string Name { get; }

        public Range Range { get { return new Range(_document.NewSpan(Span.Story, Span.Start, Span.End)); } }

        public void Delete()
        {
            _document.BookmarkList.Remove(this);
        }
    }

    public class Footnotes : IEnumerable
    {
        private readonly List<Footnote> _notes;

        internal Footnotes(List<Footnote> notes)
        {
            _notes = notes;
        }

        public int Count { get { return _notes.Count; } }

        public IEnumerator GetEnumerator()
        {
            return _notes.GetEnumerator();
        }
    }

    /// <summary>A footnote; the stand-in holds none.</summary>
    public class Footnote
    {
        private Footnote()
        {
        }

        public Range Range { get; }
    }

    public class Variables : IEnumerable
    {
        private readonly _Document _document;

        internal Variables(_Document document)
        {
            _document = document;
        }

        public IEnumerator GetEnumerator()
        {
            return _document.VariableList.ToList().GetEnumerator();
        }

        public Variable Add(string Name, object Value)
        {
            // A name already in use gives a second variable in this stub; Word raises an error
            // when a variable of that name already exists.
            Variable variable = new Variable(Name) { Value = Convert.ToString(Value) };
            _document.VariableList.Add(variable);
            return variable;
        }
    }

    public class Variable
    {
        internal Variable(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string Value { get; set; }
    }

    public class TablesOfAuthorities
    {
        private readonly _Document _document;

        internal TablesOfAuthorities(_Document document)
        {
            _document = document;
        }

        public int Count { get { return _document.TableList.Count; } }

        /// <summary>1-based.</summary>
        public TableOfAuthorities this[int Index] { get { return _document.TableList[Index - 1]; } }

        public TableOfAuthorities Add(Range Range)
        {
            TableOfAuthorities table = new TableOfAuthorities(_document, _document.NewSpan(Range.Span.Story, Range.Start, Range.End));
            _document.TableList.Add(table);
            return table;
        }
    }

    public class TableOfAuthorities
    {
        private readonly _Document _document;
        private readonly Span _span;

        internal TableOfAuthorities(_Document document, Span span)
        {
            _document = document;
            _span = span;
        }

        public Range Range { get { return new Range(_document.NewSpan(_span.Story, _span.Start, _span.End)); } }
    }
}
