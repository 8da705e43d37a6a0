using System.Windows;

namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    /// <summary>
    /// The two states of a quotation's source-text row: hidden (not printed in the report) or shown.
    /// </summary>
    public static class SuggestionVisibility
    {
        public const Visibility Hide = Visibility.Collapsed;
        public const Visibility Show = Visibility.Visible;
    }
}
