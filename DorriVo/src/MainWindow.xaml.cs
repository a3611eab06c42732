using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using MahApps.Metro.Controls;
using NORVITRO.Core;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Utilities;
using NORVITRO.ViewModels;
using NORVITRO.ViewModels.Chat;
using NORVITRO.ViewModels.Contacts;
using NORVITRO.ViewModels.DashBoard;
using NORVITRO.ViewModels.JoinMeeting;
using NORVITRO.Views;

namespace NORVITRO
{
    /// <summary>
    /// The application's main window. Its content is MainViewModel.ContentView; it also takes the
    /// messages that open screens over it (overlays, settings, report a problem, invites, guest
    /// join) and the meeting-wide ones nothing else listens for.
    /// </summary>
    public partial class MainWindow : MetroWindow, IView
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(MainWindow) };
        private OverlayWindow _overlayWindow;

        public MainWindow()
        {
            InitializeComponent();
            Messenger.Default.Register<OpenOverlayView>(this, OpenOverlayViewMethod);
            Messenger.Default.Register<CloseOverlayView>(this, CloseOverlayViewMethod);
            Messenger.Default.Register<JoinMeetingDto>(this, o => OnUiThread(() => JoinAsGuest()));
            Messenger.Default.Register<OpenSettingsPage>(this, o => OnUiThread(() => OpenSettings(o)));
            Messenger.Default.Register<ReportProblem>(this, o => OnUiThread(() => OpenOverlay<ReportProblemViewModel>()));
            Messenger.Default.Register<MeetingInvite>(this, o => OnUiThread(() => OpenInvite(o)));
            Messenger.Default.Register<NotificationRefresh>(this, o => OnUiThread(CountNotification));
            Messenger.Default.Register<CancelUploadFiles>(this, o => OnUiThread(() => SimpleIoc.Default.GetInstance<InCallChatViewModel>().CancelUploading()));
            Messenger.Default.Register<NotificationMessageForConference>(this, async o => await LeaveMeeting(o.Type));
            Messenger.Default.Register<WaitingRoomDialogModel>(this, o => OnUiThread(() => OpenWaitingRoom(o)));
        }

        private MainViewModel _viewModel => DataContext as MainViewModel;

        private void OnUiThread(Action action)
        {
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(OnUiThread));
                }
            });
        }

        private static IView OpenOverlay<TViewModel>() where TViewModel : class
        {
            var view = ViewModelLocator.GetView<TViewModel>();
            (view.DataContext as RootViewModel)?.OpenOverlayViews(view);
            return view;
        }

        /// <summary>Guest join: the preparation room, then the join form in guest mode.</summary>
        private static void JoinAsGuest()
        {
            Messenger.Default.Send(new PreparationRoomModel(false, true));
            Messenger.Default.Send(new StartMeeting { isJoinMeeting = true, isGuestUser = true });
        }

        private static void OpenSettings(OpenSettingsPage page)
        {
            var view = ViewModelLocator.GetView<SettingsViewModel>();
            var viewModel = (SettingsViewModel)view.DataContext;
            viewModel.SetOpeningView(page.SettingsOpenLocation);
            // The background list the tab change and the close apply the saved background from.
            viewModel.RefreshBackgroundImages();
            viewModel.TabSelectedIndex = page.OpenedTab;
            viewModel.OpenOverlayViews(view);
        }

        private static void OpenInvite(MeetingInvite invite)
        {
            var view = ViewModelLocator.GetView<InviteContactViewModel>();
            var viewModel = (InviteContactViewModel)view.DataContext;
            if (invite.DialogService is IDialogService dialogService)
            {
                viewModel.DialogService = dialogService;
            }
            viewModel.InviteFromMeeting = invite.InviteFromMeetings;
            viewModel.RoomTitle = invite.RoomTitle;
            viewModel.InCallInviteContactViewModel.InviteFromMeeting = invite.InviteFromMeetings;
            viewModel.InCallInviteContactViewModel.RoomTitle = invite.RoomTitle;
            viewModel.InCallInviteContactViewModel.UpdateRoomDetails(invite);
            viewModel.OpenOverlayViews(view);
        }

        /// <summary>
        /// A participant held in the lobby: the waiting room window, polling the room until the host
        /// admits (then the meeting is joined), denies or ends it.
        /// </summary>
        private static void OpenWaitingRoom(WaitingRoomDialogModel model)
        {
            var view = ViewModelLocator.GetView<HostStartMeetingViewModel>();
            var viewModel = (HostStartMeetingViewModel)view.DataContext;
            viewModel.Extension = model.Extension;
            viewModel.Pin = model.Pin;
            viewModel.Hash = model.Hash;
            viewModel.UserId = model.UserId;
            viewModel.WaitingRoomId = model.WaitingRoomId;
            viewModel.DisplayName = model.DisplayName;
            viewModel.ShareScreen = model.ShareScreen;
            viewModel.TransferCall = model.TransferCall;
            viewModel.MeetingTitle = model.Topic;
            viewModel.IsWaiting = model.IsWaitingEnabled;
            viewModel.DialogMessage = DorriVo.Common.Properties.Resources.WaitingRoomDialogTitle;
            // The camera and microphone choices made on the join screen carry over.
            viewModel.CameraStatus = model.Video;
            viewModel.AudioStatus = model.Audio;
            GlobalVariables.Instance.InWaitingRoom = GlobalVariables.Instance.IsWaitingRoomInProgress = true;
            viewModel.InitilizeCamera();
            viewModel.OpenWaitingRoomInSeparateWindow(view);
            viewModel.CheckRefreshTimer();
        }

        /// <summary>The signed-in user's picture beside the name (as the participants list shows one).</summary>
        private void OnProfilePicDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is CustomControls.CachedProfilePic picControl && picControl.DataContext is ProfilePicInfo profilePicInfo)
            {
                picControl.ValidateUrl(profilePicInfo);
            }
        }

        /// <summary>Each toast shown closes itself after the view model's toast interval.</summary>
        private void OnNotifyPopupOpened(object sender, EventArgs e) => _viewModel.RestartTimer();

        /// <summary>Hovering the search box opens the results, or the search history while nothing is typed.</summary>
        private void OnSearchMouseEnter(object sender, System.Windows.Input.MouseEventArgs e) => _viewModel.OpenGSPanelOnMouseEnter();

        /// <summary>A notification was added for the user: one more on the badge.</summary>
        private void CountNotification()
        {
            int.TryParse(_viewModel.NotificationsCount, out int count);
            _viewModel.NotificationsCount = (count + 1).ToString();
            _viewModel.IsNotificationsCountVisible = true;
        }

        /// <summary>
        /// Leaving, hanging up or ending the meeting for everyone: the meeting window's view model
        /// leaves the call; ending for everyone leaves as host (empty end type), the others as "self".
        /// </summary>
        private static async System.Threading.Tasks.Task LeaveMeeting(string type)
        {
            if (type != "LeaveMeeting" && type != "HangCall" && type != "EndAllMeeting")
            {
                return;
            }
            try
            {
                var conference = BaseGlobalVariables.Instance.ConferenceWindow?.DataContext as ConferenceViewModel;
                if (conference == null)
                {
                    return;
                }
                conference.EndType = type == "EndAllMeeting" ? string.Empty : "self";
                conference.AutoDisconnect = false;
                await conference.EventLeave();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(LeaveMeeting));
            }
        }

        private void OpenOverlayViewMethod(OpenOverlayView openOverlayView)
        {
            OnUiThread(() =>
            {
                GlobalVariables.Instance.CloseCurrentPopup();
                var uControl = (UserControl)openOverlayView.View;
                uControl.Background = new SolidColorBrush(Colors.White) { Opacity = 0.1 };
                // A second overlay stacks in the same grid cell, so the newest draws on top.
                if (_overlayWindow != null)
                {
                    _overlayWindow.grdOverlay.Children.Add(uControl);
                    return;
                }
                _viewModel.OpenOverlayViewMethod();
                _overlayWindow = new OverlayWindow
                {
                    DataContext = _viewModel,
                    Height = ActualHeight,
                    Width = ActualWidth,
                    // A maximized window reports its restore position, so the overlay goes to 0,0.
                    Left = WindowState == WindowState.Maximized ? 0 : Left,
                    Top = WindowState == WindowState.Maximized ? 0 : Top,
                    Owner = this,
                    Background = new SolidColorBrush(Colors.Black) { Opacity = 0.5 },
                    AllowsTransparency = openOverlayView.IsAllowsTransparency
                };
                _overlayWindow.grdOverlay.Children.Add(uControl);
                _overlayWindow.Show();
                _overlayWindow.WindowID = BaseGlobalVariables.Instance.UpdateExcludeWindowID(_overlayWindow);
                _overlayWindow.Closing += OnOverlayWindowClosing;
                ServiceUtility.SetWindowFocus(_overlayWindow);
            });
        }

        private void CloseOverlayViewMethod(CloseOverlayView closeOverlayView)
        {
            OnUiThread(() =>
            {
                if (_overlayWindow == null)
                {
                    return;
                }
                var children = _overlayWindow.grdOverlay.Children;
                if (closeOverlayView.IsClearAll)
                {
                    children.Clear();
                }
                else if (children.Count > 0)
                {
                    children.RemoveAt(children.Count - 1);
                }
                if (children.Count == 0)
                {
                    // Close raises OnOverlayWindowClosing, which nulls the field and runs the
                    // view-model close hook.
                    _overlayWindow.Close();
                }
                if (closeOverlayView.IsBringAppToForeGround)
                {
                    ServiceUtility.BringAppToForeGround(true, this);
                }
            });
        }

        private void OnOverlayWindowClosing(object sender, CancelEventArgs e)
        {
            BaseGlobalVariables.Instance.UpdateExcludeWindowID(null, ((OverlayWindow)sender).WindowID);
            // Also reached when the overlay is closed directly (Alt+F4), so the next open makes a
            // new overlay.
            if (ReferenceEquals(sender, _overlayWindow))
            {
                _overlayWindow = null;
                _viewModel.CloseOverlayViewMethod();
            }
        }
    }
}
