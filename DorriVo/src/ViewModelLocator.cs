/*
 * Builds the application's dependency container on the MvvmLight SimpleIoc default instance and
 * pairs each view type with a view model type, so callers can ask for a view by naming its view
 * model. RegisterDependencies must run first. It points CommonServiceLocator at SimpleIoc, then
 * registers services, view and view model pairs, the AutoMapper profile, models and the conference
 * listener view models. GetView then resolves the cached view model and view, links them both ways
 * and returns the view. All state is static, shared through one dictionary and the container,
 * while a locator instance listens for ResetConferenceViewsModels and rebuilds the conference
 * registrations so the next meeting gets new objects.
 */
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Entities.Ui;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.ModelLayer.Chat;
using DorriVo.ModelLayer.Chat.Interfaces;
using DorriVo.ModelLayer.Conference;
using DorriVo.ModelLayer.Conference.Interfaces;
using DorriVo.ModelLayer.IncomingCall;
using DorriVo.ModelLayer.Login;
using DorriVo.ModelLayer.Login.Interfaces;
using DorriVo.ModelLayer.Sutra;
using DorriVo.Services.Login.Interfaces;
using NORVITRO.Core;
using NORVITRO.ModelLayer;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Utilities;
using NORVITRO.ViewModels;
using NORVITRO.ViewModels.Chat;
using NORVITRO.ViewModels.Contacts;
using NORVITRO.ViewModels.Conference;
using NORVITRO.ViewModels.Conference.ListenerViewModels;
using NORVITRO.ViewModels.DashBoard;
using NORVITRO.ViewModels.JoinMeeting;
using NORVITRO.ViewModels.LiveStreaming;
using NORVITRO.ViewModels.Login;
using NORVITRO.ViewModels.Meeting;
using NORVITRO.ViewModels.Profile;
using NORVITRO.ViewModels.Webinar;
using NORVITRO.Views;
using NORVITRO.Views.Chat;
using NORVITRO.Views.Contacts;
using NORVITRO.Views.Conference;
using NORVITRO.Views.DashBoard;
using NORVITRO.Views.JoinMeeting;
using NORVITRO.Views.LiveStreaming;
using NORVITRO.Views.Meeting;
using NORVITRO.Views.Profile;
using NORVITRO.Views.Webinar;
using DorriVo.ModelLayer.Meetings.Interfaces;
using DorriVo.ModelLayer.Meetings;
using NORVITRO.ModelLayer.Meetings;
using DorriVo.Services.Login;
using NORVITRO.Services.Socket_Layer;

namespace NORVITRO
{
    public class ViewModelLocator
    {
        /// <summary>
        /// Identity stamped on every Logger entry written from this class, including the socket
        /// choice, the MsiInstalled value and the conference hash codes.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = "ViewModelLocator",
        };
        /// <summary>
        /// Keyed by view model type, with the view type as the value, whatever the field name says.
        /// Each view model maps to one view, but one view may serve several view models:
        /// ConferenceView is the value for both conference view models.
        /// </summary>
        private static readonly Dictionary<Type, Type> _viewToViewModelMapping = new Dictionary<Type, Type>();

        /// <summary>
        /// Records the pair, then registers both types as concrete classes in SimpleIoc, which
        /// hands out one cached instance per type until it is unregistered. Registering a view
        /// model that is already mapped replaces its view in the dictionary. Container registration
        /// is skipped for types already known, so a repeated pair changes nothing there.
        /// </summary>
        private static void Register<TView, TViewModel>()
            where TView : class
            where TViewModel : class
        {
            var view = typeof(TView);
            var viewModel = typeof(TViewModel);

            if (_viewToViewModelMapping.ContainsKey(viewModel))
            {
                _viewToViewModelMapping[viewModel] = view;
            }
            else
            {
                _viewToViewModelMapping.Add(viewModel, view);
            }

            // Because known types are skipped here, re-registering cannot replace a cached
            // instance; ResetConference therefore has to unregister a pair before it registers it
            // again.
            if (!SimpleIoc.Default.IsRegistered<TView>())
            {
                SimpleIoc.Default.Register<TView>();
            }

            if (!SimpleIoc.Default.IsRegistered<TViewModel>())
            {
                SimpleIoc.Default.Register<TViewModel>();
            }
        }

