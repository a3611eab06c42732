/*
 * Backs the email sign-in screen: it holds the entered user name and password, switches between a
 * masked password box and a plain text box, shows a toast when sign-in fails, and decides whether
 * the social sign-in buttons appear. Sign-in goes through the injected login model, which returns
 * either an error message or nothing, and TrackGAEvent records each success or failure. Navigation
 * works by sending model messages through the messenger, not by direct calls. Social button
 * visibility is recomputed from the global app config whenever an AppConfigRefreshed message
 * arrives.
 */
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities.Ui.Login;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using NORVITRO.Core;
using NORVITRO.Services;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;

namespace NORVITRO.ViewModels.Login
{
    public class EmailLoginViewModel : RootViewModel
    {
        #region "Constants & DataMembers"

        /// <summary>
        /// ELV class instance
        /// </summary>
        private readonly ILoginModel _loginModelLayer;
        /// <summary>
        /// Used for the TrackGAEvent calls that record sign-in outcomes and use of the
        /// forgot-password link.
        /// </summary>
        private readonly IServiceUtility _serviceUtility;

        /// <summary>
        /// ELV entity class for log purpose
        /// </summary>
        private static IEntityIdentification elvEntityIdentification = new EntityIdentification
        {
            EntityName = "EmailLoginViewModel"
        };

        #region"Commands"

        /// <summary>
        /// Command to Invoke on Forgot password link  Press
        /// </summary>
        public ICommand ForgotPasswordCommand
        {
            get
            {
                // Every command getter in this region builds a fresh RelayCommand on each read.
                // Only the two social sign-in commands have a can-execute check.
                return new RelayCommand(() =>
                {
                    ForgotPasswordMethod();
                });
            }
        }

