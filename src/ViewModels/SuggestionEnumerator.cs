/*
 * Turns a suggestion store into a lazy sequence: the first item comes from store.First, and each
 * later item is requested from the store using the previous one. ForDocument builds an instance
 * for a Word document through a builder taken from the dependency kernel.
 */
using System.Collections;
using System.Collections.Generic;
using WordRake.Core;
using WordRake.Core.Documents;
using WordRake.Core.Injection;
using WordRake.Core.Word;

namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    /// <summary>
    /// Enumerates the suggestions held in a suggestion store
    /// </summary>
    public partial class SuggestionEnumerator : IEnumerable<ISuggestionRange>
    {
        private readonly ISuggestionStore store;

        public SuggestionEnumerator(ISuggestionStore store)
        {
            this.store = store;
        }

        public static SuggestionEnumerator ForDocument(DependencyKernel kernel, Microsoft.Office.Interop.Word.Document document)
        {
            // The builder is fetched once and then cached, so the kernel passed on later calls is
            // not consulted.
            if (builder == null)
            {
                builder = kernel.Get<IBuilder<SuggestionEnumerator, WordDocumentContext>>();
            }

            return builder.BuildFromContext(new WordDocumentContext(document));
        }

        public IEnumerator<ISuggestionRange> GetEnumerator()
        {
            ISuggestionRange first = store.First;
            // An empty store yields nothing, and the walk stops at the first null the store
            // returns.
            if (first == null)
                yield break;

            yield return first;

            ISuggestionRange next = store.GetSuggestionAfterRange(first);
            while (next != null)
            {
                yield return next;

                next = store.GetSuggestionAfterRange(next);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
