/*
 * Tests VBAMacros, the add-in's static hooks on Word events. Selecting text within a cite bookmark
 * such as DT_1, but not Other, raises citeClicked, and changing a window's citation format raises
 * citeFormatChanged. The constructor builds the document and attaches the hooks to its Application
 * before any selection is made. Because the events and the enable flag are static, each test
 * unsubscribes or re-enables in a finally block so nothing carries over into the next test.
 */
using System.Collections.Generic;
using Dakota.AbstractDocLibrary;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Manager;
using Xunit;

namespace Telbeno.Zalsatia.TaskPane.Tests
{
    /// <summary>
    /// Tests of the add-in's static Word events; one collection, so they do not run side by side.
    /// </summary>
    [Collection("Word events")]
    public class VBAMacrosTests
    {
        private readonly Document _document;
        /// <summary>
        /// Each test gets its own instance, so the list starts empty for every test.
        /// </summary>
        private readonly List<string> _clicked = new List<string>();

        public VBAMacrosTests()
        {
            Application word = new Application();
            _document = new Document(word, "Brief", "See Smith v. Jones, 1 U.S. 2 (1990). Then more text.");
            // Offsets 4 to 36 cover the whole citation text with its closing period; "Other"
            // covers a few characters of the next sentence.
            _document.Bookmarks.Add("DT_1", _document.Range(4, 36));
            _document.Bookmarks.Add("Other", _document.Range(38, 42));
            VBAMacros.Attach(word);
        }

        private void Record(object sender, VBAMacros.ClickEventArgs e)
        {
            _clicked.Add(e.bookmark.Name);
        }

        private List<string> ClicksWhileSelecting(int start, int end)
        {
            // Subscribes only around one Select, so the handler cannot record selections made
            // elsewhere.
            VBAMacros.citeClicked += Record;
            try
            {
                _document.Range(start, end).Select();
            }
            finally
            {
                VBAMacros.citeClicked -= Record;
            }

            return _clicked;
        }

        [Theory]
        [InlineData(10, 10)]
        [InlineData(30, 40)]
        public void SelectionInACiteBookmarkRaisesCiteClicked(int start, int end)
        {
            Assert.Equal(new[] { "DT_1" }, ClicksWhileSelecting(start, end));
        }

        [Theory]
        [InlineData(1, 2)]
        [InlineData(39, 40)]
        public void SelectionOutsideCiteBookmarksRaisesNothing(int start, int end)
        {
            Assert.Empty(ClicksWhileSelecting(start, end));
        }

        [Fact]
        public void DisabledHandlerRaisesNothing()
        {
            VBAMacros.DisableSelectionHandler();
            try
            {
                Assert.Empty(ClicksWhileSelecting(10, 10));
            }
            finally
            {
                // Re-enables in finally so the static flag does not silence the other tests.
                VBAMacros.EnableSelectionHandler();
            }
        }

        [Fact]
        public void ScrollToCiteSelectsTheBookmarkWithoutRaisingCiteClicked()
        {
            VBAMacros.citeClicked += Record;
            try
            {
                // Passes the name in lower case and still selects DT_1.
                new WordControl(_document).ScrollToCite(new DocToolsCite { name = "dt_1" });

                Assert.Equal("Smith v. Jones, 1 U.S. 2 (1990).", _document.ActiveWindow.Selection.Range.Text);
                Assert.Empty(_clicked);
                // A selection made afterwards raises citeClicked again, so ScrollToCite suppresses
                // the event only for its own selection.
                _document.Range(10, 10).Select();
            }
            finally
            {
                VBAMacros.citeClicked -= Record;
            }

            Assert.Equal(new[] { "DT_1" }, _clicked);
        }

        [Fact]
        public void ChangingTheCitationFormatRaisesCiteFormatChangedOnce()
        {
            OfficeWindow window = OfficeWindowManager.Current.HaveOfficeWindow(_document);
            List<object> raisedBy = new List<object>();
            VBAMacros.OnCiteFormatChanged handler = (sender, e) => raisedBy.Add(sender);
            VBAMacros.citeFormatChanged += handler;
            try
            {
                window.CurrentCitationFormat = "Bluebook";
                // Setting the same format again raises nothing, and the sender is the window.
                window.CurrentCitationFormat = "Bluebook";
            }
            finally
            {
                VBAMacros.citeFormatChanged -= handler;
            }

            Assert.Equal(new object[] { window }, raisedBy);
        }
    }
}
