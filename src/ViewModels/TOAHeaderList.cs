namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    /// <summary>
    /// Class to Bind data to the Table of Authority Header grid
    /// </summary>
    public class TOAHeaderList
    {
        /// <summary>
        /// Starts empty rather than null, so a grid bound to it always shows text.
        /// </summary>
        private string _toaListHeadertext = string.Empty;

        /// <summary>
        /// List item text displayed
        /// </summary>
        public string TOAListHeadertext
        {
            get { return _toaListHeadertext; }
            set { _toaListHeadertext = value; }
        }

        /// <summary>
        /// A plain field with no change notice, so the grid does not see changes made in code after
        /// binding.
        /// </summary>
        private bool _isChecked;

        /// <summary>
        /// Whether the check box is checked or not
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }
    }   
}
