using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.TaskPane.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static Telbeno.Zalsatia.Common.Extensions;

namespace Telbeno.Zalsatia.TaskPane.Views
{    
    /// <summary>
    /// Interaction logic for ChangeParentView.xaml
    /// </summary>
    public partial class ChangeParentView
    {

        /// <summary>
        /// Model to represent the change parent datachecks
        /// </summary>
        private ChangeParentViewModel _viewModel;
        /// <summary>
        /// Creates instance
        /// </summary>
        public ChangeParentView()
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
        /// Sends telemetry to the server for check parent button click
        /// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Routed Events arguments</param>
        private void CheckParentExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The logged result appends the citation text, so SelectedCitation must be set
                // before this command can run.
                InstrumentationHelper docInstArgs = InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.CheckParentText, OfficeAppType.Word.ToString(), activityResult: NetInsightResources.CheckParentClicked + _viewModel.SelectedCitation.CitationText);
                Instrumentation.Current.InstrumentLog(docInstArgs);
                _viewModel.CheckParent();

                // The view model's check result decides the outcome: an invalid parent keeps the
                // focus on the list, a valid one moves it to Submit.
                if (_viewModel.ShowInvalidparentErrorMessage == Visibility.Visible)
                {
                    BrushConverter bc = new BrushConverter();
                    ParentsContentBorder.BorderBrush = (Brush)bc.ConvertFrom("#ed1c24");
                    ParentsContentBorder.BorderThickness = new System.Windows.Thickness(2);
                    ParentsComboBoxList.Focus();
                }
                else
                {
                    ParentsContentBorder.BorderBrush = Brushes.Black;
                    ParentsContentBorder.BorderThickness = new System.Windows.Thickness(0.1);
                    SubmitCurrentParent.Focus();
                }
            }
            catch (Exception ex)
            {               
                AddInTrace.WriteException(ex);
            }

        }

        /// <summary>
        /// Sends telemetry to the server for submit button click.
        /// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Routed Events arguments</param>
        private void SubmitChangeParentExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                InstrumentationHelper docInstArgs = InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.SubmitParentText, OfficeAppType.Word.ToString(), activityResult:
                NetInsightResources.ChangeParentSubmitClicked + _viewModel.SelectedCitation.CitationText + "|" + _viewModel.NewParent.CitationText);

                Instrumentation.Current.InstrumentLog(docInstArgs);
                // The dialog closes before ChangeParent runs, so the user never sees this window
                // while the document changes.
                this.DialogResult = true;
                this.Close();
                _viewModel.ChangeParent();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Handles Left MouseButton
        ///<para>Allows user to drag around the task pane</para>
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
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

        /// <summary>
        /// Set the check parent and submit buttons based on the combo box values
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Selection changed event arguments</param>
        private void ParentsComboBoxList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Resets any text shown by an earlier check so that a new pick starts from the
                // citation's full text.
                _viewModel.SelectedCitation.CitationText = _viewModel.SelectedCitation.Citation.fullText;
                _viewModel.ShowReparentedCitationIcon = Visibility.Collapsed;
                _viewModel.ShowInvalidparentErrorMessage = Visibility.Collapsed;
                ParentsContentBorder.BorderBrush = Brushes.Black;
                ParentsContentBorder.BorderThickness = new System.Windows.Thickness(0.1);

                // Compared against an upper-case resource, so the no-parent choice matches
                // whatever its case; no check is needed before submitting.
                if (_viewModel.NewParent.CitationText.ToUpperInvariant() == TaskPaneResources.NoParentUC)
                {
                    // if no parents, set parent, enable submit and disable parent check button
                    _viewModel.IsCheckParentButtonEnabled = false;
                    _viewModel.IsSubmitButtonEnabled = true;
                }
                else if (string.Compare(_viewModel.NewParent.CitationText, _viewModel.CurrentParent.CitationText, true) == 0)
                {
                    // if selected parent and current parent are the same, disable both buttons
                    _viewModel.IsCheckParentButtonEnabled = false;
                    _viewModel.IsSubmitButtonEnabled = false;
                }
                else
                {
                    // A different parent has to pass Check Parent before Submit is enabled.
                    _viewModel.IsCheckParentButtonEnabled = true;
                    _viewModel.IsSubmitButtonEnabled = false;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Prepares the UI data for the task pane
        /// </summary>
        /// <param name="checkCiteFormat">Check cite format object</param>
        /// <param name="cite">Document cite</param>
        /// <param name="parentVM">Parent view model</param>
        public void PrepareUI(Dakota.ClientFunctionality.CheckCiteFormat checkCiteFormat, Dakota.AbstractDocLibrary.DocToolsCite cite, CitationViewModel parentVM)
        {
            try
            {
                // DataContext has to be a ChangeParentViewModel before this is called; every
                // handler uses the field set here.
                _viewModel = this.DataContext as ChangeParentViewModel;
                _viewModel.CheckCiteFormat = checkCiteFormat;
                _viewModel.ShowInvalidparentErrorMessage = Visibility.Collapsed;
                ParentsContentBorder.BorderBrush = Brushes.Black;
                ParentsContentBorder.BorderThickness = new System.Windows.Thickness(0.1);
                _viewModel.ShowReparentedCitationIcon = Visibility.Collapsed;

                // A null parentVM means the citation has no current parent, so Prepare receives
                // null for it.
                if (parentVM == null)
                {
                    _viewModel.Prepare(cite, null);
                }
                else
                {
                    _viewModel.Prepare(cite, parentVM.Citation);
                }
            }
            catch (Exception ex)
            {               
                AddInTrace.WriteException(ex);
            }

        }
    }
}
