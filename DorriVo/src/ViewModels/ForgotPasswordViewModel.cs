/*
 * Backs the forgot-password screen: the user name entered in the view enables the send action, and
 * the send command validates it as an email address, picks the base API address for that address,
 * and asks the profile service to send a reset link. The endpoint is taken from the configured
 * domain list when the email's domain is in it, and otherwise from a profile configuration lookup
 * by user name. The back command sends the pre-login message to return to the login screen.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Messages;
using NORVITRO.Services.Interfaces;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Linq;

namespace NORVITRO.ViewModels
{
    public class ForgotPasswordViewModel : Core.RootViewModel
    {
        /// <summary>
        /// Identifies this view model in the log entry written when sending the reset link fails.
        /// </summary>
        private static readonly IEntityIdentification fpvmEntityIdentification = new EntityIdentification { EntityName = nameof(ForgotPasswordViewModel) };
        private readonly IProfileService _profileService;
        private readonly IConfigService _configService;
        private readonly IServiceUtility _serviceUtility;
        private string displayName;
        private bool isVisible;
        private string userName;
        private bool _isEnabled;
        
        /// <summary>
        /// DisplayName is copied once from the global profile and is null when no profile is
        /// loaded.
        /// </summary>
        public ForgotPasswordViewModel(IProfileService profileService, IConfigService configService,
            IDialogService dialogService, IServiceUtility serviceUtility): base(dialogService)
        {
            DisplayName = GlobalInstance.UserProfile?.FullName;
            _profileService = profileService;
            _configService = configService;
            _serviceUtility = serviceUtility;
        }
        public ICommand BackToHomeCommand
        {
            get
            {
                return new RelayCommand(() => { BackToHomeMethod(); });
            }
        }
        public void BackToHomeMethod()
        {
            MessengerInstance.Send(new PreLoginModel());
        }
        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; RaisePropertyChanged(); }
        }     
        /// <summary>
        /// Computed from UserName, so the UserName setter raises its change notification.
        /// </summary>
        public bool IsChanged
        {
            get { return !string.IsNullOrEmpty(UserName); }
        }
        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; RaisePropertyChanged(); }
        }
        public string UserName
        {
            get { return userName; }
            // Besides storing the value, the setter refreshes IsChanged and keeps IsEnabled true
            // only while the user name is non-empty.
            set
            {
                userName = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsChanged));
                IsEnabled = !string.IsNullOrEmpty(UserName);
            }
        }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; RaisePropertyChanged(); }
        }

        public ICommand SendPasswordResetLink
        {
            get
            {
                return new RelayCommand(async () =>  { await SendPasswordResetLinkAsync(); });
            }
        }

        /// <summary>
        /// The loader is shown before validation, so the finally block is what hides it on the
        /// early returns for an empty or badly formatted email as well as on errors.
        /// </summary>
        private async Task SendPasswordResetLinkAsync()
        {
            try
            {
                if (!IsConnectedToInternet(true)) return;
                LoaderVisibility = true;
                if (CustomValidation.IsEmpty(UserName))
                {
                    await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.LoginEmailAdressEmptyMsg, DorriVo.Common.Properties.Resources.ResetPassword);
                    return;
                }
                if (!CustomValidation.IsValidEmailFormat(UserName))
                {
                    await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.LoginEmailAdressWrongMsg, DorriVo.Common.Properties.Resources.ResetPassword);
                    return;
                }
                // A close notification is sent to the home view only after the email has passed
                // both checks.
                Messenger.Default.Send(new NotificationMessageForHome(DorriVo.Common.Properties.Resources.strClose));
                var emailDomain = UserName.Substring(UserName.IndexOf("@") + 1);
                var config = GlobalInstance.AppConfig;
                // A missing app config or domain list counts as not listed, so the profile
                // configuration lookup is used.
                var isSolleraEmails = config != null && config.rilemails != null && config.rilemails.Contains(emailDomain);
                if (isSolleraEmails)
                {
                    // Constants.BaseEndPoint is a static value, and it is set here before the
                    // reset link request is made.
                    Constants.BaseEndPoint = AppConfigSettings.ApiAddress;
                }
                else
                {
                    var getConfigResult = await _configService.GetProfileConfig(UserName);
                    var profileConfig = await _serviceUtility.ParseResult<string>(getConfigResult, DialogService);
                    // A missing or empty lookup result, or "sollera", selects the standard API
                    // address. Any other value selects the cloud address.
                    Constants.BaseEndPoint = string.IsNullOrEmpty(profileConfig) || profileConfig == "sollera" ?
                        AppConfigSettings.ApiAddress : AppConfigSettings.CloudApiAddress;
                }
                // Only a non-null result with HasError set shows the service message; otherwise
                // the success dialog follows.
                var result = await _profileService.SendPasswordResetLinkAsync(UserName);
                if (result != null && result.HasError)
                {
                    await DialogService.ShowOkDialog(result.Message, DorriVo.Common.Properties.Resources.GeneralErrorMessage);
                    return;
                }
                await DialogService.ShowOkWithSuccessImgDialog(DorriVo.Common.Properties.Resources.ForgotPasswordSuccess, DorriVo.Common.Properties.Resources.ForgotPasswordHeaderLabel);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(fpvmEntityIdentification, GAConstants.GA_Login, GAConstants.GA_PasswordResetClick, ex);
                await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.GeneralErrorMsg, DorriVo.Common.Properties.Resources.GeneralErrorMessage);
            }
            finally
            {
                LoaderVisibility = false;
            }
        }
    }
}
