using System.Windows.Input;

namespace Telbeno.Zalsatia.TaskPane.Views
{
    /// <summary>
    /// Commands raised by the buttons of CitationView, the row details of the citation grid. They carry
    /// no handler of their own: execution bubbles up to the command bindings of CheckCiteFormatView.
    /// </summary>
    public static class CitationCommands
    {
        public static readonly RoutedCommand CitationClose = new RoutedCommand();
        public static readonly RoutedCommand UseCurrent = new RoutedCommand();
        public static readonly RoutedCommand NotACitation = new RoutedCommand();
        public static readonly RoutedCommand UseSuggestion = new RoutedCommand();
        public static readonly RoutedCommand GetSuggestedDocument = new RoutedCommand();
        public static readonly RoutedCommand SearchTelbeno = new RoutedCommand();
        public static readonly RoutedCommand ChangeParent = new RoutedCommand();
        public static readonly RoutedCommand ChangeBeginEndPointCitation = new RoutedCommand();
        public static readonly RoutedCommand RevertToCitation = new RoutedCommand();
        public static readonly RoutedCommand GetShepardsReport = new RoutedCommand();
        public static readonly RoutedCommand UndoSuggestion = new RoutedCommand();
    }
}
