using System;
using System.Windows;
using System.Windows.Controls;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// A window showing a help page.
    /// </summary>
    public class HelpWindow : Window
    {
        /// <summary>
        /// Creates the window and starts loading the page. An invalid address is logged and the
        /// window stays blank.
        /// </summary>
        /// <param name="url">The address of the help page.</param>
        public HelpWindow(string url)
        {
            Title = "Help";
            Width = 800;
            Height = 600;
            WebBrowser browser = new WebBrowser();
            Content = browser;
            try
            {
                browser.Navigate(new Uri(url));
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
