/*
 * Tests DirectTOA, which finds citations in a Word document, groups each authority under headings
 * chosen by the layout in the TOA preference XML, and lets the user reorder, rename, move and
 * delete entries. Any such change turns the layout into Custom. Each test analyses a fresh
 * DirectTOA over one two-page document, and Analyze must run before TOA_List is read. Shape
 * flattens TOA_List into "Heading: entry; entry | Heading: ..." so one string comparison checks
 * both the grouping and the order.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Manager.WordAbstractDoc;
using Xunit;

namespace Telbeno.Zalsatia.TaskPane.Tests
{
    public class DirectTOATests
    {
        /// <summary>
        /// The form feed starts page 2, so Smith is cited on both pages: pinpoint 5 and "Id. at 7"
        /// on page 1, pinpoint 9 on page 2.
        /// </summary>
        private const string Text = "Smith v. Jones, 1 U.S. 2, 5 (1990). Id. at 7. 42 U.S.C. § 1983. Adams v. Baker, 3 F.3d 4 (2001).\f"
            + "Smith v. Jones, 1 U.S. 2, 9 (1990). ";

        /// <summary>
        /// Entry texts drop pinpoints, and case names carry italic tags while the statute carries
        /// none.
        /// </summary>
        private const string Smith = "<i>Smith v. Jones</i>, 1 U.S. 2 (1990)";
        private const string Adams = "<i>Adams v. Baker</i>, 3 F.3d 4 (2001)";
        private const string Statute = "42 U.S.C. § 1983";

        private readonly Document _document = new Document(new Application(), "Brief", Text);

        private static string Layout(string layout)
        {
            return "<TOAPreferences><Layout>" + layout + "</Layout></TOAPreferences>";
        }

        private static string Shape(DirectTOA toa)
        {
            return string.Join(" | ", toa.TOA_List.Select(h => h.Item1 + ": " + string.Join("; ", h.Item2.Select(e => e.entry_text))));
        }

        private DirectTOA Analyzed(string preferencesXml)
        {
            DirectTOA toa = new DirectTOA(_document);
            toa.Analyze(preferencesXml, false, null);
            return toa;
        }

        [Theory]
        [InlineData("GeneralPurpose", "No Heading: " + Statute + "; " + Adams + "; " + Smith)]
        [InlineData("CasesStatutes", "Cases: " + Adams + "; " + Smith + " | Statutes: " + Statute)]
        public void EntriesAreGroupedByLayout(string layout, string expected)
        {
            // GeneralPurpose puts everything under one heading in sorted order, with the digit-led
            // statute first; CasesStatutes splits cases from statutes.
            Assert.Equal(expected, Shape(Analyzed(Layout(layout))));
        }

        [Fact]
        public void PinpointsAndShortFormsJoinTheirAuthority()
        {
            DirectTOA toa = Analyzed(null);

            TOA_Entry smith = toa.TOA_List.Single().Item2.Single(e => e.entry_text == Smith);
            // Each full cite keeps its pinpoint, and the "Id." short form joins the authority
            // cited just before it. That makes five cites in all: three for Smith, one statute and
            // Adams.
            Assert.Equal(new[] { "Smith v. Jones, 1 U.S. 2, 5 (1990)", "Id. at 7", "Smith v. Jones, 1 U.S. 2, 9 (1990)" }, smith.cites.Select(c => c.fullText));
            // Pages come back as strings, one per page with a cite, so the page-2 pinpoint adds
            // "2".
            Assert.Equal(new[] { "1", "2" }, toa.get_toa_entry_pages(DirectTOA.NO_HEADING_NAME, Smith));
            Assert.Equal(5, toa.Cites.Count);
            Assert.False(toa.hasCustomTOALayout());
        }

        [Fact]
        public void UserChangesSurviveAnotherAnalysis()
        {
            DirectTOA toa = Analyzed(Layout("CasesStatutes"));
            int updates = 0;
            // The handler is attached after the first analysis, so that analysis is not counted.
            toa.OnTOAListUpdate += (sender, e) => updates++;

            toa.MoveHeadingDown(new TOA_Entry { entry_text = "Cases" });
            toa.AddTOAHeading("Federal");
            // After the heading move, index 1 is Cases, so its first entry is Adams.
            toa.MoveTOACitation(toa.TOA_List[1].Item2[0], "Federal");
            toa.RenameHeading(new TOA_Entry { entry_text = "Federal" }, "U.S. Federal");
            toa.MoveHeadingUp(new TOA_Entry { entry_text = "U.S. Federal" });
            // Index 0 is now Statutes, whose single entry is the statute; the heading itself
            // stays, empty.
            toa.DeleteEntry(toa.TOA_List[0].Item2.Single());
            TOA_Entry smith = toa.TOA_List[2].Item2.Single();
            // The last cite of Smith is the page-2 pinpoint, so only page "1" remains.
            toa.DeleteEntry(smith.cites.Last());
            toa.Analyze(Layout("Custom"), false, null);

            Assert.Equal(5, updates);
            Assert.True(toa.hasCustomTOALayout());
            // An empty heading still appears, so its joined entry text is blank after the colon.
            Assert.Equal("Statutes:  | U.S. Federal: " + Adams + " | Cases: " + Smith, Shape(toa));
            Assert.Equal(new[] { "1" }, toa.get_toa_entry_pages("Cases", Smith));
            // A whitespace-only heading name is rejected with TableOfAuthorityException.
            Assert.Throws<TableOfAuthorityException>(() => toa.AddTOAHeading(" "));

            // Choosing a layout other than Custom lays the remaining entries out afresh.
            toa.UpdatePreferences(Layout("CasesStatutes"), null);
            Assert.False(toa.hasCustomTOALayout());
            // The deleted statute stays deleted, so no Statutes heading comes back and Adams
            // rejoins Smith under Cases.
            Assert.Equal("Cases: " + Adams + "; " + Smith, Shape(toa));
        }

        [Fact]
        public void MovingEntriesSwapsNeighboursUnderTheirHeading()
        {
            DirectTOA toa = Analyzed(Layout("CasesStatutes"));
            // Holds the live list under Cases, so it reflects later moves.
            List<TOA_Entry> cases = toa.TOA_List[0].Item2;

            // Moves past the ends of a list change nothing, so the layout stays as chosen.
            toa.MoveEntryUp(cases[0]);
            toa.MoveEntryDown(cases[1]);
            toa.MoveHeadingUp(new TOA_Entry { entry_text = "Cases" });
            Assert.False(toa.hasCustomTOALayout());

            // Swapping the two neighbours is a real change, so the layout becomes Custom.
            toa.MoveEntryDown(cases[0]);

            Assert.Equal("Cases: " + Smith + "; " + Adams + " | Statutes: " + Statute, Shape(toa));
            Assert.True(toa.hasCustomTOALayout());
        }

        [Fact]
        public void InsertTOAWritesTheTableAndThenReplacesIt()
        {
            DirectTOA toa = Analyzed(Layout("CasesStatutes"));
            // Collapses the selection to the end of the text, so the table is written after page
            // 2.
            _document.Range(Text.Length, Text.Length).Select();

            toa.InsertTOA();
            Assert.True(new WordControl(_document).TOAExists(_document));
            toa.DeleteEntry(toa.TOA_List[0].Item2[0]);
            // The second insert replaces the first table rather than adding another, as the count
            // below shows.
            toa.InsertTOA();
            toa.Analyze(Layout("CasesStatutes"), false, null);

            // Analysing again finds no cites in the table's own lines (on page 2).
            Assert.Equal(new[] { "1" }, toa.get_toa_entry_pages("Statutes", Statute));
            // Each heading is a paragraph, and each entry is its text, a tab and its
            // comma-separated pages; Adams is gone after the deletion.
            string table = "Cases\rSmith v. Jones, 1 U.S. 2 (1990)\t1, 2\rStatutes\r42 U.S.C. § 1983\t1\r";
            Assert.Equal(1, _document.TablesOfAuthorities.Count);
            Assert.Equal(table, _document.TablesOfAuthorities[1].Range.Text);
            Assert.Equal(Text + table, _document.Content.Text);
        }
    }
}
