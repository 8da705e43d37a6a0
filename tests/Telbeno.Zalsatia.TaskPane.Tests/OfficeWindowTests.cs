/*
 * Checks that OfficeWindow keeps TOA preference XML in a variable of its own Word document.
 * Retrieval gives null before any save, a second save overwrites the first instead of adding a
 * variable, and a window for another document sees nothing.
 */
using System.Linq;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Client;
using Xunit;

namespace Telbeno.Zalsatia.TaskPane.Tests
{
    /// <summary>
    /// Shares the collection with VBAMacrosTests, so these tests do not run alongside the add-in's
    /// static Word events.
    /// </summary>
    [Collection("Word events")]
    public class OfficeWindowTests
    {
        [Fact]
        public void TOAPreferencesTravelWithTheDocument()
        {
            Application word = new Application();
            Document document = new Document(word, "Brief", "Text.");
            OfficeWindow window = OfficeWindowManager.Current.HaveOfficeWindow(document);

            Assert.Null(window.RetrieveTOAPreferencesFromDocument());
            window.SaveTOAPreferencesInDocument("<TOAPreferences><Layout>Custom</Layout></TOAPreferences>");
            window.SaveTOAPreferencesInDocument("<TOAPreferences><Layout>Jurisdiction</Layout></TOAPreferences>");

            Assert.Equal("<TOAPreferences><Layout>Jurisdiction</Layout></TOAPreferences>", window.RetrieveTOAPreferencesFromDocument());
            Assert.Single(document.Variables.Cast<Variable>());
            Assert.Null(OfficeWindowManager.Current.HaveOfficeWindow(new Document(word, "Other", "Text.")).RetrieveTOAPreferencesFromDocument());
        }
    }
}
