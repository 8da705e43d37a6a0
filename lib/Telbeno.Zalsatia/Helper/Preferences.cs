using System;
using System.IO;
using System.Xml.Linq;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// The user's preferences (zoom of each pane, citator signals, entitlement, Table of
    /// Authorities defaults) and the shipped configuration. Loaded once per process.
    /// </summary>
    public class Preferences
    {
        private static Preferences _current;

        private readonly XDocument _configuration;
        private readonly XDocument _userPreferences;

        /// <summary>
        /// Loads the shipped configuration and the user preferences file at <see cref="UserFilePath"/>.
        /// </summary>
        internal Preferences()
        {
            using (Stream stream = typeof(Preferences).Assembly.GetManifestResourceStream("Telbeno.Zalsatia.Helper.Configuration.xml"))
            {
                _configuration = XDocument.Load(stream);
            }

            try
            {
                _userPreferences = XDocument.Load(UserFilePath);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                _userPreferences = new XDocument(new XElement("UserPreferences"));
            }
        }

        /// <summary>
        /// The one instance, loaded on first use.
        /// </summary>
        public static Preferences Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new Preferences();
                }

                return _current;
            }
        }

        /// <summary>
        /// The user preferences file, which <c>UserPreferenceManager</c> writes.
        /// </summary>
        internal static string UserFilePath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Telbeno", "Zalsatia", "UserPreferences.xml");

        /// <summary>
        /// The live &lt;UserPreferences&gt; element: the same element on every read. Callers edit it
        /// and then save it.
        /// </summary>
        public XElement UserPreferencesElement
        {
            get { return _userPreferences.Root; }
        }

        /// <summary>
        /// A fresh copy of the configuration document (root &lt;Configuration&gt;) on every read.
        /// </summary>
        public XDocument ConfigDocument
        {
            get { return new XDocument(_configuration); }
        }

        /// <summary>
        /// The zoom of the Check Cite Format pane, in percent.
        /// </summary>
        public int CcfZoomValue
        {
            get { return ReadZoom("ccfzoom"); }
        }

        /// <summary>
        /// The zoom of the Check Quotes and Search panes, in percent.
        /// </summary>
        public int CqZoomValue
        {
            get { return ReadZoom("cqzoom"); }
        }

        /// <summary>
        /// The zoom of the Table of Authorities pane, in percent.
        /// </summary>
        public int ToaZoomValue
        {
            get { return ReadZoom("toazoom"); }
        }

        /// <summary>
        /// Whether citator signals are shown in the Check Cite Format pane; false when not recorded.
        /// </summary>
        public bool IsCcfShepSignal
        {
            get
            {
                bool value;
                return bool.TryParse(ReadValue("ccfshepsignal"), out value) && value;
            }
        }

        /// <summary>
        /// The default Table of Authorities preference XML: the user's, or else the shipped one;
        /// null when neither exists.
        /// </summary>
        public string TableOfAuthoritiesPreferenceXml
        {
            get
            {
                XElement preferences = UserPreferencesElement.Element("TOAPreferences") ?? _configuration.Root.Element("TOAPreferences");
                return preferences == null ? null : preferences.ToString();
            }
        }

        /// <summary>
        /// The user's entitlement mapping, which fills the help links.
        /// </summary>
        /// <returns>The mapping, or "" when none is recorded.</returns>
        public string GetEntitlementMappingForCurrentUser()
        {
            return ReadValue("entitlement") ?? string.Empty;
        }

        private int ReadZoom(string name)
        {
            int value;
            return int.TryParse(ReadValue(name), out value) ? value : 100;
        }

        private string ReadValue(string name)
        {
            XElement element = UserPreferencesElement.Element(name);
            return element == null ? null : (string)element.Attribute("value");
        }
    }
}
