using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The add-in's shipped settings (addresses, help links, adaptation), read from the
    /// TelbenoConfiguration.xml embedded in this assembly.
    /// </summary>
    public class TelbenoConfiguration
    {
        private static TelbenoConfiguration _instance;

        private readonly XDocument _configuration;

        private TelbenoConfiguration()
        {
            Assembly assembly = typeof(TelbenoConfiguration).Assembly;
            using (Stream stream = assembly.GetManifestResourceStream("Telbeno.Zalsatia.Common.TelbenoConfiguration.xml"))
            {
                _configuration = XDocument.Load(stream);
            }
        }

        /// <summary>
        /// The one instance; the settings are loaded on first use.
        /// </summary>
        public static TelbenoConfiguration TelbenoConfigurationInstance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TelbenoConfiguration();
                }

                return _instance;
            }
        }

        /// <summary>
        /// The folder of this assembly, ending with a directory separator, so that file names can
        /// be appended to it.
        /// </summary>
        public string TelbenoFolderPath
        {
            get
            {
                return Path.GetDirectoryName(typeof(TelbenoConfiguration).Assembly.Location) + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// The adaptation the add-in was shipped for, or null when none is set.
        /// </summary>
        public TelbenoAdaptation? Adaptation
        {
            get
            {
                TelbenoAdaptation adaptation;
                if (Enum.TryParse(GetSingleValue("Adaptation"), true, out adaptation))
                {
                    return adaptation;
                }

                return null;
            }
        }

        /// <summary>
        /// The value of a setting.
        /// </summary>
        /// <param name="key">The key of the setting (compared exactly).</param>
        /// <returns>The value of the first setting with that key, or null if there is none.</returns>
        public string GetSingleValue(string key)
        {
            XElement setting = _configuration.Root.Elements("add")
                .FirstOrDefault(e => string.Equals((string)e.Attribute("key"), key, StringComparison.Ordinal));
            return setting == null ? null : (string)setting.Attribute("value");
        }
    }
}