        /// <summary>
        /// Reverses Register: drops the view model's dictionary key and removes both types from the
        /// container, along with any instance the container built. Each step is skipped when there
        /// is nothing to remove, so a pair that was never registered is a no-op. Because the view
        /// type goes too, any other view model that shares the view loses its view registration.
        /// </summary>
        private static void Unregister<TView, TViewModel>()
            where TView : class
            where TViewModel : class
        {
            // This local holds the view model type, which is the dictionary key, despite its name.
            var view = typeof(TViewModel);

            if (_viewToViewModelMapping.ContainsKey(view))
            {
                _viewToViewModelMapping.Remove(view);
            }

            if (SimpleIoc.Default.IsRegistered<TView>())
            {
                SimpleIoc.Default.Unregister<TView>();
            }

            if (SimpleIoc.Default.IsRegistered<TViewModel>())
            {
                SimpleIoc.Default.Unregister<TViewModel>();
            }
        }

        /// <summary>
        /// Returns a view bound to its view model. Both come from SimpleIoc, so repeat calls return
        /// the same pair until a reset drops them. The view model type must first have gone through
        /// Register, otherwise NotImplementedException with "No Binding" is thrown. Registered view
        /// models must implement IViewModel and views IView; otherwise the as casts give null and
        /// the assignments below throw NullReferenceException.
        /// </summary>
        public static IView GetView<TViewModel>(bool isMock = false)
        {
            var viewModelType = typeof(TViewModel);

            if (!_viewToViewModelMapping.ContainsKey(viewModelType))
            {
                throw new NotImplementedException("No Binding");
            }

            var viewType = _viewToViewModelMapping[viewModelType];
            var viewModel = SimpleIoc.Default.GetInstance<TViewModel>() as IViewModel;
            var view = SimpleIoc.Default.GetInstance(viewType) as IView;

            // The link runs both ways: the view binds to the view model, and the view model keeps
            // a reference back to its view. Both conference view models share ConferenceView, so
            // its one cached instance keeps the DataContext of whichever conference view model was
            // requested last.
            view.DataContext = viewModel;
            viewModel.View = view;

            // These hash codes can be compared with the ones ResetConference logs before it drops
            // the instances. That shows whether a call after a reset received newly built objects.
            if (viewModelType == typeof(ConferenceViewModel)
                || viewModelType == typeof(ViewModels.Conference.ConferenceViewModel2))
            {
                Logger.Instance.Info(_entityIdentification,
                    $"GetView, view model: {viewModel.GetHashCode()}, view: {view.GetHashCode()}", false);
            }

            return view;
        }

        /// <summary>
        /// The conference reset only works while a locator instance exists: its handler is an
        /// instance method registered with the default Messenger, while all the state it changes is
        /// static.
        /// </summary>
        public ViewModelLocator()
        {
            Messenger.Default.Register<ResetConferenceViewsModels>(this, ResetConference);
        }

        public static void RegisterDependencies()
        {
            // Code that asks CommonServiceLocator for an instance then resolves through the same
            // SimpleIoc container filled by the calls below.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            RegisterServices();

            RegisterViewAndViewModels();
            RegisterAutoMapper();
            RegisterModels();
            RegisterViewModels();
        }

