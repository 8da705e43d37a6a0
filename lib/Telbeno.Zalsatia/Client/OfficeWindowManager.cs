using System.Runtime.CompilerServices;
using Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.Client
{
    /// <summary>
    /// Keeps one <see cref="OfficeWindow"/> per open document, and the add-in's ribbon.
    /// </summary>
    public class OfficeWindowManager
    {
        private static OfficeWindowManager _current;

        private readonly ConditionalWeakTable<Document, OfficeWindow> _windows = new ConditionalWeakTable<Document, OfficeWindow>();

        private OfficeWindowManager()
        {
            Ribbon = new OfficeRibbon();
        }

        /// <summary>
        /// The one instance.
        /// </summary>
        public static OfficeWindowManager Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new OfficeWindowManager();
                }

                return _current;
            }
        }

        /// <summary>
        /// The add-in's ribbon.
        /// </summary>
        public OfficeRibbon Ribbon { get; }

        /// <summary>
        /// The window kept for this document object, created on first request.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>The document's window.</returns>
        public OfficeWindow HaveOfficeWindow(Document document)
        {
            return _windows.GetValue(document, d => new OfficeWindow(d));
        }
    }
}
