/*
 * Backs the sign-in screen. It holds the username entry with a live validity flag, the login call
 * through ILoginModel, the company domain search and login panels, the social login buttons and an
 * environment context menu. Setters raise change notifications, and several cascade: UserName
 * recomputes IsChanged, DomainName and DomainEmail set IsDomainChanged, the social flags refresh
 * IsSocialLoginsVisible and ColumnSpan, and showing the short toast hides the long one. Navigation
 * commands send a message object through MessengerInstance instead of changing views here. The
 * constructor subscribes to AppConfigRefreshed and builds the environment menu, checking the entry
 * for the current environment.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using DorriVo.Common;
using DorriVo.Common.Properties;
using Entities = DorriVo.Entities;
using DorriVo.Constant;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Login;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using NORVITRO.ViewModels.Login;

namespace NORVITRO.ViewModels
{
    public class LoginViewModel : RootViewModel
    {
        #region Private Properties
        private readonly ILoginModel _loginModelLayer;
        private readonly IEnvironmentSwitchModel _environmentSwitchModel;
        /// <summary>
        /// Holds a visibility value as a string, starting from the hidden constant.
        /// </summary>
        private string _passwordVisibility = Constants.VisibilityHidden;
        private string _domainName;
        private string _domainEmail;
        private bool _isFacebookLoginVisible;
        private bool _isGoogleLoginVisible;
        /// <summary>
        /// Enabled by default; within this class only this initializer sets it.
        /// </summary>
        private bool _isSignupFlowEnabled = true;
        private bool _isCompanyDomainSearchVisible;
        private bool _isCompanyDomainLoginVisible;
        private bool _isDomainChanged;
        private bool _isChanged;
        private bool _isToastVisible;
        private bool _isLongToastVisible;
        private bool _isDomainToastVisible;
        private bool _isInValidUser;
        private string _toastMessage;
        private string _otpMsg;
        private bool _isSignInPageVisible = true;
        private string _userName;
        private bool _isCompanyLoginVisible;
        private bool _isOTPPopupOpened;
        /// <summary>
        /// Width is kept as a string for binding and starts at 220.
        /// </summary>
        private string _otpPopupWidth = "220";
        bool _isMaxLengthErrorPopupOpen;
        private string _maxLengthErrorMsg;
        private bool _isEnvironmentSwitchEnabled;
        #endregion

        #region Public Properties
        public string PasswordVisibility
        {
            get => _passwordVisibility;
            set
            {
                _passwordVisibility = value;
                RaisePropertyChanged(nameof(PasswordVisibility));
            }
        }
        public string DomainName
        {
            get => _domainName;
            set
            {
                _domainName = value;
                RaisePropertyChanged(nameof(DomainName));
                // IsDomainChanged reflects only whichever domain field was set last. For example,
                // setting DomainName to "acme" and then DomainEmail to "" leaves it false.
                IsDomainChanged = !String.IsNullOrEmpty(_domainName);
            }
        }
        public string DomainEmail
        {
            get => _domainEmail;
            set
            {
                _domainEmail = value;
                RaisePropertyChanged(nameof(DomainEmail));
                IsDomainChanged = !String.IsNullOrEmpty(_domainEmail);
            }
        }

        /// <summary>
        /// Decides whether the facebook can visible or not
        /// </summary>
        public bool IsFacebookLoginVisible
        {
            // Raises the two computed properties as well, because they have no backing fields and
            // bindings would otherwise keep stale values.
            get => _isFacebookLoginVisible;
            set
            {
                _isFacebookLoginVisible = value;
                RaisePropertyChanged(nameof(IsFacebookLoginVisible));
                RaisePropertyChanged(nameof(IsSocialLoginsVisible));
                RaisePropertyChanged(nameof(ColumnSpan));
            }
        }
        /// <summary>
        /// Decides whether the google can visible or not
        /// </summary>
        public bool IsGoogleLoginVisible
        {
            // Same cascade as the Facebook flag: either flag can change IsSocialLoginsVisible and
            // ColumnSpan.
            get => _isGoogleLoginVisible;
            set
            {
                _isGoogleLoginVisible = value;
                RaisePropertyChanged(nameof(IsGoogleLoginVisible));
                RaisePropertyChanged(nameof(IsSocialLoginsVisible));
                RaisePropertyChanged(nameof(ColumnSpan));
            }
        }
        /// <summary>
        /// This property will be true when any of the google/facebook login is visible
        /// </summary>
        public bool IsSocialLoginsVisible => IsGoogleLoginVisible || IsFacebookLoginVisible;
        /// <summary>
        /// This property will be 2 when both the google and facebook are not visible otherwise 1
        /// </summary>
        public string ColumnSpan => IsSocialLoginsVisible ? "1" : "2";
        public bool IsCompanyDomainSearchVisible
        {
            get => _isCompanyDomainSearchVisible;
            set
            {
                _isCompanyDomainSearchVisible = value;
                RaisePropertyChanged(nameof(IsCompanyDomainSearchVisible));
            }
        }
        public bool IsCompanyDomainLoginVisible
        {
            get => _isCompanyDomainLoginVisible;
            set
            {
                _isCompanyDomainLoginVisible = value;
                RaisePropertyChanged(nameof(IsCompanyDomainLoginVisible));
            }
        }
        public bool IsDomainChanged
        {
            get => _isDomainChanged;
            set
            {
                _isDomainChanged = value;
                RaisePropertyChanged(nameof(IsDomainChanged));
            }
        }
        public bool IsChanged
        {
            get => _isChanged;
            set
            {
                _isChanged = value;
                RaisePropertyChanged(nameof(IsChanged));
            }
        }
        public bool IsToastVisible
        {
            get => _isToastVisible;
            set
            {
                _isToastVisible = value;
                RaisePropertyChanged(nameof(IsToastVisible));

                // Showing the short toast hides a visible long toast. Hiding the short toast
                // leaves the long one unchanged.
                if (IsLongToastVisible && _isToastVisible)
                {
                    IsLongToastVisible = false;
                }
            }
        }
        public bool IsLongToastVisible
        {
            get => _isLongToastVisible;
            set
            {
                _isLongToastVisible = value;
                RaisePropertyChanged(nameof(IsLongToastVisible));
            }
        }
        public bool IsDomainToastVisible
        {
            get => _isDomainToastVisible;
            set
            {
                _isDomainToastVisible = value;
                RaisePropertyChanged(nameof(IsDomainToastVisible));
            }
        }
        public bool IsInValidUser
        {
            get => _isInValidUser;
            set
            {
                _isInValidUser = value;
                RaisePropertyChanged(nameof(IsInValidUser));
            }
        }
        public string ToastMessage
        {
            get => _toastMessage;
            set
            {
                _toastMessage = value;
                RaisePropertyChanged(nameof(ToastMessage));
            }
        }
        public string OTPMsg
        {
            get => _otpMsg;
            set
            {
                _otpMsg = value;
                RaisePropertyChanged(nameof(OTPMsg));
            }
        }
        public bool IsSignupFlowEnabled
        {
            get => _isSignupFlowEnabled;
            set
            {
                _isSignupFlowEnabled = value;
                RaisePropertyChanged(nameof(IsSignupFlowEnabled));
            }
        }
        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                RaisePropertyChanged(nameof(UserName));
                // Validity is recomputed on every keystroke-level change of UserName, so IsChanged
                // tracks the current text.
                IsChanged = IschangedEnableMethod(UserName);
            }
        }
        public bool IsSignInPageVisible
        {
            get => _isSignInPageVisible;
            set
            {
                _isSignInPageVisible = value;
                RaisePropertyChanged(nameof(IsSignInPageVisible));
            }
        }

        public bool IsCompanyLoginVisible
        {
            get => _isCompanyLoginVisible;
            set
            {
                _isCompanyLoginVisible = value;
                RaisePropertyChanged(nameof(IsCompanyLoginVisible));
            }
        }

        public bool IsOTPPopupOpened
        {
            get => _isOTPPopupOpened;
            set
            {
                _isOTPPopupOpened = value;
                RaisePropertyChanged(nameof(IsOTPPopupOpened));
            }
        }

        public string OTPPopupWidth
        {
            get => _otpPopupWidth;
            set
            {
                _otpPopupWidth = value;
                RaisePropertyChanged(nameof(OTPPopupWidth));
            }
        }

        public bool IsMaxLengthErrorPopupOpen
        {
            get => _isMaxLengthErrorPopupOpen;
            set
            {
                _isMaxLengthErrorPopupOpen = value;
                RaisePropertyChanged(nameof(IsMaxLengthErrorPopupOpen));
            }
        }

        public string MaxLengthErrorMsg
        {
            get => _maxLengthErrorMsg;
            set
            {
                _maxLengthErrorMsg = value;
                RaisePropertyChanged(nameof(MaxLengthErrorMsg));
            }
        }

        public bool IsEnvironmentSwitchEnabled
        {
            get => _isEnvironmentSwitchEnabled;
            set
            {
                _isEnvironmentSwitchEnabled = value;
                RaisePropertyChanged(nameof(IsEnvironmentSwitchEnabled));
            }
        }
        #endregion
        #region Commands
        /// <summary>
        /// Perform login
        /// </summary>
        public ICommand LoginCommand => new RelayCommand(async () => await LoginAsync());
        /// <summary>
        /// Perform domain search or domain login
        /// </summary>
        public ICommand DomainSearchLoginToggleCommand => new RelayCommand(DomainSearchLoginToggleMethod);
        /// <summary>
        /// Perform direct domain login
        /// </summary>
        public ICommand OpenDomainLoginCommand => new RelayCommand(OpenDomainLogin);
        /// <summary>
        /// perform join meeting after login with guest
        /// </summary>
        public ICommand JoinMeetingCommand => new RelayCommand(JoinMeetingMethod);
        /// <summary>
        /// perform back out of company login
        /// </summary>
        public ICommand BackToSignInCommand => new RelayCommand(BackToSignInMethod);
        /// <summary>
        /// perform Google Sign In
        /// </summary>
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand GoogleSignInCommand => new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() => _loginModelLayer.SignInGoogleMail(), CanExecuteWithInternetCommand);
        /// <summary>
        /// perform Facebook Sign In
        /// </summary>
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand FacebookSignInCommand => new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() => _loginModelLayer.SignInFacebook(), CanExecuteWithInternetCommand);
        /// <summary>
        /// perform Back to Pre Login
        /// </summary>
        public ICommand BackToPreLoginCommand => new RelayCommand(BackToPreLogin);
        /// <summary>
        /// perform signup with invite code
        /// </summary>
        public ICommand SignUpWithInviteCodeCommand => new RelayCommand(SignUpWithInviteCodeMethod);
        #endregion
        #region Constructor
        /// <summary>
        /// The login model performs the sign-in calls, and the environment switch model backs the
        /// context menu.
        /// </summary>
        public LoginViewModel(ILoginModel loginModelLayer, IEnvironmentSwitchModel environmentSwitchModel, IDialogService dialogService) :base(dialogService)
        {
            _loginModelLayer = loginModelLayer;
            _environmentSwitchModel = environmentSwitchModel;
            // ValidateSocialLogins takes the refresh message as an optional parameter, so the same
            // method works as a handler and as a direct call.
            MessengerInstance.Register<AppConfigRefreshed>(this,
                ValidateSocialLogins);
            // Builds the environment menu once per instance and checks the entry matching
            // GlobalInstance.CurrentEnvironment.
            UpdateEnvironment();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// This method is triggered once we click on login button
        /// </summary>
        private async Task LoginAsync()
        {
            try
            {
                // Returns before the loader is shown, so no toast state is reset when offline.
                if (!IsConnectedToInternet())
                    return;

                LoaderVisibility = true;
                // Clears the previous attempt's toasts, invalid-user flag and message before
                // validating again.
                IsToastVisible = false;
                IsLongToastVisible = false;
                IsInValidUser = false;
                ToastMessage = string.Empty;

                // Assigns the global endpoints from configuration before every attempt, so the
                // login uses the current configured addresses.
                Constants.BaseEndPoint = AppConfigSettings.CloudApiAddress;
                Constants.WSEndPoint = AppConfigSettings.CloudwsSocketAddress;

                // An empty or null result means the username passed validation; any text is shown
                // as the error and stops the login.
                var validationError = _loginModelLayer.Validation(UserName);
                if(!string.IsNullOrEmpty(validationError))
                {
                    ShowError(validationError);
                    return;
                }

                // The login model reports success with an empty or null string; any other value is
                // an error message.
                var result = await _loginModelLayer.Login(UserName);
                if (!string.IsNullOrEmpty(result))
                {
                    ShowError(result);

                    // Only the try-later message is treated as a service problem; any other error
                    // message marks the user as invalid.
                    if (result != Resources.TryLaterMsg)
                        IsInValidUser = true;
                    else
                        IsInValidUser = false;

                    return;
                }
            }
            catch (Exception err)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Login, "LoginAsync", err);
                // Unexpected exceptions are logged and shown as a general error dialog; the
                // finally block still hides the loader.
                await DialogService.ShowOkDialog(Resources.GeneralErrorMsg, Resources.GeneralErrorMessage, true);
            }
            finally
            {
                LoaderVisibility = false;
            }

        }
        /// <summary>
        /// Show error
        /// </summary>
        private void ShowError(string error)
        {
            // Turning on IsToastVisible also hides the long toast through its setter.
            IsToastVisible = true;
            ToastMessage = error;
        }
        /// <summary>
        /// Goes straight from the sign-in page to the domain login panel, skipping the domain
        /// search panel.
        /// </summary>
        private void OpenDomainLogin()
        {
            IsSignInPageVisible = false;
            IsCompanyLoginVisible = true;
            IsCompanyDomainLoginVisible = true;
            IsCompanyDomainSearchVisible = false;
            IsToastVisible = false;
            IsLongToastVisible = false;
        }
        private void DomainSearchLoginToggleMethod()
        {
            IsCompanyLoginVisible = true;
            // Clearing both fields also resets IsDomainChanged to false through their setters.
            DomainName = string.Empty;
            DomainEmail = string.Empty;
            IsDomainToastVisible = false;
            IsToastVisible = false;
            IsLongToastVisible = false;
            // Flips the login panel and makes the search panel its opposite, so exactly one of the
            // two is visible afterwards. For example, login true and search false becomes login
            // false and search true.
            IsCompanyDomainLoginVisible = !IsCompanyDomainLoginVisible;
            IsCompanyDomainSearchVisible = !IsCompanyDomainLoginVisible;
        }
        private void JoinMeetingMethod()
        {
            // No join message is sent while a meeting is running.
            if (IsMeetingInProgress())
                return;

            var model = new JoinMeetingDto(null);
            // The DTO is sent with a null argument; the receiver decides how to start the join
            // flow.
            MessengerInstance.Send(model);
        }
        private void BackToPreLogin()
        {
            // The token is reset before navigating, so the pre-login screen starts without a
            // session.
            GlobalInstance.ResetToken();
            var preLoginModel = new Entities.PreLoginModel();
            MessengerInstance.Send(preLoginModel);
        }
        private void BackToSignInMethod()
        {
            IsCompanyLoginVisible = false;
            IsSignInPageVisible = true;
        }
        private void SignUpWithInviteCodeMethod()
        {
            // The new sign-up view model is itself the message, prefilled with an invite code and
            // empty name and contact fields.
            var model = new SignUpViewModel(DialogService) {InviteCode = "dummy", FirstName = string.Empty, LastName = string.Empty, EmailOrPhone = string.Empty};
            MessengerInstance.Send(model);
        }

       
        /// <summary>
        /// Switches the environment first and checks the menu entry only on success; on failure the
        /// error is logged and the old check mark stays.
        /// </summary>
        public override async Task ContextMenuMethod(string name)
        {
            try
            {
                LoaderVisibility = true;
                await _environmentSwitchModel.SwitchEnvironment(name);
                RefreshEnvironment(name);
            }
            catch (Exception error)
            {
                Logger.Instance.Error(_entityIdentification,error,nameof(ContextMenuMethod));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }
        /// <summary>
        /// perform validation for Social Login
        /// </summary>
        public void ValidateSocialLogins(AppConfigRefreshed appConfigRefreshed = null)
        {
            // A missing app config hides both social buttons.
            IsFacebookLoginVisible = (GlobalInstance.AppConfig != null && GlobalInstance.AppConfig.show_facebook_login);
            IsGoogleLoginVisible = (GlobalInstance.AppConfig != null && GlobalInstance.AppConfig.show_google_login);
        }

        /// <summary>
        /// This method validates the signIn user name
        /// </summary>
        private bool IschangedEnableMethod(string userName)
        {
            // A name is valid when, after trimming, it has an email format and is not all digits,
            // or it is exactly ten digits. For example, " 0123456789 " gives true, while "12345"
            // gives false.
            if (string.IsNullOrWhiteSpace(userName))
            {
                return false;
            }
            userName = userName.Trim();
            bool userNameEmail =
                CustomValidation.IsValidEmailFormat(userName)&&!userName.All(char.IsDigit);
            bool userNameMobile = userName.All(char.IsDigit) && userName.Length == 10;
            return userNameEmail || userNameMobile;
        }
        private void UpdateEnvironment()
        {
            // Replaces any existing collection with eight entries in a fixed order. Each entry
            // pairs a display label with the name that is matched against environment names.
            ContextMenuCollection = new ObservableCollection<ContextMenuData>();

            ContextMenuCollection.Add(new ContextMenuData()
            {
                Label = Resources.strStage1,
                Name = Constants.STAGE1
            });
            ContextMenuCollection.Add(new ContextMenuData()
            {
                Label = Resources.JoinMeetingViewstage,
                Name = Constants.PRESTAGE
            });
            ContextMenuCollection.Add(new ContextMenuData()
            {
                Label = Resources.strStage2,
                Name = Constants.STAGE2
            });
            ContextMenuCollection.Add(new ContextMenuData()
            {
                Label = Resources.strReplica,
                Name = Constants.REPLICA
            });
            ContextMenuCollection.Add(new ContextMenuData()
            {
                Label = Resources.strDemo,
                Name = Constants.PREPROD
            });
            ContextMenuCollection.Add(new ContextMenuData()
            {
                Label = Resources.strSIT,
                Name = Constants.DR
            });
            ContextMenuCollection.Add(new ContextMenuData()
            {
                Label = Resources.strDev,
                Name = Constants.Dev
            });
            ContextMenuCollection.Add(new ContextMenuData()
            {
                Label = Resources.strProd,
                Name = Constants.PRO
            });

            RefreshEnvironment(GlobalInstance.CurrentEnvironment);
        }
        private void RefreshEnvironment(string evn)
        {
            // Unchecks every entry, then checks the first whose name matches, ignoring case. If no
            // name matches, nothing is left checked.
            ContextMenuCollection.ToList().ForEach(x => { x.IsChecked = false; });
            var model = ContextMenuCollection.FirstOrDefault(x => x.Name.ToLower() == evn.ToLower());
            if (model != null)
                model.IsChecked = true;
        }
        #endregion

        #region Private
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        { EntityName = nameof(LoginViewModel) };
        #endregion
    }
}
