// Stand-in for the WordRake suggestion engine (WordRake.Core): rakes a document's text for a fixed list of
// wordy phrases, strikes each through in the document, keeps the suggestions in memory, and writes a
// replacement into the document on Accept.
// Not the real engine, which works against a server.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Word;

namespace WordRake.Core
{
    /// <summary>The kind of a suggestion: a replacement, or a deletion (empty replacement).</summary>
    public enum ActionType
    {
        Suggested,
        Deleted
    }
}

namespace WordRake.Core.Word
{
    using WordRake.Core.Documents;

    public class WordDocumentContext
    {
        public WordDocumentContext(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    public interface IWordServiceProvider
    {
        IRakeService GetRakeServiceForContext(Document document);
    }
}

namespace WordRake.Core.Word.Windows
{
    using WordRake.Core.Documents;
    using WordRake.Core.Windows;

    /// <summary>Keeps one suggestion store per Document object, raked on first use.</summary>
    public class WordServiceProvider : IWordServiceProvider
    {
        private readonly ConditionalWeakTable<Document, SuggestionStore> _stores = new ConditionalWeakTable<Document, SuggestionStore>();

        public IRakeService GetRakeServiceForContext(Document document)
        {
            return new RakeService(document, StoreFor(document));
        }

        internal SuggestionStore StoreFor(Document document)
        {
            return _stores.GetValue(document, d => new SuggestionStore(d));
        }
    }
}

namespace WordRake.Core.Windows
{
    using WordRake.Core.Documents;

    public class RakeService : IRakeService
    {
        private readonly Document _document;
        private readonly SuggestionStore _store;

        internal RakeService(Document document, SuggestionStore store)
        {
            _document = document;
            _store = store;
        }

        private Selection Selection { get { return _document.ActiveWindow.Selection; } }

        /// <summary>
        /// The suggestion whose span holds the selection start; of two adjacent ones, the one that starts there.
        /// </summary>
        private Suggestion Current
        {
            get
            {
                int start = Selection.Start;
                return _store.Ordered().LastOrDefault(s => s.Span.Start <= start && start <= s.Span.End);
            }
        }

        public bool HasPendingSuggestions { get { return _store.Items.Count > 0; } }

        public bool IsSuggestionSelected { get { return Current != null; } }

        public void Accept()
        {
            Suggestion current = Current;
            if (current == null) return;
            _store.Remove(current);
            current.Span.Text = current.Replacement;
        }

        public void Reject()
        {
            Suggestion current = Current;
            if (current != null) _store.Remove(current);
        }

        public void RejectAll()
        {
            foreach (Suggestion suggestion in _store.Ordered())
            {
                _store.Remove(suggestion);
            }
        }

        /// <summary>Selects the first suggestion starting at or after the selection end, wrapping to the first.</summary>
        public void GoToNext()
        {
            List<Suggestion> ordered = _store.Ordered();
            if (ordered.Count == 0) return;
            int end = Selection.Range.End;
            Suggestion next = ordered.FirstOrDefault(s => s.Span.Start >= end) ?? ordered[0];
            next.Span.Select();
        }
    }
}

namespace WordRake.Core.Documents
{
    public interface IRakeService
    {
        void Accept();
        void Reject();
        void RejectAll();
        void GoToNext();
        bool HasPendingSuggestions { get; }
        bool IsSuggestionSelected { get; }
    }

    public interface ISuggestionStore
    {
        ISuggestionRange First { get; }
        ISuggestionRange GetSuggestionAfterRange(ISuggestionRange range);
    }

    public interface ISuggestionRange
    {
        ActionType ActionType { get; }
        Range Range { get; }
    }

    public interface IRakeOperation
    {
        bool Advance();
    }

    /// <summary>One suggestion: a live span of the document and its replacement.</summary>
    internal class Suggestion : ISuggestionRange
    {
        private readonly Document _document;

        internal Suggestion(Document document, int start, int end, string replacement)
        {
            _document = document;
            Span = document.Range(start, end);
            Replacement = replacement;
        }

        internal Range Span { get; }

        internal string Replacement { get; }

        public ActionType ActionType { get { return Replacement.Length == 0 ? ActionType.Deleted : ActionType.Suggested; } }

        /// <summary>A new host range over the suggestion's current span on each read.</summary>
        public Range Range { get { return _document.Range(Span.Start, Span.End); } }
    }

    internal class SuggestionStore : ISuggestionStore
    {
        private static readonly Dictionary<string, string> Replacements = new Dictionary<string, string>
        {
            { "due to the fact that", "because" },
            { "at this point in time", "now" },
            { "for the purpose of", "for" },
            { "in the event that", "if" },
            { "with regard to", "about" },
            { "in order to", "to" },
            { "prior to", "before" },
            { "very", "" },
            { "really", "" },
            { "quite", "" },
        };

        private static readonly Regex Phrases = new Regex(
            @"\b(" + string.Join("|", Replacements.Keys.OrderByDescending(k => k.Length).Select(Regex.Escape)) + @")\b",
            RegexOptions.IgnoreCase);

        /// <summary>Rakes the document text once, left to right, longest phrase first, without overlaps, and strikes each phrase through.</summary>
        internal SuggestionStore(Document document)
        {
            string text = document.Content.Text;
            foreach (Match match in Phrases.Matches(text))
            {
                string replacement = Replacements[match.Value.ToLowerInvariant()];
                int end = match.Index + match.Length;
                if (replacement.Length == 0 && end < text.Length && text[end] == ' ')
                {
                    end++;
                }
                else if (replacement.Length > 0 && char.IsUpper(match.Value[0]))
                {
                    replacement = char.ToUpperInvariant(replacement[0]) + replacement.Substring(1);
                }
                Items.Add(new Suggestion(document, match.Index, end, replacement));
                Items[Items.Count - 1].Span.Font.StrikeThrough = -1;
            }
        }

        internal List<Suggestion> Items { get; } = new List<Suggestion>();

        /// <summary>Drops the suggestion and clears its strikethrough.</summary>
        internal void Remove(Suggestion suggestion)
        {
            suggestion.Span.Font.StrikeThrough = 0;
            Items.Remove(suggestion);
        }

        internal List<Suggestion> Ordered()
        {
            return Items.OrderBy(s => s.Span.Start).ToList();
        }

        public ISuggestionRange First { get { return Ordered().FirstOrDefault(); } }

        /// <summary>The first suggestion starting at or after the range's end, even if that range was removed since.</summary>
        public ISuggestionRange GetSuggestionAfterRange(ISuggestionRange range)
        {
            int end = ((Suggestion)range).Span.End;
            return Ordered().FirstOrDefault(s => s.Span.Start >= end && s != range);
        }
    }
}
