using WordRake.Core.Injection;
using WordRake.Core.Word;

namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    public partial class SuggestionEnumerator
    {
        /// <summary>
        /// Resolved from the kernel on the first ForDocument call and reused afterwards.
        /// </summary>
        private static IBuilder<SuggestionEnumerator, WordDocumentContext> builder;
    }
}