        /// <summary>
        /// Maps each service interface to an implementation class. SimpleIoc keeps one shared
        /// instance per interface and builds it on first request.
        /// </summary>
        private static void RegisterServices()
        {
            SimpleIoc.Default.Register<MahApps.Metro.Controls.Dialogs.IDialogCoordinator, MahApps.Metro.Controls.Dialogs.DialogCoordinator>();
		    SimpleIoc.Default.Register<IAuthService, AuthService>();
            SimpleIoc.Default.Register<IProfileService, ProfileService>();
            SimpleIoc.Default.Register<IContactService, ContactService>();
            SimpleIoc.Default.Register<IHistoryService, HistoryService>();
            SimpleIoc.Default.Register<IConferenceService, ConferenceService>();
            SimpleIoc.Default.Register<IConfigService, ConfigService>();
            SimpleIoc.Default.Register<IScheduleService, ScheduleService>();
            SimpleIoc.Default.Register<IStorageService, StorageService>();
            SimpleIoc.Default.Register<IFavouriteService, FavouriteService>();
            SimpleIoc.Default.Register<IDialogService, DialogService>();
            SimpleIoc.Default.Register<IMeetingDialogService, MeetingDialogService>();
            SimpleIoc.Default.Register<IJournalService, JournalService>();
            SimpleIoc.Default.Register<ICallingService, CallingService>();
            SimpleIoc.Default.Register<IGlobalSearchService, GlobalSearchService>();
            SimpleIoc.Default.Register<IOttService, OttService>();
            SimpleIoc.Default.Register<IExternalContactsService, ExternalContactsService>();
            SimpleIoc.Default.Register<IOttService, OttService>();
            SimpleIoc.Default.Register<IChatService, ChatService>();
            SimpleIoc.Default.Register<IWaitingRoomService, WaitingRoomService>();
            SimpleIoc.Default.Register<IGoogleAnalyticsService, GoogleAnalyticsService>();
            SimpleIoc.Default.Register<IReportProblemService, ReportProblemService>();
            SimpleIoc.Default.Register<ISendInviteService, SendInviteService>();
            SimpleIoc.Default.Register<ISignUpService, SignUpService>();
            SimpleIoc.Default.Register<ILiveStreamingService, LiveStreamingService>();
            SimpleIoc.Default.Register<IRoomConnectStatus, RoomConnectStatus>();
            SimpleIoc.Default.Register<DorriVo.Common.InterProcess.IDorriVoClientMessaging, DorriVo.Services.DorriVoClientMessaging>();
            SimpleIoc.Default.Register<ITaltalixCloudService, TaltalixCloudService>();
            SimpleIoc.Default.Register<IRestClient, RestClient>();
            SimpleIoc.Default.Register<IWhiteBoardService, WhiteBoardService>();
            SimpleIoc.Default.Register<IBreakoutRoomService, BreakoutRoomService>();
            SimpleIoc.Default.Register<IMessageProcesser, MessageProcesser>();
            SimpleIoc.Default.Register<IGroupsService, GroupsService>();
            SimpleIoc.Default.Register<INotificationsService, NotificationsService>();
            SimpleIoc.Default.Register<IElkLoggingService, ElkLoggingService>();
            // Passing true makes SimpleIoc build this service during registration. Whatever its
            // constructor resolves must therefore already be registered above this line. Every
            // other service in this method is built lazily, on first request.
            SimpleIoc.Default.Register<IBulkLoggingService, BulkLoggingService>(true);
            // Exactly one ISocketService implementation is registered, chosen by UsePubnub when
            // this method runs; the log line records which one.
            if (BaseGlobalVariables.Instance.UsePubnub())
            {
                Logger.Instance.Info(_entityIdentification, "Using Pubnub", true);
                SimpleIoc.Default.Register<ISocketService, PubnubService>();
            }
            else
            {
                Logger.Instance.Info(_entityIdentification, "Using Socket", true);
                SimpleIoc.Default.Register<ISocketService, SocketService>();
            }
            SimpleIoc.Default.Register<IVCService, VCService>();
            SimpleIoc.Default.Register<IGenericPubnubService, GenericPubnubService>();
        }

