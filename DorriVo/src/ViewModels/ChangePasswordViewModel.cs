/*
 * Backs the change-password screen: it holds the current, new and confirm password text bound from
 * the view, toggles each field between a masked box and a plain text box, and validates the new
 * password before calling the profile service. A successful change closes overlays, sends a
 * hang-up notification when a call is active, resets service state, and sends the user to the
 * pre-login screen with a success dialog. Going back sends a rebuilt profile model through the
 * messenger. Closing the overlay before the password has been changed after login sends a
 * forced-logout login payload instead.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Messages;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;

namespace NORVITRO.ViewModels
{
    public class ChangePasswordViewModel : Core.RootViewModel
    {
        /// <summary>
        /// Identifies this view model in the log entries written by the password change and overlay
        /// close handlers.
        /// </summary>
        private static IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = nameof(ChangePasswordViewModel)
        };
        private readonly IProfileService _profileService;
        private readonly IServiceUtility _serviceUtility;
        /// <summary>
        /// Each field has a box-visibility and a text-visibility value, and the two are always set
        /// to opposite values; the masked box starts visible and the plain text box hidden.
        /// </summary>
        private string _oldPasswordBoxVisibility = Constants.VisibilityVisible;
        private string _oldTextBoxVisibility = Constants.VisibilityHidden;
        private string _newPasswordBoxVisibility = Constants.VisibilityVisible;
        private string _newTextBoxVisibility = Constants.VisibilityHidden;
        private string _confirmPasswordBoxVisibility = Constants.VisibilityVisible;
        private string _confirmTextBoxVisibility = Constants.VisibilityHidden;
        public string OldPasswordBoxVisibility
        {
            get
            {
                return _oldPasswordBoxVisibility;
            }
            set
            {
                _oldPasswordBoxVisibility = value;
                RaisePropertyChanged();
            }
        }

        public string OldTextBoxVisibility
        {
            get
            {
                return _oldTextBoxVisibility;
            }
            set
            {
                _oldTextBoxVisibility = value;
                RaisePropertyChanged();
            }
        }

        public string NewPasswordBoxVisibility
        {
            get
            {
                return _newPasswordBoxVisibility;
            }
            set
            {
                _newPasswordBoxVisibility = value;
                RaisePropertyChanged();
            }
        }

        public string NewTextBoxVisibility
        {
            get
            {
                return _newTextBoxVisibility;
            }
            set
            {
                _newTextBoxVisibility = value;
                RaisePropertyChanged();
            }
        }

        public string ConfirmPasswordBoxVisibility
        {
            get
            {
                return _confirmPasswordBoxVisibility;
            }
            set
            {
                _confirmPasswordBoxVisibility = value;
                RaisePropertyChanged();
            }
        }

        public string ConfirmTextBoxVisibility
        {
            get
            {
                return _confirmTextBoxVisibility;
            }
            set
            {
                _confirmTextBoxVisibility = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// True while the matching field is shown as plain text; the eye button command flips it.
        /// </summary>
        private bool _isOldPasswordSelected;
        public bool IsOldPasswordSelected
        {
            get
            {
                return _isOldPasswordSelected;
            }
            set
            {
                _isOldPasswordSelected = value;
                RaisePropertyChanged();
            }
        }
        private bool _isNewPasswordSelected;
        public bool IsNewPasswordSelected
        {
            get
            {
                return _isNewPasswordSelected;
            }
            set
            {
                _isNewPasswordSelected = value;
                RaisePropertyChanged();
            }
        }
        private bool _isConfirmPasswordSelected;
        public bool IsConfirmPasswordSelected
        {
            get
            {
                return _isConfirmPasswordSelected;
            }
            set
            {
                _isConfirmPasswordSelected = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Password is the value sent as the current password in the change request.
        /// </summary>
        private string _password;
        private string _oldPassword;
        private string _newPassword;
        private string _confirmPassword;

        /// <summary>
        /// The dialog service goes to the base class and is used through its DialogService
        /// property.
        /// </summary>
        public ChangePasswordViewModel(IProfileService profileService, IServiceUtility serviceUtility, IDialogService dialogService) : base(dialogService)
        {
            _profileService = profileService;
            _serviceUtility = serviceUtility;
        }
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                RaisePropertyChanged(nameof(Password));
            }
        }
        public string OldPassword
        {
            get
            {
                return _oldPassword;
            }
            set
            {
                _oldPassword = value;
                RaisePropertyChanged(nameof(OldPassword));
            }
        }
        public string NewPassword
        {
            get
            {
                return _newPassword;
            }
            set
            {
                _newPassword = value;
                RaisePropertyChanged(nameof(NewPassword));
            }
        }
        public string ConfirmPassword
        {
            get
            {
                return _confirmPassword;
            }
            set
            {
                _confirmPassword = value;
                RaisePropertyChanged(nameof(ConfirmPassword));
            }
        }
        /// <summary>
        /// Each read of a command property builds a new RelayCommand around the matching private
        /// method.
        /// </summary>
        public ICommand BackToHomeCommand
        {
            get
            {
                return new RelayCommand(() => { BackToHome(); });
            }
        }

        public ICommand OldPasswordEyeButtonClickCommand
        {
            get
            {
                return new RelayCommand(() => { OldPasswordEyeButtonClickMethod(); });
            }
        }
        public ICommand ConfirmPasswordEyeButtonClickCommand
        {
            get
            {
                return new RelayCommand(() => { ConfirmPasswordEyeButtonClickMethod(); });
            }
        }
        public ICommand NewPasswordEyeButtonClickCommand
        {
            get
            {
                return new RelayCommand(() => { NewPasswordEyeButtonClickMethod(); });
            }
        }

        /// <summary>
        /// The async lambda is not awaited by RelayCommand, so ChangeUserPassword handles its own
        /// errors and loader state.
        /// </summary>
        public ICommand UpdatePasswordCommand
        {
            get
            {
                return new RelayCommand(async () => { await ChangeUserPassword(); });
            }
        }

        public ICommand ShowHelpCommand
        {
            get
            {
                return new RelayCommand(() => { ShowHelpMethod(); });
            }
        }
        /// <summary>
        /// Flips the selection flag, then derives both visibilities from it: with the flag true the
        /// password box becomes hidden and the text box visible, and a second click restores the
        /// masked box.
        /// </summary>
        private void OldPasswordEyeButtonClickMethod()
        {
            IsOldPasswordSelected = !IsOldPasswordSelected;
            OldPasswordBoxVisibility = IsOldPasswordSelected ? Constants.VisibilityHidden : Constants.VisibilityVisible;
            OldTextBoxVisibility = IsOldPasswordSelected ? Constants.VisibilityVisible : Constants.VisibilityHidden;
        }
        private void ConfirmPasswordEyeButtonClickMethod()
        {
            IsConfirmPasswordSelected = !IsConfirmPasswordSelected;
            ConfirmPasswordBoxVisibility = IsConfirmPasswordSelected ? Constants.VisibilityHidden : Constants.VisibilityVisible;
            ConfirmTextBoxVisibility = IsConfirmPasswordSelected ? Constants.VisibilityVisible : Constants.VisibilityHidden;
        }

        private void NewPasswordEyeButtonClickMethod()
        {
            IsNewPasswordSelected = !IsNewPasswordSelected;
            NewPasswordBoxVisibility = IsNewPasswordSelected ? Constants.VisibilityHidden : Constants.VisibilityVisible;
            NewTextBoxVisibility = IsNewPasswordSelected ? Constants.VisibilityVisible : Constants.VisibilityHidden;
        }

        /// <summary>
        /// Rebuilds a display profile from the global user profile, adding initials and a colour
        /// derived from the full name, and sends it through the messenger; when no profile is
        /// loaded nothing is sent.
        /// </summary>
        private void BackToHome()
        {
            if (GlobalInstance.UserProfile != null)
            {
                UserProfileResponseNodeModel updatedUserData = GlobalInstance.UserProfile;
                UserProfileModel userProfile = new UserProfileModel(updatedUserData.FullName,
                    updatedUserData.email, updatedUserData.phoneNo, updatedUserData.avatar,
                    false, EntityUtility.GetInitialsFromName(updatedUserData.FullName, false),
                    EntityUtility.GetRandomColourForEllipse(updatedUserData.FullName));
                MessengerInstance.Send(userProfile);
            }
        }
        /// <summary>
        /// Runs the change flow: connectivity check, form validation, service call, then a fixed
        /// sequence of clean-up and navigation steps; every exit, including a failed validation,
        /// goes through the finally block that hides the loader.
        /// </summary>
        private async Task ChangeUserPassword()
        {
            try
            {
                if (!IsConnectedToInternet(true)) return;
                if (FormValidation())
                {
                    LoaderVisibility = true;
                    var changePasswordModel = new ChangePasswordModel(Password, NewPassword);
                    // Password and NewPassword are the values sent; the separate OldPassword
                    // property is not part of the request.
                    ServiceResult<bool> result = await _profileService.ChangePassword(changePasswordModel);
                    // Only a non-null result that has HasError set shows the service message and
                    // ends the flow; otherwise the code continues as a success.
                    if (result != null && result.HasError)
                    {
                        await DialogService.ShowOkDialog(result.Message, DorriVo.Common.Properties.Resources.GeneralErrorMessage);
                        return;
                    }
                    // The success steps run in order: close overlays, hang up an active call,
                    // reset service values, hide the loader, then navigate to pre-login.
                    GlobalInstance.CloseOverlayView(true, true);
                    if (GlobalInstance.CallIsOn == true)
                    {
                        Messenger.Default.Send(new NotificationMessageForConference("HangCall"));
                    }
                    await _serviceUtility.ResetValues();
                    LoaderVisibility = false;
                    // The flag stays true while the pre-login message is sent and the success
                    // dialog is shown, and is cleared once the dialog is dismissed.
                    GlobalInstance.ChangePasswordFlow = true;
                    MessengerInstance.Send(new PreLoginModel());
                    await DialogService.ShowOkWithSuccessImgDialog(DorriVo.Common.Properties.Resources.PasswordChangeSuccess, DorriVo.Common.Properties.Resources.txtChangePassword);
                    GlobalInstance.ChangePasswordFlow = false;   
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Login, "ChangePassword", ex);
                await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.GeneralErrorMsg, DorriVo.Common.Properties.Resources.GeneralErrorMessage);
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, showing one dialog for that
        /// failure: current password present, new password present, length at least 8, character
        /// mix, confirm present, then confirm equal to new.
        /// </summary>
        private bool FormValidation()
        {
            if (string.IsNullOrWhiteSpace(Password))
            {
                DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.ChangePasswordEmptyPWD, DorriVo.Common.Properties.Resources.PasswordMsg);
                return false;
            }
            if (string.IsNullOrWhiteSpace(NewPassword))
            {
                DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.ChangePasswordEmptyNewPWD, DorriVo.Common.Properties.Resources.PasswordMsg);
                return false;
            }
            if (NewPassword.Length < 8)
            {
                DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.AccPwdLengthCheckMsg, DorriVo.Common.Properties.Resources.PasswordMsg);
                return false;
            }
            // The new password needs an upper-case letter, a lower-case letter, a digit and at
            // least one character that is not a letter or digit; for example "Abcdefg1" fails on
            // the last rule, while "Abcdef1!" passes.
            if (!NewPassword.Any(Char.IsUpper) || !NewPassword.Any(Char.IsLower) ||
                !NewPassword.Any(Char.IsDigit) || NewPassword.All(Char.IsLetterOrDigit))
            {
                DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.AccPwdCheckMsg, DorriVo.Common.Properties.Resources.strPMISettings);
                return false;
            }


            if (string.IsNullOrWhiteSpace(ConfirmPassword))
            {
                DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.ChangePasswordEmptyConfirmPWD, DorriVo.Common.Properties.Resources.PasswordMsg);
                return false;
            }
            // The comparison is an ordinal string equality, so case and spaces must match exactly.
            if (NewPassword != ConfirmPassword)
            {
                DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.ChangePasswordMatchConfirmPWD, DorriVo.Common.Properties.Resources.PasswordMsg);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the validation rules for the new password in a dialog.
        /// </summary>
        private void ShowHelpMethod()
        {
            DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.ZChangePasswordValidationNewPwd, DorriVo.Common.Properties.Resources.PasswordMsg);
        }

        /// <summary>
        /// After the base close, a loaded profile that has not had its password changed since login
        /// causes a login payload with an empty password and ForceLogout set to be built and sent
        /// through the messenger. Errors are logged and not rethrown.
        /// </summary>
        public override void CloseOverlayViews(bool isClearAll = false)
        {
             try
            {
                base.CloseOverlayViews(isClearAll);
                if (GlobalInstance.UserProfile != null && !GlobalInstance.UserProfile.hasPasswordChangedAfterLogin)
                {
                    LoginDto payload = new LoginDto()
                    {
                        UserName = GlobalInstance.UserProfile?.FullName,
                        Password = string.Empty,
                        ForceLogout = true,
                        LoginFlow = true,
                        RefreshRequired = false
                    };
                    LoginDto loginPayLoad = ServiceUtility.CreateLoginDTOModel(payload);
                    MessengerInstance.Send(loginPayLoad);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(CloseOverlayViews));
            }
        }
    }
}
