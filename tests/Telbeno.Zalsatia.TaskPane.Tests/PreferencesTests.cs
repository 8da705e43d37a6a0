/*
 * Tests Helper.Preferences, which reads user settings from the XML file at the static UserFilePath
 * and falls back to defaults when a setting is absent or unreadable. Because that path is static,
 * each test points it at a new folder under the temp directory, and Dispose restores it and
 * deletes the folder. In the second test the XML saved through UserPreferenceManager is what a new
 * Preferences reads back, so both use the same file.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Telbeno.ZALSATIA.Manager.Client;
using Xunit;

namespace Telbeno.Zalsatia.TaskPane.Tests
{
    using Preferences = Telbeno.Zalsatia.Helper.Preferences;

    public class PreferencesTests : IDisposable
    {
        private readonly string _originalPath = Preferences.UserFilePath;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public PreferencesTests()
        {
            // The folder does not exist yet, so a test that saves nothing runs with no user file
            // at all.
            Preferences.UserFilePath = Path.Combine(_folder, "Telbeno", "UserPreferences.xml");
        }

        public void Dispose()
        {
            Preferences.UserFilePath = _originalPath;
            // The folder exists only if a test saved preferences.
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void WithoutAUserFileTheDefaultsApply()
        {
            Preferences preferences = new Preferences();

            Assert.Equal(100, preferences.CcfZoomValue);
            Assert.False(preferences.IsCcfShepSignal);
            Assert.Equal("GeneralPurpose", (string)XElement.Parse(preferences.TableOfAuthoritiesPreferenceXml).Element("Layout"));
        }

        [Fact]
        public void SavedPreferencesAreReadBack()
        {
            // Starts from the current user element so the saved XML keeps the root element that
            // Preferences reads.
            XElement saved = new Preferences().UserPreferencesElement;
            saved.Add(new XElement("ccfzoom", new XAttribute("value", 150)),
                new XElement("cqzoom", new XAttribute("value", "wide")),
                new XElement("ccfshepsignal", new XAttribute("value", "true")),
                new XElement("TOAPreferences", new XElement("Layout", "Jurisdiction")));

            new UserPreferenceManager().SaveUserPreferenceToDb(saved.ToString());
            Preferences preferences = new Preferences();

            Assert.Equal(150, preferences.CcfZoomValue);
            // "wide" is not a number, so CqZoomValue keeps the default of 100.
            Assert.Equal(100, preferences.CqZoomValue);
            Assert.True(preferences.IsCcfShepSignal);
            Assert.Equal("Jurisdiction", (string)XElement.Parse(preferences.TableOfAuthoritiesPreferenceXml).Element("Layout"));
        }

        // The TOA view model adds the user element under the configuration root on every load.
        [Fact]
        public void ConfigDocumentIsAFreshCopyAndUserElementIsLive()
        {
            Preferences preferences = new Preferences();
            XElement user = preferences.UserPreferencesElement;

            preferences.ConfigDocument.Element("Configuration").Add(user);
            user.Add(new XElement("ccfzoom", new XAttribute("value", 60)));

            // Each read of ConfigDocument gives a new copy, so the element added to an earlier
            // copy is not there.
            Assert.Null(preferences.ConfigDocument.Root.Element("UserPreferences"));
            Assert.Same(user, preferences.UserPreferencesElement);
            // UserPreferencesElement is the same live instance each time, and CcfZoomValue reads
            // the value added to it after the fact.
            Assert.Equal(60, preferences.CcfZoomValue);
        }
    }
}
