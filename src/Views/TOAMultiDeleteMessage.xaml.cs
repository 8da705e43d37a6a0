/*
 * Modal confirmation dialog for deleting several TOA entries at once. It follows the single-entry
 * delete dialog, except that PrepareDisplay receives a collection and there is no mode that hides
 * the questions. The Delete and Cancel commands log a usage event, record the choice in `isDelete`
 * and close the window. Window_Closed copies the choice into the XAML-provided view model, and on
 * cancel it also clears the citation and entry flags.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telbeno.Zalsatia.TaskPane.ViewModels;
using System.Windows.Controls.Primitives;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.ZALSATIA.Manager;
using System.Collections.ObjectModel;

namespace Telbeno.Zalsatia.TaskPane.Views
{
    /// <summary>
    /// Interaction logic for TOAMultiDeleteMessage.xaml
    /// </summary>
    public partial class TOAMultiDeleteMessage : Window
    {
        /// <summary>
        /// Becomes true only through the Delete command. Any other way of closing the window leaves
        /// it false, which counts as a cancel.
        /// </summary>
        private bool isDelete;
        public TOADeleteMessageViewModel ViewModel { get; set; }

        /// <summary>
        /// This constructor does not set ViewModel or prepare any entries to display.
        /// </summary>
        public TOAMultiDeleteMessage()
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


        public TOAMultiDeleteMessage(Collection<string> toaEntries)
        {
            try
            {
                InitializeComponent();
                // The view model comes from the XAML DataContext. PrepareDisplay receives every
                // entry in the collection at once.
                ViewModel = this.DataContext as TOADeleteMessageViewModel;
                ViewModel.PrepareDisplay(toaEntries);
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
                // This lets the user drag the window by any point. DragMove throws when the left
                // button is not pressed, and that exception is logged.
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
            // The caller reads IsDelete after the window closes. On cancel, IsCitation and IsEntry
            // are cleared so that no deletion target stays set.
            ViewModel.IsDelete = isDelete;
            if (!isDelete)
            {
                ViewModel.IsCitation = false;
                ViewModel.IsEntry = false;
            }
        }
    }
}
