/*
 * Dialog for choosing a zoom percentage with a slider and three preset radio buttons, reading the
 * starting value from a loosely typed view model. Save accepts values from 50 to 200, writes the
 * value back and asks the view model to persist it, then closes.
 */
using Telbeno.Zalsatia.Common;
using System.Windows;

namespace Telbeno.Zalsatia.TaskPane.Views
{
    /// <summary>
    /// Interaction logic for ZoomDialog.xaml
    /// </summary>
    public partial class ZoomDialog : Window
    {
        /// <summary>
        /// Dynamic, so ZoomValue and SaveZoomValue are resolved at run time and a view model
        /// without them fails only when they are used.
        /// </summary>
        private dynamic _viewModel;

        public ZoomDialog(object viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            ZoomControl.Value = _viewModel.ZoomValue;
            // The cast truncates, so a stored 100.6 checks the 100 preset; values such as 150
            // leave every preset unchecked.
            switch ((int)_viewModel.ZoomValue)
            {
                case 75:
                    rbn75.IsChecked = true;
                    break;
                case 200:
                    rbn200.IsChecked = true;
                    break;
                case 100:
                    rbn100.IsChecked = true;
                    break;
                default:
                    break;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Both bounds are inclusive: 50 and 200 pass, 49.9 does not.
            if (ZoomControl.Value < 50 || ZoomControl.Value > 200)
            {
                MessageBox.Show("Zoom percent should be between 50 and 200", CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, MessageBoxOptions.None);
                if (_viewModel != null)
                {
                    // On a rejected value the slider goes back to the last stored zoom and the
                    // dialog stays open.
                    ZoomControl.Value = _viewModel.ZoomValue;
                }
            }
            else
            {
                if (_viewModel != null)
                {
                    _viewModel.ZoomValue = ZoomControl.Value;
                    _viewModel.SaveZoomValue(_viewModel.ZoomValue);
                }
                Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void rbn200_Checked(object sender, RoutedEventArgs e)
        {
            ZoomControl.Value = 200;
        }

        private void rbn100_Checked(object sender, RoutedEventArgs e)
        {
            ZoomControl.Value = 100;
        }

        private void rbn75_Checked(object sender, RoutedEventArgs e)
        {
            ZoomControl.Value = 75;
        }
    }
}
