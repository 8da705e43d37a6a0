/*
 * Modal confirmation dialog for deleting a TOA entry, with a view model taken from its XAML
 * DataContext. The Delete command sets `isDelete` to true and closes the window. Cancel sets it to
 * false and closes. Window_Closed then copies the outcome into the view model, where the caller
 * can read it after the dialog returns. Closing the window by any other route leaves `isDelete` at
 * its default of false, so that is treated as a cancel.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Telbeno.Zalsatia.TaskPane.ViewModels;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.ZALSATIA.Manager;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.TaskPane.Views
{
    /// <summary>
    /// Interaction logic for TOADeleteMessage.xaml
    /// </summary>
    public partial class TOADeleteMessage : Window
    {

        /// <summary>
        /// Holds the result once the window closes: IsDelete, and on cancel cleared IsCitation and
        /// IsEntry flags.
        /// </summary>
        public TOADeleteMessageViewModel ViewModel { get; set; }
        private bool isDelete;

        /// <summary>
        /// This constructor leaves ViewModel unset and does not call PrepareDisplay.
        /// </summary>
        public TOADeleteMessage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Delegates with singleEntry false, so the header text and the selection options stay
        /// visible.
        /// </summary>
        public TOADeleteMessage(string toaEntry) : this(toaEntry, false)
        {
        }

        public TOADeleteMessage(string toaEntry, bool singleEntry)
        {
            try
            {

                InitializeComponent();
                // The view model comes from XAML, so it exists as soon as InitializeComponent
                // returns. PrepareDisplay then fills it with the entry text to show.
                ViewModel = this.DataContext as TOADeleteMessageViewModel;
                ViewModel.PrepareDisplay(toaEntry);

                // If we are launching this dialog to delete a single entry then bypass the questions
                if (singleEntry)
                {
                    tbDeleteHeader.Visibility = Visibility.Collapsed;
                    spSelectionOptions.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
         
        }


        private void DeleteTOAEntryExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.DeleteToaEntryText,
                                                                                                       OfficeAppType.Word.ToString(), null, null, null, null,
                                                                                                       NetInsightResources.DeleteToaEntryClicked));
                isDelete  = true;
                this.Close();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.DeleteToaEntryCancelText,
                                                                                            OfficeAppType.Word.ToString(), null, null, null, null,
                                                                                            NetInsightResources.DeleterToaEntryCancelClicked));

            isDelete = false;
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove lets the user drag the window by pressing anywhere on it. WPF's
                // DragMove throws InvalidOperationException when the left button is not down, and
                // that is caught and logged here.
                base.OnMouseLeftButtonDown(e);
                this.DragMove();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // On cancel, both IsCitation and IsEntry are cleared, so the caller sees nothing
            // selected for deletion.
            ViewModel.IsDelete = isDelete;
            if (!isDelete)
            {
                ViewModel.IsCitation = false;
                ViewModel.IsEntry = false;
            }
        }
    }
}
