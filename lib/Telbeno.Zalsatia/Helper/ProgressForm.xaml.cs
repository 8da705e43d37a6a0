using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper.ViewModels;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// Modal progress window. The work queued before <c>ShowDialog</c> runs inside its message
    /// loop, sets <see cref="ScreenResult"/> and closes the form itself.
    /// </summary>
    public partial class ProgressForm : Window, IDisposable
    {
        private readonly bool _isOperationCancellable;
        private bool _closeRequested;
        private bool _closed;

        /// <summary>
        /// Creates the form for an operation.
        /// </summary>
        /// <param name="operation">The operation shown.</param>
        /// <param name="isOperationCancellable">Whether the user may close the form to cancel.</param>
        public ProgressForm(DocumentOperation operation, bool isOperationCancellable)
        {
            InitializeComponent();
            Operation = operation;
            _isOperationCancellable = isOperationCancellable;
            ViewModel = new ProgressFormViewModel(operation);
            DataContext = ViewModel;
        }

        /// <summary>
        /// The operation shown.
        /// </summary>
        public DocumentOperation Operation { get; }

        /// <summary>
        /// The form's view model.
        /// </summary>
        public ProgressFormViewModel ViewModel { get; }

        /// <summary>
        /// Signalled when the user cancels.
        /// </summary>
        public CancellationToken CancelToken
        {
            get { return ViewModel.CancelToken; }
        }

        /// <summary>
        /// The outcome the work records; false until it sets it.
        /// </summary>
        public bool ScreenResult { get; set; }

        /// <summary>
        /// Closes the form if it is still open; later calls do nothing.
        /// </summary>
        public new void Close()
        {
            if (_closed)
            {
                return;
            }

            _closeRequested = true;
            base.Close();
        }

        /// <summary>
        /// Closes the form.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// A close by the user cancels the operation when it may be cancelled, and is refused otherwise.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (!_closeRequested)
            {
                if (_isOperationCancellable)
                {
                    ViewModel.Cancel();
                }
                else
                {
                    e.Cancel = true;
                }
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Records that the form is closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            _closed = true;
            base.OnClosed(e);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Cancel();
        }
    }
}