        /// <summary>
        /// Pairs views with view models through Register. A later pair for the same view model
        /// replaces the earlier view in the dictionary; otherwise the order does not matter.
        /// </summary>
        private static void RegisterViewAndViewModels()
        {
            Register<MainWindow, MainViewModel>();

            Register<LoginView, NORVITRO.ViewModels.LoginViewModel>();
            Register<JoinMeetingView, NORVITRO.ViewModels.JoinMeetingViewModel>();
	        Register<CreateMeetingView, CreateMeetingViewModel>();
            Register<ListMeetingsView, ListingMeetingsViewModel>();
            Register<ForgotPasswordView, ForgotPasswordViewModel>();
            Register<SamlIEView, NORVITRO.ViewModels.Login.SamlViewModel>();
	        Register<ConferenceView, ConferenceViewModel>();
            // Both conference view models map to the same ConferenceView type, so GetView hands
            // them the same cached view instance until ResetConference drops it.
            Register<ConferenceView, ViewModels.Conference.ConferenceViewModel2>();
            Register<IncomingView, IncomingViewModel>();
            Register<LeaveConferenceDialogView, LeaveConferenceDialogViewModel>();
            Register<MessagePopUpView, MessagePopUpViewModel>();
            Register<Views.Chat.RecentView, ViewModels.Chat.RecentDetailsViewModel>();
            Register<ChangePasswordView, ChangePasswordViewModel>();
	        Register<FeedbackView, NORVITRO.ViewModels.Conference.FeedbackViewModel>();
            Register<Views.DashBoard.HomePage, HomeViewModel>();
            Register<InviteContactView, InviteContactViewModel>();
            Register<DirectoryAndChannelView, DirectoryAndChannelViewModel>();
            Register<HostStartMeetingView, HostStartMeetingViewModel>();
            Register<MuteDialogView, MuteDialogViewModel>();
            Register<MeetingCalendersView, MeetingCalendersViewModel>();
            Register<InvitationSentView, InvitationSentViewModel>();
            Register<ChannelCreateOrEditView, ChannelCreateOrEditViewModel>();
            Register<DeleteChannelView, DeleteChannelViewModel>();
            Register<Views.Settings.CheckForUpdatesView, ViewModels.DashBoard.CheckForUpdatesViewModel>();
            Register<Views.Settings.WhatsNewView, ViewModels.DashBoard.WhatsNewViewModel>();
            Register<Views.Settings.SettingView, ViewModels.DashBoard.SettingsViewModel>();
	        Register<Views.AboutDorriVoView, AboutDorriVoViewModel>();
            Register<RecentProfileView, RecentProfileViewModel>();
            Register<CustomDialogBox, CustomDialogViewModel>();
            Register<PreLoginView, ViewModels.Login.PreLoginViewModel>();
            Register<Views.Settings.ReportProblemView, ReportProblemViewModel>();
            Register<Views.Login.EmailLoginView, ViewModels.Login.EmailLoginViewModel>();
            Register<Views.Login.MobileLoginView, ViewModels.Login.MobileLoginViewModel>();
            Register<Views.Login.SignUpWithInviteCodeView, ViewModels.Login.SignUpWithInviteCodeViewModel>();
            Register<Views.Login.SignUpView, ViewModels.Login.SignUpViewModel>();
            Register<DownloadFrameworkView, DownloadFrameworkViewModel>();
            Register<Views.Login.SignUpVerificationView, ViewModels.Login.SignUpVerificationViewModel>();
	        Register<Views.Webinar.MeetingOptionsSelectionView, SelectMeetingOptionsViewModel>();
            Register<CreateWebinarView, CreateWebinarViewModel>();
            Register<ListWebinarView, ListingWebinarViewModel>();
            Register<ProfileSettingsView, ProfileSettingsViewModel>();
            Register<CropProfilePicView, CropProfilePicViewModel>();
            Register<EventRecordingListView, EventRecordingListViewModel>();
            Register<AddInteroperabilityVTCView, AddInteroperabilityVtcViewModel>();
            Register<EditBreakRoom, EditBreakRoomViewModel>();
            Register<LeaveBreakoutRoom, LeaveBreakoutRoomViewModel>();
            Register<DialVCRoom, DialVCRoomViewModel>();
            Register<ShareMeetingView, ShareMeetingViewModel>();
            Register<Views.Settings.CheckForUpdatesView, ViewModels.DashBoard.CheckForUpdatesViewModel>();
            Register<ShareLocalWindowsPreviewView, ShareLocalWindowsViewModel>();
            Register<UnSignedInRestrictedMeetingView, UnSignedInRestrictedMeetingViewModel>();
            Register<VideoPreview, VideoPreViewModel>();
            Register<OutSideChatView, OutSideChatViewModel>();
            Register<InCallChatMessageView, InCallChatViewModel>();
	        Register<AddOrTransferCallToDeviceView, AddOrTransferCallToDeviceViewModel>();
            Register<InCallLiveStreamingView, InCallLiveStreamingViewModel>();
            Register<DTMFView, DtmfViewModel>();
	        Register<RewardedVoucherView, RewardedVoucherViewModel>();
            Register<ListLiveStreamingView, ListLiveStreamingViewModel>();
            Register<CreateOrEditLiveStreamingView, CreateOrEditLiveStreamingViewModel>();
	        Register<Views.Login.SignUpGuestView, ViewModels.Login.SignUpGuestViewModel>();
            Register<MeetingWebSupportedMessageView, MeetingWebSupportedMessageViewModel>();

            // The conference panel pairs are registered through the same Register path, so the
            // same overwrite and skip rules apply to them.
            ConferenceRegisterViewAndViewModels();

        }

