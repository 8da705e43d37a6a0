/*
 * Tests the static text helpers in CommonFunctions: making citation markup parseable as XML,
 * decoding entities, stripping tags to plain text, writing Roman numerals and reading resource
 * strings. The round-trip test chains three calls. ConvertToXml escapes the raw markup so XElement
 * can parse it, each parsed node is serialized and stripped of its tags, and CorrectString decodes
 * the escaping that serialization added. The concatenation must equal the raw text minus its tags,
 * character for character.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Telbeno.Zalsatia.Common;
using Xunit;

namespace Telbeno.Zalsatia.TaskPane.Tests
{
    public class CommonFunctionsTests
    {
        /// <summary>
        /// Matches only bare open or close tags whose name starts with a letter, with no attributes
        /// or spaces, so a "&lt;" before a space, as in "x &lt; 3", survives;
        /// "&lt;b&gt;bold&lt;/b&gt;" becomes "bold".
        /// </summary>
        private static string StripTags(string text)
        {
            return Regex.Replace(text, "</?[A-Za-z][A-Za-z0-9]*>", string.Empty);
        }

        // What the renderers do: wrap, parse, decode each node's text and consume it against the raw text.
        [Theory]
        [InlineData("AT&T v. <added>Smith</added> & Co.")]
        [InlineData("a &amp; b &lt;c&gt; &#65;")]
        [InlineData("if x < 3 and y > 2 <b>bold</b>")]
        public void XmlRoundTripGivesBackTheRawCharacters(string markup)
        {
            XElement root = XElement.Parse(CommonFunctions.ConvertToXml("<original>" + markup + "</original>"));

            // XText.ToString re-escapes "&" and "<", so CorrectString must decode exactly once.
            // The existing "&amp;" in the second case only comes back unchanged because decoding
            // does not repeat.
            string rendered = string.Concat(root.Nodes().Select(n => CommonFunctions.CorrectString(StripTags(n.ToString()))));

            Assert.Equal(StripTags(markup), rendered);
        }

        [Theory]
        [InlineData("&amp;lt;", "&lt;")]
        [InlineData("&#65;&#x42;&#X43;", "ABC")]
        [InlineData("<i>x</i> &unknown; &#xD800;", "<i>x</i> &unknown; &#xD800;")]
        public void CorrectStringDecodesInOnePass(string text, string expected)
        {
            // The third case shows that tags, an unknown entity name and a reference to a lone
            // surrogate code point are all left as written.
            Assert.Equal(expected, CommonFunctions.CorrectString(text));
        }

        [Theory]
        [InlineData("<i>Smith v. Jones</i>, 1 U.S. 2 &amp; 3", "Smith v. Jones, 1 U.S. 2 & 3")]
        [InlineData("<added>a</added> < b <b>c</b>", "a < b c")]
        public void CorrectMarkUpGivesThePlainText(string markup, string expected)
        {
            // A bare "<" followed by a space is kept as text, while the added, b and i tags are
            // removed.
            Assert.Equal(expected, CommonFunctions.CorrectMarkUp(markup));
        }

        [Theory]
        [InlineData(1994, "MCMXCIV")]
        [InlineData(0, "0")]
        public void ArabicToRomanWritesSubtractiveNumerals(int number, string expected)
        {
            // 1994 is M + CM + XC + IV; zero has no numeral, so its digits come back.
            Assert.Equal(expected, CommonFunctions.ArabicToRoman(number));
        }

        [Fact]
        public void GetFromResourceReadsTheStringTable()
        {
            Assert.Equal("ZalsaRen", CommonFunctions.GetFromResource("ZalsaRenCaption"));
            // A missing key gives null rather than an empty string or an exception.
            Assert.Null(CommonFunctions.GetFromResource("NoSuchEntry"));
        }
    }
}
