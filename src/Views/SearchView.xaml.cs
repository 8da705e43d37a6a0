/*
 * Code-behind for a WPF task-pane search view over a Word document. The public constructor takes
 * the SearchViewModel that the XAML supplies as DataContext, gives it the document and Office
 * window, and loads the saved zoom percentage. ApplyZoomValue turns that percentage into a scale
 * on the main grid. The zoom dialog edits the same view model, so the scale is reapplied after it
 * closes.
 */
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.TaskPane.ViewModels;
using Telbeno.Zalsatia.TaskPaneManager;
using Microsoft.Office.Interop.Word;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telbeno.Zalsatia.TaskPane.Views
{
    /// <summary>
    /// Interaction logic for SearchView.xaml
    /// </summary>
    public partial class SearchView : UserControl, ITaskPaneView
    {
        private string _url = String.Empty;
        private Document _doc;
        SearchViewModel _viewModel;

        /// <summary>
        /// Makes the control its own DataContext, unlike the public constructor, which reads a
        /// SearchViewModel from DataContext.
        /// </summary>
        private SearchView()
        {
            try
            {
                InitializeComponent();
                this.DataContext = this;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        public SearchView(Document doc, IOfficeWindow officeWindow)
        {
            try
            {
                _doc = doc;

                InitializeComponent();

                // If DataContext is not a SearchViewModel, this cast yields null, the next line
                // throws, and the catch logs it, leaving the document and zoom unset.
                _viewModel = this.DataContext as SearchViewModel;
                _viewModel.Doc = doc;
                _viewModel.OfficeWindow = officeWindow;

                // Zoom is kept as a percentage, so 150 becomes a 1.5 scale in ApplyZoomValue.
                _viewModel.ZoomValue = Helper.Preferences.Current.CqZoomValue;
                ApplyZoomValue();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public bool PopulateView()
        {
            return true;
        }

        private void ToolBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;
            // Template parts are found by name, and any step whose part is missing is skipped.
            FrameworkElement overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                if (toolBar.HasOverflowItems)
                {
                    overflowGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    overflowGrid.Visibility = Visibility.Collapsed;
                }
            }

            FrameworkElement mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
            if (mainPanelBorder != null)
            {
                if (toolBar.HasOverflowItems)
                {
                    // The 11-unit right margin leaves room for the overflow area shown above.
                    mainPanelBorder.Margin = new Thickness(0, 0, 11, 0);
                }
                else
                {
                    mainPanelBorder.Margin = new Thickness(0);
                }
            }
        }


        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var dialog = new ZoomDialog(_viewModel);
            // ShowDialog blocks until the dialog closes, so the next line reads the zoom value it
            // set.
            dialog.ShowDialog();
            ApplyZoomValue();
        }
        private void ApplyZoomValue()
        {
            // Dividing by 100d keeps fractions, so 125 gives 1.25.
            var zoomValue = _viewModel.ZoomValue / 100d;

            var transform = new ScaleTransform(zoomValue, zoomValue);
            // A LayoutTransform is applied before layout, so the grid takes up its scaled size.
            SearchMainGrid.LayoutTransform = transform;
        }
    }
}