        private static void ConferenceRegisterViewAndViewModels()
        {
            Register<HostOptionsView, HostControlsViewModel>();
            Register<ChangeLayoutView, ChangeLayoutViewModel>();
            Register<MoreOptionsView, MoreOptionsViewModel>();
            Register<InfoPopupView, InfoPopUpViewModel>();
            Register<ParticipantsView, ParticipantsViewModel>();
        }

        /// <summary>
        /// Registers the four listener view models by interface. ResetConference unregisters these
        /// interfaces and then calls this method again. Any interface added here also has to be
        /// dropped there, or its old instance would outlive the reset.
        /// </summary>
        private static void RegisterViewModels()
        {
            SimpleIoc.Default.Register<IConnectionListenerViewModel,ConnectionListenerViewModel>();
            SimpleIoc.Default.Register<IMessageListenerViewModel, MessageListenerViewModel>();
            SimpleIoc.Default.Register<IParticipantListenerViewModel, ParticipantListenerViewModel>();
            SimpleIoc.Default.Register<IRemoteWindowShareListenerViewModel, RemoteWindowShareListenerViewModel>();
        }

        /// <summary>
        /// Registers model interfaces with their implementations, built lazily like the services.
        /// The update model step also runs the install checks before it registers.
        /// </summary>
        private static void RegisterModels()
        {
            SimpleIoc.Default.Register<ITaltalixCloudLoginModel, TaltalixCloudLoginModel>();
            SimpleIoc.Default.Register<ILoginModel, LoginModel>();
            SimpleIoc.Default.Register<INotificationsModel, NotificationsModel>();
            SimpleIoc.Default.Register<IServiceUtility,ServiceUtility>();
            SimpleIoc.Default.Register<IGlobalSearchModel, GlobalSearchModel>();
            SimpleIoc.Default.Register<IScheduleModel, ScheduleModel>();
            SimpleIoc.Default.Register<IEnvironmentSwitchModel, EnvironmentSwitchModel>();
            SimpleIoc.Default.Register<IGroupsModel, GroupsModel>();
            SimpleIoc.Default.Register<IFavouriteModel, FavouriteModel>();
            SimpleIoc.Default.Register<IJoinMeetingModel, JoinMeetingModel>();
            RegisterUpdateModel();
            SimpleIoc.Default.Register<IExternalContactsModel, ExternalContactsModel>();
            SimpleIoc.Default.Register<IVCModel, VCModel>();
            SimpleIoc.Default.Register<IDirectCallingModel, DirectCallingModel>();
            SimpleIoc.Default.Register<IConferenceModel, ConferenceModel>();
            SimpleIoc.Default.Register<IContactsModel, ContactsModel>();
            SimpleIoc.Default.Register<IChatModel, ChatModel>();
            SimpleIoc.Default.Register<IAttachmentModel, AttachmentModel>();
            SimpleIoc.Default.Register<ILiveStreamingModel, LiveStreamingModel>();
            SimpleIoc.Default.Register<IParticipantsMap, ParticipantsMapModel>();
            SimpleIoc.Default.Register<IInComingCallModel, InComingCallModel>();
            SimpleIoc.Default.Register<IScreenShareModel, ScreenShareModel>();
            SimpleIoc.Default.Register<ITaltalixRoomModel, TaltalixRoomModel>();
        }
        
        
        /// <summary>
        /// Runs the install checks, then logs the MsiInstalled flag. MsiUpdateModel is registered
        /// as IVersionUpdateModel whatever that flag reads.
        /// </summary>
        private static void RegisterUpdateModel()
        {
            InstalledChecks();
            Logger.Instance.Info(_entityIdentification, $"MsiInstalled:{GlobalVariables.Instance.MsiInstalled}", true);
            SimpleIoc.Default.Register<IVersionUpdateModel, MsiUpdateModel>();
        }

        /// <summary>
        /// Runs before RegisterUpdateModel logs MsiInstalled; its results are not read directly
        /// here.
        /// </summary>
        private static void InstalledChecks()
        {
            UiUtility.EdgeBrowserInstalled();
            UiUtility.MsiInstalled();
        }

