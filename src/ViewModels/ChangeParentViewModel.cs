/*
 * Drives a dialog for moving a citation under a different parent citation. Prepare stores the
 * citation and its parent, builds the candidate parent list with a no-parent entry first, and
 * preselects the closest listed ancestor. CheckParent and ChangeParent each show a modal progress
 * form and queue the real work on the UI dispatcher. There, ValidateParent previews the reparented
 * text and enables submitting, and PerformChangeParent applies the new parent through
 * CheckCiteFormat. CheckCiteFormat must be assigned before Prepare, otherwise building the list
 * fails and the failure is only logged.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Dakota.AbstractDocLibrary;
using Dakota.ClientFunctionality;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    public class ChangeParentViewModel : BaseViewModel
    {
        private DocToolsCite _citation;
        private CitationViewModel _selectedCitation;
        /// <summary>
        /// Parent shown as current. It starts as the parent given to Prepare and is replaced by the
        /// nearest ancestor found in the candidate list.
        /// </summary>
        private CitationViewModel _currentParent;
        /// <summary>
        /// Parent given to Prepare, kept unchanged even when CurrentParent is moved up to a listed
        /// ancestor.
        /// </summary>
        private CitationViewModel _actualParent;
        /// <summary>
        /// Candidate chosen in the list. PerformChangeParent and ValidateParent both read its
        /// Citation, so it must be set before either runs.
        /// </summary>
        private CitationViewModel _newParent;
        private ObservableCollection<CitationViewModel> _parentsForSelectedCitation = new ObservableCollection<CitationViewModel>();
        private Visibility showInvalidparentErrorMessage = Visibility.Collapsed;
        private Visibility showReparentedCitationIcon = Visibility.Collapsed;
        /// <summary>
        /// The check button starts enabled and submit starts disabled; only a successful
        /// ValidateParent enables submit.
        /// </summary>
        private bool isCheckParentButtonEnabled = true;
        private bool isSubmitButtonEnabled;

        public CheckCiteFormat CheckCiteFormat { get; set; }

        public DocToolsCite Citation
        {
            get { return _citation; }
            set
            {
                _citation = value;
                OnPropertyChanged("Citation");
            }
        }

        public CitationViewModel SelectedCitation
        {
            get { return _selectedCitation; }
            set
            {
                _selectedCitation = value;
                OnPropertyChanged("SelectedCitation");
            }
        }

        public CitationViewModel CurrentParent
        {
            get { return _currentParent; }
            set
            {
                _currentParent = value;
                OnPropertyChanged("CurrentParent");
            }
        }

        public CitationViewModel ActualParent
        {
            get { return _actualParent; }
            set
            {
                _actualParent = value;
                OnPropertyChanged("ActualParent");
            }
        }

        public CitationViewModel NewParent
        {
            get { return _newParent; }
            set
            {
                _newParent = value;
                OnPropertyChanged("NewParent");
            }
        }

        public ObservableCollection<CitationViewModel> ParentsForSelectedCitation
        {
            get { return _parentsForSelectedCitation; }
            set
            {
                _parentsForSelectedCitation = value;
                OnPropertyChanged("ParentsForSelectedCitation");
            }
        }

        public Visibility ShowInvalidparentErrorMessage
        {
            get { return showInvalidparentErrorMessage; }
            set
            {
                showInvalidparentErrorMessage = value;
                OnPropertyChanged("ShowInvalidparentErrorMessage");
            }
        }

        public Visibility ShowReparentedCitationIcon
        {
            get { return showReparentedCitationIcon; }
            set
            {
                showReparentedCitationIcon = value;
                OnPropertyChanged("ShowReparentedCitationIcon");
            }
        }

        public bool IsCheckParentButtonEnabled
        {
            get { return isCheckParentButtonEnabled; }
            set
            {
                isCheckParentButtonEnabled = value;
                OnPropertyChanged("IsCheckParentButtonEnabled");
            }
        }

        public bool IsSubmitButtonEnabled
        {
            get { return isSubmitButtonEnabled; }
            set
            {
                isSubmitButtonEnabled = value;
                OnPropertyChanged("IsSubmitButtonEnabled");
            }
        }

        /// <summary>
        /// Only cite is checked for null; parent is wrapped as given. Any other failure, including
        /// one while building the list, is logged and not rethrown, so the caller gets no error and
        /// the list may be left empty.
        /// </summary>
        public void Prepare(DocToolsCite cite, DocToolsCite parent)
        {
            if (cite == null)
            {
                throw new ArgumentNullException("cite");
            }

            try
            {
                this.Citation = cite;
                this.SelectedCitation = new CitationViewModel(cite);
                this.ActualParent = new CitationViewModel(parent);
                // CurrentParent gets its own wrapper so PrepareParentList can replace it without
                // touching ActualParent.
                this.CurrentParent = new CitationViewModel(parent);
                this.PrepareParentList();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void PrepareParentList()
        {
            try
            {
                // Cleared first so repeated calls never stack entries, while the bound collection
                // instance is kept.
                this.ParentsForSelectedCitation.Clear();
                if (this.SelectedCitation == null)
                {
                    return;
                }

                var cite = this.SelectedCitation.Citation;
                var currentParent = this.CurrentParent.Citation;
                var parentList = CheckCiteFormat.get_parent_list(cite, -1, -1);
                // Synthetic entry carrying only display text, put at index 0 so that choosing it
                // means removing the parent; PerformChangeParent recognizes it by its short text.
                var noParentDocToolsCite = new DocToolsCite();
                noParentDocToolsCite.fullText = TaskPaneResources.NoParent;
                noParentDocToolsCite.shortText = noParentDocToolsCite.fullText;
                if (parentList != null)
                {
                    parentList.Insert(0, noParentDocToolsCite);
                }

                int selectedIndex = -1;
                // Matches by name, climbing the refers_to chain while the parent is not found
                // (index -1) or matches the no-parent entry at index 0. Example: with list [no
                // parent, A, B] and an unlisted current parent C whose refers_to is A, the index
                // becomes 1 and CurrentParent becomes A. If the chain ends without a match, the
                // index stays -1 or 0.
                if (currentParent != null && parentList != null)
                {
                    selectedIndex = parentList.FindIndex(cite1 => cite1.name == currentParent.name);
                    while (selectedIndex <= 0 && currentParent.refers_to != null)
                    {
                        currentParent = currentParent.refers_to;
                        selectedIndex = parentList.FindIndex(cite1 => cite1.name == currentParent.name);
                    }

                    this.CurrentParent = new CitationViewModel(currentParent);
                }

                // Without a match, the no-parent entry at index 0 is preselected. If parentList is
                // null, the collection stays empty and NewParent is left unchanged.
                int startIndex = selectedIndex < 0 ? 0 : selectedIndex;
                if (parentList != null)
                {
                    foreach (var docToolsCite in parentList)
                    {
                        var citationVM = new CitationViewModel(docToolsCite);
                        this.ParentsForSelectedCitation.Add(citationVM);
                    }
                    this.NewParent = this.ParentsForSelectedCitation[startIndex];
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// The work is queued at Render priority before the modal ShowDialog call, so it runs from
        /// the dialog's message loop once the form is shown. The worker closes the form, which ends
        /// ShowDialog and lets using dispose it. The shared dispatcher is taken from the current
        /// thread when none has been recorded.
        /// </summary>
        public void CheckParent()
        {
            using (ProgressForm progressForm = new ProgressForm(DocumentOperation.CheckParentCitation, false))
            {
                progressForm.ViewModel.SetCancelVisiblity(false);
                if (UIThreadSynchronization.Dispatcher == null)
                {
                    UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                }
                UIThreadSynchronization.Dispatcher.BeginInvoke((Action)(() => CheckParent(progressForm)), System.Windows.Threading.DispatcherPriority.Render);
                progressForm.ShowDialog();
            }
        }

        /// <summary>
        /// An authentication failure closes the form without any message. Other errors show their
        /// text, or a general message when the text is empty. The finally block closes the form on
        /// every path.
        /// </summary>
        private void CheckParent(ProgressForm progressForm)
        {
            try
            {
                this.ValidateParent(progressForm);
            }
            catch (TelbenoAuthenticationException)
            {
                if (progressForm != null)
                {
                    progressForm.Close();
                }
            }
            catch (Exception ex)
            {
                if (progressForm != null)
                {
                    progressForm.Close();
                }
                string message = ex.Message;
                if (!string.IsNullOrEmpty(message))
                {
                    MessageBox.Show(message, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            finally
            {
                if (progressForm != null)
                {
                    progressForm.Close();
                }
            }
        }

        /// <summary>
        /// Same modal pattern as CheckParent, but the worker applies the change instead of
        /// validating it.
        /// </summary>
        public void ChangeParent()
        {
            using (ProgressForm progressScreen = new ProgressForm(DocumentOperation.ChangeParentCitation, false))
            {
                progressScreen.ViewModel.SetCancelVisiblity(false);
                if (UIThreadSynchronization.Dispatcher == null)
                {
                    UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                }
                UIThreadSynchronization.Dispatcher.BeginInvoke((Action)(() => ChangeParent(progressScreen)), System.Windows.Threading.DispatcherPriority.Render);
                progressScreen.ShowDialog();
            }
        }

        /// <summary>
        /// Unlike the check path, errors other than authentication failures are also written to the
        /// trace before the message box.
        /// </summary>
        private void ChangeParent(ProgressForm progressScreen)
        {
            try
            {
                this.PerformChangeParent(progressScreen.ViewModel);
            }
            catch (TelbenoAuthenticationException)
            {
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }
            }
            catch (Exception ex)
            {
                if (progressScreen != null)
                {
                    progressScreen.Close();
                    AddInTrace.WriteException(ex);
                    string message = ex.Message;
                    if (!string.IsNullOrEmpty(message))
                    {
                        MessageBox.Show(message, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        MessageBox.Show(TaskPaneResources.GeneralExceptionMessage, TaskPaneResources.TelbenoForMicrosoftOfficeText, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            finally
            {
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }
            }
        }

        /// <summary>
        /// Parameter is dynamic and receives the progress view model, not the form. DoEvents lets
        /// the dialog repaint between steps. Exceptions are logged and passed on to
        /// ChangeParent, which shows its error dialog.
        /// </summary>
        private void PerformChangeParent(dynamic progressScreen)
        {
            try
            {
                progressScreen.UpdateProgress("UpdatingDoc");
                System.Windows.Forms.Application.DoEvents();
                var clientFuncObj = this.CheckCiteFormat;
                // The no-parent entry is detected by comparing its upper-cased short text with the
                // upper-case resource. Choosing it passes null to UpdateParent to remove the
                // parent; any other choice passes that citation.
                if (this.NewParent.Citation.shortText.ToUpperInvariant() == TaskPaneResources.NoParentUC)
                {
                    clientFuncObj.UpdateParent(this.SelectedCitation.Citation, null);
                }
                else
                {
                    clientFuncObj.UpdateParent(this.SelectedCitation.Citation, this.NewParent.Citation);
                }

                progressScreen.UpdateProgress("ProcessingDoc");
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                throw;
            }
        }

        /// <summary>
        /// On success, the selected citation's text is replaced with the preview returned by
        /// ValidateReparent, submit is enabled and the reparented icon is shown. A
        /// CheckCiteFormatException whose message equals the invalid-parent text, ignoring case,
        /// shows the invalid-parent message; other such exceptions are only logged. Any other
        /// exception always shows it. Nothing is rethrown to CheckParent.
        /// </summary>
        private void ValidateParent(ProgressForm progressForm)
        {
            try
            {
                progressForm.ViewModel.UpdateProgress("UpdatingDoc");
                System.Windows.Forms.Application.DoEvents();
                this.SelectedCitation.CitationText = new ValidateReparent().Process(this.CheckCiteFormat, this.NewParent.Citation, this.SelectedCitation.Citation);
                this.IsSubmitButtonEnabled = true;
                this.ShowReparentedCitationIcon = Visibility.Visible;
                progressForm.ViewModel.UpdateProgress("ProcessingDoc");
                System.Windows.Forms.Application.DoEvents();
            }
            catch (CheckCiteFormatException cfe)
            {
                if (progressForm != null)
                {
                    progressForm.Close();
                }

                if (string.Compare(cfe.Message, "The parent cite selected is invalid.", true) == 0)
                {
                    this.ShowInvalidparentErrorMessage = Visibility.Visible;
                }

                AddInTrace.WriteException(cfe);
            }
            catch (Exception ex)
            {
                if (progressForm != null)
                {
                    progressForm.Close();
                }

                this.ShowInvalidparentErrorMessage = Visibility.Visible;
                AddInTrace.WriteException(ex);
            }
        }
    }
}
