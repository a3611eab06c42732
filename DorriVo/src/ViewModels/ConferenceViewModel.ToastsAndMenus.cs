/*
 * Part of the conference view model that runs the in-meeting feedback surfaces and the participant
 * menus. It manages three surfaces: a priority sticky bar, a notification or warning bar with an
 * optional action button, and a generic toast shown in its own window. Showing a toast closes any
 * earlier toast and, for non-callers, the notification bar. Showing the notification bar closes
 * the toast, while the priority bar is left alone by both. Toast state lives in
 * `_genericToastInfo` and `_genericToastWindow`, which `DisplayToastMessageInApp` fills and
 * `CloseGenericToastMethod` clears. Participant menus are built from one master
 * `ContextMenuCollection` that per-participant filters copy from, and a chosen item's `Name` is
 * routed through the dictionary built in `ContextMenuMethodHandlerActions`.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Conference;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using DorriVo.Entities.Ui.Login;
using DorriVo.MediaEngine;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.Services;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Conference.DTOs;
using NORVITRO.Services;
using NORVITRO.Views;
using NORVITRO.Views.Conference;
using NORVITRO.Views.Login;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel : NORVITRO.Core.BaseViewModel, DorriVo.MediaEngine.Interfaces.IConferenceViewModel
    {
        /// <summary>
        /// Runs all its work inside `Dispatcher.Invoke` with an async lambda, so nothing runs when
        /// `App.Current` is null. `Invoke` returns once the lambda reaches its first incomplete
        /// await, so later steps such as stopping the share and refreshing participants can finish
        /// after this method has returned. Any exception inside is logged, not rethrown.
        /// </summary>
        public void HandleCoHostRevoke(string participantName, bool toastRequired = true)
        {
            App.Current?.Dispatcher.Invoke(async () =>
            {
                try
                {                    
                    CloseOverlayViews(false);
                    if (toastRequired)
                    {
                        // The resource text is formatted with `participantName` as its only
                        // argument, and `DisplayToastMessage` replaces any toast already on
                        // screen.
                        DisplayToastMessage(string.Empty, string.Format(DorriVo.Common.Properties.Resources.msgOnRevokeHostRights, participantName));
                    }
                    // Host state is cleared both in the bound properties and in the
                    // `_isCoHostCache` field. Host-only surfaces are hidden as well: the recorder,
                    // the waiting-room grid, both waiting popups and the notification bar.
                    IsCaller = false;
                    IsCoHost = false;
                    _isCoHostCache = false;
                    IsRecorderEnabled = false;
                    ParticipantsVM.IsWaitingRoomGridVisible = false;
                    IsNotificationBarVisible = false;
                    IsWaitingPopUp = false;
                    IsPIPWaitingPopUp = false;
                    // Only in classroom mode with a visible stop-share control. The third argument
                    // tells `StopSharedScreen` whether the current share is this participant's
                    // own, found by comparing `ShareParticipantId` with `CurrentParticipantURI`.
                    if (IsClassroomMode && IsShareStopVisible)
                    {                                                
                        await StopSharedScreen(false, null, ShareParticipantId == CurrentParticipantURI, false);
                    }

                    IsLargeMeetingBarVisible = false;
                    // On a silent revoke, any toast already showing is closed too. When a toast
                    // was requested, the new one stays, since it was just shown above.
                    if (!toastRequired)
                    {
                        CloseGenericToastMethod();
                    }
                    IsBreakoutTabVisible = false;
                    // `IsCaller` is already false at this point, so
                    // `HandleGeneralCoHostRequestStatus` on the next line always receives false
                    // from this path.
                    await CloseScreenShareCoHost();
                    HostControlsVM.HandleGeneralCoHostRequestStatus(IsCaller);
                    await ParticipantsVM.ParticipantsRenderingRefresh();
                    Logger.Instance.Info(_entityIdentification, $"CoHost rights revoked", true);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex);
                }
            });
        }
        /// <summary>
        /// Does nothing outside classroom mode. Otherwise it closes the share view by messenger,
        /// stops the share only if this participant owns it, and then broadcasts the whiteboard and
        /// chat-box refresh messages. `string.Equals` here is an ordinal comparison that returns
        /// false if only one side is null.
        /// </summary>
        private async Task CloseScreenShareCoHost()
        {
            if (!IsClassroomMode) return;
            IsCaller = false;
            MessengerInstance.Send(new NotificationMessageForConference("CloseShareScreenView"));
            if (string.Equals(ShareParticipantId, CurrentParticipantURI))
            {
                await StopSharedScreen(false, null, true, false);
            }

            MessengerInstance.Send(new WhiteboardRefreshModel() { IsCaller = this.IsCaller });
            // `IsCaller` was set false above, so in this method the value always reduces to
            // `IsUserInBreakout`. For example, a participant outside breakout rooms gets the chat
            // text box disabled.
            bool isEnabled = (this.IsUserInBreakout || (this.IsClassroomMode && this.IsCaller));
            MessengerInstance.Send(new RefreshChatBox() {IsChatTextEnable = isEnabled});
        }
        /// <summary>
        /// A no-op unless the video settings view is open. When it is, a re-render message is sent
        /// to whoever listens for `ReRenderSettingsModel`.
        /// </summary>
        private void RerenderSettings()
        {
            if (IsVideoSettingsOpened)
            {
                MessengerInstance.Send(new ReRenderSettingsModel());
            }
        }
        #region PriorityMessage
        /// <summary>
        /// Like the other bound properties in this part, the setter raises `PropertyChanged` on
        /// every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsPriorityBarVisible
        {
            get
            {
                return _isPriorityBarVisible;
            }
            set
            {
                _isPriorityBarVisible = value;
                RaisePropertyChanged(nameof(IsPriorityBarVisible));
            }
        }
        public bool IsPriorityBarAlignmentCenter
        {
            get
            {
                return _isPriorityBarAlignmentCenter;
            }
            set
            {
                _isPriorityBarAlignmentCenter = value;
                RaisePropertyChanged(nameof(IsPriorityBarAlignmentCenter));
            }
        }
        public string PriorityBarMessage
        {
            get
            {
                return _priorityBarMessage;
            }
            set
            {
                _priorityBarMessage = value;
                RaisePropertyChanged(nameof(PriorityBarMessage));
            }
        }
        /// <summary>
        /// Each read of the property builds a new `RelayCommand`, which calls
        /// `ClosePriorityBarMethod` with no can-execute check.
        /// </summary>
        public ICommand ClosePriorityBarCommand
        {
            get
            {
                return new RelayCommand(ClosePriorityBarMethod);
            }
        }
        /// <summary>
        /// Resets the priority bar to its hidden state and empties its text, so a later show never
        /// briefly displays an old message.
        /// </summary>
        private void ClosePriorityBarMethod()
        {
            IsPriorityBarVisible = false;
            PriorityBarMessage = string.Empty;
        }
        /// <summary>
        /// Closes the bar first, then sets the text before making it visible, so the new message is
        /// already bound when the bar appears. `alignCenter` defaults to true, and passing false
        /// sets `IsPriorityBarAlignmentCenter` to false. Neither the toast code nor the
        /// notification bar code closes this bar.
        /// </summary>
        private void DisplayPriorityStickyBar(string message, bool alignCenter = true)
        {
            ClosePriorityBarMethod();
            PriorityBarMessage = message;
            IsPriorityBarVisible = true;
            IsPriorityBarAlignmentCenter = alignCenter;
        }
        #endregion PriorityMessage
        #region MeetingNotification
        /// <summary>
        /// `DisplayAudienceStickyBar` sets this flag and `IsWarningBarVisible` as opposites, so at
        /// most one of the info and warning styles is shown at a time.
        /// </summary>
        public bool IsNotificationBarVisible
        {
            get
            {
                return _isNotificationBarVisible;
            }
            set
            {
                _isNotificationBarVisible = value;
                RaisePropertyChanged(nameof(IsNotificationBarVisible));
            }
        }
        /// <summary>
        /// Controlled separately from the info and warning flags: `DisplayAudienceStickyBar` sets
        /// it from its `isLargeMeeting` argument, and `CloseNotificationBarMethod` clears it.
        /// </summary>
        public bool IsLargeMeetingBarVisible
        {
            get
            {
                return _isLargeMeetingBarVisible;
            }
            set
            {
                _isLargeMeetingBarVisible = value;
                RaisePropertyChanged(nameof(IsLargeMeetingBarVisible));
            }
        }
        public string NotificationBarMessage
        {
            get
            {
                return _notificationBarMessage;
            }
            set
            {
                _notificationBarMessage = value;
                RaisePropertyChanged(nameof(NotificationBarMessage));
            }
        }
        public bool IsWarningBarVisible
        {
            get
            {
                return _isWarningBarVisible;
            }
            set
            {
                _isWarningBarVisible = value;
                RaisePropertyChanged(nameof(IsWarningBarVisible));
            }
        }
        public bool IsNotificationButtonVisible
        {
            get
            {
                return _isNotificationButtonVisible;
            }
            set
            {
                _isNotificationButtonVisible = value;
                RaisePropertyChanged(nameof(IsNotificationButtonVisible));
            }
        }
        /// <summary>
        /// Holds the caption for the bar's action button. None of the shown methods assigns it,
        /// including `DisplayAudienceStickyBar`.
        /// </summary>
        public string NotificationButtonText
        {
            get
            {
                return _notificationButtonText;
            }
            set
            {
                _notificationButtonText = value;
                RaisePropertyChanged(nameof(NotificationButtonText));
            }
        }
        /// <summary>
        /// The button click goes through `NotificationButtonMethod`, which acts on the
        /// `ButtonBarAction` stored when the bar was shown.
        /// </summary>
        public ICommand NotificationButtonCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    NotificationButtonMethod();
                });
            }
        }
        public ICommand CloseNotificationBarCommand
        {
            get
            {
                return new RelayCommand(CloseNotificationBarMethod);
            }
        }
        /// <summary>
        /// Hides every part of the bar and resets `_buttonBarAction` to `None`. After this, a stray
        /// button click does nothing until a new bar sets another action.
        /// </summary>
        private void CloseNotificationBarMethod()
        {
            IsNotificationBarVisible = false;
            IsLargeMeetingBarVisible = false;
            IsWarningBarVisible = false;
            IsNotificationButtonVisible = false;
            _buttonBarAction = ButtonBarAction.None;
        }
        /// <summary>
        /// Acts on the action stored by `DisplayAudienceStickyBar`; `None` and any value not listed
        /// fall through and do nothing. The bar is not closed here. `TurnOnDevicePermission`
        /// reloads the device list and, when the camera is on, restarts the preview using the
        /// panel's handle and size and the selected camera.
        /// </summary>
        private void NotificationButtonMethod()
        {
            switch (_buttonBarAction)
            {
                case ButtonBarAction.TurnOnDevicePermission:
                    LoadDevicesList(true);
                    if (CameraStatus)
                    {
                        TaltalixCallWrapper.GetInstance().ShowPreview(PanelHandle(), PanelWidth(), PanelHeight(), SelectedCamera);
                    }
                    break;
                case ButtonBarAction.LeaveMeeting:
                    LeaveMeetingMethod();
                    break;
            }
        }
        /// <summary>
        /// Clears the bar and any toast first, so the new bar starts from a clean state. `isInfo`
        /// picks between the info and warning styles, and the button shows exactly when an action
        /// is given. For example, `(msg, false, false, ButtonBarAction.LeaveMeeting)` shows the
        /// warning bar with a button, and a click then calls `LeaveMeetingMethod`.
        /// </summary>
        private void DisplayAudienceStickyBar(string toastMessage, bool isLargeMeeting = false, bool isInfo = true, ButtonBarAction buttonBarAction = ButtonBarAction.None)
        {
            CloseNotificationBarMethod();
            CloseGenericToastMethod();
            NotificationBarMessage = toastMessage;
            IsLargeMeetingBarVisible = isLargeMeeting;
            IsNotificationBarVisible = isInfo;
            IsWarningBarVisible = !isInfo;
            _buttonBarAction = buttonBarAction;
            IsNotificationButtonVisible = _buttonBarAction != ButtonBarAction.None;
        }
        #endregion MeetingNotification
        #region GenericToast
        public GenericToastModel GenericToastInfo
        {
            get
            {
                return _genericToastInfo;
            }
            set
            {
                _genericToastInfo = value;
                RaisePropertyChanged(nameof(GenericToastInfo));
            }
        }
        /// <summary>
        /// Passes `isManuallyClosed` as true. Outside PIP mode this brings the conference window to
        /// the foreground after the toast closes, which the timer and action paths do not do.
        /// </summary>
        public ICommand CloseGenericToastCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CloseGenericToastMethod(true);
                });
            }
        }
        /// <summary>
        /// The `ToastAction` comes from the command parameter of the toast button that was clicked.
        /// The awaited work runs in an async void lambda, so the command itself returns before that
        /// work ends.
        /// </summary>
        public ICommand ToastActionCommand
        {
            get
            {
                return new RelayCommand<ToastAction>(async (o) =>
                {
                    await ToastActionMethod(o);
                });
            }
        }
        /// <summary>
        /// Can be called from any thread. From a background thread the call is marshalled with
        /// `Dispatcher.Invoke`, which blocks the caller until the toast has been built. If
        /// `App.Current` is null, `CheckAccess` is treated as false and the null-conditional
        /// `Invoke` is skipped, so no toast appears.
        /// </summary>
        public void DisplayToastMessage(string title, string message, ToastType toastType = ToastType.Normal, ToastAction toastAction1 = ToastAction.None, ToastAction toastAction2 = ToastAction.None)
        {
            bool isBackgroundThread = !(App.Current?.Dispatcher.CheckAccess() ?? false);
            if (isBackgroundThread)
            {
                App.Current?.Dispatcher.Invoke(() =>
                {
                    DisplayToastMessageInApp(title, message, toastType, toastAction1, toastAction2);
                });
            }
            else
            {
                DisplayToastMessageInApp(title, message, toastType, toastAction1, toastAction2);
            }
        }
        /// <summary>
        /// Returns early without changes when `CheckWindowActive` rejects the title and message.
        /// Otherwise it closes any existing toast, so `_genericToastWindow` refers to at most one
        /// window. Non-callers also lose the notification bar at this point, while callers keep it
        /// next to the toast. Failures are logged, and a half-built toast may remain in the fields.
        /// </summary>
        private void DisplayToastMessageInApp(string title, string message, ToastType toastType, ToastAction toastAction1, ToastAction toastAction2)
        {
            try
            {
                if (!CheckWindowActive(title, message)) return;
                CloseGenericToastMethod();
                if (!IsCaller)
                {
                    CloseNotificationBarMethod();
                }
                // A null or empty title hides the header and sets its row height to "0"; any other
                // title uses "Auto". Giving any action turns the type into `Dialog`, as worked out
                // in `GetGenericToastType`.
                GenericToastInfo = new GenericToastModel
                {
                    Title = title,
                    Message = message,
                    ToastAction1 = toastAction1,
                    ToastAction2 = toastAction2,
                    IsHeaderVisible = !string.IsNullOrEmpty(title),
                    RowHeight = (string.IsNullOrEmpty(title))
                        ? "0"
                        : "Auto",
                    Type = GetGenericToastType(toastType, toastAction1, toastAction2)
                };
                // `SetToastIcons` reads the `_genericToastInfo` field directly, so it must run
                // after the model is assigned above.
                SetToastIcons();
                // Only toasts without buttons close on their own. A toast with any action stays
                // open until a button, the close command or another toast replaces it.
                if (toastAction1 == ToastAction.None && toastAction2 == ToastAction.None)
                {
                    _genericToastInfo.StartTimer();
                    _genericToastInfo.CloseNotifyTimer.Tick += OnCloseNotifyTimerTick;
                }
                // The window binds to this view model. In PIP mode it is topmost with no owner;
                // otherwise `HandleGenericToastPlacement` makes `ConfWindow` its owner.
                _genericToastWindow = new GenericToastWindow
                {
                    DataContext = this,
                    Topmost = IsInPIPMode
                };
                // Position and owner are set before `Show`, so the window first appears at its
                // final place.
                HandleGenericToastPlacement();
                _genericToastWindow.Show();
                // The ID returned for the newly registered window is kept on the window.
                // `CloseGenericToastMethod` passes it back with a null window when the toast
                // closes.
                _genericToastWindow.WindowID = GlobalInstance.UpdateExcludeWindowID(_genericToastWindow, DefaultValue.Zero);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, ex);
            }
        }
        /// <summary>
        /// For example, `(Warning, None, None)` gives `Warning`, while `(Warning, MicAllow, None)`
        /// gives `Dialog`. A `Dialog` toast then falls to the default branch of `SetToastIcons`.
        /// </summary>
        private static ToastType GetGenericToastType(ToastType toastType, ToastAction toastAction1, ToastAction toastAction2)
        {

            return (toastAction1 == ToastAction.None && toastAction2 == ToastAction.None) ? toastType : ToastType.Dialog;
        }
        /// <summary>
        /// Closing from the timer also unhooks this handler and stops the timer, so each
        /// auto-closing toast closes once.
        /// </summary>
        private void OnCloseNotifyTimerTick(object sender, EventArgs e)
        {
            CloseGenericToastMethod();
        }
        /// <summary>
        /// Does nothing when no toast window exists. In PIP mode the window has no owner; otherwise
        /// it is owned by `ConfWindow`. It is activated after it is moved.
        /// </summary>
        private void HandleGenericToastPlacement()
        {
            if (_genericToastWindow != null)
            {
                _genericToastWindow.Top = GetGenericToastTop();
                _genericToastWindow.Left = GetGenericToastLeft();
                _genericToastWindow.Owner = IsInPIPMode ? null : ConfWindow;
                _genericToastWindow.Activate();
            }
        }
        /// <summary>
        /// Returns 20 in PIP mode. When the conference window is not maximized, the result is 80
        /// below that window's top, so a window at Top 100 gives 180. When maximized, it returns a
        /// fixed 50 or 80 from `GetGenericToastFullScreenTop`.
        /// </summary>
        private double GetGenericToastTop()
        {
            if (IsInPIPMode)
            {
                return 20d;
            }
            else
            {
                if (ConfWindow.WindowState != WindowState.Maximized)
                {
                    return ConfWindow.Top + 80;
                }
                else
                {
                    return GetGenericToastFullScreenTop();
                }
            }

        }
        /// <summary>
        /// Uses 50 when the more-options view reports full screen and 80 otherwise.
        /// </summary>
        private double GetGenericToastFullScreenTop()
        {
            return MoreOptionsVM.IsFullScreen ? 50 : 80;
        }
        /// <summary>
        /// In PIP mode the toast is centred on the primary screen when its width is known. For a
        /// 1920-wide screen and a 400-wide toast, that gives 960 − 200 = 760. Otherwise the toast
        /// is right-aligned with a 30 margin inside the conference window, moved left by the side
        /// window's width when a tab is open. For example, Left 100, ActualWidth 1200 and toast 400
        /// give 870, or 570 with a 300-wide side window.
        /// </summary>
        private double GetGenericToastLeft()
        {
            double left;
            if (IsInPIPMode)
            {
                left = (SystemParameters.PrimaryScreenWidth / 2);
                if (_genericToastInfo.Width > DefaultValue.Zero)
                {
                    // Half the toast width is converted to a double through its string form before
                    // it is subtracted.
                    left = left - Double.Parse((_genericToastInfo.Width / 2).ToString());
                }
            }
            else
            {
                // Only a `Normal` window contributes its own `Left`; maximized and minimized
                // states start from 0.
                left = ConfWindow.WindowState == WindowState.Normal ? ConfWindow.Left : DefaultValue.Zero;
                if (this.IsAnyTabOpened && _meetingRightSideWindow != null)
                {
                    left = left - _meetingRightSideWindow.Width;
                }
                if (_genericToastInfo != null)
                {
                    left = left + ConfWindow.ActualWidth - _genericToastInfo.Width - 30;
                }
            }
            return left;
        }
        /// <summary>
        /// Handles the window and the timer model separately and does nothing when neither exists.
        /// The model field is cleared only when it has a `CloseNotifyTimer`. It is set directly
        /// rather than through `GenericToastInfo`, so no `PropertyChanged` is raised for it here.
        /// Errors are logged, not rethrown.
        /// </summary>
        private void CloseGenericToastMethod(bool isManuallyClosed = false)
        {
            try
            {
                if (_genericToastWindow != null)
                {
                    // The window's registration is undone with the ID saved at show time before
                    // the window is closed and the field is dropped.
                    GlobalInstance.UpdateExcludeWindowID(null, _genericToastWindow.WindowID);
                    _genericToastWindow.Close();
                    _genericToastWindow = null;
                    // Restores focus to the conference window only for a manual close outside PIP
                    // mode; timer and action closes pass false.
                    if (!IsInPIPMode & isManuallyClosed)
                    {
                        ServiceUtility.BringAppToForeGround(true, ConfWindow);
                    }
                }
                if (_genericToastInfo?.CloseNotifyTimer != null)
                {
                    _genericToastInfo.CloseNotifyTimer.Tick -= OnCloseNotifyTimerTick;
                    _genericToastInfo.StopTimer();
                    _genericToastInfo = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, ex);
            }
        }
        /// <summary>
        /// Picks the icons from resources by toast type. `Good` shows no close icon, `Warning` uses
        /// the orange close icon, and `Normal` uses the blue one. `Dialog` and any other type fall
        /// to the default branch, which shows no type icon and the blue close icon.
        /// </summary>
        private void SetToastIcons()
        {
            switch (_genericToastInfo.Type)
            {
                case ToastType.Good:
                    _genericToastInfo.Icon = Resources[ResourceConstants.SUCCESSTICKMARK];
                    _genericToastInfo.CloseIcon = string.Empty;
                    break;
                case ToastType.Warning:
                    _genericToastInfo.Icon = Resources[ResourceConstants.WARNINGICON];
                    _genericToastInfo.CloseIcon = Resources[ResourceConstants.CLOSEORANGE];
                    break;
                case ToastType.Normal:
                    _genericToastInfo.Icon = Resources[ResourceConstants.INFOICON];
                    _genericToastInfo.CloseIcon = Resources[ResourceConstants.BLUECLOSE];
                    break;
                default:
                    _genericToastInfo.Icon = string.Empty;
                    _genericToastInfo.CloseIcon = Resources[ResourceConstants.BLUECLOSE];
                    break;
            }
        }
        /// <summary>
        /// Closes the toast before acting, so the toast is gone even if the awaited call fails. The
        /// mic pair passes true only for `MicAllow`. The four camera actions pass true for
        /// `CameraAccept` or `CameraAllow` and false for `CameraLater` or `CameraDecline`. Any
        /// other value, including `None`, only closes the toast.
        /// </summary>
        private async Task ToastActionMethod(ToastAction toastAction)
        {
            CloseGenericToastMethod();
            switch (toastAction)
            {
                case ToastAction.MicAllow:
                case ToastAction.MicLater:
                    await UpdateMicOnRequestStatus(toastAction == ToastAction.MicAllow);
                    break;
                case ToastAction.CameraAllow:
                case ToastAction.CameraLater:
                case ToastAction.CameraAccept:
                case ToastAction.CameraDecline:
                    await UpdateCameraOnRequestStatus(toastAction == ToastAction.CameraAccept || toastAction == ToastAction.CameraAllow);
                    break;
                case ToastAction.AcceptStopRecording:
                    await StopRecording();
                    break;
                case ToastAction.LeaveMeeting:
                    LeaveMeeting();
                    break;
                case ToastAction.EndMeeting:
                    EndMeeting();
                    break;
            }
        }
        #endregion GenericToast
        #region Reactions
        /// <summary>
        /// Replaces `ReactionsList` with a new collection of eight reactions in the order listed,
        /// each paired with its image from resources.
        /// </summary>
        private void InitializeReactions()
        {
            ReactionsList = new ObservableCollection<ReactionData>();
            ReactionsList.Add(new ReactionData() { Name = Reactions.ThumbsUp, ReactionImage = Resources[ResourceConstants.REACTIONTHUMBUPICON] });
            ReactionsList.Add(new ReactionData() { Name = Reactions.Clap, ReactionImage = Resources[ResourceConstants.REACTIONCLAPICON] });
            ReactionsList.Add(new ReactionData() { Name = Reactions.Heart, ReactionImage = Resources[ResourceConstants.REACTIONAHEARTICON] });
            ReactionsList.Add(new ReactionData() { Name = Reactions.Celebration, ReactionImage = Resources[ResourceConstants.REACTIONCELEBRATEICON] });
            ReactionsList.Add(new ReactionData() { Name = Reactions.Smile, ReactionImage = Resources[ResourceConstants.REACTIONSMILEICON] });
            ReactionsList.Add(new ReactionData() { Name = Reactions.HeartEyes, ReactionImage = Resources[ResourceConstants.REACTIONHEARTEYESICON] });
            ReactionsList.Add(new ReactionData() { Name = Reactions.HighFive, ReactionImage = Resources[ResourceConstants.REACTIONHIGHFIVEICON] });
            ReactionsList.Add(new ReactionData() { Name = Reactions.Sad, ReactionImage = Resources[ResourceConstants.REACTIONSADICON] });
        }
        #endregion Reactions
        /// <summary>
        /// Maps each menu item `Name` to its handler. The async lambdas become async void
        /// `Action`s, so callers cannot await them, and exceptions after their first await do not
        /// reach `ContextMenuMethod`. Mute and UnMute share one method, and the three video entries
        /// share another, so the key alone does not choose a direction. Duplicate keys would throw
        /// when the dictionary is built.
        /// </summary>
        private void ContextMenuMethodHandlerActions()
        {
            _contextMenuMethodHandler = new Dictionary<string, Action>
            {
                {Constants.FilterByName, () =>
                        {
                            ParticipantsVM.FilterByNameMethod();                            
                        } },
                {Constants.SortAZText, async () =>
                        {
                           await ParticipantsVM.SortParticipantList(SortBy.AToZ);                          
                        } },
                {Constants.SortZAText, async () =>
                        {
                           await ParticipantsVM.SortParticipantList(SortBy.ZToA);                           
                        } },
                {Constants.SortStausText, async () =>
                        {
                           await ParticipantsVM.SortParticipantList(SortBy.Camera);                            
                        } },
                {Constants.SortMicText, async () =>
                        {
                           await ParticipantsVM.SortParticipantList(SortBy.Mic);                            
                        } },
                {Constants.AdmitAll, async () =>
                        {
                            await AdmitWaitingParticipantsMethod(true);                            
                        } },
                {Constants.RemoveAll, async () =>
                        {
                            await RemoveWaitingParticipantMethod(true);                            
                        } },
                {Constants.Mute, async () =>
                        {
                            await ParticipantAudioMethod();                            
                        } },
                {Constants.UnMute, async () =>
                        {
                            await ParticipantAudioMethod();                            
                        } },
                {Constants.StartVideo, async () =>
                        {
                            await ParticipantVideoMethod();                            
                        } },
                {Constants.AskToStartVideo, async () =>
                        {
                            await ParticipantVideoMethod();                            
                        } },
                {Constants.StopVideo, async () =>
                        {
                            await ParticipantVideoMethod();                            
                        } },
                {Constants.MakeCoHost, (() =>
                        {                            
                            OpenHostRightsShareDialog(true);
                        }) },
                {Constants.RevokeCoHost, (() =>
                        {                            
                            OpenHostRightsShareDialog(false);
                        }) },
                {Constants.LowerHand, async () =>
                        {                            
                            // The speaker-list variants act on `SelectedParticipant`, while the
                            // audience variants below act on `SelectedNonSpeaker`.
                            await ParticipantLowerHandMethod(ParticipantsVM.SelectedParticipant);                           
                        } },                
                {Constants.AudienceLowerHand, async () =>
                        {
                            await ParticipantLowerHandMethod(ParticipantsVM.SelectedNonSpeaker);                           
                        } },
                {Constants.RemoveParticipants, async () =>
                        {
                            await ParticipantEndCallMethod(ParticipantsVM.SelectedNonSpeaker);                            
                        } },
                {Constants.Remove, async () =>
                        {
                            await ParticipantEndCallMethod(ParticipantsVM.SelectedParticipant);                            
                        } },
                {Constants.ShareWindow, async () =>
                        {
                            // `ShowShareItems(true)` is used for sharing a single window, and
                            // `ShowShareItems(false)` for sharing the entire screen.
                            await ShowShareItems(true);
                        } },
                {Constants.ShareEntireScreen, async () =>
                        {
                            await ShowShareItems(false);
                        } },
                {Constants.ShareWhiteBoard, async () =>
                        {
                            await StartWhiteBoardShare();
                        } }
        };
        }
        /// <summary>
        /// Builds the share options, then the reactions, then the handler dictionary that
        /// `ContextMenuMethod` looks up.
        /// </summary>
        private void AddContextMenuCollection()
        {
            AddShareOptions();
            InitializeReactions();
            ContextMenuMethodHandlerActions();
        }
        /// <summary>
        /// `Task.Delay(0)` returns an already completed task, so the method continues
        /// synchronously. Unknown names are ignored, and the matched handler is started but not
        /// awaited.
        /// </summary>
        public override async Task ContextMenuMethod(string menuParameter)
        {
            await Task.Delay(DefaultValue.Zero);
            if (_contextMenuMethodHandler.ContainsKey(menuParameter))
            {
                _contextMenuMethodHandler[menuParameter].Invoke();
            }
        }
        #region ParticipantMenuList
        /// <summary>
        /// Builds the master list that the filters copy from, holding eleven entries. The two
        /// entries created with `IsRequired` false are the audience-only items that
        /// `FilterAudienceContextMenuItems` picks. The lower-hand label appears twice, under
        /// different names.
        /// </summary>
        private void AddParticipantMenuCollection()
        {
            ContextMenuCollection = new ObservableCollection<ContextMenuData>();
            ContextMenuCollection.Add(new ContextMenuData() { Label = DorriVo.Common.Properties.Resources.lblMute, Name = Constants.Mute });
            ContextMenuCollection.Add(new ContextMenuData() { Label = DorriVo.Common.Properties.Resources.lblUnmute, Name = Constants.UnMute });
            ContextMenuCollection.Add(new ContextMenuData() { Label = DorriVo.Common.Properties.Resources.StartVideoLbl, Name = Constants.StartVideo });
            ContextMenuCollection.Add(new ContextMenuData() { Label = DorriVo.Common.Properties.Resources.StopVideoLbl, Name = Constants.StopVideo });
            ContextMenuCollection.Add(new ContextMenuData() { Label = DorriVo.Common.Properties.Resources.strAskToStartVideo, Name = Constants.AskToStartVideo });
            ContextMenuCollection.Add(new ContextMenuData() { Label = DorriVo.Common.Properties.Resources.TextLowerHand, Name = Constants.LowerHand });
            ContextMenuCollection.Add(new ContextMenuData() { Label = DorriVo.Common.Properties.Resources.StrCoHost, Name = Constants.MakeCoHost });
            ContextMenuCollection.Add(new ContextMenuData() { Label = DorriVo.Common.Properties.Resources.strRemoveCoHost, Name = Constants.RevokeCoHost });
            ContextMenuCollection.Add(new ContextMenuData() { Label = DorriVo.Common.Properties.Resources.strRemove, Name = Constants.Remove });
            ContextMenuCollection.Add(new ContextMenuData() { Label = DorriVo.Common.Properties.Resources.TextLowerHand, Name = Constants.AudienceLowerHand, IsRequired = false });
            ContextMenuCollection.Add(new ContextMenuData() { Label = DorriVo.Common.Properties.Resources.strRemoveFromCall, Name = Constants.RemoveParticipants, IsRequired = false });
        }
        /// <summary>
        /// Looks only at items with `IsRequired` false. "Remove from call" is always added, and the
        /// audience lower-hand item is added only while the participant's hand is raised. Items are
        /// appended without clearing the participant's collection first.
        /// </summary>
        private void FilterAudienceContextMenuItems(ParticipantsModel participantsModel)
        {
            ContextMenuCollection.Where(x => !x.IsRequired).ToList().ForEach(p =>
            {
                if (p.Name == Constants.AudienceLowerHand && participantsModel.IsHandRaise)
                {
                    participantsModel.ContextMenuCollection.Add(p);
                }
                if (p.Name == Constants.RemoveParticipants)
                {
                    participantsModel.ContextMenuCollection.Add(p);
                }
            });
        }
        /// <summary>
        /// Applies only the audio, video and remove checks, so hand-raise and co-host items are
        /// never offered through this filter.
        /// </summary>
        private void FilterVCContextMenuItems(ParticipantsModel participantsModel)
        {
            ContextMenuCollection.ToList().ForEach(p =>
            {
                AppendMuteUnMuteLabel(participantsModel, p);
                AppendStartStopVideoLabel(participantsModel, p);
                AppendRemoveLabel(participantsModel, p);
            });
        }
        /// <summary>
        /// Each master item is tested by every helper, but each helper matches fixed names, so the
        /// result follows the master list's order. For example, an unmuted participant with a
        /// raised hand gets Mute and the lower-hand item, but not Unmute.
        /// </summary>
        private void FilterParticipantContextMenuItems(ParticipantsModel participantsModel)
        {
            ContextMenuCollection.ToList().ForEach(p =>
            {
                AppendMuteUnMuteLabel(participantsModel, p);
                AppendStartStopVideoLabel(participantsModel, p);
                AppendHandRaiseLabel(participantsModel, p);
                AppendHostCoHostLabel(participantsModel, p);
                AppendRemoveLabel(participantsModel, p);
            });
        }
        /// <summary>
        /// Exactly one of the pair is added. A true `IsAudioStatus` offers Mute, and a false one
        /// offers Unmute.
        /// </summary>
        private void AppendMuteUnMuteLabel(ParticipantsModel participantsModel, ContextMenuData contextMenuData)
        {
            if (contextMenuData.Name == Constants.UnMute && (!participantsModel.IsAudioStatus))
            {
                participantsModel.ContextMenuCollection.Add(contextMenuData);
            }
            if (contextMenuData.Name == Constants.Mute && (participantsModel.IsAudioStatus))
            {
                participantsModel.ContextMenuCollection.Add(contextMenuData);
            }
        }
        /// <summary>
        /// Stop video is offered only while `IsVideoStatus` is true. The start and ask-to-start
        /// items are decided by the helpers `AppendStartVideoLabel` calls.
        /// </summary>
        private void AppendStartStopVideoLabel(ParticipantsModel participantsModel, ContextMenuData contextMenuData)
        {
            AppendStartVideoLabel(participantsModel, contextMenuData);
            if (contextMenuData.Name == Constants.StopVideo && (participantsModel.IsVideoStatus))
            {
                participantsModel.ContextMenuCollection.Add(contextMenuData);
            }
        }
        /// <summary>
        /// The ask-to-start and start-video helpers each decide on their own, in that order,
        /// whether to add the item.
        /// </summary>
        private void AppendStartVideoLabel(ParticipantsModel participantsModel, ContextMenuData contextMenuData)
        {
            AppendAskToStartVideoLabelMessage(participantsModel, contextMenuData);
            AppendStartVideoLabelMessage(participantsModel, contextMenuData);
        }
        /// <summary>
        /// Adds the speaker-list lower-hand item only while the participant's hand is raised.
        /// </summary>
        private void AppendHandRaiseLabel(ParticipantsModel participantsModel, ContextMenuData contextMenuData)
        {
            if (contextMenuData.Name == Constants.LowerHand && (participantsModel.IsHandRaise))
            {
                participantsModel.ContextMenuCollection.Add(contextMenuData);
            }
        }
        /// <summary>
        /// Each item follows its own visibility flag on the participant model, so both are added if
        /// both flags are true and neither if both are false.
        /// </summary>
        private void AppendHostCoHostLabel(ParticipantsModel participantsModel, ContextMenuData contextMenuData)
        {
            if (contextMenuData.Name == Constants.MakeCoHost && (participantsModel.IsMakeHostVisible))
            {
                participantsModel.ContextMenuCollection.Add(contextMenuData);
            }
            if (contextMenuData.Name == Constants.RevokeCoHost && (participantsModel.IsRevokeHostVisible))
            {
                participantsModel.ContextMenuCollection.Add(contextMenuData);
            }
        }
        #endregion ParticipantMenuList
    }
}
