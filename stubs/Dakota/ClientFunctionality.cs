// Stand-in for the Dakota citation engine: the Check Cite Format objects and actions the panes drive.
// Every action works on the document's cite bookmarks by the stand-in rules in CiteEngine.cs and ends
// with a rebuild; progress arguments (the caller's forms and view models) are ignored.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Dakota.AbstractDocLibrary;
using Dakota.Common.Utilities;
using Microsoft.Office.Interop.Word;

namespace Dakota.ClientFunctionality
{
    public class CheckCiteFormat : IDisposable
    {
        private static readonly Regex Tag = new Regex("<[^<>]*>");
        private static readonly Regex Token = new Regex(@"<[^<>]*>|\s+|[^<\s]+|<");

        public CheckCiteFormat(Document doc)
        {
            ODoc = doc;
        }

        public Document ODoc { get; }

        public List<DocToolsCite> Cites { get; internal set; }

        public DocToolsCite SelectedCitation { get; internal set; }

        public event EventHandler OnCiteListUpdate;

        internal void RaiseCiteListUpdate()
        {
            OnCiteListUpdate?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The cites of the last rebuild, or of the bookmarks now if there was none.</summary>
        internal List<DocToolsCite> CurrentCites()
        {
            return Cites ?? CiteEngine.Build(ODoc);
        }

        /// <summary>The non-ignored case and statute cites before cite; -1 means no bound on readOrderIndex.</summary>
        public List<DocToolsCite> get_parent_list(DocToolsCite cite, int fromIndex, int toIndex)
        {
            List<DocToolsCite> cites = CurrentCites();
            int index = (cites.FirstOrDefault(c => c.name == cite.name) ?? cite).readOrderIndex;
            return cites.Where(c => CiteEngine.IsAuthority(c) && c.readOrderIndex < index
                && (fromIndex < 0 || c.readOrderIndex >= fromIndex) && (toIndex < 0 || c.readOrderIndex <= toIndex)).ToList();
        }

        /// <summary>Records the parent override (null means none) and, with a parent, writes the re-rendered short form.</summary>
        public void UpdateParent(DocToolsCite cite, DocToolsCite newParent)
        {
            string text = newParent == null ? null : new ValidateReparent().Process(this, newParent, cite);
            CiteEngine.CiteState(ODoc, cite.name).ParentOverride = newParent == null ? "none" : newParent.name;
            if (text != null) CiteEngine.WriteCite(ODoc, cite.name, text);
            CiteEngine.Rebuild(this, cite.name);
            RaiseCiteListUpdate();
        }

        public List<DocToolsCite> GetAutoCorrectList()
        {
            return CurrentCites().Where(c => !c.isIgnored && !c.isConfirmed && c.isCorrectable).ToList();
        }

        public List<DocToolsCite> GetBatchUseCurrentCiteList()
        {
            return CurrentCites().Where(c => !c.isIgnored && !c.isConfirmed && !c.isCorrect).ToList();
        }

        /// <summary>
        /// Wraps each run of words of text that the word-level longest common subsequence with reference
        /// leaves out in &lt;added&gt;; tags are ignored when comparing, kept in the output, and never
        /// inside an added run.
        /// </summary>
        public string MarkUpDifferences(string reference, string text)
        {
            if (string.IsNullOrEmpty(text)) return text ?? string.Empty;
            string[] referenceWords = WordLcs.Words(Tag.Replace(reference ?? string.Empty, string.Empty));
            List<string> tokens = Token.Matches(text).Cast<Match>().Select(m => m.Value).ToList();
            // A word is a run of non-space characters; a tag inside it does not split it.
            int[] wordOf = new int[tokens.Count];
            List<string> words = new List<string>();
            bool inWord = false;
            for (int i = 0; i < tokens.Count; i++)
            {
                wordOf[i] = -1;
                if (IsTag(tokens[i])) continue;
                if (char.IsWhiteSpace(tokens[i][0]))
                {
                    inWord = false;
                    continue;
                }
                if (inWord) words[words.Count - 1] += tokens[i];
                else words.Add(tokens[i]);
                inWord = true;
                wordOf[i] = words.Count - 1;
            }
            bool[] kept = new bool[words.Count];
            WordLcs.Compare(words, referenceWords, kept, new bool[referenceWords.Length]);
            StringBuilder result = new StringBuilder();
            bool open = false;
            for (int i = 0; i < tokens.Count; i++)
            {
                bool added = wordOf[i] >= 0 && !kept[wordOf[i]];
                bool spaceInRun = wordOf[i] < 0 && !IsTag(tokens[i]) && i + 1 < tokens.Count && wordOf[i + 1] >= 0 && !kept[wordOf[i + 1]];
                if (open && !added && !spaceInRun)
                {
                    result.Append("</added>");
                    open = false;
                }
                if (added && !open)
                {
                    result.Append("<added>");
                    open = true;
                }
                result.Append(tokens[i]);
            }
            if (open) result.Append("</added>");
            return result.ToString();
        }

        private static bool IsTag(string token)
        {
            return token.Length > 1 && token[0] == '<';
        }

        public string ReadOriginalTextFromWordVariable(string citeName)
        {
            return CiteEngine.FindState(ODoc, citeName)?.Original ?? string.Empty;
        }

        /// <summary>Releases nothing: the instance stays usable.</summary>
        public void Dispose()
        {
        }
    }

