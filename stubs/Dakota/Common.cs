// Stand-in for the Dakota citation engine: quotations, their colour-coded comparison with the source text
// read from the folder that DAKOTA_SOURCES names, and the word-level longest common subsequence the
// stand-in compares with. Plain rules; it does not rebuild the real engine.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dakota.AbstractDocLibrary;
using Dakota.ClientFunctionality;
using Dakota.Common.Data.LevStructs;
using Dakota.Common.Utilities;
using Microsoft.Office.Interop.Word;

namespace Dakota.Common
{
    /// <summary>A quoted passage of the document, its cite, and how it compares with the cite's source.</summary>
    public class Quotation
    {
        private static readonly Regex StarPage = new Regex(@"\*\d+");
        private readonly Document _doc;
        private readonly Range _span;
        private readonly string _source;
        private bool _match;

        internal Quotation(Document doc, Range span, DocToolsCite docCite)
        {
            _doc = doc;
            _span = span;
            DocToolsCite authority = docCite.Parsed != null && docCite.Parsed.Kind == CiteKind.ShortForm && docCite.refers_to != null ? docCite.refers_to : docCite;
            cite = new QuotationCite
            {
                CiteID = docCite.name,
                originalCite = docCite.fullText,
                tabName = authority.Parsed != null && authority.Parsed.Kind == CiteKind.Case ? authority.Parsed.Parties : authority.fullText,
                citationPin = docCite.Parsed != null ? docCite.Parsed.Pin : string.Empty,
                Quotation = this,
            };
            isManaged = docCite.isManaged;
            // The source is read by the cite's shortText (a short form uses its parent's).
            _source = SourceFolder.SourceText(docCite.shortText);
            Compare();
        }

        public string userQuote { get; set; }
        public string fullCaseText { get; set; }
        public string caseTextForQuote { get; set; }
        public string suggestedQuote { get; set; }
        public bool isManaged { get; set; }
        public QuotationCite cite { get; set; }
        public ColorCodedQuote CCForQuote { get; set; }

        /// <summary>A new range over the quoted text on each read.</summary>
        public Range quoteRange { get { return _doc.Range(_span.Start, _span.End); } }

        /// <summary>True unless the quote occurs verbatim in the source; flag has no effect.</summary>
        public bool isInvalidQuoteByComparison(bool flag)
        {
            return !_match;
        }

        /// <summary>Writes text over the quote and compares again.</summary>
        public void setWordQuote(Document doc, string text)
        {
            _span.Text = text;
            Compare();
        }

        /// <summary>Selects the quote; flag has no effect.</summary>
        public void showWordQuote(Document doc, bool flag)
        {
            quoteRange.Select();
        }

        internal void Compare()
        {
            userQuote = _span.Text;
            CCForQuote = new ColorCodedQuote();
            cite.suggestedCites = new List<string>();
            _match = false;
            if (_source == null)
            {
                fullCaseText = caseTextForQuote = suggestedQuote = CQErrorMessageGenerator.SourceNotFound;
                return;
            }
            fullCaseText = _source;
            // Source words, each with the page of the last *<n> marker before it (0: none).
            List<string> words = new List<string>();
            List<int> pages = new List<int>();
            int page = 0;
            bool marked = false;
            foreach (string token in WordLcs.Words(StarPage.Replace(_source, " $0 ")))
            {
                if (StarPage.Match(token).Length == token.Length && int.TryParse(token.Substring(1), out int n))
                {
                    page = n;
                    marked = true;
                    continue;
                }
                words.Add(token);
                pages.Add(page);
            }
            string[] quote = WordLcs.Words(StarPage.Replace(userQuote, " "));
            int at = Locate(words, quote);
            if (at < 0)
            {
                caseTextForQuote = suggestedQuote = CQErrorMessageGenerator.QuoteNotFound;
                return;
            }
            string[] passage = words.GetRange(at, quote.Length).ToArray();
            caseTextForQuote = suggestedQuote = _match ? userQuote : string.Join(" ", passage);
            CCForQuote.ccrUser = Colour(quote, passage, ColorEnum.Red);
            CCForQuote.ccrSuggest = Colour(WordLcs.Words(StarPage.Replace(suggestedQuote, " ")), quote, ColorEnum.Green);
            CCForQuote.ccrCaseText = Colour(WordLcs.Words(StarPage.Replace(caseTextForQuote, " ")), quote, ColorEnum.Green);
            if (marked && pages[at] > 0 && pages[at].ToString() != cite.citationPin)
            {
                string suggested = CiteEngine.WithPinpoint(cite.originalCite, pages[at].ToString());
                if (suggested != null) cite.suggestedCites.Add(suggested);
            }
        }

