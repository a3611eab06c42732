/*
 * Backs an overlay with two actions. Close dismisses it through GlobalInstance.CloseOverlayView.
 * Sign in dismisses it the same way and then sends a SignInModel message for another part of the
 * app to handle.
 */
using GalaSoft.MvvmLight.Command;
using DorriVo.Common;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using System;
using System.Windows.Input;

namespace NORVITRO.ViewModels.JoinMeeting
{
    public class UnSignedInRestrictedMeetingViewModel : RootViewModel
    {
        #region Variables/Property Declaration
        private readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(UnSignedInRestrictedMeetingViewModel) };

        #endregion

        #region Constructor
        public UnSignedInRestrictedMeetingViewModel(IDialogService dialogService) : base(dialogService)
        {
        }

        #endregion

        #region Commands
        public ICommand CloseUnSignedInRestrictedMeetingCommand => new RelayCommand(CloseUnSignedInRestrictedMeeting);
        public ICommand SignInCommand => new RelayCommand(SignIn);
        #endregion

        #region Methods
        private void CloseUnSignedInRestrictedMeeting()
        {
            try
            {
                GlobalInstance.CloseOverlayView(false, true);
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(CloseUnSignedInRestrictedMeeting));
            }
        }
        private void SignIn()
        {
            try
            {
                // Closing first keeps the overlay from staying over the sign-in page. Because
                // CloseUnSignedInRestrictedMeeting logs its own errors, the sign-in message is
                // still sent if closing fails.
                CloseUnSignedInRestrictedMeeting();
                OpenSignInPage();
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(SignIn));
            }
        }
        private void OpenSignInPage()
        {
            MessengerInstance.Send(new DorriVo.Entities.Ui.Login.SignInModel());
        }
        #endregion
    }
}
