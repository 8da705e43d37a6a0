/*
 * Drives WordRake suggestion handling for a Word document. A shared instance (Current) and a
 * static dependency kernel supply a rake service for each document. Each action asks that service
 * to accept, reject or move, then refreshes the rake buttons through NavigationModel. Kernel,
 * Accept and IsDocHasPendingSuggestion build the kernel when it is missing, while the other
 * actions expect it to exist. Exceptions are written to AddInTrace and swallowed, and the two
 * queries then answer false.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.TaskPaneManager;
using WordRake.Core.Addin;
using WordRake.Core.Documents;
using WordRake.Core.Injection;
using WordRake.Core.Word;

namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    /// <summary>
    /// Method for Wordrake Operations
    /// </summary>
    public class WRManager
    {
        #region Variable Declaration

        /// <summary>
        /// Static, so every WRManager shares one kernel; it stays null until Kernel, Accept or
        /// IsDocHasPendingSuggestion builds it.
        /// </summary>
        private static DependencyKernel _kernel;
        private static WRManager _wordRakeManager;
        /// <summary>
        /// Public field set from outside. The actions call InvalidateRakebuttons on it after
        /// changing suggestions, and RakeSetDocumentSelectionEntry reads and writes its navigation
        /// entries through Current.
        /// </summary>
        public NavigationViewModel NavigationModel;
        private bool continueRake = true;

        #endregion

        #region Public Properties

        /// <summary>
        /// Declares new Instance Of Wordrake Manager
        /// </summary>
        public static WRManager Current
        {
            get
            {
                if (_wordRakeManager == null)
                {
                    _wordRakeManager = new WRManager();
                }
                return _wordRakeManager;
            }
        }

        /// <summary>
        /// The shared kernel, built the way Accept and IsDocHasPendingSuggestion build it.
        /// </summary>
        internal static DependencyKernel Kernel
        {
            get
            {
                if (_kernel == null)
                {
                    // Built through Current and then given the IVersionInfo binding, matching the
                    // steps in Accept and IsDocHasPendingSuggestion; whichever of these runs first
                    // creates the kernel that the others reuse.
                    _kernel = Current.CreateKernel();
                    _kernel.Bind<IVersionInfo>().To<VersionImplementation>();
                }
                return _kernel;
            }
        }

        #endregion

        #region Wordrake Actions

        /// <summary>
        /// Creates the dependency kernel used for Wordrake
        /// </summary>    
        private DependencyKernel CreateKernel()
        {
            DependencyKernel kernel = new DependencyKernel();

            // Binding sets are applied in a fixed sequence: core, Word core and Word add-in first,
            // then one version-specific set, and the two Windows sets last.
            new WordRake.Core.Addin.CoreBindings().Apply(kernel);
            new WordRake.Core.Word.CoreWordBindings().Apply(kernel);
            new WordRake.Core.Addin.WordBindings().Apply(kernel);

            // Reads the product major version of the executable hosting this process. A host
            // reporting 16.0.x yields 16 and gets Word2016Bindings, while any major value not
            // listed, such as 11, adds no version-specific set.
            int wordVersion = FileVersionInfo.GetVersionInfo(Process.GetCurrentProcess().MainModule.FileName).ProductMajorPart;
            switch (wordVersion)
            {
                case 12: // Word 2007
                    new WordRake.Core.Addin.Word2007Bindings().Apply(kernel);
                    break;
                case 14: // Word 2010
                    new WordRake.Core.Addin.Word2010Bindings().Apply(kernel);
                    break;
                case 15: // Word 2013
                    new WordRake.Core.Addin.Word2013Bindings().Apply(kernel);
                    break;
                case 16: // Word 2016
                    new WordRake.Core.Addin.Word2016Bindings().Apply(kernel);
                    break;
                default:
                    break;
            }

            new WordRake.Core.Addin.WindowsBindings().Apply(kernel);
            new WordRake.Core.Addin.WordWindowsBindings().Apply(kernel);

            return kernel;
        }

        /// <summary>
        /// The state argument has to be an IRakeOperation, because anything else becomes null
        /// through the as cast and Advance then throws. The result of Advance replaces
        /// continueRake.
        /// </summary>
        private void UpdateUI(object state)
        {
            IRakeOperation rakeOperation = state as IRakeOperation;
            continueRake = rakeOperation.Advance();
        }
        /// <summary>
        /// Accepts wordrake suggestion
        /// </summary>
        /// <param name="doc">Active word document</param>
        public void Accept(Microsoft.Office.Interop.Word.Document doc)
        {

            try
            {
                // Builds the kernel when it is absent, so Accept can be the first call made on
                // this manager.
                if (_kernel == null)
                {
                    _kernel = CreateKernel();
                    _kernel.Bind<IVersionInfo>().To<VersionImplementation>();
                }
                // Resolves the rake service tied to this document; every action below starts with
                // the same lookup.
                IRakeService rakeService = _kernel.Get<IWordServiceProvider>().GetRakeServiceForContext(doc);

                //called method to accept all the wordrake suggestions one by one
                rakeService.Accept();
                DocumentWrapper wrapper = AddinContext.GetDocumentWrapper(doc);
                wrapper.CreateTaskPane(TaskPaneType.WordRakeManager);
                // If NavigationModel has not been assigned, this throws after the suggestion was
                // already accepted; the exception is logged and the change in the document
                // remains.
                NavigationModel.InvalidateRakebuttons(wrapper);

            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }        
        /// <summary>
        /// Accepts the wordrake suggestion and moves to next suggestion one by one
        /// </summary>
        /// <param name="doc">Active word document</param>
        public void AcceptGotoNext(Microsoft.Office.Interop.Word.Document doc)
        {

            try
            {
                // Uses _kernel directly. If none of Kernel, Accept or IsDocHasPendingSuggestion
                // has built it yet, this throws, the exception is logged and the document is left
                // unchanged.
                IRakeService rakeService = _kernel.Get<IWordServiceProvider>().GetRakeServiceForContext(doc);

                //called method to accept all the wordrake suggestions one by one
                rakeService.Accept();
                // Accepting first and moving second means the current suggestion is applied before
                // the selection leaves it.
                rakeService.GoToNext();

                DocumentWrapper wrapper = AddinContext.GetDocumentWrapper(doc);
                NavigationModel.InvalidateRakebuttons(wrapper);
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        /// <summary>
        /// Rejects the Wordrake suggestion
        /// </summary>
        /// <param name="doc">Active word document</param>
        public void Reject(Microsoft.Office.Interop.Word.Document doc)
        {
            try
            {
                IRakeService rakeService = _kernel.Get<IWordServiceProvider>().GetRakeServiceForContext(doc);
                //called method to reject all the wordrake suggestions one by one
                rakeService.Reject();
                Microsoft.Office.Interop.Word.Selection selection = doc.Content.Application.Selection;
                object totalwords = Type.Missing;
                object unit = Type.Missing;

                // With both arguments missing, Word's Selection.Move uses its defaults of one
                // character, collapsing the selection and stepping past it so the rejected text is
                // no longer selected.
                selection.Move( ref unit,  ref totalwords);
                DocumentWrapper wrapper = AddinContext.GetDocumentWrapper(doc);
                NavigationModel.InvalidateRakebuttons(wrapper);
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        /// <summary>
        /// Rejects the Wordrake suggestion and navigates to next suggestion one by one
        /// </summary>
        /// <param name="doc">Active word document</param>
        public void RejectGotoNext(Microsoft.Office.Interop.Word.Document doc)
        {
            try
            {
                IRakeService rakeService = _kernel.Get<IWordServiceProvider>().GetRakeServiceForContext(doc);
                //called method to reject all the wordrake suggestions one by one
                rakeService.Reject();
                rakeService.GoToNext();
                DocumentWrapper wrapper = AddinContext.GetDocumentWrapper(doc);
                NavigationModel.InvalidateRakebuttons(wrapper);
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Rejects all pending Wordrake suggestions
        /// </summary>
        /// <param name="doc">Active word document</param>
        public void RejectAll(Microsoft.Office.Interop.Word.Document doc)
        {
            try
            {
                IRakeService rakeService = _kernel.Get<IWordServiceProvider>().GetRakeServiceForContext(doc);
                //called method to reject all the wordrake suggestions
                rakeService.RejectAll();

                // Moves the selection only when it holds more than one character, so an insertion
                // point or a single selected character is left where it is.
                if (doc.ActiveWindow.Selection != null && doc.ActiveWindow.Selection.Text.Length > 1)
                {
                    Microsoft.Office.Interop.Word.Selection selection = doc.Content.Application.Selection;
                    object totalwords = Type.Missing;
                    object unit = Type.Missing;

                    selection.Move(ref unit, ref totalwords);
                }
                DocumentWrapper wrapper = AddinContext.GetDocumentWrapper(doc);
                NavigationModel.InvalidateRakebuttons(wrapper);
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Checks whether the document has pending suggestions
        /// </summary>
        /// <param name="doc">Active word document</param>
        /// <returns>Boolean</returns>
        public bool IsDocHasPendingSuggestion(Microsoft.Office.Interop.Word.Document doc)
        {
            try
            {
                if (_kernel == null)
                {
                    _kernel = CreateKernel();
                    _kernel.Bind<IVersionInfo>().To<VersionImplementation>();
                }
                IRakeService rakeService = _kernel.Get<IWordServiceProvider>().GetRakeServiceForContext(doc);

                // Reports the service's answer; any exception along the way, including a failed
                // kernel build, yields false instead.
                return rakeService.HasPendingSuggestions;
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        private enum ActionType
        {
            Suggested,
            Deleted
        }

        /// <summary>
        /// Checks whether the suggestion is selected
        /// </summary>
        /// <param name="doc">Active word document</param>
        /// <returns>Boolean</returns>
        public bool IsSuggestionSelected(Microsoft.Office.Interop.Word.Document doc)
        {
            try
            {
                IRakeService rakeService = _kernel.Get<IWordServiceProvider>().GetRakeServiceForContext(doc);
                // Answers false on any exception, including the case where no kernel has been
                // built yet.
                return rakeService.IsSuggestionSelected;
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Wordrake Navigation method
        /// </summary>
        /// <param name="application">Word application</param>        
        public void RakeSetDocumentSelectionEntry(Microsoft.Office.Interop.Word.Application application)
        {
            // Looks up the entry again when there is none, when the trimmed selection text differs
            // from the trimmed entry text, or when the selection starts after the entry's Start.
            // For example, entry "very" at 120 and a selection of "very" at 130 triggers a new
            // search.
            if (Current.NavigationModel.DocumentSelectionWRNavigationEntry == null || !application.Application.Selection.Text.Trim().Equals(Current.NavigationModel.DocumentSelectionWRNavigationEntry.Entry.Trim()) ||
               application.Application.Selection.Start > Current.NavigationModel.DocumentSelectionWRNavigationEntry.Start)
            {
                // Takes the first WRMatches item whose Entry exactly equals the untrimmed
                // selection text and whose End is at or past the selection start; with no match
                // the entry becomes null.
                Current.NavigationModel.DocumentSelectionWRNavigationEntry = Current.NavigationModel.WRMatches.FirstOrDefault(nvEntry => nvEntry.Entry.Equals(application.Application.Selection.Text) && nvEntry.End >= application.Application.Selection.Range.Start);

                // Set after every new lookup, whether or not a match was found, so the suggestion
                // list is rebuilt for the new entry.
                Current.NavigationModel.IsSuggestionListRepopulationNeeded = true;
            }
        }
        #endregion
    }
}
