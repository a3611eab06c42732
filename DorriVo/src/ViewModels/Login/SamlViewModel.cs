/*
 * Lets the single sign-on screen's bindings track the page address and loader flag; both setters
 * raise change notifications so bound views update, and neither checks its value. The version
 * label is built from a resource format on each read, and the back command leaves the screen by
 * sending a sign-in message through the messenger.
 */
using GalaSoft.MvvmLight.Command;
using DorriVo.Common.Properties;
using DorriVo.Entities.Ui.Login;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using System.Windows.Input;

namespace NORVITRO.ViewModels.Login
{
    /// <summary>
    /// Holds the web page address and loader state for the single sign-on screen.
    /// </summary>
    public class SamlViewModel : RootViewModel
    {
        #region Private members

        /// <summary>
        /// No default, so the bound page address is null until SourceURL is set.
        /// </summary>
        private string sourceURL;
        /// <summary>
        /// Starts true so the loader shows until the page reports it has loaded.
        /// </summary>
        private bool samlLoaderVisibility = true;

        #endregion Private members

        #region Public Constructors

        public SamlViewModel(IDialogService dialogService) : base(dialogService)
        {
        }

        #endregion Public Constructors

        #region Public properties

        public string SourceURL
        {
            get { return sourceURL; }
            set
            {
                sourceURL = value;
                // Assigning the same address again still raises the notification.
                RaisePropertyChanged(nameof(SourceURL));
            }
        }

        public bool SamlLoaderVisibility
        {
            get { return samlLoaderVisibility; }
            set
            {
                samlLoaderVisibility = value;
                RaisePropertyChanged(nameof(SamlLoaderVisibility));
            }
        }

        public string AppVersion
        {
            get
            {
                // Recomputed on every read, filling the label's placeholder with the current
                // version; nothing raises a change for it.
                return string.Format(Resources.CurrentVersionLabel, GlobalInstance.CurrentAppVersion);
            }
        }

        #endregion Public properties

        #region Public Commands

        public ICommand BackToLoginCommand
        {
            get
            {
                // Each read of the property returns a new command object.
                return new RelayCommand(() => BackToLogin());
            }
        }       

        #endregion Public Commands

        #region Private Methods

        private void BackToLogin()
        {
            // Going back opens the normal sign-in screen.
            MessengerInstance.Send(new SignInModel());
        }      

        #endregion Private Methods
    }
}
