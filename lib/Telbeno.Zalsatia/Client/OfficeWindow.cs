using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Manager;

namespace Telbeno.Zalsatia.Client
{
    /// <summary>
    /// The add-in's state for one document window: the chosen citation format, the WordRake
    /// button, and the Table of Authorities preferences stored in the document.
    /// </summary>
    public class OfficeWindow : IOfficeWindow
    {
        private const string TOAPreferencesVariable = "TOAPreferences";

        private readonly Document _document;
        private string _currentCitationFormat;

        internal OfficeWindow(Document document)
        {
            _document = document;
        }

        /// <summary>
        /// The citation format chosen for this window, or null. Setting a different value tells
        /// the panes through <see cref="VBAMacros.citeFormatChanged"/>.
        /// </summary>
        public string CurrentCitationFormat
        {
            get
            {
                return _currentCitationFormat;
            }
            set
            {
                if (_currentCitationFormat == value)
                {
                    return;
                }

                _currentCitationFormat = value;
                VBAMacros.RaiseCiteFormatChanged(this);
            }
        }

        /// <summary>
        /// Whether the ribbon's WordRake button is pressed.
        /// </summary>
        public bool IsWordRakeClicked { get; set; }

        /// <summary>
        /// The Table of Authorities preference XML stored in the document variable "TOAPreferences".
        /// </summary>
        /// <returns>The XML, or null if the document has none.</returns>
        public string RetrieveTOAPreferencesFromDocument()
        {
            Variable variable = FindPreferencesVariable();
            return variable == null ? null : variable.Value;
        }

        /// <summary>
        /// Stores the Table of Authorities preference XML in the document variable "TOAPreferences",
        /// so the preferences travel with the file.
        /// </summary>
        /// <param name="preferencesXml">The XML.</param>
        public void SaveTOAPreferencesInDocument(string preferencesXml)
        {
            Variable variable = FindPreferencesVariable();
            if (variable == null)
            {
                _document.Variables.Add(TOAPreferencesVariable, preferencesXml);
            }
            else
            {
                variable.Value = preferencesXml;
            }
        }

        private Variable FindPreferencesVariable()
        {
            foreach (Variable variable in _document.Variables)
            {
                if (variable.Name == TOAPreferencesVariable)
                {
                    return variable;
                }
            }

            return null;
        }
    }
}
