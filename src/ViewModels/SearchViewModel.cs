/*
 * Holds the state that a search task pane binds to: the active Word document, its Office window, a
 * zoom value and an authentication flag. Changes to the document, window and zoom raise
 * property-change notifications. A word control for the document is built on first access and then
 * reused. Saving the zoom rewrites a single "cqzoom" entry in the current user preferences XML and
 * then stores the whole preferences document.
 */
using Telbeno.Zalsatia.Helper;
using Telbeno.ZALSATIA.Manager;
using Telbeno.ZALSATIA.Manager.Client;
using Telbeno.Zalsatia.Manager;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Office.Interop.Word;
using System.Xml.Linq;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    public class SearchViewModel : BaseViewModel
    {
        /// <summary>
        /// Set once per process by the static constructor and shared by every instance.
        /// </summary>
        private static bool _isInDesignMode;
        private bool _authenticationException;
        private int _zoomValue;
        private Microsoft.Office.Interop.Word.Document _doc;
        private IOfficeWindow _officeWindow;
        private Manager.WordControl _wordControl;

        public bool AuthenticationException
        {
            get
            {
                return _authenticationException;
            }
            // This setter raises no property-change notification, so bindings are not told when
            // the flag changes.
            set
            {
                _authenticationException = value;
            }
        }
        /// <summary>
        /// Gets or sets value of ZoomValue
        /// </summary>
        public int ZoomValue
        {
            get { return _zoomValue; }
            set
            {
                _zoomValue = value;
                OnPropertyChanged("ZoomValue");
            }
        }

        /// <summary>
        /// Gets cached reference to the word control object for
        /// the active Word document window.
        /// </summary>
        public Manager.WordControl WordControl
        {
            get
            {
                // The control is built from whatever Doc holds at first access, and setting Doc
                // afterwards does not rebuild it.
                if (_wordControl == null)
                {
                    _wordControl = new Manager.WordControl(Doc);
                }
                return _wordControl;
            }
        }

        /// <summary>  
        /// Gets or sets value of Doc  
        /// </summary>  
        public Microsoft.Office.Interop.Word.Document Doc
        {
            get
            {
                return _doc;
            }
            set
            {
                _doc = value;
                OnPropertyChanged("Doc");
            }
        }

        /// <summary>  
        /// Gets or sets value of OfficeWindow  
        /// </summary>  
        public IOfficeWindow OfficeWindow
        {
            get
            {
                return _officeWindow;
            }
            set
            {
                _officeWindow = value;
                OnPropertyChanged("OfficeWindow");
            }
        }


        static SearchViewModel()
        {
            _isInDesignMode = BaseViewModel.IsInDesignMode();
        }

        public SearchViewModel()
        {
        }

        /// <summary>code for saving zoom slider value</summary>
        /// <param name="zoomValue">zoom value to save</param>
        public void SaveZoomValue(int zoomValue)
        {
            // A new manager is created for each save, and no state is kept between calls.
            UserPreferenceManager userPreferenceManager = new UserPreferenceManager();
            XElement userPreferences = Helper.Preferences.Current.UserPreferencesElement;
            // Removing the old entry before adding the new one leaves one entry per save, because
            // Element returns only the first match.
            if (userPreferences.Elements("cqzoom").Any())
                userPreferences.Element("cqzoom").Remove();
            // For example, a zoomValue of 120 produces <cqzoom value="120" />.
            XElement cqZoomElement = new XElement("cqzoom", new XAttribute("value", zoomValue));
            userPreferences.Add(cqZoomElement);
            // The whole preferences element is serialized and saved, not only the zoom entry.
            userPreferenceManager.SaveUserPreferenceToDb(userPreferences.ToString());
        }
                
    }
}
