namespace Telbeno.Zalsatia.TaskPane.Views
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Forms;
    using Telbeno.Zalsatia.Helper;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.TaskPane.Helpers;
    using Telbeno.Zalsatia.TaskPane.Properties;

    /// <summary>
    /// Interaction logic for BrowserContent.xaml
    /// </summary>
    public partial class BrowserContent : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Action OnDocumentCompletedEventHandler
        /// </summary>
        public event Action OnDocumentCompletedEventHandler;

        /// <summary>
        /// Constructor
        /// </summary>
        public BrowserContent()
        {
            // Handlers are attached after InitializeComponent because BrowserControl does not
            // exist before it runs.
            this.InitializeComponent();

            this.BrowserControl.Navigating += this.BrowserControl_Navigating;
            this.BrowserControl.DocumentCompleted += this.BrowserControl_DocumentCompleted;
            this.BrowserControl.PreviewKeyDown += this.BrowserControl_PreviewKeyDown;
            // Dropping files onto the pane is blocked so the browser cannot navigate away to a
            // dropped item.
            this.BrowserControl.AllowWebBrowserDrop = false;
            // The built-in browser menu starts off; InitializeBrowserControl turns it back on, and
            // CreateCustomContextMenu turns it off again when it installs its own menu.
            this.BrowserControl.IsWebBrowserContextMenuEnabled = false;
        }

        /// <summary>
        /// Browser Control Navigating Event
        /// </summary>
        /// <param name="sender"> What is sender</param>
        /// <param name="e">What is e</param>
        private void BrowserControl_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (this.BrowserControl.Document == null)
            {
                /* Do nothing */
            }
        }

        #region Page Event Handlers
        /// <summary>
        /// Document completed Event handler
        /// </summary>
        /// <param name="sender">objects</param>
        /// <param name="e">Arguments</param>
        private void BrowserControl_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            this.OnDocumentCompleted(sender, e);
        }

        /// <summary>
        /// Document completed
        /// </summary>
        /// <param name="sender">objects</param>
        /// <param name="e">arguments</param>
        internal virtual void OnDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                // The handler is checked for null because raising an event with no subscribers
                // would throw.
                if (this.OnDocumentCompletedEventHandler != null)
                {
                    // Fires on every DocumentCompleted, which can include the completion of each
                    // frame as well as the top page.
                    this.OnDocumentCompletedEventHandler();
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }
        #endregion
        #region Properties

        #endregion
        #region Methods

        /// <summary>
        /// Intialize properties
        /// </summary>
        public virtual void InitializeBrowserControl()
        {
            try
            {
                // Script errors are suppressed so page errors do not pop up dialogs inside the
                // task pane.
                this.BrowserControl.ScriptErrorsSuppressed = true;
                // This turns the built-in menu on again, so the order of calls between this method
                // and CreateCustomContextMenu decides which menu the user sees.
                this.BrowserControl.IsWebBrowserContextMenuEnabled = true;
                this.BrowserControl.ScrollBarsEnabled = true;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Invoke Browser
        /// </summary>
        /// <param name="browseUrl">Url which has to be navigated</param>
        /// <param name="headers">Headers to be added for navigation</param>
        public virtual void InvokeBrowser(Uri browseUrl, string headers)
        {
            try
            {
                // Any navigation error, including a null address, is traced and not rethrown to
                // the caller.
                this.AssignBrowserData(browseUrl, headers);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Assign Browser Data
        /// </summary>
        private void AssignBrowserData(Uri url, string headers)
        {
            try
            {
                // A null url throws here and ends up in the catch below.
                if (!string.IsNullOrEmpty(url.AbsoluteUri))
                {
                    AddInTrace.WriteInfo("Adding headers ", TraceLevel.Verbose);

                    // Addresses of 2082 characters or fewer are navigated directly; longer ones
                    // are sent with the query moved into posted data.
                    if (url.AbsoluteUri.Length < 2083)
                    {
                        // Navigates in the same frame with no post data and the supplied headers.
                        this.BrowserControl.Navigate(url, "_self", null, headers);
                    }
                    else
                    {
                        string baseUrl = string.Empty;
                        byte[] postData = null;
                        // A long address with no query string leaves baseUrl empty, so nothing is
                        // navigated at all.
                        if (url.AbsoluteUri.Contains("?"))
                        {
                            // The address is split at its first '?'; for example, "a?b?c" gives
                            // the base "a" and the body "b?c".
                            baseUrl = url.AbsoluteUri.Split("?".ToCharArray())[0];
                            // The query becomes an ASCII body, so a non-ASCII character turns into
                            // '?'; passing post data makes the navigation a POST.
                            postData = System.Text.Encoding.ASCII.GetBytes(url.AbsoluteUri.Split("?".ToCharArray(), 2)[1]);
                        }

                        if (!string.IsNullOrWhiteSpace(baseUrl))
                        {
                            this.BrowserControl.Navigate(baseUrl, string.Empty, postData, headers);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }
        #endregion

        #region CustomContextMenu stripSupport
        /// <summary>
        /// Preview Key Down
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Arguments</param>
        private void BrowserControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            try
            {
                // The check compares the string form of the key data, which matches Ctrl+C with no
                // other modifiers; Ctrl+Shift+C does not match.
                if (e.KeyData.ToString() == "C, Control")
                {
                    this.GetSelectedApiCall(0);
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }
        /// <summary>
        /// create custom context menu code
        /// </summary>
        public void CreateCustomContextMenu()
        {
            try
            {
                var contextMenu = new ContextMenuStrip();
                var copy = new ToolStripMenuItem("Copy");
                var copyCite = new ToolStripMenuItem("Copy with Cite");
                var selectAll = new ToolStripMenuItem("Select All");
                var print = new ToolStripMenuItem("Print");
                var printPreview = new ToolStripMenuItem("Print Preview");

                var citeTextCitation = new ToolStripMenuItem("Text plus citation");
                var citeTextFormatCitation = new ToolStripMenuItem("Text formatted as a quotation plus citation");
                var citeCitationOnly = new ToolStripMenuItem("Citation Only");

                // Copy and Copy with Cite start disabled, and nothing shown here ever enables
                // them.
                copy.Enabled = false;
                copyCite.Enabled = false;

                copy.Click += this.CopyToolStrip_Click;
                selectAll.Click += this.SelectAllToolStrip_Click;
                print.Click += this.PrintToolStrip_Click;
                printPreview.Click += this.PrintPreviewToolStrip_Click;
                citeTextCitation.Click += this.TextCitationMenu_Click;
                citeTextFormatCitation.Click += this.TextCitationformatMenu_Click;
                citeCitationOnly.Click += this.CitationOnlyMenu_Click;

                // The three citation styles hang under Copy with Cite as a submenu.
                copyCite.DropDownItems.Add(citeTextCitation);
                copyCite.DropDownItems.Add(citeTextFormatCitation);
                copyCite.DropDownItems.Add(citeCitationOnly);

                contextMenu.Items.Add(copy);
                contextMenu.Items.Add(copyCite);
                contextMenu.Items.Add(selectAll);
                contextMenu.Items.Add(print);
                contextMenu.Items.Add(printPreview);

                // The built-in menu is turned off so the custom strip is shown instead.
                this.BrowserControl.IsWebBrowserContextMenuEnabled = false;
                this.BrowserControl.ContextMenuStrip = contextMenu;

                // Document is null before a page has loaded, so this line throws and the catch
                // traces it; the strip is assigned just before, so it still takes effect.
                this.BrowserControl.Document.ContextMenuShowing += this.Document_ContextMenuShowing;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Document context menu showing event
        /// </summary>
        /// <param name="sender">Object that contains data </param>
        /// <param name="e">event arguments</param>
        private void Document_ContextMenuShowing(object sender, HtmlElementEventArgs e)
        {
            /* Do nothing */
        }

        /// <summary>
        /// Body drag end event
        /// </summary>
        /// <param name="sender">object that contains data</param>
        /// <param name="e">event arguments</param>
        private void Body_DragEnd(object sender, HtmlElementEventArgs e)
        {
            /* Do nothing */
        }

        /// <summary>
        /// Ondrag start event
        /// </summary>
        /// <param name="sender">object that contains data</param>
        /// <param name="e">event arguments</param>
        private void OnDragStart(object sender, EventArgs e)
        {
            /* Do nothing */
        }

        /// <summary>
        /// Copy menu event
        /// </summary>
        /// <param name="sender">object that contains data</param>
        /// <param name="e">event arguments</param>
        private void CopyToolStrip_Click(object sender, EventArgs e)
        {
            /* Do nothing */
        }

        /// <summary>
        /// Select all menu event
        /// </summary>
        /// <param name="sender">object that contains data</param>
        /// <param name="e">event arguments</param>
        private void SelectAllToolStrip_Click(object sender, EventArgs e)
        {
            /* Do nothing */
        }

        /// <summary>
        /// Print menu event
        /// </summary>
        /// <param name="sender">object that contains data</param>
        /// <param name="e">event arguments</param>
        private void PrintToolStrip_Click(object sender, EventArgs e)
        {
            /* Do nothing */
        }

        /// <summary>
        /// Print preview menu event
        /// </summary>
        /// <param name="sender">object that contains data</param>
        /// <param name="e">event arguments</param>
        private void PrintPreviewToolStrip_Click(object sender, EventArgs e)
        {
            /* Do nothing */
        }

        /// <summary>
        /// Citation only menu event
        /// </summary>
        /// <param name="sender">object that contains data</param>
        /// <param name="e">event arguments</param>
        private void CitationOnlyMenu_Click(object sender, EventArgs e)
        {
            /* Do nothing */
        }

        /// <summary>
        /// Citation format menu event
        /// </summary>
        /// <param name="sender">object that contains data</param>
        /// <param name="e">event arguments</param>
        private void TextCitationformatMenu_Click(object sender, EventArgs e)
        {
            /* Do nothing */
        }

        /// <summary>
        /// Text citation menu event
        /// </summary>
        /// <param name="sender">object that contains data</param>
        /// <param name="e">event arguments</param>
        private void TextCitationMenu_Click(object sender, EventArgs e)
        {
            /* Do nothing */
        }

        /// <summary>
        /// Get selected Api call
        /// </summary>
        /// <param name="copyType">copy text</param>
        /// <param name="citationOnly">citation only flag</param>
        public void GetSelectedApiCall(int copyType, string citationOnly = "false")
        {
            /* Do nothing */
        }

        /// <summary>
        /// Get selected text
        /// </summary>
        /// <returns>selected text</returns>
        private string GetSelectedText()
        {
            return string.Empty;
        }
        #region Instrumentation

        #endregion
        #endregion
    }
}
