/*
 * Tests the Navigate pane's engine. WRManager detects wordy phrases, reports whether a document
 * has pending suggestions and whether the selection is on one, and SuggestionEnumerator lists each
 * suggestion with its action type in document order.
 */
using System.Linq;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.TaskPane.ViewModels;
using WordRake.Core.Addin;
using Xunit;

namespace Telbeno.Zalsatia.TaskPane.Tests
{
    /// <summary>
    /// The Navigate pane's engine side: what WRManager tells the ribbon, and the suggestions the pane lists.
    /// </summary>
    public class WordRakeTests
    {
        private static Document NewDocument(string text)
        {
            return new Document(new Application(), "Brief", text);
        }

        [Fact]
        public void RibbonStateFollowsTheDocumentsSuggestions()
        {
            Document wordy = NewDocument("We act in order to win.");
            Document plain = NewDocument("We act to win.");

            Assert.True(WRManager.Current.IsDocHasPendingSuggestion(wordy));
            Assert.False(WRManager.Current.IsDocHasPendingSuggestion(plain));
            Assert.False(WRManager.Current.IsSuggestionSelected(wordy));
            // Offsets 8 to 9 lie inside "in order to", which starts at offset 7, so one selected
            // character is enough to count.
            wordy.Range(8, 9).Select();
            Assert.True(WRManager.Current.IsSuggestionSelected(wordy));
        }

        [Fact]
        public void SuggestionsAreListedInDocumentOrder()
        {
            Document doc = NewDocument("It is very clear. Prior to that, we acted in order to win.");

            var suggestions = SuggestionEnumerator.ForDocument(WRManager.Kernel, doc)
                .Select(s => s.ActionType + ":" + s.Range.Text)
                .ToList();

            // Deletions include the following space; replaceable phrases are listed as Suggested,
            // in document order.
            Assert.Equal(new[] { "Deleted:very ", "Suggested:Prior to", "Suggested:in order to" }, suggestions);
        }

        [Fact]
        public void VersionInfoDescribesTheAddinWhenTheKernelBuildsIt()
        {
            // The kernel resolves IVersionInfo with the add-in's assembly name.
            Assert.Equal("Telbeno.Zalsatia.TaskPane", WRManager.Kernel.Get<IVersionInfo>().AddinAssemblyName);
        }
    }
}
