// Stand-in for the Dakota citation engine: the internal model shared by every Dakota type. It recognises
// cites by three plain patterns (case, statute, short form), marks them with DT_<n> bookmarks in the main
// story, keeps per-document state in memory, and reads citator signals from the folder that DAKOTA_SOURCES
// names (see SourceFolder). It does not rebuild the real engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Dakota.AbstractDocLibrary;
using Microsoft.Office.Interop.Word;

namespace Dakota.ClientFunctionality
{
    internal enum CiteKind { Case, Statute, ShortForm }

    /// <summary>What the patterns read from one cite text.</summary>
    internal sealed class ParsedCite
    {
        internal CiteKind Kind;
        internal string Corrected, Markup, ShortText;
        internal string FirstParty, Parties, Volume, Reporter, FirstPage;
        internal string Pin = string.Empty;
        /// <summary>The span of the text that holds the pinpoint with its separator (empty where one would go).</summary>
        internal int PinStart, PinEnd;
    }

    /// <summary>Per cite number: what the real engine would store in the document.</summary>
    internal sealed class CiteState
    {
        internal bool Confirmed, Managed;
        internal string Original;
        /// <summary>A cite name, "none", or null for no override.</summary>
        internal string ParentOverride;
    }

    internal sealed class DocState
    {
        internal readonly Dictionary<string, CiteState> Cites = new Dictionary<string, CiteState>();
        internal int NextN = 1;
        internal readonly HashSet<Tuple<string, string>> NotQuotes = new HashSet<Tuple<string, string>>();
    }

    internal static class CiteEngine
    {
        internal const string CitePrefix = "DT_", IgnorePrefix = "DT_Ignore_", QuotePrefix = "CQ_Confirmed_";

        private const string Sp = @"[ \t]+", Os = @"[ \t]*";
        // A party word is capitalised; an introductory signal is not part of the case name. Lowercase joining
        // words may stand between party words, never first or last.
        private const string Word = @"(?!(?:See|Also|But|Cf|Accord|Contra|Compare|In|Under|Following|Unlike|As|Per|Citing|Quoting)\b)[A-Z][\w'&.\-]*";
        private const string Join = @"(?:of|the|and|for|ex" + Sp + @"rel\.)" + Sp;
        private const string Party = Word + "(?:" + Sp + "(?:" + Join + ")*" + Word + ")*";
        private const string Pinpoint = @"\d+(?:[-–]\d+)?";
        private const string Case = @"(?<![\w'&.\-])(?<p1>" + Party + ")" + Sp + @"(?<v>vs?\.?)" + Sp + "(?<p2>" + Party + ")"
            + "(?:" + Os + "," + Os + "|" + Sp + @")(?<vol>\d+)" + Sp + @"(?<rep>[A-Za-z][A-Za-z0-9.]*(?:" + Sp + "[A-Za-z0-9][A-Za-z0-9.]*)*?)"
            + Sp + @"(?<page>\d+)(?:" + Os + "," + Os + "(?<pin>" + Pinpoint + "))?" + Os + @"\((?:(?<court>[^()\r]*?)" + Sp + @")?(?<year>\d{4})\)";
        private const string Statute = @"(?<![\w.])(?<title>\d+)" + Sp + @"(?<code>[A-Z][A-Za-z]*\.(?:[A-Za-z]+\.)*[A-Za-z]*)" + Sp
            + "(?<sig>§§?)" + Os + @"(?<sec>\d[0-9A-Za-z\-]*(?:\([0-9A-Za-z]+\))*)";
        private const string Short = @"(?<![A-Za-z])(?<id>[Ii]d\.)(?:" + Sp + "at" + Sp + "(?<spin>" + Pinpoint + "))?";
        private const string Any = "(?<case>" + Case + ")|(?<statute>" + Statute + ")|(?<short>" + Short + ")";

        // Alternation order gives case over statute over short form at one position.
        private static readonly Regex ScanPattern = new Regex(Any);
        private static readonly Regex WholePattern = new Regex(@"\A(?:" + Any + @")\z");
        private static readonly Regex Spaces = new Regex(@"[ \t]+");
        private static readonly Regex TrailingPin = new Regex(@"(?<![\w.])at" + Sp + "(?<pin>" + Pinpoint + @")\z");
        private static readonly ConditionalWeakTable<Document, DocState> States = new ConditionalWeakTable<Document, DocState>();