    public class CheckCiteFormatException : Exception
    {
        public CheckCiteFormatException(string message)
            : base(message)
        {
        }
    }

    public class CheckCiteFormatHelpers
    {
        private readonly Document _doc;

        public CheckCiteFormatHelpers(Document doc)
        {
            _doc = doc;
        }

        /// <summary>Rebuilds the cites from the bookmarks, without scanning and without the event.</summary>
        public void UpdateDocumentCites(CheckCiteFormat ccf)
        {
            CiteEngine.Rebuild(ccf);
        }

        /// <summary>Sets managed in the document state and on the object; flag has no effect.</summary>
        public void ManageCite(DocToolsCite cite, bool flag)
        {
            CiteEngine.CiteState(_doc, cite.name).Managed = true;
            cite.isManaged = true;
        }
    }

    public class CCFAnalyzeAction
    {
        private readonly CheckCiteFormat _ccf;

        public CCFAnalyzeAction(CheckCiteFormat ccf)
        {
            _ccf = ccf;
        }

        /// <summary>Scan, rebuild, raise the event. newDoc has no effect: existing bookmarks and choices stay.</summary>
        public void Analyze(object progress, bool newDoc)
        {
            CiteEngine.Scan(_ccf.ODoc);
            CiteEngine.Rebuild(_ccf);
            _ccf.RaiseCiteListUpdate();
        }
    }

    public class RefreshDocumentCites
    {
        /// <summary>Scan and rebuild the whole document; the other arguments are only ever these defaults.</summary>
        public void Process(CheckCiteFormat ccf, bool allCites = true, DocToolsCite cite = null, bool rescan = true)
        {
            CiteEngine.Scan(ccf.ODoc);
            CiteEngine.Rebuild(ccf);
        }
    }

    public class UseSuggestionAction
    {
        private readonly CheckCiteFormat _ccf;

        public UseSuggestionAction(CheckCiteFormat ccf)
        {
            _ccf = ccf;
        }

        /// <summary>
        /// Keeps the cite's text as its original (first time only, and only when the text changes), writes text,
        /// rebuilds; the flags have no effect.
        /// </summary>
        public void UseSuggestion(DocToolsCite cite, string text, bool requiresRefresh, bool isCorrect, bool flag)
        {
            Apply(_ccf.ODoc, cite.name, text);
            CiteEngine.Rebuild(_ccf);
        }

        internal static void Apply(Document doc, string name, string text)
        {
            Bookmark mark = CiteEngine.Find(doc, name);
            if (mark == null) return;
            CiteState state = CiteEngine.CiteState(doc, name);
            if (state.Original == null && mark.Range.Text != text) state.Original = mark.Range.Text;
            CiteEngine.WriteCite(doc, name, text);
        }

        /// <summary>Writes a stored original back and clears it, then rebuilds and raises the event.</summary>
        public void UndoSuggestion(DocToolsCite cite, object progress)
        {
            CiteState state = CiteEngine.FindState(_ccf.ODoc, cite.name);
            if (state != null && state.Original != null)
            {
                CiteEngine.WriteCite(_ccf.ODoc, cite.name, state.Original);
                state.Original = null;
            }
            CiteEngine.Rebuild(_ccf);
            _ccf.RaiseCiteListUpdate();
        }
    }

