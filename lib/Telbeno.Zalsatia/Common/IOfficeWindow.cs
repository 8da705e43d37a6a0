namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// What a pane knows of the Word window it belongs to.
    /// </summary>
    public interface IOfficeWindow
    {
        /// <summary>
        /// The citation format chosen for this window, or null if none is chosen.
        /// </summary>
        string CurrentCitationFormat { get; }

        /// <summary>
        /// The Table of Authorities preference XML stored in the document.
        /// </summary>
        /// <returns>The XML, or null if the document has none.</returns>
        string RetrieveTOAPreferencesFromDocument();

        /// <summary>
        /// Stores the Table of Authorities preference XML in the document, as given.
        /// </summary>
        /// <param name="preferencesXml">The XML.</param>
        void SaveTOAPreferencesInDocument(string preferencesXml);
    }
}
