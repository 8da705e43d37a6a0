using System.Windows;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// The buttons a <see cref="CustomMessageBox"/> offers.
    /// </summary>
    public enum CustomMessageButtons
    {
        OKCancel,
        YesNo
    }

    /// <summary>
    /// The icon a <see cref="CustomMessageBox"/> shows.
    /// </summary>
    public enum CustomMessageIcons
    {
        None,
        Question,
        Warning
    }

    /// <summary>
    /// The button the user pressed in a <see cref="CustomMessageBox"/>.
    /// </summary>
    public enum CustomMessageReturn
    {
        OK,
        Cancel,
        Yes,
        No
    }

    /// <summary>
    /// A modal message box with the panes' choice of buttons and icons.
    /// </summary>
    public static class CustomMessageBox
    {
        /// <summary>
        /// Shows the box and waits for the answer.
        /// </summary>
        /// <returns>The button pressed.</returns>
        public static CustomMessageReturn Show(string text, string caption, CustomMessageButtons buttons, CustomMessageIcons icon)
        {
            MessageBoxButton button = buttons == CustomMessageButtons.YesNo ? MessageBoxButton.YesNo : MessageBoxButton.OKCancel;
            MessageBoxImage image = icon == CustomMessageIcons.Question ? MessageBoxImage.Question
                : icon == CustomMessageIcons.Warning ? MessageBoxImage.Warning
                : MessageBoxImage.None;
            switch (MessageBox.Show(text, caption, button, image))
            {
                case MessageBoxResult.OK:
                    return CustomMessageReturn.OK;
                case MessageBoxResult.Yes:
                    return CustomMessageReturn.Yes;
                case MessageBoxResult.No:
                    return CustomMessageReturn.No;
                default:
                    return CustomMessageReturn.Cancel;
            }
        }
    }
}
