using System.Windows;
using System.Windows.Controls;

namespace Telbeno.Zalsatia.Preferences.UserControls
{
    /// <summary>
    /// A "Loading…" note with a progress bar, shown while a page loads.
    /// </summary>
    public class WaitControl : UserControl
    {
        private readonly ProgressBar _progressBar;

        /// <summary>
        /// Creates the control, with the bar at rest.
        /// </summary>
        public WaitControl()
        {
            _progressBar = new ProgressBar { Height = 16, Margin = new Thickness(0, 6, 0, 0) };
            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = "Loading…" });
            panel.Children.Add(_progressBar);
            Content = panel;
        }

        /// <summary>
        /// Starts the bar.
        /// </summary>
        public void InitializeControl()
        {
            _progressBar.IsIndeterminate = true;
        }

        /// <summary>
        /// Stops the bar.
        /// </summary>
        public void Cleanup()
        {
            _progressBar.IsIndeterminate = false;
        }
    }
}
