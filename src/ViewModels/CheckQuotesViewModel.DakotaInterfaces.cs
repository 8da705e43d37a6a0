namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    public partial class CheckQuotesViewModel
    {
        /// <summary>
        /// The quotation engine for Doc, created by the CheckQuotes getter.
        /// </summary>
        private Dakota.ClientFunctionality.CheckQuotes _checkQuotes;

        /// <summary>
        /// Created by the WordControl getter.
        /// </summary>
        private Telbeno.Zalsatia.Manager.WordControl _wordControl;
    }
}
