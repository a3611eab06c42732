/*
 * Holds the texts and title-bar flag that a dialog view binds to, and each setter raises a change
 * notification so the view refreshes. Its single command closes the overlay views and then
 * broadcasts a SignInModel through the messenger, but only when the button text equals the sign-in
 * resource string. Any exception is shown in an OK dialog and logged.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Entities;
using DorriVo.Entities.Ui.Login;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using System;
using System.Windows.Input;

namespace NORVITRO.ViewModels.JoinMeeting
{
    public class CustomDialogViewModel : RootViewModel
    {
        private bool isTitleBarVisible;
        private string dialogMessage1;
        private string dialogMessage2;
        private string buttonContent;

        public bool IsTitleBarVisible
        {
            get { return isTitleBarVisible; }
            set
            {
                isTitleBarVisible = value;
                RaisePropertyChanged(nameof(IsTitleBarVisible));
            }
        }

        public string DialogMessage1
        {
            get { return dialogMessage1; }
            set
            {
                dialogMessage1 = value;
                RaisePropertyChanged(nameof(DialogMessage1));
            }
        }

        public string DialogMessage2
        {
            get { return dialogMessage2; }
            set
            {
                dialogMessage2 = value;
                RaisePropertyChanged(nameof(DialogMessage2));
            }
        }

        public string ButtonContent
        {
            get { return buttonContent; }
            set
            {
                buttonContent = value;
                RaisePropertyChanged(nameof(ButtonContent));
            }
        }

        public CustomDialogViewModel(IDialogService dialogService)
             : base(dialogService)
        {            
        }

        /// <summary>
        /// A new RelayCommand is built on every get, and it has no can-execute check, so the
        /// command can always run.
        /// </summary>
        public ICommand SignInCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    SignInMethod();
                });
            }
        }

        private void SignInMethod()
        {
            try
            {
                CloseOverlayViews(false);
                // The button text decides the action; with any other text the command only closes
                // the overlays.
                if (ButtonContent == Resources.strSignIn)
                {
                    MessengerInstance.Send(new SignInModel());
                }
            }
            catch (Exception ex)
            {
                // The dialog task is discarded rather than awaited, so logging happens without
                // waiting for the user to dismiss it.
                _ = base.DialogService.ShowOkDialog(ex.Message, Resources.GeneralErrorMessage);
                Logger.Instance.Error(cdvmEntityIdentification, ex, nameof(SignInMethod));
            }
        }
        /// <summary>
        /// Tags this class's log entries.
        /// </summary>
        private static readonly IEntityIdentification cdvmEntityIdentification = new EntityIdentification() { EntityName = nameof(CustomDialogViewModel) };
    }
}
