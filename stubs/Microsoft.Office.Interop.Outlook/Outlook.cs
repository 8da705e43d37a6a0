// Stand-in for the Microsoft Outlook interop API (Microsoft.Office.Interop.Outlook): composes a mail item
// in memory and never sends anything. No COM.
namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0 }

    public class Application
    {
        public Application()
        {
        }

        /// <summary>Returns a new MailItem.</summary>
        public object CreateItem(OlItemType ItemType)
        {
            return new MailItem();
        }
    }

    public class MailItem
    {
        public string Subject { get; set; }

        public string HTMLBody { get; set; }

        /// <summary>Shows nothing: the stand-in has no window.</summary>
        public void Display(object Modal)
        {
        }
    }
}
