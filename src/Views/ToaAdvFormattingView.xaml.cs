/*
 * Shows a modal-style window for editing the Table of Authorities advanced formatting options
 * through a view model the caller supplies, which becomes the window's data context. OK serializes
 * the view model with SaveTOA and stores the result in the document through the Office window, and
 * then closes. Restore reloads the stored preference XML into the view model and saves the same
 * way when the reload allows it. IsFormatApplied tells the caller afterwards whether a save
 * happened.
 */
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Preferences.ViewModel;
using Microsoft.Office.Interop.Word;
using System;
using System.Windows;
using System.Windows.Input;

namespace Telbeno.Zalsatia.TaskPane.Views
{
    public partial class ToaAdvFormattingView : System.Windows.Window
    {
        /// <summary>
        /// Held by reference from the caller, so edits made in this window land on the caller's
        /// instance.
        /// </summary>
        private TableOfAuthoritiesViewModel _viewModel;

        public TableOfAuthoritiesViewModel ViewModel
        {
            get { return _viewModel; }
        }
        private bool _isFormatApplied;
        /// <summary>
        /// Read by the caller after closing: true after a successful OK or Restore save, false
        /// after Cancel or a failed OK, and false by default if the window is closed another way.
        /// </summary>
        public bool IsFormatApplied
        {
            get { return _isFormatApplied; }
            set { _isFormatApplied = value; }
        }

        private Document _doc;
        private Common.IOfficeWindow _officeWindow;

        public Document Doc
        {
            get { return _doc; }
            set { _doc = value; }
        }
        public Common.IOfficeWindow OfficeWindow
        {
            get { return _officeWindow; }
            set { _officeWindow = value; }
        }

        /// <summary>
        /// Consturctor
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="officeWindow"></param>
        public ToaAdvFormattingView(Document doc, Common.IOfficeWindow officeWindow, TableOfAuthoritiesViewModel context)
        {
            // Failures here are logged and not rethrown, so the window is still created even if
            // setup stops partway.
            try
            {
                InitializeComponent();
                Doc = doc;
                OfficeWindow = officeWindow;
                _viewModel = context;
                this.DataContext = _viewModel;
                // Marks the shared view model as being in advanced formatting mode before the user
                // edits anything.
                _viewModel.PreferenceType = TOAPreferenceType.AdvanceFormatting;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// OK button click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(Helper.InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.FormatOptionsOkText, Common.OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.FormatOptionsOkClicked));
                // The flag is set before saving; if SaveTOA or the document save throws, the catch
                // clears it again and the window stays open.
                _isFormatApplied = true;
                string serializedPreferences = _viewModel.SaveTOA();
                // The serialized string from SaveTOA goes straight into the document, so the saved
                // preferences travel with that document.
                OfficeWindow.SaveTOAPreferencesInDocument(serializedPreferences);
                this.Close();
            }
            catch (Exception ex)
            {
                _isFormatApplied = false;
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Cancel button click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            Instrumentation.Current.InstrumentLog(Helper.InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.FormatOptionsCancelText, Common.OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.FormatOptionCancelClicked));
            _isFormatApplied = false;
            this.Close();
        }

        /// <summary>
        /// Drag support
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                base.OnMouseLeftButtonDown(e);
                // DragMove only works while the left button is pressed; an exception from it is
                // logged so it does not escape the handler.
                this.DragMove();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void Restore_Button_Click(object sender, RoutedEventArgs e)
        {
            // Raised before the reload, so the check below sees false only if something during
            // FromXml cleared it.
            _viewModel.IsRestoreDefaultContinue = true;
            Instrumentation.Current.InstrumentLog(Helper.InstrumentationHelper.PrepareInstrumentationData(NetInsightResources.TOA, NetInsightResources.FormatOptionsRestoreDefaultsText, Common.OfficeAppType.Word.ToString(), null, null, null, null, NetInsightResources.FormatOptionsRestoreDefaultsClicked));
            _viewModel.FromXml(Helper.Preferences.Current.TableOfAuthoritiesPreferenceXml);

            // When the flag is still set, restoring counts as applying a format and saves and
            // closes exactly as OK does.
            if (ViewModel.IsRestoreDefaultContinue)
            {
                _isFormatApplied = true;
                string serializedPreferences = _viewModel.SaveTOA();
                OfficeWindow.SaveTOAPreferencesInDocument(serializedPreferences);
                this.Close();
            }
        }

    }
}
