/*
 * Code-behind for a Word task pane control that checks a quotation and lets the user choose among
 * three ways to handle it: use the text as written, mark the changes, or edit it. Each
 * radio-button handler logs a usage event, sets the matching mode flag on the cached view model
 * and updates the icon and tooltip shown for the quotation. The TargetUpdated handlers rebuild the
 * FlowDocument of a RichTextBox from its own DataContext whenever a binding pushes a new value.
 * `_viewModel` is read from DataContext in the constructor and read again in SetDocument, and the
 * radio handlers and RemoveChanges depend on it. Every exception caught here is logged through
 * AddInTrace and not rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telbeno.Zalsatia.TaskPane.ViewModels;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.ZALSATIA.Manager;
using System.Windows.Data;
using Telbeno.Zalsatia.TaskPane.Helpers;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.TaskPane.Views
{
    /// <summary>
    /// Interaction logic for QuotationView.xaml
    /// </summary>
    public partial class QuotationView : UserControl
    {
        

        /// <summary>
        /// Cached view model. It stays null if DataContext is not a QuotationViewModel when it is
        /// read. In that case the radio handlers return early, and RemoveChanges throws an
        /// exception that is caught and logged.
        /// </summary>
        QuotationViewModel _viewModel;
        
     public QuotationView()
        {
            try
            {
                InitializeComponent();

                // This reads DataContext right after InitializeComponent, so it only finds a view
                // model that XAML has already assigned. If a parent sets the view model later, it
                // is only picked up when SetDocument runs.
                _viewModel = this.DataContext as QuotationViewModel;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #region Mark radio Button - event
        private void rdbUseTextChecked(object sender, RoutedEventArgs e)
        {
            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckQuotes, NetInsightResources.UseMyText,
                                                                                                    OfficeAppType.Word.ToString(), null, null, null, null,
                                                                                                    NetInsightResources.RadioButtonCheckedText));

            // The usage event above is logged even when there is no view model to update.
            if(_viewModel == null)
                return;

            _viewModel.IsUseMyText = true;
            _viewModel.SetIconIndicator(_viewModel.Quotation);
        }

        private void rdbMarkTextChecked(object sender, RoutedEventArgs e)
        {
            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckQuotes, NetInsightResources.MarkMyChangesText,
                                                                                                    OfficeAppType.Word.ToString(), null, null, null, null,
                                                                                                    NetInsightResources.RadioButtonCheckedText));
            if (_viewModel == null)
                return;

            _viewModel.IsMarkMyText = true;
            // When there are suggestions, the icon comes from the quotation. When the list is null
            // or empty, the correct-quote icon and tooltip are set directly.
            if(_viewModel.SuggestionForCitation != null && _viewModel.SuggestionForCitation.Count > 0)
            {
                _viewModel.SetIconIndicator(_viewModel.Quotation);
            }
            else
            {
                _viewModel.UseCurrentIconIndicator = Images.CorrectQuote;
                _viewModel.UseCurrentIconToolTip = TaskPaneResources.CorrectQuote;

            }

        }

        private void rdbEditTextChecked(object sender, RoutedEventArgs e)
        {
            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckQuotes, NetInsightResources.LetMeEditMyText,
                                                                                                    OfficeAppType.Word.ToString(), null, null, null, null,
                                                                                                    NetInsightResources.RadioButtonCheckedText));
            if (_viewModel == null)
                return;

            _viewModel.IsEditMyText = true;
            // If the quotation is already correct, choosing to edit shows the icon for a
            // suggestion the user rejected. Otherwise the icon comes from the quotation as usual.
            if (_viewModel.IsCorrect)
            {
                _viewModel.UseCurrentIconIndicator = Images.SuggestedQuoteUserRejects;
                _viewModel.UseCurrentIconToolTip = TaskPaneResources.SuggestedQuoteUserRejects;
            }
            else
            {
                _viewModel.SetIconIndicator(_viewModel.Quotation);
            }

        }
        #endregion

        #region Suggestion for Quote
        private void tbQuoteSuggestion_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {

                // The cast assumes the handler is attached only to RichTextBox controls. Any other
                // sender raises InvalidCastException, which is caught and logged below.
                RichTextBox quoteSuggestionTextBox = (RichTextBox)sender;
                // This uses the text box's own DataContext rather than `_viewModel`, so it works
                // even when the cached field is null.
                if (quoteSuggestionTextBox.DataContext is QuotationViewModel)
                {
                    QuotationViewModel vmQuote = (QuotationViewModel)quoteSuggestionTextBox.DataContext;
                    FlowDocument quoteSuggestionDocument = MarkupTextConverterHelper.ConvertQuoteSuggestion(vmQuote.Quotation, vmQuote.SuggestionForQuote, vmQuote.IsEnabled);

                    // A null result keeps the document that was there before instead of clearing
                    // it.
                    if (quoteSuggestionDocument != null)
                        quoteSuggestionTextBox.Document = quoteSuggestionDocument;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

        #region Current Content
        private void QuotationUseMyText_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {

                RichTextBox quotationUseMyText = (RichTextBox)sender;
                if (quotationUseMyText.DataContext is QuotationViewModel)
                {
                    QuotationViewModel vmQuote = (QuotationViewModel)quotationUseMyText.DataContext;
                    // The document is only rebuilt while use-my-text mode is active. In other
                    // modes this binding update leaves the box unchanged.
                    if (vmQuote.IsUseMyText)
                    {
                        FlowDocument quotationTextDocument = MarkupTextConverterHelper.ConvertQuoteText(vmQuote.Quotation, "UseMyText");

                        if (quotationTextDocument != null)
                            quotationUseMyText.Document = quotationTextDocument;
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        private void QuotationMarkMyText_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {

                RichTextBox quotationMarkMyText = (RichTextBox)sender;
                if (quotationMarkMyText.DataContext is QuotationViewModel)
                {
                    QuotationViewModel vmQuote = (QuotationViewModel)quotationMarkMyText.DataContext;
                    // This mirrors the use-my-text handler, but it rebuilds only in mark-my-text
                    // mode and passes "MarkMyText" to the converter.
                    if (vmQuote.IsMarkMyText)
                    {
                        FlowDocument quotationTextDocument = MarkupTextConverterHelper.ConvertQuoteText(vmQuote.Quotation, "MarkMyText");

                        if (quotationTextDocument != null)
                            quotationMarkMyText.Document = quotationTextDocument;
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

        /// <summary>
        /// Switches the cached view model back to use-my-text mode and resets its edited text to
        /// the QuotationText of the argument. The argument is read from, but the values are written
        /// to `_viewModel`.
        /// </summary>
        public void RemoveChanges(QuotationViewModel vmQuotation)
        {
            try
            {

                _viewModel.IsUseMyText = true;
                _viewModel.EditedQuotationText = vmQuotation.QuotationText;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public void SetDocument(Microsoft.Office.Interop.Word.Document doc)
        {
            try
            {
                // DataContext is read again on every call. If it is not a QuotationViewModel,
                // `_viewModel` becomes null, the next line throws, the exception is logged, and
                // the document is not stored.
                _viewModel = this.DataContext as QuotationViewModel;
                _viewModel.Doc = doc;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
