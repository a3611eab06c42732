/*
 * Builds role-dependent participant context menus and shows three kinds of floating toast windows:
 * network quality, mic alert and device error. Each Display… method moves onto the UI dispatcher
 * and runs its checks, which include whether a toast is needed and whether the conference windows
 * are active. It then fills a NetworkToastModel, binds it to a new NetworkInfoWindow, positions it
 * with a Handle…Placement method and shows it. Each toast keeps its own window and model field
 * pair. A non-Good network toast closes the generic, device and mic toasts first, since all three
 * share the same top position. Toggling the network quality button repositions every open toast.
 */
using agora.rtc;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Conference.DTOs;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.ViewModels.Conference;
using NORVITRO.Views.Conference;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Ui.Conference;
using DorriVo.Entities.Ui.Login;
using DorriVo.MediaEngine.Conference;
using MahApps.Metro.Controls;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel : BaseViewModel, DorriVo.MediaEngine.Interfaces.IConferenceViewModel
    {
        #region Properties

        #region Generic Methods
        /// <summary>
        /// Adds the Remove entry only for participants who are neither host nor co-host, so hosts
        /// can never be removed through this menu; entries with other names are ignored.
        /// </summary>
        private void AppendRemoveLabel(ParticipantsModel participantsModel, ContextMenuData contextMenuData)
        {
            if (contextMenuData.Name == Constants.Remove && !participantsModel.IsHost && !participantsModel.IsCoHost)
            {
                participantsModel.ContextMenuCollection.Add(contextMenuData);
            }
        }

        /// <summary>
        /// ContextMenuItemsUpdate function
        /// </summary>
        public void ContextMenuItemsUpdate(string type, ParticipantsModel participantsModel)
        {
            // A null model or a null menu collection leaves everything untouched rather than
            // throwing.
            if (participantsModel?.ContextMenuCollection == null)
            {
                return;
            }
            // Clearing first means every call rebuilds the menu from scratch, so repeated updates
            // never duplicate entries.
            participantsModel.ContextMenuCollection.Clear();

            // Only "audience" and "participant" rebuild the menu; any other type string leaves it
            // empty after the clear above.
            switch (type)
            {
                case "audience":
                    FilterAudienceContextMenuItems(participantsModel);
                    break;
                case "participant":
                    // When IsVcParticipantVisible is set, the VC filter builds the menu instead of
                    // the regular participant filter.
                    if (!participantsModel.IsVcParticipantVisible)
                    {
                        FilterParticipantContextMenuItems(participantsModel);
                    }
                    else
                    {
                        FilterVCContextMenuItems(participantsModel);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// All three rules require the participant's video to be off. The host and co-host rules
        /// also exclude the local user, while the rule for ordinary participants does not check
        /// IsSelfUser.
        /// </summary>
        private void AppendAskToStartVideoLabelMessage(ParticipantsModel participantsModel, ContextMenuData contextMenuData)
        {
            AppendAskToStartVideoLabelOthers(participantsModel, contextMenuData);
            AppendAskToStartVideoLabelHost(participantsModel, contextMenuData);
            AppendAskToStartVideoLabelCoHost(participantsModel, contextMenuData);
        }
        /// <summary>
        /// AppendAskToStartVideoLabelCoHost
        /// </summary>
        private void AppendAskToStartVideoLabelCoHost(ParticipantsModel participantsModel, ContextMenuData contextMenuData)
        {
            if (contextMenuData.Name == Constants.AskToStartVideo && participantsModel.IsCoHost && !participantsModel.IsSelfUser && !participantsModel.IsVideoStatus)
            {
                participantsModel.ContextMenuCollection.Add(contextMenuData);
            }
        }

        /// <summary>
        /// AppendAskToStartVideoLabelHost
        /// </summary>
        private void AppendAskToStartVideoLabelHost(ParticipantsModel participantsModel, ContextMenuData contextMenuData)
        {
            if (contextMenuData.Name == Constants.AskToStartVideo && participantsModel.IsHost && !participantsModel.IsSelfUser && !participantsModel.IsVideoStatus)
            {
                participantsModel.ContextMenuCollection.Add(contextMenuData);
            }
        }

        /// <summary>
        /// AppendAskToStartVideoLabelOthers
        /// </summary>
        private void AppendAskToStartVideoLabelOthers(ParticipantsModel participantsModel, ContextMenuData contextMenuData)
        {
            if (contextMenuData.Name == Constants.AskToStartVideo && !participantsModel.IsHost && !participantsModel.IsCoHost && !participantsModel.IsVideoStatus)
            {
                participantsModel.ContextMenuCollection.Add(contextMenuData);
            }
        }

        /// <summary>
        /// AppendStartVideoLabel
        /// </summary>
        private void AppendStartVideoLabelMessage(ParticipantsModel participantsModel, ContextMenuData contextMenuData)
        {
            // StartVideo is offered only to the local user, and only while that user is host or
            // co-host and has video off.
            AppendStartVideoLabelForSelfCoHost(participantsModel, contextMenuData);
            AppendStartVideoLabelForSelfHost(participantsModel, contextMenuData);
        }
        private void AppendStartVideoLabelForSelfHost(ParticipantsModel participantsModel, ContextMenuData contextMenuData)
        {
            if (contextMenuData.Name == Constants.StartVideo && participantsModel.IsHost && participantsModel.IsSelfUser && !participantsModel.IsVideoStatus)
            {
                participantsModel.ContextMenuCollection.Add(contextMenuData);
            }
        }
        private void AppendStartVideoLabelForSelfCoHost(ParticipantsModel participantsModel, ContextMenuData contextMenuData)
        {
            if (contextMenuData.Name == Constants.StartVideo && participantsModel.IsCoHost && participantsModel.IsSelfUser && !participantsModel.IsVideoStatus)
            {
                participantsModel.ContextMenuCollection.Add(contextMenuData);
            }
        }

        #endregion
        #region Network/Mic Alerts
        public NetworkToastModel NetworkToastInfo
        {
            get { return _networkToastInfo; }
            set
            {
                _networkToastInfo = value;
                RaisePropertyChanged(nameof(NetworkToastInfo));
            }
        }

        /// <summary>
        /// A new RelayCommand is created on every read of this property; the bound ActionToastType
        /// tells the close handler which toast the button belongs to.
        /// </summary>
        public ICommand CloseNetworkMessageToastsCommand => new RelayCommand<ActionToastType>(o =>
        {
            CloseUserActionToastsMethod(o);
        });
        /// <summary>
        /// The async lambda makes this an async void handler, so the command returns before
        /// UserActionMethod completes.
        /// </summary>
        public ICommand NetworkMessageActionCommand => new RelayCommand<ActionToastType>(async o =>
        {
            await UserActionMethod(o);
        });

        private void DisplayNetworkToastMessage(NetworkQualityType networkQualityMode)
        {
            // With no running Application, CheckAccess is treated as false and the
            // null-conditional Invoke does nothing, so no toast is shown; Invoke is synchronous,
            // so callers on other threads wait for the UI work.
            if (App.Current?.Dispatcher.CheckAccess() ?? false)
            {
                DisplayNetworkToastMessageInApp(networkQualityMode);
            }
            else
            {
                App.Current?.Dispatcher.Invoke(() => DisplayNetworkToastMessageInApp(networkQualityMode));
            }
        }
        private void DisplayNetworkToastMessageInApp(NetworkQualityType networkQualityMode)
        {
            try
            {
                // Stored before the title and message are read because every Get… helper below
                // branches on this field rather than on the parameter.
                _networkQualityMode = networkQualityMode;
                var title = GetNetworkTitle();
                var message = GetNetworkMessage();

                // This check may also refresh an already visible toast in place, in which case
                // nothing further is created.
                if (!CheckIsNotificationRequired(title, message))
                {
                    return;
                }

                // Unlike the mic and device toasts, which are dropped when the windows are
                // inactive, a network change pulls the conference window forward, except in PIP
                // mode.
                if (!CheckWindowActive(title, message) && !IsInPIPMode)
                {
                    ServiceUtility.BringAppToForeGround(true, ConfWindow);
                }

                // Recovery to Good replaces the warning window with an ordinary generic toast
                // instead of a NetworkInfoWindow.
                if (networkQualityMode == NetworkQualityType.Good)
                {
                    CloseNetworkMessageToastsMethod();

                    DisplayToastMessage(
                        title,
                        message,
                        DorriVo.Entities.Enums.ToastType.Normal);

                    return;
                }

                // The other toasts are closed first because all of them are placed at the same top
                // offset and would overlap. Closing the mic toast this way also resets its
                // manually-closed flag.
                CloseGenericToastMethod(false);
                CloseDeviceErrorsToastsMethod();
                CloseMicAlertMessageToastsMethod();

                NetworkToastInfo = new NetworkToastModel
                {
                    NetworkToastTitle = title,
                    NetworkToastMessage = message,
                    NetworkToastIcon = GetNetworkIcon(),
                    NetworkToastWidth = GetMessageWidth(),
                    NetworkToastActionTitle = GetNetworkActionText(),
                    NetworkToastActionTitleInPIP = GetNetworkActionTextForPIP(),
                    ActionToastType = ActionToastType.NetworkAlert
                };
                // The window's DataContext is the view model so its buttons reach the commands
                // above, while only the inner border is bound to the toast model.
                _networkInfoWindow = new NetworkInfoWindow
                {
                    DataContext = this,
                    Topmost = IsInPIPMode
                };
                _networkInfoWindow.bdrUserAction.DataContext = NetworkToastInfo;
                // Placement runs before Show so the window appears at its final position; it also
                // closes the generic toast again.
                HandleNetworkInfoPlacement();
                _networkInfoWindow.Show();
                // The returned ID is kept so CloseNetworkMessageToastsMethod can unregister this
                // window from the exclude list.
                _networkInfoWindow.WindowID = GlobalInstance.UpdateExcludeWindowID(_networkInfoWindow);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_cvmEntityIdentification, GAConstants.GA_ParticipantPanel, "DisplayNetworkPopupMessage", e);
            }
        }

        /// <summary>
        /// Returns false in two cases. The first is Poor quality while already in audio-only mode,
        /// because the toast's only action would be to switch to that mode. The second is a
        /// non-Good change while the window is still visible, where the existing model is updated
        /// instead of opening a second window. A Good change with the window open returns true so
        /// the caller can close it.
        /// </summary>
        private bool CheckIsNotificationRequired(string title, string message)
        {
            if (_networkQualityMode == NetworkQualityType.Poor && LayoutVM.IsAudioOnlyMode)
            {
                Logger.Instance.LogWarningMessage(_cvmEntityIdentification, "Network is poor and participant already in AudioOnlyMode", "CheckIsNotificationRequired");
                return false;
            }

            if (_networkQualityMode != NetworkQualityType.Good &&
                _networkInfoWindow?.IsVisible == true)
            {
                _networkToastInfo.NetworkToastTitle = title;
                _networkToastInfo.NetworkToastMessage = message;
                _networkToastInfo.NetworkToastIcon = GetNetworkIcon();
                _networkToastInfo.NetworkToastWidth = GetMessageWidth();
                _networkToastInfo.NetworkToastActionTitle = GetNetworkActionText();
                _networkToastInfo.NetworkToastActionTitleInPIP = GetNetworkActionTextForPIP();
                return false;
            }

            return true;
        }
        /// <summary>
        /// Only Poor quality gets an action label; for Bad the label is empty.
        /// </summary>
        private string GetNetworkActionTextForPIP()
        {
            return _networkQualityMode == NetworkQualityType.Poor ? DorriVo.Common.Properties.Resources.SwitchToAudioOnlyMode : string.Empty;
        }
        private string GetNetworkActionText()
        {
            return _networkQualityMode == NetworkQualityType.Poor ? DorriVo.Common.Properties.Resources.AudioOnlyMode : string.Empty;
        }
        /// <summary>
        /// The final branch covers Poor and any other non-Good, non-Bad value; PIP mode picks the
        /// variant of the text used in PIP mode.
        /// </summary>
        private string GetNetworkMessage()
        {
            if (_networkQualityMode == NetworkQualityType.Good)
            {
                return DorriVo.Common.Properties.Resources.InCallStableInternetMessage;
            }
            else if (_networkQualityMode == NetworkQualityType.Bad)
            {
                return IsInPIPMode ? DorriVo.Common.Properties.Resources.InCallUnstableInternetMessagePIPMode : DorriVo.Common.Properties.Resources.InCallUnstableInternetMessage;
            }
            else
            {
                return IsInPIPMode ? DorriVo.Common.Properties.Resources.InCallPoorInternetMessagePIPMode : DorriVo.Common.Properties.Resources.InCallPoorInternetMessage;
            }
        }
        private string GetNetworkTitle()
        {
            if (_networkQualityMode == NetworkQualityType.Good)
            {
                return DorriVo.Common.Properties.Resources.StableNetworkNow;
            }
            else if (_networkQualityMode == NetworkQualityType.Bad)
            {
                return DorriVo.Common.Properties.Resources.UnstableInternetConnection;
            }
            else
            {
                return DorriVo.Common.Properties.Resources.PoorInternetConnection;
            }
        }
        private string GetNetworkIcon()
        {
            if (_networkQualityMode == NetworkQualityType.Good)
            {
                return Resources[ResourceConstants.SUCCESSTICKMARK];
            }
            else
            {
                return Resources[ResourceConstants.ORANGEINFO];
            }
        }
        /// <summary>
        /// PIP mode always gets 190. Otherwise Good gets 240, Poor gets 310 (room for the action
        /// label) and Bad falls through to 230.
        /// </summary>
        private int GetMessageWidth()
        {
            if (IsInPIPMode)
            {
                return 190;
            }
            if (_networkQualityMode == NetworkQualityType.Good)
            {
                return 240;
            }
            else if (_networkQualityMode == NetworkQualityType.Poor)
            {
                return 310;
            }
            return 230;
        }
        /// <summary>
        /// The window is unregistered before closing because its WindowID is read from the
        /// instance; setting the model to null raises the change notification bound views rely on.
        /// </summary>
        private void CloseNetworkMessageToastsMethod()
        {
            if (_networkInfoWindow != null)
            {
                GlobalInstance.UpdateExcludeWindowID(null, _networkInfoWindow.WindowID);
                _networkInfoWindow.Close();
                _networkInfoWindow = null;
            }
            NetworkToastInfo = null;
        }
        /// <summary>
        /// The toast is closed unconditionally, but the audio-only switch happens only if quality
        /// is still Poor and the layout is not already audio-only.
        /// </summary>
        private async Task NetworkMessageActionMethod()
        {
            CloseNetworkMessageToastsMethod();
            if (_networkQualityMode == NetworkQualityType.Poor && !LayoutVM.IsAudioOnlyMode)
            {
                await LayoutVM.SwitchAudioOnlyModeMethod(null, false);
            }
        }
        /// <summary>
        /// Width is recomputed because PIP mode may have changed since the toast opened. Example
        /// for a Poor toast: 310 / 2 = 155, plus 30 gives 185 as the offset, with a gap of 160 used
        /// when the network button is selected.
        /// </summary>
        private void HandleNetworkInfoPlacement(bool canCloseGenericToast = true)
        {
            if (canCloseGenericToast)
            {
                CloseGenericToastMethod(false);
            }

            if (_networkInfoWindow != null && _networkToastInfo != null)
            {
                _networkToastInfo.NetworkToastWidth = GetMessageWidth();
                _networkInfoWindow.Top = GetMicAlertTop();
                GetMonitorSize(out double monitorWidth, out _);
                double toastWidth = _networkToastInfo.NetworkToastWidth / 2d;
                _networkInfoWindow.Left = GetToastLeft(monitorWidth, toastWidth + 30, 160);
                _networkInfoWindow.Owner = IsInPIPMode ? null : ConfWindow;
                _networkInfoWindow.Activate();
            }
        }
        #endregion -Network/Mic Alerts

        #region Mic Alerts
        public NetworkToastModel MicAlertToastInfo
        {
            get { return _micAlertToastInfo; }
            set
            {
                _micAlertToastInfo = value;
                RaisePropertyChanged(nameof(MicAlertToastInfo));
            }
        }

        /// <summary>
        /// Same dispatcher pattern as the network toast: it runs inline on the UI thread, otherwise
        /// it waits on a synchronous Invoke, and nothing happens without an Application.
        /// </summary>
        private void DisplayMicAlertToastMethod(string title, string message)
        {
            if (App.Current?.Dispatcher.CheckAccess() ?? false)
            {
                DisplayMicAlertToastMethodInApp(title, message);
            }
            else
            {
                App.Current?.Dispatcher.Invoke(() => DisplayMicAlertToastMethodInApp(title, message));
            }
        }
        private void DisplayMicAlertToastMethodInApp(string title, string message)
        {
            try
            {
                // Once the user closes a mic alert manually, further alerts are suppressed until
                // some close passes manuallyClosed false. Mic alerts are also dropped outright
                // when the conference windows are not active.
                if (_isMicAlertPopupManuallyClosed || !CheckIsMicAlertRequired(title) || !CheckWindowActive(title, message))
                {
                    return;
                }
                MicAlertToastInfo = new NetworkToastModel
                {
                    NetworkToastTitle = title,
                    NetworkToastMessage = message,
                    NetworkToastWidth = GetMicAlertMessageWidth(),
                    NetworkToastActionTitle = GetMicAlertActionText(),
                    NetworkToastActionTitleInPIP = GetMicAlertActionText(),
                    ActionToastType = ActionToastType.MicAlert,
                    NetworkToastIcon = Resources[ResourceConstants.BLUEALERT]
                };
                _micAlertsWindow = new NetworkInfoWindow
                {
                    DataContext = this,
                    Topmost = IsInPIPMode
                };
                _micAlertsWindow.bdrUserAction.DataContext = MicAlertToastInfo;
                HandleMicAlertPlacement();
                _micAlertsWindow.Show();
                _micAlertsWindow.WindowID = GlobalInstance.UpdateExcludeWindowID(_micAlertsWindow);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_cvmEntityIdentification, GAConstants.GA_ParticipantPanel, "DisplayNetworkPopupMessage", e);
            }
        }
        /// <summary>
        /// Offers Mute while MicStatus is true and Unmute otherwise, so the action always toggles
        /// the current mic state.
        /// </summary>
        private string GetMicAlertActionText()
        {
            return MicStatus ? DorriVo.Common.Properties.Resources.lblMute : DorriVo.Common.Properties.Resources.lblUnmute;
        }
        /// <summary>
        /// An "are you speaking" prompt is pointless while MicStatus is true, and a
        /// background-noise prompt is pointless while it is false. Only one mic alert window is
        /// allowed at a time. With the default empty title, only the visibility check can block.
        /// </summary>
        private bool CheckIsMicAlertRequired(string title = "")
        {
            if (MicStatus && title == DorriVo.Common.Properties.Resources.AreYouSpeaking)
            {
                Logger.Instance.LogWarningMessage(_cvmEntityIdentification, "User already Unmuted while speaking", "CheckIsMicAlertRequired");
                return false;
            }
            else if (!MicStatus && title == DorriVo.Common.Properties.Resources.BackgroundNoiseLbl)
            {
                Logger.Instance.LogWarningMessage(_cvmEntityIdentification, "User already Muted when Background Noise detected", "CheckIsMicAlertRequired");
                return false;
            }
            else if (_micAlertsWindow?.IsVisible == true)
            {
                Logger.Instance.LogWarningMessage(_cvmEntityIdentification, "Mic-Alert toast already open", "CheckIsMicAlertRequired");
                return false;
            }

            Logger.Instance.Info(_cvmEntityIdentification, $"Mic-Alert toast required for: {title}", true);
            return true;
        }
        private void HandleMicAlertPlacement(bool canCloseGenericToast = true)
        {
            if (canCloseGenericToast)
            {
                CloseGenericToastMethod(false);
            }

            if (_micAlertsWindow != null && _micAlertToastInfo != null)
            {
                _micAlertToastInfo.NetworkToastWidth = GetMicAlertMessageWidth();
                _micAlertsWindow.Top = GetMicAlertTop();
                GetMonitorSize(out double monitorWidth, out _);
                // The width is padded by 120 before halving. Example: 240 + 120 = 360, halved to
                // 180, plus 20 gives an offset of 200, with a gap of 130.
                double toastWidth = (_micAlertToastInfo.NetworkToastWidth + 120) / 2d;
                _micAlertsWindow.Left = GetToastLeft(monitorWidth, toastWidth + 20, 130);
                _micAlertsWindow.Owner = IsInPIPMode ? null : ConfWindow;
                _micAlertsWindow.Activate();
            }
        }
        /// <summary>
        /// All three toasts use this top. In PIP mode it is a fixed 20. For a normal window it is
        /// 70 below the window's top edge. When maximized it is an absolute 40 in full-screen mode
        /// or 70 otherwise.
        /// </summary>
        private double GetMicAlertTop()
        {
            if (IsInPIPMode)
            {
                return 20;
            }
            return ConfWindow.WindowState != WindowState.Maximized ? ConfWindow.Top + 70 : GetMicAlertFullScreenTop();
        }
        private double GetMicAlertFullScreenTop()
        {
            return MoreOptionsVM.IsFullScreen ? 40 : 70;
        }
        /// <summary>
        /// The flag is overwritten on every close, so any close without manuallyClosed true
        /// re-enables mic alerts.
        /// </summary>
        private void CloseMicAlertMessageToastsMethod(bool manuallyClosed = false)
        {
            if (_micAlertsWindow != null)
            {
                GlobalInstance.UpdateExcludeWindowID(null, _micAlertsWindow.WindowID);
                _micAlertsWindow.Close();
                _micAlertsWindow = null;
            }
            MicAlertToastInfo = null;
            _isMicAlertPopupManuallyClosed = manuallyClosed;
        }
        private int GetMicAlertMessageWidth()
        {
            if (IsInPIPMode)
            {
                return 200;
            }
            return 240;
        }
        #endregion -Mic Alerts

        #region Network Quality
        /// <summary>
        /// Opening the network panel refreshes its statistics. Every toggle then re-places all
        /// three toasts, because GetToastLeftInternal shifts them by a gap while the button is
        /// selected. Each placement call also closes the generic toast.
        /// </summary>
        public bool IsNetworkQualityButtonSelected
        {
            get
            {
                return _isNetworkQualityButtonSelected;
            }
            set
            {
                _isNetworkQualityButtonSelected = value;
                RaisePropertyChanged("IsNetworkQualityButtonSelected");
                if (_isNetworkQualityButtonSelected)
                {
                    ShowNetworkInfoMethod();
                }
                HandleMicAlertPlacement();
                HandleNetworkInfoPlacement();
                HandleDeviceErrorPlacement();
            }
        }

        private void ShowNetworkInfoMethod()
        {
            try
            {
                // Without a stats provider the method returns early, so NetworkInfo keeps its
                // previous value.
                ITaltalixCallStatsObjectProvider callStats = TaltalixCallWrapper.GetInstance().GetCallStatsProvider();
                if (callStats == null) { return; }
                RtcStats rtc = callStats.GetRtcStats();
                // The receive loss, send loss and last-mile delay values from the RTC stats are
                // inserted into localized format strings.
                NetworkInfo = new NetworkStatusModel
                {
                    ReceiveLossRate = string.Format(DorriVo.Common.Properties.Resources.ReceiveLossText, rtc.rxPacketLossRate),
                    SendLossRate = string.Format(DorriVo.Common.Properties.Resources.SendLossText, rtc.txPacketLossRate),
                    Latency = string.Format(DorriVo.Common.Properties.Resources.LatencyText, rtc.lastmileDelay)
                };
                // The label follows _networkQualityBarMode, which is a separate field from the
                // _networkQualityMode that drives the toasts.
                UpdateNetworkStatusLabel();
            }
            catch (Exception e)
            {
                // A failure is reported as an analytics event for the network icon click as well
                // as logged.
                GAUtility.TrackGAEvent(DorriVo.Constant.GAConstants.GA_InsideCall
                    , DorriVo.Constant.GAConstants.GA_NetworkIconClick, DorriVo.Constant.GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, e);
            }
        }
        private void UpdateNetworkStatusLabel()
        {
            // Each known quality sets the icon and text and records which colour label was shown.
            // Any other value leaves both unset on the freshly created model.
            switch (_networkQualityBarMode)
            {
                case NetworkQualityType.Good:
                    NetworkInfo.NetworkPopupDisplayIcon = Resources[ResourceConstants.SUCCESSTICKMARK];
                    NetworkInfo.NetworkPopupDisplayText = DorriVo.Common.Properties.Resources.GoodInternetLbl;
                    GAUtility.TrackGAEvent(DorriVo.Constant.GAConstants.GA_InsideCall
                        , DorriVo.Constant.GAConstants.GA_NetworkIconClick, DorriVo.Constant.GAConstants.GA_GreenLabel);
                    break;
                case NetworkQualityType.Bad:
                    NetworkInfo.NetworkPopupDisplayIcon = Resources[ResourceConstants.ORANGEINFO];
                    NetworkInfo.NetworkPopupDisplayText = DorriVo.Common.Properties.Resources.UnstableInternetLbl;
                    GAUtility.TrackGAEvent(DorriVo.Constant.GAConstants.GA_InsideCall
                        , DorriVo.Constant.GAConstants.GA_NetworkIconClick, DorriVo.Constant.GAConstants.GA_OrangeLabel);
                    break;
                case NetworkQualityType.Poor:
                    NetworkInfo.NetworkPopupDisplayIcon = Resources[ResourceConstants.POORNETWORKINFO];
                    NetworkInfo.NetworkPopupDisplayText = DorriVo.Common.Properties.Resources.PoorInternetLbl;
                    GAUtility.TrackGAEvent(DorriVo.Constant.GAConstants.GA_InsideCall
                        , DorriVo.Constant.GAConstants.GA_NetworkIconClick, DorriVo.Constant.GAConstants.GA_RedLabel);
                    break;
                default:
                    break;
            }
        }
        #endregion -Network Quality

        #region Device Errors
        public NetworkToastModel DeviceErrorToastInfo
        {
            get { return _deviceErrorToastInfo; }
            set
            {
                _deviceErrorToastInfo = value;
                RaisePropertyChanged(nameof(DeviceErrorToastInfo));
            }
        }
        /// <summary>
        /// Clearing DeviceErrorToastInfo matters because CheckIsDeviceErrorRequired treats a null
        /// title as "no device error showing".
        /// </summary>
        private void CloseDeviceErrorsToastsMethod()
        {
            if (_deviceErrorsWindow != null)
            {
                _deviceErrorsWindow?.Close();
                _deviceErrorsWindow = null;
            }

            DeviceErrorToastInfo = null;
        }
        private void DisplayDeviceErrorMethod(string title, string message)
        {
            // Device error toasts are opt-in: a missing config or a flag that is not true disables
            // them entirely.
            if (GlobalInstance.AppConfig?.IsDeviceErrorPopupEnabled != true)
            {
                return;
            }

            if (App.Current?.Dispatcher.CheckAccess() ?? false)
            {
                DisplayDeviceErrorMethodInApp(title, message);
            }
            else
            {
                App.Current?.Dispatcher.Invoke(() => DisplayDeviceErrorMethodInApp(title, message));
            }
        }
        private void DisplayDeviceErrorMethodInApp(string title, string message)
        {
            try
            {
                // The priority check runs against the still-current toast, so it must happen
                // before the close below clears it.
                if (!CheckIsDeviceErrorRequired(title) || !CheckWindowActive(title, message))
                {
                    return;
                }
                // A newly accepted device error always replaces the previous one, so at most one
                // device toast exists.
                CloseDeviceErrorsToastsMethod();

                DeviceErrorToastInfo = new NetworkToastModel
                {
                    NetworkToastTitle = title,
                    NetworkToastMessage = message,
                    NetworkToastWidth = IsInPIPMode ? 200 : 240,
                    NetworkToastIcon = GetDeviceErrorIcon(title),
                    ActionToastType = ActionToastType.DeviceError,
                    NetworkToastActionTitle = string.Empty,
                    NetworkToastActionTitleInPIP = string.Empty
                };
                _deviceErrorsWindow = new NetworkInfoWindow
                {
                    DataContext = this,
                    Topmost = IsInPIPMode
                };
                _deviceErrorsWindow.bdrUserAction.DataContext = DeviceErrorToastInfo;
                HandleDeviceErrorPlacement();
                _deviceErrorsWindow.Show();
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_cvmEntityIdentification, GAConstants.GA_ParticipantPanel, "DisplayDeviceError", e);
            }
        }
        private string GetDeviceErrorIcon(string title)
        {
            return IsDeviceGeneralError(title) ? Resources[ResourceConstants.ORANGEINFO] :
                Resources[ResourceConstants.BLUEALERT];
        }
        /// <summary>
        /// A new error is shown when none is displayed, or when it is a general audio or video
        /// error replacing a more specific one. Example: a current VideoDeviceBusy toast with a new
        /// general audio error returns true. A current general video error with a new general audio
        /// error returns false.
        /// </summary>
        private bool CheckIsDeviceErrorRequired(string title)
        {
            if (string.IsNullOrEmpty(DeviceErrorToastInfo?.NetworkToastTitle) ||
                (IsDeviceGeneralError(title) && !IsDeviceGeneralError(DeviceErrorToastInfo.NetworkToastTitle)))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only the two general error labels count; any other title, including the device-busy
        /// label, is treated as specific.
        /// </summary>
        private bool IsDeviceGeneralError(string title)
        {
            return title == DorriVo.Common.Properties.Resources.GeneralAudioErrorLbl || title == DorriVo.Common.Properties.Resources.GeneralVideoErrorLbl;
        }
        private void HandleDeviceErrorPlacement(bool canCloseGenericToast = true)
        {
            if (canCloseGenericToast)
            {
                CloseGenericToastMethod(false);
            }

            if (_deviceErrorsWindow != null && _deviceErrorToastInfo != null)
            {
                _deviceErrorToastInfo.NetworkToastWidth = IsInPIPMode ? 200 : 240;
                _deviceErrorsWindow.Top = GetMicAlertTop();
                GetMonitorSize(out double monitorWidth, out _);
                double toastWidth = _deviceErrorToastInfo.NetworkToastWidth / 2d;
                // Example outside PIP mode: 240 / 2 = 120, plus 40 gives an offset of 160, with a
                // gap of 130.
                _deviceErrorsWindow.Left = GetToastLeft(monitorWidth, toastWidth + 40, 130);
                _deviceErrorsWindow.Owner = IsInPIPMode ? null : ConfWindow;
                _deviceErrorsWindow.Activate();
            }
        }
        /// <summary>
        /// For audio, the toast should close when the mic is off and the current toast is the
        /// general audio error. For video, it should close when the camera is off and the toast is
        /// the general video error or the device-busy error.
        /// </summary>
        private bool IsDeviceErrorsCloseRequired(bool isAudio)
        {
            if (isAudio && !MicStatus && DeviceErrorToastInfo?.NetworkToastTitle == DorriVo.Common.Properties.Resources.GeneralAudioErrorLbl)
            {
                return true;
            }
            if (!isAudio && !CameraStatus)
            {
                return DeviceErrorToastInfo?.NetworkToastTitle == DorriVo.Common.Properties.Resources.GeneralVideoErrorLbl || DeviceErrorToastInfo?.NetworkToastTitle == DorriVo.Common.Properties.Resources.VideoDeviceBusyLbl;
            }
            return false;
        }
        #endregion - Device Errors
        #endregion -Properties

        #region Methods
        /// <summary>
        /// Closes any open popup and passes false to UpdateWindowResizeMode while the overlay is
        /// shown; CloseOverlayViewMethod passes true.
        /// </summary>
        public void OpenOverlayViewMethod()
        {
            GlobalInstance.CloseCurrentPopup();
            UpdateWindowResizeMode(false);
        }
        public void CloseOverlayViewMethod()
        {
            UpdateWindowResizeMode(true);
        }

        /// <summary>
        /// The toast paths in this file call this on the UI thread, where the first branch returns
        /// the real state.
        /// </summary>
        public bool CheckWindowActive(string title, string message)
        {
            if (App.Current?.Dispatcher.CheckAccess() ?? false)
            {
                return CheckWindowActiveState(title, message);
            }
            else
            {
                App.Current?.Dispatcher.Invoke(() => CheckWindowActiveState(title, message));
            }
            return false;
        }
        /// <summary>
        /// Minimized windows always block toasts. Otherwise it is enough for either the conference
        /// window or the right-side meeting window to qualify. An exception is logged and treated
        /// as inactive.
        /// </summary>
        private bool CheckWindowActiveState(string title, string message)
        {

            try
            {
                if (IsWindowsMinimized())
                {
                    Logger.Instance.Info(_cvmEntityIdentification, $"Windows are minimized, Title: {title}, Message: {message}");
                    return false;
                }

                if (CheckWindowActive(ConfWindow, message) ||
                    CheckWindowActive(_meetingRightSideWindow, message))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_cvmEntityIdentification, e);
            }
            return false;
        }
        /// <summary>
        /// Outside PIP mode, windows count as minimized when the main window is active, the
        /// conference window is missing, or either meeting window is minimized. In PIP mode this is
        /// always false.
        /// </summary>
        private bool IsWindowsMinimized()
        {
            return !IsInPIPMode && (GlobalInstance.IsMainWindowActive() || ConfWindow == null || ConfWindow.WindowState == WindowState.Minimized ||
                _meetingRightSideWindow?.WindowState == WindowState.Minimized);
        }
        /// <summary>
        /// In PIP mode any existing window counts as active, regardless of its state or focus.
        /// </summary>
        private bool CheckWindowActive(MetroWindow window, string message)
        {
            if (window == null)
            {
                return false;
            }
            if (IsInPIPMode)
            {
                Logger.Instance.Info(_cvmEntityIdentification, $"Window: Name {window.Title}, IsInPIPMode {IsInPIPMode}," +
                    $" WindowState {window.WindowState}, Topmost {window.Topmost}, Message {message}");
                return true;
            }

            if (IsWindowActive(window))
            {
                Logger.Instance.Info(_cvmEntityIdentification, $"Window Name {window.Title}, IsInPIPMode {IsInPIPMode}," +
                    $" WindowState {window.WindowState}, IsActive {window.IsActive}, Message {message}");
                return true;
            }
            return false;
        }
        private bool IsWindowActive(MetroWindow window)
        {
            // A window qualifies only if it is focused, visible and not minimized.
            return !IsInPIPMode && window.WindowState != WindowState.Minimized && window.IsActive && window.IsVisible;
        }
        private double GetToastLeft(double monitorWidth, double messageWidth, double networkStatusPopupGap)
        {
            // In PIP mode the toast is centred on the primary screen, ignoring monitorWidth and
            // the gap. Example: 1920 / 2 = 960, minus an offset of 185 gives a left of 775.
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            if (IsInPIPMode)
            {
                screenWidth /= 2;
                if (messageWidth > 0)
                {
                    screenWidth -= messageWidth;
                }
                return screenWidth;
            }
            return GetToastLeftInternal(monitorWidth, messageWidth, networkStatusPopupGap);
        }
        private double GetToastLeftInternal(double monitorWidth, double messageWidth, double networkStatusPopupGap)
        {
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            // Non-maximized example: Left 100 and Width 1200 with an offset of 160 gives 100 +
            // (600 - 160) = 540. An open tab with a 400-wide right window moves it left by 200, to
            // 340.
            double confWindowPosition = ConfWindow.Left + (ConfWindow.Width / 2 - messageWidth);
            if (IsAnyTabOpened && _meetingRightSideWindow != null)
            {
                confWindowPosition -= _meetingRightSideWindow.Width / 2;
            }

            // For a maximized window the position is based on the monitor width and actual width
            // instead, then adjusted by GetMaximizedLeft.
            double confWindowMonitorSizePosition = monitorWidth / 2 + (ConfWindow.ActualWidth / 2 - messageWidth);
            confWindowMonitorSizePosition = GetMaximizedLeft(screenWidth, confWindowMonitorSizePosition);

            double left = (ConfWindow.WindowState == WindowState.Maximized ? confWindowMonitorSizePosition : confWindowPosition) - 100;
            // The gap is added only when the network button is selected, a right-side window
            // exists and the conference window is not maximized. Continuing the example: 340 - 100
            // = 240, plus 130 gives 370.
            double toastLeft = IsNetworkQualityButtonSelected && _meetingRightSideWindow != null &&
                ConfWindow.WindowState != WindowState.Maximized ? left + networkStatusPopupGap : left;
            // Together with the 100 subtracted above, this leaves a net shift of 20 to the left.
            // In the example, 370 + 80 gives a left of 450.
            return toastLeft + 80;
        }
        #endregion -Methods
    }
}
