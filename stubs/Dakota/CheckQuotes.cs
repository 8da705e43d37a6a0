// Stand-in for the Dakota citation engine: the Check Quotes entry point. It finds quoted passages followed
// by a cite in the same paragraph and compares them with the source texts of the folder that
// DAKOTA_SOURCES names (see SourceFolder; there is no server).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dakota.AbstractDocLibrary;
using Dakota.Common;
using Microsoft.Office.Interop.Word;

namespace Dakota.ClientFunctionality
{
    public class CheckQuotes
    {
        private static readonly Regex QuotePattern = new Regex("[“\"]([^“”\"\\r]+)[”\"]");
        private readonly Document _doc;
        private List<Quotation> _quotes = new List<Quotation>();

        public CheckQuotes(Document doc)
        {
            _doc = doc;
        }

        /// <summary>Scans cites, then finds and compares the quotations; isNewDoc has no effect.</summary>
        public void Initialize(object progress, bool isNewDoc)
        {
            CiteEngine.Scan(_doc);
            List<DocToolsCite> cites = CiteEngine.Build(_doc).Where(c => !c.isIgnored).ToList();
            DocState state = CiteEngine.State(_doc);
            string text = _doc.Content.Text;
            _quotes = new List<Quotation>();
            foreach (Match m in QuotePattern.Matches(text))
            {
                int after = m.Index + m.Length;
                int paragraphEnd = text.IndexOf('\r', after);
                if (paragraphEnd < 0) paragraphEnd = text.Length;
                DocToolsCite cite = cites.FirstOrDefault(c => c.Start >= after && c.Start < paragraphEnd);
                if (cite == null || state.NotQuotes.Contains(Tuple.Create(m.Groups[1].Value, cite.name))) continue;
                Group quote = m.Groups[1];
                _quotes.Add(new Quotation(_doc, _doc.Range(quote.Index, quote.Index + quote.Length), cite));
            }
        }

        public List<Quotation> getQuoteList()
        {
            return _quotes;
        }

        /// <summary>Marks the quote with a CQ_Confirmed_n bookmark (once).</summary>
        public void SetQuoteAsUserConfirmed(Quotation q)
        {
            Range range = q.quoteRange;
            bool marked = _doc.Bookmarks.Cast<Bookmark>().Any(b => b.Name.StartsWith(CiteEngine.QuotePrefix, StringComparison.OrdinalIgnoreCase)
                && b.Range.Start == range.Start && b.Range.End == range.End);
            if (!marked) _doc.Bookmarks.Add(CiteEngine.NewName(_doc, CiteEngine.QuotePrefix), range);
        }

        /// <summary>Drops the quote and remembers it (by quote text and cite name) for later runs.</summary>
        public void SetQuoteAsNotAQuotation(Quotation q)
        {
            _quotes.Remove(q);
            CiteEngine.State(_doc).NotQuotes.Add(Tuple.Create(q.userQuote, q.cite.CiteID));
        }
    }
}
