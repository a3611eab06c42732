using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Login;
using DorriVo.MediaEngine;
using DorriVo.MediaEngine.Conference;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using NORVITRO.Services;
using NORVITRO.Utilities;

namespace NORVITRO
{
    /// <summary>
    /// Starts the client: splash screen, one instance per session (a later launch hands its
    /// arguments to this one), settings and saved profile, the server's app config, the
    /// dependency container, analytics and crash reporting, then the main window on the sign-in
    /// or home screen. A meeting link among the arguments opens the join screen for it; an "Add to
    /// DorriVo" link adds its meeting to the user's meetings.
    /// </summary>
    public partial class App : Application
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(App) };
        private SingleInstance _singleInstance;

        /// <summary>Kept alive so its conference-reset registration keeps working.</summary>
        private ViewModelLocator _viewModelLocator;

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The client's GlobalVariables must be the shared instance before anything reads it.
            _ = GlobalVariables.Instance;
            var splashScreen = new SplashScreen();
            splashScreen.Show();

            _singleInstance = new SingleInstance(Constants.ChannelName);
            if (!_singleInstance.IsFirstInstance)
            {
                _singleInstance.SendToFirstInstance(new UriData(e.Args, false, UiUtility.GetAppVersion(), Process.GetCurrentProcess().Id.ToString()));
                Shutdown();
                return;
            }
            _singleInstance.Listen(OnLaunchedAgain);

            // The configured environment's endpoints; a saved profile may then restore its own.
            AppConfigSettings.EnvChange(BaseAppConfigSettings.DefaultEnv);
            ServiceUtility.ReadUserProfile();
            // The container picks the socket service from the app config, so it is fetched first.
            var appConfig = await ConfigService.GetAppConfigAtStart();
            BaseGlobalVariables.Instance.AppConfig = appConfig.Data ?? BaseGlobalVariables.Instance.AppConfig ?? new AppConfig();
            // The media engine and its device manager, before any view model reads them.
            TaltalixCallWrapper.Initialize();
            DeviceManager.GetAgoraInstance(TaltalixCallWrapper.GetInstance());
            ViewModelLocator.RegisterDependencies();
            _viewModelLocator = new ViewModelLocator();
            if (BaseAppConfigSettings.AppAnalyticsEnabled)
            {
                AppCenter.Start(BaseAppConfigSettings.AppCenterKey, typeof(Analytics), typeof(Crashes));
            }
            ServiceUtility.InitializeBugSplat();

            MainWindow = (Window)ViewModelLocator.GetView<MainViewModel>();
            MainWindow.Show();
            splashScreen.Close();
            // A profile saved with its tokens signs the user straight in; otherwise the first screen.
            if (!string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
            {
                // A meeting link waits for the home page's sign-in set-up (profile, socket), which
                // brings the call its lobby and requests.
                GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ViewModels.DashBoard.HomeViewModel>().AfterSignInSetUp = () => OpenMeetingLink(e.Args);
                Messenger.Default.Send(new LoginDto { LoginFlow = true });
            }
            else
            {
                Messenger.Default.Send(new PreLoginModel());
                OpenMeetingLink(e.Args);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Logger.Instance.OnExitWriteLogDataToFile();
            _singleInstance?.Dispose();
            base.OnExit(e);
        }

        /// <summary>A later launch (for example a clicked meeting link) brings this window forward.</summary>
        private void OnLaunchedAgain(ExistProcessData existProcessData)
        {
            Dispatcher.Invoke(() =>
            {
                Logger.Instance.Info(_entityIdentification, $"Launched again by process {existProcessData.AliveProcessID}", true);
                ServiceUtility.BringAppToForeGround(true, MainWindow, true);
                OpenMeetingLink(existProcessData.UriData.Args);
            });
        }

        /// <summary>
        /// The first absolute address among the arguments is joined as a meeting link. An "Add to
        /// DorriVo" link is kept for the home page's load to add; a client signed in with its home
        /// page loaded adds it now, when the app config enables the feature.
        /// </summary>
        private static void OpenMeetingLink(string[] args)
        {
            string link = args?.FirstOrDefault(arg => Uri.IsWellFormedUriString(arg, UriKind.Absolute));
            if (link == null)
            {
                return;
            }
            if (link.ToLower().Contains(Constants.Addtodorrivo))
            {
                DorriVoConstant.AddToDorrivoLink = link;
                if (BaseGlobalVariables.Instance.UserProfile != null && BaseGlobalVariables.Instance.AppConfig?.AddToDorriVoEnabled == true
                    && GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ViewModels.DashBoard.HomeViewModel>().HomePageLoaded)
                {
                    Messenger.Default.Send(new DorriVo.Entities.Ui.Meetings.AddToDorriVoModel(true));
                }
                return;
            }
            // During a call or its waiting room the link only brings that notice, as Home's Join does.
            if (GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<MainViewModel>().IsMeetingInProgress())
            {
                return;
            }
            bool isGuest = BaseGlobalVariables.Instance.UserProfile == null;
            Messenger.Default.Send(new PreparationRoomModel(false, isGuest));
            Messenger.Default.Send(new StartMeeting { isJoinMeeting = true, isDeepLinking = true, MeetingUrl = link, isGuestUser = isGuest });
        }
    }
}
