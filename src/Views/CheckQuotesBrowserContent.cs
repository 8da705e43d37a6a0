/*
 * Browser content for the check-quotes pane; after a page loads, it looks up the first form's
 * data-pagename attribute when a document exists, then passes the event to the base handler.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Telbeno.Zalsatia.TaskPane.Views
{
  public class CheckQuotesBrowserContent : BrowserContent
  {
    public override void InvokeBrowser(Uri browseUrl, string headers)
    {
      base.InvokeBrowser(browseUrl, headers);
    }

    internal override void OnDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
      if (BrowserControl.Document != null)
      {
        var forms = BrowserControl.Document.GetElementsByTagName("form").OfType<HtmlElement>();

        if (forms.Count() > 0)
        {
          forms.First().GetAttribute("data-pagename");
        }
        // The base handler runs only when a document is present, so a load with a null document is
        // not forwarded.
        base.OnDocumentCompleted(sender, e);        
      }
    }
  }
}
