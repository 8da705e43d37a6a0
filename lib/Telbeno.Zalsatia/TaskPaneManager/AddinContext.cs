using System.Runtime.CompilerServices;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.TaskPaneManager
{
    /// <summary>
    /// The add-in's shared state: the two pane factories and a wrapper per document.
    /// </summary>
    public static class AddinContext
    {
        private static readonly ConditionalWeakTable<Document, DocumentWrapper> Wrappers = new ConditionalWeakTable<Document, DocumentWrapper>();

        /// <summary>
        /// The add-in's factory of pane controls.
        /// </summary>
        internal static ITaskPaneControlFactory ControlFactory { get; set; }

        /// <summary>
        /// Office's factory of custom task panes.
        /// </summary>
        internal static ICTPFactory PaneFactory { get; set; }

        /// <summary>
        /// The wrapper of this document object, created on first request.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>The document's wrapper.</returns>
        public static DocumentWrapper GetDocumentWrapper(Document document)
        {
            return Wrappers.GetValue(document, d => new DocumentWrapper(d));
        }
    }
}
