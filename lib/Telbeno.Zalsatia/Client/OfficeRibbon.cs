using Microsoft.Office.Core;

namespace Telbeno.Zalsatia.Client
{
    /// <summary>
    /// The add-in's ribbon, as handed over by the host's ribbon load callback.
    /// </summary>
    public class OfficeRibbon
    {
        /// <summary>
        /// The loaded ribbon; null until the host sets it.
        /// </summary>
        public IRibbonUI RibbonUI { get; set; }

        /// <summary>
        /// Has the ribbon ask again for a control's state. Does nothing before the ribbon is loaded.
        /// </summary>
        /// <param name="controlId">The control's id.</param>
        public void Invalidate(string controlId)
        {
            if (RibbonUI != null)
            {
                RibbonUI.InvalidateControl(controlId);
            }
        }
    }
}
