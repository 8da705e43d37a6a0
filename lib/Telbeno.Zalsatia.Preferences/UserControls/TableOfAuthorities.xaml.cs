using System.Windows.Controls;

namespace Telbeno.Zalsatia.Preferences.UserControls
{
    /// <summary>
    /// The choice of Table of Authorities layout; it binds to the window's DataContext.
    /// </summary>
    public partial class TableOfAuthorities : UserControl
    {
        /// <summary>
        /// Creates the control.
        /// </summary>
        public TableOfAuthorities()
        {
            InitializeComponent();
        }
    }
}
