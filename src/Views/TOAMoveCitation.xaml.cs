/*
 * Dialog that moves the selected TOA citations under a different category heading. The constructor
 * binds the given view model, sets the title and texts from resources, and lists the headers only
 * when entries exist. Checking a radio button stores its heading in `_toaNewHeader`. The Move
 * command validates that choice, closes the dialog, turns off Word screen updating, and runs the
 * view model's MoveTOAMultipleCitation behind a modal progress form. It then turns screen updating
 * back on. Invalid input produces a warning box instead.
 */
using Telbeno.Zalsatia.TaskPane.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.ZALSATIA.Manager;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.TaskPane.Views
{
    /// <summary>
    /// Interaction logic for TOAMoveCitation.xaml
    /// </summary>
    public partial class TOAMoveCitation : Window
    {
        #region Private members
        /// <summary>
        /// Target heading chosen by the user. It stays empty until a radio button is checked, and
        /// an empty value makes Move show the warning.
        /// </summary>
        private string _toaNewHeader = string.Empty;
        #endregion

        private TableOfAuthoritiesViewModel _viewModel;
        public TOAMoveCitation( TableOfAuthoritiesViewModel viewModel)
        {
            try
            {
      
                InitializeComponent();
                AddInTrace.WriteInfo("TOAMoveCitation - After Initialize Component");
                this.DataContext = viewModel;
                _viewModel = this.DataContext as TableOfAuthoritiesViewModel;
                Title = TaskPaneResources.MoveCitationsText;
                btnMoveCite.Content = TaskPaneResources.MoveCitationsText;
                txtDesc.Text = TaskPaneResources.MoveCitationsDescription;

                AddInTrace.WriteInfo("TOAMoveCitation - Before Count check" );
                // With no entries, CategoryList gets no ItemsSource, so the heading list stays
                // empty.
                if (_viewModel.TOAEntries.Count > 0)
                {
                    CategoryList.ItemsSource = _viewModel.TOAEntriesHeaderList;
                    AddInTrace.WriteInfo("TOAMoveCitation - After Assigned ItemsSource");
                }
                AddInTrace.WriteInfo("TOAMoveCitation - Exiting constructor.");
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void MoveTOAEntryExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.MoveCitation,
                                                                                                        OfficeAppType.Word.ToString(), null, null, null, null,
                                                                                                        NetInsightResources.MoveCitationClick));

                // Every test must pass: a heading is chosen, the view model exists, at least one
                // entry is selected, and the first selected entry is not already under the chosen
                // heading. For example, if the first selected entry is under "Cases" and "Cases"
                // is chosen, the warning is shown. Only the first selected entry is compared.
                if (!string.IsNullOrEmpty(_toaNewHeader) && _viewModel != null && _viewModel.SelectedTOAEntryList != null && _viewModel.SelectedTOAEntryList.Count > 0 && !_viewModel.SelectedTOAEntryList[0].HeadingText.Equals(_toaNewHeader))
                {
                    _viewModel.Doc.Application.ScreenUpdating = false;
                    // The dialog closes before the progress form opens, so only the progress form
                    // is on screen during the move.
                    this.Close();
                    // The using block disposes the progress form once ShowDialog returns.
                    using (var progressScreen = new ProgressForm(DocumentOperation.SendToOpener, false))
                    {
                        // If no dispatcher has been stored yet, the current thread's dispatcher is
                        // stored and used.
                        if (UIThreadSynchronization.Dispatcher == null)
                        {
                            UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                        }
                        // BeginInvoke queues the move at Render priority instead of running it
                        // inline, so execution reaches ShowDialog. The progress form is passed to
                        // the move as an argument.
                        UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _viewModel.MoveTOAMultipleCitation(_toaNewHeader, progressScreen);
                        }), System.Windows.Threading.DispatcherPriority.Render);
                        progressScreen.ShowDialog();
                    }
                    // If the move throws before this line, the catch turns screen updating back on.
                    _viewModel.Doc.Application.ScreenUpdating = true;
                }
                else
                {
                    MessageBox.Show(TaskPaneResources.MoveTOAErrorMessage, TaskPaneResources.MoveCitationsText, MessageBoxButton.OK, MessageBoxImage.Warning);                    
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // The view model null check guards the restore, because the exception may have
                // come from a call made before screen updating was turned off.
                if (_viewModel != null)
                    _viewModel.Doc.Application.ScreenUpdating = true;
            }
        }

        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // This logs the same usage identifiers as the delete dialog's cancel, then closes
            // without moving anything.
            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.DeleteToaEntryCancelText,
                                                                                            OfficeAppType.Word.ToString(), null, null, null, null,
                                                                                            NetInsightResources.DeleterToaEntryCancelClicked));
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                base.OnMouseLeftButtonDown(e);
                this.DragMove();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #region Dialog Window Events
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            // The button's Content text is taken as the heading name. When several buttons are
            // checked in turn, the last one wins.
            _toaNewHeader = radioButton.Content.ToString();
        }


        #endregion
    }
}
