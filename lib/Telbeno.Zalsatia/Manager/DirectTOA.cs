using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Dakota.AbstractDocLibrary;
using Dakota.ClientFunctionality;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Manager.WordAbstractDoc;

namespace Telbeno.Zalsatia.Manager
{
    /// <summary>
    /// Builds a document's Table of Authorities from the cites the citation engine finds: one
    /// entry per authority, under headings chosen by the layout preference, rearranged by the
    /// user, and written into the document.
    /// </summary>
    public class DirectTOA
    {
        /// <summary>
        /// The group whose entries show without a heading row.
        /// </summary>
        public const string NO_HEADING_NAME = "No Heading";

        /// <summary>
        /// A pinpoint with its comma: before a case's closing parenthetical, or at the end.
        /// </summary>
        private static readonly Regex Pinpoint = new Regex(@",\s*\d+(?:[-–]\d+)?(?=\s*(?:\([^()]*\))?$)");

        private readonly Document _document;
        private readonly CheckCiteFormat _checkCiteFormat;
        private readonly HashSet<string> _deletedEntries = new HashSet<string>();
        private readonly HashSet<string> _deletedCites = new HashSet<string>();
        private string _layout;
        private bool _isCustom;

        /// <summary>
        /// Creates the table builder for a document.
        /// </summary>
        /// <param name="doc">The document.</param>
        public DirectTOA(Document doc)
        {
            _document = doc;
            _checkCiteFormat = new CheckCiteFormat(doc);
        }

        /// <summary>
        /// Raised after a change made through this object that the pane must show.
        /// </summary>
        public event EventHandler OnTOAListUpdate;

        /// <summary>
        /// The headings offered for a new heading.
        /// </summary>
        public List<string> system_category_list { get; } = new List<string> { "Cases", "Statutes", "Other Authorities" };

        /// <summary>
        /// The headings in display order, each with its entries; null before <see cref="Analyze"/>.
        /// </summary>
        public List<Tuple<string, List<TOA_Entry>>> TOA_List { get; private set; }

        /// <summary>
        /// The cites of the entries, from the last analysis.
        /// </summary>
        public List<DocToolsCite> Cites { get; private set; }

        /// <summary>
        /// Whether the user has rearranged the table through this object.
        /// </summary>
        public bool hasCustomTOALayout()
        {
            return _isCustom;
        }

        /// <summary>
        /// Finds the document's cites and builds the table.
        /// </summary>
        /// <param name="preferencesXml">The preference XML naming the layout.</param>
        /// <param name="flag">Has no effect.</param>
        /// <param name="progress">The progress view model, passed on to the engine.</param>
        public void Analyze(string preferencesXml, bool flag, object progress)
        {
            _layout = ReadLayout(preferencesXml);
            new CCFAnalyzeAction(_checkCiteFormat).Analyze(progress, false);
            Build();
        }

        /// <summary>
        /// Lays the entries out again for new preferences, without looking for cites again.
        /// </summary>
        /// <param name="preferencesXml">The preference XML naming the layout.</param>
        /// <param name="progress">Not used.</param>
        public void UpdatePreferences(string preferencesXml, object progress)
        {
            _layout = ReadLayout(preferencesXml);
            // Choosing another layout than Custom drops the user's arrangement.
            if (_layout != "Custom")
            {
                _isCustom = false;
            }

            Build();
        }

        /// <summary>
        /// Appends an empty heading.
        /// </summary>
        /// <param name="heading">The heading's name.</param>
        public void AddTOAHeading(string heading)
        {
            if (string.IsNullOrWhiteSpace(heading))
            {
                throw new TableOfAuthorityException("Table of Authority heading cannot be null or empty.");
            }

            TOA_List.Add(Tuple.Create(heading, new List<TOA_Entry>()));
            Changed();
        }

