using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    /// <summary>
    /// Base view model that provides change notification.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Base constructor for view model.
        /// </summary>
        protected BaseViewModel()
        {
        }

        #region Protected

        /// <summary>
        /// Returns whether an exception should be thrown when an invalid property is verified.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        /// <summary>
        /// Dispose resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Notifes that a property has been changed.
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            // Only the caller's member name is sent; an empty string, the default when no name is
            // supplied, tells WPF bindings that all properties changed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        #endregion

        #region IDisposable
        /// <summary>
        /// Clean up unmanaged resources
        /// </summary>
        public void Dispose()
        {
            // Derived classes release their resources in Dispose(bool); SuppressFinalize keeps the
            // finalizer from running again after an explicit Dispose.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalizer.
        /// </summary>
        ~BaseViewModel()
        {
            // Called with false from the finalizer, so overrides must not touch other managed
            // objects on that path.
            Dispose(false);
        }
        #endregion

        #region PropertyChanged
        /// <summary>
        /// Property changed event handler.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Warns the developer if this object does not have
        /// a public property with the specified name. This 
        /// method does not exist in a Release build.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Through the Conditional attribute, calls to this method are left out of builds that
            // do not define DEBUG.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = TaskPaneResources.InvalidPropertyName + propertyName;

                // ThrowOnInvalidPropertyName has a private setter and nothing here sets it, so it
                // stays false unless a subclass overrides the getter; without that the bad name
                // fails a debug assertion.
                if (ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
                else
                    Debug.Fail(msg);
            }
        }


        #endregion

        #region Public

        /// <summary>
        /// true if this class being used by the 
        /// designer, false otherwise.
        /// </summary>
        /// <returns></returns>
        public static bool IsInDesignMode()
        {
            bool inDesignMode = false;

            // The check runs against the application's main window, so it yields false whenever
            // there is no current application or it has no main window.
            if (Application.Current != null && Application.Current.MainWindow != null && DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
                inDesignMode = true;

            return inDesignMode;
        }
        #endregion
    }
}
