/*
 * Drives the host control panel of a conference call: room lock and unlock, force mute and mute
 * all, lowering all hands, the entry and exit chime, recording, and live streaming state. Each
 * user action is a command that calls a server through the conference, room-connect or
 * live-streaming services. It then sends a group chat message with the ConferenceStatus reaction,
 * updates bound properties, shows a toast through Context and tracks an analytics event. Server
 * and portal updates arrive through the messenger subscriptions and the public Portal*,
 * HardMuteAll* and Sync* methods, and they update the same lock, mute and streaming flags. Context
 * is never assigned inside the class, so it must be set before any command, handler or
 * Context-reading property runs.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using NORVITRO.Utilities;
using NORVITRO.ViewModels.Conference.Customlayout;
using NORVITRO.ViewModels.LiveStreaming;
using NORVITRO.Views.Conference;
using NORVITRO.Views.LiveStreaming;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Calling;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages.Webinar;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Webinar;
using DorriVo.ModelLayer.Conference.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace NORVITRO.ViewModels.Conference
{
    /// <summary>
    /// View model bound by the host controls view; almost every action goes through the shared
    /// ILayoutContext in Context, which owns toasts, chat, mic state and layout.
    /// </summary>
    public class HostControlsViewModel : RootViewModel
    {
        private readonly IConferenceService _conferenceService;
        private readonly IParticipantsMap _participantMap;
        private readonly ILiveStreamingService _liveStreamingService;
        private readonly NORVITRO.ModelLayer.Interfaces.IDirectCallingModel _directCallingModel;
        private readonly IRoomConnectStatus _roomConnectService;
        /// <summary>
        /// Static, so every instance logs under the same entity name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "HostControlsViewModel" };
        /// <summary>
        /// Counts consecutive SyncLiveStreamingStatus calls in which the local streaming flag
        /// disagreed with the server; any agreeing call resets it to zero.
        /// </summary>
        private int _isMissMatchIsLivestream;
        /// <summary>
        /// Starts true and is changed only by OnInternetNetworkAvailabilityChanged; LockUnlockRoom
        /// returns false without calling the server while it is false.
        /// </summary>
        private bool _networkState = true;
        private bool _isRoomLocked;
        private bool _playChime;
        private string forceMuteUnmuteAllBtnContent = DorriVo.Common.Properties.Resources.strForceMute;
        private bool isForceMuted;
        private bool _isRecording = false, _isRecorderEnabled = false, isLiveStreamPopVisible = false;
        private string nextButtonText;
        private int _popUpCount;
        private bool _isShowLockMeeting;
        private int _popUpMaxCount = 5;

        /// <summary>
        /// Resolves the services from the SimpleIoc default container, so they must be registered
        /// before this view model is built. It then subscribes to the three live-stream messages;
        /// the handlers read Context, so messages that arrive before Context is set can fail inside
        /// their try blocks and are only logged.
        /// </summary>
        public HostControlsViewModel(IMeetingDialogService dialogService) : base(dialogService)
        {
            GAUtility = SimpleIoc.Default.GetInstance<IServiceUtility>();
            _conferenceService = SimpleIoc.Default.GetInstance<IConferenceService>();
            _participantMap = SimpleIoc.Default.GetInstance<IParticipantsMap>();
            _directCallingModel = SimpleIoc.Default.GetInstance<ModelLayer.Interfaces.IDirectCallingModel>();
            _liveStreamingService = SimpleIoc.Default.GetInstance<ILiveStreamingService>();
            _roomConnectService = SimpleIoc.Default.GetInstance<IRoomConnectStatus>();
            MessengerInstance.Register<LiveStreamResponse>(this, LiveStreamError);
            // The async lambda lets the handler await LiveStreamingGeneralStatusReceived, whose
            // success path waits ten seconds before returning.
            MessengerInstance.Register<LiveStreamingGeneralStatus>(this, async o => await LiveStreamingGeneralStatusReceived(o));
            MessengerInstance.Register<StreamingPortalInfoMessage>(
                this,
                o =>
                {
                    OnStreamingPortalInfoReceived(o);
                });
        }

        /// <summary>
        /// Shared call layout context; not set by the constructor and dereferenced without null
        /// checks throughout.
        /// </summary>
        public ILayoutContext Context { get; set; }

        public IServiceUtility GAUtility { get; }

        public event RoomLockedChange RoomLockedChange;

        /// <summary>
        /// The setter raises change notifications and the RoomLockedChange event on every
        /// assignment, even when the value is unchanged, and it also refreshes LockRoomLabel, which
        /// depends on it.
        /// </summary>
        public bool IsRoomLocked
        {
            get
            {
                return _isRoomLocked;
            }
            set
            {
                _isRoomLocked = value;
                RaisePropertyChanged(() => IsRoomLocked);
                RaisePropertyChanged(() => LockRoomLabel);
                RoomLockedChange?.Invoke(value);
            }
        }

        public bool PlayChime
        {
            get
            {
                return _playChime;
            }
            set
            {
                _playChime = value;
                RaisePropertyChanged(() => PlayChime);
            }
        }

        public string ForceMuteUnmuteAllBtnContent
        {
            get
            {
                return forceMuteUnmuteAllBtnContent;
            }
            set
            {
                forceMuteUnmuteAllBtnContent = value;
                RaisePropertyChanged(() => ForceMuteUnmuteAllBtnContent);
            }
        }

        public bool IsForceMuted
        {
            get
            {
                return isForceMuted;
            }
            set
            {
                isForceMuted = value;
                RaisePropertyChanged(() => IsForceMuted);
            }
        }

        public bool IsRecording
        {
            get
            {
                return _isRecording;
            }
            set
            {
                _isRecording = value;
                RaisePropertyChanged(() => IsRecording);
            }
        }

        /// <summary>
        /// Also raises ShowRecording, because that value is computed from this flag.
        /// </summary>
        public bool IsRecorderEnabled
        {
            get
            {
                return _isRecorderEnabled;
            }
            set
            {
                _isRecorderEnabled = value;
                RaisePropertyChanged(() => IsRecorderEnabled);
                RaisePropertyChanged(() => ShowRecording);
            }
        }

        /// <summary>
        /// True only when recording is enabled and the user is not in a breakout room; the breakout
        /// side is read from Context on each get.
        /// </summary>
        public bool ShowRecording
        {
            get
            {
                return IsRecorderEnabled && !Context.IsUserInBreakout;
            }
        }

        /// <summary>
        /// Shows the unlock tooltip while the room is locked and the lock tooltip while it is
        /// unlocked, so the label names the action a click would take.
        /// </summary>
        public string LockRoomLabel => IsRoomLocked ? Resources.RoomUnlockToolTip : Resources.RoomLockToolTip;

        public bool IsLiveStreamPopVisible
        {
            get
            {
                return isLiveStreamPopVisible;
            }

            set
            {
                isLiveStreamPopVisible = value;
                RaisePropertyChanged(() => IsLiveStreamPopVisible);
            }
        }

        public string NextButtonText
        {
            get
            {
                return nextButtonText;
            }

            set
            {
                nextButtonText = value;
                RaisePropertyChanged(() => NextButtonText);
            }
        }

        public int PopUpCount
        {
            get
            {
                return _popUpCount;
            }

            set
            {
                _popUpCount = value;
                RaisePropertyChanged(() => PopUpCount);
            }
        }

        public int PopUpMaxCount
        {
            get
            {
                return _popUpMaxCount;
            }

            set
            {
                _popUpMaxCount = value;
                RaisePropertyChanged(() => PopUpMaxCount);
            }
        }

        public bool IsShowLockMeeting
        {
            get { return _isShowLockMeeting; }
            set
            {
                _isShowLockMeeting = value;
                RaisePropertyChanged(() => IsShowLockMeeting);
            }
        }

        /// <summary>
        /// Like the other command properties, each get builds a new RelayCommand, so a binding
        /// receives a fresh instance every time it reads the property.
        /// </summary>
        public ICommand ForceMuteCommand
        {
            get
            {
                // Flips IsForceMuted before applying it, unlike CheckForceMuteCommand, which
                // applies the current value as it is.
                return new RelayCommand(async () => await ForceMuteMethod());
            }
        }

        public ICommand CheckForceMuteCommand
        {
            get
            {
                return new RelayCommand(async () => await DoForceMuteMethod());
            }
        }

        public ICommand MuteAllAudioCommand
        {
            get
            {
                return new RelayCommand(async () => await MuteAllAudioMethod());
            }
        }

        public ICommand PlayChimeToggleCommand
        {
            get
            {
                return new RelayCommand(PlayChimeToggle);
            }
        }

        public ICommand ConferenceLockCommand
        {
            get
            {
                return new RelayCommand<object>(async (o) => await ConferenceLockAllMethod(o));
            }
        }

        public ICommand LowerAllHandsCommand
        {
            get
            {
                // Resources.strYouHave is passed as the host name, so the toast wording refers to
                // the local user.
                return new RelayCommand(async () => await LowerAllHandsMethod(Resources.strYouHave));
            }
        }

        public ICommand CloseHostControlsCommand
        {
            get
            {
                return new RelayCommand(CloseHostControlsMethod);
            }
        }

        public ICommand LiveStreamingCommand
        {
            get
            {
                return new RelayCommand(async () => await LiveStreamingMethod());
            }
        }

        public ICommand RecordingCallCommand
        {
            get
            {
                return new RelayCommand(async () => await Context.StartRecordingMethod());
            }
        }

        public ICommand NextDiscoverabilityPopUpCommand
        {
            get
            {
                return new RelayCommand(async () => await Context.NextDiscoverabilityPopUpMethod());
            }
        }

        public ICommand CloseDiscoverabilityCommand
        {
            get
            {
                return new RelayCommand(() => Context.CloseDiscoverabilityMethod());
            }
        }

        /// <summary>
        /// A non-null param (a click from the UI) flips IsRoomLocked first; a null param keeps the
        /// current value. The lock change is then carried out, and a toast reports the final state.
        /// Any open global popup is closed, and exceptions are logged, not rethrown.
        /// </summary>
        public async Task ConferenceLockAllMethod(object param = null)
        {
            try
            {
                if (param != null)
                {
                    IsRoomLocked = !IsRoomLocked;
                }

                // The current flag is captured so that LockUnLockAllMethod can compare it with
                // IsRoomLocked at the moment it runs.
                var lockCache = IsRoomLocked;
                await LockUnLockAllMethod(lockCache);
                // Reads IsRoomLocked after the server call, so the toast reflects the state left
                // by LockUnLockAllMethod, which stays unchanged if the server call failed.
                Context.DisplayToastMessage(string.Empty, IsRoomLocked ? Resources.StrMeetingRoomLockedLabel : Resources.StrMeetingRoomUnLockedLabel);
                if (GlobalInstance.CurrentPopup != null)
                {
                    GlobalInstance.CurrentPopup.IsOpen = false;
                }
            }
            catch (Exception e)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, GAConstants.GA_LockMeeting, e, null, "ConferenceLockAllMethod");
            }
        }

        /// <summary>
        /// If IsRoomLocked no longer matches the captured value, it only shows an "already locked"
        /// or "already unlocked" toast and returns. Otherwise it picks the server endpoint from
        /// IsRoomLocked as it stands now. A successful unlock ends with IsRoomLocked false, and a
        /// successful lock ends with it true; a failed server call returns with no state change.
        /// </summary>
        private async Task LockUnLockAllMethod(bool lockCache)
        {
            if (lockCache != IsRoomLocked)
            {
                Context.DisplayToastMessage(Resources.RoomLockToolTip, IsRoomLocked ? Resources.msgRoomAlreadyLocked : Resources.msgRoomAlreadyUnlocked);
                return;
            }

            if (IsRoomLocked)
            {
                if (!await LockUnlockRoom(Constants.UnlockRoomNodeEndPoint, Convert.ToString(Context.RoomDetails.roomid), GAConstants.GA_UnLockMeeting))
                {
                    return;
                }

                // This chat message is sent only after the server accepts the unlock. The local
                // status update that follows then sets AddMore and shows the host or participant
                // toast.
                Context.SendGroupChatMessage("POIYGNSGJLEGTBSKDBPEBHFTEKSSALND@UNLOCK", reaction: Reactions.ConferenceStatus);
                ParticipantServerRoomStatusReceived(Constants.UnlockMeeting, true, Resources.strYouHave);
                IsRoomLocked = false;
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_UnLockMeeting, GAConstants.GA_Success);
            }
            else
            {
                if (!await LockUnlockRoom(Constants.LockRoomNodeEndPoint, Convert.ToString(Context.RoomDetails.roomid), GAConstants.GA_LockMeeting))
                {
                    return;
                }

                Context.SendGroupChatMessage("ASFSDFASIJOIIKIJINBNMBLESIFJDBHHJRBMBNXXZC@LOCK", reaction: Reactions.ConferenceStatus);
                ParticipantServerRoomStatusReceived(Constants.LockMeeting, true, Resources.strYouHave);
                IsRoomLocked = true;
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_LockMeeting, GAConstants.GA_Success);
            }
        }

        /// <summary>
        /// Any status other than Constants.Locked counts as unlocked, and AddMore is always set to
        /// the opposite of the lock flag.
        /// </summary>
        public void SetConferenceLockStatus(string lockStatus)
        {
            Context.AddMore = lockStatus != Constants.Locked;
            IsRoomLocked = lockStatus == Constants.Locked;
        }

        /// <summary>
        /// Unlocks the room only when the check is requested, the room is locked, the local user is
        /// the caller, and the participant map holds no "isHost" entry for the current participant.
        /// The result of the server call is not used.
        /// </summary>
        public async Task UnlockRoomCheckRequired(bool isUnlockRoomCheckRequired)
        {
            if (isUnlockRoomCheckRequired && IsRoomLocked && Context.IsCaller && !_participantMap.Any("isHost", Context.CurrentParticipantURI))
            {
                await LockUnlockRoom(Constants.UnlockRoomNodeEndPoint, Convert.ToString(Context.RoomDetails.roomid), GAConstants.GA_UnLockMeeting);
            }
        }

        /// <summary>
        /// Builds a JSON body with roomID and historyId, plus unlockedToJoin set to true when
        /// reJoin is set. It posts the body to the given endpoint and lets GAUtility.ParseResult
        /// decide success, which may also involve DialogService.
        /// </summary>
        public async Task<bool> LockUnlockRoom(string url, string roomId, string eventAction = null, bool reJoin = false)
        {
            // While offline this returns _networkState, which is false here, so callers treat it
            // as a failed lock change.
            if (!_networkState)
            {
                return _networkState;
            }

            bool isSuccess = false;
            var lockRoom = new JObject(new JProperty("roomID", roomId)) { { "historyId", GlobalInstance.HistoryId } };
            if (reJoin)
            {
                lockRoom.Add("unlockedToJoin", true);
            }

            var lockUnlockResult = await _conferenceService.LockUnlockRoom(lockRoom.ToString(), url, GAConstants.GA_InsideCall, eventAction);
            var lockUnlockData = lockUnlockResult;
            isSuccess = await GAUtility.ParseResult(lockUnlockData, DialogService);
            if (!isSuccess)
            {
                // A failure is tracked under the lock-meeting action even when the request was an
                // unlock.
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_LockMeeting, GAConstants.GA_Failure);
            }

            return isSuccess;
        }

        /// <summary>
        /// Ignores reports that match the stored state and any report while no call is on. The
        /// update is queued on the UI dispatcher with BeginInvoke, so it takes effect after this
        /// method returns, and not at all if there is no current application.
        /// </summary>
        public override void OnInternetNetworkAvailabilityChanged(NetworkAvailability networkAvailability)
        {
            if (_networkState == networkAvailability.IsAvailable || !GlobalInstance.CallIsOn)
            {
                return;
            }

            App.Current?.Dispatcher.BeginInvoke(new System.Action(() => _networkState = networkAvailability.IsAvailable));
        }

        /// <summary>
        /// Applies a lock or unlock notice from the server or the portal. AddMore becomes true only
        /// for a non-lock message when RoleBasedCallValidation passes. IsRoomLocked is true only
        /// for Constants.LockMeeting, so any other message counts as an unlock.
        /// </summary>
        public void ParticipantServerRoomStatusReceived(string message, bool toastRequired = true, string hostName = "")
        {
            try
            {
                Context.AddMore = message != Constants.LockMeeting && RoleBasedCallValidation();
                IsRoomLocked = message == Constants.LockMeeting;
                // When no toast is required, the method returns after the state is updated.
                if (!toastRequired)
                {
                    return;
                }

                // An empty or null host name falls back to Constants.StringHost before it is put
                // into the toast text.
                hostName = string.IsNullOrEmpty(hostName) ? Constants.StringHost : hostName;
                string endCallMessage = GetEndCallMessage(message, hostName);
                Context.DisplayToastMessage(Resources.RoomLockToolTip, endCallMessage);
            }
            catch (Exception e)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, e, "ParticipantServerRoomStatusReceived");
            }
        }

        /// <summary>
        /// Hosts and co-hosts get text chosen by IsRoomLocked, which the caller has just set; other
        /// participants get text chosen by the incoming message. Both are filled with hostName
        /// through string.Format.
        /// </summary>
        private string GetEndCallMessage(string message, string hostName)
        {
            string endMessage;
            if (GlobalInstance.IsHost || Context.IsCoHost)
            {
                endMessage = IsRoomLocked ? string.Format(Resources.msgForHostOnLockRoom, hostName) : string.Format(Resources.msgForHostOnUnlockRoom, hostName);
            }
            else
            {
                endMessage = message == Constants.LockMeeting ? string.Format(Resources.HostLocked, hostName) : string.Format(Resources.HostUnLocked, hostName);
            }

            return endMessage;
        }

        /// <summary>
        /// Returns false without a user profile or when the local user is not the caller. Otherwise
        /// it defers to MaxParticipantsCheck with one less than DorriVoConstant.ParticipantCount
        /// and false as the last argument.
        /// </summary>
        public bool RoleBasedCallValidation()
        {
            if (GlobalInstance.UserProfile == null || !Context.IsCaller)
            {
                return false;
            }

            return _directCallingModel.MaxParticipantsCheck(DialogService, DorriVoConstant.ParticipantCount - 1, false);
        }

        /// <summary>
        /// If DoForceMuteMethod throws after the toggle, IsForceMuted keeps its new value and only
        /// a failure event and a log entry are recorded.
        /// </summary>
        public async Task ForceMuteMethod()
        {
            try
            {
                IsForceMuted = !IsForceMuted;
                await DoForceMuteMethod();
            }
            catch (Exception e)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_ParticipantsForceMute, GAConstants.GA_Failure);
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, GAConstants.GA_OpenUnmuteAll, e, null, "ForceMuteMethod");
            }
        }

        /// <summary>
        /// Runs synchronously on the UI dispatcher. IsForceMuted is set before the early return, so
        /// the flag always follows the server even when no toast is shown.
        /// </summary>
        public void HardMuteAllEnabled(string sourceName, bool toastRequired)
        {
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    IsForceMuted = true;
                    // Returns early only when no toast is wanted and a source name is given; an
                    // empty source name still shows the toast even if toastRequired is false.
                    if (!toastRequired && !string.IsNullOrEmpty(sourceName))
                    {
                        return;
                    }

                    if (!GlobalInstance.IsHost)
                    {
                        // A non-host is routed through Context's participant audio handler as a
                        // mute with the host's name, while a host only relabels the button and
                        // shows a toast.
                        Context.ParticipantServerAudioStatusReceived("mute", true, true, true, string.Empty, Context.HostName);
                    }
                    else
                    {
                        ForceMuteUnmuteAllBtnContent = Resources.UnmuteAll;
                        Context.DisplayToastMessage(Resources.ConferenceParticipantText, Resources.strMuteAll);
                    }
                }
                catch (Exception e)
                {
                    DorriVo.Common.Logger.Instance.Error(_entityIdentification, e, "HardMuteAllEnabled");
                }
            });
        }

        /// <summary>
        /// Mirrors HardMuteAllEnabled: both the local flag and Context.IsRoomForceMuted are cleared
        /// before the same early-return test, then a host gets the relabel and toast and a non-host
        /// goes through Context's unmute handling.
        /// </summary>
        public void HardMuteAllDisabled(string sourceName, bool toastRequired)
        {
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    IsForceMuted = false;
                    Context.IsRoomForceMuted = false;
                    if (!toastRequired && !string.IsNullOrEmpty(sourceName))
                    {
                        return;
                    }

                    if (GlobalInstance.IsHost)
                    {
                        ForceMuteUnmuteAllBtnContent = Resources.strForceMute;
                        Context.DisplayToastMessage(Resources.ParticipantsForceText, Resources.StrUnmuteAll);
                    }
                    else
                    {
                        Context.ParticipantServerAudioStatusReceived("unmute", false, true, false, string.Empty, Context.HostName, true);
                    }
                }
                catch (Exception e)
                {
                    DorriVo.Common.Logger.Instance.Error(_entityIdentification, e, "HardMuteAllDisabled");
                }
            });
        }

        /// <summary>
        /// Portal lock notices reuse the server lock path, with the source name used as the host
        /// name in the toast.
        /// </summary>
        public void PortalActionsLocked(string sourceName, bool toastRequired)
        {
            ParticipantServerRoomStatusReceived(Constants.LockMeeting, toastRequired, sourceName);
        }

        public void PortalActionsUnlocked(string sourceName, bool toastRequired)
        {
            ParticipantServerRoomStatusReceived(Constants.UnlockMeeting, toastRequired, sourceName);
        }

        /// <summary>
        /// Applies the current IsForceMuted value without toggling it. The mute branch sends the
        /// force-mute chat message and marks Context.IsForcedMuteActionDone. It then calls AudioAll
        /// and turns off the local mic if it was on. The unmute branch clears the "handRaiseAll"
        /// status before the server call.
        /// </summary>
        public async Task DoForceMuteMethod()
        {
            try
            {
                if (IsForceMuted)
                {
                    Context.SendGroupChatMessage("SAGHKGHJAGJHGAYWTYDTDUY@FORCE_HARD_MUTE", reaction: Reactions.ConferenceStatus);
                    // The button label is switched before the server call, so it already shows the
                    // new state if AudioAll throws.
                    ForceMuteUnmuteAllBtnContent = Resources.UnmuteAll;
                    Context.IsForcedMuteActionDone = true;
                    // Same AudioAll call as in MuteAllAudioMethod but with true as the last
                    // argument; the unmute branch differs from this one only in the third
                    // argument.
                    await _roomConnectService.AudioAll(Context.RoomDetails.dorrivoId, Context.RoomDetails.roomid.ToString(), false, true);
                    if (Context.MicStatus)
                    {
                        Context.MicStatus = false;
                    }

                    Context.DisplayToastMessage(Resources.StrForceMuteTitle, Resources.strForcemutepopuptxt);
                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_ParticipantsForceMute, GAConstants.GA_Success);
                }
                else
                {
                    Context.SendGroupChatMessage("SAGHKGHJAGJHGAYWTYDTDUY@FORCE_HARD_UNMUTE", reaction: Reactions.ConferenceStatus);
                    ForceMuteUnmuteAllBtnContent = Resources.strForceMute;
                    _participantMap.UpdateStatus("handRaiseAll", Context.CurrentParticipantURI, false);
                    await _roomConnectService.AudioAll(Context.RoomDetails.dorrivoId, Context.RoomDetails.roomid.ToString(), true, true);
                    Context.DisplayToastMessage(Resources.StrForceMuteTitle, Resources.strForceUnmutepopuptxt);
                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_ParticipantsForceUnmute, GAConstants.GA_Success);
                }
            }
            catch (Exception e)
            {
                // Failures in either branch are tracked as force-mute failures.
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_ParticipantsForceMute, GAConstants.GA_Failure);
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, GAConstants.GA_OpenUnmuteAll, e, null, "DoForceMuteMethod");
            }
        }

        /// <summary>
        /// A soft mute runs only while no force mute is active. It sends the stop chat message,
        /// sets Context.IsSoftMuteAll and calls AudioAll with false for both flags, then turns off
        /// the local mic. With force mute active, the server is not called and the toast says
        /// participants are already force-muted.
        /// </summary>
        public async Task MuteAllAudioMethod()
        {
            try
            {
                string message = string.Empty;
                if (!IsForceMuted)
                {
                    Context.SendGroupChatMessage("CVXVFGRGKMWQEWQIEJUIIOIQWEJOIQWJEOIJQWIEJQ@STOP", reaction: Reactions.ConferenceStatus);
                    Context.IsSoftMuteAll = true;
                    message = Resources.strAllParticipantsMuted;
                    await _roomConnectService.AudioAll(Context.RoomDetails.dorrivoId, Context.RoomDetails.roomid.ToString(), false, false);
                    if (Context.MicStatus)
                    {
                        Context.MicStatus = false;
                    }

                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_ParticipantsMute, GAConstants.GA_Success);
                }
                else
                {
                    message = Resources.strParticipantsAlreadyOnForceMute;
                }

                Context.DisplayToastMessage(Resources.strMuteAll, message);
            }
            catch (Exception e)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_ParticipantsMute, GAConstants.GA_Failure);
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, GAConstants.GA_ParticipantsMute, e, null, "MuteAllAudioMethod");
            }
        }

        /// <summary>
        /// Only flips the local PlayChime flag and records which way it went; no server call is
        /// made here.
        /// </summary>
        private void PlayChimeToggle()
        {
            try
            {
                PlayChime = !PlayChime;
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, PlayChime ? GAConstants.GA_PlayEntryExitChimeSelected : GAConstants.GA_PlayEntryExitChimeDeselected, GAConstants.GA_Success);
            }
            catch (Exception e)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, e, "PlayChimeToggle");
            }
        }

        /// <summary>
        /// Runs in a fixed order: toast, clearing the "handRaiseAll" map status, lowering all hands
        /// in Context, resetting the map's hand-raised list, then lowering the local user's own
        /// hand. Only the caller then updates the server. The layout is re-rendered last so it
        /// reflects every cleared hand.
        /// </summary>
        public async Task LowerAllHandsMethod(string hostName, bool isSecretMessageRequired = true)
        {
            try
            {
                Context.DisplayToastMessage(Resources.strloweredhandTitle, string.Format(Resources.msgLoweredAllHands, hostName));
                _participantMap.UpdateStatus("handRaiseAll", Context.CurrentParticipantURI, false);
                Context.LowerAllHands();
                _participantMap.ResetHandRaisedParticipants();
                await Context.LowerHandForCurrentParticipant();
                if (Context.IsCaller)
                {
                    await UpdateCoHostOrHandRaise(isSecretMessageRequired);
                }

                Context.UpdateLayout(string.Empty, CustomLayoutUpdateType.ReRender);
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_LowerAllHands, GAConstants.GA_Success);
            }
            catch (Exception e)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_LowerAllHands, GAConstants.GA_Failure);
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, GAConstants.GA_ParticipantPanel, "LowerAllHandsMethod", e, null, "LowerAllHandsMethod");
            }
        }

        public async Task LiveStreamingMethod()
        {
            await GeneralLiveStreamingMethod();
        }

        /// <summary>
        /// The lower-all-hands chat message is sent only when the server result's Data is exactly
        /// true and the caller asked for it; a null result sends nothing.
        /// </summary>
        private async Task UpdateCoHostOrHandRaise(bool isSecretMessageRequired)
        {
            var coHostorHandRaiseResult = await _roomConnectService.UpdateCoHostOrHandRaise(Context.RoomDetails.dorrivoId, Context.RoomDetails.roomid.ToString(), Context.RoomDetails.roomPin);
            var coHostorHandRaiseResponse = coHostorHandRaiseResult;
            if (coHostorHandRaiseResponse?.Data == true && isSecretMessageRequired)
            {
                Context.SendGroupChatMessage("QSGXVGHSVXHSGVGVSDJHBSOUYIUY@LOWER_ALL_HANDS", reaction: Reactions.ConferenceStatus);
            }
        }

        private void CloseHostControlsMethod()
        {
            Context.HostControlsMethod();
        }

        /// <summary>
        /// Fetches the live streaming view from ViewModelLocator and copies the current streaming
        /// flag and option into its view model before Init. When a stream is live, a
        /// StopLiveStreamingView bound to the same view model is opened. Otherwise the fetched view
        /// itself is opened, so the same view model serves both screens.
        /// </summary>
        public async Task GeneralLiveStreamingMethod()
        {
            try
            {
                var liveStreamingView = ViewModelLocator.GetView<InCallLiveStreamingViewModel>(false);
                var latestViewModel = liveStreamingView.DataContext as InCallLiveStreamingViewModel;
                latestViewModel.IsLiveStreaming = IsLiveStreaming;
                latestViewModel.AfterGolive = IsLiveStreaming;
                latestViewModel.StreamingOption = _streamingOption;
                if (latestViewModel.IsLiveStreaming)
                {
                    var liveStreamingStopView = new StopLiveStreamingView
                    {
                        DataContext = latestViewModel
                    };
                    await latestViewModel.Init();
                    latestViewModel.OpenOverlayViews(liveStreamingStopView);
                }
                else
                {
                    await latestViewModel?.Init();
                    latestViewModel.OpenOverlayViews(liveStreamingView);
                }
            }
            catch (Exception e)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, e, "GeneralLiveStreamingMethod");
            }
        }

        /// <summary>
        /// Called with a new conference model: streaming info is rebuilt from its options, the
        /// lock, chime and mismatch counter are cleared, and the mute button label follows the
        /// model's ForceMute flag.
        /// </summary>
        public void ResetProperties(ConferenceModel ConfModel)
        {
            SetupGeneralStreamingInfo(ConfModel.GeneralStreamingOptions);
            IsRoomLocked = false;
            _isMissMatchIsLivestream = 0;
            PlayChime = false;
            ForceMuteUnmuteAllBtnContent = ConfModel.ForceMute ? Resources.UnmuteAll : Resources.strForceMute;
        }

        /// <summary>
        /// Live streaming is offered only when the app config enables it, the user is logged in
        /// with a profile, and the user is not in a breakout room; a missing config counts as
        /// disabled.
        /// </summary>
        public void ResetLiveStreaming()
        {
            IsLiveStreamingEnabled = (GlobalInstance?.AppConfig?.isLiveStreamingEnabled ?? false) && GlobalInstance.NORVITROLogin && GlobalInstance.UserProfile != null && !Context.IsUserInBreakout;
        }

        #region LiveStreaming

        private bool _isLiveStreaming;
        private bool _isLiveStreamingEnabled;
        private string _streamingUrl;
        private bool _isStreamingUrlVisible;
        private bool _isLiveStreamPopupVisible;
        private bool _isStartStreamPopupVisible;
        private string _streamingPlatform;
        private bool _isLiveStreamingMessage;
        private StreamingOptionsModel _streamingOptionsModel;

        public bool IsLiveStreaming
        {
            get { return _isLiveStreaming; }
            set
            {
                _isLiveStreaming = value;
                RaisePropertyChanged(() => IsLiveStreaming);
            }
        }

        public bool IsLiveStreamingEnabled
        {
            get { return _isLiveStreamingEnabled; }
            set
            {
                _isLiveStreamingEnabled = value;
                RaisePropertyChanged(() => IsLiveStreamingEnabled);
            }
        }

        public string StreamingURL
        {
            get { return _streamingUrl; }
            set
            {
                _streamingUrl = value;
                RaisePropertyChanged(() => StreamingURL);
            }
        }

        public bool IsStreamingUrlVisible
        {
            get { return _isStreamingUrlVisible; }
            set
            {
                _isStreamingUrlVisible = value;
                RaisePropertyChanged(() => IsStreamingUrlVisible);
            }
        }

        public bool IsLiveStreamPopupVisible
        {
            get { return _isLiveStreamPopupVisible; }
            set
            {
                _isLiveStreamPopupVisible = value;
                RaisePropertyChanged(() => IsLiveStreamPopupVisible);
            }
        }

        public bool IsStartStreamPopupVisible
        {
            get { return _isStartStreamPopupVisible; }
            set
            {
                _isStartStreamPopupVisible = value;
                RaisePropertyChanged(() => IsStartStreamPopupVisible);
            }
        }

        public string StreamingPlatform
        {
            get { return _streamingPlatform; }
            set
            {
                _streamingPlatform = value;
                RaisePropertyChanged(() => StreamingPlatform);
            }
        }

        public bool IsLiveStreamingMessage
        {
            get { return _isLiveStreamingMessage; }
            set
            {
                _isLiveStreamingMessage = value;
                RaisePropertyChanged(() => IsLiveStreamingMessage);
            }
        }

        private string _liveStreamingNotificationText = string.Empty;

        public string LiveStreamingNotificationText
        {
            get { return _liveStreamingNotificationText; }
            set
            {
                _liveStreamingNotificationText = value;
                RaisePropertyChanged(() => LiveStreamingNotificationText);
            }
        }

        /// <summary>
        /// Platform of the current stream: set by portal messages or by UpdateLiveStreamingInfo,
        /// and read when stopping streams at the end of a call and when opening the streaming view.
        /// </summary>
        private LiveStreamOption _streamingOption;

        public StreamingOptionsModel StreamingOptionsModel
        {
            get { return _streamingOptionsModel; }
            set
            {
                _streamingOptionsModel = value;
                RaisePropertyChanged(() => StreamingOptionsModel);
            }
        }

        /// <summary>
        /// Messages for another DorrivoId are ignored. IsLiveStreaming is set before the switch,
        /// so the toast helpers read the new value. Unknown events still update the flag but show
        /// no toast and keep _streamingOption.
        /// </summary>
        private void PortalInfoMessageReceived(StreamingPortalInfoMessage message)
        {
            try
            {
                if (!string.Equals(GlobalVariables.Instance?.DorrivoId, message?.Data?.dorrivoId))
                {
                    return;
                }

                IsLiveStreaming = message?.Data?.streaming == true;
                switch (message?.@event)
                {
                    case "fblivestream":
                        FBLiveStream(message);
                        break;
                    case "ytlivestream":
                        YouTubeLiveStream(message);
                        break;
                    case "customlivestream":
                        CustomLiveStream(message);
                        break;
                }
            }
            catch (Exception e)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, e, "PortalInfoMessageReceived");
            }
        }

        /// <summary>
        /// The Facebook settings flag is updated only when settings were loaded, but the toast and
        /// the stored option change either way.
        /// </summary>
        private void FBLiveStream(StreamingPortalInfoMessage message)
        {
            if (StreamingOptionsModel?.FacebookSettings != null)
            {
                StreamingOptionsModel.FacebookSettings.Streaming = message?.Data?.streaming == true;
            }

            DisplayLiveStreamToastMessage(Resources.StrFacebook);
            _streamingOption = LiveStreamOption.Facebook;
        }

        private void YouTubeLiveStream(StreamingPortalInfoMessage message)
        {
            if (StreamingOptionsModel?.YoutubeSettings != null)
            {
                StreamingOptionsModel.YoutubeSettings.Streaming = message?.Data?.streaming == true;
            }

            DisplayLiveStreamToastMessage(Resources.strYoutube);
            _streamingOption = LiveStreamOption.Youtube;
        }

        private void CustomLiveStream(StreamingPortalInfoMessage message)
        {
            if (StreamingOptionsModel?.CustomSettings != null)
            {
                StreamingOptionsModel.CustomSettings.Streaming = message?.Data?.streaming == true;
            }

            // An empty platform name makes DisplayLiveStreamToastMessage use the custom-stream
            // start and stop texts.
            DisplayLiveStreamToastMessage(string.Empty);
            _streamingOption = LiveStreamOption.Custom;
        }

        /// <summary>
        /// Picks start or stop text from IsLiveStreaming. A non-empty platform name is put into the
        /// formatted message, and an empty name selects the custom-stream text.
        /// </summary>
        private void DisplayLiveStreamToastMessage(string message)
        {
            if (IsLiveStreaming)
            {
                var liveMessage = !string.IsNullOrEmpty(message) ? string.Format(Resources.LiveStreamingonMettingMessage, message) : Resources.CustomhasbeenstartedMessage;
                Context.DisplayToastMessage(string.Empty, liveMessage);
                return;
            }

            var stopMessage = !string.IsNullOrEmpty(message) ? string.Format(Resources.LiveStreamingOnMessage, message) : Resources.CustomHasBeenStoppedMessage;
            Context.DisplayToastMessage(string.Empty, stopMessage);
        }

        /// <summary>
        /// A null argument clears StreamingOptionsModel and leaves IsLiveStreaming and
        /// _streamingOption as they were, because the update runs only for a non-null model.
        /// </summary>
        public void SetupGeneralStreamingInfo(StreamingOptionsModel streamingOptionsModel = null)
        {
            StreamingOptionsModel = streamingOptionsModel;
            if (StreamingOptionsModel != null)
            {
                UpdateLiveStreamingInfo();
            }
        }

        /// <summary>
        /// Sets the option to None when no platform is streaming; otherwise it picks one platform
        /// by priority.
        /// </summary>
        private void UpdateLiveStreamingInfo()
        {
            _streamingOption = GetAndUpdateLiveStreaming()
                ? GetStreamingOption()
                : LiveStreamOption.None;
        }

        /// <summary>
        /// Also writes IsLiveStreaming as a side effect, so it is true when any of the three
        /// platform settings reports streaming.
        /// </summary>
        private bool GetAndUpdateLiveStreaming()
        {
            var isStreamingAvailable = StreamingOptionsModel?.YoutubeSettings?.Streaming == true
                               || StreamingOptionsModel?.FacebookSettings?.Streaming == true
                               || StreamingOptionsModel?.CustomSettings?.Streaming == true;

            IsLiveStreaming = isStreamingAvailable;
            return isStreamingAvailable;
        }

        /// <summary>
        /// Priority is YouTube, then Facebook, then Custom. For example, YouTube false with
        /// Facebook and Custom both true gives Facebook, and only Custom true gives Custom.
        /// </summary>
        private LiveStreamOption GetStreamingOption()
        {
            return StreamingOptionsModel?.YoutubeSettings?.Streaming == true
                                            ? LiveStreamOption.Youtube
                                            : StreamingTerinaryOperatorMethod();
        }

        private LiveStreamOption StreamingTerinaryOperatorMethod()
        {
            return StreamingOptionsModel?.FacebookSettings?.Streaming == true
                ? LiveStreamOption.Facebook : LiveStreamOption.Custom;
        }

        /// <summary>
        /// Maps the stored option to the short platform key the service expects ("yt", "fb" or
        /// "custom"). None stays an empty string, which is still sent along with the DorrivoId and
        /// true.
        /// </summary>
        public async Task EndCallStoppedLivesStreams()
        {
            var liveStreamOption = string.Empty;
            switch (_streamingOption)
            {
                case LiveStreamOption.Youtube:
                    liveStreamOption = "yt";
                    break;
                case LiveStreamOption.Facebook:
                    liveStreamOption = "fb";
                    break;
                case LiveStreamOption.Custom:
                    liveStreamOption = "custom";
                    break;
            }

            await _liveStreamingService?.StartStopLiveStream(GlobalInstance?.DorrivoId, liveStreamOption, true);
        }

        /// <summary>
        /// Null messages are ignored; otherwise any open meeting overlay is closed and the
        /// streaming flag follows IsSuccess.
        /// </summary>
        private async Task LiveStreamingGeneralStatusReceived(LiveStreamingGeneralStatus streamingStatusmodel)
        {
            try
            {
                if (streamingStatusmodel == null)
                {
                    return;
                }

                GlobalInstance.CloseMeetingOverlayView();
                IsLiveStreaming = streamingStatusmodel.IsSuccess;
                if (streamingStatusmodel.IsSuccess)
                {
                    // On success the live-streaming banner flag stays on for 10000 ms (ten
                    // seconds), then turns off; the await keeps the handler pending during that
                    // time.
                    IsLiveStreamingMessage = true;
                    await Task.Delay(10000);
                    IsLiveStreamingMessage = false;
                    return;
                }

                if (!IsLiveStreaming)
                {
                    Context.DisplayToastMessage(string.Empty, Resources.EventLiveStreamingFailed, ToastType.Failure);
                }
            }
            catch (Exception e)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, e, "LiveStreamingGeneralStatusReceived");
            }
        }

        #endregion

        /// <summary>
        /// Refreshes share labels for every call, but resets streaming info only for a new co-host,
        /// which clears StreamingOptionsModel because no options are passed.
        /// </summary>
        public void HandleGeneralCoHostRequestStatus(bool isCohost = false)
        {
            Context.CheckShareLabelsForCoHost();
            if (isCohost)
            {
                SetupGeneralStreamingInfo();
            }
        }

        /// <summary>
        /// Runs only when the fallback is enabled in the app config. Any non-null livestream object
        /// counts as server-side streaming. The local flag is overridden only after the mismatch
        /// has lasted long enough, as counted by CheckForServerLivestreamStatus.
        /// </summary>
        public void SyncLiveStreamingStatus(DorriVoParticipants data)
        {
            if (!GetLiveStreamingFallbackValue())
            {
                return;
            }

            bool serverSideStreaming = data?.livestream != null;
            if (CheckForServerLivestreamStatus(serverSideStreaming))
            {
                if (!serverSideStreaming)
                {
                    IsLiveStreaming = false;
                    Context.DisplayToastMessage(string.Empty, Resources.CustomHasBeenStoppedMessage);
                    return;
                }

                // Each platform flag is checked on its own, so several toasts can appear when more
                // than one platform reports streaming.
                IsLiveStreaming = true;
                if (data.livestream.ytlivestream)
                {
                    Context.DisplayToastMessage(string.Empty, string.Format(Resources.LiveStreamingonMettingMessage, Resources.strYoutube));
                }

                if (data.livestream.fblivestream)
                {
                    Context.DisplayToastMessage(string.Empty, string.Format(Resources.LiveStreamingonMettingMessage, Resources.StrFacebook));
                }

                if (data.livestream.customlivestream)
                {
                    Context.DisplayToastMessage(string.Empty, Resources.CustomhasbeenstartedMessage);
                }
            }
        }

        /// <summary>
        /// A null GlobalInstance or config, or a flag that is not true, disables the fallback.
        /// </summary>
        private bool GetLiveStreamingFallbackValue()
        {
            var localVariable = GlobalInstance;
            if (localVariable == null)
            {
                return false;
            }

            return localVariable.AppConfig?.isLiveStreamingFallbackEnabled == true;
        }

        /// <summary>
        /// Returns true only once the flags have disagreed on more than seven consecutive calls.
        /// For example, local true and server false on eight calls in a row gives counts 1 through
        /// 8, and only the eighth returns true. After the caller copies the server value, the next
        /// call agrees and resets the count to zero.
        /// </summary>
        private bool CheckForServerLivestreamStatus(bool serverSideStreaming)
        {
            bool flag = IsLiveStreaming == serverSideStreaming;
            if (!flag)
            {
                _isMissMatchIsLivestream++;
            }
            else
            {
                _isMissMatchIsLivestream = 0;
            }

            return !flag && _isMissMatchIsLivestream > 7;
        }

        /// <summary>
        /// Marks streaming as stopped and shows a failure toast, but leaves _streamingOption and
        /// the platform settings unchanged.
        /// </summary>
        private void LiveStreamError(LiveStreamResponse LiveStream)
        {
            try
            {
                // Errors for a different DorrivoId are ignored.
                if (!string.Equals(GlobalVariables.Instance?.DorrivoId, LiveStream?.data?.dorrivoId))
                {
                    return;
                }

                IsLiveStreaming = false;
                Context.DisplayToastMessage(string.Empty, Resources.EventLiveStreamingFailed, ToastType.Failure);
            }
            catch (Exception e)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, e, "LiveStreamError");
            }
        }

        /// <summary>
        /// Drops messages without Data before the DorrivoId check in PortalInfoMessageReceived;
        /// only the stack trace of an exception is logged here.
        /// </summary>
        private void OnStreamingPortalInfoReceived(StreamingPortalInfoMessage message)
        {
            try
            {
                if (message?.Data == null)
                {
                    return;
                }

                PortalInfoMessageReceived(message);
            }
            catch (Exception e)
            {
                DorriVo.Common.Logger.Instance.LogError(_entityIdentification, e.StackTrace, "OnStreamingPortalInfoReceived");
            }
        }
    }
}
