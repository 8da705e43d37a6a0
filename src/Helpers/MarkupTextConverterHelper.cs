/*
 * Turns tagged text into WPF inline runs and flow documents, and colours quotation text word by
 * word. ConvertMarkUp and ConvertSuggestion fill a given TextBlock, and their Document twins build
 * a single Paragraph in a new FlowDocument from the same steps. In each of these, the input is
 * wrapped in a root element and parsed with LINQ to XML, and every top-level node becomes a Run
 * whose bold, italic or underline and red or green style are read from the tags in that node's
 * serialized text. A tag-free copy of the input is used up node by node to put back spaces that
 * the parse drops. The quote methods place one sentence in a document and walk TextPointers to
 * colour each lexeme through GetColor, and ReturnCompleteText reads a document back as plain text.
 */
namespace Telbeno.Zalsatia.TaskPane.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Text.RegularExpressions;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Helper;
    using Telbeno.Zalsatia.Logger;

    /// <summary>
    /// Markup text Converter Helper
    /// </summary>
    public static class MarkupTextConverterHelper
    {
        /// <summary>
        /// Text style enum
        /// </summary>
        private enum TextStyle
        {
            /// <summary>
            /// None is the starting value, and it is also forced when IsCorrect is false. Runs
            /// inside the style tag then get no decoration and a normal font style, but their tags
            /// are still stripped.
            /// </summary>
            None,
            Underline,
            Italics
        }

        /// <summary>
        /// One dictionary is shared by all four markup methods and loaded on the first call that
        /// has non-blank input. RunStyleRed and RunStyleGreen are looked up in it by key, and `as
        /// Style` leaves a Run unstyled if a key is absent.
        /// </summary>
        private static ResourceDictionary resourceStyles;

        /// <summary>
        /// Convert markup text
        /// </summary>
        /// <param name="value">Input value</param>
        /// <param name="tbOriginal">Textblock original</param>
        /// <param name="signalImage">Signal image</param>
        /// <param name="IsCorrect">Is image correct bool</param>
        /// <returns>Return true if convert markup text</returns>
        public static bool ConvertMarkUp(object value, TextBlock tbOriginal, string signalImage, bool IsCorrect)
        {
            // The TextBlock is emptied before anything else, so it is blank for blank input, and
            // after a failure it holds only the runs added before the throw.
            tbOriginal.Inlines.Clear();
            try
            {
                // A null or non-string value gives null here, and the method then returns true
                // with an empty TextBlock.
                string inputString = value as string;

                if (!string.IsNullOrWhiteSpace(inputString))
                {
                    // CorrectString runs on the whole input before the XML wrap, and
                    // storedInputString below is copied from this corrected text, so the node
                    // texts and the mirror both come from the same string.
                    inputString = CommonFunctions.CorrectString(inputString);
                    // Wrapping the input in one root element lets a mix of plain text and tags
                    // parse as one XML fragment. Malformed markup makes XElement.Parse throw, and
                    // the catch turns that into a false return.
                    string xmlString = CommonFunctions.ConvertToXml("<original>" + inputString + "</original>");
                    // Only top-level nodes are walked: a text node gives its text, and an element
                    // gives its whole serialized markup with nested tags. Parse without
                    // LoadOptions drops text nodes that hold only whitespace, such as a lone space
                    // between two elements; the leading-space step in the loop puts it back.
                    IEnumerable<XNode> nodes = XElement.Parse(xmlString).Nodes();
                    string textEnd = string.Empty;
                    string textStart = string.Empty;
                    // storedInputString is a plain-text mirror of the input that is consumed from
                    // the front as each node is emitted. Its first and last characters decide
                    // whether a run gets a leading space or a trimmed end.
                    string storedInputString = inputString;
                    string startRemoved = ConstantResources.RemovedTagBegin;
                    string endRemoved = ConstantResources.RemovedTagEnd;
                    XElement userPreferences = Preferences.Current.UserPreferencesElement;
                    TextStyle textStyle = TextStyle.None;

                    if (!string.IsNullOrEmpty(inputString))
                    {
                        // Only one style is handled per input. The italic end tag is tested first,
                        // so italics wins when both end tags occur, and only the chosen style's
                        // begin and end tags are stripped later. The choice tests the end tag, but
                        // runs are matched on the begin tag.
                        if (inputString.Contains(ConstantResources.ItalicTagEnd))
                        {
                            textStart = ConstantResources.ItalicTagBegin;
                            textEnd = ConstantResources.ItalicTagEnd;
                            textStyle = TextStyle.Italics;
                        }
                        else if (inputString.Contains(ConstantResources.UnderlineTagEnd))
                        {
                            textStart = ConstantResources.UnderlineTagBegin;
                            textEnd = ConstantResources.UnderlineTagEnd;
                            textStyle = TextStyle.Underline;
                        }

                        // With IsCorrect false the style tags are still stripped from the text,
                        // but the runs inside them lose the underline or italic look.
                        if (!IsCorrect)
                        {
                            textStyle = TextStyle.None;
                        }

                        if (!string.IsNullOrWhiteSpace(textStart))
                        {
                            storedInputString = storedInputString.Replace(textStart, string.Empty).Replace(textEnd, string.Empty);
                        }

                        // For input "<b>Hello</b> world" the mirror becomes "Hello world". The
                        // final Trim drops outer spaces, which the trailing check in the loop
                        // relies on.
                        storedInputString = storedInputString.Replace("<b>", string.Empty).Replace("</b>", string.Empty).Trim();
                        // The removed-text markers are stripped as well, so text inside them
                        // counts toward the mirror exactly like plain text.
                        storedInputString = storedInputString.Replace(startRemoved, string.Empty).Replace(endRemoved, string.Empty).Trim();

                        // This is loaded from the pack URI once and reused by every later call of
                        // any markup method. If the Source cannot be loaded, the exception ends in
                        // the catch.
                        if (resourceStyles == null)
                        {
                            resourceStyles = new ResourceDictionary();
                            resourceStyles.Source = new Uri("/Telbeno.Zalsatia.TaskPane;component/Themes/Common.xaml", UriKind.RelativeOrAbsolute);
                        }

                        Run htmlPlaceHolder;
                        string compareString = string.Empty;

                        foreach (XNode node in nodes)
                        {
                            htmlPlaceHolder = new Run();
                            // XElement.ToString formats nested elements with line breaks and
                            // indentation. A styled node that also holds bold therefore comes out
                            // spread over several lines.
                            compareString = node.ToString();

                            if (!string.IsNullOrWhiteSpace(textStart) && compareString.Contains(textStart) && compareString.Contains("<b>"))
                            {
                                // Removing line breaks and whitespace between tags keeps that
                                // formatting out of the run text and out of the length taken from
                                // storedInputString.
                                compareString = Regex.Replace(compareString, @"\r\n?|\n", string.Empty);
                                compareString = Regex.Replace(compareString, @">\s*<", "><"); // remove tabs between tags
                            }

                            // A whole top-level node becomes one Run, so formatting is decided per
                            // node: a style begin tag anywhere inside it applies to all of its
                            // text.
                            if (!string.IsNullOrWhiteSpace(textStart) && compareString.Contains(textStart))
                            {
                                htmlPlaceHolder.TextDecorations = (textStyle == TextStyle.Underline) ? TextDecorations.Underline : null;
                                htmlPlaceHolder.FontStyle = (textStyle == TextStyle.Italics) ? FontStyles.Italic : FontStyles.Normal;
                            }

                            // Every tag test runs on the serialized markup before the stripping
                            // below, because the tags can no longer be detected once they are
                            // removed.
                            if (compareString.Contains(startRemoved))
                            {
                                htmlPlaceHolder.Style = resourceStyles["RunStyleRed"] as Style;
                            }

                            if (compareString.Contains("<b>"))
                            {
                                // Bold is set when "<b>" appears anywhere in the node, even if
                                // only part of its text sits inside it.
                                htmlPlaceHolder.FontWeight = FontWeights.Bold;
                            }

                            if (!string.IsNullOrWhiteSpace(textStart))
                            {
                                compareString = compareString.Replace(textStart, string.Empty).Replace(textEnd, string.Empty);
                            }

                            compareString = compareString.Replace("<b>", string.Empty).Replace("</b>", string.Empty);
                            // CorrectString runs per node after the bold tags are gone, and the
                            // removed markers are stripped only after it.
                            compareString = CommonFunctions.CorrectString(compareString);
                            compareString = compareString.Replace(startRemoved, string.Empty).Replace(endRemoved, string.Empty);

                            // This puts back a space that the parse dropped. For "<b>a</b>
                            // <i>b</i>" the mirror is "a b". The first node gives "a" and leaves "
                            // b". The second gives "b", the mirror starts with a space, so the Run
                            // reads " b" and the mirror empties. If the mirror is already empty,
                            // or the node text is empty, the index throws and the method returns
                            // false.
                            if (storedInputString[0].Equals(' '))
                            {
                                if (!compareString[0].Equals(' '))
                                {
                                    compareString = " " + compareString;
                                }
                            }

                            // Line breaks are removed only from the displayed text. compareString
                            // keeps them for the length it takes from the mirror below.
                            htmlPlaceHolder.Text = Regex.Replace(compareString, @"\r\n?|\n", string.Empty);

                            // When the mirror has no leading space, leading whitespace in the node
                            // text is not counted, so Remove takes only characters that exist in
                            // the mirror. The Run text set above keeps that whitespace.
                            if (!storedInputString[0].Equals(' '))
                            {
                                compareString = compareString.TrimStart();
                            }

                            // The last node can carry a trailing space that the first Trim took
                            // off the mirror. For mirror "world" and node text "world ", the node
                            // is trimmed to 5 characters and the mirror empties. Without the trim,
                            // Remove(0, 6) on 5 characters throws ArgumentOutOfRangeException.
                            if (compareString.Length > storedInputString.Length)
                            {
                                if (!storedInputString[storedInputString.Length - 1].Equals(' '))
                                {
                                    compareString = compareString.TrimEnd();
                                }
                            }

                            // The node's characters are consumed from the front, so the next
                            // node's space checks see the text that follows it.
                            storedInputString = storedInputString.Remove(0, compareString.Length);

                            // Every text run, and the spacer run before the image, uses centre
                            // baseline alignment.
                            htmlPlaceHolder.BaselineAlignment = System.Windows.BaselineAlignment.Center;
                            tbOriginal.Inlines.Add(htmlPlaceHolder);
                        }

                        // The image is added only when the markup produced text, and it goes after
                        // all runs: first a one-space Run, then a 16 by 16 Image, which
                        // InlineCollection wraps in an InlineUIContainer.
                        if (!string.IsNullOrWhiteSpace(signalImage))
                        {
                            Run runImage = new Run();
                            runImage.Text = " ";
                            runImage.BaselineAlignment = System.Windows.BaselineAlignment.Center;
                            tbOriginal.Inlines.Add(runImage);

                            Image image = new Image();
                            image.Height = 16;
                            image.Width = 16;
                            // The one-argument Uri constructor needs an absolute URI. A relative
                            // path throws UriFormatException, and the method returns false with
                            // the text runs already in place.
                            image.Source = new BitmapImage(new Uri(signalImage));
                            image.VerticalAlignment = VerticalAlignment.Top;
                            tbOriginal.Inlines.Add(image);
                        }
                    }

                }

                // True is also returned for blank or non-string input, where the TextBlock stays
                // empty.
                return true;
            }
            catch (Exception ex)
            {
                // Parse errors, index errors from the spacing checks and bad image URIs all end
                // here. The exception is logged, and false tells the caller the TextBlock may be
                // partial.
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Convert markup text
        /// </summary>
        /// <param name="value">Input value</param>
        /// <param name="IsCorrect">Is image correct bool</param>
        /// <returns>Return the converted flow document</returns>
        public static FlowDocument ConvertMarkUpDocument(object value, bool IsCorrect)
        {
            // This follows the steps of ConvertMarkUp, without the signal image, and writes the
            // runs into one Paragraph of a new FlowDocument. The document is returned on every
            // path and has no blocks for blank or non-string input.
            FlowDocument document= new FlowDocument();
            try
            {
                string inputString = value as string;

                if (!string.IsNullOrWhiteSpace(inputString))
                {
                    // The mirror below is copied from this corrected text, as in the TextBlock
                    // version, so node lengths and mirror lengths line up.
                    inputString = CommonFunctions.CorrectString(inputString);
                    string xmlString = CommonFunctions.ConvertToXml("<original>" + inputString + "</original>");
                    IEnumerable<XNode> nodes = XElement.Parse(xmlString).Nodes();
                    string textEnd = string.Empty;
                    string textStart = string.Empty;
                    string storedInputString = inputString;
                    string startRemoved = ConstantResources.RemovedTagBegin;
                    string endRemoved = ConstantResources.RemovedTagEnd;
                    XElement userPreferences = Preferences.Current.UserPreferencesElement;
                    TextStyle textStyle = TextStyle.None;

                    if (!string.IsNullOrEmpty(inputString))
                    {
                        // The italic end tag wins over the underline end tag, and only the chosen
                        // style's tags are stripped from the mirror and the nodes.
                        if (inputString.Contains(ConstantResources.ItalicTagEnd))
                        {
                            textStart = ConstantResources.ItalicTagBegin;
                            textEnd = ConstantResources.ItalicTagEnd;
                            textStyle = TextStyle.Italics;
                        }
                        else if (inputString.Contains(ConstantResources.UnderlineTagEnd))
                        {
                            textStart = ConstantResources.UnderlineTagBegin;
                            textEnd = ConstantResources.UnderlineTagEnd;
                            textStyle = TextStyle.Underline;
                        }

                        // With IsCorrect false the runs inside the style tag look plain, but the
                        // tags are still removed from their text.
                        if (!IsCorrect)
                        {
                            textStyle = TextStyle.None;
                        }

                        if (!string.IsNullOrWhiteSpace(textStart))
                        {
                            storedInputString = storedInputString.Replace(textStart, string.Empty).Replace(textEnd, string.Empty);
                        }

                        storedInputString = storedInputString.Replace("<b>", string.Empty).Replace("</b>", string.Empty).Trim();
                        storedInputString = storedInputString.Replace(startRemoved, string.Empty).Replace(endRemoved, string.Empty).Trim();

                        // This uses the same static dictionary as the other markup methods, so
                        // only the first call with non-blank input loads it.
                        if (resourceStyles == null)
                        {
                            resourceStyles = new ResourceDictionary();
                            resourceStyles.Source = new Uri("/Telbeno.Zalsatia.TaskPane;component/Themes/Common.xaml", UriKind.RelativeOrAbsolute);
                        }
                        // All top-level nodes go into this single paragraph, so the document holds
                        // at most one block.
                        Paragraph p = new Paragraph();
                        Run htmlPlaceHolder;
                        string compareString = string.Empty;

                        foreach (XNode node in nodes)
                        {
                            htmlPlaceHolder = new Run();
                            compareString = node.ToString();

                            // This collapses the line breaks and indentation that ToString adds to
                            // nested styled and bold markup, before any length is taken.
                            if (!string.IsNullOrWhiteSpace(textStart) && compareString.Contains(textStart) && compareString.Contains("<b>"))
                            {
                                compareString = Regex.Replace(compareString, @"\r\n?|\n", string.Empty);
                                compareString = Regex.Replace(compareString, @">\s*<", "><"); // remove tabs between tags
                            }

                            if (!string.IsNullOrWhiteSpace(textStart) && compareString.Contains(textStart))
                            {
                                htmlPlaceHolder.TextDecorations = (textStyle == TextStyle.Underline) ? TextDecorations.Underline : null;
                                htmlPlaceHolder.FontStyle = (textStyle == TextStyle.Italics) ? FontStyles.Italic : FontStyles.Normal;
                            }

                            // Removed text is detected on the markup before stripping and gets the
                            // red run style.
                            if (compareString.Contains(startRemoved))
                            {
                                htmlPlaceHolder.Style = resourceStyles["RunStyleRed"] as Style;
                            }

                            if (compareString.Contains("<b>"))
                            {
                                htmlPlaceHolder.FontWeight = FontWeights.Bold;
                            }

                            if (!string.IsNullOrWhiteSpace(textStart))
                            {
                                compareString = compareString.Replace(textStart, string.Empty).Replace(textEnd, string.Empty);
                            }

                            compareString = compareString.Replace("<b>", string.Empty).Replace("</b>", string.Empty);
                            compareString = CommonFunctions.CorrectString(compareString);
                            compareString = compareString.Replace(startRemoved, string.Empty).Replace(endRemoved, string.Empty);

                            // A dropped space between two elements is put back, as in
                            // ConvertMarkUp. An empty mirror or empty node text makes the index
                            // throw.
                            if (storedInputString[0].Equals(' '))
                            {
                                if (!compareString[0].Equals(' '))
                                {
                                    compareString = " " + compareString;
                                }
                            }

                            htmlPlaceHolder.Text = Regex.Replace(compareString, @"\r\n?|\n", string.Empty);

                            if (!storedInputString[0].Equals(' '))
                            {
                                compareString = compareString.TrimStart();
                            }

                            // A trailing space trimmed off the mirror is also trimmed from the
                            // last node, so Remove stays within the mirror's length.
                            if (compareString.Length > storedInputString.Length)
                            {
                                if (!storedInputString[storedInputString.Length - 1].Equals(' '))
                                {
                                    compareString = compareString.TrimEnd();
                                }
                            }

                            // The consumed length includes line breaks still in compareString,
                            // while the Run text has none.
                            storedInputString = storedInputString.Remove(0, compareString.Length);

                            htmlPlaceHolder.BaselineAlignment = System.Windows.BaselineAlignment.Center;
                            p.Inlines.Add(htmlPlaceHolder);
                        }
                        // The paragraph is added only after the loop finishes. Any exception
                        // inside the loop leaves the returned document with no blocks rather than
                        // a partial paragraph.
                        document.Blocks.Add(p);
                    }

                }

            }
            catch (Exception ex)
            {
                // The exception is only logged. Callers get no failure flag and see an empty
                // document instead.
                AddInTrace.WriteException(ex);
            }
            return document;
        }

        /// <summary>
        /// Convert suggestion text.
        /// </summary>
        /// <param name="value">Input value</param>
        /// <param name="tbSuggestion">Textblock suggestion</param>
        /// <returns>Return true if convert text successful</returns>
        public static bool ConvertSuggestion(object value, TextBlock tbSuggestion)
        {
            // The TextBlock is emptied first, so a failure leaves only the runs added before the
            // throw.
            tbSuggestion.Inlines.Clear();
            try
            {
                string inputString = value as string;

                if (!string.IsNullOrWhiteSpace(inputString))
                {
                    // ConvertToXml is used here, as in the markup methods, but CorrectString is not
                    // applied to the whole input first. Suggestions carry both added and removed tags.
                    string xmlString = CommonFunctions.ConvertToXml("<suggestion>" + inputString + "</suggestion>");
                    // The root element is named suggestion here, and the parse again drops
                    // whitespace-only text nodes between elements.
                    IEnumerable<XNode> nodes = XElement.Parse(xmlString).Nodes();
                    string textEnd = string.Empty;
                    string textStart = string.Empty;
                    // The mirror is copied from the uncorrected input, while each node's text goes
                    // through CorrectString before its length is taken from the mirror.
                    string storedInputString = inputString;
                    // Added markers make green runs and removed markers make red runs. All four
                    // marker strings are stripped from the mirror and from the run texts.
                    string startAdded = ConstantResources.AddedTagBegin;
                    string endAdded = ConstantResources.AddedTagEnd;
                    string startRemoved = ConstantResources.RemovedTagBegin;
                    string endRemoved = ConstantResources.RemovedTagEnd;
                    TextStyle textStyle = TextStyle.None;

                    if (!string.IsNullOrEmpty(inputString))
                    {
                        // The same single-style choice as in the markup methods applies, with
                        // italics first. There is no IsCorrect here, so the chosen style is always
                        // applied.
                        if (inputString.Contains(ConstantResources.ItalicTagEnd))
                        {
                            textStart = ConstantResources.ItalicTagBegin;
                            textEnd = ConstantResources.ItalicTagEnd;
                            textStyle = TextStyle.Italics;
                        }
                        else if (inputString.Contains(ConstantResources.UnderlineTagEnd))
                        {
                            textStart = ConstantResources.UnderlineTagBegin;
                            textEnd = ConstantResources.UnderlineTagEnd;
                            textStyle = TextStyle.Underline;
                        }

                        if (resourceStyles == null)
                        {
                            resourceStyles = new ResourceDictionary();
                            resourceStyles.Source = new Uri("/Telbeno.Zalsatia.TaskPane;component/Themes/Common.xaml", UriKind.RelativeOrAbsolute);
                        }

                        if (!string.IsNullOrWhiteSpace(textStart))
                        {
                            storedInputString = storedInputString.Replace(textStart, string.Empty).Replace(textEnd, string.Empty);
                        }

                        storedInputString = storedInputString.Replace("<b>", string.Empty).Replace("</b>", string.Empty).Trim();
                        // After this the mirror holds only plain text with outer spaces trimmed,
                        // and each run's length is taken from it in node order.
                        storedInputString = storedInputString.Replace(startAdded, string.Empty).Replace(endAdded, string.Empty).Replace(startRemoved, string.Empty).Replace(endRemoved, string.Empty).Trim();

                        Run htmlPlaceHolder;
                        string compareString = string.Empty;

                        foreach (XNode node in nodes)
                        {
                            htmlPlaceHolder = new Run();
                            compareString = node.ToString();

                            if (!string.IsNullOrWhiteSpace(textStart) && compareString.Contains(textStart) && compareString.Contains("<b>"))
                            {
                                compareString = Regex.Replace(compareString, @"\r\n?|\n", string.Empty);
                                compareString = Regex.Replace(compareString, @">\s*<", "><"); // remove tabs between tags
                            }

                            // This is the nested case: a top-level node holding both the style
                            // begin tag and the added begin tag is parsed again, so its children
                            // become separate runs with their own colours.
                            if (!string.IsNullOrWhiteSpace(textStart) && compareString.Contains(textStart) && compareString.Contains(startAdded))
                            {
                                var nodeValue = node.ToString();
                                XElement elementNode = XElement.Parse(nodeValue);

                                // This is a substring test: the element's local name is searched
                                // for inside the begin-tag strings, so for "<b>" the name "b"
                                // matches. This branch takes a top-level style or bold element
                                // whose children include added text.
                                if (textStart.Contains(elementNode.Name.LocalName) || "<b>".Contains(elementNode.Name.LocalName))
                                {
                                    var child = elementNode.Nodes();
                                    // The variable is replaced for each child. After the inner
                                    // loop, continue skips the generic handling, so no run is made
                                    // for the outer element itself.
                                    htmlPlaceHolder = null;
                                    foreach (var element in child)
                                    {
                                        htmlPlaceHolder = new Run();
                                        string innerCompareString = element.ToString();
                                        // The text style is set on every child without checking
                                        // the child's own markup, while bold comes only from a
                                        // "<b>" in the child itself.
                                        htmlPlaceHolder.TextDecorations = (textStyle == TextStyle.Underline) ? TextDecorations.Underline : null;
                                        htmlPlaceHolder.FontStyle = (textStyle == TextStyle.Italics) ? FontStyles.Italic : FontStyles.Normal;
                                        if (innerCompareString.Contains("<b>"))
                                        {
                                            htmlPlaceHolder.FontWeight = FontWeights.Bold;
                                        }

                                        // Within a child, added beats removed here because of the
                                        // else-if, unlike the generic path below, where red is
                                        // assigned last.
                                        if (innerCompareString.Contains(startAdded))
                                        {
                                            htmlPlaceHolder.Style = resourceStyles["RunStyleGreen"] as Style;
                                        }
                                        else if (innerCompareString.Contains(startRemoved))
                                        {
                                            htmlPlaceHolder.Style = resourceStyles["RunStyleRed"] as Style;
                                        }

                                        // Every tag kind is stripped from the child text before
                                        // CorrectString, so only its visible words are left.
                                        string innerString = innerCompareString.Replace(textStart, string.Empty).Replace(textEnd, string.Empty).Replace("<b>", string.Empty).Replace("</b>", string.Empty).Replace(startAdded, string.Empty).Replace(endAdded, string.Empty).Replace(startRemoved, string.Empty).Replace(endRemoved, string.Empty);
                                        innerString = CommonFunctions.CorrectString(innerString);

                                        // A space the parse dropped before this child is put back
                                        // when the mirror starts with one. An empty child text or
                                        // empty mirror makes the index throw.
                                        if (storedInputString[0].Equals(' '))
                                        {
                                            if (!innerString[0].Equals(' '))
                                            {
                                                innerString = " " + innerString;
                                            }
                                        }

                                        innerString = Regex.Replace(innerString, @"\r\n?|\n", string.Empty);

                                        htmlPlaceHolder.Text = innerString;
                                        if (!storedInputString[0].Equals(' '))
                                        {
                                            innerString = innerString.TrimStart();
                                        }

                                        // No trailing trim happens in the nested branches. A child
                                        // text longer than the rest of the mirror makes Remove
                                        // throw, and the method returns false.
                                        storedInputString = storedInputString.Remove(0, innerString.Length);
                                        tbSuggestion.Inlines.Add(htmlPlaceHolder);
                                    }

                                    continue;
                                }
                                else if (startAdded.Contains(elementNode.Name.LocalName))
                                {
                                    var child = elementNode.Nodes();
                                    htmlPlaceHolder = null;
                                    foreach (var element in child)
                                    {
                                        htmlPlaceHolder = new Run();
                                        string innerCompareString = element.ToString();
                                        // A child that nests style and bold markup is serialized
                                        // over several lines, so it is flattened before tests and
                                        // stripping.
                                        if (!string.IsNullOrWhiteSpace(textStart) && innerCompareString.Contains(textStart) && innerCompareString.Contains("<b>"))
                                        {
                                            innerCompareString = Regex.Replace(innerCompareString, @"\r\n?|\n", string.Empty);
                                            innerCompareString = Regex.Replace(innerCompareString, @">\s*<", "><"); // remove tabs between tags
                                        }

                                        // Every child of the added element is green, whatever its
                                        // own markup.
                                        htmlPlaceHolder.Style = resourceStyles["RunStyleGreen"] as Style;
                                        if (innerCompareString.Contains("<b>"))
                                        {
                                            htmlPlaceHolder.FontWeight = FontWeights.Bold;
                                        }

                                        // textStart is never blank here because the enclosing
                                        // branch required it, so this tests the real begin tag.
                                        if (innerCompareString.Contains(textStart))
                                        {
                                            htmlPlaceHolder.TextDecorations = (textStyle == TextStyle.Underline) ? TextDecorations.Underline : null;
                                            htmlPlaceHolder.FontStyle = (textStyle == TextStyle.Italics) ? FontStyles.Italic : FontStyles.Normal;
                                        }

                                        // Only style, bold and added tags are stripped in this
                                        // branch, while the other branches also strip the removed
                                        // markers.
                                        string innerString = innerCompareString.Replace(textStart, string.Empty).Replace(textEnd, string.Empty).Replace("<b>", string.Empty).Replace("</b>", string.Empty).Replace(startAdded, string.Empty).Replace(endAdded, string.Empty);
                                        innerString = CommonFunctions.CorrectString(innerString);

                                        if (storedInputString[0].Equals(' '))
                                        {
                                            if (!innerString[0].Equals(' '))
                                            {
                                                innerString = " " + innerString;
                                            }
                                        }

                                        // Line breaks go before the text is shown and before its
                                        // length is used to consume the mirror.
                                        innerString = Regex.Replace(innerString, @"\r\n?|\n", string.Empty);

                                        htmlPlaceHolder.Text = innerString;
                                        if (!storedInputString[0].Equals(' '))
                                        {
                                            innerString = innerString.TrimStart();
                                        }

                                        storedInputString = storedInputString.Remove(0, innerString.Length);
                                        tbSuggestion.Inlines.Add(htmlPlaceHolder);
                                    }

                                    continue;
                                }
                            }

                            // This is the generic path for text nodes and for elements neither
                            // nested branch took. htmlPlaceHolder is still the Run created at the
                            // top of the loop.
                            if (!string.IsNullOrWhiteSpace(textStart) && compareString.Contains(textStart))
                            {
                                htmlPlaceHolder.TextDecorations = (textStyle == TextStyle.Underline) ? TextDecorations.Underline : null;
                                htmlPlaceHolder.FontStyle = (textStyle == TextStyle.Italics) ? FontStyles.Italic : FontStyles.Normal;
                            }

                            // When a node holds both added and removed markers, the red style is
                            // assigned after the green one and wins.
                            if (compareString.Contains(startAdded))
                            {
                                htmlPlaceHolder.Style = resourceStyles["RunStyleGreen"] as Style;
                            }

                            if (compareString.Contains(startRemoved))
                            {
                                htmlPlaceHolder.Style = resourceStyles["RunStyleRed"] as Style;
                            }

                            if (compareString.Contains("<b>"))
                            {
                                htmlPlaceHolder.FontWeight = FontWeights.Bold;
                            }

                            if (!string.IsNullOrWhiteSpace(textStart))
                            {
                                compareString = compareString.Replace(textStart, string.Empty).Replace(textEnd, string.Empty);
                            }

                            compareString = compareString.Replace("<b>", string.Empty).Replace("</b>", string.Empty);
                            compareString = CommonFunctions.CorrectString(compareString);
                            // The markers are removed only after CorrectString, so the tag tests
                            // above still see them.
                            compareString = compareString.Replace(startAdded, string.Empty).Replace(endAdded, string.Empty).Replace(startRemoved, string.Empty).Replace(endRemoved, string.Empty);
                            if (storedInputString[0].Equals(' '))
                            {
                                if (!compareString[0].Equals(' '))
                                {
                                    compareString = " " + compareString;
                                }
                            }

                            htmlPlaceHolder.Text = Regex.Replace(compareString, @"\r\n?|\n", string.Empty);

                            if (!storedInputString[0].Equals(' '))
                            {
                                compareString = compareString.TrimStart();
                            }

                            // No trailing trim applies here, unlike the markup methods. A node
                            // text longer than the rest of the mirror makes Remove throw, and the
                            // method returns false.
                            storedInputString = storedInputString.Remove(0, compareString.Length);

                            tbSuggestion.Inlines.Add(htmlPlaceHolder);
                        }
                    }
                }

                // True is also returned for blank or non-string input, where the TextBlock stays
                // empty.
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged, and false signals that the TextBlock may hold only part
                // of the suggestion.
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Convert suggestion text.
        /// </summary>
        /// <param name="value">Input value</param>
        /// <returns>Return the converted flow document</returns>
        public static FlowDocument ConvertSuggestionDocument(object value)
        {
            // This follows the steps of ConvertSuggestion into one Paragraph of a new
            // FlowDocument. The document is returned on every path and has no blocks for blank
            // input or after an exception in the loop.
            FlowDocument suggestionDocument = new FlowDocument();
            try
            {
                string inputString = value as string;

                if (!string.IsNullOrWhiteSpace(inputString))
                {
                    // As in ConvertSuggestion, the raw input is wrapped and parsed without the
                    // whole-input CorrectString step.
                    string xmlString = CommonFunctions.ConvertToXml("<suggestion>" + inputString + "</suggestion>");
                    IEnumerable<XNode> nodes = XElement.Parse(xmlString).Nodes();
                    string textEnd = string.Empty;
                    string textStart = string.Empty;
                    string storedInputString = inputString;
                    string startAdded = ConstantResources.AddedTagBegin;
                    string endAdded = ConstantResources.AddedTagEnd;
                    string startRemoved = ConstantResources.RemovedTagBegin;
                    string endRemoved = ConstantResources.RemovedTagEnd;
                    TextStyle textStyle = TextStyle.None;

                    if (!string.IsNullOrEmpty(inputString))
                    {
                        // Italics wins over underline when both end tags occur, and the style is
                        // always applied because there is no IsCorrect.
                        if (inputString.Contains(ConstantResources.ItalicTagEnd))
                        {
                            textStart = ConstantResources.ItalicTagBegin;
                            textEnd = ConstantResources.ItalicTagEnd;
                            textStyle = TextStyle.Italics;
                        }
                        else if (inputString.Contains(ConstantResources.UnderlineTagEnd))
                        {
                            textStart = ConstantResources.UnderlineTagBegin;
                            textEnd = ConstantResources.UnderlineTagEnd;
                            textStyle = TextStyle.Underline;
                        }

                        if (resourceStyles == null)
                        {
                            resourceStyles = new ResourceDictionary();
                            resourceStyles.Source = new Uri("/Telbeno.Zalsatia.TaskPane;component/Themes/Common.xaml", UriKind.RelativeOrAbsolute);
                        }

                        if (!string.IsNullOrWhiteSpace(textStart))
                        {
                            storedInputString = storedInputString.Replace(textStart, string.Empty).Replace(textEnd, string.Empty);
                        }

                        storedInputString = storedInputString.Replace("<b>", string.Empty).Replace("</b>", string.Empty).Trim();
                        // The mirror is stripped of all tags, including added and removed markers,
                        // and trimmed, then consumed node by node.
                        storedInputString = storedInputString.Replace(startAdded, string.Empty).Replace(endAdded, string.Empty).Replace(startRemoved, string.Empty).Replace(endRemoved, string.Empty).Trim();
                        Paragraph p = new Paragraph();
                        Run htmlPlaceHolder;
                        string compareString = string.Empty;

                        foreach (XNode node in nodes)
                        {
                            htmlPlaceHolder = new Run();
                            compareString = node.ToString();

                            if (!string.IsNullOrWhiteSpace(textStart) && compareString.Contains(textStart) && compareString.Contains("<b>"))
                            {
                                compareString = Regex.Replace(compareString, @"\r\n?|\n", string.Empty);
                                compareString = Regex.Replace(compareString, @">\s*<", "><"); // remove tabs between tags
                            }

                            // A node with both style and added tags is parsed again so that its
                            // children become separate coloured runs.
                            if (!string.IsNullOrWhiteSpace(textStart) && compareString.Contains(textStart) && compareString.Contains(startAdded))
                            {
                                var nodeValue = node.ToString();
                                XElement elementNode = XElement.Parse(nodeValue);

                                // The local name is matched as a substring of the begin-tag
                                // strings, so a style or bold element goes to the first branch.
                                if (textStart.Contains(elementNode.Name.LocalName) || "<b>".Contains(elementNode.Name.LocalName))
                                {
                                    var child = elementNode.Nodes();
                                    htmlPlaceHolder = null;
                                    foreach (var element in child)
                                    {
                                        htmlPlaceHolder = new Run();
                                        string innerCompareString = element.ToString();
                                        htmlPlaceHolder.TextDecorations = (textStyle == TextStyle.Underline) ? TextDecorations.Underline : null;
                                        htmlPlaceHolder.FontStyle = (textStyle == TextStyle.Italics) ? FontStyles.Italic : FontStyles.Normal;
                                        if (innerCompareString.Contains("<b>"))
                                        {
                                            htmlPlaceHolder.FontWeight = FontWeights.Bold;
                                        }

                                        // Within a child, added beats removed because of the
                                        // else-if.
                                        if (innerCompareString.Contains(startAdded))
                                        {
                                            htmlPlaceHolder.Style = resourceStyles["RunStyleGreen"] as Style;
                                        }
                                        else if (innerCompareString.Contains(startRemoved))
                                        {
                                            htmlPlaceHolder.Style = resourceStyles["RunStyleRed"] as Style;
                                        }

                                        string innerString = innerCompareString.Replace(textStart, string.Empty).Replace(textEnd, string.Empty).Replace("<b>", string.Empty).Replace("</b>", string.Empty).Replace(startAdded, string.Empty).Replace(endAdded, string.Empty).Replace(startRemoved, string.Empty).Replace(endRemoved, string.Empty);
                                        innerString = CommonFunctions.CorrectString(innerString);

                                        if (storedInputString[0].Equals(' '))
                                        {
                                            if (!innerString[0].Equals(' '))
                                            {
                                                innerString = " " + innerString;
                                            }
                                        }

                                        innerString = Regex.Replace(innerString, @"\r\n?|\n", string.Empty);

                                        htmlPlaceHolder.Text = innerString;
                                        if (!storedInputString[0].Equals(' '))
                                        {
                                            innerString = innerString.TrimStart();
                                        }

                                        // There is no trailing trim in the nested branches, so a
                                        // child longer than the rest of the mirror makes Remove
                                        // throw.
                                        storedInputString = storedInputString.Remove(0, innerString.Length);
                                        p.Inlines.Add(htmlPlaceHolder);
                                    }

                                    continue;
                                }
                                else if (startAdded.Contains(elementNode.Name.LocalName))
                                {
                                    var child = elementNode.Nodes();
                                    htmlPlaceHolder = null;
                                    foreach (var element in child)
                                    {
                                        htmlPlaceHolder = new Run();
                                        string innerCompareString = element.ToString();
                                        if (!string.IsNullOrWhiteSpace(textStart) && innerCompareString.Contains(textStart) && innerCompareString.Contains("<b>"))
                                        {
                                            innerCompareString = Regex.Replace(innerCompareString, @"\r\n?|\n", string.Empty);
                                            innerCompareString = Regex.Replace(innerCompareString, @">\s*<", "><"); // remove tabs between tags
                                        }

                                        htmlPlaceHolder.Style = resourceStyles["RunStyleGreen"] as Style;
                                        if (innerCompareString.Contains("<b>"))
                                        {
                                            htmlPlaceHolder.FontWeight = FontWeights.Bold;
                                        }

                                        if (innerCompareString.Contains(textStart))
                                        {
                                            htmlPlaceHolder.TextDecorations = (textStyle == TextStyle.Underline) ? TextDecorations.Underline : null;
                                            htmlPlaceHolder.FontStyle = (textStyle == TextStyle.Italics) ? FontStyles.Italic : FontStyles.Normal;
                                        }

                                        // The removed markers are not stripped in this branch,
                                        // only style, bold and added tags.
                                        string innerString = innerCompareString.Replace(textStart, string.Empty).Replace(textEnd, string.Empty).Replace("<b>", string.Empty).Replace("</b>", string.Empty).Replace(startAdded, string.Empty).Replace(endAdded, string.Empty);
                                        innerString = CommonFunctions.CorrectString(innerString);

                                        if (storedInputString[0].Equals(' '))
                                        {
                                            if (!innerString[0].Equals(' '))
                                            {
                                                innerString = " " + innerString;
                                            }
                                        }

                                        innerString = Regex.Replace(innerString, @"\r\n?|\n", string.Empty);

                                        htmlPlaceHolder.Text = innerString;
                                        if (!storedInputString[0].Equals(' '))
                                        {
                                            innerString = innerString.TrimStart();
                                        }

                                        storedInputString = storedInputString.Remove(0, innerString.Length);
                                        p.Inlines.Add(htmlPlaceHolder);
                                    }

                                    continue;
                                }
                            }

                            // This is the generic path for nodes neither nested branch took, using
                            // the Run created at the top of the loop.
                            if (!string.IsNullOrWhiteSpace(textStart) && compareString.Contains(textStart))
                            {
                                htmlPlaceHolder.TextDecorations = (textStyle == TextStyle.Underline) ? TextDecorations.Underline : null;
                                htmlPlaceHolder.FontStyle = (textStyle == TextStyle.Italics) ? FontStyles.Italic : FontStyles.Normal;
                            }

                            if (compareString.Contains(startAdded))
                            {
                                htmlPlaceHolder.Style = resourceStyles["RunStyleGreen"] as Style;
                            }

                            // Red is assigned after green, so a node holding both markers ends up
                            // red.
                            if (compareString.Contains(startRemoved))
                            {
                                htmlPlaceHolder.Style = resourceStyles["RunStyleRed"] as Style;
                            }

                            if (compareString.Contains("<b>"))
                            {
                                htmlPlaceHolder.FontWeight = FontWeights.Bold;
                            }

                            if (!string.IsNullOrWhiteSpace(textStart))
                            {
                                compareString = compareString.Replace(textStart, string.Empty).Replace(textEnd, string.Empty);
                            }

                            compareString = compareString.Replace("<b>", string.Empty).Replace("</b>", string.Empty);
                            compareString = CommonFunctions.CorrectString(compareString);
                            compareString = compareString.Replace(startAdded, string.Empty).Replace(endAdded, string.Empty).Replace(startRemoved, string.Empty).Replace(endRemoved, string.Empty);
                            if (storedInputString[0].Equals(' '))
                            {
                                if (!compareString[0].Equals(' '))
                                {
                                    compareString = " " + compareString;
                                }
                            }

                            htmlPlaceHolder.Text = Regex.Replace(compareString, @"\r\n?|\n", string.Empty);

                            if (!storedInputString[0].Equals(' '))
                            {
                                compareString = compareString.TrimStart();
                            }

                            // A node text longer than the rest of the mirror makes Remove throw
                            // here, and the document then ends up without blocks.
                            storedInputString = storedInputString.Remove(0, compareString.Length);

                            p.Inlines.Add(htmlPlaceHolder);
                        }
                        // The paragraph is added only after every node has been handled, so the
                        // document never holds a partial paragraph.
                        suggestionDocument.Blocks.Add(p);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);               
            }
            // The caller cannot tell an empty result from a failure, because both return a
            // document with no blocks.
            return suggestionDocument;
        }

        /// <summary>
        /// Convert quote suggestion
        /// </summary>
        /// <param name="value">Input value</param>
        /// <param name="SuggestionString">Suggestion text</param>
        /// <param name="isEnabled">Whether the case text is shown</param>
        /// <returns>Return quote suggestion</returns>
        public static FlowDocument ConvertQuoteSuggestion(object value, string SuggestionString, bool isEnabled)
        {
            // The cast runs outside the try. A non-Quotation value throws InvalidCastException to
            // the caller, while null passes the cast and fails at the first member access inside
            // the try.
            Dakota.Common.Quotation quote = (Dakota.Common.Quotation)value;
            string sentence = string.Empty;
            FlowDocument document = new FlowDocument();
            Paragraph paragraph = new Paragraph();
            try
            {
                List<Dakota.Common.Data.LevStructs.ColorCodedResult> ccResult = null;

                // Only the case text and its colour results are used in the coloured branch.
                // SuggestionString is used only when isEnabled is false.
                sentence = quote.caseTextForQuote;
                ccResult = quote.CCForQuote.ccrCaseText;

                // When isEnabled is set, the case text is shown with per-word colours; otherwise
                // only SuggestionString is shown in a fixed font.
                if (isEnabled)
                {
                    // The string is added as a Run, and the paragraph must be in the document
                    // before TextPointers from ContentStart can reach the text.
                    paragraph.Inlines.Add(sentence);
                    document.Blocks.Add(paragraph);

                    if (ccResult != null)
                    {
                        // ContentStart lies before the paragraph's start edge. TextPointer offsets
                        // count symbols, and element edges are symbols too, so a word cannot be
                        // reached by character count alone; the search loop below handles this.
                        TextPointer current = document.ContentStart.GetPositionAtOffset(0);

                        foreach (Dakota.Common.Data.LevStructs.ColorCodedResult suggestion in ccResult)
                        {
                            // next lies one trimmed-lexeme length ahead of current, so the range
                            // is a window exactly as long as the word.
                            TextPointer next = current.GetPositionAtOffset(suggestion.lexeme.ToString().Trim().Length);
                            TextRange range = new TextRange(current, next);

                            // The window slides one symbol at a time until its trimmed text equals
                            // the trimmed lexeme. If the lexeme never occurs after current,
                            // GetPositionAtOffset returns null at the content end and the next
                            // step throws. The catch logs it, and the document keeps the colours
                            // applied so far.
                            while (range.Text.Trim() != suggestion.lexeme.ToString().Trim())
                            {
                                current = current.GetPositionAtOffset(1);
                                next = current.GetPositionAtOffset(suggestion.lexeme.ToString().Trim().Length);
                                range = new TextRange(current, next);
                            }

                            // Red and Green map to their colour constants, and any other value
                            // maps to the black constant.
                            string color = GetColor(suggestion.colorForWord);

                            // The black constant is compared by string equality with the value
                            // GetColor returns, and it is replaced by the system control-text
                            // brush rather than parsed.
                            if (color.Equals(ConstantResources.TextColorBlack))
                            {
                                range.ApplyPropertyValue(TextElement.ForegroundProperty, SystemColors.ControlTextBrush);
                            }
                            else
                            {
                                // Other colour strings go through BrushConverter. A string it
                                // cannot parse throws and ends in the catch.
                                range.ApplyPropertyValue(TextElement.ForegroundProperty,
                                        new BrushConverter().ConvertFromString(color) as SolidColorBrush);
                            }

                            // The search resumes after the matched word, so lexemes must come in
                            // sentence order. For "to be or not to be" with lexemes "to", "be",
                            // "to", the third match is the "to" after "not", not the first one.
                            current = next;
                        }
                    }
                }
                else
                {
                    Run run = new Run();
                    run.Text = SuggestionString;
                    // A case-insensitive match with the no-suggestion message turns the text
                    // green. Any other suggestion keeps the default foreground.
                    if (string.Compare(SuggestionString, TaskPaneResources.CorrectQuotationNoSuggestionMessage, true) == 0)
                    {
                        run.Foreground = (new BrushConverter().ConvertFromString(ConstantResources.TextColorGreen) as SolidColorBrush);
                    }
                    // The fixed Verdana at size 12, normal weight, is set on the run itself, so it
                    // applies whatever the document's defaults are.
                    run.FontFamily = new FontFamily("Verdana");
                    run.FontWeight = FontWeights.Normal;
                    run.FontSize = 12;
                    paragraph.Inlines.Add(run);
                    document.Blocks.Add(paragraph);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged. The document is returned with whatever was added
                // before it, possibly no blocks.
                AddInTrace.WriteException(ex);
            }

            return document;
        }

        /// <summary>
        /// Convert quote text
        /// </summary>
        /// <param name="value">Input value</param>
        /// <param name="parameter">Parameter</param>
        /// <returns>Return quote text</returns>
        public static FlowDocument ConvertQuoteText(object value, string parameter)
        {
            // The cast runs outside the try, so a non-Quotation value throws to the caller, and a
            // null one fails inside the try at its first member access.
            Dakota.Common.Quotation quote = (Dakota.Common.Quotation)value;
            string sentence = string.Empty;
            FlowDocument document = new FlowDocument();
            Paragraph paragraph = new Paragraph();
            List<Dakota.Common.Data.LevStructs.ColorCodedResult> ccResult = null;
            try
            {
                // The selector is upper-cased with the invariant culture and trimmed, so "
                // usemytext " matches. A null parameter throws here, and the returned document has
                // no blocks.
                switch (parameter.ToString().ToUpperInvariant().Trim())
                {
                    // USEMYTEXT shows the user's own quote coloured by ccrUser.
                    case "USEMYTEXT":
                        sentence = quote.userQuote;
                        ccResult = quote.CCForQuote.ccrUser;
                        break;

                    // MARKMYTEXT shows the suggested quote coloured by ccrSuggest.
                    case "MARKMYTEXT":
                        sentence = quote.suggestedQuote;
                        ccResult = quote.CCForQuote.ccrSuggest;
                        break;
                }

                // For any other parameter, sentence stays empty and ccResult stays null, so the
                // document holds one empty paragraph and no colouring happens.
                paragraph.Inlines.Add(sentence);
                document.Blocks.Add(paragraph);

                if (ccResult != null)
                {
                    TextPointer current = document.ContentStart.GetPositionAtOffset(0);
                    // current starts before the paragraph's start edge, and offsets count element
                    // edges as well as characters, so each lexeme is found by searching rather
                    // than by direct offset.
                    TextPointer next = null;

                    foreach (Dakota.Common.Data.LevStructs.ColorCodedResult suggestion in ccResult)
                    {
                        // Each window spans the trimmed lexeme's length from the current pointer.
                        next = current.GetPositionAtOffset(suggestion.lexeme.ToString().Trim().Length);
                        TextRange range = new TextRange(current, next);

                        // Same forward-only search as in ConvertQuoteSuggestion. The lexemes in
                        // ccResult must follow the sentence order.
                        while (range.Text.Trim() != suggestion.lexeme.ToString().Trim())
                        {
                            current = current.GetPositionAtOffset(1);
                            next = current.GetPositionAtOffset(suggestion.lexeme.ToString().Trim().Length);
                            range = new TextRange(current, next);
                        }

                        // Unknown and any unlisted colour value give the black constant, which is
                        // painted with the system text brush below.
                        string color = GetColor(suggestion.colorForWord);

                        if (color.Equals(ConstantResources.TextColorBlack))
                        {
                            range.ApplyPropertyValue(TextElement.ForegroundProperty, SystemColors.ControlTextBrush);
                        }
                        else
                        {
                            range.ApplyPropertyValue(TextElement.ForegroundProperty,
                                    new BrushConverter().ConvertFromString(color) as SolidColorBrush);
                        }

                        // Advancing to the end of the match keeps the search forward-only, so a
                        // repeated word colours its next occurrence rather than the first one.
                        current = next;
                    }
                }
            }
            catch (Exception ex)
            {
                // A lexeme that is not found drives the pointer past the end and ends here, and
                // the document keeps the colours applied before it.
                AddInTrace.WriteException(ex);
            }

            return document;
        }

        /// <summary>
        /// This maps a colour-code value to one of three colour constant strings. Both quote
        /// methods compare the result with the black constant to choose the system brush, and parse
        /// any other result with BrushConverter.
        /// </summary>
        private static string GetColor(Dakota.Common.Data.LevStructs.ColorEnum textColor)
        {
            switch (textColor)
            {
                case Dakota.Common.Data.LevStructs.ColorEnum.Red:
                    return ConstantResources.TextColorRed;

                case Dakota.Common.Data.LevStructs.ColorEnum.Green:
                    return ConstantResources.TextColorGreen;

                case Dakota.Common.Data.LevStructs.ColorEnum.Unknown:
                default:
                    // Unknown and every value not listed above fall back to the black constant.
                    return ConstantResources.TextColorBlack;
            }
        }

        /// <summary>
        /// Return complete flow document text
        /// </summary>
        /// <param name="doc">Flow document as parameter</param>
        /// <returns>Return complete text</returns>
        public static string ReturnCompleteText(FlowDocument doc)
        {
            // A null document gives an empty string.
            string returnString = string.Empty;
            if (doc != null)
            {
                // The range covers the whole content, and its Text ends each paragraph with a line
                // break.
                TextRange textRange = new TextRange(doc.ContentStart, doc.ContentEnd);
                returnString = textRange.Text;
                // Only one trailing NewLineCharacter is removed. After EndsWith holds, LastIndexOf
                // finds that final occurrence, and Remove drops it and everything after it. For a
                // two-paragraph document only the break after the second paragraph goes, and the
                // break between the paragraphs stays.
                if (returnString.EndsWith(TaskPaneResources.NewLineCharacter))
                {
                    returnString = returnString.Remove(returnString.LastIndexOf(TaskPaneResources.NewLineCharacter));
                }
            }
            return returnString;
        }
    }
}
