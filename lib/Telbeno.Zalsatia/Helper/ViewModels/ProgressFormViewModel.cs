using System;
using System.ComponentModel;
using System.Threading;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Helper.ViewModels
{
    /// <summary>
    /// What a progress form shows: the operation's title, a status line and the progress, and
    /// the cancellation the user can ask for.
    /// </summary>
    public class ProgressFormViewModel : INotifyPropertyChanged
    {
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private string _statusText;
        private int _progressValue;
        private bool _isIndeterminate = true;
        private bool _isCancelVisible = true;

        /// <summary>
        /// Creates the view model for an operation.
        /// </summary>
        /// <param name="operation">The operation, which sets the title.</param>
        public ProgressFormViewModel(DocumentOperation operation)
        {
            Title = GetTitle(operation);
        }

        /// <summary>
        /// Raised when a shown value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The title of the operation.
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// The current step.
        /// </summary>
        public string StatusText
        {
            get { return _statusText; }
            private set { _statusText = value; OnPropertyChanged("StatusText"); }
        }

        /// <summary>
        /// The progress in percent, 0 to 100.
        /// </summary>
        public int ProgressValue
        {
            get { return _progressValue; }
            private set { _progressValue = value; OnPropertyChanged("ProgressValue"); }
        }

        /// <summary>
        /// True until a percentage is reported.
        /// </summary>
        public bool IsIndeterminate
        {
            get { return _isIndeterminate; }
            private set { _isIndeterminate = value; OnPropertyChanged("IsIndeterminate"); }
        }

        /// <summary>
        /// Whether the Cancel button shows.
        /// </summary>
        public bool IsCancelVisible
        {
            get { return _isCancelVisible; }
            private set { _isCancelVisible = value; OnPropertyChanged("IsCancelVisible"); }
        }

        /// <summary>
        /// Signalled when the user cancels.
        /// </summary>
        public CancellationToken CancelToken
        {
            get { return _cancellation.Token; }
        }

        /// <summary>
        /// Shows the step named by a status key ("PreparingDoc", "UpdatingDoc", "ProcessingDoc",
        /// "RevertingtoCite"); any other text is shown as given.
        /// </summary>
        /// <param name="statusKey">The status key or text.</param>
        public void UpdateProgress(string statusKey)
        {
            switch (statusKey)
            {
                case "PreparingDoc":
                    StatusText = "Preparing document…";
                    break;
                case "UpdatingDoc":
                    StatusText = "Updating document…";
                    break;
                case "ProcessingDoc":
                    StatusText = "Processing document…";
                    break;
                case "RevertingtoCite":
                    StatusText = "Reverting to citation…";
                    break;
                default:
                    StatusText = statusKey;
                    break;
            }
        }

        /// <summary>
        /// Shows a step and the progress in percent (kept within 0 to 100).
        /// </summary>
        /// <param name="percent">The progress.</param>
        /// <param name="statusKey">The status key or text.</param>
        public void UpdateProgress(int percent, string statusKey)
        {
            UpdateProgress(statusKey);
            ProgressValue = Math.Max(0, Math.Min(100, percent));
            IsIndeterminate = false;
        }

        /// <summary>
        /// Shows or hides the Cancel button.
        /// </summary>
        /// <param name="visible">True to show it.</param>
        public void SetCancelVisiblity(bool visible)
        {
            IsCancelVisible = visible;
        }

        /// <summary>
        /// Asks the operation to stop.
        /// </summary>
        public void Cancel()
        {
            _cancellation.Cancel();
        }

        private static string GetTitle(DocumentOperation operation)
        {
            switch (operation)
            {
                case DocumentOperation.AddCitation:
                    return "Adding citation";
                case DocumentOperation.ChangeBeginEndPointCitation:
                    return "Changing citation boundaries";
                case DocumentOperation.ChangeParentCitation:
                    return "Changing parent citation";
                case DocumentOperation.CheckCiteFormat:
                    return "Checking citation format";
                case DocumentOperation.CheckParentCitation:
                    return "Checking parent citation";
                case DocumentOperation.CheckQuotation:
                    return "Checking quotations";
                case DocumentOperation.CitationReportCreation:
                    return "Creating citation report";
                case DocumentOperation.SendToOpener:
                    return "Moving citations";
                case DocumentOperation.TOA:
                    return "Preparing Table of Authorities";
                case DocumentOperation.TOAReport:
                    return "Preparing Table of Authorities report";
                case DocumentOperation.UpdateCitation:
                    return "Updating citation";
                case DocumentOperation.UpdatingDoc:
                default:
                    return "Updating document";
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
