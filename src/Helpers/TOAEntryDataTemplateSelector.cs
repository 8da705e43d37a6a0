/*
 * Chooses the WPF row template for table-of-authorities entries: HeaderRow for headings and
 * CitationRow for other entries, looked up as resources from the container.
 */
using System.Windows;
using System.Windows.Controls;
using Telbeno.Zalsatia.TaskPane.ViewModels;

namespace Telbeno.Zalsatia.TaskPane.Helpers
{
    internal class TOAEntryDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            // Returns null when the container isn't a FrameworkElement or the item isn't a
            // TOAEntryViewModel.
            if (element != null && item != null && item is TOAEntryViewModel)
            {
                TOAEntryViewModel toaEntry = item as TOAEntryViewModel;
                // FindResource throws if the key isn't found in the element's resource scope.
                if (toaEntry.IsHeading)
                {
                    return element.FindResource("HeaderRow") as DataTemplate;
                }
                else
                {
                    return element.FindResource("CitationRow") as DataTemplate;
                }
            }

            return null;
        }
    }
}