        /// <summary>
        /// Sets up AutoMapper's static Mapper with AutoMapperProfile, so mapping calls through the
        /// static API use the maps that profile defines. RegisterDependencies calls this once,
        /// after the views and before the models.
        /// </summary>
        private static void RegisterAutoMapper()
        {
            AutoMapper.Mapper.Initialize(cfg =>
            {
                cfg.AddProfile<AutoMapperProfile>();
            });
        }

        /// <summary>
        /// Returns the container's shared MainViewModel, built on first read and the same object on
        /// every later read. RegisterDependencies must already have registered MainViewModel.
        /// </summary>
        public static IViewModel MainViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<MainViewModel>();
            }
        }

        /// <summary>
        /// Drops the cached conference view model and view instances and the listener view models
        /// built over them, then registers them again, so the next meeting builds fresh objects.
        /// </summary>
        private void ResetConference(ResetConferenceViewsModels obj)
        {
            // A branch runs only when the container has already built that view model, so no
            // instance is created just to be thrown away. In both branches, viewModelType actually
            // holds the mapped view type, which is ConferenceView.
            if (_viewToViewModelMapping.ContainsKey(typeof(ConferenceViewModel))
                && SimpleIoc.Default.ContainsCreated<ConferenceViewModel>())
            {
                var viewModelType = _viewToViewModelMapping[typeof(ConferenceViewModel)];
                var viewModel = SimpleIoc.Default.GetInstance<ConferenceViewModel>();
                var view = SimpleIoc.Default.GetInstance(viewModelType) as IView;
                Logger.Instance.Info(_entityIdentification,
                    $"ResetConference 1, view model: {viewModel.GetHashCode()}, view: {view.GetHashCode()}", false);
                // Unregistering an instance removes only that cached object; the type registration
                // stays, and a later GetInstance would build a new one.
                SimpleIoc.Default.Unregister(viewModel);
                SimpleIoc.Default.Unregister(view);
            }

            if (_viewToViewModelMapping.ContainsKey(typeof(ViewModels.Conference.ConferenceViewModel2))
                && SimpleIoc.Default.ContainsCreated<ViewModels.Conference.ConferenceViewModel2>())
            {
                var viewModelType =
                    _viewToViewModelMapping[typeof(ViewModels.Conference.ConferenceViewModel2)];
                var viewModel = SimpleIoc.Default.GetInstance<ViewModels.Conference.ConferenceViewModel2>();
                // When the first branch ran, its ConferenceView instance is already gone, so this
                // GetInstance builds another ConferenceView, which is then logged and dropped.
                var view = SimpleIoc.Default.GetInstance(viewModelType) as IView;
                Logger.Instance.Info(_entityIdentification,
                    $"ResetConference 2, view model: {viewModel.GetHashCode()}, view: {view.GetHashCode()}", false);
                SimpleIoc.Default.Unregister(viewModel);
                SimpleIoc.Default.Unregister(view);
            }
            
            // Removes the ConferenceView registration and any instance still cached. After this,
            // the Unregister calls below find the view gone and only drop the view model
            // registrations and dictionary keys.
            if (SimpleIoc.Default.IsRegistered<ConferenceView>())
            {
                SimpleIoc.Default.Unregister<ConferenceView>();
            }
            // Unregistering before registering is required. Register skips types the container
            // already knows, so without this step the old view models would stay cached and be
            // handed out again.
            Unregister<ConferenceView, ConferenceViewModel>();
            Unregister<ConferenceView, ViewModels.Conference.ConferenceViewModel2>();
            // The new registrations hold no instances, so the next GetView for either conference
            // view model builds a new view and a new view model.
            Register<ConferenceView, ConferenceViewModel>();
            Register<ConferenceView, ViewModels.Conference.ConferenceViewModel2>();
            // The listener view models were built over the ended call's view model.
            SimpleIoc.Default.Unregister<IConnectionListenerViewModel>();
            SimpleIoc.Default.Unregister<IMessageListenerViewModel>();
            SimpleIoc.Default.Unregister<IParticipantListenerViewModel>();
            SimpleIoc.Default.Unregister<IRemoteWindowShareListenerViewModel>();
            // Rebinds the same four interfaces, so each is built again on its next request, now
            // over the new conference objects.
            RegisterViewModels();
        }
    }
}
