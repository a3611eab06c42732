/*
 * Backs the sign-up verification step, which has a phone path and an email path. On the phone
 * path, the resend-OTP command checks the number, points the endpoints at the cloud addresses and
 * requests a code. The sign-up command then sends that code with the entered names, stores the
 * returned tokens and expiries, switches the global login flags to OTT login, loads the profile
 * and sends a login model onward. On the email path, the resend command asks the sign-up service
 * to send the mail again and shows a confirmation. The back commands send either a sign-in model
 * or a prefilled SignUpViewModel.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Login;
using NORVITRO.Services.Interfaces;
using NORVITRO.Core;
using NORVITRO.Services;
using NORVITRO.Services.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace NORVITRO.ViewModels.Login
{
    public class SignUpVerificationViewModel : RootViewModel
    {
        #region "Constants & DataMembers"
        private readonly IOttService _oTTService;
        private readonly ISignUpService _signUpService;
        private readonly IServiceUtility _serviceUtility;
       

        /// <summary>
        /// _entityIdentification object which holds loging data
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "SignUpVerificationViewModel"
        };

        #endregion

        #region "Constructor"
        /// <summary>
        /// [PreferredConstructor] tells SimpleIoc to build the view model with this overload and
        /// its three services. The dialog-only overload below leaves those readonly fields unset.
        /// </summary>
        [PreferredConstructor]
        public SignUpVerificationViewModel(IOttService oTTService, ISignUpService signUpService, IServiceUtility serviceUtility,
            IDialogService dialogService) : base(dialogService)
        {
            _oTTService = oTTService;
            _signUpService = signUpService;
            _serviceUtility = serviceUtility;

        }
        public SignUpVerificationViewModel(IDialogService dialogService) : base(dialogService)
        {

        }
        #endregion

        #region"Commands"
        public ICommand BackToSignUpCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    BackToSignUp();
                });
            }
        }
        /// <summary>
        /// Command to Invoke on Resend mail Press
        /// </summary>
        public ICommand ResendMailCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await RessendMailMethod();
                });
            }
        }
        /// <summary>
        /// Command to Invoke on Back to Sign in Click
        /// </summary>
        public ICommand BackToSignInCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    BackToSignInMethod();
                });
            }
        }

        public ICommand ResendOTPCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await GetOTPMethod();
                });
            }
        }

        public ICommand SignUpByPhoneCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await SignUpByPhoneMethod();
                });
            }
        }
        #endregion

        #region->Properities
        private string _userName;
        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        private string firstName;
        public string FirstName
        {
            get => firstName;
            set
            {
                firstName = value;
                RaisePropertyChanged("FirstName");
            }
        }

        private string lastName;
        public string LastName
        {
            get => lastName;
            set
            {
                lastName = value;
                RaisePropertyChanged("LastName");
            }
        }

        private bool isSignUpByEmail;
        public bool IsSignUpByEmail
        {
            get => isSignUpByEmail;
            set
            {
                isSignUpByEmail = value;
                RaisePropertyChanged("IsSignUpByEmail");
            }
        }


        private bool isSignUpByPhone;
        public bool IsSignUpByPhone
        {
            get => isSignUpByPhone;
            set
            {
                isSignUpByPhone = value;
                RaisePropertyChanged("IsSignUpByPhone");
            }
        }

        private bool isOTPPopupOpened;
        public bool IsOTPPopupOpened
        {
            get => isOTPPopupOpened;
            set
            {
                isOTPPopupOpened = value;
                RaisePropertyChanged("IsOTPPopupOpened");
            }
        }

        /// <summary>
        /// Derived from OTP, so the OTP setter raises IsChanged to keep the view in step. For
        /// example, typing the first digit turns it to true.
        /// </summary>
        public bool IsChanged => !string.IsNullOrEmpty(OTP);

        private string otp;
        public string OTP
        {
            get => otp;

            set
            {
                otp = value;
                RaisePropertyChanged("OTP");
                RaisePropertyChanged("IsChanged");
            }

        }

        private string validationMessage;
        public string ValidationMessage
        {
            get => validationMessage;
            set
            {
                validationMessage = value;
                RaisePropertyChanged("ValidationMessage");
            }
        }

        private bool isValidationPopup;
        public bool IsValidationPopup
        {
            get => isValidationPopup;
            set
            {
                isValidationPopup = value;
                RaisePropertyChanged("IsValidationPopup");
            }
        }
        private bool isEmailSent;
        public bool IsEmailSent
        {
            get => isEmailSent;
            set
            {
                isEmailSent = value;
                RaisePropertyChanged("IsEmailSent");
            }
        }
        private string emailSentMessage;
        public string EmailSentMessage
        {
            get => emailSentMessage;
            set
            {
                emailSentMessage = value;
                RaisePropertyChanged("EmailSentMessage");
            }
        }
        #endregion
        #region Method
        private async Task GetOTPMethod()
        {
            try
            {
                LoaderVisibility = true;

                // Rejects a number that, once trimmed, contains any non-digit or is shorter than
                // 10 characters. For example, " 98765 4321" fails because of the inner space,
                // while "9876543210" passes. The finally block still hides the loader after the
                // dialog.
                if (!UserName.Trim().All(char.IsDigit)  || UserName.Trim().Length < 10)
                {
                    await DialogService.ShowOkDialog(Resources.LoginPhoneWrongMsg, GAConstants.GA_Login);
                    return;
                }
                // Both endpoints are set to the cloud addresses before the OTP request; because
                // they are static, later calls use them too.
                DorriVo.Constant.Constants.BaseEndPoint = AppConfigSettings.CloudApiAddress;
                DorriVo.Constant.Constants.WSEndPoint = AppConfigSettings.CloudwsSocketAddress;
                var result = await _oTTService.GetOTP(UserName,null, GAConstants.GA_Sign, GAConstants.GA_SendOTP);
                // ParseResult turns the raw result into a bool, and only true opens the OTP popup.
                var returnResult = await _serviceUtility.ParseResult<bool>(result, DialogService, false);
                if (returnResult) { IsOTPPopupOpened = true;
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_SendOTP, GAConstants.GA_Success);
                    return;
                }
                // A false result falls through to a failure event and opens no popup.
                _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_SendOTP, GAConstants.GA_Failure);

            }
            catch (Exception e)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_SendOTP, GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Sign, GAConstants.GA_SendOTP, e, null, nameof(GetOTPMethod));
            }
            finally { LoaderVisibility = false; }
        }

        private async Task SignUpByPhoneMethod()
        {
            try
            {
                // FirstName is sent as username and LastName as lname, and code is always the
                // literal "dummy".
                var verifyOTPRequest = new OttSignUpModel()
                {
                    phoneNo = UserName,
                    otp = OTP,
                    lname = LastName,
                    username = FirstName,
                    code ="dummy"
                };
                var result = await _signUpService.MobileSignup(verifyOTPRequest, GAConstants.GA_SignUp, GAConstants.GA_VerifyOTP);
                // A null result, or one with HasError, shows its message, or the general error
                // text when there is no message. It stops before any token is stored.
                if (result == null || result.HasError)
                {
                    ValidationMessage = result?.Message ?? Resources.GeneralErrorMessage;
                    IsValidationPopup = true;                   
                    return;
                }

                // A missing token is stored as an empty string, not null.
                DorriVoConstant.Accesstoken = result.Data.jwt ?? string.Empty;
                DorriVoConstant.Refreshtoken = result.Data.refToken ?? string.Empty;

                // Both expiries are parsed only when the access-token expiry is present.
                // RoundtripKind keeps the UTC or offset kind written in ISO 8601 strings.
                if (!string.IsNullOrEmpty(result.Data.jwt_expires_on))
                {
                    DorriVoConstant.AccesstokenExpiry = DateTime.Parse(result.Data.jwt_expires_on, null, System.Globalization.DateTimeStyles.RoundtripKind);
                    DorriVoConstant.RefreshtokenExpiry = DateTime.Parse(result.Data.refToken_expires_on, null, System.Globalization.DateTimeStyles.RoundtripKind);
                }


                // Marks the session as an OTT login and clears the other login-type flags, the
                // forced-logout flag and the feedback flag.
                GlobalInstance.SSOLogin = false;
                GlobalInstance.NORVITROLogin = false;
                GlobalInstance.OTTLogin = true;
                GlobalInstance.ForceLogOut = false;
                GlobalInstance.ShowFeedback = false;

                CommonUtility.TrackEvent("OTP Login");
                // The profile is loaded before the login model is built, because its FullName
                // becomes the user name; a null profile gives a null name.
                await _serviceUtility.GetUserProfile();
                var loginDto = new LoginDto()
                {
                    UserName = GlobalInstance.UserProfile?.FullName,
                    Password = string.Empty,
                    ForceLogout = false,
                    LoginFlow = true,
                    RefreshRequired = false,
                }; 
                // The login message carries LoginFlow true, ForceLogout and RefreshRequired false,
                // and an empty password.
                var loginInfo = ServiceUtility.CreateLoginDTOModel(loginDto);
                MessengerInstance.Send(loginInfo);
                // The screen-view hit is recorded last and includes the phone number and the
                // address of the sign-up endpoint.
                _serviceUtility.GoogleAnalytics(DorriVo.Entities.Enums.HitType.Screenview, GAConstants.GA_SignUp, GAConstants.GA_SignupMobile, UserName, $"{DorriVo.Constant.Constants.BaseEndPoint}{DorriVo.Constant.Constants.SingUpFromPhone}", GAConstants.GA_Sign);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; unlike a failed result, this path shows the user no
                // popup.
                Logger.Instance.Error(_entityIdentification, ex, nameof(SignUpByPhoneMethod));
            }
        }
        private void BackToSignInMethod()
        {
            MessengerInstance.Send(new SignInModel());
        }
        private void BackToSignUp()
        {
            // A new SignUpViewModel carrying the entered names and phone or email is sent as the
            // message; lastName is the backing field of LastName, so the value is the same.
            var model = new SignUpViewModel(DialogService)
            {
                FirstName = FirstName,
                LastName = lastName,
                EmailOrPhone = UserName
            };
            MessengerInstance.Send(model);
        }

        private async Task RessendMailMethod()
        {
            try
            {
                var result = await _signUpService.ReSendEmail(UserName, GAConstants.GA_SignUp, GAConstants.GA_ResendEmail);
                // A null result is treated as not sent; a failed call shows the general error text.
                if (result?.Data == true)
                {
                    // The confirmation text comes from the resources; a Data value of false shows
                    // nothing either.
                    EmailSentMessage = Resources.ResendEmail;
                    IsEmailSent = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(RessendMailMethod));
                ValidationMessage = Resources.GeneralErrorMessage;
                IsValidationPopup = true;
            }
        }
        #endregion
    }
}
