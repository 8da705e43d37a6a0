using System.ComponentModel;
using System.Windows;
using System.Xml;
using System.Xml.Linq;

namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    /// <summary>
    /// The Table of Authorities layout preference (one of four layouts) and its XML form,
    /// &lt;TOAPreferences&gt;&lt;Layout&gt;X&lt;/Layout&gt;&lt;/TOAPreferences&gt;.
    /// </summary>
    public class TableOfAuthoritiesViewModel : INotifyPropertyChanged
    {
        private const string GeneralPurpose = "GeneralPurpose";
        private const string Jurisdiction = "Jurisdiction";
        private const string CasesStatutes = "CasesStatutes";
        private const string Custom = "Custom";

        private bool _isGeneralPurposeTOALayout;
        private bool _isJurisdictionTOALayout;
        private bool _isCasesStatutesTOALayout;
        private bool _isCustomTOALayout;
        private Visibility _customLayoutVisibility = Visibility.Collapsed;

        /// <summary>
        /// Takes the layout from the user's preferences in the configuration, or else from the
        /// configuration's own; no layout is chosen if neither has one.
        /// </summary>
        /// <param name="configuration">&lt;Configuration&gt; with &lt;UserPreferences&gt; added.</param>
        public TableOfAuthoritiesViewModel(XElement configuration)
        {
            XElement preferences = configuration.Element("UserPreferences")?.Element("TOAPreferences") ?? configuration.Element("TOAPreferences");
            if (preferences != null)
            {
                SetLayout((string)preferences.Element("Layout"));
            }
        }

        /// <summary>
        /// Raised when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The general purpose layout: no headings.
        /// </summary>
        public bool IsGeneralPurposeTOALayout
        {
            get { return _isGeneralPurposeTOALayout; }
            set { _isGeneralPurposeTOALayout = value; OnPropertyChanged("IsGeneralPurposeTOALayout"); }
        }

        /// <summary>
        /// The layout by jurisdiction.
        /// </summary>
        public bool IsJurisdictionTOALayout
        {
            get { return _isJurisdictionTOALayout; }
            set { _isJurisdictionTOALayout = value; OnPropertyChanged("IsJurisdictionTOALayout"); }
        }

        /// <summary>
        /// The layout with cases and statutes under their own headings.
        /// </summary>
        public bool IsCasesStatutesTOALayout
        {
            get { return _isCasesStatutesTOALayout; }
            set { _isCasesStatutesTOALayout = value; OnPropertyChanged("IsCasesStatutesTOALayout"); }
        }

        /// <summary>
        /// The layout the user arranged in the pane.
        /// </summary>
        public bool IsCustomTOALayout
        {
            get { return _isCustomTOALayout; }
            set { _isCustomTOALayout = value; OnPropertyChanged("IsCustomTOALayout"); }
        }

        /// <summary>
        /// Whether the custom layout is offered.
        /// </summary>
        public Visibility CustomLayoutVisibility
        {
            get { return _customLayoutVisibility; }
            set { _customLayoutVisibility = value; OnPropertyChanged("CustomLayoutVisibility"); }
        }

        /// <summary>
        /// Cleared by <see cref="FromXml"/> when it cannot apply the XML, so Restore Defaults stops.
        /// </summary>
        public bool IsRestoreDefaultContinue { get; set; }

        /// <summary>
        /// Where the preferences are being edited.
        /// </summary>
        public TOAPreferenceType PreferenceType { get; set; } = TOAPreferenceType.Default;

        /// <summary>
        /// Chooses the layout the XML names. XML that is empty, cannot be read or names no known
        /// layout changes nothing and clears <see cref="IsRestoreDefaultContinue"/>.
        /// </summary>
        /// <param name="xml">The preference XML.</param>
        public void FromXml(string xml)
        {
            string layout = null;
            if (!string.IsNullOrEmpty(xml))
            {
                try
                {
                    layout = (string)XElement.Parse(xml).Element("Layout");
                }
                catch (XmlException)
                {
                    layout = null;
                }
            }

            if (!SetLayout(layout))
            {
                IsRestoreDefaultContinue = false;
            }
        }

        /// <summary>
        /// The preference XML for the chosen layout; &lt;TOAPreferences/&gt; when none is chosen.
        /// </summary>
        /// <returns>The XML.</returns>
        public string ToXml()
        {
            string layout = IsGeneralPurposeTOALayout ? GeneralPurpose
                : IsJurisdictionTOALayout ? Jurisdiction
                : IsCasesStatutesTOALayout ? CasesStatutes
                : IsCustomTOALayout ? Custom
                : null;
            XElement preferences = new XElement("TOAPreferences");
            if (layout != null)
            {
                preferences.Add(new XElement("Layout", layout));
            }

            return preferences.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The preference XML to store in the document.
        /// </summary>
        /// <returns>The XML.</returns>
        public string SaveTOA()
        {
            return ToXml();
        }

        private bool SetLayout(string layout)
        {
            if (layout != GeneralPurpose && layout != Jurisdiction && layout != CasesStatutes && layout != Custom)
            {
                return false;
            }

            IsGeneralPurposeTOALayout = layout == GeneralPurpose;
            IsJurisdictionTOALayout = layout == Jurisdiction;
            IsCasesStatutesTOALayout = layout == CasesStatutes;
            IsCustomTOALayout = layout == Custom;
            return true;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