    public class UseCurrentAction
    {
        private readonly CheckCiteFormat _ccf;

        public UseCurrentAction(CheckCiteFormat ccf)
        {
            _ccf = ccf;
        }

        public void UseCurrent(DocToolsCite cite, string text)
        {
            Bookmark mark = CiteEngine.Find(_ccf.ODoc, cite.name);
            if (mark != null && mark.Range.Text != text) CiteEngine.WriteCite(_ccf.ODoc, cite.name, text);
            CiteEngine.CiteState(_ccf.ODoc, cite.name).Confirmed = true;
            CiteEngine.Rebuild(_ccf);
        }

        public void AutoUseCurrentAll(List<DocToolsCite> cites)
        {
            foreach (DocToolsCite cite in cites) CiteEngine.CiteState(_ccf.ODoc, cite.name).Confirmed = true;
            CiteEngine.Rebuild(_ccf);
        }
    }

    public class AutoCorrectAction
    {
        private readonly CheckCiteFormat _ccf;

        public AutoCorrectAction(CheckCiteFormat ccf)
        {
            _ccf = ccf;
        }

        /// <summary>Uses the first suggestion of each cite that has one; one rebuild.</summary>
        public void AutoCorrect(List<DocToolsCite> cites)
        {
            foreach (DocToolsCite cite in cites.Where(c => c.suggestions != null && c.suggestions.Count > 0))
            {
                UseSuggestionAction.Apply(_ccf.ODoc, cite.name, cite.suggestions[0]);
            }
            CiteEngine.Rebuild(_ccf);
        }
    }

    public class SetOrRevertToCiteActions
    {
        private readonly CheckCiteFormat _ccf;

        public SetOrRevertToCiteActions(CheckCiteFormat ccf)
        {
            _ccf = ccf;
        }

        /// <summary>DT_n becomes DT_Ignore_n; returns the ignored cite and adds the short forms that referred to it to affected.</summary>
        public List<DocToolsCite> SetCiteNotACitation(DocToolsCite cite, List<DocToolsCite> affected)
        {
            List<string> children = _ccf.CurrentCites().Where(c => c.refers_to != null && c.refers_to.name == cite.name).Select(c => c.name).ToList();
            Bookmark mark = CiteEngine.Find(_ccf.ODoc, cite.name);
            string newName = CiteEngine.IgnoredName(cite.name);
            if (mark != null && !CiteEngine.IsIgnored(mark.Name)) CiteEngine.Rename(_ccf.ODoc, mark, newName);
            CiteEngine.Rebuild(_ccf);
            affected.AddRange(_ccf.Cites.Where(c => children.Contains(c.name)));
            return _ccf.Cites.Where(c => c.name == newName).ToList();
        }

        /// <summary>The ignored cite holding the selection start.</summary>
        public DocToolsCite GetCiteToRevert()
        {
            int start = _ccf.ODoc.ActiveWindow.Selection.Start;
            DocToolsCite cite = CiteEngine.Build(_ccf.ODoc).FirstOrDefault(c => c.isIgnored && c.Start <= start && start <= c.End);
            if (cite == null) throw new CheckCiteFormatException("Selection contains no recognized citation.");
            return cite;
        }

        /// <summary>DT_Ignore_n becomes DT_n; returns the restored cite and adds the old object to toDelete.</summary>
        public List<DocToolsCite> RevertToCitation(DocToolsCite cite, List<DocToolsCite> toDelete)
        {
            Bookmark mark = CiteEngine.Find(_ccf.ODoc, cite.name);
            string newName = CiteEngine.RestoredName(cite.name);
            if (mark != null && CiteEngine.IsIgnored(mark.Name)) CiteEngine.Rename(_ccf.ODoc, mark, newName);
            CiteEngine.Rebuild(_ccf);
            toDelete.Add(cite);
            return _ccf.Cites.Where(c => c.name == newName).ToList();
        }
    }

    public class AnalyzeParentTreeAction
    {
        private readonly CheckCiteFormat _ccf;