        /// <summary>The start of a verbatim occurrence (a match), else of the best same-length window sharing at least half the words in order; -1 if neither.</summary>
        private int Locate(List<string> words, string[] quote)
        {
            int k = quote.Length;
            if (k == 0 || k > words.Count) return -1;
            for (int i = 0; i + k <= words.Count; i++)
            {
                if (words.GetRange(i, k).SequenceEqual(quote))
                {
                    _match = true;
                    return i;
                }
            }
            int best = 0, at = -1;
            for (int i = 0; i + k <= words.Count; i++)
            {
                int shared = WordLcs.Compare(quote, words.GetRange(i, k), null, null);
                if (2 * shared >= k && shared > best)
                {
                    best = shared;
                    at = i;
                }
            }
            return at;
        }

        /// <summary>One entry per word; a word the longest common subsequence with other leaves out gets the colour missing.</summary>
        private static List<ColorCodedResult> Colour(IList<string> words, IList<string> other, ColorEnum missing)
        {
            bool[] kept = new bool[words.Count];
            WordLcs.Compare(words, other, kept, new bool[other.Count]);
            return words.Select((w, i) => new ColorCodedResult { lexeme = w, colorForWord = kept[i] ? ColorEnum.Unknown : missing }).ToList();
        }
    }

    /// <summary>The cite of a quotation.</summary>
    public class QuotationCite
    {
        public string CiteID { get; set; }
        public string originalCite { get; set; }
        public string tabName { get; set; }
        public string citationPin { get; set; }
        public List<string> suggestedCites { get; set; } = new List<string>();

        internal Quotation Quotation { get; set; }

        /// <summary>Writes text over the cite in the active document, then compares its quotation again.</summary>
        public void setWordCite(Application app, string text)
        {
            CiteEngine.WriteCite(app.ActiveDocument, CiteID, text);
            originalCite = text;
            citationPin = CiteEngine.Parse(text)?.Pin ?? string.Empty;
            Quotation.Compare();
        }
    }
}

namespace Dakota.Common.Data.LevStructs
{
    public enum ColorEnum { Unknown, Red, Green, Blue }

    public class ColorCodedResult
    {
        /// <summary>One word.</summary>
        public string lexeme { get; set; }
        public ColorEnum colorForWord { get; set; }
    }

    /// <summary>The words of the user's quote, the suggested quote and the source passage, in sentence order.</summary>
    public class ColorCodedQuote
    {
        public List<ColorCodedResult> ccrUser { get; set; } = new List<ColorCodedResult>();
        public List<ColorCodedResult> ccrSuggest { get; set; } = new List<ColorCodedResult>();
        public List<ColorCodedResult> ccrCaseText { get; set; } = new List<ColorCodedResult>();
    }
}

namespace Dakota.Common.Utilities
{
    public class CQErrorMessageGenerator
    {
        internal const string SourceNotFound = "The source document for this citation could not be found.";
        internal const string QuoteNotFound = "The quotation could not be found in the source document.";
        private static readonly CQErrorMessageGenerator Instance = new CQErrorMessageGenerator();

        private CQErrorMessageGenerator()
        {
        }

        public static CQErrorMessageGenerator GetInstance()
        {
            return Instance;
        }

        public bool isADocumentFindingErrorMessage(string text)
        {
            return text == SourceNotFound || text == QuoteNotFound;
        }
    }

    /// <summary>Word-level longest common subsequence, shared by MarkUpDifferences and the quote comparison.</summary>
    internal static class WordLcs
    {
        private static readonly char[] Space = { ' ', '\t', '\r', '\n', '\v', '\f', '\u00a0' };

        internal static string[] Words(string text)
        {
            return (text ?? string.Empty).Split(Space, System.StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>The length of the subsequence; when given, inA/inB flag the words that belong to it.</summary>
        internal static int Compare(IList<string> a, IList<string> b, bool[] inA, bool[] inB)
        {
            int[,] length = new int[a.Count + 1, b.Count + 1];
            for (int i = a.Count - 1; i >= 0; i--)
            {
                for (int j = b.Count - 1; j >= 0; j--)
                {
                    length[i, j] = a[i] == b[j] ? length[i + 1, j + 1] + 1 : System.Math.Max(length[i + 1, j], length[i, j + 1]);
                }
            }
            if (inA == null) return length[0, 0];
            for (int i = 0, j = 0; i < a.Count && j < b.Count;)
            {
                if (a[i] == b[j])
                {
                    inA[i++] = true;
                    inB[j++] = true;
                }
                else if (length[i + 1, j] >= length[i, j + 1]) i++;
                else j++;
            }
            return length[0, 0];
        }
    }
}
