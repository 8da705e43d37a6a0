/*
 * Code-behind for a citation editor control whose CitationViewModel comes from its DataContext.
 * TextChanged compares the edit box's text with the stored citation text and, using flags such as
 * IsTextChanged, IsCheckCurrentExecuted and IsSuggestionSelected, decides whether "use current" is
 * enabled and what SetControls receives. The TargetUpdated handlers render markup from the view
 * model into the previous-citation block, the edit box and the suggestion box. RemoveChanges
 * resets the view model to the state of a given citation, and SetDocument attaches the Word
 * document. Most handlers log exceptions instead of rethrowing them.
 */
using System;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.TaskPane.Helpers;
using Telbeno.Zalsatia.TaskPane.ViewModels;
using Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.TaskPane.Views
{
  /// <summary>
  /// Interaction logic for CitationView.xaml
  /// </summary>
  public partial class CitationView
  {
    private CitationViewModel _viewModel;

    public CitationView()
    {
      try
      {
        InitializeComponent();
        // The `as` cast gives null when DataContext is not a CitationViewModel, which is why
        // TextChanged and SetDocument read it again later.
        _viewModel = DataContext as CitationViewModel;
      }
      catch (Exception ex)
      {
        AddInTrace.WriteException(ex);
      }
    }

    #region Text editbox

    private void CurrentCitationTextEdit_TextChanged(object sender, TextChangedEventArgs e)
    {
      try
      {
        if (_viewModel == null)
        {
          _viewModel = DataContext as CitationViewModel;
        }

        // The plain text of the edit box's current document is compared with CitationText to
        // choose one of three branches: unchanged text, changed text after an edit was flagged, or
        // changed text with no edit flagged.
        var citeText = _viewModel.ReturnCompleteText(CurrentCitationTextEdit.Document);

        if (citeText == _viewModel.CitationText)  // if no change is made
        {
          // With no edit flagged yet, controls stay enabled unless the citation is ignored.
          if (!_viewModel.IsTextChanged)
          {
            _viewModel.SetControls(!_viewModel.Citation.isIgnored);
            _viewModel.ModifiedCitationText = citeText;
          }
          else
          {
            if (_viewModel.IsCheckCurrentExecuted)
            {
              _viewModel.SetControls(true);
              // The current "use current" state is saved into UseCurrentStatus so it can be
              // restored later.
              _viewModel.UseCurrentStatus = _viewModel.IsUseCurrentEnabled;
            }
            else
            {
              // With an empty OriginalText neither branch runs. When OriginalText differs from
              // CitationText, "use current" is enabled and SetControls gets false; when they
              // match, the saved UseCurrentStatus is restored.
              if (!string.IsNullOrEmpty(_viewModel.OriginalText))
              {
                if (!_viewModel.OriginalText.Equals(_viewModel.CitationText))
                {
                  _viewModel.IsUseCurrentEnabled = true;
                  _viewModel.SetControls(false);
                }
                else
                {
                  _viewModel.IsUseCurrentEnabled = _viewModel.UseCurrentStatus;
                  _viewModel.SetControls(true);
                }
              }
            }

            // This overrides whatever the branches above set: "use current" is enabled exactly
            // when no suggestion is selected.
            if (!_viewModel.IsSuggestionSelected)
            {
              _viewModel.IsUseCurrentEnabled = true;
            }
            else
            {
              _viewModel.IsUseCurrentEnabled = false;
            }

            _viewModel.ModifiedCitationText = citeText;
          }
        }
        else if (_viewModel.IsTextChanged)  // if change is made
        {
          // This flag becomes the argument to SetControls at the end of the branch.
          var hasClearedUseOriginal = false;

          // If the change is done by by Check Current click
          if (_viewModel.IsCheckCurrentExecuted && citeText.Equals(_viewModel.ModifiedCitationText))
          {
            hasClearedUseOriginal = true;
            _viewModel.UseCurrentStatus = _viewModel.IsUseCurrentEnabled; // want to use this after check current
          }
          else // if the change is done manually
          {
            // For a manual edit, a non-empty ChangedText sets the flag, but a non-empty
            // OriginalText then decides it. For example, with OriginalText "A", typing back "A"
            // sets true and restores UseCurrentStatus, while "B" sets false and enables "use
            // current".
            _viewModel.ModifiedCitationText = citeText;
            if (!string.IsNullOrEmpty(_viewModel.ChangedText))
            {
              hasClearedUseOriginal = true;
            }

            if (!string.IsNullOrEmpty(_viewModel.OriginalText))
            {
              if (_viewModel.OriginalText.Equals(_viewModel.ModifiedCitationText))
              {
                hasClearedUseOriginal = true;
                _viewModel.IsUseCurrentEnabled = _viewModel.UseCurrentStatus;
              }
              else
              {
                hasClearedUseOriginal = false;
                _viewModel.IsUseCurrentEnabled = true;
              }
            }

            // Clearing this flag makes the next text change be treated as manual, not as Check
            // Current output.
            _viewModel.IsCheckCurrentExecuted = false;
          }

          // Unlike the unchanged-text branch, this only forces "use current" on and never turns it
          // off when a suggestion is selected.
          if (!_viewModel.IsSuggestionSelected)
          {
            _viewModel.IsUseCurrentEnabled = true;
          }

          _viewModel.SetControls(hasClearedUseOriginal);
        }
        else
        {
          // The text differs but no edit has been flagged, so the new text is recorded and
          // SetControls gets false.
          _viewModel.ModifiedCitationText = citeText;
          _viewModel.SetControls(false);
        }
      }
      catch (Exception ex)
      {
        AddInTrace.WriteException(ex);
      }
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        // The suggestion area is enabled only when a non-blank suggestion exists and the citation
        // is not ignored.
        if (String.IsNullOrWhiteSpace(_viewModel.SelectedSuggestion))
        {
          _viewModel.IsSuggestionEnabled = false;
        }
        else
        {
          _viewModel.IsSuggestionEnabled = !_viewModel.Citation.isIgnored;
        }
      }
      catch (Exception ex)
      {
        AddInTrace.WriteException(ex);
      }
    }
    #endregion Text editbox

    #region Button events

    private void cbEditCitation_Checked(object sender, RoutedEventArgs e)
    {
      // The box's state is logged first and then drives both the edit box's read-only setting and
      // the view model's ChangeCitation.
      var isChecked = cbEditCitation.IsChecked.Value;
      Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.CheckCiteFormat, NetInsightResources.EditCitationText, OfficeAppType.Word.ToString(), null, null, null, null, cbEditCitation.Name + NetInsightResources.CheckedColonText + isChecked));

      CurrentCitationTextEdit.IsReadOnly = !isChecked;
      _viewModel.ChangeCitation(isChecked);
    }
    #endregion Button events

    #region ViewModel Method

    private void CitePrevCiteText_TargetUpdated(object sender, DataTransferEventArgs e)
    {
      try
      {
        var tb = (TextBlock)sender;

        if (tb.DataContext is CitationViewModel)
        {
          var vmCitation = (CitationViewModel)tb.DataContext;
          // The output goes to the PreviousCitationText element, not to the sender; the sender is
          // used only to reach the view model.
          MarkupTextConverterHelper.ConvertSuggestion(vmCitation.PreviousCitation, PreviousCitationText);
        }
      }
      catch (Exception ex)
      {
        AddInTrace.WriteException(ex);
      }
    }

    private void CurrentCitationTextEdit_TargetUpdated(object sender, DataTransferEventArgs e)
    {
      try
      {
        var rtb = (RichTextBox)sender;

        if (rtb.DataContext is CitationViewModel)
        {
          var vmCitation = (CitationViewModel)rtb.DataContext;
          // The edit box's document is rebuilt from the citation's markup, with IsCorrect passed
          // to the converter.
          var flowDocument = MarkupTextConverterHelper.ConvertMarkUpDocument(vmCitation.CitationOriginalText, vmCitation.IsCorrect);

          CurrentCitationTextEdit.Document = flowDocument;
        }
      }
      catch (Exception ex)
      {
        AddInTrace.WriteException(ex);
      }
    }

    private void tbCiteSuggestion_TargetUpdated(object sender, DataTransferEventArgs e)
    {
      try
      {
        var rtb = (RichTextBox)sender;

        if (rtb.DataContext is CitationViewModel)
        {
          var vmCitation = (CitationViewModel)rtb.DataContext;
          var flowDocument =
          MarkupTextConverterHelper.ConvertSuggestionDocument(vmCitation.SelectedSuggestion);

          // A null result leaves the previous suggestion document in place.
          if (flowDocument != null)
          {
            CiteSuggestionRichText.Document = flowDocument;
          }
        }
      }
      catch (Exception ex)
      {
        AddInTrace.WriteException(ex);
      }
    }

    /// <summary>
    /// Restores this control's view model from the given citation: it copies the suggestions and
    /// selects the first one, restores the citation texts, clears the edit-tracking values,
    /// unchecks the edit box and recomputes which controls are enabled.
    /// </summary>
    public void RemoveChanges(CitationViewModel vmCitation)
    {
      try
      {
        // Clearing first leaves SelectedSuggestion empty when the given citation has no
        // suggestions.
        _viewModel.SuggestionsForCite.Clear();
        _viewModel.SelectedSuggestion = string.Empty;

        foreach (var suggestion in vmCitation.SuggestionsForCitation)
          _viewModel.SuggestionsForCite.Add(suggestion);
          
        if (_viewModel.SuggestionsForCite.Count > 0)
        {
          _viewModel.IsSuggestionEnabled = true;
          _viewModel.SelectedSuggestion = _viewModel.SuggestionsForCite.FirstOrDefault();
        }
        else
        {
          _viewModel.IsSuggestionEnabled = false;
        }

        _viewModel.CitationOriginalText = vmCitation.CitationMarkupText;
        _viewModel.ModifiedCitationText = vmCitation.CitationText;
        _viewModel.EditedCitationText = vmCitation.CitationMarkupText;

       
        // These tracking values feed the comparisons in TextChanged, so resetting them makes the
        // next change be judged against a fresh state.
        _viewModel.OriginalText = string.Empty;
        _viewModel.ModifiedText = null;
        _viewModel.ChangedText = string.Empty;

        _viewModel.ShortText = vmCitation.Citation.shortText;
        _viewModel.IsCheckCurrentExecuted = false;
        _viewModel.IsTextChanged = false;

        _viewModel.UseCurrentIconIndicator = vmCitation.OriginalUseCurrentIconIndicator;
        _viewModel.UseCurrentIconToolTip = vmCitation.OriginalUseCurrentIconToolTip;

        cbEditCitation.IsChecked = false;

        // An ignored citation or an incorrect parent disables all controls. The Check Current
        // result stays enabled only when the parent is incorrect, so an ignored citation under a
        // correct parent gets false.
        if (_viewModel.Citation.isIgnored || !_viewModel.IsParentCorrect)
        {
          _viewModel.IsCheckCurrentResultEnabled = !_viewModel.IsParentCorrect;
          _viewModel.DisableAllControls();
        }
        else
        {
          _viewModel.IsCheckCurrentResultEnabled = true;
          _viewModel.IsBeginningEnabled = true;
          _viewModel.IsUseCurrentEnabled = true;
        }

        // This runs after the branch above, so SetControls(true) is the last step applied to the
        // control state.
        _viewModel.IsTextChanged = false;
        _viewModel.SetControls(true);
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
        // The view model is read again on each call, so a DataContext assigned after construction
        // is picked up; a non-CitationViewModel context throws on the next line and is logged.
        _viewModel = DataContext as CitationViewModel;
        _viewModel.Doc = doc;
      }
      catch (Exception ex)
      {
        AddInTrace.WriteException(ex);
      }
    }
    #endregion ViewModel Method
  }
}
