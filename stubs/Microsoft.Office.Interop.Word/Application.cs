// Stand-in for the Microsoft Word interop API (Microsoft.Office.Interop.Word): the application and its
// documents. Plain in-memory behaviour, no COM.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    public abstract class _Application
    {
        private readonly List<Document> _documents = new List<Document>();

        public Application Application { get { return (Application)this; } }

        /// <summary>The document constructed or selected in last; null after Quit.</summary>
        public Document ActiveDocument { get; private set; }

        public Selection Selection { get { return ActiveDocument == null ? null : ActiveDocument.ActiveWindow.Selection; } }

        public bool ScreenUpdating { get; set; } = true;

        public Documents Documents { get { return new Documents(_documents); } }

        public event ApplicationEvents4_WindowSelectionChangeEventHandler WindowSelectionChange;

        /// <summary>Drops the documents; nothing is saved.</summary>
        public void Quit(object SaveChanges)
        {
            _documents.Clear();
            ActiveDocument = null;
        }

        internal void Open(Document document)
        {
            _documents.Add(document);
            ActiveDocument = document;
        }

        /// <summary>Selecting in a document's window makes that document the active one, then raises the event.</summary>
        internal void RaiseSelectionChange(Document document, Selection selection)
        {
            ActiveDocument = document;
            WindowSelectionChange?.Invoke(selection);
        }
    }

    public class Application : _Application
    {
        public Application()
        {
        }
    }

    /// <summary>The application's open documents, in creation order.</summary>
    public class Documents : IEnumerable
    {
        private readonly List<Document> _documents;

        internal Documents(List<Document> documents)
        {
            _documents = documents;
        }

        public IEnumerator GetEnumerator()
        {
            return _documents.ToArray().GetEnumerator();
        }
    }
}
