/*
 * Drives the sign-up form: input properties raise change notifications, `IsChanged` gates
 * submission, and commands route to private handlers. `SignUpMethod` validates names and the
 * email-or-phone field and then branches. A 10-digit number goes to the OTT registration check and
 * OTP request. An email first goes through a domain check against the app config's `rilemails`
 * list and then to email sign-up. Navigation happens only by sending message objects through
 * `MessengerInstance`. Global app config is read throughout and loaded on demand by
 * `GetAppConfig`, and `ValidateSocialLogins` re-derives the social button visibility whenever an
 * `AppConfigRefreshed` message arrives.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Login;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using System.Linq;
using NORVITRO.Utilities;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;

namespace NORVITRO.ViewModels.Login
{
    public class SignUpViewModel : RootViewModel
    {
        #region Private Members & Services

        /// <summary>
        /// Static, so every instance tags its log entries with the same class name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = nameof(SignUpViewModel),
        };

        private readonly ISignUpService _signUpService;
        private readonly IOttService _oTTService;
        private string _emailOrPhone;
        private string _firstName;
        private string _lastName;
        private string _inviteCode;
        private bool _isOTPFieldVisible;
        private string _otp;
        private bool _isAcceptTnC;
        private string _validationMessage;
        private bool _isValidationPopup;
        private bool _isValidFirstName;
        private bool _isValidLastName;
        private bool _isFacebookLoginVisible;
        private bool _isGoogleLoginVisible;
        private readonly IServiceUtility _serviceUtility;
        private bool _isAgreed;

        #endregion Private Members & Services

        #region Public Constructors

        /// <summary>
        /// Tells the MvvmLight `SimpleIoc` container to build the view model through this
        /// constructor rather than the single-argument one.
        /// </summary>
        [PreferredConstructor]
        public SignUpViewModel(ISignUpService signUpService, IOttService oTTService, IDialogService dialogService, IServiceUtility serviceUtility) : base(dialogService)
        {
            _signUpService = signUpService;
            _oTTService = oTTService;

            // When `AppConfig` is null, the `?.` yields null and the concatenation leaves just
            // `DomainName`, so both URIs are never null here.
            TermsValueUri = GlobalInstance.DomainName + GlobalInstance.AppConfig?.tnc_url;
            PrivacyValueUri = GlobalInstance.DomainName + GlobalInstance.AppConfig?.privacy_url;
            _serviceUtility = serviceUtility;

            // registering for messages
            MessengerInstance.Register<AppConfigRefreshed>(this, ValidateSocialLogins);
        }

        /// <summary>
        /// Leaves both services and the service utility unset and registers for no messages.
        /// `SignUpWithInviteCodeViewModel` uses it only to build a message object that carries
        /// prefilled field values.
        /// </summary>
        public SignUpViewModel(IDialogService dialogService) : base(dialogService)
        {
        }

        #endregion Public Constructors

        #region Public Properties

        public string EmailOrPhone
        {
            get { return _emailOrPhone; }
            set
            {
                _emailOrPhone = value;
                RaisePropertyChanged(nameof(EmailOrPhone));
                // `IsChanged` is computed from this field, so each input it reads also raises its
                // change to refresh bindings on it.
                RaisePropertyChanged(nameof(IsChanged));
            }
        }

        public string FirstName
        {
            get { return _firstName; }
            set
            {
                _firstName = value;
                RaisePropertyChanged(nameof(FirstName));
                RaisePropertyChanged(nameof(IsChanged));
            }
        }

        public string LastName
        {
            get { return _lastName; }
            set
            {
                _lastName = value;
                RaisePropertyChanged(nameof(LastName));
                RaisePropertyChanged(nameof(IsChanged));
            }
        }

        public string InviteCode
        {
            get { return _inviteCode; }
            set
            {
                _inviteCode = value;
                RaisePropertyChanged(nameof(InviteCode));
            }
        }

        public bool IsOTPFieldVisible
        {
            get { return _isOTPFieldVisible; }
            set
            {
                _isOTPFieldVisible = value;
                RaisePropertyChanged(nameof(IsOTPFieldVisible));
            }
        }

        public string OTP
        {
            get { return _otp; }
            set
            {
                _otp = value;
                RaisePropertyChanged(nameof(OTP));
            }
        }

        public bool IsAcceptTnC
        {
            get { return _isAcceptTnC; }
            set
            {
                _isAcceptTnC = value;
                RaisePropertyChanged(nameof(IsAcceptTnC));
            }
        }

        public string ValidationMessage
        {
            get { return _validationMessage; }
            set
            {
                _validationMessage = value;
                RaisePropertyChanged(nameof(ValidationMessage));
            }
        }

        public bool IsValidationPopup
        {
            get { return _isValidationPopup; }
            set
            {
                _isValidationPopup = value;
                RaisePropertyChanged(nameof(IsValidationPopup));
            }
        }

        public bool IsValidFirstName
        {
            get { return _isValidFirstName; }
            set
            {
                _isValidFirstName = value;
                RaisePropertyChanged(nameof(IsValidFirstName));
            }
        }

        public bool IsValidLastName
        {
            get { return _isValidLastName; }
            set
            {
                _isValidLastName = value;
                RaisePropertyChanged(nameof(IsValidLastName));
            }
        }

        public bool IsFacebookLoginVisible
        {
            get { return _isFacebookLoginVisible; }
            set
            {
                _isFacebookLoginVisible = value;
                RaisePropertyChanged(nameof(IsFacebookLoginVisible));
                // Both derived properties depend on this flag, so they are re-announced together
                // with it.
                RaisePropertyChanged(nameof(IsSocialLoginsVisible));
                RaisePropertyChanged(nameof(ColumnSpan));
            }
        }

        public bool IsGoogleLoginVisible
        {
            get { return _isGoogleLoginVisible; }
            set
            {
                _isGoogleLoginVisible = value;
                RaisePropertyChanged(nameof(IsGoogleLoginVisible));
                RaisePropertyChanged(nameof(IsSocialLoginsVisible));
                RaisePropertyChanged(nameof(ColumnSpan));
            }
        }

        /// <summary>
        /// True when at least one social provider is enabled; both setters above raise this.
        /// </summary>
        public bool IsSocialLoginsVisible
        {
            get
            {
                return IsGoogleLoginVisible || IsFacebookLoginVisible;
            }
        }

        /// <summary>
        /// String span for the layout: `"2"` when no social login is shown, so the remaining
        /// content can take both columns, and `"1"` otherwise.
        /// </summary>
        public string ColumnSpan
        {
            get
            {
                return IsSocialLoginsVisible == false ? "2" : "1";
            }
        }

        public bool IsAgreed
        {
            get { return _isAgreed; }
            set
            {
                _isAgreed = value;
                RaisePropertyChanged(nameof(IsAgreed));
                RaisePropertyChanged(nameof(IsChanged));
            }
        }

        public string TermsValueUri { get; set; }

        public string PrivacyValueUri { get; set; }

        /// <summary>
        /// True only when both names are non-blank, the names are not both all digits, the
        /// email-or-phone field is non-blank, and the terms are agreed. For example, "123" and
        /// "456" give false, while "123" and "Ann" give true. Formats are not checked here;
        /// `SignUpMethod` does that.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                if (string.IsNullOrWhiteSpace(FirstName))
                    return false;
                if (string.IsNullOrWhiteSpace(LastName))
                    return false;
                if (FirstName.All(char.IsDigit) && LastName.All(char.IsDigit))
                    return false;
                if (string.IsNullOrWhiteSpace(EmailOrPhone))
                    return false;
                if (!IsAgreed)
                    return false;
                return true;
            }

        }

        #endregion Public Properties

        #region Public Commands

        /// <summary>
        /// Each getter access creates a new `RelayCommand`, so no command state is kept between
        /// reads.
        /// </summary>
        public ICommand BackToPreLoginCommand
        {
            get
            {
                return new RelayCommand(() => BackToPreLogin());
            }
        }

        public ICommand OpenSignInPageCommand
        {
            get
            {
                return new RelayCommand(() => OpenSignInPage());
            }
        }

        public ICommand LoginWithCompanyDomainCommand
        {
            get
            {
                return new RelayCommand(() => LoginWithCompanyDomain());
            }
        }

        public ICommand TermsAndConditionsCommand
        {
            get
            {
                return new RelayCommand(async () => await TermsAndConditions());
            }
        }

        public ICommand PrivacyPolicyCommand
        {
            get
            {
                return new RelayCommand(async () => await PrivacyPolicy());
            }
        }

        public ICommand SignUpComamnd
        {
            get
            {
                return new RelayCommand(async () => await SignUpMethod());
            }
        }

        /// <summary>
        /// Uses the WPF `RelayCommand` variant, whose `CanExecute` is requeried through
        /// `CommandManager`, so the button enablement follows `CanExecuteWithInternetCommand`
        /// without manual `RaiseCanExecuteChanged` calls.
        /// </summary>
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand GoogleSignInCommand
        {
            get
            {
                return new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() => GoogleSignInMethod(), () => CanExecuteWithInternetCommand());
            }
        }

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand FacebookSignInCommand
        {
            get
            {
                return new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() => FacebookSignInMethod(), () => CanExecuteWithInternetCommand());
            }
        }

        #endregion Public Commands

        #region Private Methods

        /// <summary>
        /// Clears every validation flag and message before sending `PreLoginModel`, so no error
        /// state remains on this instance.
        /// </summary>
        private void BackToPreLogin()
        {
            ValidationMessage = string.Empty;
            IsValidationPopup = false;
            IsValidFirstName = false;
            IsValidLastName = false;
            var preLoginModel = new PreLoginModel();
            MessengerInstance.Send(preLoginModel);
        }

        /// <summary>
        /// Entry point of the sign-up command. Any exception is reported as a failed email sign-up
        /// to analytics and logged, and the loader is hidden in `finally`, including on the early
        /// returns.
        /// </summary>
        private async Task SignUpMethod()
        {
            try
            {
                // Checked before the loader is shown, so an offline attempt returns without
                // touching any UI state.
                if (!IsConnectedToInternet())
                    return;

                LoaderVisibility = true;
                IsValidFirstName = false;
                IsValidLastName = false;
                IsValidationPopup = false;
                // Built before validation, so the trimmed names and untrimmed user name are
                // captured once and passed to whichever branch runs.
                SignUpVerificationViewModel signUpModel = GetSignUpModel();

                if (!ValidateUserName())
                    return;
                else if (CheckValidEmailFormat())
                {
                    ValidationMessage = Resources.InvalidSignUp;
                    IsValidationPopup = true;
                }
                else if (EmailOrPhone.Trim().All(char.IsDigit) && EmailOrPhone.Trim().Length == 10)
                    await CheckOTTValidUserLogin(signUpModel);
                else if (CustomValidation.IsValidEmailFormat(EmailOrPhone.Trim()))
                    await CheckValidEmailLogin(signUpModel);
            }
            catch (Exception ex)
            {
                // Every exception in this flow is tracked under the email sign-up label, whichever
                // branch threw.
                _serviceUtility.TrackGAEvent(GAConstants.GA_SignUp, GAConstants.GA_SignupEmail, GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_SignUp, GAConstants.GA_SignupEmail, ex, null, nameof(SignUpMethod));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Phone path. An already registered number triggers a notice and then the mobile login OTP
        /// flow. Otherwise an OTP is requested only while the OTP field is hidden; when it is
        /// visible, nothing happens.
        /// </summary>
        private async Task CheckOTTValidUserLogin(SignUpVerificationViewModel signUpModel)
        {
            UserValidationModel request = new UserValidationModel
            {
                phoneNo = EmailOrPhone,
            };
            // The request carries the untrimmed field value as `phoneNo`.
            var isValidOtt = await _oTTService.IsOTTValidUser(request);
            if (isValidOtt.Data != null && isValidOtt.Data.isOTT)
            {
                await DialogService.ShowOkDialog(Resources.AlreadyRegisteredUserMsg, Resources.strSignUp, true);
                await MobileLoginMethod();
            }
            else if (!IsOTPFieldVisible)
            {
                // The invite code goes with this OTP request, unlike the one in
                // `MobileLoginMethod`. On success the verification model is marked as a phone
                // sign-up and forwarded; on failure `ParseResult` handles the response with the
                // dialog service.
                var response = await _oTTService.GetOTP(EmailOrPhone, InviteCode, GAConstants.GA_SignUp, GAConstants.GA_SignInwithMobile);
                signUpModel.IsSignUpByEmail = false;
                signUpModel.IsSignUpByPhone = true;
                if (response.Data)
                    SignUpVerificationMethod(signUpModel);
                else
                    await _serviceUtility.ParseResult(response, DialogService);
            }
        }

        /// <summary>
        /// Email path. Makes sure app config is loaded, then checks whether the address's domain is
        /// in `rilemails`. A match clears the token, sends `SignInModel`, and shows the
        /// `SamlLoginToast` notice instead of signing up.
        /// </summary>
        private async Task CheckValidEmailLogin(SignUpVerificationViewModel signUpModel)
        {
            await GetAppConfig();
            var isSolleraEmail = GlobalInstance.AppConfig?.rilemails?.Contains(EmailOrPhone.Trim().ToLower().Substring(EmailOrPhone.Trim().IndexOf("@") + 1)) == true;
            if (isSolleraEmail)
            {
                GlobalVariables.Instance.ResetToken();
                MessengerInstance.Send(new SignInModel());
                await DialogService.ShowOkDialog(Resources.SamlLoginToast, Resources.strSignUp, true);
            }
            else
            {
                await ValidateOTTUser(signUpModel);

            }
        }

        /// <summary>
        /// Builds the sign-up request with trimmed names and email plus the invite code, then
        /// checks whether the email is already registered. If it is, the user is sent to email
        /// login with the address prefilled.
        /// </summary>
        private async Task ValidateOTTUser(SignUpVerificationViewModel signUpModel)
        {
            SignupModel request = new SignupModel
            {
                emailId = !string.IsNullOrEmpty(EmailOrPhone) ? EmailOrPhone.Trim() : EmailOrPhone,
                lname = !string.IsNullOrEmpty(LastName) ? LastName.Trim() : LastName,
                name = !string.IsNullOrEmpty(FirstName) ? FirstName.Trim() : FirstName,
                code = InviteCode
            };
            UserValidationModel user = new UserValidationModel
            {
                email = EmailOrPhone
            };
            // Unlike the phone path, `Data` is read without a null check.
            var isValidOtt = await _oTTService.IsOTTValidUser(user);
            if (isValidOtt.Data.isOTT)
            {
                await DialogService.ShowOkDialog(Resources.AlreadyRegisteredUserMsg, Resources.strSignUp, true);
                MessengerInstance.Send(new EmailLoginModel { userName = EmailOrPhone });
            }
            else
            {
                // A false `Data` shows the service's message in the validation popup. A true
                // `Data` marks the model as an email sign-up and forwards it for verification.
                var response = await _signUpService.EmailSignup(request, GAConstants.GA_SignUp, GAConstants.GA_SignupEmail);
                if (!response.Data)
                {
                    ValidationMessage = response.Message;
                    IsValidationPopup = true;
                }
                else
                {
                    signUpModel.IsSignUpByEmail = true;
                    signUpModel.IsSignUpByPhone = false;
                    SignUpVerificationMethod(signUpModel);
                }
            }
        }

        private bool CheckValidEmailFormat()
        {
            return !CustomValidation.IsValidEmailFormat(EmailOrPhone.Trim()) && !EmailOrPhone.Trim().All(char.IsDigit)
                   || EmailOrPhone.Trim().All(char.IsDigit) && !(EmailOrPhone.Trim().Length == 10);
        }

        /// <summary>
        /// Checks in a fixed order and stops at the first failure. Each failure sets
        /// `ValidationMessage` and flags the offending field: blank first name, blank last name,
        /// then any non-letter-or-digit character in the first name, then in the last name. For
        /// example, "Ann-Marie" fails on the hyphen.
        /// </summary>
        private bool ValidateUserName()
        {
            if (string.IsNullOrWhiteSpace(FirstName))
            {
                ValidationMessage = Resources.EmptyFirstName;
                IsValidFirstName = true;
                return false;
            }
            else if(string.IsNullOrWhiteSpace(LastName))
            {
                ValidationMessage = Resources.EmptyLastName;
                IsValidLastName = true;
                return false;
            }
            else if (!string.IsNullOrEmpty(FirstName))
            {
                // Checked on the untrimmed value, so a leading or trailing space also counts as a
                // special character.
                if (!FirstName.All(x => char.IsLetterOrDigit(x)))
                {
                    ValidationMessage = Resources.SpcChrCheckMsg;
                    IsValidFirstName = true;
                    return false;
                }
            }
            if (!string.IsNullOrEmpty(LastName))
            {
                if (!LastName.All(x => char.IsLetterOrDigit(x)))
                {
                    ValidationMessage = Resources.SpcChrCheckMsg;
                    IsValidLastName = true;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// `UserName` keeps the raw field text, while the names are trimmed. The dialog service is
        /// shared with the new model.
        /// </summary>
        private SignUpVerificationViewModel GetSignUpModel()
        {
            return new SignUpVerificationViewModel(DialogService)
            {
                UserName = EmailOrPhone,
                LastName = !string.IsNullOrEmpty(LastName) ? LastName.Trim() : LastName,
                FirstName = !string.IsNullOrEmpty(FirstName) ? FirstName.Trim() : FirstName
            };
        }

        private void SignUpVerificationMethod(SignUpVerificationViewModel model)
        {
            MessengerInstance.Send(model);
        }

        /// <summary>
        /// Reached only for an already registered phone number. It switches the global REST and
        /// socket endpoints to the cloud addresses before requesting an OTP without an invite code.
        /// </summary>
        private async Task MobileLoginMethod()
        {
        
            Constants.BaseEndPoint = AppConfigSettings.CloudApiAddress;
            Constants.WSEndPoint = AppConfigSettings.CloudwsSocketAddress;
            var response = await _oTTService.GetOTP(EmailOrPhone, null, GAConstants.GA_SignUp, GAConstants.GA_SignupMobile);
            // Login navigation happens only when `ParseResult` reports success for the OTP
            // response.
            if (await _serviceUtility.ParseResult(response, DialogService))
                MessengerInstance.Send(new MobileLoginModel { userName = EmailOrPhone });
        }

        private void OpenSignInPage()
        {
            MessengerInstance.Send(new SignInModel());
        }

        private void LoginWithCompanyDomain()
        {
            MessengerInstance.Send(new SignInModel
            {
                IsCompanyLogin = true
            });
        }

        /// <summary>
        /// Loads app config if missing, then opens the localized terms page in the default handler.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        private async Task TermsAndConditions()
        {
            try
            {
                await GetAppConfig();
                // Keeps the two-letter language prefix, so "en-US" becomes "en". A culture string
                // shorter than two characters throws here and is logged.
                var locale = GlobalInstance.UiCulture.Substring(0, 2);
                // `?lan=xx` is appended to the template before formatting, so the template's `{0}`
                // placeholder receives `HostName`.
                var urlToLoad = string.Format(AppConfigSettings.TermsValue + "?lan=" + locale, AppConfigSettings.HostName);
                Process.Start(urlToLoad);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(TermsAndConditions));
            }
        }

        /// <summary>
        /// Fetches config only when none is cached globally; otherwise the existing one is reused.
        /// </summary>
        private async Task GetAppConfig()
        {
            if (GlobalInstance.AppConfig == null)
            {
                // Get App Config
                await _serviceUtility.GetAppConfig();
            }
        }

        private async Task PrivacyPolicy()
        {
            try
            {
                await GetAppConfig();
                var locale = GlobalInstance.UiCulture.Substring(0, 2);
                var urlToLoad = string.Format(AppConfigSettings.PolicyValue + "?lan=" + locale, AppConfigSettings.HostName);
                Process.Start(urlToLoad);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(PrivacyPolicy));
            }
        }

        /// <summary>
        /// Fills the SSO link template with the host and "google" and opens it only if it parses as
        /// an absolute http or https URI. Analytics records success after opening, and failure on a
        /// rejected URI or any exception.
        /// </summary>
        private void GoogleSignInMethod()
        {
            try
            {
                string urlToLoad= string.Format(AppConfigSettings.SSOLoginLink, AppConfigSettings.HostName,"google");
                if(Uri.TryCreate(urlToLoad, UriKind.Absolute, out Uri uriResult)
               && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(urlToLoad);
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_GoogleSignIn, GAConstants.GA_Success);
                }
                else
                {
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_GoogleSignIn, GAConstants.GA_Failure);
                }
            }
            catch (Exception ex)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_GoogleSignIn, GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, ex, nameof(GoogleSignInMethod));
            }

        }

        /// <summary>
        /// Same flow as `GoogleSignInMethod`, with "facebook" as the provider and its own analytics
        /// label.
        /// </summary>
        private void FacebookSignInMethod()
        {
            try
            {
                string urlToLoad = string.Format(AppConfigSettings.SSOLoginLink, AppConfigSettings.HostName, "facebook");
                if (Uri.TryCreate(urlToLoad, UriKind.Absolute, out Uri uriResult)
               && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(urlToLoad);
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_FacebookSignIn, GAConstants.GA_Success);
                }
                else
                {
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_FacebookSignIn, GAConstants.GA_Failure);
                }
            }
            catch (Exception ex)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_FacebookSignIn, GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, ex, nameof(FacebookSignInMethod));
            }

        }
        /// <summary>
        /// Handler for `AppConfigRefreshed`. The parameter is unused and defaults to null, so it
        /// can also be called directly. With no config, both buttons are hidden, and each
        /// assignment re-raises `IsSocialLoginsVisible` and `ColumnSpan`.
        /// </summary>
        public void ValidateSocialLogins(AppConfigRefreshed appConfigRefreshed = null)
        {
            IsFacebookLoginVisible = GlobalInstance.AppConfig != null && GlobalInstance.AppConfig.show_facebook_login;
            IsGoogleLoginVisible = GlobalInstance.AppConfig != null && GlobalInstance.AppConfig.show_google_login;
        }
        #endregion Private Methods
    }
}
