/*
 * Dialog for reassigning the pinpoint of the selected quotation from a list of citation
 * suggestions held by CheckQuotesViewModel. The constructor binds the view model and fills the
 * list. The Loaded handler preselects the only entry when there is exactly one. Submit passes the
 * chosen entry to SetCitation and closes. Cancel logs the click and closes without changes.
 */
using System;
using System.Windows;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.TaskPane.ViewModels;
using System.Windows.Input;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using static Telbeno.Zalsatia.Common.Extensions;

namespace Telbeno.Zalsatia.TaskPane.Views
{

    ///<Summary>
    /// Interaction Logic for ChangePinPointView.xaml
    ///</Summary>
    public partial class ChangePinPointView
    {
        private CheckQuotesViewModel _viewModel;
        ///<Summary>
        /// Initializes a new instance of the ChangePinPointView and decorates it with the supplied ViewModel.
        ///</Summary>
        public ChangePinPointView(CheckQuotesViewModel viewModel)
        {
            try
            {
                InitializeComponent();

                this.DataContext = viewModel;
                _viewModel = this.DataContext as CheckQuotesViewModel;
                // Auto-selection is deferred to Loaded, so it runs once the list is populated and
                // shown.
                this.Loaded += ChangePinPointView_Loaded;

                // With no selected quotation, the suggestion list is left as it is, neither
                // enabled nor filled here.
                if (_viewModel.SelectedQuotation != null)
                {
                    // The list can only be used when the quotation is a managed cite.
                    CitationSuggestionsListView.IsEnabled = _viewModel.SelectedQuotation.IsManagedCite;
                    // A null suggestion set leaves ItemsSource unchanged.
                    if (_viewModel.SelectedQuotation.SuggestionForCitation != null)
                    {
                        CitationSuggestionsListView.ItemsSource = _viewModel.SelectedQuotation.SuggestionForCitation;
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void ChangePinPointView_Loaded(object sender, RoutedEventArgs e)
        {
            // Exactly one suggestion is selected for the user; with zero or several, nothing is
            // preselected.
            if (CitationSuggestionsListView.Items.Count.Equals(1))
            {
                CitationSuggestionsListView.SelectedIndex = 0;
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
        /// Assigns the selected pinpoint suggestion to the selected quotation
        /// </summary>
        private void CitationSubmitExecuted(object sender, ExecutedRoutedEventArgs e)
        {

            // The wait cursor overrides the cursor application-wide until it is reset to null at
            // the end of this handler.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            // SelectedIndex is -1 when nothing is chosen; the dialog then closes without logging
            // or changing the citation.
            if (CitationSuggestionsListView.SelectedIndex >= 0)
            {
                InstrumentationHelper docInstArgs = InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckQuotes,
                NetInsightResources.ReassignPinpointSubmitText, OfficeAppType.Word.ToString(), activityResult:
                 NetInsightResources.ReAssignPinPointSubmitClicked);

                Instrumentation.Current.InstrumentLog(docInstArgs);
                // The selected value is passed as its string form.
                _viewModel.SetCitation(CitationSuggestionsListView.SelectedValue.ToString());
            }
            Close();
            System.Windows.Input.Mouse.OverrideCursor = null;
        }
        ///<Summary>
        /// Handles Cancel button click
        ///</Summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            InstrumentationHelper docInstArgs = InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckQuotes,
            NetInsightResources.ReassignPinpointCancelText, OfficeAppType.Word.ToString(), activityResult:
             NetInsightResources.ReAssignPinPointCancelClicked);

            Instrumentation.Current.InstrumentLog(docInstArgs);
            Close();
        }
    }
}
