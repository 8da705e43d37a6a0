/*
 * Code-behind for a dialog that lists citations in a grid for a batch "not a citation" action. The
 * constructor receives a CheckCiteFormatViewModel, and PrepareUI binds the grid to that view
 * model's BatchNotACitationList. The confirm button logs an instrumentation event, closes the
 * dialog and then runs the batch action on the view model. The two TargetUpdated handlers fill
 * each row's suggestion caption and text from the first entry of that row's
 * SuggestionsForCitation. Exceptions in the handlers are logged through AddInTrace and not
 * rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.TaskPane.Helpers;
using Telbeno.Zalsatia.TaskPane.ViewModels;

namespace Telbeno.Zalsatia.TaskPane.Views
{
  public partial class BatchNotACiteView : Window
  {
    private CheckCiteFormatViewModel _viewModel;

    public BatchNotACiteView(CheckCiteFormatViewModel viewModel)
    {
      try
      {
        InitializeComponent();
        // The view model must be stored before PrepareUI runs, because PrepareUI reads
        // BatchNotACitationList from it.
        _viewModel = viewModel;
        PrepareUI();
      }
      catch (Exception ex)
      {
        // A failure here is only logged, so the window can still open with an empty grid.
        AddInTrace.WriteException(ex);
      }
    }

    #region Button events

    private void CloseBatchNotACiteDialog(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void BatchNotACite_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.BatchNotACitationText, OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.BatchNotACitationClicked));

        // Close() does not end this method, so the view model call below still runs, after the
        // dialog has closed.
        CloseBatchNotACiteDialog(sender, e);
        _viewModel.BatchNotACiteExecuted();
      }
      catch (Exception ex)
      {
        AddInTrace.WriteException(ex);
      }
    }
    #endregion Button events

    #region Dialog events

    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      try
      {
        base.OnMouseLeftButtonDown(e);
        // DragMove lets the borderless dialog be dragged from anywhere; any exception it raises is
        // logged.
        this.DragMove();
      }
      catch (Exception ex)
      {
        AddInTrace.WriteException(ex);
      }
    }
    #endregion Dialog events

    #region Convert to RichTextBox

    private void TextBlockSuggestion_TargetUpdated(object sender, DataTransferEventArgs e)
    {
      try
      {
        var tb = (TextBlock)sender;
        // Only rows whose DataContext is a CitationViewModel are handled, and other contexts are
        // left untouched.
        if (tb.DataContext is CitationViewModel)
        {
          var vmCitation = (CitationViewModel)tb.DataContext;
          if (vmCitation.SuggestionsForCitation.Count > 0)
          {
            // Only the first suggestion is rendered, as formatted inlines built from its markup.
            MarkupTextConverterHelper.ConvertSuggestion(vmCitation.SuggestionsForCitation[0], tb);
          }
          else
          {
            // Clearing the inlines keeps text from an earlier binding from lingering when there is
            // no suggestion.
            tb.Inlines.Clear();
          }
        }
      }
      catch (Exception ex)
      {
        AddInTrace.WriteException(ex);
      }
    }

    private void TextBlockSuggestionCaption_TargetUpdated(object sender, DataTransferEventArgs e)
    {
      try
      {
        var tb = (TextBlock)sender;
        if (tb.DataContext is CitationViewModel)
        {
          var vmCitation = (CitationViewModel)tb.DataContext;
          if (vmCitation.SuggestionsForCitation.Count > 0)
          {
            // The caption appears only when a suggestion exists, so it matches the suggestion text
            // handled above.
            tb.Text = "Suggestion: ";
          }
          else
          {
            tb.Text = string.Empty;
          }
        }
      }
      catch (Exception ex)
      {
        AddInTrace.WriteException(ex);
      }
    }
    #endregion Convert to RichTextBox
    public void PrepareUI()
    {
      try
      {
        NotACiteDataGrid.ItemsSource = _viewModel.BatchNotACitationList;
      }
      catch
      {
        throw;
      }
    }
  }
}
