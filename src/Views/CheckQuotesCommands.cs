using System.Windows.Input;

namespace Telbeno.Zalsatia.TaskPane.Views
{
    /// <summary>
    /// Commands raised by the buttons of QuotationView, the row details of the quotation grid. They
    /// carry no handler of their own: execution bubbles up to the command bindings of CheckQuotesView.
    /// </summary>
    public static class CheckQuotesCommands
    {
        public static readonly RoutedCommand CloseQuotation = new RoutedCommand();
        public static readonly RoutedCommand ChangePinPointPage = new RoutedCommand();
        public static readonly RoutedCommand UseCurrent = new RoutedCommand();
        public static readonly RoutedCommand GetSuggestedDocument = new RoutedCommand();
        public static readonly RoutedCommand SearchTelbeno = new RoutedCommand();
        public static readonly RoutedCommand UseSuggestion = new RoutedCommand();
        public static readonly RoutedCommand NotAQuotation = new RoutedCommand();
    }
}
