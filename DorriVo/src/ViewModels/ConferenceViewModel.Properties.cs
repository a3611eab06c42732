/*
 * Holds the bindable state of the conference screen and a few helpers that act on it. Most
 * properties store a backing field and raise PropertyChanged. Many setters also notify computed
 * properties that read them, fire class events, or push the value to child view models and the
 * call wrapper. Computed properties such as ShowRecording, IsNotCaller and IsReactionsVisible have
 * no storage, so the setters of the values they read (IsShowParticipants, IsCaller,
 * IsRecorderEnabled) raise their names. Several setters write into HostControlsVM, ParticipantsVM
 * or MoreOptionsVM, so those child view models must be assigned before that state is set.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Timer = System.Timers.Timer;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using NORVITRO.ViewModels.Conference;
using DorriVo.Common;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel : BaseViewModel, IConferenceViewModel
    {
        /// <summary>
        /// Does nothing here. Being internal virtual, it can be overridden by a derived class in
        /// the same assembly to react to remote window-share state.
        /// </summary>
        internal virtual void OnRemoteWindowShareStateUpdated(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant, DorriVoDeviceState state)
        {
          
        }

        /// <summary>
        /// Empty hook taking encode/decode CPU and send/receive bandwidth figures. Nothing in this
        /// class acts on them unless a derived class overrides it.
        /// </summary>
        internal virtual void OnAvailableResourcesChanged(uint cpuEncode, uint cpuDecode, uint bandwidthSend, uint bandwidthReceive)
        {
           
        }
        /// <summary>
        /// Empty overridable hook for a change in the maximum number of remote sources.
        /// </summary>
        internal virtual void OnMaxRemoteSourcesChanged(uint maxRemoteSources)
        {
           
        }
        /// <summary>
        /// Empty overridable hook. It is reached through the public RemoteMicrophoneStateUpdated
        /// below, so an override receives every microphone state callback.
        /// </summary>
        internal virtual void OnRemoteMicrophoneStateUpdated(IDorriVoRemoteMicrophone remoteMicrophone, IDorriVoParticipant participant, DorriVoDeviceState state)
        {
           
        }
        /// <summary>
        /// Public entry point for microphone state callbacks. It forwards unchanged to the virtual
        /// hook so a derived class can change the behaviour without altering callers.
        /// </summary>
        public void RemoteMicrophoneStateUpdated(IDorriVoRemoteMicrophone remoteMicrophone, IDorriVoParticipant participant, DorriVoDeviceState state)
        {
            OnRemoteMicrophoneStateUpdated(remoteMicrophone, participant, state);
        }       

        /// <summary>
        /// Forwards a remote camera arrival with the same camera and participant to
        /// OnRemoteCameraAdded.
        /// </summary>
        public void RemoteCameraAdded(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant)
        {
            OnRemoteCameraAdded(remoteCamera, participant);
        }

        /// <summary>
        /// Forwards a remote camera removal to OnRemoteCameraRemoved, mirroring RemoteCameraAdded.
        /// </summary>
        public void RemoteCameraRemoved(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant)
        {
            OnRemoteCameraRemoved(remoteCamera, participant);
        }

        private void ShowMuteToastMethod()
        {
            // Takes the first participant flagged as host. If ParticipantMap is null or no host is
            // present, host stays null.
            var host = ParticipantMap?.GetParticipants().Values.FirstOrDefault(x => x.isHost);
            // Falls back to the generic host text when no host name is known. The force-mute flag
            // is passed for both the mute state and the final argument, so both always agree.
            ProcessHardMuteAudio(HostControlsVM.IsForceMuted, host?.participantName ?? DorriVo.Common.Properties.Resources.txtHost, HostControlsVM.IsForceMuted);
        }

        public void UpdateShareLabelForAudioOnly()
        {
            // Leaves the label untouched when there is no label, it is hidden, or the share
            // belongs to the local user. For example, ShareParticipantId equal to
            // CurrentParticipantURI means the local user is sharing, and no remote label is
            // rebuilt.
            if (string.IsNullOrEmpty(ShareLabel) || !IsShareLabelVisible || ShareParticipantId == CurrentParticipantURI)
            {
                return;
            }
            // Chooses one of four formats by two flags: audio-only or not, and whiteboard or
            // screen share. Each format takes the sharer's name.
            if (LayoutVM.IsAudioOnlyMode)
            {
                ShareLabel = IsWhiteBoardShared ? string.Format(DorriVo.Common.Properties.Resources.AudioOnlyRemoteWhiteboardLbl, ShareParticipantName) : string.Format(DorriVo.Common.Properties.Resources.AudioOnlyRemoteShareLbl, ShareParticipantName);
            }
            else
            {
                ShareLabel = IsWhiteBoardShared ? string.Format(DorriVo.Common.Properties.Resources.Strviewingwhiteboard, ShareParticipantName) : string.Format(DorriVo.Common.Properties.Resources.ShareViewLabel, ShareParticipantName);
            }
        }

        /// <summary>
        /// Tells the caller whether a local share must be stopped before switching to audio-only,
        /// and shows the matching toast when it must.
        /// </summary>
        public bool IsSharingOnAudioOnlySwitch()
        {
            // Returns false when nothing is shared locally, so no toast is shown.
            if (!IsLocalSharingOn())
            {
                return false;
            }
            DorriVo.Common.Logger.Instance.Info(_entityIdentification, string.Format("Current UserID: {0}, Share ID: {1}, Whiteboard shared: {2}", CurrentParticipantURI, ShareParticipantId, IsWhiteBoardShared));
            // A whiteboard counts only if the local user owns it. A whiteboard shared by someone
            // else falls through to the final false.
            if (IsWhiteBoardShared && ShareParticipantId == CurrentParticipantURI)
            {
                DisplayToastMessage(string.Empty, DorriVo.Common.Properties.Resources.StopWhiteboardToAudioOnly, ToastType.Normal);
                return true;
            }
            // Any non-whiteboard share that is on locally blocks the switch. Example: local
            // sharing on and IsWhiteBoardShared false gives the stop-share toast and true.
            if (!IsWhiteBoardShared)
            {
                DisplayToastMessage(string.Empty, DorriVo.Common.Properties.Resources.StopShareToAudioOnly, ToastType.Normal);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Marks the poor-network popup as dismissed when it is showing.
        /// </summary>
        public void UpdatePootNetworkFlag()
        {
            if (IsPoorNetworkPopupShow)
            {
                IsPoorNetworkPopupDismissed = true;
                // Assigns the backing field directly instead of going through the
                // IsPoorNetworkPopupShow property.
                _isPoorNetworkPopupShow = false;
            }
        }

        public void ManualAudioOnlyModeInvoke()
        {
            // Invoke is called without a null-conditional operator, so at least one handler must
            // be subscribed before this is called, or a NullReferenceException is thrown.
            ManualAudioOnlyModeChanged.Invoke(this,EventArgs.Empty);
        }
        #region Properties
        public bool IsAnyTabOpened
        {
            get
            {
                // Computed from four panel flags and has no storage or change notification of its
                // own. Bindings refresh only if the code that changes those flags also raises this
                // name.
                return IsParticipantsVisible || IsChatsVisible || IsMoreOptionsVisible || IsHostControlsVisible;
            }
        }

        public DorriVoGetParticipant CurrentParticipant { get; set; }
        public int CamerasCount { get; set; }
        public System.Windows.Forms.Panel VideoPanel { get; set; }
        public CallRoomDetailsModel RoomDetails
        {
            // Read-only pass-through to the shared global room details. No field is kept here.
            get { return GlobalInstance.RoomDetails; }
        }        

        public bool RecordingConfigValue { get; set; }
        public bool IsMainRoom { get; set; }
        public bool AutoDisconnect { get; set; }
        public bool JoinStarted { get; set; }
        public bool IsRequestedCamera { get; set; }
        public bool IsOnetoOneCall { get; set; }
        /// <summary>
        /// Timer is aliased to System.Timers.Timer, so its Elapsed handlers run on a thread-pool
        /// thread, not the UI thread.
        /// </summary>
        public Timer ConnectionLostAgoraTimer { get; set; }

        #region BO Properties
        /// <summary>
        /// MainRoomMeetingID
        /// </summary>
        public string MainRoomMeetingID { get; set; }
        #endregion

        public bool NextTourClicked { get; set; }

        public LegacyConnect MainRoomLegacyConnect { get; set; }

        /// <summary>
        /// HostControlsVM
        /// </summary>
        public HostControlsViewModel HostControlsVM
        {
            // Child view model for host controls. The IsRecording, IsRecorderEnabled and IsCaller
            // setters write into it, so it must be set first.
            get => _hostControlsVM;
            set
            {
                _hostControlsVM = value;
                RaisePropertyChanged("HostControlsVM");
            }
        }

        /// <summary>
        /// LayoutVM
        /// </summary>
        public ChangeLayoutViewModel LayoutVM
        {
            // Child view model for layout. UpdateShareLabelForAudioOnly reads its IsAudioOnlyMode.
            get => _layoutVM;
            set
            {
                _layoutVM = value;
                RaisePropertyChanged("LayoutVM");
            }
        }

        /// <summary>
        /// MoreOptionsVM
        /// </summary>
        public MoreOptionsViewModel MoreOptionsVM
        {
            // The CameraStatus setter writes IsSelfViewVisible on this child, so it must be
            // assigned before CameraStatus is set.
            get => _moreOptionsVM;
            set
            {
                _moreOptionsVM = value;
                RaisePropertyChanged("MoreOptionsVM");
            }
        }
        /// <summary>
        /// InfoPopUpVM
        /// </summary>
        public InfoPopUpViewModel InfoPopUpVM
        {
            get => _infoPopUpVM;
            set
            {
                _infoPopUpVM = value;
                RaisePropertyChanged("InfoPopUpVM");
            }
        }
        /// <summary>
        /// ParticipantsVM
        /// </summary>
        public ParticipantsViewModel ParticipantsVM
        {
            // The IsCaller setter calls RefreshCallingList on this child, so it must be assigned
            // before IsCaller is set.
            get => _participantsVM;
            set
            {
                _participantsVM = value;
                RaisePropertyChanged("ParticipantsVM");
            }
        }

        public string WaitingParticipantNames
        {
            get => _waitingParticipantNames;
            set
            {
                _waitingParticipantNames = value;
                RaisePropertyChanged("WaitingParticipantNames");
            }
        }

        public CancellationTokenSource CancellationTokenSource
        {
            // Only code inside this class can replace the source. Consumers read it and cannot
            // swap it out.
            get;  private set;
        }
        public CancellationToken CancellationToken
        {
            get;  private set;
        } 

        /// <summary>
        /// Signal bars show only when the app config enables them and the client profile is
        /// supported. This value is not cached or notified.
        /// </summary>
        public Boolean IsNetworkDisplayEnabled { get { return BaseGlobalVariables.Instance.AppConfig.isNetworkQualityNetworkSignalBarEnabled && IsClientProfileSupported; } }

        /// <summary>
        /// Subscribers receive the value that was assigned.
        /// </summary>
        public Boolean IsSelfVideoMuteButtonEnabled { get => _isSelfVideoMuteButtonEnabled; set { _isSelfVideoMuteButtonEnabled = value; RaisePropertyChanged("IsSelfVideoMuteButtonEnabled"); IsSelfVideoMuteChange?.Invoke(value); } }

        /// <summary>
        /// AudioVideoSettingsVM
        /// </summary>
        public AudioVideoSettingsViewModel AudioVideoSettingsVM
        {
            get => _audioVideoSettingsVM;
            set
            {
                _audioVideoSettingsVM = value;
                RaisePropertyChanged("AudioVideoSettingsVM");
            }
        }

        public IDorriVoParticipant LocalParticipant { get; set; }
        public bool MicStatus
        {
            get
            {
                return _micStatus;
            }
            set
            {
                // The value is stored and the two labels derived from it are notified before the
                // call engine is updated, so the bound UI already reflects the new state.
                _micStatus = value;
                RaisePropertyChanged();
                RaisePropertyChanged("SelfMicToolTip");
                RaisePropertyChanged("SelfMicLabel");
                // Computer audio counts as shared only while sharing is on and computer audio is
                // included in the share. This flag goes to the wrapper alongside the privacy
                // value.
                bool isCalenderAudio =  GlobalInstance.SharingOn && GlobalInstance.IsComputerAudioShared;
                // Privacy is the inverse of MicStatus: setting MicStatus false while sharing with
                // computer audio calls SetMicrophonePrivacy(true, true). The wrapper is called on
                // every assignment, even if the value is unchanged.
                TaltalixCallWrapper.GetInstance().SetMicrophonePrivacy(!_micStatus, isCalenderAudio);
            }
        }

        public string SelfMicToolTip
        {
            get
            {
                // MicStatus false means the mic is currently muted, so the tooltip offers to
                // unmute.
                if (!MicStatus)
                {
                    return DorriVo.Common.Properties.Resources.MicUnmuteToolTip;
                }
                else
                {
                    return DorriVo.Common.Properties.Resources.MicMuteToolTip;
                }
            }
        }

        public string SelfMicLabel
        {
            get
            {
                // Same mapping as the tooltip: a muted mic shows the unmute label.
                if (!MicStatus)
                {
                    return DorriVo.Common.Properties.Resources.lblUnmute;
                }
                else
                {
                    return DorriVo.Common.Properties.Resources.lblMute;
                }
            }
        }

        /// <summary>
        /// IsBreakoutSessionProgress
        /// </summary>
        public bool IsBreakoutSessionProgress
        {
            get => _isBreakoutSessionProgress;
            set
            {
                _isBreakoutSessionProgress = value;
                RaisePropertyChanged("IsBreakoutSessionProgress");
            }
        }
        /// <summary>
        /// IsWaitingPopUp
        /// </summary>
        public bool IsWaitingPopUp
        {
            get => _isWaitingPopUp;
            set
            {
                _isWaitingPopUp = value;
                RaisePropertyChanged("IsWaitingPopUp");
            }
        }

        /// <summary>
        /// IsAdmitAllbtnVisible
        /// </summary>
        public bool IsAdmitAllbtnVisible
        {
            get => _isAdmitAllbtnVisible;
            set
            {
                _isAdmitAllbtnVisible = value;
                RaisePropertyChanged("IsAdmitAllbtnVisible");
            }
        }

        public String AgoraChanelStats { get => _agoraChanelStats; set { _agoraChanelStats = value; RaisePropertyChanged("AgoraChanelStats"); } }

        public bool ShouldShowLayoutSwitcher { get { return IsShowParticipants; } }

        public bool LeftCall
        {
            get => _leftCall;
            set
            {
                _leftCall = value;
                RaisePropertyChanged("LeftCall");
            }
        }

        public bool IsRestricedMeeting
        {
            get => _isRestrictedMeeting;
            set
            {
                _isRestrictedMeeting = value;
                RaisePropertyChanged("IsRestricedMeeting");
            }
        }

        public bool IsBackgroundSelectionEnabled
        {
            get => _isBackgroundSelectionEnabled;
            set
            {
                _isBackgroundSelectionEnabled = value;
                // Disabling selection also turns off any active virtual background in the call
                // engine before bindings are notified. Enabling it has no engine side effect here.
                if (!_isBackgroundSelectionEnabled)
                {
                    TaltalixCallWrapper.GetInstance().DisableVirtualBackground();
                }
                RaisePropertyChanged("IsBackgroundSelectionEnabled");
            }
        }

        public bool IsBackgroundSelected { get; set; }

        public bool IsRecording
        {
            get => _isRecording;
            set
            {
                // The two record labels depend on this flag, so they are notified alongside it.
                _isRecording = value;
                RaisePropertyChanged();
                RaisePropertyChanged("RecordLabel");
                RaisePropertyChanged("PIPRecordLabel");
                // Mirrors the flag into the host-controls view model. That view model must already
                // exist.
                HostControlsVM.IsRecording = value;
            }
        }
        public string RecordLabel
        {
            get
            {
                // Not recording shows the record action, and recording shows the stop action.
                if (!IsRecording)
                {
                    return DorriVo.Common.Properties.Resources.lblRecord;
                }
                else
                {
                    return DorriVo.Common.Properties.Resources.lblStop;
                }
            }
        }
        public string PIPRecordLabel
        {
            get
            {
                // Picture-in-picture wording follows the same rule as RecordLabel.
                if (!IsRecording)
                {
                    return DorriVo.Common.Properties.Resources.strStartRecording;
                }
                else
                {
                    return DorriVo.Common.Properties.Resources.strStopRecording;
                }
            }
        }
        public string OtherRowSpan { get => _otherRowSpan; set { _otherRowSpan = value; RaisePropertyChanged(); } }
        #region Fullscreen Settings


        public event OnVideoSpanChanged OnVideoSpanChanged;
        public string VideoSpan { get => _videoSpan;
            set
            {
                _videoSpan = value;
                RaisePropertyChanged();
                // After bindings are notified, the OnVideoSpanChanged event gives listeners the
                // chance to re-lay out. Handlers receive no arguments and must read VideoSpan
                // themselves.
                OnVideoSpanChanged?.Invoke();
            }
        }
        public bool IsVideoDebugStatsEnabled { get => _isVideoDebugStatsEnaled; set{ _isVideoDebugStatsEnaled = value; RaisePropertyChanged();} }

        #endregion
        public string CurrentParticipantsHash { get; set; }
        /// <summary>
        /// Also asks bindings to re-read RoomTitle, but RoomTitle keeps its own field and is not
        /// changed here.
        /// </summary>
        public String HostName { get => _hostName; set { _hostName = value; RaisePropertyChanged(); RaisePropertyChanged("RoomTitle"); } }
        public bool IsHost { get => _isHost; set { _isHost = value; RaisePropertyChanged(); } }
        public String RoomTitle { get => _roomTitle; set { _roomTitle = value; RaisePropertyChanged(); } }
        public string CurrentParticipantURI
        {
            get { return _currentParticipantURI; }
            set
            {
                _currentParticipantURI = value; RaisePropertyChanged();
                // Copies the URI into the global instance so code outside this view model sees the
                // same current participant.
                GlobalInstance.CurrentParticipantURI = _currentParticipantURI;
            }
        }

        #region Statistics
        public bool IsForcedMuteEnabled
        {
            get { return isForcedMuteEnabled; }
            set { isForcedMuteEnabled = value; RaisePropertyChanged(); }
        }
        /// <summary>
        /// Shown only while participants are visible and the user is not a caller. Both setters
        /// notify this name.
        /// </summary>
        public bool IsHandRaiseButtonVisible { get { return IsShowParticipants && !IsCaller; } }
        public bool IsRoomForceMuted
        {
            get { return isRoomForceMuted; }
            set { isRoomForceMuted = value; RaisePropertyChanged(); }
        }
        public bool IsForcedMuteActionDone { get; set; }
        public bool IsVideoForceMuted
        {
            get { return isVideoForceMuted; }
            set { isVideoForceMuted = value; RaisePropertyChanged(); }
        }
        public string RaiseHandIconImageSource { get { return raiseHandIconImageSource; } set { raiseHandIconImageSource = value; RaisePropertyChanged(); RaisePropertyChanged("HandIconLabel"); } }
        /// <summary>
        /// The label says lower when the icon equals the lower-hand resource, and raise for any
        /// other icon, including null.
        /// </summary>
        public string HandIconLabel { get { return RaiseHandIconImageSource == Resources[ResourceConstants.LOWERHANDSICON] ? DorriVo.Common.Properties.Resources.StrLower : DorriVo.Common.Properties.Resources.StrRaise; } }
        public bool IsSoftMuteAll { get; set; }
        public bool VideoMuteAll { get { return videoMuteAll; } set { videoMuteAll = value; RaisePropertyChanged(); } }

        /// <summary>
        /// The getter is gated by IsShowParticipants, but the setter stores and broadcasts the raw
        /// value. Example: setting true while participants are hidden gives AddMoreChange true,
        /// while the getter returns false.
        /// </summary>
        public bool AddMore { get { return addMore && IsShowParticipants; } set { addMore = value; RaisePropertyChanged(); AddMoreChange?.Invoke(value); } }
        public bool SelfMuteAudio { get { return selfMuteAudio; } set { selfMuteAudio = value; RaisePropertyChanged(); } }
        /// <summary>
        /// Listeners receive this view model as sender and null arguments. They must read
        /// SelfMuteVideo for the new state.
        /// </summary>
        public bool SelfMuteVideo { get { return selfMuteVideo; } set { selfMuteVideo = value; RaisePropertyChanged(); SelfMuteVideoChanged?.Invoke(this, null); } }


        public bool IsShowParticipants
        {
            get { return isShowParticipants; }
            set
            {
                // Several computed properties read this flag, so their names are notified here.
                // This includes AddMore, whose getter is gated by it.
                isShowParticipants = value;
                RaisePropertyChanged();
                RaisePropertyChanged("ShowRecording");
                RaisePropertyChanged("IsPreviewToggleSelected");
                RaisePropertyChanged("AddMore");
                RaisePropertyChanged("IsInfoButtonVisible");
                RaisePropertyChanged(nameof(ShouldShowLayoutSwitcher));
                RaisePropertyChanged(nameof(IsHandRaiseButtonVisible));
                RaisePropertyChanged("IsHandRaiseVisible");
                RaisePropertyChanged("IsNotCaller");
                RaisePropertyChanged("IsReactionsVisible");
                // After notifications, the preview-toggle listeners are told, then the background
                // toast, the PIP active speaker and the discoverability popup are updated in that
                // order.
                IsPreviewToggleSelectedChanged?.Invoke(this, null);
                ShowBackgroundToast();
                UpdatePipActiveSpeaker();
                DiscoverabilityPopUpMethod();
            }
        }
        public bool IsInfoButtonVisible { get { return IsShowParticipants; } }
        public bool IsShowEndOption { get => isShowEndOption; set { isShowEndOption = value; RaisePropertyChanged(); } }
        public string CallDuration { get => callDuration; set { callDuration = value; RaisePropertyChanged(); } }
        public bool RecordingLoaderVisibility { get => recordingLoaderVisibility; set { recordingLoaderVisibility = value; RaisePropertyChanged(); RaisePropertyChanged("ShowRecording"); } }

        public bool IsHandRaiseVisible
        {
            get { return IsShowParticipants; }
        }
        public bool IsReactionsVisible
        {
            // False when participants are hidden, when AppConfig is null, or when reactions are
            // disabled in config.
            get { return IsShowParticipants ? GlobalInstance.AppConfig?.isReactionsEnabled ?? false : false; }
        }
        #endregion
        #region New Design
        public bool ShowChatNotification
        {
            get { return showChatNotification; }
            set { showChatNotification = value; RaisePropertyChanged("ShowChatNotification"); }
        }
        public bool IsNewMessage
        {
            get { return isNewMessage; }
            set { isNewMessage = value; RaisePropertyChanged(); }
        }

        public string DocumentSavedMessage { get => _documentSavedMessage; set { _documentSavedMessage = value; RaisePropertyChanged(); } }

        public event OnVideoDisplayStateChange VideoDisplayStateChange;

        public bool IsVideoDisplay
        {
            get { return isVideoDisplay; }
            set
            {
                isVideoDisplay = value; RaisePropertyChanged();
                // The event fires after PropertyChanged, with no arguments.
                VideoDisplayStateChange?.Invoke();
            }
        }
        public bool IsAudioDisplay
        {
            get { return isAudioDisplay; }
            set
            {
                isAudioDisplay = value; RaisePropertyChanged();
            }
        }

        public bool IsCoHost
        { 
            get { return _isCoHost; } 
            set { _isCoHost = value; RaisePropertyChanged(); }
        }

        public bool IsClassroomMode
        {
            get { return _isClassroomMode; }
            set { _isClassroomMode = value; RaisePropertyChanged("IsClassroomMode"); }
        }

        public bool IsChatEnable
        {
            get { return _isChatEnable; }
            set { _isChatEnable = value; RaisePropertyChanged("IsChatEnable"); }
        }

        public bool HostTransferVisible { get => _hostTransferVisible; set {_hostTransferVisible = value; RaisePropertyChanged(); } }

        public bool IsCaller { get => _isCaller; 
            set 
            { 
                // Stores the flag, then notifies the four computed properties that depend on it.
                _isCaller = value; 
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsHandRaiseButtonVisible));
                RaisePropertyChanged("IsNotCaller");
                RaisePropertyChanged("ParticipantsInviteHeight");
                RaisePropertyChanged("IsAudienceMode");
                // Recomputing AddMore goes through its setter, so AddMoreChange also fires as part
                // of setting IsCaller.
                AddMore = HostControlsVM.IsRoomLocked && HostControlsVM.RoleBasedCallValidation();
                // The calling list is refreshed before IsCallerChange fires, so the event's
                // listeners see the updated list.
                ParticipantsVM.RefreshCallingList();
                IsCallerChange?.Invoke(value);
            } 
        }

        /// <summary>
        /// True only for a non-caller while participants are visible. Both the IsCaller and
        /// IsShowParticipants setters notify it.
        /// </summary>
        public bool IsNotCaller { get => !IsCaller && IsShowParticipants; }

        public event OnFullScreenStateChange FullScreenStateChange;
        public event IsCallerChange IsCallerChange;
        public event IsAudienceModeChange IsAudienceModeChange;
        public event IsParticipantsRoomNameChange IsParticipantsRoomNameChange;
        public event IsSelfVideoMuteChange IsSelfVideoMuteChange;
        public event IsBRSessionStartChange IsBRSessionStartChange;
        public event ChannelNameChange ChannelNameChange;
        public event BreakoutTabVisibleChange BreakoutTabVisibleChange;
        public event AddMoreChange AddMoreChange;

        public bool IsConferenceBottonBarVisible
        {
            get
            {
                return _isConferenceBottonBarVisible;
            }
            set
            {
                // The comparison runs before the field is overwritten, so the PIP window message
                // goes out only on a real change. Assigning the same value again sends nothing.
                if(_isConferenceBottonBarVisible != value)
                {
                    MessengerInstance.Send(new PipWindowData { });
                }
                _isConferenceBottonBarVisible = value;
                RaisePropertyChanged();
            }
        }
        public bool IsShowConnectedTime
        {
            get { return _isShowConnectedTime; }
            set { _isShowConnectedTime = value; RaisePropertyChanged(); }
        }
        public bool? MuteMicrophone
        {
            get; set;
        }
        public bool? MuteCamera
        {
            get; set;
        }
        public bool IsSpeaker
        {
            get; set;
        }
        public bool IsRecorderEnabled
        {
            get { return _isRecorderEnabled; }
            set
            {
                // ShowRecording reads this flag, so it is notified here as well.
                _isRecorderEnabled = value; RaisePropertyChanged("IsRecorderEnabled"); RaisePropertyChanged("ShowRecording");
                // Mirrors the flag into host controls, which must already exist.
                HostControlsVM.IsRecorderEnabled = value;
            }
        }

        public bool ShowRecording
        {
            get
            {
                // Example: participants visible, recorder enabled and not in a breakout gives
                // true. Any breakout makes it false, whatever the other values are.
                return (IsShowParticipants || IsInPIPMode) && IsRecorderEnabled && !IsUserInBreakout;
            }
        }
        public string GridWidth { get => _gridWidth; set { _gridWidth = value; RaisePropertyChanged(); } }
        internal event PropertyChangedEventHandler IsPreviewToggleSelectedChanged;
        public bool IsPreviewToggleSelected {
            get 
            { 
                return _isPreviewToggleSelected; 
            }
            set 
            { 
                _isPreviewToggleSelected = value; 
                RaisePropertyChanged();
                // Listeners get this view model as sender and null arguments. The
                // IsShowParticipants setter fires the same event.
                IsPreviewToggleSelectedChanged?.Invoke(this, null);
            }
        }

        public bool SelfViewOnSettings {get; set;}
        public bool CameraStatus
        {
            get
            {
                return _cameraStatus;
            }
            set
            {
                _cameraStatus = value;
                RaisePropertyChanged();
                RaisePropertyChanged("SelfVideoLbl");
                // Bindings re-read IsPreviewToggleSelected, but its stored value is not changed
                // here.
                RaisePropertyChanged("IsPreviewToggleSelected");
                // The self-view option in more options follows the camera state. MoreOptionsVM
                // must be assigned first.
                MoreOptionsVM.IsSelfViewVisible = value;
            }
        }

        public string SelfVideoLbl
        {
            get
            {
                // Camera off offers start video, and camera on offers stop video.
                if (!CameraStatus)
                {
                    return DorriVo.Common.Properties.Resources.StartVideoLbl;
                }
                else
                {
                    return DorriVo.Common.Properties.Resources.StopVideoLbl;
                }
            }
        }

        public bool IsShowOtherOptionSelected { get => isShowOtherOptionSelected; set { isShowOtherOptionSelected = value; RaisePropertyChanged("IsShowOtherOptionSelected"); } }

        public string LayoutLabel { get => _layoutLabel; set { _layoutLabel = value; RaisePropertyChanged(); } }

        /// <summary>
        /// GAUtility
        /// </summary>
        public IServiceUtility GAUtility { get; }

        public bool IsVCDialPadVisibilityEnabled
        {
            get { return _isVCDialPadVisibilityEnabled; }
            set { _isVCDialPadVisibilityEnabled = value; RaisePropertyChanged(); }
        }

        public bool IsDirectOutCall
        {
            get { return _isDirectOutCall; }
            set { _isDirectOutCall = value; RaisePropertyChanged(); }
        }

        public bool IsVideoSettingsOpened { get => _isVideoSettingsOpened;
            set
            {
                _isVideoSettingsOpened = value;
                RaisePropertyChanged();
                // After notifying, the preview bar is refreshed, so opening or closing video
                // settings updates it immediately.
                ShowPreviewBar();
            }
        }

        public string RightSideViewWidth { get => _rightSideViewWidth; set { _rightSideViewWidth = value; RaisePropertyChanged(); } }
        public NetworkStatusModel NetworkInfo { get => _networkInfo; set { _networkInfo = value; RaisePropertyChanged(); } }

        public string NetworkDisplayIcon { get => _networkDisplayIcon; set { _networkDisplayIcon = value; RaisePropertyChanged(); } }

        /// <summary>
        /// A plain auto-property with no change notification. Bindings will not see later updates
        /// on their own.
        /// </summary>
        public bool IsAnyCoHost { get; set; } = false;

        public bool IsChatDisable { get { return _isChatDisable; } set { _isChatDisable = value; RaisePropertyChanged(); } }

        #endregion

        #endregion
    }
}
