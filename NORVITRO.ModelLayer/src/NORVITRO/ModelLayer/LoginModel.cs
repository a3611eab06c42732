/*
 * Runs sign-in and sign-out: it validates an email or ten-digit mobile number, chooses between
 * SAML/SSO, email-password and OTP login, and reports the next step by sending typed messages
 * through the MvvmLight Messenger. Login is the entry point for a typed identifier. It sends email
 * addresses to a SAML check and, if that fails, to an account lookup, and sends phone numbers to
 * an account lookup followed by an OTP request. SAMLLogin, GetOTPMethod and EmailLogin each set
 * the static Constants.BaseEndPoint and WSEndPoint before their service call, so the API chosen
 * last stays in force for later calls. EmailLogin and MobileLogin share ConfirmAndSwitch for HTTP
 * 429 and then load the user profile before sending the post-login message.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Linq;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Ui.Login;
using NORVITRO.Services;
using GalaSoft.MvvmLight.Messaging;
using System.Threading.Tasks;
using DorriVo.Common.Properties;
using DorriVo.Entities.ResponseModels;

namespace NORVITRO.ModelLayer
{
    public class LoginModel : BaseModel, ILoginModel
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "LoginModel" };
        /// <summary>
        /// HTTP 429 as an HttpStatusCode value; sign-in and OTP responses with this status are not
        /// returned as plain failures but go to ConfirmAndSwitch.
        /// </summary>
        private const HttpStatusCode TooManyRequests = (HttpStatusCode)429;
        private readonly IDialogService _dialogService;
        readonly IAuthService _authService;
        readonly IConfigService _configService;
        readonly IOttService _oTTService;
        readonly IServiceUtility _serviceUtilities;

        public LoginModel(IAuthService authService, IConfigService configService, IOttService oTTService, IDialogService dialogService, IServiceUtility serviceUtilities)
        {
            _authService = authService;
            _configService = configService;
            _oTTService = oTTService;
            _dialogService = dialogService;
            _serviceUtilities = serviceUtilities;
        }

        /// <summary>
        /// Builds the SSO URL from SSOLoginLink with HostName and the provider "google", and passes
        /// it to Process.Start only if it parses as an absolute http or https URI. The success
        /// event is tracked whenever no exception is thrown, including when the URL is rejected and
        /// nothing opens.
        /// </summary>
        public void SignInGoogleMail()
        {
            try
            {
                var targetUrl = string.Format(AppConfigSettings.SSOLoginLink, AppConfigSettings.HostName, "google");
                if (Uri.TryCreate(targetUrl, UriKind.Absolute, out var uri)
                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(targetUrl);
                }

                _serviceUtilities.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_GoogleSignIn, GAConstants.GA_Success);
            }
            catch (Exception ex)
            {
                _serviceUtilities.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_GoogleSignIn, GAConstants.GA_Failure);
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), "SignInGoogleMail");
            }
        }

        /// <summary>
        /// Same flow as SignInGoogleMail, using the provider "facebook" and the Facebook analytics
        /// action.
        /// </summary>
        public void SignInFacebook()
        {
            try
            {
                var targetUrl = string.Format(AppConfigSettings.SSOLoginLink, AppConfigSettings.HostName, "facebook");
                if (Uri.TryCreate(targetUrl, UriKind.Absolute, out var uri)
                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(targetUrl);
                }

                _serviceUtilities.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_SigninwithFacebook, GAConstants.GA_Success);
            }
            catch (Exception ex)
            {
                _serviceUtilities.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_SigninwithFacebook, GAConstants.GA_Failure);
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), "SignInFacebook");
            }
        }

        /// <summary>
        /// Points the static endpoints at the primary API, asks the auth service whether endPoint
        /// accepts a SAML login, and returns its Data flag. solleraLogin makes a successful call
        /// also send a SamlViewDto carrying GlobalInstance.Saml.authUrl. Any exception is logged
        /// and yields false, which ValidateUserEmail treats as a signal to fall back to an account
        /// lookup.
        /// </summary>
        public async Task<bool> SAMLLogin(string endPoint, string eventCategory, string eventAction, string email = null, bool solleraLogin = false)
        {
            try
            {
                Constants.BaseEndPoint = AppConfigSettings.ApiAddress;
                Constants.WSEndPoint = AppConfigSettings.WsSocketAddress;
                var response = await _authService.SamlLoginAsync(endPoint, eventCategory, eventAction, email);
                response.DialogModel = new DialogModel { Title = Resources.LoginHeaderLabel };
                if (!response.HasError && solleraLogin)
                {
                    var samlViewDto = new SamlViewDto { SourceURL = GlobalInstance.Saml.authUrl };
                    Messenger.Default.Send(samlViewDto);
                }
                return response.Data;
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, e, methodName: "SAMLLogin");
            }
            return false;
        }

        /// <summary>
        /// Returns the message of the last check that matches, or an empty string when none match,
        /// because later checks overwrite earlier ones. The last condition parses as (not an email
        /// and not all digits) or (all digits and shorter than 10): "12345" meets the second part,
        /// while "9876543210" meets neither. An empty trimmed name also meets the second part,
        /// because All is true on an empty sequence and a length of 0 is below 10.
        /// </summary>
        public string Validation(string userName)
        {
            var error = string.Empty;
            if (CustomValidation.IsValidwhitespaceFormat(userName))
            {
                error = Resources.EmailwhitespaceErrorMsg;
            }

            if (CustomValidation.IsEmpty(userName.Trim()))
            {
                error = Resources.LoginEmailAdressEmptyMsg;
            }

            if (!CustomValidation.IsValidEmailFormat(userName.Trim()) &&
                !userName.Trim().All(char.IsDigit) ||
                (userName.Trim().All(char.IsDigit) && userName.Trim().Length < 10))
            {
                error = Resources.strIncorrectEmailIdOrMobileNoTxt;
            }

            return error;
        }

        /// <summary>
        /// Returns the empty-number message first. It then returns the wrong-number message for any
        /// non-digit character or fewer than 10 trimmed digits, and otherwise returns an empty
        /// string. For example, "98765" gives the wrong-number message, while eleven digits pass
        /// this check.
        /// </summary>
        public string MobileValidation(string mobileNo)
        {
            if (CustomValidation.IsEmpty(mobileNo))
            {
                return Resources.LoginPhoneEmptyMsg;
            }
            else if (!mobileNo.Trim().All(char.IsDigit) || mobileNo.Trim().Length < 10)
            {
                return Resources.LoginPhoneWrongMsg;
            }

            return string.Empty;
        }

        /// <summary>
        /// Sends a trimmed valid email to ValidateUserEmail, loading the app config first if none
        /// is held yet, and sends exactly ten digits to the phone lookup. Any other input,
        /// including digit strings of other lengths, returns an empty string without a service
        /// call. The result is an error message to show, or empty when the flow went on through a
        /// message or a browser launch.
        /// </summary>
        public async Task<string> Login(string userName)
        {
            if (CustomValidation.IsValidEmailFormat(userName.Trim()))
            {
                if (BaseGlobalVariables.Instance.AppConfig == null)
                {
                    await _serviceUtilities.GetAppConfig(false, true, false);
                }
                return await ValidateUserEmail(userName);
            }
            else if (userName.Trim().All(char.IsDigit) && userName.Trim().Length == 10)
            {
                return await AccountWithPhoneNumberExists(userName);
            }
            return string.Empty;
        }

        private async Task<string> ValidateUserEmail(string userName)
        {
            // The '@' index is found on the trimmed name, the same one the domain is cut from.
            var domainName = userName.Trim().ToLower().Substring(userName.Trim().IndexOf("@", StringComparison.Ordinal) + 1);
            var samlEnabled = ServiceUtility.ValidateUserEmail(userName);
            var endPoint = samlEnabled ? Constants.SolleraSaml : string.Format(Constants.OtherSaml, domainName);
            if (await SAMLLogin(endPoint, GAConstants.GA_Sign, GAConstants.GA_CompanyDomain, samlEnabled ? userName.Trim().ToLower() : string.Empty, samlEnabled))
            {
                if (!samlEnabled)
                {
                    SSOLogin(domainName);
                }
            }
            else
            {
                return await AccountWithEmailExists(userName);
            }
            return string.Empty;
        }

        /// <summary>
        /// Asks the OTT service about the email. If the status is OK or the account is marked
        /// isOTT, it sends an EmailLoginModel with the untrimmed name and returns empty. A 404
        /// returns the server message or the general error. Any other status returns empty with
        /// nothing sent.
        /// </summary>
        private async Task<string> AccountWithEmailExists(string userName)
        {
            var response = await ExistingUserCheck(userName, true);
            // isOTT is read only when the status is not OK, since || stops at its first true
            // operand.
            if (response.StatusCode == HttpStatusCode.OK || response.Data.isOTT)
            {
                var emailLoginObject = new EmailLoginModel { userName = userName };
                Messenger.Default.Send(emailLoginObject);
            }
            else if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return response.Message ?? Resources.GeneralErrorMsg;
            }

            return string.Empty;
        }

        /// <summary>
        /// Makes the same decision as AccountWithEmailExists, but for a phone number. A found
        /// account goes straight to an OTP request with isValid false, so the number is validated
        /// again and the OTP result is parsed before any MobileLoginModel message is sent.
        /// </summary>
        private async Task<string> AccountWithPhoneNumberExists(string userName)
        {
            var response = await ExistingUserCheck(userName);
            if (response.StatusCode == HttpStatusCode.OK || response.Data.isOTT)
            {
                return await GetOTPMethod(userName, false);
            }
            else if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return response.Message ?? Resources.GeneralErrorMsg;
            }

            return string.Empty;
        }

        /// <summary>
        /// Requests an OTP for mobileNo from the cloud API and returns an error message or an empty
        /// string. With isValid false, the number is validated first, and after a successful
        /// request ParseResult decides whether a MobileLoginModel is sent. With isValid true, both
        /// steps are skipped and no message is sent, only the screen-view hit. Any exception
        /// returns the general error.
        /// </summary>
        public async Task<string> GetOTPMethod(string mobileNo, bool isValid)
        {
            try
            {
                var error = string.Empty;
                if (!isValid)
                {
                    error = MobileValidation(mobileNo);
                    if (!string.IsNullOrEmpty(error))
                    {
                        return error;
                    }
                }

                // Switches the static endpoints to the cloud API, where they stay until another
                // login step changes them; the analytics URL below is built from this
                // BaseEndPoint.
                Constants.BaseEndPoint = AppConfigSettings.CloudApiAddress;
                Constants.WSEndPoint = AppConfigSettings.CloudwsSocketAddress;
                var response = await _oTTService.GetOTP(mobileNo, null, GAConstants.GA_Sign, GAConstants.GA_OTPSent);
                if (response.HasError)
                {
                    error = response.Message;
                    return error;
                }
                var isParsed = !isValid;
                if (isParsed)
                {
                    isParsed = await _serviceUtilities.ParseResult(response, _dialogService, false);
                }

                if (isParsed)
                {
                    var mobileObject = new MobileLoginModel();
                    mobileObject.userName = mobileNo;
                    Messenger.Default.Send(mobileObject);
                }

                _serviceUtilities.GoogleAnalytics(HitType.Screenview, GAConstants.GA_Sign, GAConstants.GA_SignInwithMobile, mobileNo, Constants.BaseEndPoint + Constants.VerifyOtp, GAConstants.GA_Sign);
                return error;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Sign, GAConstants.GA_OTPSent, ex, methodName: "GetOTPMethod");
                return Resources.GeneralErrorMsg;
            }
        }

        /// <summary>
        /// Password sign-in for an email address; a blank password returns its message without any
        /// call. The trimmed name and password go through CreateLoginDTOModel and SignInAsync.
        /// Success or 429 continues, and other errors return the server message. After plain
        /// success or a confirmed switch, the login flags are cleared, the profile is loaded and
        /// SendNotification picks the next message. A declined switch returns empty with the flags
        /// and profile untouched.
        /// </summary>
        public async Task<string> EmailLogin(string userName, string password)
        {
            if (string.IsNullOrWhiteSpace(password))
            {
                return Resources.LoginPasswordEmptyMsg;
            }

            // An empty region or "sollera" selects the primary API; any other region selects the cloud
            // API for this and later calls.
            var region = (await _configService.GetProfileConfig(userName)).Data;
            var isDorrivoUrl = string.IsNullOrEmpty(region) || region == "sollera";
            Constants.BaseEndPoint = isDorrivoUrl ? AppConfigSettings.ApiAddress : AppConfigSettings.CloudApiAddress;
            Constants.WSEndPoint = isDorrivoUrl ? AppConfigSettings.WsSocketAddress : AppConfigSettings.CloudwsSocketAddress;
            var model = new LoginDto
            {
                UserName = userName.Trim(),
                Password = password.Trim(),
                ForceLogout = false,
                LoginFlow = true,
                RefreshRequired = false
            };
            var loginDto = ServiceUtility.CreateLoginDTOModel(model);
            var response = await _authService.SignInAsync(loginDto, GAConstants.GA_Sign, GAConstants.GA_SignInwithEmail);
            if (!response.HasError || response.StatusCode == TooManyRequests)
            {
                if (!await ConfirmAndSwitch(response))
                {
                    return string.Empty;
                }
                // The session-type flags are set before the profile load; MobileLogin sets the
                // same flags, except that OTTLogin is true there.
                GlobalInstance.SSOLogin = false;
                GlobalInstance.NORVITROLogin = false;
                GlobalInstance.OTTLogin = false;
                GlobalInstance.ForceLogOut = false;
                GlobalInstance.ShowFeedback = false;
                // GetUserProfile must finish before SendNotification, which reads
                // GlobalInstance.UserProfile.
                await _serviceUtilities.GetUserProfile();
                SendNotification(loginDto);
            }
            else
                return response.Message;

            return string.Empty;
        }

        /// <summary>
        /// Sends FirstChangePasswordModel(false) when the loaded profile says the password has not
        /// been changed since login, and otherwise sends the LoginDto itself. UserProfile must be
        /// non-null when this runs.
        /// </summary>
        void SendNotification(LoginDto loginDto)
        {
            if (!GlobalInstance.UserProfile.hasPasswordChangedAfterLogin)
            {
                Messenger.Default.Send(new FirstChangePasswordModel(false));
            }
            else
            {
                Messenger.Default.Send(loginDto);
            }
        }

        /// <summary>
        /// Returns true for any result that is not an error with status 429, so successful
        /// responses pass straight through. For a 429 error it shows the server message, or the
        /// multi-device default when that message is empty, in a Yes/No dialog. Any answer but Yes
        /// returns false; Yes calls Switch with the result's token and then returns true.
        /// </summary>
        async Task<bool> ConfirmAndSwitch<T>(Services.Models.ServiceResult<T> serviceResult)
        {
            if (serviceResult.HasError && serviceResult.StatusCode == TooManyRequests)
            {
                var message = string.IsNullOrEmpty(serviceResult.Message) ? Resources.MultiDeviceMaxLoginError : serviceResult.Message;
                var result = await _dialogService.ShowDialogYesNo(message, Resources.LoginHeaderLabel, Resources.strCancelLabel, Resources.StrSignhere, false);
                if (result != DialogResult.Yes)
                {
                    return false;
                }

                await _authService.Switch(serviceResult.Token, GAConstants.GA_Sign, GAConstants.GA_SignInwithEmail);
            }

            return true;
        }

        /// <summary>
        /// OTP sign-in. An OTP that is null, empty or shorter than six characters is rejected
        /// before any call. A successful or 429 verification goes through ConfirmAndSwitch, then
        /// stores the returned tokens, marks an OTT login, loads the profile and sends a LoginDto
        /// built from the profile's full name with an empty password. A failure returns the
        /// try-later message when the server message equals Constants.TooManyAttempts, and
        /// otherwise the invalid-OTP message.
        /// </summary>
        public async Task<string> MobileLogin(string mobileNo, string otp)
        {
            if (string.IsNullOrEmpty(otp) || otp.Length < 6)
            {
                return Resources.strPleaseEnter6DigitsOTPTxt;
            }

            var verifyOtp = await _oTTService.VerifyOTP(mobileNo, otp, false, null, GAConstants.GA_Sign, GAConstants.GA_VerifyOTP);
            if (!verifyOtp.HasError || verifyOtp.StatusCode == TooManyRequests)
            {
                if (!await ConfirmAndSwitch(verifyOtp))
                {
                    return string.Empty;
                }

                VerifyOtpdata(verifyOtp?.Data);
                GlobalInstance.SSOLogin = false;
                GlobalInstance.NORVITROLogin = false;
                GlobalInstance.OTTLogin = true;
                GlobalInstance.ForceLogOut = false;
                GlobalInstance.ShowFeedback = false;
                await _serviceUtilities.GetUserProfile();
                var loginDto = ServiceUtility.CreateLoginDTOModel(new LoginDto() { UserName = GlobalInstance.UserProfile?.FullName, Password = string.Empty, ForceLogout = false, LoginFlow = true, RefreshRequired = false });
                Messenger.Default.Send(loginDto);
            }
            else
                return verifyOtp.Message == Constants.TooManyAttempts ? Resources.TryLaterMsg : Resources.StrInvalidOTP;

            return string.Empty;
        }

        /// <summary>
        /// Copies the JWT and refresh token into DorriVoConstant, using empty strings for missing
        /// ones; a null argument leaves everything unchanged. Both expiry times are parsed only
        /// when the JWT expiry is present. RoundtripKind keeps the kind written in the text, so a
        /// value ending in "Z" becomes a UTC DateTime.
        /// </summary>
        void VerifyOtpdata(LoginResponseNodeModel verifyOtp)
        {
            if (verifyOtp != null)
            {
                DorriVoConstant.Accesstoken = verifyOtp?.jwt ?? string.Empty;
                DorriVoConstant.Refreshtoken = verifyOtp?.refToken ?? string.Empty;
                if (!string.IsNullOrEmpty(verifyOtp?.jwt_expires_on))
                {
                    DorriVoConstant.AccesstokenExpiry = DateTime.Parse(verifyOtp?.jwt_expires_on, null, System.Globalization.DateTimeStyles.RoundtripKind);
                    DorriVoConstant.RefreshtokenExpiry = DateTime.Parse(verifyOtp?.refToken_expires_on, null, System.Globalization.DateTimeStyles.RoundtripKind);
                }
            }
        }

        /// <summary>
        /// Signs out on the server, tracks the event, resets local values, sets UserLogOut and
        /// shows a success dialog. SSOLogin and FreshLogin are read before ResetValues so the final
        /// branch uses the values of the session being closed. Only a fresh SSO session relaunches
        /// the app; any other recenters the main window and sends a reset PreLoginModel. Exceptions
        /// are logged, and the steps after the failing one do not run.
        /// </summary>
        public async Task LogOutAsync()
        {
            try
            {
                await _authService.SignOutAsync(GAConstants.GA_Signout, GAConstants.GA_Signout);
                _serviceUtilities.TrackGAEvent(GAConstants.GA_Settings, GAConstants.GA_Signout, GAConstants.GA_Signout);
                var isSSoLogin = GlobalInstance.SSOLogin;
                var isFreshLogin = GlobalInstance.FreshLogin;
                await _serviceUtilities.ResetValues();
                GlobalInstance.UserLogOut = true;
                await _dialogService.ShowOkWithSuccessImgDialog(Resources.LogoutSuccessfullyLabel, Resources.LogoutHeaderLabel);
                if (isFreshLogin && isSSoLogin)
                {
                    ServiceUtility.ReLaunchApp(true);
                }
                else
                {
                    _serviceUtilities.CenterMainWindow();
                    Messenger.Default.Send(new PreLoginModel { IsReset = true });
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Signout, GAConstants.GA_Signout, ex, methodName: "LogOutAsync");
            }
        }

        /// <summary>
        /// Opens the SSO URL for providerName, which is the email domain from ValidateUserEmail,
        /// under the same absolute http/https check as the provider buttons.
        /// </summary>
        void SSOLogin(string providerName)
        {
            var targetUrl = string.Format(AppConfigSettings.SSOLoginLink, AppConfigSettings.HostName, providerName);
            if (Uri.TryCreate(targetUrl, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(targetUrl);
            }
        }

        /// <summary>
        /// Asks the OTT service whether a user exists, filling only email or only phoneNo depending
        /// on isEmail.
        /// </summary>
        private async Task<Services.Models.ServiceResult<OttUserCheckResponseModel>> ExistingUserCheck(string value, bool isEmail = false)
        {
            var validationModel = new UserValidationModel();
            if (isEmail) validationModel.email = value;
            else validationModel.phoneNo = value;
            return await _oTTService.IsOTTValidUser(validationModel);
        }
    }
}
