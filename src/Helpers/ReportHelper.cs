/*
 * Turns the results of three checking view models (cite format, quotations, table of authorities)
 * into an HTML report. The report is either opened as a new Outlook mail or loaded into a browser
 * control and sent to the print dialog. ReportEmail and ReportPrint build it in the same order
 * into one StringBuilder: the header logo, then a body from GetCCFReportBody, GetCQReportBody or
 * GetTOAReportBody chosen by the operation, then the footer. The body builders ask
 * PageNumberHelper for each range's page label, which comes from Word's adjusted page number and
 * is written as Roman numerals or digits, depending on the numbering style found in the section's
 * headers and footers. The header, body and footer builders each catch and log their own
 * exceptions, so a failure drops only that piece (a body becomes an empty string) and the rest of
 * the report is still built.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.TaskPane.ViewModels;
using System.Windows.Forms;
using Dakota.Common.Data;
using System.Runtime.InteropServices;
using Telbeno.Zalsatia.Common;
using System.Web;
using Telbeno.Zalsatia.Logger;
using Outlook = Microsoft.Office.Interop.Outlook;
using Dakota.Common.Data.LevStructs;
using Telbeno.Zalsatia.TaskPane.Views;

namespace Telbeno.Zalsatia.TaskPane.Helpers
{
    /// <summary>
    /// Has no fields: each method works only from its arguments, the configured folder path and the
    /// clock, so calls don't depend on one another.
    /// </summary>
    internal class DeliveryReportHelper
    {
        #region Public Methods

        /// <summary>
        /// Generate email body for the given operation
        /// </summary>
        /// <param name="_viewModel"></param>
        public static void ReportEmail(object _viewModel, DocumentOperation operation, Microsoft.Office.Interop.Word._Document _doc = null)
        {
            try
            {
                //set variables for email properties
                Microsoft.Office.Interop.Outlook.Application outlookapp = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
                Outlook.MailItem mailItem = (Outlook.MailItem)outlookapp.CreateItem(Outlook.OlItemType.olMailItem);
                StringBuilder str = new StringBuilder();
                string filename = string.Empty;

                // The email wraps the report in its own html and body tags with side margins,
                // while ReportPrint passes the fragment to the browser without them.
                str.Append("<html><body style=\"Margin:0px 15px 0px 15px\">");
                AddHeader(str);

                // Here the caption becomes the mail subject. An operation outside the three cases
                // leaves nothing between header and footer. A view model of the wrong type makes
                // the as cast return null, and the resulting exception is logged by the catch
                // below, so no mail is shown.
                switch (operation)
                {
                    case DocumentOperation.CheckCiteFormat:
                        CheckCiteFormatViewModel _cvm = _viewModel as CheckCiteFormatViewModel;
                        mailItem.Subject = _cvm.DocCaption;

                        str.Append(GetCCFReportBody(_cvm, _doc));
                        break;
                    case DocumentOperation.CheckQuotation:
                        CheckQuotesViewModel _qvm = _viewModel as CheckQuotesViewModel;
                        mailItem.Subject = _qvm.DocCaption;

                        str.Append(GetCQReportBody(_qvm));
                        break;
                    case DocumentOperation.TOA:
                        TableOfAuthoritiesViewModel _toavm = _viewModel as TableOfAuthoritiesViewModel;
                        mailItem.Subject = _toavm.DocCaption;

                        str.Append(GetTOAReportBody(_toavm));
                        break;
                }
                // The footer is appended even when the switch matched no case.
                AddFooter(str);
                str.Append("</body></html>");
                //set email body
                mailItem.HTMLBody = str.ToString();
                // Display(false) opens the mail window non-modally, so this method returns while
                // the user edits or sends the mail.
                mailItem.Display(false);

            }
            catch (Exception ex)
            {
                // A failure at any step, including creating the Outlook object, is only logged,
                // and no mail window appears.
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Generate print body for the given operation
        /// </summary>
        /// <param name="_viewModel"></param>
        public static void ReportPrint(object _viewModel, DocumentOperation operation, Microsoft.Office.Interop.Word._Document _doc = null)
        {
            // Creates a COM object by class id and casts it to the Word application interface; the
            // finally block quits it whether or not building the report failed.
            Microsoft.Office.Interop.Word._Application _oWordApp = (Microsoft.Office.Interop.Word.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046")));
            try
            {
                StringBuilder str = new StringBuilder();

                //Add Header
                AddHeader(str);

                // There is no subject field when printing, so the caption is HTML-encoded into a
                // centered bold heading at the top of the page instead.
                switch (operation)
                {
                    case DocumentOperation.CheckCiteFormat:
                        CheckCiteFormatViewModel _cvm = _viewModel as CheckCiteFormatViewModel;
                        str.AppendFormat("<br/><div align=\"center\" style=\"font-family:verdana;font-size:12px;color:#333333\"><b>{0}</b></div><br/>", HttpUtility.HtmlEncode(_cvm.DocCaption));
                        
                        str.Append(GetCCFReportBody(_cvm, _doc));
                        break;
                    case DocumentOperation.CheckQuotation:
                        CheckQuotesViewModel _qvm = _viewModel as CheckQuotesViewModel;
                        str.AppendFormat("<br/><div align=\"center\" style=\"font-family:verdana;font-size:12px;color:#333333\"><b>{0}</b></div><br/>", HttpUtility.HtmlEncode(_qvm.DocCaption));

                        str.Append(GetCQReportBody(_qvm));
                        break;
                    case DocumentOperation.TOA:
                        TableOfAuthoritiesViewModel _toavm = _viewModel as TableOfAuthoritiesViewModel;
                        str.AppendFormat("<br/><div align=\"center\" style=\"font-family:verdana;font-size:12px;color:#333333\"><b>{0}</b></div><br/>", HttpUtility.HtmlEncode(_toavm.DocCaption));

                        str.Append(GetTOAReportBody(_toavm));
                        break;
                }


                AddFooter(str);

                // DocumentText loads asynchronously, so the print dialog opens only when
                // DocumentCompleted fires and PrintDocument runs, which can be after this method
                // has returned.
                ExtendedWebBrowser Browser = new ExtendedWebBrowser();
                Browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(PrintDocument);
                Browser.DocumentText = str.ToString();

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                // Quit(false) closes the Word instance created above without saving changes.
                if (_oWordApp != null) _oWordApp.Quit(false);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// DocumentCompleted handler for ReportPrint's browser. It shows the print dialog for the
        /// loaded report and disposes the browser in finally, so the browser is released even if
        /// the dialog throws.
        /// </summary>
        private static void PrintDocument(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                ((ExtendedWebBrowser)sender).ShowPrintDialog();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                (sender as System.Windows.Forms.WebBrowser).Dispose();
            }
        }

        /// <summary>
        /// Wraps an HTML fragment in the Windows clipboard HTML format: a text header of offset
        /// fields, followed by the document with StartFragment and EndFragment markers. The input
        /// builder is changed in place and also returned as a string.
        /// </summary>
        private static string HtmlClipboardData(StringBuilder input)
        {
            // The SPAN wrap must happen before input.Length is read below, so that the fragment
            // length includes both tags.
            input.Insert(0, "<SPAN>");
            input.Append("</SPAN>");

            // Generate HTML header information for clipboard DataObject
            string header = string.Format(
                            "Version:1.0\r\nStartHTML:{0:00000000}\r\nEndHTML:{1:00000000}\r\nStartFragment:{2:00000000}\r\nEndFragment:{3:00000000}\r\n",
                            0, 0, 0, 0);

            // Calculate begin of html text. 
            int startHTML, endHTML;
            startHTML = header.Length;

            // Calculate begin and end of fragment, then end of html text
            int startFragment, endFragment;
            // Offsets count characters from the start of the whole string. Example: with the
            // 97-character header and a 50-character wrapped input, StartFragment is 97 plus the
            // length of the opening html, body and StartFragment markup, EndFragment is that value
            // plus 50, and EndHTML adds the length of the closing markup.
            startFragment = startHTML + "<HTML>\r\n<BODY style=\"Margin:0px 15px 0px 15px\">\r\n<!--StartFragment-->".Length;
            endFragment = startFragment + input.Length;
            endHTML = endFragment + "\r\n<!--EndFragment-->\r\n</BODY>\r\n</HTML>".Length;

            // Create final HTML test for clipboard
            string data = string.Format(
                            CultureInfo.InvariantCulture,
                            "Version:1.0\r\nStartHTML:{0:00000000}\r\nEndHTML:{1:00000000}\r\nStartFragment:{2:00000000}\r\nEndFragment:{3:00000000}\r\n",
                            startHTML, endHTML, startFragment, endFragment) + "<HTML>\r\n<BODY style=\"Margin:0px 15px 0px 15px\">\r\n<!--StartFragment-->";

            // Insert header + footer
            input.Insert(0, data);
            // This must be the same closing string whose length was counted into endHTML.
            input.Append("\r\n<!--EndFragment-->\r\n</BODY>\r\n</HTML>");

            return input.ToString();
        }

        /// <summary>
        /// Appends the logo table. The image source is the configured folder path joined directly
        /// to a file name that begins with a backslash. On failure the error is logged and the
        /// report continues without a header.
        /// </summary>
        private static void AddHeader(StringBuilder input)
        {
            try
            {
                input.AppendFormat("<table><tr><td><img src=\"{0}{1}\"/><br/><br/><br/></td></tr></table>", TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath, @"\LMOLA-Logo.png");
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Writes one table row per citation, plus a suggestion row when suggestions are enabled
        /// and the citation isn't ignored, and ends with a horizontal rule. Any exception is logged
        /// and returns an empty string, which leaves the caller's report with only a header and
        /// footer.
        /// </summary>
        private static string GetCCFReportBody(CheckCiteFormatViewModel _viewModel, Microsoft.Office.Interop.Word._Document _doc)
        {
            try
            {
                string telbenoFolderPath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath;
                StringBuilder htmlTableBuilder = new StringBuilder();
                StringBuilder suggnBuilder = new StringBuilder();

                string parentDisplay = string.Empty;
                string pageNumber = string.Empty;

                htmlTableBuilder.Append("<table width=\"90%\">");
                foreach (CitationViewModel cvm in _viewModel.CitationsList)
                {
                    // The parent note is always written, but display:none hides it unless the
                    // citation refers to another citation.
                    if (cvm.Citation.refers_to != null)
                    {
                        parentDisplay = "inline";
                    }
                    else
                    {
                        parentDisplay = "none";
                    }

                    // The extra bottom padding makes room for the suggestion row, which is added
                    // below under the same condition.
                    htmlTableBuilder.AppendFormat("<tr style=\"padding-top:15px;padding-bottom:{0}\">", (cvm.IsSuggestionEnabled && !cvm.Citation.isIgnored) ? "20px" : "0px");

                    // Only the file name of IconIndicator is kept and placed under the StatusIcons
                    // folder of the configured path, whatever directory the view model holds.
                    htmlTableBuilder.AppendFormat("<td style=\"vertical-align:top;padding-top:30px;padding-bottom:0px;\"><img src=\"{0}{1}{2}\"/></td>", telbenoFolderPath, @"StatusIcons\", Path.GetFileName(cvm.IconIndicator));

                    // Finds the citation's range in _doc by its name and turns it into a label
                    // such as 4 or 4-5. The Trim calls below strip any surrounding spaces and
                    // commas from that label.
                    string sPage = PageNumberHelper.CalculateCitationPageNumber(PageNumberHelper.get_cite_range(cvm.Citation.name, _doc));

                    // There are two layouts. With a signal icon, the format fills the icon span
                    // ({3} is always inline and {4} is the attribute-encoded image path); without
                    // one, the icon span is left out. In both layouts, correct citations are
                    // inserted as their rich-text markup without encoding, and other citations as
                    // HTML-encoded plain text.
                    if (!string.IsNullOrWhiteSpace(cvm.IconShepardSignal))
                    {
                        htmlTableBuilder.AppendFormat("<td style=\"font-family:verdana;font-size:12px;color:#333333;padding-top:30px;padding-bottom:0px;\">{0} <span style=\"display:{3};\"><img src=\"{4}\"/></span> <span style=\"display:{1};font-family:verdana;font-style:italic;font-size:12px;color:#535353;\"> (Parent: {2})</span></td><td style=\"font-family:verdana;font-size:12px;color:#333333;padding-top:30px;padding-bottom:0px;\">{5}</td></tr>", (cvm.IsCorrect) ? cvm.CitationRichText : HttpUtility.HtmlEncode(cvm.CitationText), parentDisplay, (cvm.ParentCitation != null) ? HttpUtility.HtmlEncode(cvm.ParentCitation.CitationText) : null, "inline", HttpUtility.HtmlAttributeEncode(cvm.IconShepardSignal), sPage.Trim().Trim(','));
                    }
                    else
                    {
                        htmlTableBuilder.AppendFormat("<td style=\"font-family:verdana;font-size:12px;color:#333333;padding-top:30px;padding-bottom:0px;\">{0} </span> <span style=\"display:{1};font-family:verdana;font-style:italic;font-size:12px;color:#535353;\"> (Parent: {2})</span></td><td style=\"font-family:verdana;font-size:12px;color:#333333;padding-top:30px;padding-bottom:0px;\">{3}</td></tr>", (cvm.IsCorrect) ? cvm.CitationRichText : HttpUtility.HtmlEncode(cvm.CitationText), parentDisplay, (cvm.ParentCitation != null) ? HttpUtility.HtmlEncode(cvm.ParentCitation.CitationText) : null, sPage.Trim().Trim(','));
                    }

                    // Each suggestion row is appended, its added markers become green font tags,
                    // and a line break follows it.
                    if (cvm.IsSuggestionEnabled && !cvm.Citation.isIgnored)
                    {
                        foreach (string row in cvm.SuggestionsForCitation)
                        {
                            suggnBuilder.Append(row);
                            suggnBuilder.Replace("<added>", "<font color=\"#009142\">");
                            suggnBuilder.Replace("</added>", "</font>");
                            suggnBuilder.Append("<br/>");
                        }
                        htmlTableBuilder.AppendFormat("<tr><td></td><td style=\"padding-left:35px;font-family:verdana;font-size:12px;color:#535353\"><span style=\"font-style:italic;\">Suggestion:</span> {0}</td></tr>", suggnBuilder);
                    }
                    // Cleared for every citation so that one citation's suggestions never carry
                    // over into the next row.
                    suggnBuilder = suggnBuilder.Clear();
                }
                htmlTableBuilder.Append("</table>");
                htmlTableBuilder.Append("<hr>");

                return htmlTableBuilder.ToString();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return "";
            }
        }

        /// <summary>
        /// Writes each quotation with its citation and page number and, when its suggestion is set
        /// to Show, a further row of color-coded source text. Errors are logged and return an empty
        /// string.
        /// </summary>
        private static string GetCQReportBody(CheckQuotesViewModel _viewModel)
        {
            try
            {
                string telbenoFolderPath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath;
                StringBuilder htmlTableBuilder = new StringBuilder();

                string pageNumber = string.Empty;
                htmlTableBuilder.Append("<table width=\"90%\">");

                // When a narrow-by filter is applied, only the filtered quotations go into the
                // report.
                IEnumerable<QuotationViewModel> locQuotationList = (_viewModel.IsNarrowByApplied) ? _viewModel.FilteredQuotationsList : _viewModel.QuotationsList;

                foreach (QuotationViewModel qvm in locQuotationList)
                {

                    // Any visibility value other than Hide gets 20px of bottom padding, but the
                    // source text row itself is written only for Show.
                    htmlTableBuilder.AppendFormat("<tr style=\"padding-top:15px;padding-bottom:{0}\">", (qvm.SuggestionVisibility == SuggestionVisibility.Hide ? "0px" : "20px"));

                    htmlTableBuilder.AppendFormat("<td style=\"vertical-align:top;padding-top:30px;padding-bottom:0px;\"><img src=\"{0}{1}{2}\"/></td>", telbenoFolderPath, @"StatusIcons\", Path.GetFileName(qvm.IconIndicator));
                    string QuoteRangePageNumber = string.Empty;

                    // Without a quotation or a range, the page cell stays empty and Word is not
                    // queried.
                    if(qvm.Quotation != null && qvm.Quotation.quoteRange != null)
                    {
                        QuoteRangePageNumber = PageNumberHelper.CalculateCitationPageNumber(qvm.Quotation.quoteRange);
                    }
                    htmlTableBuilder.AppendFormat("<td style=\"font-family:verdana;font-size:12px;color:#333333;padding-top:30px;padding-bottom:0px;\">\"{0}\"<br/>{1}</td><td style=\"font-family:verdana;font-size:12px;color:#333333;padding-top:30px;padding-bottom:0px;\">{2}</td></tr>", HttpUtility.HtmlEncode(qvm.QuotationText), HttpUtility.HtmlEncode(qvm.CitationText), QuoteRangePageNumber);

                    if (qvm.SuggestionVisibility == SuggestionVisibility.Show)
                    {
                        string colorCodedData = string.Empty;
                        // A null Quotation gives a null list through the ?. operator, so the
                        // source text row is written with nothing between its quotes.
                        List<ColorCodedResult> colorCodedResults = qvm.Quotation?.CCForQuote.ccrCaseText;
                        if (colorCodedResults != null)
                        {
                            // Each lexeme is trimmed, HTML-encoded and wrapped in a colored span
                            // with a leading space. Red and Green map to red and green, and any
                            // other color becomes black. Example: the lexemes "the" marked Green
                            // and "court" marked Red produce a green span for "the" and a red span
                            // for "court", each preceded by a space.
                            foreach (ColorCodedResult ccr in colorCodedResults)
                            {
                                string lexeme = HttpUtility.HtmlEncode(ccr.lexeme.ToString().Trim());
                                switch (ccr.colorForWord)
                                {
                                    case ColorEnum.Red:
                                        colorCodedData = colorCodedData + " <span style='color:red'>" + lexeme + "</span>";
                                        break;
                                    case ColorEnum.Green:
                                        colorCodedData = colorCodedData + " <span style='color:green'>" + lexeme + "</span>";
                                        break;
                                    default:
                                        colorCodedData = colorCodedData + " <span style='color:black'>" + lexeme + "</span>";
                                        break;
                                }
                            }
                        }
                        
                        htmlTableBuilder.AppendFormat("<tr><td></td><td style=\"padding-left:35px;font-family:verdana;font-style:italic;font-size:12px;color:#535353;\">Source Text: \"{0}\"</td><td></td></tr>", colorCodedData);
                    }
                }
                htmlTableBuilder.Append("</table>");
                htmlTableBuilder.Append("<hr>");

                return htmlTableBuilder.ToString();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return "";
            }
        }

        /// <summary>
        /// Writes one row per table-of-authorities entry: headings as a left-aligned header cell,
        /// other entries as their text plus a right-aligned page list. The fixed table layout,
        /// 90%/10% widths and word wrapping keep long authority names from pushing the page column
        /// out. Errors return an empty string.
        /// </summary>
        private static string GetTOAReportBody(TableOfAuthoritiesViewModel _viewModel)
        {
            try
            {
                string telbenoFolderPath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath;
                StringBuilder htmlTableBuilder = new StringBuilder();
                StringBuilder pageNumBuilder = new StringBuilder();

                htmlTableBuilder.Append("<table width=\"90%\" style=\"table-layout:fixed;\">");
                foreach (TOAEntryViewModel toaEnt in _viewModel.TOAEntries)
                {
                    htmlTableBuilder.Append("<tr style=\"padding-top:15px;padding-bottom:0px\">");

                    if (toaEnt.IsHeading)
                    {
                        htmlTableBuilder.AppendFormat("<th align=\"left\" style=\"font-family:verdana;font-size:12px;color:#333333\">{0}</th><th style=\"width:10%;\"></th>", HttpUtility.HtmlEncode(toaEnt.FullText));
                    }
                    else
                    {
                        // Each page number is encoded and followed by a comma and a space, and the
                        // Trim calls then remove the trailing separator. Example: pages 3 and 7
                        // build "3, 7, ", Trim gives "3, 7," and Trim(',') gives "3, 7".
                        foreach (string pgnos in toaEnt.PageNumbers)
                        {
                            pageNumBuilder.Append(HttpUtility.HtmlEncode(pgnos));
                            pageNumBuilder.Append(", ");
                        }
                        // The entry text passes through CorrectMarkUp and is then encoded, so
                        // whatever CorrectMarkUp returns appears as literal text, not as markup.
                        htmlTableBuilder.AppendFormat("<td style=\"font-family:verdana;font-size:12px;color:#333333;word-wrap: break-word;width:90%;\">{0}</td><td style=\"font-family:verdana;font-size:12px;color:#333333;padding-bottom:12px;vertical-align:top;text-align:right;width:10%;\"><ul>{1}</ul></td>", HttpUtility.HtmlEncode(CommonFunctions.CorrectMarkUp(toaEnt.FullText)), pageNumBuilder.ToString().Trim().Trim(','));
                        // Reset for each entry so that page lists don't build up across rows.
                        pageNumBuilder.Clear();
                    }

                    htmlTableBuilder.Append("</tr>");
                }
                htmlTableBuilder.Append("</table>");
                htmlTableBuilder.Append("<hr>");

                return htmlTableBuilder.ToString();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return "";
            }
        }

        public static void AddFooter(StringBuilder input)
        {
            try
            {
                string telbenoFolderPath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath;

                //Copyright year
                string copyRight = DateTime.Now.Year.ToString();
                input.AppendFormat("<table><tr><td><img src='{0}{1}' style=\"width: 120px; height: 24px;\"></td><td>&nbsp;<A HREF=\"http://www.zalsaren.example/about-us/\"><span style=\"font-family:verdana;font-size:12px;\">About ZalsaRen</span></A>&nbsp;&nbsp;&nbsp;<A HREF=\"http://www.zalsaren.example/terms/\"><span style=\"font-family:verdana;font-size:12px;\">Terms & Conditions</span></A>&nbsp;&nbsp;&nbsp;<A HREF=\"http://www.zalsaren.example/contact-us/\"><span style=\"font-family:verdana;font-size:12px;\">Contact Us</span></A>&nbsp;&nbsp;&nbsp;<A HREF=\"http://www.zalsaren.example/terms/copyright.aspx\"><span style=\"font-family:verdana;font-size:12px;\">Copyright &#169;</span></A>&nbsp<span style=\"font-family:verdana;font-size:12px;\">{2} ZalsaRen, a division of Reed Bridenex Inc. All rights reserved.</span></td></tr></table></div>", telbenoFolderPath, "ZalsaRenFooterLogoEmbed.png", copyRight);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// A DocumentCompleted handler that only shows the print dialog; unlike PrintDocument, it
        /// does not dispose the browser.
        /// </summary>
        private static void Browser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                (sender as System.Windows.Forms.WebBrowser).ShowPrintDialog();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #endregion
    }

    /// <summary>
    /// Helper file for getting the page number of the citation.
    /// </summary>
    public static partial class PageNumberHelper
    {
        #region Public Method
        /// <summary>
        /// Calculates the PageNumber for the citation range
        /// </summary>
        /// <param name="rng">Range for the citation i.e. cite_range</param>
        /// <returns>string containing the citation page numbers printable and pdf report</returns>
        public static string CalculateCitationPageNumber(Microsoft.Office.Interop.Word.Range rng)
        {
            //Need to calculate the Page start and end and check for styles.
            string startPage = string.Empty;
            string endPage = string.Empty;
            // A COM failure is logged as info only. Any page string not yet set stays empty, and
            // the code after the catch turns that into an empty label or a start-only label.
            try
            {
                int sPage = 1;
                int ePage = 1;
                // The end page is read first, from the full range, because the next steps collapse
                // rng onto its start; the range object passed in stays collapsed afterwards.
                ePage = rng.get_Information(Microsoft.Office.Interop.Word.WdInformation.wdActiveEndAdjustedPageNumber);
                endPage = SetPageNumber(GetPageNumberStyle(rng), ePage);
                rng.End = rng.Start;
                sPage = rng.get_Information(Microsoft.Office.Interop.Word.WdInformation.wdActiveEndAdjustedPageNumber);
                // The style is looked up again after collapsing. The collapsed range covers only
                // the start's section, while the full range may span several sections and give a
                // different style.
                startPage = SetPageNumber(GetPageNumberStyle(rng), sPage);
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteInfo(ex.Message);
            }

            string strPageNumber = string.Empty;
            // startPage holds the page at the start of the range and endPage the page at its
            // end. A cite running from page 4 to 5 gives "4-5", and one on page 4 gives "4".
            // Without the start page the result is empty.
            if (!string.IsNullOrWhiteSpace(startPage) || !string.IsNullOrWhiteSpace(endPage))
            {
                strPageNumber = startPage;
                if (!(string.IsNullOrWhiteSpace(endPage)) && !(string.IsNullOrWhiteSpace(startPage)))
                {
                    if (!startPage.Equals(endPage))
                    {
                        strPageNumber += "-" + endPage;
                    }
                }
            }
            return strPageNumber;

        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Get the Page Number Style 
        /// </summary>
        /// <param name="rng">Input range i.e citation range</param>
        /// <returns>Pagenumbe Style</returns>
        private static Microsoft.Office.Interop.Word.WdPageNumberStyle GetPageNumberStyle(Microsoft.Office.Interop.Word.Range rng)
        {
            // If no header or footer in the range's sections has page numbers, the style defaults
            // to Arabic.
            Microsoft.Office.Interop.Word.HeaderFooter headOrFooter = null;
            Microsoft.Office.Interop.Word.Section sect = null;
            Microsoft.Office.Interop.Word.WdPageNumberStyle pagestyle = WdPageNumberStyle.wdPageNumberStyleArabic;
            //try to get style from all footers in case the document has
            for (int secNum = 1; secNum <= rng.Sections.Count; secNum++)
            {
                // For each section, the footers are checked (primary, even pages, first page),
                // then the headers in the same order. The first one with page numbers supplies the
                // style, and the break ends the scan over all sections.
                try
                {
                    sect = rng.Sections[secNum];

                    if (sect != null)
                    {

                        headOrFooter = sect.Footers[Microsoft.Office.Interop.Word.WdHeaderFooterIndex.wdHeaderFooterPrimary];

                        if (HeaderOrFooterHasPageNumber(headOrFooter))
                        {
                            pagestyle = headOrFooter.PageNumbers.NumberStyle;
                            break;
                        }

                        headOrFooter = sect.Footers[Microsoft.Office.Interop.Word.WdHeaderFooterIndex.wdHeaderFooterEvenPages];

                        if (HeaderOrFooterHasPageNumber(headOrFooter))
                        {
                            pagestyle = headOrFooter.PageNumbers.NumberStyle;
                            break;
                        }

                        headOrFooter = sect.Footers[Microsoft.Office.Interop.Word.WdHeaderFooterIndex.wdHeaderFooterFirstPage];

                        if (HeaderOrFooterHasPageNumber(headOrFooter))
                        {
                            pagestyle = headOrFooter.PageNumbers.NumberStyle;
                            break;
                        }

                        headOrFooter = sect.Headers[Microsoft.Office.Interop.Word.WdHeaderFooterIndex.wdHeaderFooterPrimary];

                        if (HeaderOrFooterHasPageNumber(headOrFooter))
                        {
                            pagestyle = headOrFooter.PageNumbers.NumberStyle;
                            break;
                        }

                        headOrFooter = sect.Headers[Microsoft.Office.Interop.Word.WdHeaderFooterIndex.wdHeaderFooterEvenPages];

                        if (HeaderOrFooterHasPageNumber(headOrFooter))
                        {
                            pagestyle = headOrFooter.PageNumbers.NumberStyle;
                            break;
                        }

                        headOrFooter = sect.Headers[Microsoft.Office.Interop.Word.WdHeaderFooterIndex.wdHeaderFooterFirstPage];

                        if (HeaderOrFooterHasPageNumber(headOrFooter))
                        {
                            pagestyle = headOrFooter.PageNumbers.NumberStyle;
                            break;
                        }
                    }
                }
                finally
                {
                    // The finally block runs on every pass, including the one left by break, so
                    // the section's COM references are released before the next Sections lookup or
                    // the return.
                    if (headOrFooter != null)
                    {
                        Marshal.ReleaseComObject(headOrFooter);
                        headOrFooter = null;
                    }

                    if (sect != null)
                    {
                        Marshal.ReleaseComObject(sect);
                    }

                }
            }
            return pagestyle;
        }

        /// <summary>
        /// Calculates the Page Number of the citation based on the style.
        /// </summary>
        /// <param name="numberStyle"></param>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        private static string SetPageNumber(Microsoft.Office.Interop.Word.WdPageNumberStyle numberStyle, int pageNumber)
        {
            // Only the two Roman styles change the text. Every other style, including the default
            // Arabic from GetPageNumberStyle, gives plain digits; for example, page 12 gives "12".
            string calculatedPageNumber = string.Empty;
            if (numberStyle == Microsoft.Office.Interop.Word.WdPageNumberStyle.wdPageNumberStyleUppercaseRoman)
            {
                calculatedPageNumber = CommonFunctions.ArabicToRoman(pageNumber);
            }
            else if (numberStyle == Microsoft.Office.Interop.Word.WdPageNumberStyle.wdPageNumberStyleLowercaseRoman)
            {
                calculatedPageNumber = CommonFunctions.ArabicToRoman(pageNumber).ToLower();
            }
            else
            {
                //all other page number styles are based on numbers arabic in nature as per MS office documentation for page number style in word
                calculatedPageNumber = pageNumber.ToString();
            }

            return calculatedPageNumber;
        }

        /// <summary>
        /// Checks for Header of footer there are any page numbers.
        /// </summary>
        /// <param name="headOrFooter"></param>
        /// <returns></returns>
        private static bool HeaderOrFooterHasPageNumber(Microsoft.Office.Interop.Word.HeaderFooter headOrFooter)
        {
            // Checks for null first, so PageNumbers is never read from a missing header or footer.
            return (((headOrFooter != null) && (headOrFooter.PageNumbers.Count > 0)));
        }


        #endregion
    }
}
