/*
 * Code-behind for a navigation pane. The constructor stores the Word document, takes the
 * NavigationViewModel from the DataContext and gives it the document and the office window.
 * Populate forwards a document to the view model, and the context menu receives the view model as
 * its DataContext when it opens.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.TaskPane.ViewModels;

namespace Telbeno.Zalsatia.TaskPane.Views
{
  /// <summary>
  /// Interaction logic for NavigationView.xaml
  /// </summary>
  public partial class NavigationView
  {
    private NavigationViewModel _viewModel;
    private Microsoft.Office.Interop.Word.Document _doc;

    public NavigationView(Microsoft.Office.Interop.Word.Document doc, IOfficeWindow officeWindow )
    {
      try
      {
        _doc = doc;
        InitializeComponent();

        // DataContext is read only after InitializeComponent has built the XAML content.
        _viewModel = DataContext as NavigationViewModel;
        _viewModel.Doc = doc;
        // The Doc and doc members both receive the same document.
        _viewModel.doc = doc;
        _viewModel.OfficeWindow = officeWindow;
      }
      catch (Exception ex)
      {
        AddInTrace.WriteException(ex);
      }
    }

    public void Populate(Microsoft.Office.Interop.Word.Document doc)
    {
      // This depends on the constructor having obtained a NavigationViewModel; otherwise
      // _viewModel is null here.
      _viewModel.Populate(doc);
    }

    /// <summary>
    /// A ContextMenu opens in its own popup outside the control's visual tree and does not inherit
    /// its DataContext, so the view model is assigned to it here.
    /// </summary>
    private void ContextMenu_Opened(object sender, RoutedEventArgs e)
    {
      (sender as ContextMenu).DataContext = _viewModel;
    }
  }
}
