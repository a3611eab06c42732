/*
 * Drives a sign-in screen where the user enters an identifier, requests a one-time code and then
 * submits both. GetOTPMethod and MobileLogin follow the same steps: stop when offline, show the
 * loader, and await the login model, which returns an error string where null or empty means
 * success. A non-empty error becomes a toast, each outcome records a tracking event, and finally
 * hides the loader. After a successful code request the code popup opens only when the main window
 * can be seen. The eye button flips three bound flags between a masked box and a plain text box.
 */
using GalaSoft.MvvmLight.Command;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using NORVITRO.Utilities;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Telerik.Windows.Controls;
using System.Net.NetworkInformation;
using DorriVo.Entities.Ui.Login;
using DorriVo.Constant;
using DorriVo.Common;

namespace NORVITRO.ViewModels.Login
{
    /// <summary>
    /// Each bound property raises its own change notification by name; the commands only forward to
    /// the private methods below.
    /// </summary>
    public class MobileLoginViewModel : RootViewModel
    {
        private readonly ILoginModel _loginModelLayer;
        private readonly IServiceUtility _serviceUtility;
        private string userName;
        private string otp;
        /// <summary>
        /// Written only through the OTP setter, so it always reflects whether the current code is
        /// non-empty.
        /// </summary>
        private bool isChanged;
        private string toastMessage;
        private bool isToastVisible;
        private bool isOTPPopupOpened;
        /// <summary>
        /// Only the PasswordChar setter changes this; the eye toggle switches boxes instead of
        /// changing the mask character.
        /// </summary>
        private string passwordChar = "*";
        /// <summary>
        /// Starting state is masked box shown, plain box hidden and eye not selected;
        /// EyeButtonClickMethod keeps the two visibility flags opposite.
        /// </summary>
        private bool passwordBoxVisibility = true;
        private bool imagePathSelected = false;
        private bool textBoxVisibility = false;
        public MobileLoginViewModel(ILoginModel loginModelLayer, IDialogService dialogService, IServiceUtility serviceUtility)
           : base(dialogService)
        {
            _loginModelLayer = loginModelLayer;
            _serviceUtility = serviceUtility;
        }
        public String UserName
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
        /// Each read builds a new RelayCommand around an async lambda; exceptions are caught inside
        /// GetOTPMethod and MobileLogin, not by the command.
        /// </summary>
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
        public ICommand MobileLoginCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await MobileLogin();
                });
            }
        }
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
        public String OTP
        { 
            get
            {
                return otp;
            }
            set
            {
                otp = value;
                // Derived before OTP is announced: "1234" sets IsChanged to true, while "" or null
                // sets it to false.
                IsChanged = !String.IsNullOrEmpty(OTP);
                RaisePropertyChanged("OTP");
            }  
        }
        public string PasswordChar
        {
            get
            {
                return passwordChar;
            }
            set
            {
                passwordChar = value;
                RaisePropertyChanged(nameof(PasswordChar));
            }
        }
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
        public String ToastMessage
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
        public Boolean IsToastVisible
        {
            get
            {
                return isToastVisible;
            }
            set
            {
                isToastVisible = value;
                RaisePropertyChanged("IsToastVisible");
            }
        }
        /// <summary>
        /// Sends a SignInModel through the messenger so whichever recipient handles it can change
        /// the screen.
        /// </summary>
        private void BackMethod()
        {
            MessengerInstance.Send(new SignInModel());
        }
        private async Task GetOTPMethod()
        {
            try
            {
                // The return happens inside try, so finally still runs and sets LoaderVisibility
                // to false even though it was never set to true.
                if (!IsConnectedToInternet())
                {
                    return;
                }
                LoaderVisibility = true;
                String error;
                // The returned string carries the failure text; only null or empty counts as
                // success for the toast, the event and the popup below.
                error = await _loginModelLayer.GetOTPMethod(UserName, true);
                if (!string.IsNullOrEmpty(error))
                {
                    ToastMessage = error;
                    IsToastVisible = true;
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_SendOTP,
                        GAConstants.GA_Failure, false, "", "", "");
                }
                else
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_SendOTP,
                        GAConstants.GA_Success, false, "", "", "");

                // Reads Application.Current.MainWindow, so the popup opens only when there is no
                // error, the window is active and it is not minimized; otherwise the code is still
                // requested but the popup stays closed.
                Window mainWindow  =Application.Current.MainWindow;
                  if (string.IsNullOrEmpty(error) && mainWindow.IsActive && mainWindow.WindowState!= WindowState.Minimized)
                  {
                    IsOTPPopupOpened = true;
                  }
            }

            catch (Exception ex)
            {
                // A thrown exception is recorded as a failure and logged, but sets no toast, so
                // the user sees only the loader disappear.
                _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_SendOTP,
                    GAConstants.GA_Failure, false, "", "", "");
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Sign,
                    GAConstants.GA_SendOTP, ex, null
                    , nameof(GetOTPMethod));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }
        private async Task MobileLogin()
        {
            try
            {
                if (!IsConnectedToInternet())
                {
                    return;
                }
                LoaderVisibility = true;
                String error;
                // UserName and OTP are sent as they stand; this method does not check them for
                // empty values itself.
                error = await _loginModelLayer.MobileLogin(UserName, OTP);
                if (!string.IsNullOrEmpty(error))
                {
                    ToastMessage = error;
                    IsToastVisible = true;
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_SignInwithMobile,
                        GAConstants.GA_Failure, false, "", "", "");
                }
                else
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_SignInwithMobile,
                        GAConstants.GA_Success, false, "", "", "");

            }
            catch (Exception ex)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_SignInwithMobile,
                    GAConstants.GA_Failure, false, "", "", "");
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Sign,
                    GAConstants.GA_Sign, ex, null
                    , nameof(MobileLogin));
            }

            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Static, so one identification is shared by every instance and tags all of this class's
        /// log entries.
        /// </summary>
        private static IEntityIdentification
           _entityIdentification = new EntityIdentification()
           {
               EntityName = "MobileLoginViewModel"
           };
        public bool IsOTPPopupOpened
        {
            get
            {
                return this.isOTPPopupOpened;
            }

            set
            {
                isOTPPopupOpened = value;
                RaisePropertyChanged("IsOTPPopupOpened");
            }
        }
        /// <summary>
        /// Example: starting from false, a click hides the masked box, shows the text box and sets
        /// ImagePathSelected; a second click restores the masked box and clears it.
        /// </summary>
        private void EyeButtonClickMethod()
        {
            if (ImagePathSelected) {
                ImagePathSelected = false;
                PasswordBoxVisibility = true;
                TextBoxVisibility = false;
            }
            else
              {
                PasswordBoxVisibility = false;
                TextBoxVisibility = true;
                ImagePathSelected = true;
            }
        }
        public bool ImagePathSelected
        {
            get
            {
                return imagePathSelected;
            }
            set
            {
                imagePathSelected = value;
                RaisePropertyChanged(nameof(ImagePathSelected));
            }
        }
        public bool PasswordBoxVisibility
        {
            get
            {
                return passwordBoxVisibility;
            }
            set
            {
                passwordBoxVisibility = value;
                RaisePropertyChanged(nameof(PasswordBoxVisibility));
            }
        }
         public bool TextBoxVisibility
        {
            get
            {
                return textBoxVisibility;
            }
            set
            {
                textBoxVisibility = value;
                RaisePropertyChanged(nameof(TextBoxVisibility));
            }
        }

    }
}
