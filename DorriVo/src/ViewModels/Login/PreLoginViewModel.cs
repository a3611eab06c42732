/*
 * Runs the landing screen shown before sign-in. When the view loads, LoadGridDetailsMethod checks
 * a registry value, the OS version and connectivity, fetches app config if none exists, starts a
 * version check and reads whether sign-up is enabled. Navigation works by sending messages such as
 * SignInModel, JoinMeetingDto, a prepared SignUpViewModel or AppUpdateModel through the messenger,
 * after resetting the token and recording a tracking event. The version check is event based: the
 * handler is subscribed, VersionCheck is called, and OnUpdateCheckCompleted unsubscribes and, if
 * an update exists, shows the update button on the UI dispatcher. Messenger registrations made in
 * the constructor let other code swap the version model or start sign-up.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Login;
using DorriVo.ModelLayer.Shared;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Utilities;
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using OnUpdateCheckCompleted = NORVITRO.ModelLayer.Interfaces.OnUpdateCheckCompleted;

namespace NORVITRO.ViewModels.Login
{
    public class PreLoginViewModel : RootViewModel
    {
        /// <summary>
        /// Not readonly because ResetUpdateModel replaces it with the model carried by that
        /// message.
        /// </summary>
        private IVersionUpdateModel _versionUpdateModel;
        private readonly IServiceUtility _serviceUtility;
        private bool _isUpdateNowVisible;
        /// <summary>
        /// Defaults to true so sign-up stays offered until loaded config says otherwise.
        /// </summary>
        private bool isSignupFlowEnabled = true;
        private static IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = "PreLoginViewModel"
        };

        public PreLoginViewModel(IVersionUpdateModel versionUpdateModel, IDialogService dialogService,
            IServiceUtility serviceUtility) : base(dialogService)
        {
            _versionUpdateModel = versionUpdateModel;
            _serviceUtility = serviceUtility;
            // Both handlers stay registered for this instance's lifetime; a SignUpModel message
            // runs the same path as the sign-up command.
            MessengerInstance.Register<ResetUpdateModel>(this, ResetUpdateModel);
            MessengerInstance.Register<SignUpModel>(this, SignUpWithInviteCodeMethod);
        }

        public bool IsSignupFlowEnabled
        {
            get => isSignupFlowEnabled;
            set
            {
                isSignupFlowEnabled = value;
                RaisePropertyChanged(nameof(IsSignupFlowEnabled));
            }
        }
        
        public ICommand SignUpWithInviteCodeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    SignUpWithInviteCodeMethod();
                });
            }
        }

        public ICommand JoinMeetingCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                   JoinMeetingMethod();
                });
            }
        }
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
        public RelayCommand LoadedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // BeginInvoke queues the load on the dispatcher instead of running it inside
                    // the Loaded handler; if Application.Current is null nothing runs.
                    System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(async () =>
                    {
                       await LoadGridDetailsMethod();
                    }));

                });
            }
        }

        public bool IsUpdateNowVisible
        {
            get
            {
                return _isUpdateNowVisible;
            }
            set
            {
                _isUpdateNowVisible = value;
                RaisePropertyChanged(nameof(IsUpdateNowVisible));
            }
        }

        public ICommand ShowUpdateCommand
        {
            get
            {
                return new RelayCommand(ShowUpdateMethod);
            }
        }

        /// <summary>
        /// Built on each read from the resource format and current version, with no change
        /// notification.
        /// </summary>
        public string AppVersion
        {
            get
            {
                return String.Format(DorriVo.Common.Properties.Resources.CurrentVersionLabel, GlobalInstance.CurrentAppVersion);
            }
        }

        private void ShowUpdateMethod()
        {
            MessengerInstance.Send(new AppUpdateModel());
        }
        private async Task LoadGridDetailsMethod()
        {
            try
            {
                // When the registry check fails, a DownloadFrameworkModel is sent and every later
                // step, including the update check and the sign-up flag, is skipped.
                if (!ServiceUtility.Get462FromRegistry())
                {
                    MessengerInstance.Send(new DownloadFrameworkModel());
                    return;
                }
                // Unmanifested, Windows 8, 8.1, 10 and 11 all report 6.2, so only Windows 7 and
                // older (6.1.x and below) can be told apart.
                else if (Environment.OSVersion.Version < new Version(6, 2))
                {
                    await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.strUpgradeToWindows, DorriVo.Common.Properties.Resources.DorriVoTitle, true);
                    return;
                }
                // Offline stops before config and update checks, so IsSignupFlowEnabled keeps its
                // earlier value.
                if (!IsConnectedToInternet())
                    return;
                // Config is fetched only when none exists, so later loads reuse it without a
                // network call.
                if (GlobalInstance.AppConfig == null)
                {
                    await _serviceUtility.GetAppConfig(false,true,false);
                }
                AppUpdateChecks();
                // Reads BaseGlobalVariables' config, falling back to true when that config is
                // null.
                IsSignupFlowEnabled = BaseGlobalVariables.Instance.AppConfig?.isSignupFlowEnabled ?? true;
            }
            catch (Exception ex)
            {
               Logger.Instance.Error(_entityIdentification, ex, nameof(LoadGridDetailsMethod));
            }
        }
        
        private void AppUpdateChecks()
        {
            // Once the update button is shown, later loads start no further checks.
            if (IsUpdateNowVisible)
                return;

            // Subscribing before VersionCheck puts the handler in place in case completion is
            // raised during that call.
            SubscribeVersionUpdate(true);
            _versionUpdateModel.VersionCheck(false);
        }

        private void SubscribeVersionUpdate(bool subscribe = false)
        {
            try
            {
                if (_versionUpdateModel != null)
                {
                    if (subscribe)
                        _versionUpdateModel.OnUpdateCheckCompleted += OnUpdateCheckCompleted;
                    else
                        _versionUpdateModel.OnUpdateCheckCompleted -= OnUpdateCheckCompleted;
                }
            }
            catch (Exception ex)
            {
               Logger.Instance.Error(_entityIdentification, ex, nameof(SubscribeVersionUpdate));
            }
        }

        private void OnUpdateCheckCompleted()
        {
            // Unsubscribing first means each check fires this handler once; the next
            // AppUpdateChecks subscribes again.
            SubscribeVersionUpdate(false);
            if (_versionUpdateModel.UpdateAvailable)
            {
                // The property change and message are queued on the UI dispatcher; when no update
                // is available nothing changes on screen.
                System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsUpdateNowVisible = true;
                    MessengerInstance.Send(new AppUpdateModel());
                    Logger.Instance.Info(_entityIdentification, "New version found - upgrade popup message sent", true, nameof(OnUpdateCheckCompleted));
                }));
            }
        }

        private void JoinMeetingMethod()
        {
            try
            {
                // With a meeting in progress the method returns at once, with no token reset,
                // message or tracking event.
                if (IsMeetingInProgress())
                    return;
                // Each of the three navigation paths resets the token before sending its message.
                GlobalVariables.Instance.ResetToken();
                MessengerInstance.Send(new JoinMeetingDto("DeepLinking"));
                _serviceUtility.TrackGAScreenView(GAConstants.GA_JoinGuest);
                _serviceUtility.TrackGAEvent(GAConstants.GA_PreLog,
                    GAConstants.GA_JoinGuest, GAConstants.GA_Success, false, "", "", "");

            }
            catch (Exception ex)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_PreLog,
                    GAConstants.GA_JoinGuest, GAConstants.GA_Failure, false, "", "", "");
               Logger.Instance.Error(_entityIdentification, ex, nameof(JoinMeetingMethod));
            }
        }
        private void SignInMethod()
        {
            try
            {
                GlobalVariables.Instance.ResetToken();
                MessengerInstance.Send(new SignInModel());
                _serviceUtility.TrackGAScreenView(GAConstants.GA_Sign);
                _serviceUtility.TrackGAEvent(GAConstants.GA_PreLog,
                    GAConstants.GA_SignInClick, GAConstants.GA_Success, false, "", "", "");

            }
            catch (Exception ex)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_PreLog,
                    GAConstants.GA_SignInClick, GAConstants.GA_Failure, false, "", "", "");
               Logger.Instance.Error(_entityIdentification, ex, nameof(SignInMethod));
            }
        }

        /// <summary>
        /// The optional parameter lets one method serve the command, which passes nothing, and the
        /// messenger registration, which passes the received model; that model is not read.
        /// </summary>
        private void SignUpWithInviteCodeMethod(SignUpModel signUpModel = null)
        {
            try
            {
                // A fresh view model is sent each time, with name and contact fields cleared and
                // the invite code set to a fixed value.
                SignUpViewModel signUpViewModel = new SignUpViewModel(DialogService);
                signUpViewModel.InviteCode = "dummy";
                signUpViewModel.FirstName = string.Empty;
                signUpViewModel.LastName = string.Empty;
                signUpViewModel.EmailOrPhone = string.Empty;
                GlobalVariables.Instance.ResetToken();
                MessengerInstance.Send(signUpViewModel);
                _serviceUtility.TrackGAScreenView(GAConstants.GA_SignUp);
                _serviceUtility.TrackGAEvent(GAConstants.GA_PreLog,
                    GAConstants.GA_SignUpClick, GAConstants.GA_Success, false, "", "", "");

            }
            catch (Exception ex)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_PreLog,
                    GAConstants.GA_SignUpClick, GAConstants.GA_Failure, false, "", "", "");
               Logger.Instance.Error(_entityIdentification, ex, nameof(SignUpWithInviteCodeMethod));
            }

        }

        private void ResetUpdateModel(ResetUpdateModel resetUpdateModel)
        {
            // Only the reference changes; later AppUpdateChecks calls subscribe to and query the
            // new model.
            _versionUpdateModel = resetUpdateModel.VersionUpdateModel;
        }

    }
}