        /// <summary>
        /// Command to Invoke on Back link Press
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    BackMethod();
                });
            }
        }

        /// <summary>
        /// Command to Invoke on email and password verification
        /// </summary>
        public ICommand EmailLoginCommand
        {
            get
            {
                // The async lambda runs as a fire-and-forget handler. EmailLogin catches
                // exceptions from its own body, so failures there are logged rather than thrown
                // into the command.
                return new RelayCommand(async () =>
                {
                    await EmailLogin();
                });
            }
        }

        /// <summary>
        /// Command to Invoke on eye button Click
        /// </summary>
        public ICommand EyeButtonClickCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    EyeButtonClickMethod();
                });
            }
        }

        /// <summary>
        /// To login using Google
        /// </summary>
        public RelayCommand GoogleSignInCommand
        {
            get
            {
                // The button is enabled only while CanExecuteWithInternetCommand returns true. The
                // sign-in itself is left entirely to the login model, and the Facebook command
                // below follows the same pattern.
                return new RelayCommand(() =>
                {
                    _loginModelLayer.SignInGoogleMail();
                }, () => CanExecuteWithInternetCommand());
            }
        }

        /// <summary>
        /// To login using Facebook
        /// </summary>
        public RelayCommand FacebookSignInCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    _loginModelLayer.SignInFacebook();
                }, () => CanExecuteWithInternetCommand());
            }
        }

        #endregion
        
        private string userName;
        private string password;
        private bool isChanged;
        private string passwordChar = "*";
        /// <summary>
        /// The watermark text comes from the resources. EyeButtonClickMethod clears it the first
        /// time the password is revealed, and nothing in this class restores it.
        /// </summary>
        private string passwordWaterMark = DorriVo.Common.Properties.Resources.PasswordMsg;
        private string toastMessage;
        private bool isToastVisible;
        private bool isLongToastVisible;
        private bool imagePathSelected;
        /// <summary>
        /// The screen starts masked: the password box is visible and the plain text box is hidden.
        /// </summary>
        private bool passwordBoxVisibility = true;
        private bool textBoxVisibility;
        /// <summary>
        /// Both social flags start false and stay false until ValidateSocialLogins runs.
        /// </summary>
        private bool isFacebookLoginVisible;
        private bool isGoogleLoginVisible;

        public EmailLoginViewModel(ILoginModel loginModelLayer, IDialogService dialogService, IServiceUtility serviceUtility) : base(dialogService)
        {
            _loginModelLayer = loginModelLayer;
            _serviceUtility = serviceUtility;
            // ValidateSocialLogins takes an optional AppConfigRefreshed, so it fits the
            // messenger's Action signature. The constructor only registers it and does not call
            // it, so the social buttons stay hidden until a refresh message arrives or something
            // calls the method directly.
            MessengerInstance.Register<AppConfigRefreshed>(this, ValidateSocialLogins);
        }

        #endregion

        #region "Properties"

        /// <summary>
        /// username string
        /// </summary>
        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        /// <summary>
        /// password string
        /// </summary>
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
                // IsChanged is derived before the notification is raised: null or an empty string
                // gives false, and any character gives true.
                IsChanged = !string.IsNullOrEmpty(Password);
                RaisePropertyChanged("Password");
            }
        }

        /// <summary>
        /// PasswordChar string
        /// </summary>
        public string PasswordChar
        {
            get
            {
                return passwordChar;
            }
            set
            {
                passwordChar = value;
                RaisePropertyChanged("PasswordChar");
            }
        }

        /// <summary>
        /// PasswordWaterMark string
        /// </summary>
        public string PasswordWaterMark
        {
            get
            {
                return passwordWaterMark;
            }
            set
            {
                passwordWaterMark = value;
                RaisePropertyChanged("PasswordWaterMark");
            }
        }

        /// <summary>
        /// whether a password has been entered
        /// </summary>
        public bool IsChanged
        {
            get
            {
                return isChanged;
            }
            set
            {
                isChanged = value;
                RaisePropertyChanged("IsChanged");
            }
        }

        /// <summary>
        /// ToastMessage string
        /// </summary>
        public string ToastMessage
        {
            get
            {
                return toastMessage;
            }
            set
            {
                toastMessage = value;
                RaisePropertyChanged("ToastMessage");
            }
        }

        /// <summary>
        /// IsToastVisible Boolean
        /// </summary>
        public bool IsToastVisible
        {
            get
            {
                return isToastVisible;
            }
            set
            {
                isToastVisible = value;
                RaisePropertyChanged("IsToastVisible");
                // Showing the short toast hides the long one. Setting this property to false
                // leaves the long toast as it is.
                if (IsToastVisible)
                {
                    IsLongToastVisible = false;
                }
            }
        }

        /// <summary>
        /// IsLongToastVisible Boolean
        /// </summary>
        public bool IsLongToastVisible
        {
            get
            {
                return isLongToastVisible;
            }
            set
            {
                isLongToastVisible = value;
                RaisePropertyChanged("IsLongToastVisible");
            }
        }

        /// <summary>
        /// ImagePathSelected Boolean
        /// </summary>
        public bool ImagePathSelected
        {
            get
            {
                return imagePathSelected;
            }
            set
            {
                imagePathSelected = value;
                RaisePropertyChanged("ImagePathSelected");
            }
        }

        /// <summary>
        /// IsPasswordBoxVisibility Boolean
        /// </summary>
        public bool PasswordBoxVisibility
        {
            get
            {
                return passwordBoxVisibility;
            }
            set
            {
                passwordBoxVisibility = value;
                RaisePropertyChanged("PasswordBoxVisibility");
            }
        }

        /// <summary>
        /// IsTextBoxVisibility Boolean
        /// </summary>
        public bool TextBoxVisibility
        {
            get
            {
                return textBoxVisibility;
            }
            set
            {
                textBoxVisibility = value;
                RaisePropertyChanged("TextBoxVisibility");
            }
        }

        public string ColumnSpan
        {
            get
            {
                // Returned as a string for the view. It is "1" when either social button shows and
                // "2" otherwise; for example, Google on and Facebook off gives "1". It has no
                // setter of its own.
                if(IsSocialLoginsVisible)return "1";

                return "2";
            }
        }

        /// <summary>
        /// Computed and has no backing field, so the two setters below must raise its change
        /// notification, as they also do for ColumnSpan.
        /// </summary>
        public bool IsSocialLoginsVisible => IsGoogleLoginVisible || IsFacebookLoginVisible;


        public bool IsFacebookLoginVisible
        {
            get
            {
                return isFacebookLoginVisible;
            }
            set
            {
                isFacebookLoginVisible = value;
                // Raising the two derived properties here keeps IsSocialLoginsVisible and
                // ColumnSpan current in the view. Without these lines the view would not see them
                // change.
                RaisePropertyChanged(nameof(IsFacebookLoginVisible));
                RaisePropertyChanged(nameof(IsSocialLoginsVisible));
                RaisePropertyChanged(nameof(ColumnSpan));
            }
        }
        public bool IsGoogleLoginVisible
        {
            get
            {
                return isGoogleLoginVisible;
            }
            set
            {
                isGoogleLoginVisible = value;
                RaisePropertyChanged(nameof(IsGoogleLoginVisible));
                RaisePropertyChanged(nameof(IsSocialLoginsVisible));
                RaisePropertyChanged(nameof(ColumnSpan));
            }
        }

        #endregion

        #region "Method Implementation "

        /// <summary>
        /// to open the in-app password reset page
        /// </summary>
        private void ForgotPasswordMethod()
        {
            try
            {

                // The event is tracked before the navigation message is sent, and both calls run
                // inside the try. If tracking throws, the message is never sent and the error is
                // only logged.
                _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_ForgotPassword);
                MessengerInstance.Send(new DorriVo.Entities.Ui.ForgotPasswordModel());

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(elvEntityIdentification, ex, nameof(ForgotPasswordMethod));
            }
        }

        /// <summary>
        /// to move back to login page
        /// </summary>
        private void BackMethod()
        {
            // Restores the masked password box before leaving, so the screen starts masked when
            // the user comes back. The user name and password are not cleared.
            PasswordBoxVisibility = true;
            TextBoxVisibility = false;
            MessengerInstance.Send(new SignInModel());
        }

        /// <summary>
        /// Login using email
        /// </summary>
        /// <returns></returns>
        private async Task EmailLogin()
        {
            try
            {
                // When offline, the method returns before any request is made. The finally block
                // still runs on this path, so LoaderVisibility is set to false.
                if (!IsConnectedToInternet(true))
                {
                    return;
                }

                // Clears any earlier toast before the request, so an old error is not shown
                // alongside the loader.
                IsToastVisible = false;
                IsLongToastVisible = false;
                ToastMessage = string.Empty;
                LoaderVisibility = true;
                // The login model returns a string here: null or empty means success, and any
                // other text is an error message to show as a toast.
                var response = await _loginModelLayer.EmailLogin(UserName, Password);

                if (!string.IsNullOrEmpty(response))
                {

                    ToastMessage = response;
                    IsToastVisible = true;
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_SignInwithEmail, GAConstants.GA_Failure);
                    return;
                }
                // On success this method only records the event; it changes no screen or state of
                // its own.
                _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_SignInwithEmail, GAConstants.GA_Success);
            }
            catch (Exception ex)
            {
                // An exception counts as a failure for tracking but shows no toast; the user only
                // sees the loader disappear.
                _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_SignInwithEmail, GAConstants.GA_Failure);
                Logger.Instance.Error(elvEntityIdentification, GAConstants.GA_SignInwithEmail, GAConstants.GA_Sign, ex, null,
                                nameof(EmailLogin));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// To show the password text
        /// </summary>
        private void EyeButtonClickMethod()
        {
            // Switches between the masked box and the plain text box. This method always sets the
            // two visibility flags to opposite values.
            if (!PasswordBoxVisibility)
            {
                PasswordBoxVisibility = true;
                TextBoxVisibility = false;
            }
            else
            {
                // The watermark is cleared when the password is revealed and is not restored when
                // it is masked again.
                PasswordWaterMark = string.Empty;
                PasswordBoxVisibility = false;
                TextBoxVisibility = true;
            }
        }

        public void ValidateSocialLogins(AppConfigRefreshed appConfigRefreshed = null)
        {
            // A missing AppConfig hides both buttons; otherwise each button follows its own config
            // flag. Each assignment also refreshes IsSocialLoginsVisible and ColumnSpan.
            IsFacebookLoginVisible = GlobalInstance.AppConfig != null && GlobalInstance.AppConfig.show_facebook_login;
            IsGoogleLoginVisible = GlobalInstance.AppConfig != null && GlobalInstance.AppConfig.show_google_login;
        }

        #endregion
    }
}
