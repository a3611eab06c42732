/*
 * Holds the sharing and picture-in-picture state of the conference view model, and starts and
 * stops local monitor, window and whiteboard shares. ShowShareItems either shares a monitor
 * directly or opens the share picker view, and StartShareSelectedItem routes a picked item to the
 * monitor path or the window path. Both start paths run on the UI dispatcher. Each one sends an
 * override message if a remote share is running, prepares the UI through HandleUIForScreenShare,
 * starts the share through the screen share model and keeps the chosen item as the current,
 * re-shareable item. StopSharedScreen picks one stop route from its arguments and the current
 * flags, then shows a stop toast built from the flags it read on entry.
 */
using GalaSoft.MvvmLight.Command;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using DorriVo.Entities.Ui.Login;
using NORVITRO.Core;
using NORVITRO.ViewModels.Conference;
using NORVITRO.Views;
using NORVITRO.Views.Conference;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Connector.Model;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel : IConferenceViewModel
    {
        #region Events

        /// <summary>
        /// Event to initiate sharing process
        /// </summary>
        public event SharingInProgressDelegate SharingInProgressEvent;

        #endregion

        #region Public Properties
        /// <summary>
        /// To check weather conference is sharing the screen or whiteboard
        /// </summary>
        public bool IsAnySharingGoingOn => GlobalInstance.SharingOn || GlobalInstance.RemoteSharingOn || IsScreenShared || IsWhiteBoardShared;

        /// <summary>
        /// To check weather conference is sharing the screen or whiteboard
        /// </summary>
        public bool IsSharing
        {
            // The value is recomputed from the flags on every read, so a value given to the setter
            // is overwritten on the next get. For example, IsWhiteBoardShared true with
            // RemoteSharingOn true reads as false unless IsScreenShared is also true.
            get
            {
                _isSharing = IsScreenShared || (IsWhiteBoardShared && !GlobalInstance.RemoteSharingOn);
                return _isSharing;
            }
            set
            {
                _isSharing = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// To check weather whiteboard is sharing from local or not.
        /// </summary>
        public bool IsWhiteBoardShared
        {
            get => _isWhiteBoardShared;
            set
            {
                _isWhiteBoardShared = value;
                // Every assignment forwards the status to the call wrapper, even one that repeats
                // the current value, and it does so before bindings are notified.
                TaltalixCallWrapper.GetInstance().SetWhiteboardStatus(_isWhiteBoardShared);
                RaisePropertyChanged();
                // IsSharing is derived from this flag, so its bindings are refreshed as well.
                RaisePropertyChanged(nameof(IsSharing));
            }
        }

        /// <summary>
        /// To check weather EDGE Installation popup is open or not.
        /// </summary>
        public bool IsEdgeInstallationPopupOpen
        {
            get => _isEdgeInstallationPopupOpen;
            set
            {
                _isEdgeInstallationPopupOpen = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// To check weather screen is sharing is in progress (Starting sequence).
        /// </summary>
        public bool SharingInProgress
        {
            get => _sharingInProgress;
            set
            {
                _sharingInProgress = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// To check weather screen sharing is Initiated (Intermediate State before Sharing In Progress).
        /// </summary>
        public bool SharingInitiated
        {
            get => _sharingInitiated;
            set
            {
                _sharingInitiated = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Override Text for sharing other participants screens.
        /// </summary>
        public string ShareOverrideMessage
        {
            get => _shareOverrideMessage;
            set
            {
                _shareOverrideMessage = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// To check weather Override is sucessful sharing or not.
        /// </summary>
        public bool IsOverride
        {
            get => _isOverride;
            set
            {
                _isOverride = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// To check weather screen is sharing from local or not.
        /// </summary>
        public bool IsScreenShared
        {
            get => _isScreenShared;
            set
            {
                _isScreenShared = value;
                RaisePropertyChanged();
                // IsSharing is derived from this flag, so its bindings are refreshed as well.
                RaisePropertyChanged(nameof(IsSharing));
            }
        }

        /// <summary>
        /// To display Share Label of screen share.
        /// </summary>
        public string ShareLabel
        {
            get => _shareLabel;
            set
            {
                _shareLabel = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Width of Share label
        /// </summary>
        public string ShareLabelWidth
        {
            get => _shareLabelWidth;
            set
            {
                _shareLabelWidth = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// To check weather share label is visible or not. 
        /// </summary>
        public bool IsShareLabelVisible
        {
            get => _isShareLabelVisible;
            set
            {
                _isShareLabelVisible = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// To check weather share stop button is visible or not. 
        /// </summary>
        public bool IsShareStopVisible
        {
            get => _isShareStopVisible;
            set
            {
                _isShareStopVisible = value;
                RaisePropertyChanged();
            }
        }

        public string ShareParticipantName
        {
            get => _shareParticipantName;
            set
            {
                _shareParticipantName = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// To check Pip is normal or not.
        /// </summary>
        public bool SmallPipBottomBar
        {
            get => _smallPipBottomBar;
            set
            {
                // A change only takes effect if the value differs and the conference window
                // exists. Otherwise the stored value stays as it was, and nothing is sent, raised
                // or moved.
                if (_smallPipBottomBar != value && ConfWindow != null)
                {
                    _smallPipBottomBar = value;
                    // IsReset is true only when the small bar is turned on and the participant map
                    // holds at most one entry. For example, turning it on with 3 participants
                    // gives false.
                    var pipWindowData = new PipWindowData()
                    {
                        IsReset = _smallPipBottomBar && !(ParticipantMap.Count() > 1),
                    };
                    MessengerInstance.Send(pipWindowData);
                    RaisePropertyChanged();
                    // These properties depend on the PIP bar size, so their bindings are refreshed
                    // together with it.
                    RaisePropertyChanged(nameof(ShowRecording));
                    RaisePropertyChanged(nameof(IsPoorNetworkPopupShow));
                    RaisePropertyChanged(nameof(IsSpeakerLabelVisible));
                    // The conference window stays above other windows for as long as the small PIP
                    // bar is on.
                    ConfWindow.Topmost = SmallPipBottomBar;
                }
            }
        }

        /// <summary>
        /// To check weather Pip is open or not.
        /// </summary>
        public bool IsInPIPMode
        {
            get => _isInPIPMode;
            set
            {
                // A repeated assignment is ignored, so the floating window is opened or closed
                // once per real change.
                if (_isInPIPMode != value)
                {
                    _isInPIPMode = value;
                    RaisePropertyChanged();
                    // The window parameters are set before the floating window is opened or
                    // closed, so either step sees the new mode.
                    SetPIPWindowParameters();
                    if (_isInPIPMode)
                    {
                        OpenPIPFloatingWindow();

                    }
                    else
                    {
                        ClosePIPFloatingWindow();
                    }
                }
            }
        }

        /// <summary>
        /// To check weather other participants Video is visible or not in PIP.
        /// </summary>
        public bool IsVideoHideInPIP
        {
            get => _isVideoHideInPIP;
            set
            {
                _isVideoHideInPIP = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Height of the PIP window.
        /// </summary>
        public double PIPHeight
        {
            get => _pipHeight;
            set
            {
                _pipHeight = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Width of the PIP window.
        /// </summary>
        public double PIPWidth
        {
            // The width that is read back is 40 less than the stored width when recording isn't
            // shown. For example, a stored 300 reads as 260.
            get => ShowRecording ? _pipWidth : _pipWidth - 40;
            set
            {
                _pipWidth = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// For PIP waiting bubble visibility.
        /// </summary>
        public bool IsPIPWaitingPopUp
        {
            get => _isPIPWaitingPopUp;
            set
            {
                _isPIPWaitingPopUp = value;
                RaisePropertyChanged(nameof(IsPIPWaitingPopUp));
            }
        }

        public string WaitingParticipantId
        {
            get => _waitingParticipantId;
            set
            {
                _waitingParticipantId = value;
                RaisePropertyChanged();
            }
        }

        public bool ShareScreen { get; set; } = false;

        public bool ShareScreenStarted { get; set; } = false;

        /// <summary>
        /// To display Share option lists.
        /// </summary>
        public ObservableCollection<ContextMenuData> ShareOptions
        {
            get => _shareOptions;
            set
            {
                _shareOptions = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// To display share progress label.
        /// </summary>
        public string ScreenShareProgressText
        {
            get => _screenShareProgressText;
            set
            {
                _screenShareProgressText = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the active speaker.
        /// </summary>
        public string ActiveSpeaker
        {
            get
            {
                return _activeSpeaker;
            }

            set
            {
                // An equal value returns early, so a repeated speaker raises no change
                // notification.
                if (_activeSpeaker == value)
                {
                    return;
                }

                _activeSpeaker = value;

                RaisePropertyChanged();
            }
        }

        public string PipBackground
        {
            get => _pipBackground;
            set
            {
                _pipBackground = value;
                RaisePropertyChanged();
            }
        }

        public bool IsActiveSpeaker
        {
            get => _isActiveSpeaker;
            set
            {
                _isActiveSpeaker = value;
                RaisePropertyChanged();
            }
        }
        public VirtualBackgroundViewModel VirtualBackgroundVM
        {
            get => _virtualBackgroundVM;
            set
            {
                _virtualBackgroundVM = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        #region Commands
        public ICommand HostStopShareCommand
        {
            get
            {
                // Each read of the property builds a new command, and its bool argument is
                // ignored. isSelfStop is always true here, so IsSelfStop returns true and
                // StopSharedScreen always takes the stop-message route. isHostStop only carries
                // IsCaller into that message.
                return new RelayCommand<bool>(async (o) =>
                {
                    await StopSharedScreen(isHostStop: IsCaller, isSelfStop: true);
                }, false);
            }
        }

        public ICommand StopShareCommand
        {
            get
            {
                // With every argument at its default, the stop route is chosen only from the
                // current whiteboard, screen and intermediate-share flags.
                return new RelayCommand<bool>(async (o) =>
                {
                    await StopSharedScreen();
                }, false);
            }
        }

        public ICommand HideVideoCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    HideVideoMethod();
                }, false);
            }
        }

        public ICommand OpenVBViewCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await OpenVBViewMethod();
                }, false);
            }
        }

        public ICommand CloseVBViewCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await CloseVBViewMethod();
                }, false);
            }
        }

        public ICommand HandleImageSelectionCommand
        {
            get
            {
                return new RelayCommand<BackgroundImageProperties>((o) =>
                {
                    HandleImageSelection(o);
                }, false);
            }
        }
        #endregion

         #region Private Methods

        /// <summary>
        /// To show a list of shareable items.
        /// </summary>
        private async System.Threading.Tasks.Task ShowShareItems(bool isWindowShare = true)
        {
            try
            {
                // The participants refresh timer is called with false only when the client profile
                // is supported.
                if(IsClientProfileSupported)
                {
                    ParticipantsVM.RefreshParticipantsTimer(false);
                }

                // The share flag is set before either route, so it is already on when the picker
                // opens or the direct share starts.
                UpdateShareFlag(true);
                // A direct share only happens for a non-window request when LocalMonitors has one
                // entry or fewer. A null list makes the lifted comparison false, so the request
                // goes to the picker. For example, isWindowShare false with 2 monitors opens the
                // picker with IsWindowShared false.
                if (!isWindowShare && LocalMonitors?.Count <= 1)
                {
                    // With no item passed, StartShareMonitorUI shares the last monitor in
                    // LocalMonitors.
                    await StartShareMonitor();
                }
                else
                {
                    IView view = ViewModelLocator.GetView<ShareLocalWindowsViewModel>(false);
                    // If the located view's DataContext isn't the picker view model, nothing
                    // opens, yet the success event below is still tracked.
                    if (view.DataContext is ShareLocalWindowsViewModel vm)
                    {
                        vm.IsWindowShared = isWindowShare;
                        vm.Initialize(this);
                        vm.OpenOverlayViews(view);
                    }
                }
                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_ShareScreenClicked, IsUserInBreakout ? GAConstants.GA_SuccessBreakoutRoom : GAConstants.GA_Success);
            }
            catch (Exception ex)
            {
                // Any exception while refreshing, starting or opening the picker is tracked as a
                // failure and logged, and is not rethrown.
                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_ShareScreenClicked, GetGAFailureLable);
                Logger.Instance.Error(_entityIdentification, ex, nameof(ShowShareItems));
            }
        }

        private async System.Threading.Tasks.Task StartShareSelectedItem(SharedScreenItem sharedItem)
        {
            if (sharedItem.IsMonitor)
            {
                await StartShareMonitor(sharedItem);
            }
            else
            {
                await StartShareWindow(sharedItem);
            }
        }

        /// <summary>
        /// To Start sharing from selected monitor.
        /// </summary>
        private async Task StartShareMonitor(SharedScreenItem monitorScreenShare = null)
        {
            // On the UI thread the work is awaited directly. Otherwise Dispatcher.Invoke runs an
            // async lambda as an Action, which returns at its first await, so this method doesn't
            // wait for the share to finish in that case.
            if (App.Current?.Dispatcher.CheckAccess() == true)
            {
                await StartShareMonitorUI(monitorScreenShare);
            }
            else
            {
                App.Current?.Dispatcher.Invoke(new Action(async () => {
                    await StartShareMonitorUI(monitorScreenShare);
                }));
            }
        }

        private async Task StartShareMonitorUI(SharedScreenItem monitorScreenShare = null)
        {
            Logger.Instance.Info(_entityIdentification, "Monitor share started", true, nameof(StartShareMonitorUI));

            // Null if StartShareMonitor() is called from other places to share the Primary monitor. In this case it is a Share request.
            // Not Null if StartShareMonitor(sharedItem) is called from list of items in the UI. In this case it can be either a Share request or a Re-Share request.
            var monitorToShare = monitorScreenShare == null ? LocalMonitors.LastOrDefault() : LocalMonitors.FirstOrDefault(x => x.Id == monitorScreenShare.Id);

            // This is also null when LocalMonitors is empty or no monitor has the picked Id; in
            // that case nothing is started or stored.
            if (monitorToShare == null)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, "No monitor found in collection to share.", nameof(StartShareMonitorUI));
                return;
            }

            // The override message goes out before HandleUIForScreenShare replaces
            // ShareParticipantId with the local URI, so it carries the value held before this
            // share began.
            if (IsRemoteSharingOn())
            {
                SendVidyoGroupChatMessage("KJHEGUYGTUYGJHGBMABJIHJKJANMB@OVERRIDE", DisplayName, ShareParticipantId);
            }

            // A monitor picked in the list carries the picker's audio choice, applied before the
            // share check reads it; the direct start keeps the current setting.
            if (monitorScreenShare != null)
            {
                MoreOptionsVM.IsComputerAudioShared = monitorScreenShare.IsComputerAudioShared;
            }

            // The UI is prepared first because it sets ShareParticipantUri and
            // CurrentParticipantUri on the share model that the next call uses.
            await HandleUIForScreenShare(Resources.PreparingYourScreenShare);
            // A direct start with no item always starts as a first share, never as a re-share.
            await _screenShareModel.StartMonitorShare(monitorToShare, monitorScreenShare?.IsReshareItem ?? false);
            // Most recently selected (shared or re-shared) item will be stored as currently shared item.
            _shareScreenItem = monitorScreenShare ?? new SharedScreenItem() { Id = monitorToShare.Id, IsMonitor = true };
            // With a picked item, the stored item is the same object the picker passed in. Setting
            // this flag therefore also marks that object, so starting it again passes true as the
            // re-share argument.
            _shareScreenItem.IsReshareItem = true;
            CloseDiscoverabilityMethod();
            Logger.Instance.Info(_entityIdentification, "Monitor share completed", true, nameof(StartShareMonitorUI));
        }

        private async Task StartShareWindow(SharedScreenItem windowScreenShare)
        {
            // The same dispatcher handling as StartShareMonitor applies: off the UI thread, this
            // returns before the window share completes.
            if (App.Current?.Dispatcher.CheckAccess() == true)
            {
                await StartShareWindowUI(windowScreenShare);
            }
            else
            {
                App.Current?.Dispatcher.Invoke(new Action(async () => {
                    await StartShareWindowUI(windowScreenShare);
                }));
            }
        }

        private async Task StartShareWindowUI(SharedScreenItem windowScreenShare)
        {
            Logger.Instance.Info(_entityIdentification, "Window share started", true, nameof(StartShareWindowUI));
            // Windows are matched by the id of their underlying object; when no window matches,
            // nothing is started or stored.
            var windowToShare = LocalWindows.FirstOrDefault(x => x.Object.GetId() == windowScreenShare.Id);
            if (windowToShare == null)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, "Shared window found in collection to share.", nameof(StartShareWindowUI));
                return;
            }

            if (IsRemoteSharingOn())
            {
                SendVidyoGroupChatMessage("KJHEGUYGTUYGJHGBMABJIHJKJANMB@OVERRIDE", DisplayName, ShareParticipantId);
            }
            // Unlike the monitor path, the item's audio choice is always applied, both to the
            // more-options view model and to the global instance.
            MoreOptionsVM.IsComputerAudioShared = windowScreenShare.IsComputerAudioShared;
            GlobalInstance.IsComputerAudioShared = windowScreenShare.IsComputerAudioShared;

            await HandleUIForScreenShare(Resources.PreparingYourScreenShare);
            // The re-share argument comes from the item itself, and the item is flagged true below
            // once the share has started.
            await _screenShareModel.StartWindowShare(windowToShare, windowScreenShare.IsReshareItem);
            // Most recently selected (shared or re-shared) item will be stored as currently shared item.
            _shareScreenItem = windowScreenShare;
            _shareScreenItem.IsReshareItem = true;
            CloseDiscoverabilityMethod();
            Logger.Instance.Info(_entityIdentification, "Window share completed", true, nameof(StartShareWindowUI));
        }

        private async Task HandleUIForScreenShare(string loaderText, bool isWhiteBoard = false)
        {
            CloseOverlayViews(true);
            HandleLoader(loaderText);
            // The screen share process check is awaited before the side panels are hidden and the
            // share ids are set.
            await ServiceWireHelper.ReInitialiseScreenShareProcessIfClosed();
            IsChatsVisible = false;
            IsParticipantsVisible = false;
            IsMoreOptionsVisible = false;
            IsHostControlsVisible = false;
            CloseMeetingRightSideView();

            UpdateShareFlag(true);
            // The local participant becomes the sharer: the view model and the share model both
            // get the current participant URI.
            ShareParticipantId = CurrentParticipantURI;
            _screenShareModel.ShareParticipantUri = CurrentParticipantURI;
            _screenShareModel.CurrentParticipantUri = CurrentParticipantURI;
            // Only screen shares start the share timer; whiteboard preparation skips it.
            if (!isWhiteBoard)
            {
                StartScreenShareTimer();
            }
        }

        /// <summary>
        /// To Stop the Sharing of any app/Desktop/Document.
        /// </summary>
        /// <param name="isHostStop">To check weather it is host initiated.</param>
        /// <param name="hostParticipant">Host participant object</param>
        public async System.Threading.Tasks.Task StopSharedScreen(bool isHostStop = false, IDorriVoParticipant hostParticipant = null, bool isSelfStop = false, bool whiteboardStop = false)
        {
            // Both flags are captured on entry, so the toast reflects the state before the stop,
            // whatever the chosen route changes.
            bool isWhiteboard = IsWhiteBoardShared;
            bool isScreen = IsScreenShared;

            // Exactly one route runs, in this order of priority: a self stop, or a host stop of
            // another participant's share, sends a stop message; otherwise a current or requested
            // whiteboard is stopped; otherwise a local screen share; otherwise an intermediate
            // share.
            if (IsSelfStop(isHostStop, isSelfStop))
            {
                await SendStopShareMessage(isHostStop, hostParticipant, isSelfStop);
            }
            else if (IsWhiteBoardShared || whiteboardStop)
            {
                await StopWhiteBoardShare();
                Logger.Instance.Info(_entityIdentification, "Whiteboard share stopped", true, nameof(StopSharedScreen));
            }
            else if (IsScreenShared)
            {
                await _screenShareModel.StopScreenShare(IsOverride);
                GAUtility.TrackGAEvent(GetTrackingWindow, IsInPIPMode ? GAConstants.GA_StopScreenShare : GAConstants.GA_StopShare, GetGASuccessLable);
                Logger.Instance.Info(_entityIdentification, "Screen share stopped", true, nameof(StopSharedScreen));
            }
            else if (_intermediateShare)
            {
                // The intermediate flag is cleared before the model stop is awaited, so a second
                // call made during the stop finds it already false.
                _intermediateShare = false;
                await _screenShareModel.StopScreenShare(IsOverride);
                Logger.Instance.Info(_entityIdentification, "Intermediate share share stopped", true, nameof(StopSharedScreen));
            }

            // The toast is requested after every call, including one where no stop route ran.
            await ShowStopShareToast(isWhiteboard, isScreen, hostParticipant);
        }
        public bool IsSelfStop(bool isHostStop, bool isSelfStop)
        {
            // Returns true for a self stop, or for a host stop when the current sharer isn't this
            // participant. For example, a host stop with ShareParticipantId equal to
            // CurrentParticipantURI and isSelfStop false gives false, so the local stop routes run
            // instead.
            return (isHostStop && ShareParticipantId != CurrentParticipantURI) || isSelfStop;
        }

        #endregion
    }
}
