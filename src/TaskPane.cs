/*
 * Supplies WPF binding pieces for a task pane: two commands, several value converters and three
 * event-argument classes. Both commands are built with a NavigationViewModel. When executed, each
 * first calls RakeSetDocumentSelectionEntry on WRManager.Current with the view model's document
 * application and then asks WRManager.Current to accept. The quotation converters place a
 * Quotation's text in one paragraph and colour each listed lexeme, searching forward from the
 * previous match. MarkupConverter parses tagged strings as XML fragments into styled Runs, and one
 * lazily loaded static ResourceDictionary supplies its red and green run styles. Converter errors
 * are logged through AddInTrace, and whatever document exists at that point is returned instead of
 * throwing.
 */
using Dakota.Common;
using Dakota.Common.Data.LevStructs;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.TaskPane.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace Telbeno.Zalsatia.TaskPane
{
    /// <summary>
    ///  This class imeplements function for Accept and Skip
    /// </summary>
    public class AcceptAndNextSuggestion : ICommand
    {
        /// <summary>
        /// View model whose doc property supplies both the application and the active document
        /// handed to WRManager.Current on execute.
        /// </summary>
        NavigationViewModel _navigationViewModel;

        /// <summary>
        /// Class Constructor Take the Navigation ViewModel Object
        /// </summary>
        /// <param name="navigationViewModel"></param>
        public AcceptAndNextSuggestion(NavigationViewModel navigationViewModel)
        {
            this._navigationViewModel = navigationViewModel;
        }

        /// <summary>
        /// Determines whether this instance can execute the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            // Always true, so any control bound to this command stays enabled whatever the
            // document state.
            return true;
        }

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            // The selection entry is recorded on the application before the accept call, and the
            // accept call follows it directly in the same method.
            WRManager.Current.RakeSetDocumentSelectionEntry(_navigationViewModel.doc.Application);
            // Unlike AcceptSuggestion, this passes the application's ActiveDocument rather than
            // the view model's doc object itself.
            WRManager.Current.AcceptGotoNext(_navigationViewModel.doc.Application.ActiveDocument);
        }
    }

    /// <summary>
    /// This class imeplements function for Accept command
    /// </summary>
    public class AcceptSuggestion : ICommand
    {
        /// <summary>
        /// Same view model role as in AcceptAndNextSuggestion: its doc gives the application and
        /// the document to accept in.
        /// </summary>
        NavigationViewModel _navigationViewModel;

        /// <summary>
        /// Class Constructor Take the Navigation ViewModel Object
        /// </summary>
        /// <param name="navigationViewModel"></param>
        public AcceptSuggestion(NavigationViewModel navigationViewModel)
        {
            this._navigationViewModel = navigationViewModel;
        }

        /// <summary>
        /// Determines whether this instance can execute the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            // Always true; the command never disables its control.
            return true;
        }

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            WRManager.Current.RakeSetDocumentSelectionEntry(_navigationViewModel.doc.Application);
            // The view model's doc object is passed directly, with no move to a next suggestion.
            WRManager.Current.Accept(_navigationViewModel.doc);
        }
    }

    /// <summary>
    /// Converts a Quotation into a FlowDocument that shows either the user's quote or the suggested
    /// quote, with each listed lexeme coloured; the binding's ConverterParameter picks which one.
    /// </summary>
    public class CCforCQConverter : IValueConverter
    {
        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast sits before the try block, so a value that is not a Quotation throws to the
            // binding instead of being logged.
            Quotation currentQuotation = (Quotation)value;
            string strValue = string.Empty;
            FlowDocument doc = new FlowDocument();
            Paragraph p = new Paragraph();
            List<ColorCodedResult> colorCodedResultItems = null;
            try
            {
                // The parameter is upper-cased and trimmed, so " useMyText" still matches. A null
                // parameter throws here and is logged. Any unmatched value leaves the text empty
                // and the colour list null, giving a document with one empty paragraph.
                switch (parameter.ToString().ToUpperInvariant().Trim())
                {
                    case "USEMYTEXT":
                        // USEMYTEXT pairs the user quote with the ccrUser colour list.
                        strValue = currentQuotation.userQuote;
                        colorCodedResultItems = currentQuotation.CCForQuote.ccrUser;
                        break;

                    case "MARKMYTEXT":
                        // MARKMYTEXT pairs the suggested quote with the ccrSuggest colour list.
                        strValue = currentQuotation.suggestedQuote;
                        colorCodedResultItems = currentQuotation.CCForQuote.ccrSuggest;
                        break;
                }
                // The whole text goes in as a single run; colouring later splits it by applying
                // foreground properties to sub-ranges.
                p.Inlines.Add(strValue);
                doc.Blocks.Add(p);
                if (colorCodedResultItems != null)
                {
                    TextPointer endSelection = null;
                    // The search cursor starts at the document start and only ever moves forward.
                    TextPointer start = doc.ContentStart.GetPositionAtOffset(0);
                    foreach (ColorCodedResult ccr in colorCodedResultItems)
                    {
                        // The window is as wide as the trimmed lexeme, so a lexeme " cat " gives a
                        // window of three positions.
                        endSelection = start.GetPositionAtOffset(ccr.lexeme.ToString().Trim().Length);
                        TextRange tr = new TextRange(start, endSelection);
                        // Slides the window one position at a time until its trimmed text equals
                        // the trimmed lexeme. For text "a cat" and lexeme "cat" the window moves
                        // forward until it reads "cat".
                        while (tr.Text.Trim() != ccr.lexeme.ToString().Trim())
                        {
                            start = start.GetPositionAtOffset(1);
                            endSelection = start.GetPositionAtOffset(ccr.lexeme.ToString().Trim().Length);
                            tr = new TextRange(start, endSelection);
                        }
                        // GetColor yields a colour string that BrushConverter turns into a
                        // SolidColorBrush for the range's foreground.
                        string color = GetColor(ccr.colorForWord);
                        tr.ApplyPropertyValue(TextElement.ForegroundProperty, new BrushConverter().ConvertFromString(color) as SolidColorBrush);
                        // The next search resumes after this match, so the list must follow text
                        // order. Two entries for "the" colour the first and then the second
                        // occurrence.
                        start = endSelection;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged, and the document is returned with whatever colouring was
                // already applied.
                AddInTrace.WriteException(ex);
            }
            return doc;
        }

        /// <summary>
        /// Converts back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: the edited document is never converted back into a Quotation.
            return null;
        }

        /// <summary>
        /// Gets the color.
        /// </summary>
        /// <param name="textColor">Color of the text.</param>
        /// <returns></returns>
        private string GetColor(Dakota.Common.Data.LevStructs.ColorEnum textColor)
        {
            // Maps the lexeme colour to a resource colour string. Red and Green use their own
            // resources, while Blue and every other value return TextColorBlack.
            switch (textColor)
            {
                case Dakota.Common.Data.LevStructs.ColorEnum.Red:
                    return ConstantResources.TextColorRed;
                case Dakota.Common.Data.LevStructs.ColorEnum.Green:
                    return ConstantResources.TextColorGreen;
                case Dakota.Common.Data.LevStructs.ColorEnum.Blue:
                    return ConstantResources.TextColorBlack;
                default:
                    return ConstantResources.TextColorBlack;
            }
        }
    }

    /// <summary>
    /// Multi-binding converter: values[0] is the Quotation, values[1] a success flag and values[2]
    /// a message. It shows the coloured case text on success and the message otherwise.
    /// </summary>
    public class CCforCQSuggestion : IMultiValueConverter
    {
        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string strValue = string.Empty;
            FlowDocument doc = new FlowDocument();
            Paragraph p = new Paragraph();
            try
            {
                // Unlike CCforCQConverter, the cast is inside the try, so a wrong value type is
                // logged and an empty document returned.
                Quotation currentQuotation = (Quotation)values[0];
                // The flag is round-tripped through its string form, so true/false values and the
                // strings "True"/"False" in any case are accepted. Any other text throws
                // FormatException, which is logged.
                bool isSuccess = System.Convert.ToBoolean(values[1].ToString());
                string message = values[2].ToString();
                List<ColorCodedResult> colorCodedResultItems = null;
                // The case text is always paired with the ccrCaseText colour list.
                strValue = currentQuotation.caseTextForQuote;
                colorCodedResultItems = currentQuotation.CCForQuote.ccrCaseText;
                // On success the text is coloured with the same forward lexeme search used by
                // CCforCQConverter.
                if (isSuccess)
                {
                    p.Inlines.Add(strValue);
                    doc.Blocks.Add(p);
                    if (colorCodedResultItems != null)
                    {
                        TextPointer endSelection = null;
                        TextPointer start = doc.ContentStart.GetPositionAtOffset(0);
                        foreach (ColorCodedResult ccr in colorCodedResultItems)
                        {
                            endSelection = start.GetPositionAtOffset(ccr.lexeme.ToString().Trim().Length);
                            TextRange tr = new TextRange(start, endSelection);
                            while (tr.Text.Trim() != ccr.lexeme.ToString().Trim())
                            {
                                start = start.GetPositionAtOffset(1);
                                endSelection = start.GetPositionAtOffset(ccr.lexeme.ToString().Trim().Length);
                                tr = new TextRange(start, endSelection);
                            }
                            string color = GetColor(ccr.colorForWord);
                            tr.ApplyPropertyValue(TextElement.ForegroundProperty, new BrushConverter().ConvertFromString(color) as SolidColorBrush);
                            start = endSelection;
                        }
                    }
                }
                else
                {
                    // On failure the message replaces the quotation text in a single run.
                    Run runMessage = new Run();
                    runMessage.Text = message;
                    // Case-insensitive match: only the no-suggestion message is shown in green;
                    // any other message keeps the default foreground.
                    if (String.Compare(message, TaskPaneResources.CorrectQuotationNoSuggestionMessage, true) == 0)
                    {
                        runMessage.Foreground = new BrushConverter().ConvertFromString(ConstantResources.TextColorGreen) as SolidColorBrush;
                    }
                    // The message run always uses Verdana at size 12 with normal weight, whatever
                    // the surrounding style.
                    runMessage.FontFamily = new FontFamily("Verdana");
                    runMessage.FontWeight = System.Windows.FontWeights.Normal;
                    runMessage.FontSize = 12;
                    p.Inlines.Add(runMessage);
                    doc.Blocks.Add(p);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the document is returned as it stands at that point.
                AddInTrace.WriteException(ex);
            }
            return doc;
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only; no values are produced back from the document.
            return null;
        }

        /// <summary>
        /// Gets the color.
        /// </summary>
        /// <param name="textColor">Color of the text.</param>
        /// <returns></returns>
        private string GetColor(Dakota.Common.Data.LevStructs.ColorEnum textColor)
        {
            // Same mapping as CCforCQConverter.GetColor: Blue and unlisted values give
            // TextColorBlack.
            switch (textColor)
            {
                case Dakota.Common.Data.LevStructs.ColorEnum.Red:
                    return ConstantResources.TextColorRed;
                case Dakota.Common.Data.LevStructs.ColorEnum.Green:
                    return ConstantResources.TextColorGreen;
                case Dakota.Common.Data.LevStructs.ColorEnum.Blue:
                    return ConstantResources.TextColorBlack;
                default:
                    return ConstantResources.TextColorBlack;
            }
        }
    }

    /// <summary>
    /// Turns an item container into a formatted position label. Because it is also a
    /// MarkupExtension that returns itself, XAML can create and configure it inline.
    /// </summary>
    public class IndexConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Added only when positive. StartIndex 1 turns container index 0 into 1, while zero or
        /// negative values are ignored.
        /// </summary>
        public int StartIndex { get; set; }
        /// <summary>
        /// Format used when the owning list holds more than one item. For example, "{0}." with
        /// index 3 gives "3.".
        /// </summary>
        public string IndexFormat { get; set; }
        /// <summary>
        /// Format used when the owning list holds zero or one item, or when the value is not a
        /// recognised container.
        /// </summary>
        public string SingleItemIndexFormat { get; set; }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int currentIndex = 0;
            int count = 0;

            // Only ListViewItem and DataGridRow are read. For any other value the index and count
            // stay 0, so the single-item format receives 0 plus any StartIndex.
            if (value is System.Windows.Controls.ListViewItem)
            {
                var item = (System.Windows.Controls.ListViewItem)value;
                // The owning control is looked up from the container. IndexFromContainer returns
                // -1 when the container is not one of that control's generated items.
                var listView = System.Windows.Controls.ItemsControl.ItemsControlFromItemContainer(item) as System.Windows.Controls.ListView;
                count = listView.Items.Count;
                currentIndex = listView.ItemContainerGenerator.IndexFromContainer(item);
            }
            else if (value is System.Windows.Controls.DataGridRow)
            {
                // Same lookup as for ListViewItem, but through the owning DataGrid.
                var item = (System.Windows.Controls.DataGridRow)value;
                var listView = System.Windows.Controls.ItemsControl.ItemsControlFromItemContainer(item) as System.Windows.Controls.DataGrid;
                count = listView.Items.Count;
                currentIndex = listView.ItemContainerGenerator.IndexFromContainer(item);
            }
            if (this.StartIndex > 0)
            {
                currentIndex += this.StartIndex;
            }
            var indexFormat = this.SingleItemIndexFormat;
            // The choice uses the total item count: with one item the single format is used, and
            // with two or more the general format.
            if (count > 1)
                indexFormat = this.IndexFormat;
            // Formats with the current culture. If the chosen format property was never set,
            // String.Format receives null and throws.
            return String.Format(System.Globalization.CultureInfo.CurrentCulture, indexFormat, currentIndex);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Labels cannot be turned back into indexes.
            throw new NotSupportedException();
        }

        #endregion IValueConverter Members
        #region MarkupExtension Members
        /// <summary>
        /// Returning the instance lets the extension act as the converter itself, with its
        /// properties set in the markup.
        /// </summary>
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return this;
        }
        #endregion
    }

    /// <summary>
    /// This class represents data converter for markups
    /// </summary>
    public class MarkupConverter : IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// Shared by every instance and by both Convert overloads. It is created on the first
        /// non-empty conversion and reused afterwards, and it supplies the RunStyleRed and
        /// RunStyleGreen styles.
        /// </summary>
        private static ResourceDictionary resourceStyles = null;
        /// <summary>
        /// Convert Function
        /// </summary>
        /// <param name="value"> string input for conversion</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>object : the converted object</returns>
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Multi-value form: value[0] is the tagged text, optional value[1] a bool that enables
            // italic or underline styling, and optional value[2] an icon URI. The document stays
            // empty if the text is empty or anything throws.
            FlowDocument doc = new FlowDocument();
            try
            {
                // A non-string first value becomes null here.
                string valString = value[0] as string;
                bool isSkipMarkUp = true;
                string iconString = string.Empty;
                // Defaults to true when absent. The cast throws, and is logged, if the second
                // value is not a bool.
                if (value.Length > 1)
                    isSkipMarkUp = (bool)value[1];
                // The icon is read only when exactly three values are bound.
                if (value.Length.Equals(3))
                    iconString = value[2] as string;

                valString = CommonFunctions.CorrectString(valString);
                // Wrapping in one root element lets a fragment of mixed text and tags parse. Its
                // top-level nodes come back in order, so "a <b>b</b>" yields the text node "a "
                // and then the element <b>b</b>. Markup that does not parse throws and is logged.
                IEnumerable<XNode> xmlRemoved = XElement.Parse(CommonFunctions.ConvertToXml("<original>" + valString + "</original>")).Nodes();
                string styleEndString = string.Empty;
                string styleStartString = string.Empty;
                string beginText = string.Empty;
                string remainingText = valString;
                // In this overload, only the removed-text tags are treated as change markers.
                string changeTextBeginTag = ConstantResources.RemovedTagBegin;
                string changeTextEndTag = ConstantResources.RemovedTagEnd;
                XElement userPreference = Helper.Preferences.Current.UserPreferencesElement;
                TextStyle currentStyle = TextStyle.None;
                if (!string.IsNullOrEmpty(valString))
                {
                    // Only one of italic or underline is handled per string. Italic is checked
                    // first, using its end tag, and underline is considered only when no italic
                    // end tag is present.
                    if (valString.Contains(ConstantResources.ItalicTagEnd))
                    {
                        styleStartString = ConstantResources.ItalicTagBegin;
                        styleEndString = ConstantResources.ItalicTagEnd;
                        currentStyle = TextStyle.Italics;
                    }
                    else if (valString.Contains(ConstantResources.UnderlineTagEnd))
                    {
                        styleStartString = ConstantResources.UnderlineTagBegin;
                        styleEndString = ConstantResources.UnderlineTagEnd;
                        currentStyle = TextStyle.Underline;
                    }
                    // With isSkipMarkUp false the style tags are still found and stripped, but no
                    // italic or underline is applied.
                    if (!isSkipMarkUp)
                        currentStyle = TextStyle.None;

                    // remainingText becomes the plain text with all known tags removed and
                    // trimmed. Each run's length is taken from its front, so it tracks where in
                    // the plain text the next run starts.
                    if (!string.IsNullOrWhiteSpace(styleStartString))
                        remainingText = remainingText.Replace(styleStartString, string.Empty).Replace(styleEndString, string.Empty);
                    remainingText = remainingText.Replace("<b>", string.Empty).Replace("</b>", string.Empty).Trim();
                    remainingText = remainingText.Replace(changeTextBeginTag, string.Empty).Replace(changeTextEndTag, string.Empty).Trim();

                    // Loaded lazily so the dictionary is built only once, when a non-empty string
                    // is first converted.
                    if (resourceStyles == null)
                    {
                        resourceStyles = new ResourceDictionary();
                        resourceStyles.Source = new Uri("/Telbeno.Zalsatia.TaskPane;component/Themes/Common.xaml", UriKind.RelativeOrAbsolute);
                    }

                    Paragraph contentParagraph = new Paragraph();
                    Run myRun;
                    string temp = string.Empty;
                    // One Run per top-level node. For an element node, ToString includes its tags,
                    // which are stripped below after they have chosen the run's styling.
                    foreach (XNode node in xmlRemoved)
                    {
                        myRun = new Run();
                        temp = node.ToString();
                        // ToString indents nested elements over several lines. Removing line
                        // breaks and whitespace between tags keeps that indentation out of the
                        // displayed text, so "<i>\n  <b>x</b>\n</i>" becomes "<i><b>x</b></i>".
                        if (!string.IsNullOrWhiteSpace(styleStartString) && temp.Contains(styleStartString) && temp.Contains("<b>"))
                        {
                            temp = System.Text.RegularExpressions.Regex.Replace(temp, @"\r\n?|\n", string.Empty);
                            temp = System.Text.RegularExpressions.Regex.Replace(temp, @">\s*<", @"><");
                        }
                        if (!string.IsNullOrWhiteSpace(styleStartString) && temp.Contains(styleStartString))
                        {
                             myRun.TextDecorations = currentStyle == TextStyle.Underline ? System.Windows.TextDecorations.Underline : null;
                            myRun.FontStyle = currentStyle == TextStyle.Italics ? FontStyles.Italic : System.Windows.FontStyles.Normal;
                        }
                        // A node carrying the removed-text tag gets the red run style from the
                        // shared dictionary.
                        if (temp.Contains(changeTextBeginTag))
                            myRun.Style = resourceStyles["RunStyleRed"] as Style;
                        // Any bold tag in the node makes the whole run bold.
                        if (temp.Contains("<b>"))
                        {
                            myRun.FontWeight = FontWeights.Bold;
                        }
                        if (!string.IsNullOrWhiteSpace(styleStartString))
                            temp = temp.Replace(styleStartString, string.Empty).Replace(styleEndString, string.Empty);
                        temp = temp.Replace("<b>", string.Empty).Replace("</b>", string.Empty);
                        // Tags are stripped before CorrectString, and removed-text tags after it.
                        temp = CommonFunctions.CorrectString(temp);
                        temp = temp.Replace(changeTextBeginTag, string.Empty).Replace(changeTextEndTag, string.Empty);

                        // If the plain text at this point starts with a space, the run is made to
                        // start with one, keeping the space between words that the node text may
                        // lack.
                        if (remainingText[0].Equals(' '))
                        {
                            if (!temp[0].Equals(' '))
                                temp = " " + temp;
                        }
                        // The displayed text keeps any leading space, but line breaks are dropped.
                        myRun.Text = System.Text.RegularExpressions.Regex.Replace(temp, @"\r\n?|\n", string.Empty);
                        // For measuring only, the leading space is trimmed when the plain text has
                        // none, so the cursor advances by exactly the characters shown.
                        if (!remainingText[0].Equals(' '))
                            temp = temp.TrimStart();
                        // When the run is longer than the rest of the text, a trailing space the
                        // plain text lacks is dropped. With remaining "cat" and run "cat ", three
                        // characters are removed instead of four.
                        if (temp.Length > remainingText.Length)
                        {
                            if (!remainingText[remainingText.Length - 1].Equals(' '))
                                temp = temp.TrimEnd();
                        }
                        // Tracing "a <b>b</b>": remaining "a b" loses "a " to leave "b", then
                        // loses "b" to leave empty. If nodes remain after it is empty, indexing it
                        // throws and the conversion is logged.
                        remainingText = remainingText.Remove(0, temp.Length);
                        // Runs are centred vertically so the text lines up with the optional icon
                        // image.
                        myRun.BaselineAlignment = BaselineAlignment.Center;
                        contentParagraph.Inlines.Add(myRun);
                    }

                    // The icon follows a single space run and is fixed at 16 by 16.
                    if (!string.IsNullOrWhiteSpace(iconString))
                    {
                        Run space = new Run();
                        space.Text = " ";
                        space.BaselineAlignment = BaselineAlignment.Center;
                        contentParagraph.Inlines.Add(space);
                        System.Windows.Controls.Image xmlHighlightImage = new System.Windows.Controls.Image();
                        xmlHighlightImage.Height = 16;
                        xmlHighlightImage.Width = 16;
                        // The string is parsed as a URI here, and an invalid one throws and is
                        // logged.
                        xmlHighlightImage.Source = new BitmapImage(new Uri(iconString));
                        xmlHighlightImage.VerticalAlignment = VerticalAlignment.Top;
                        contentParagraph.Inlines.Add(xmlHighlightImage);
                    }
                    // The paragraph is attached only after every node succeeds, so a failure
                    // anywhere in the loop returns an empty document.
                    doc.Blocks.Add(contentParagraph);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and the returned document is empty unless the paragraph was
                // already attached.
                AddInTrace.WriteException(ex);
            }
            return doc;
        }

        /// <summary>
        /// Single-value form for suggestions. It recognises both added tags, shown green, and
        /// removed tags, shown red, but has no styling switch, no icon and no CorrectString before
        /// parsing.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FlowDocument doc = new FlowDocument();
            try
            {
                string valString = value as string;

                // Wrapped in a suggestion root so mixed text and tags parse as one element. A null
                // string concatenates as empty text.
                IEnumerable<XNode> xmlRemoved = XElement.Parse(CommonFunctions.ConvertToXml("<suggestion>" + valString + "</suggestion>")).Nodes();
                string styleEndString = string.Empty;
                string styleStartString = string.Empty;
                string beginText = string.Empty;
                string remainingText = valString;
                // Added-text tags are the primary change markers here; removed-text tags are
                // handled as well.
                string changeTextEndTag = ConstantResources.AddedTagEnd;
                string changeTextBeginTag = ConstantResources.AddedTagBegin;
                string changeTextBeginTagRemove = ConstantResources.RemovedTagBegin;
                string changeTextEndTagRemove = ConstantResources.RemovedTagEnd;
                TextStyle currentStyle = TextStyle.None;
                if (!string.IsNullOrEmpty(valString))
                {
                    if (valString.Contains(ConstantResources.ItalicTagEnd))
                    {
                        styleStartString = ConstantResources.ItalicTagBegin;
                        styleEndString = ConstantResources.ItalicTagEnd;
                        currentStyle = TextStyle.Italics;
                    }
                    else if (valString.Contains(ConstantResources.UnderlineTagEnd))
                    {
                        styleStartString = ConstantResources.UnderlineTagBegin;
                        styleEndString = ConstantResources.UnderlineTagEnd;
                        currentStyle = TextStyle.Underline;
                    }
                    if (resourceStyles == null)
                    {
                        resourceStyles = new ResourceDictionary();
                        resourceStyles.Source = new Uri("/Telbeno.Zalsatia.TaskPane;component/Themes/Common.xaml", UriKind.RelativeOrAbsolute);
                    }

                    // The cursor text is stripped of style, bold, added and removed tags and
                    // trimmed, as in the multi-value form.
                    if (!string.IsNullOrWhiteSpace(styleStartString))
                        remainingText = remainingText.Replace(styleStartString, string.Empty).Replace(styleEndString, string.Empty);
                    remainingText = remainingText.Replace("<b>", string.Empty).Replace("</b>", string.Empty).Trim();
                    remainingText = remainingText.Replace(changeTextBeginTag, string.Empty).Replace(changeTextEndTag, string.Empty)
                       .Replace(changeTextBeginTagRemove, string.Empty).Replace(changeTextEndTagRemove, string.Empty).Trim();

                    Paragraph contentParagraph = new Paragraph();
                    Run myRun;
                    string temp = string.Empty;
                    foreach (XNode node in xmlRemoved)
                    {
                        myRun = new Run();
                        temp = node.ToString();
                        // Collapses indentation that ToString adds to nested style-and-bold
                        // elements before the text is measured.
                        if (!string.IsNullOrWhiteSpace(styleStartString) && temp.Contains(styleStartString) && temp.Contains("<b>"))
                        {
                            temp = System.Text.RegularExpressions.Regex.Replace(temp, @"\r\n?|\n", string.Empty);
                            temp = System.Text.RegularExpressions.Regex.Replace(temp, @">\s*<", @"><");
                        }
                        // A node holding both the style tag and an added tag is re-parsed so each
                        // child becomes its own Run. Styling then follows the children instead of
                        // applying to the whole node.
                        if (!string.IsNullOrWhiteSpace(styleStartString) && temp.Contains(styleStartString) && temp.Contains(changeTextBeginTag))
                        {
                            string mRun = node.ToString();
                            string tag = string.Empty;
                            string stag = string.Empty;
                            // The node is re-parsed on its own so its root name and direct
                            // children can be inspected.
                            XElement newRun = XElement.Parse(mRun);
                            //Check whether the Style Tag contain's Italice or Underline
                            if (styleStartString.Contains(newRun.Name.LocalName) || "<b>".Contains(newRun.Name.LocalName))
                            {
                                // The root name is tested as a substring of the style tag or of
                                // "<b>", so a root named "b" takes this branch and every child
                                // gets the style decoration.
                                var childNodes = newRun.Nodes();
                                // Emptied here; a fresh Run is created for each child below.
                                myRun = null;
                                foreach (XNode cNode in childNodes)
                                {
                                    myRun = new Run();
                                    string val = cNode.ToString();
                                    myRun.TextDecorations = currentStyle == TextStyle.Underline ? System.Windows.TextDecorations.Underline : null;
                                    myRun.FontStyle = currentStyle == TextStyle.Italics ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;

                                    // Bold and green are decided per child, so only the children
                                    // that carry those tags get them.
                                    if (val.Contains("<b>"))
                                    {
                                        myRun.FontWeight = FontWeights.Bold;
                                    }
                                    // A child carrying an added tag gets the green run style.
                                    if (val.Contains(changeTextBeginTag))
                                        myRun.Style = resourceStyles["RunStyleGreen"] as Style;

                                    // Every known tag except the removed-text ones is stripped
                                    // before the text is measured against the cursor.
                                    string myModifyRun = val.Replace(styleStartString, string.Empty).Replace(styleEndString, string.Empty).Replace("<b>", string.Empty).Replace("</b>", string.Empty).Replace(changeTextBeginTag, string.Empty).Replace(changeTextEndTag, string.Empty);
                                    myModifyRun = CommonFunctions.CorrectString(myModifyRun);
                                    //Text tag is not the inner most tag or the remaining text contains the begin white space
                                    if (remainingText[0].Equals(' '))
                                    {
                                        // Same space rule as the general path: the child gains a
                                        // leading space when the plain text at the cursor starts
                                        // with one.
                                        if (!myModifyRun[0].Equals(' '))
                                            myModifyRun = " " + myModifyRun;
                                    }
                                    // Line breaks are removed before display and before measuring
                                    // in this branch.
                                    myModifyRun = System.Text.RegularExpressions.Regex.Replace(myModifyRun, @"\r\n?|\n", string.Empty);
                                    myRun.Text = myModifyRun;
                                    // The leading space is trimmed for measuring when the plain
                                    // text has none at the cursor.
                                    if (!remainingText[0].Equals(' '))
                                        myModifyRun = myModifyRun.TrimStart();
                                    // The cursor advances by the trimmed length of each child in
                                    // turn.
                                    remainingText = remainingText.Remove(0, myModifyRun.Length);
                                    contentParagraph.Inlines.Add(myRun);
                                }
                                // Skips the general handling below, because the children have
                                // already produced this node's runs.
                                continue;
                            }
                            else if (changeTextBeginTag.Contains(newRun.Name.LocalName))
                            {
                                // Root is the added-text element, so every child becomes a green
                                // Run whatever tags it holds.
                                var childNodes = newRun.Nodes();
                                myRun = null;
                                foreach (XNode cNode in childNodes)
                                {
                                    myRun = new Run();
                                    string val = cNode.ToString();
                                    if (!string.IsNullOrWhiteSpace(styleStartString) && val.Contains(styleStartString) && val.Contains("<b>"))
                                    {
                                        val = System.Text.RegularExpressions.Regex.Replace(val, @"\r\n?|\n", string.Empty);
                                        val = System.Text.RegularExpressions.Regex.Replace(val, @">\s*<", @"><");
                                    }
                                    // Green is set unconditionally for each child of an added
                                    // element.
                                    myRun.Style = resourceStyles["RunStyleGreen"] as Style;
                                    if (val.Contains("<b>"))
                                    {
                                        myRun.FontWeight = FontWeights.Bold;
                                    }
                                    // The style tag is non-empty here because this branch requires
                                    // it, so the check cannot match every string.
                                    if (val.Contains(styleStartString))
                                    {
                                        myRun.TextDecorations = currentStyle == TextStyle.Underline ? System.Windows.TextDecorations.Underline : null;
                                        myRun.FontStyle = currentStyle == TextStyle.Italics ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
                                    }
                                    // Same stripping as the style branch, so measurement ignores
                                    // style, bold and added tags.
                                    string myModifyRun = val.Replace(styleStartString, string.Empty).Replace(styleEndString, string.Empty).Replace("<b>", string.Empty).Replace("</b>", string.Empty).Replace(changeTextBeginTag, string.Empty).Replace(changeTextEndTag, string.Empty);
                                    myModifyRun = CommonFunctions.CorrectString(myModifyRun);
                                    //Text tag is not the inner most tag or the remaining text contains the begin white space
                                    if (remainingText[0].Equals(' '))
                                    {
                                        if (!myModifyRun[0].Equals(' '))
                                            myModifyRun = " " + myModifyRun;
                                    }
                                    // Line breaks are removed before display and before measuring.
                                    myModifyRun = System.Text.RegularExpressions.Regex.Replace(myModifyRun, @"\r\n?|\n", string.Empty);
                                    myRun.Text = myModifyRun;
                                    if (!remainingText[0].Equals(' '))
                                        myModifyRun = myModifyRun.TrimStart();
                                    // The cursor advances by the trimmed child length before the
                                    // run is added.
                                    remainingText = remainingText.Remove(0, myModifyRun.Length);
                                    contentParagraph.Inlines.Add(myRun);
                                }
                                continue;
                            }
                        }
                        // General path for nodes not split above: style, change colour and bold
                        // are decided once for the whole node.
                        if (!string.IsNullOrWhiteSpace(styleStartString) && temp.Contains(styleStartString))
                        {
                            myRun.TextDecorations = currentStyle == TextStyle.Underline ? System.Windows.TextDecorations.Underline : null;
                            myRun.FontStyle = currentStyle == TextStyle.Italics ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
                        }
                        // Added text gets the green run style.
                        if (temp.Contains(changeTextBeginTag))
                            myRun.Style = resourceStyles["RunStyleGreen"] as Style;
                        // Checked after the added tag, so a node containing both ends up red.
                        if (temp.Contains(changeTextBeginTagRemove))
                            myRun.Style = resourceStyles["RunStyleRed"] as Style;
                        if (temp.Contains("<b>"))
                        {
                            myRun.FontWeight = FontWeights.Bold;
                        }
                        if (!string.IsNullOrWhiteSpace(styleStartString))
                            temp = temp.Replace(styleStartString, string.Empty).Replace(styleEndString, string.Empty);
                        temp = temp.Replace("<b>", string.Empty).Replace("</b>", string.Empty);
                        temp = CommonFunctions.CorrectString(temp);
                        // All four change tags are stripped here, matching how the cursor text was
                        // prepared.
                        temp = temp.Replace(changeTextBeginTag, string.Empty).Replace(changeTextEndTag, string.Empty).Replace(changeTextBeginTagRemove, string.Empty).Replace(changeTextEndTagRemove, string.Empty);
                        //Text tag is not the inner most tag or the remaining text contains the begin white space
                        if (remainingText[0].Equals(' '))
                        {
                            // Same leading-space rule as the other paths, driven by the cursor
                            // text.
                            if (!temp[0].Equals(' '))
                                temp = " " + temp;
                        }

                        // Line breaks are dropped from the displayed text only.
                        myRun.Text = System.Text.RegularExpressions.Regex.Replace(temp, @"\r\n?|\n", string.Empty);
                        if (!remainingText[0].Equals(' '))
                            temp = temp.TrimStart();
                        // Unlike the multi-value form, no trailing trim is applied before the
                        // cursor advances.
                        remainingText = remainingText.Remove(0, temp.Length);
                        contentParagraph.Inlines.Add(myRun);
                    }
                    // Attached only after the loop, so a failure in any node leaves the returned
                    // document empty.
                    doc.Blocks.Add(contentParagraph);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged; the document may be empty.
                AddInTrace.WriteException(ex);
            }
            return doc;
        }

        /// <summary>
        /// Reads the document's plain text and drops its trailing NewLineCharacter, so a document
        /// reading "abc" plus that newline gives "abc". The result is always a one-element array,
        /// whatever the number of target types.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FlowDocument doc = value as FlowDocument;
            TextRange editRange = new TextRange(doc.ContentStart, doc.ContentEnd);
            string ret = editRange.Text;
            // Because the text ends with the newline, LastIndexOf finds that final occurrence and
            // Remove cuts only it.
            if (ret.EndsWith(TaskPaneResources.NewLineCharacter))
            {
                ret = ret.Remove(ret.LastIndexOf(TaskPaneResources.NewLineCharacter));
            }
            return new object[] { ret };
        }

        /// <summary>
        /// Same trailing-newline removal as the multi-value ConvertBack, but returns the bare
        /// string.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FlowDocument doc = value as FlowDocument;
            TextRange editRange = new TextRange(doc.ContentStart, doc.ContentEnd);
            string ret = editRange.Text;
            if (ret.EndsWith(TaskPaneResources.NewLineCharacter))
            {
                ret = ret.Remove(ret.LastIndexOf(TaskPaneResources.NewLineCharacter));
            }
            return ret;
        }

        /// <summary>
        /// Which decoration the converters apply; it is set from whichever style end tag is found
        /// first.
        /// </summary>
        private enum TextStyle { None, Underline, Italics }
    }

    /// <summary>
    /// Cancelable event data carrying an object pointer. The constructor only reads its ref
    /// arguments, so a handler's changes reach the raiser only through the PPDisp and Cancel
    /// members of this instance.
    /// </summary>
    public class NewWindow2EventArgs : CancelEventArgs
    {
        /// <summary>
        /// Backing value for PPDisp, copied from the constructor's ref argument and replaceable
        /// through the setter.
        /// </summary>
        private object ppDisp;

        public object PPDisp
        {
            get
            {
                return ppDisp;
            }
            set
            {
                ppDisp = value;
            }
        }

        /// <summary>
        /// Copies both ref arguments into the instance; nothing is written back through them.
        /// </summary>
        public NewWindow2EventArgs(ref object ppDisp, ref bool cancel)
        {
            this.ppDisp = ppDisp;
            this.Cancel = cancel;
        }
    }

    /// <summary>
    /// Event data pairing an object pointer with a URL object. Both values are stored as given and
    /// can be replaced through their setters.
    /// </summary>
    public class DocumentCompleteEventArgs : EventArgs
    {
        private object ppDisp;

        public object PPDisp
        {
            get
            {
                return ppDisp;
            }
            set
            {
                ppDisp = value;
            }
        }

        private object url;

        public object Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
            }
        }

        /// <summary>
        /// Stores both values without checks, so either may be null.
        /// </summary>
        public DocumentCompleteEventArgs(object ppDisp, object url)
        {
            this.ppDisp = ppDisp;
            this.url = url;
        }
    }

    /// <summary>
    /// Event data pairing a numeric command identifier with an enabled flag; both can be changed
    /// through their setters.
    /// </summary>
    public class CommandStateChangeEventArgs : EventArgs
    {
        private long command;
        private bool enable;

        /// <summary>
        /// The enable value is copied from the ref argument; setting Enable later does not change
        /// the caller's variable.
        /// </summary>
        public CommandStateChangeEventArgs(long command, ref bool enable)
        {
            this.command = command;
            this.enable = enable;
        }

        public long Command
        {
            get
            {
                return command;
            }
            set
            {
                command = value;
            }
        }

        public bool Enable
        {
            get
            {
                return enable;
            }
            set
            {
                enable = value;
            }
        }
    }
}
