using System.Globalization;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// Conversions of citation markup (text with the tags &lt;b&gt; &lt;i&gt; &lt;u&gt; &lt;added&gt;
    /// &lt;removed&gt;) and other small helpers shared by the panes.
    /// </summary>
    public static class CommonFunctions
    {
        /// <summary>
        /// A markup tag: an opening or closing tag name with no attributes.
        /// </summary>
        private const string TagPattern = @"</?[A-Za-z][A-Za-z0-9]*>";

        /// <summary>
        /// Every '&amp;', and every '&lt;' that does not start a tag.
        /// </summary>
        private static readonly Regex XmlUnsafe = new Regex(@"&|<(?!/?[A-Za-z][A-Za-z0-9]*>)");

        private static readonly Regex Tag = new Regex(TagPattern);

        private static readonly Regex CharacterReference = new Regex("&(amp|lt|gt|quot|apos|#[0-9]+|#[xX][0-9A-Fa-f]+);");

        private static readonly ResourceManager Resources = new ResourceManager("Telbeno.Zalsatia.Common.CommonResources", typeof(CommonFunctions).Assembly);

        /// <summary>
        /// Makes markup parseable as XML content: every '&amp;' becomes "&amp;amp;" (existing entities
        /// included) and every '&lt;' that does not start a tag becomes "&amp;lt;". Tags and all other
        /// characters are copied unchanged, so decoding the parsed nodes with
        /// <see cref="CorrectString"/> gives back the original characters.
        /// </summary>
        /// <param name="markup">The markup, possibly wrapped in a root tag.</param>
        /// <returns>The escaped markup; null or empty input as given.</returns>
        public static string ConvertToXml(string markup)
        {
            if (string.IsNullOrEmpty(markup))
            {
                return markup;
            }

            return XmlUnsafe.Replace(markup, m => m.Value == "&" ? "&amp;" : "&lt;");
        }

        /// <summary>
        /// Decodes the character references that XML serialization writes (&amp;amp; &amp;lt; &amp;gt;
        /// &amp;quot; &amp;apos;, decimal and hexadecimal references) in one left-to-right pass, so
        /// "&amp;amp;lt;" gives "&amp;lt;". Tags are left alone.
        /// </summary>
        /// <param name="text">The text to decode.</param>
        /// <returns>The decoded text; null or empty input as given.</returns>
        public static string CorrectString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            return CharacterReference.Replace(text, DecodeReference);
        }

        /// <summary>
        /// The plain text a markup stands for: every tag removed, then decoded as
        /// <see cref="CorrectString"/> does.
        /// </summary>
        /// <param name="markup">The markup.</param>
        /// <returns>The plain text; null or empty input as given.</returns>
        public static string CorrectMarkUp(string markup)
        {
            if (string.IsNullOrEmpty(markup))
            {
                return markup;
            }

            return CorrectString(Tag.Replace(markup, string.Empty));
        }

        /// <summary>
        /// Writes a number as an upper-case Roman numeral (4 gives "IV"; thousands repeat M).
        /// </summary>
        /// <param name="number">The number.</param>
        /// <returns>The numeral, or the number in digits when it is below 1.</returns>
        public static string ArabicToRoman(int number)
        {
            if (number < 1)
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }

            int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            StringBuilder roman = new StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                while (number >= values[i])
                {
                    roman.Append(numerals[i]);
                    number -= values[i];
                }
            }

            return roman.ToString();
        }

        /// <summary>
        /// Reads a string from the common string table.
        /// </summary>
        /// <param name="name">The name of the entry.</param>
        /// <returns>The string, or null for an unknown name.</returns>
        public static string GetFromResource(string name)
        {
            return Resources.GetString(name);
        }

        private static string DecodeReference(Match match)
        {
            string name = match.Groups[1].Value;
            switch (name)
            {
                case "amp":
                    return "&";
                case "lt":
                    return "<";
                case "gt":
                    return ">";
                case "quot":
                    return "\"";
                case "apos":
                    return "'";
            }

            bool hex = name[1] == 'x' || name[1] == 'X';
            int codePoint;
            bool parsed = hex
                ? int.TryParse(name.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out codePoint)
                : int.TryParse(name.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out codePoint);
            if (!parsed || codePoint > 0x10FFFF || (codePoint >= 0xD800 && codePoint <= 0xDFFF))
            {
                return match.Value;
            }

            return char.ConvertFromUtf32(codePoint);
        }
    }
}