        /// <summary>
        /// Marks the Word selection as a cite and adds it to the table. The engine's selection
        /// messages reach the caller unchanged.
        /// </summary>
        public void AddToaEntry()
        {
            new AddCiteAction().Process(_checkCiteFormat, null, false);
            Build();
            OnTOAListUpdate?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Renames a heading.
        /// </summary>
        /// <param name="heading">The heading, by its name.</param>
        /// <param name="newHeading">The new name.</param>
        public void RenameHeading(TOA_Entry heading, string newHeading)
        {
            int index = HeadingIndex(heading.entry_text);
            TOA_List[index] = Tuple.Create(newHeading, TOA_List[index].Item2);
            Changed();
        }

        /// <summary>
        /// Removes a heading, if the item names one; otherwise removes the entry, which stays
        /// out of later analyses.
        /// </summary>
        /// <param name="item">The heading or entry.</param>
        public void DeleteEntry(TOA_Entry item)
        {
            int index = HeadingIndex(item.entry_text);
            if (index >= 0)
            {
                TOA_List.RemoveAt(index);
            }
            else
            {
                HeadingOf(item).Item2.RemoveAll(e => e.entry_text == item.entry_text);
                _deletedEntries.Add(item.entry_text);
            }

            _isCustom = true;
        }

        /// <summary>
        /// Removes one cite from its entry, and the entry once it has no cites; the cite stays
        /// out of later analyses.
        /// </summary>
        /// <param name="cite">The cite.</param>
        public void DeleteEntry(DocToolsCite cite)
        {
            foreach (Tuple<string, List<TOA_Entry>> heading in TOA_List)
            {
                foreach (TOA_Entry entry in heading.Item2)
                {
                    if (entry.cites.RemoveAll(c => c.name == cite.name) > 0 && entry.cites.Count == 0)
                    {
                        heading.Item2.Remove(entry);
                        break;
                    }
                }
            }

            _deletedCites.Add(cite.name);
            _isCustom = true;
        }

        /// <summary>
        /// Swaps a heading with the heading before it.
        /// </summary>
        /// <param name="heading">The heading, by its name.</param>
        public void MoveHeadingUp(TOA_Entry heading)
        {
            MoveHeading(heading.entry_text, -1);
        }

        /// <summary>
        /// Swaps a heading with the heading after it.
        /// </summary>
        /// <param name="heading">The heading, by its name.</param>
        public void MoveHeadingDown(TOA_Entry heading)
        {
            MoveHeading(heading.entry_text, 1);
        }

        /// <summary>
        /// Swaps an entry with the entry before it under its heading.
        /// </summary>
        /// <param name="entry">The entry.</param>
        public void MoveEntryUp(TOA_Entry entry)
        {
            MoveEntry(entry, -1);
        }

        /// <summary>
        /// Swaps an entry with the entry after it under its heading.
        /// </summary>
        /// <param name="entry">The entry.</param>
        public void MoveEntryDown(TOA_Entry entry)
        {
            MoveEntry(entry, 1);
        }

        /// <summary>
        /// Moves an entry to the end of another heading.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="newHeading">The name of the heading.</param>
        public void MoveTOACitation(TOA_Entry entry, string newHeading)
        {
            List<TOA_Entry> target = TOA_List.First(h => h.Item1 == newHeading).Item2;
            List<TOA_Entry> source = HeadingOf(entry).Item2;
            TOA_Entry moved = source.First(e => e.entry_text == entry.entry_text);
            source.Remove(moved);
            target.Add(moved);
            Changed();
        }

        /// <summary>
        /// The pages of an entry's cites.
        /// </summary>
        /// <param name="heading">The name of the entry's heading.</param>
        /// <param name="entryText">The entry's text.</param>
        /// <returns>The distinct pages, in order of first appearance.</returns>
        public List<string> get_toa_entry_pages(string heading, string entryText)
        {
            return Pages(TOA_List.First(h => h.Item1 == heading).Item2.First(e => e.entry_text == entryText));
        }

        /// <summary>
        /// Writes the table into the document: a paragraph per heading and one per entry (its
        /// text, a tab, its pages). An existing table is replaced; otherwise the table goes in at
        /// the selection.
        /// </summary>
        public void InsertTOA()
        {
            StringBuilder text = new StringBuilder();
            foreach (Tuple<string, List<TOA_Entry>> heading in TOA_List)
            {
                if (heading.Item1 != NO_HEADING_NAME)
                {
                    text.Append(heading.Item1).Append('\r');
                }

                foreach (TOA_Entry entry in heading.Item2)
                {
                    text.Append(CommonFunctions.CorrectMarkUp(entry.entry_text)).Append('\t')
                        .Append(string.Join(", ", Pages(entry))).Append('\r');
                }
            }

            TablesOfAuthorities tables = _document.TablesOfAuthorities;
            if (tables.Count > 0)
            {
                tables[1].Range.Text = text.ToString();
            }
            else
            {
                int start = _document.ActiveWindow.Selection.Start;
                _document.Range(start, start).Text = text.ToString();
                tables.Add(_document.Range(start, start + text.Length));
            }
        }

        private static List<string> Pages(TOA_Entry entry)
        {
            return entry.cites.Select(c => c.page).Distinct().ToList();
        }

        private static string ReadLayout(string preferencesXml)
        {
            try
            {
                return (string)XElement.Parse(preferencesXml).Element("Layout");
            }
            catch (Exception ex) when (ex is XmlException || ex is ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// The category of an entry by its text: "Cases", "Statutes" or "Other Authorities".
        /// </summary>
        private string Category(string entryText)
        {
            string text = CommonFunctions.CorrectMarkUp(entryText);
            return system_category_list[text.Contains(" v. ") ? 0 : text.Contains("§") ? 1 : 2];
        }

        /// <summary>
        /// The heading the layout gives an entry: its category, or none for the general purpose
        /// layout (also the layout when none or an unknown one is named).
        /// </summary>
        private string DefaultHeading(TOA_Entry entry)
        {
            bool byCategory = _layout == "CasesStatutes" || _layout == "Jurisdiction" || _layout == "Custom";
            return byCategory ? Category(entry.entry_text) : NO_HEADING_NAME;
        }

        /// <summary>
        /// Makes the entries from the engine's cites and lays them out. The user's arrangement,
        /// once there is one, is kept: its entries stay where they are and new entries go under
        /// the heading the layout gives them.
        /// </summary>
        private void Build()
        {
            Dictionary<string, TOA_Entry> entries = new Dictionary<string, TOA_Entry>();
            Cites = new List<DocToolsCite>();
            foreach (DocToolsCite cite in _checkCiteFormat.Cites)
            {
                if (cite.isIgnored || cite.isUnknown || _deletedCites.Contains(cite.name))
                {
                    continue;
                }

                string text = cite.refers_to != null ? Pinpoint.Replace(cite.refers_to.markup, string.Empty)
                    : cite.isNotUnderstandable ? cite.fullText
                    : Pinpoint.Replace(cite.markup, string.Empty);
                if (_deletedEntries.Contains(text))
                {
                    continue;
                }

                TOA_Entry entry;
                if (!entries.TryGetValue(text, out entry))
                {
                    entry = new TOA_Entry { entry_text = text };
                    entries.Add(text, entry);
                }

                entry.cites.Add(cite);
                Cites.Add(cite);
            }

            List<Tuple<string, List<TOA_Entry>>> layout = new List<Tuple<string, List<TOA_Entry>>>();
            if (_isCustom)
            {
                foreach (Tuple<string, List<TOA_Entry>> heading in TOA_List)
                {
                    List<TOA_Entry> kept = heading.Item2.Where(e => entries.ContainsKey(e.entry_text)).Select(e => entries[e.entry_text]).ToList();
                    layout.Add(Tuple.Create(heading.Item1, kept));
                }
            }

            HashSet<TOA_Entry> placed = new HashSet<TOA_Entry>(layout.SelectMany(h => h.Item2));
            IEnumerable<TOA_Entry> unplaced = entries.Values
                .Where(e => !placed.Contains(e))
                .OrderBy(e => system_category_list.IndexOf(DefaultHeading(e)))
                .ThenBy(e => CommonFunctions.CorrectMarkUp(e.entry_text), StringComparer.CurrentCultureIgnoreCase);
            foreach (TOA_Entry entry in unplaced)
            {
                string name = DefaultHeading(entry);
                Tuple<string, List<TOA_Entry>> heading = layout.FirstOrDefault(h => h.Item1 == name);
                if (heading == null)
                {
                    heading = Tuple.Create(name, new List<TOA_Entry>());
                    layout.Add(heading);
                }

                heading.Item2.Add(entry);
            }

            TOA_List = layout;
        }

        private int HeadingIndex(string name)
        {
            return TOA_List.FindIndex(h => h.Item1 == name);
        }

        private Tuple<string, List<TOA_Entry>> HeadingOf(TOA_Entry entry)
        {
            return TOA_List.First(h => h.Item2.Any(e => e.entry_text == entry.entry_text));
        }

        /// <summary>
        /// Swaps a heading with the nearest named heading in the given direction, if there is one.
        /// </summary>
        private void MoveHeading(string name, int step)
        {
            int index = HeadingIndex(name);
            int other = index + step;
            while (other >= 0 && other < TOA_List.Count && TOA_List[other].Item1 == NO_HEADING_NAME)
            {
                other += step;
            }

            if (other >= 0 && other < TOA_List.Count)
            {
                Tuple<string, List<TOA_Entry>> heading = TOA_List[index];
                TOA_List[index] = TOA_List[other];
                TOA_List[other] = heading;
                Changed();
            }
        }

        /// <summary>
        /// Swaps an entry with its neighbour in the given direction under its heading, if there is one.
        /// </summary>
        private void MoveEntry(TOA_Entry entry, int step)
        {
            List<TOA_Entry> entries = HeadingOf(entry).Item2;
            int index = entries.FindIndex(e => e.entry_text == entry.entry_text);
            int other = index + step;
            if (other >= 0 && other < entries.Count)
            {
                TOA_Entry moved = entries[index];
                entries[index] = entries[other];
                entries[other] = moved;
                Changed();
            }
        }

        /// <summary>
        /// Records a change by the user and tells the pane.
        /// </summary>
        private void Changed()
        {
            _isCustom = true;
            OnTOAListUpdate?.Invoke(this, EventArgs.Empty);
        }
    }
}