        public AnalyzeParentTreeAction(CheckCiteFormat ccf)
        {
            _ccf = ccf;
        }

        /// <summary>Rebuilds, which derives the parents of every cite again; operation has no effect.</summary>
        public void AnalyzeParentTree(List<DocToolsCite> cites, string operation, object progress)
        {
            CiteEngine.Rebuild(_ccf);
        }
    }

    public class BatchNotCiteAction
    {
        private readonly CheckCiteFormat _ccf;

        public BatchNotCiteAction(CheckCiteFormat ccf)
        {
            _ccf = ccf;
        }

        /// <summary>Every non-ignored cite overlapping the selection becomes ignored.</summary>
        public void BatchNotCite(object progress)
        {
            Document doc = _ccf.ODoc;
            Range selection = doc.ActiveWindow.Selection.Range;
            if (selection.End - selection.Start < 3) throw new CheckCiteFormatException("Selection too short to contain a valid citation.");
            List<Bookmark> marks = CiteEngine.CiteBookmarks(doc).Where(b => !CiteEngine.IsIgnored(b.Name) && CiteEngine.Overlaps(b, selection.Start, selection.End)).ToList();
            if (marks.Count == 0) throw new CheckCiteFormatException("No citations were found in the selected text.");
            foreach (Bookmark mark in marks) CiteEngine.Rename(doc, mark, CiteEngine.IgnoredName(mark.Name));
            CiteEngine.Rebuild(_ccf, CiteEngine.IgnoredName(marks[0].Name));
            _ccf.RaiseCiteListUpdate();
        }
    }

    public class AddCiteAction
    {
        /// <summary>Marks the selection, trimmed of surrounding spaces, as a new cite; isRevertToCite has no effect.</summary>
        public void Process(CheckCiteFormat ccf, object progress, bool isRevertToCite)
        {
            Document doc = ccf.ODoc;
            Range selection = doc.ActiveWindow.Selection.Range;
            CiteEngine.CheckSelection(doc, selection.Start, selection.End, null);
            string text = selection.Text;
            int start = selection.Start + text.Length - text.TrimStart().Length;
            int end = selection.End - (text.Length - text.TrimEnd().Length);
            string name = CiteEngine.NewName(doc, CiteEngine.CitePrefix);
            doc.Bookmarks.Add(name, doc.Range(start, end));
            CiteEngine.Rebuild(ccf, name);
            ccf.RaiseCiteListUpdate();
        }
    }

    public class ValidateUserCiteAction
    {
        /// <summary>Checks text on its own, without writing it.</summary>
        public Opinion_T ValidateUserCite(CheckCiteFormat ccf, DocToolsCite cite, string text)
        {
            ParsedCite parsed = CiteEngine.Parse(text);
            if (parsed == null) return new Opinion_T { markup = string.Empty, short_text = text };
            string shortText = parsed.Kind != CiteKind.ShortForm ? parsed.ShortText
                : cite != null && cite.refers_to != null ? cite.refers_to.shortText : text;
            return new Opinion_T { markup = parsed.Markup, short_text = shortText };
        }
    }

    public class ValidateReparent
    {
        /// <summary>The text the short form cite would have with newParent as its parent.</summary>
        public string Process(CheckCiteFormat ccf, DocToolsCite newParent, DocToolsCite cite)
        {
            List<DocToolsCite> cites = ccf.CurrentCites();
            DocToolsCite child = cite == null ? null : cites.FirstOrDefault(c => c.name == cite.name);
            DocToolsCite parent = newParent == null ? null : cites.FirstOrDefault(c => c.name == newParent.name);
            if (child == null || child.Parsed == null || child.Parsed.Kind != CiteKind.ShortForm
                || parent == null || !CiteEngine.IsAuthority(parent) || parent.readOrderIndex >= child.readOrderIndex)
            {
                throw new CheckCiteFormatException("The parent cite selected is invalid.");
            }
            string pin = child.Parsed.Pin;
            if (CiteEngine.NearestAuthority(cites, child) == parent) return "Id." + (pin.Length > 0 ? " at " + pin : string.Empty);
            ParsedCite p = parent.Parsed;
            if (p.Kind == CiteKind.Case) return p.FirstParty + ", " + p.Volume + " " + p.Reporter + " " + (pin.Length > 0 ? "at " + pin : p.FirstPage);
            return p.Corrected;
        }
    }

