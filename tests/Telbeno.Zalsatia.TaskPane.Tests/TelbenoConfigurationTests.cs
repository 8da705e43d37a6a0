using System;
using System.IO;
using Telbeno.Zalsatia.Common;
using Xunit;

namespace Telbeno.Zalsatia.TaskPane.Tests
{
    public class TelbenoConfigurationTests
    {
        private static TelbenoConfiguration Configuration
        {
            get { return TelbenoConfiguration.TelbenoConfigurationInstance; }
        }

        // The callers use these values as format strings with one argument, then as absolute addresses.
        [Theory]
        [InlineData("CCFHelpURL")]
        [InlineData("CQHelpURL")]
        [InlineData("TOAHelpURL")]
        [InlineData("ResearchBrowserHomePage")]
        public void AddressesFormatIntoAbsoluteUris(string key)
        {
            string url = string.Format(Configuration.GetSingleValue(key), "x y");

            Assert.True(Uri.IsWellFormedUriString(Uri.EscapeUriString(url), UriKind.Absolute));
        }

        [Fact]
        public void SearchContextTakesTheSearchText()
        {
            Assert.Equal("search?q=Smith", string.Format(Configuration.GetSingleValue("PermLinkSearchContext"), "Smith"));
            Assert.Null(Configuration.GetSingleValue("NoSuchKey"));
        }

        [Fact]
        public void NoAdaptationIsShippedAndTheFolderEndsWithASeparator()
        {
            Assert.Null(Configuration.Adaptation);
            Assert.EndsWith(Path.DirectorySeparatorChar.ToString(), Configuration.TelbenoFolderPath);
            Assert.True(Directory.Exists(Configuration.TelbenoFolderPath));
        }
    }
}