        internal static DocState State(Document doc)
        {
            return States.GetValue(doc, d => new DocState());
        }

        internal static bool IsCite(string name)
        {
            return name.StartsWith(CitePrefix, StringComparison.OrdinalIgnoreCase);
        }

        internal static bool IsIgnored(string name)
        {
            return name.StartsWith(IgnorePrefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The cite number part of DT_n or DT_Ignore_n, so both names share one state.</summary>
        private static string Key(string name)
        {
            return name.Substring(IsIgnored(name) ? IgnorePrefix.Length : CitePrefix.Length);
        }

        internal static string IgnoredName(string name)
        {
            return IgnorePrefix + Key(name);
        }

        internal static string RestoredName(string name)
        {
            return CitePrefix + Key(name);
        }

        internal static CiteState CiteState(Document doc, string name)
        {
            DocState state = State(doc);
            if (!state.Cites.TryGetValue(Key(name), out CiteState cite)) state.Cites[Key(name)] = cite = new CiteState();
            return cite;
        }

        internal static CiteState FindState(Document doc, string name)
        {
            if (string.IsNullOrEmpty(name) || !IsCite(name)) return null;
            State(doc).Cites.TryGetValue(Key(name), out CiteState cite);
            return cite;
        }

        internal static List<Bookmark> CiteBookmarks(Document doc)
        {
            return doc.Bookmarks.Cast<Bookmark>().Where(b => IsCite(b.Name)).ToList();
        }

        internal static Bookmark Find(Document doc, string name)
        {
            return doc.Bookmarks.Cast<Bookmark>().FirstOrDefault(b => b.Name == name);
        }

        /// <summary>The next free name with this prefix; one counter per document serves every prefix.</summary>
        internal static string NewName(Document doc, string prefix)
        {
            DocState state = State(doc);
            HashSet<string> used = new HashSet<string>(doc.Bookmarks.Cast<Bookmark>().Select(b => b.Name), StringComparer.OrdinalIgnoreCase);
            int n = state.NextN;
            while (used.Contains(CitePrefix + n) || used.Contains(IgnorePrefix + n) || used.Contains(QuotePrefix + n)) n++;
            state.NextN = n + 1;
            return prefix + n;
        }

        private static string Collapse(string text)
        {
            return Spaces.Replace(text, " ");
        }

        /// <summary>Checks a text on its own: null when it matches no pattern.</summary>
        internal static ParsedCite Parse(string text)
        {
            Match m = WholePattern.Match((text ?? string.Empty).Trim());
            return m.Success ? Read(m) : null;
        }

        private static ParsedCite Read(Match m)
        {
            ParsedCite p = new ParsedCite();
            if (m.Groups["case"].Success)
            {
                Group page = m.Groups["page"], pin = m.Groups["pin"], vol = m.Groups["vol"];
                p.Kind = CiteKind.Case;
                p.FirstParty = Collapse(m.Groups["p1"].Value);
                p.Parties = p.FirstParty + " v. " + Collapse(m.Groups["p2"].Value);
                p.Volume = vol.Value;
                p.Reporter = Collapse(m.Groups["rep"].Value);
                p.FirstPage = page.Value;
                string rest = Collapse(m.Value.Substring(vol.Index - m.Index));
                p.Corrected = p.Parties + ", " + rest;
                p.Markup = "<i>" + p.Parties + "</i>, " + rest;
                p.ShortText = p.Volume + " " + p.Reporter + " " + p.FirstPage;
                p.Pin = pin.Value;
                p.PinStart = page.Index + page.Length - m.Index;
                p.PinEnd = pin.Success ? pin.Index + pin.Length - m.Index : p.PinStart;
            }
            else if (m.Groups["statute"].Success)
            {
                p.Kind = CiteKind.Statute;
                p.Corrected = p.Markup = p.ShortText = m.Groups["title"].Value + " " + m.Groups["code"].Value + " " + m.Groups["sig"].Value + " " + m.Groups["sec"].Value;
                p.PinStart = p.PinEnd = m.Length;
            }
            else
            {
                Group id = m.Groups["id"], pin = m.Groups["spin"];
                string rest = pin.Success ? " at " + pin.Value : string.Empty;
                p.Kind = CiteKind.ShortForm;
                p.Corrected = "Id." + rest;
                p.Markup = "<i>Id.</i>" + rest;
                p.Pin = pin.Value;
                p.PinStart = id.Index + id.Length - m.Index;
                p.PinEnd = pin.Success ? pin.Index + pin.Length - m.Index : p.PinStart;
            }
            return p;
        }

        /// <summary>The text with its pinpoint set to page (", page" or, for a short form, " at page"); null if unrecognised.</summary>
        internal static string WithPinpoint(string text, string page)
        {
            ParsedCite p = Parse(text);
            if (p == null) return null;
            string trimmed = text.Trim();
            return trimmed.Substring(0, p.PinStart) + (p.Kind == CiteKind.ShortForm ? " at " : ", ") + page + trimmed.Substring(p.PinEnd);
        }

        /// <summary>Drops empty cite bookmarks, then marks every pattern match that overlaps no cite bookmark.</summary>
        internal static void Scan(Document doc)
        {
            foreach (Bookmark mark in CiteBookmarks(doc))
            {
                Range range = mark.Range;
                if (range.Start == range.End) mark.Delete();
            }
            List<Range> known = CiteBookmarks(doc).Select(b => b.Range).ToList();
            // The text of an inserted table of authorities holds no new cites.
            for (int i = 1; i <= doc.TablesOfAuthorities.Count; i++)
            {
                known.Add(doc.TablesOfAuthorities[i].Range);
            }
            foreach (Match m in ScanPattern.Matches(doc.Content.Text))
            {
                int end = m.Index + m.Length;
                if (known.Any(r => r.Start < end && m.Index < r.End)) continue;
                doc.Bookmarks.Add(NewName(doc, CitePrefix), doc.Range(m.Index, end));
            }
        }

        /// <summary>One new DocToolsCite per cite bookmark, in document order.</summary>
        internal static List<DocToolsCite> Build(Document doc)
        {
            List<DocToolsCite> cites = new List<DocToolsCite>();
            foreach (Bookmark mark in CiteBookmarks(doc))
            {
                Range range = mark.Range;
                DocToolsCite cite = new DocToolsCite
                {
                    name = mark.Name,
                    fullText = range.Text,
                    readOrderIndex = cites.Count,
                    page = Convert.ToString(range.get_Information(WdInformation.wdActiveEndAdjustedPageNumber)),
                    Start = range.Start,
                    End = range.End,
                };
                cites.Add(cite);
                cite.markup = cite.shortText = cite.fullText;
                if (IsIgnored(mark.Name))
                {
                    cite.isIgnored = true;
                    continue;
                }
                CiteState state = FindState(doc, mark.Name);
                cite.isConfirmed = state != null && state.Confirmed;
                cite.isManaged = state != null && state.Managed;
                cite.Parsed = Parse(cite.fullText);
                if (cite.Parsed == null && state != null && state.ParentOverride != null && state.ParentOverride != "none")
                {
                    // A short form given another parent is written "<party>, <volume> <reporter> at <pin>", which
                    // no pattern reads: it stays a short form of that parent, with its pinpoint.
                    cite.Parsed = new ParsedCite { Kind = CiteKind.ShortForm, Corrected = cite.fullText, Markup = cite.fullText };
                    cite.Parsed.Pin = TrailingPin.Match(cite.fullText.Trim()).Groups["pin"].Value;
                }
                if (cite.Parsed == null)
                {
                    cite.isNotUnderstandable = true;
                    continue;
                }
                cite.markup = cite.Parsed.Markup;
                if (cite.Parsed.Kind != CiteKind.ShortForm)
                {
                    cite.shortText = cite.Parsed.ShortText;
                    SetCorrectness(cite);
                }
            }
            foreach (DocToolsCite cite in cites.Where(c => c.Parsed != null && c.Parsed.Kind == CiteKind.ShortForm))
            {
                cite.refers_to = Parent(doc, cites, cite);
                if (cite.refers_to == null)
                {
                    cite.isUnknown = true;
                    continue;
                }
                cite.shortText = cite.refers_to.shortText;
                SetCorrectness(cite);
            }
            foreach (DocToolsCite cite in cites.Where(c => c.Parsed != null && !c.isUnknown))
            {
                if (SourceFolder.TryReadSignal(cite.shortText, out int signal, out string link))
                {
                    cite.CiteShepSignal = signal;
                    cite.CiteShepSignalLink = link;
                }
            }
            return cites;
        }

        private static void SetCorrectness(DocToolsCite cite)
        {
            cite.isCorrect = cite.Parsed.Corrected == cite.fullText;
            cite.isCorrectable = !cite.isCorrect;
            cite.suggestions = cite.isCorrectable ? new List<string> { cite.Parsed.Corrected } : null;
        }

        internal static bool IsAuthority(DocToolsCite cite)
        {
            return !cite.isIgnored && cite.Parsed != null && cite.Parsed.Kind != CiteKind.ShortForm;
        }

        /// <summary>The nearest preceding case or statute cite.</summary>
        internal static DocToolsCite NearestAuthority(List<DocToolsCite> cites, DocToolsCite cite)
        {
            return cites.Take(cite.readOrderIndex).LastOrDefault(IsAuthority);
        }

        private static DocToolsCite Parent(Document doc, List<DocToolsCite> cites, DocToolsCite cite)
        {
            string parent = FindState(doc, cite.name)?.ParentOverride;
            if (parent == "none") return null;
            DocToolsCite chosen = parent == null ? null : cites.FirstOrDefault(c => c.name == parent && IsAuthority(c));
            return chosen ?? NearestAuthority(cites, cite);
        }

        /// <summary>Rebuilds Cites; SelectedCitation is the named cite, or else the one holding the selection start.</summary>
        internal static void Rebuild(CheckCiteFormat ccf, string selected = null)
        {
            ccf.Cites = Build(ccf.ODoc);
            if (selected != null)
            {
                ccf.SelectedCitation = ccf.Cites.FirstOrDefault(c => c.name == selected);
                return;
            }
            int start = ccf.ODoc.ActiveWindow.Selection.Start;
            ccf.SelectedCitation = ccf.Cites.FirstOrDefault(c => c.Start <= start && start <= c.End);
        }

        /// <summary>Writes a cite's text, marks it again over the new text and clears confirmed.</summary>
        internal static void WriteCite(Document doc, string name, string text)
        {
            Bookmark mark = Find(doc, name);
            if (mark == null) return;
            text = text ?? string.Empty;
            Range range = mark.Range;
            int start = range.Start;
            range.Text = text;
            doc.Bookmarks.Add(name, doc.Range(start, start + text.Length));
            CiteState(doc, name).Confirmed = false;
        }

        /// <summary>Marks the same range under a new name and drops the old bookmark.</summary>
        internal static void Rename(Document doc, Bookmark mark, string newName)
        {
            doc.Bookmarks.Add(newName, mark.Range);
            mark.Delete();
        }

        internal static bool Overlaps(Bookmark mark, int start, int end)
        {
            Range range = mark.Range;
            return range.Start < end && start < range.End;
        }

        /// <summary>The selection check of a new cite span; ignoreName is the cite being edited, if any.</summary>
        internal static void CheckSelection(Document doc, int start, int end, string ignoreName)
        {
            if (end - start < 3) throw new CheckCiteFormatException("Selection too short to contain a valid citation.");
            if (doc.Range(start, end).Text.IndexOf('\r') >= 0) throw new CheckCiteFormatException("Selection too large to contain a valid citation (e.g. multiple paragraphs).");
            int known = CiteBookmarks(doc).Count(b => b.Name != ignoreName && Overlaps(b, start, end));
            if (known == 1) throw new CheckCiteFormatException("Selection contains known citation.");
            if (known > 1) throw new CheckCiteFormatException("Selection contains multiple recognized citations.");
        }
    }
}