    /// <summary>A window of document text around a cite, for moving the cite's boundaries.</summary>
    public class EditCiteBoundaryClass : IDisposable
    {
        private readonly CheckCiteFormat _ccf;
        private readonly string _name;
        private Range _window;

        public EditCiteBoundaryClass(CheckCiteFormat ccf, DocToolsCite cite, int leftOffset, int rightOffset)
        {
            _ccf = ccf;
            _name = cite.name;
            _window = CiteRange;
            IncreaseRange(leftOffset, rightOffset);
        }

        private Range CiteRange
        {
            get
            {
                Bookmark mark = CiteEngine.Find(_ccf.ODoc, _name);
                if (mark == null) throw new CheckCiteFormatException("Selection contains no recognized citation.");
                return mark.Range;
            }
        }

        public string Text { get { return _window.Text; } }

        public int citeStart { get { return CiteRange.Start - _window.Start; } }

        public int citeEnd { get { return CiteRange.End - _window.Start; } }

        /// <summary>Widens the window by these amounts, clamped to the document.</summary>
        public void IncreaseRange(int left, int right)
        {
            _window = _ccf.ODoc.Range(_window.Start - left, _window.End + right);
        }

        /// <summary>Moves the cite's bookmark onto selectedText, preferring the occurrence overlapping the cite.</summary>
        public string Commit(string selectedText, object progress)
        {
            string text = Text;
            int citeFrom = citeStart, citeTo = citeEnd, first = -1, found = -1;
            for (int i = string.IsNullOrEmpty(selectedText) ? -1 : text.IndexOf(selectedText, StringComparison.Ordinal); i >= 0; i = text.IndexOf(selectedText, i + 1, StringComparison.Ordinal))
            {
                if (first < 0) first = i;
                if (i < citeTo && citeFrom < i + selectedText.Length)
                {
                    found = i;
                    break;
                }
            }
            if (found < 0) found = first;
            if (found < 0) throw new CheckCiteFormatException("Selection contains invalid element(s).");
            Document doc = _ccf.ODoc;
            int start = _window.Start + found, end = start + selectedText.Length;
            CiteEngine.CheckSelection(doc, start, end, _name);
            doc.Bookmarks.Add(_name, doc.Range(start, end));
            CiteEngine.Rebuild(_ccf, _name);
            _ccf.RaiseCiteListUpdate();
            return _name;
        }

        /// <summary>Nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    public class DakotaClientLoggingManager
    {
        private DakotaClientLoggingManager()
        {
        }

        public static DakotaClientLoggingManager Instance { get; } = new DakotaClientLoggingManager();

        public void LogException(MethodBase method, Exception e)
        {
            Trace.WriteLine((method == null ? string.Empty : method.Name) + ": " + e);
        }
    }

    public class DakotaClientMethodLogger
    {
        private readonly string _method;

        public DakotaClientMethodLogger(MethodBase method)
        {
            _method = method == null ? string.Empty : method.Name;
            Trace.WriteLine("Enter " + _method);
        }

        public void LogMethodExit()
        {
            Trace.WriteLine("Exit " + _method);
        }
    }

    /// <summary>The stand-in has no catalogue of formats: every document is checked by the same rules.</summary>
    public class CitationFormat
    {
        private CitationFormat(string title)
        {
            Title = title;
        }

        public string Title { get; }

        public static CitationFormat GetCitationFormat(string format)
        {
            return new CitationFormat(format);
        }
    }

    /// <summary>Interprets CiteShepSignal codes: a small fixed table; an unknown code has no title and no image.</summary>
    public static class SignalList
    {
        private static readonly string[] Titles = { "Positive treatment", "Cautionary treatment", "Negative treatment" };

        /// <summary>The blank placeholder image shipped beside the assemblies, relative to their folder.</summary>
        public static string GetImageLocation(int signal)
        {
            return GetTitle(signal).Length == 0 ? string.Empty : System.IO.Path.Combine("Signals", "Signal" + signal + ".png");
        }

        public static string GetTitle(int signal)
        {
            return signal >= 1 && signal <= Titles.Length ? Titles[signal - 1] : string.Empty;
        }
    }
}
