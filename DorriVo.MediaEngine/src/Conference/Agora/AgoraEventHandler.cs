using agora.rtc;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.MediaEngine.ListenerInterface;
using DorriVo.MediaEngine.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DorriVo.MediaEngine.Conference.Agora
{
    /// <summary>
    /// Implements the event handlers from Agora Sdk.
    /// </summary>
    /// <seealso cref="agora.rtc.IAgoraRtcEngineEventHandler" />
    internal class AgoraEventHandler : IAgoraRtcEngineEventHandler
    {
        private IDorriVoParticipantListener _dorriVoParticipantListener;
        private IDorriVoRemoteCameraListener _dorriVoRemoteCameraListener;
        private IDorriVoConnectionListener _dorriVoConnectionListener;
        private IDorriVoRemoteMicrophoneListener _dorriVoRemoteMicrophoneListener;
        private IDorriVoRemoteWindowShareListener _dorriVoRemoteWindowShareListener;
        private IDorriVoLocalCameraListener _dorriVoLocalCameraListener;
        private readonly IAgoraValidator _agoraValidator;
        private readonly AgoraQualityManager _agoraQualityManager;
        private int _printTimer;
        private string _localChannel;
        /// <summary>
        /// Whether the last RECORDING report from local audio carried no error. It decides whether
        /// later non-recording reports are forwarded.
        /// </summary>
        private bool _audioRecordState;
        /// <summary>
        /// Number of consecutive volume reports in which voice was detected for the local user.
        /// Reset by silence or after the warning has fired.
        /// </summary>
        private int _localUserSpeakingCount;
        /// <summary>
        /// Last muted state seen for the system recording and playout devices. They turn the
        /// engine's repeated volume reports into change-only events.
        /// </summary>
        private bool _micMuted;
        private bool _speakerMuted;
        /// <summary>
        /// Watches one remote screen share at a time; its Tag holds that share's uid. Null when no
        /// share is being watched.
        /// </summary>
        private Timer _screenShareTimer;
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = nameof(AgoraEventHandler)
        };

        #region Events

        /// <summary>
        /// Occurs when the rtc reconnected.
        /// </summary>
        public event TaltalixConnectorEvents.OnRTCReconnected OnRTCReconnect;

        /// <summary>
        /// Occurs when [on state changed for same uid].
        /// </summary>
        public event TaltalixConnectorEvents.OnConnectionStateChangedForSameUID OnStateChangedForSameUIDEvent;

        /// <summary>
        /// Occurs when [on state changed for broad casters].
        /// </summary>
        public event TaltalixConnectorEvents.OnConnectionStateChangedForBroadCasters OnStateChangedForBroadCastersEvent;

        /// <summary>
        /// Occurs when [on audio device error].
        /// </summary>
        public event TaltalixConnectorEvents.OnAudioDeviceError OnAudioDeviceError;

        /// <summary>
        /// Occurs when [on video device error].
        /// </summary>
        public event TaltalixConnectorEvents.OnVideoDeviceError OnVideoDeviceError;

        /// <summary>
        /// Occurs when [on lastmile quality tested].
        /// </summary>
        public event TaltalixConnectorEvents.OnLastmileQualityTested OnLastmileQualityTested;

        /// <summary>
        /// Occurs when the local user is detected speaking while the microphone is private.
        /// </summary>
        public event TaltalixConnectorEvents.OnLocalUserSpeaking OnLocalUserSpeaking;

        /// <summary>
        /// Occurs when [on audio state changed].
        /// </summary>
        public event TaltalixConnectorEvents.OnAudioStateChanged OnAudioStateChanged;

        /// <summary>
        /// Occurs when [system speaker mute event].
        /// </summary>
        public event TaltalixConnectorEvents.OnSystemSpeakerMuteStatusChange OnSystemSpeakerMuteStatusChangeEvent;

        /// <summary>
        /// Occurs when [system microphone mute event].
        /// </summary>
        public event TaltalixConnectorEvents.OnSystemMicMuteStatusChange OnSystemMicMuteStatusChangeEvent;

        /// <summary>
        /// Occurs when [on speaker device test indication].
        /// </summary>
        public event TaltalixConnectorEvents.OnSpeakerDeviceTestIndication OnSpeakerDeviceTestIndication;

        /// <summary>
        /// Occurs when [on microphone device test indication].
        /// </summary>
        public event TaltalixConnectorEvents.OnMicDeviceTestIndication OnMicDeviceTestIndication;
        /// <summary>
        /// Occurs when [on screen share received].
        /// </summary>
        public event TaltalixConnectorEvents.OnScreenShareReceived OnScreenShareReceived;

        #endregion Events

        /// <summary>
        /// Initializes a new instance of the <see cref="AgoraEventHandler"/> class.
        /// </summary>
        /// <param name="agoraValidator">The agora validator.</param>
        /// <param name="agoraQualityManager">The quality manager.</param>
        public AgoraEventHandler(IAgoraValidator agoraValidator, AgoraQualityManager agoraQualityManager)
        {
            _agoraValidator = agoraValidator;
            _agoraQualityManager = agoraQualityManager;
        }
        #region Register_Listeners

        /// <summary>
        /// Registers the participant listeners.
        /// </summary>
        /// <param name="dorriVoParticipantListener">The dorrivo participant listener.</param>
        /// <param name="dorriVoRemoteCameraListener">The dorrivo remote camera listener.</param>
        /// <param name="dorriVoRemoteMicrophoneListener">The dorrivo remote microphone listener.</param>
        /// <param name="dorriVoRemoteWindowShareListener">The dorrivo remote window share listener.</param>
        public void RegisterParticipantListeners(
            IDorriVoParticipantListener dorriVoParticipantListener, 
            IDorriVoRemoteCameraListener dorriVoRemoteCameraListener, 
            IDorriVoRemoteMicrophoneListener dorriVoRemoteMicrophoneListener, 
            IDorriVoRemoteWindowShareListener dorriVoRemoteWindowShareListener)
        {
            // Each registration replaces the previous listeners, so only one listener of each kind
            // is held at a time.
            _dorriVoParticipantListener = dorriVoParticipantListener;
            _dorriVoRemoteCameraListener = dorriVoRemoteCameraListener;
            _dorriVoRemoteMicrophoneListener = dorriVoRemoteMicrophoneListener;
            _dorriVoRemoteWindowShareListener = dorriVoRemoteWindowShareListener;
        }

        /// <summary>
        /// Registers the connection event listener.
        /// </summary>
        /// <param name="dorriVoConnectionListener">The dorrivo connection listener.</param>
        public void RegisterConnectionEventListener(IDorriVoConnectionListener dorriVoConnectionListener)
        {
            _dorriVoConnectionListener = dorriVoConnectionListener;
        }

        /// <summary>
        /// Registers the devices event listener.
        /// </summary>
        /// <param name="dorriVoLocalCameraListener">The dorrivo local camera listener.</param>
        public void RegisterDevicesEventListener(IDorriVoLocalCameraListener dorriVoLocalCameraListener)
        {
            _dorriVoLocalCameraListener = dorriVoLocalCameraListener;
        }

        #endregion Register_Listeners
        /// <summary>
        /// Gets or sets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is connected; otherwise, <c>false</c>.
        /// </value>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// Clears media connection established status 
        /// and other local variables.
        /// </summary>
        public void Clear()
        {
            // Only the connection flag and the stats counter are reset. The channel, mute
            // trackers, speaking count, recording flag and any pending screen share timer keep
            // their values across Clear.
            IsConnected = false;
            _printTimer = 0;
        }

        /// <summary>
        /// This method called when participant joined to a meeting channel.
        /// </summary>
        /// <param name="channel">the channel name of the meeting.</param>
        /// <param name="uid">uid unique identification of the participant.</param>
        private void ParticipantJoined(string channel, uint uid)
        {
            // Runs on both first join and rejoin, so listeners receive OnSuccess and a local
            // OnParticipantJoined again after every reconnection and must tolerate repeats. Both
            // listeners must be registered before the engine joins, because they are called
            // without a null check.
            IsConnected = true;
            _localChannel = channel;
            _dorriVoConnectionListener.OnSuccess();
            AgoraParticipant local = new AgoraParticipant(uid, isLocal: true);
            _dorriVoParticipantListener.OnParticipantJoined(local);
        }

        /// <summary>
        /// Notifies the local speaker volume if it crosses the threshold value.
        /// </summary>
        /// <param name="localSpeakerInfo">The local speaker information.</param>
        private void NotifyLocalSpeakerVolume(AudioVolumeInfo localSpeakerInfo)
        {
            // The feature flag is checked first. When it is off, or the volume report had no entry
            // for uid 0, the speaking count is left unchanged.
            if (!BaseGlobalVariables.Instance.AppConfig.isPopupEnabledToShowMicMutedOnSpeaking
                || localSpeakerInfo == null)
            {
                return;
            }
            // Counts consecutive volume reports in which voice is detected for the local user; any
            // report with vad 0 resets the run. For example, vad 1, 1, 0, 1, 1, 1 gives counts 1,
            // 2, 0, 1, 2, 3, and the third count in a row raises the event.
            _localUserSpeakingCount = localSpeakerInfo.vad == 0
                                    ? 0
                                    : _localUserSpeakingCount + 1;
            // The event fires only while the microphone is private, and the count goes back to 0
            // so the next warning needs three more consecutive voiced reports. While privacy is
            // off the count keeps growing.
            if (_localUserSpeakingCount >= 3 && TaltalixCallWrapper.GetInstance().MicrophonePrivacy)
            {
                _localUserSpeakingCount = 0;
                OnLocalUserSpeaking?.Invoke();
            }
        }

        /// <summary>
        /// Starts the screen share timer.
        /// </summary>
        /// <param name="uid">The uid.</param>
        private void StartScreenShareTimer(uint uid)
        {
            // Stopping first guarantees a single pending timer. The old instance is dropped before
            // a new uid is stored in Tag.
            StopScreenShareTimer();
            // A missing configuration or a value of 0 disables the failure watch entirely. No
            // timer is created, and _screenShareTimer stays null after the stop above.
            int waitSpan = BaseGlobalVariables.Instance.AppConfig?.SecondsToWaitBeforeSendingFailureScreenShareEvent ?? 0;
            if (waitSpan == 0)
            {
                return;
            }
            // Tag carries the watched share's uid as a boxed uint. The tick handler and
            // OnFirstRemoteVideoFrame unbox it with (uint) to match against the uid.
            _screenShareTimer = new Timer() { Tag = uid };
            _screenShareTimer.Interval = waitSpan;
            _screenShareTimer.Tick += ShareReceiveFailure;
        }

        /// <summary>
        /// Shares the receive failure.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ShareReceiveFailure(object sender, EventArgs e)
        {
            // The setting is reread at tick time, so changing it to 0 in the meantime suppresses
            // the event. A null configuration compares unequal to 0 and does not return.
            if (BaseGlobalVariables.Instance.AppConfig?.SecondsToWaitBeforeSendingFailureScreenShareEvent == 0)
            { 
                return;
            }
            Timer cTimer = sender as Timer;
            OnScreenShareReceived?.Invoke((uint)cTimer.Tag, false);
            StopScreenShareTimer();
        }

        /// <summary>
        /// Stops the screen share timer.
        /// </summary>
        private void StopScreenShareTimer()
        {
            _screenShareTimer?.Stop();
            _screenShareTimer = null;
        }

        #region OverRidden

        /// <summary>
        /// Occurs when the local participant joins the channel.
        /// </summary>
        /// <param name="channel">channel name.</param>
        /// <param name="uid">local participant uid.</param>
        /// <param name="elapsed">Time elapsed (ms) from the local user calling joinChannel
        /// until this callback is triggered.</param>
        public override void OnJoinChannelSuccess(string channel, uint uid, int elapsed)
        {
            ParticipantJoined(channel, uid);
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $">>>>>>>>>> channel: {channel}, uid: {uid}, elapsed: {elapsed}",
                callerMethodName: nameof(OnJoinChannelSuccess));
        }

        /// <summary>
        /// Occurs when re joins the channel.
        /// </summary>
        /// <param name="channel">The channel name.</param>
        /// <param name="uid">The User unique identifier.</param>
        /// <param name="elapsed">The elapsed time.</param>
        public override void OnRejoinChannelSuccess(string channel, uint uid, int elapsed)
        {
            // callback when rejoining a meeting
            ParticipantJoined(channel, uid);
            // The Reconnect message is queued to the WPF dispatcher and is skipped when there is
            // no Application. BeginInvoke does not wait, so the message can be handled after
            // OnRTCReconnect below has already been raised.
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                Messenger.Default.Send(new Reconnect(ReconnectStatus.Reconnected));
            }));
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnRejoinChannelSuccess channel: {channel}, uid: {uid}, " +
                $"elapsed: {elapsed}",
                callerMethodName: nameof(OnRejoinChannelSuccess));
            OnRTCReconnect?.Invoke();
        }

        /// <summary>
        /// Occurs when user's connection is lost after joining the call
        /// </summary>
        public override void OnConnectionLost()
        {
            IsConnected = false;
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnConnectionLost",
                callerMethodName: nameof(OnConnectionLost));
        }

        /// <summary>
        /// Occurs when the user leaves the channel.
        /// </summary>
        /// <param name="stats">The statistics.</param>
        public override void OnLeaveChannel(RtcStats stats)
        {
            IsConnected = false;
            // Leaving the channel is always reported to the connection listener as a disconnect by
            // the client.
            _dorriVoConnectionListener.OnDisconnected(TaltalixConnectorDisconnectReason.TaltalixConnectordisconnectreasonDisconnected);
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnLeaveChannel duration: {stats.duration}, " +
                $"rxPacketLossRate {stats.rxPacketLossRate}, " +
                $"txPacketLossRate: {stats.txPacketLossRate}",
                callerMethodName: nameof(OnLeaveChannel));
        }

        /// <summary>
        /// Occurs when another participant joins the meeting.
        /// </summary>
        /// <param name="uid">UID of the participant joined the meeting.</param>
        /// <param name="elapsed">The elapsed.</param>
        public override void OnUserJoined(uint uid, int elapsed)
        {
            // The local screen share joins the channel under its own uid. It is not reported as a
            // participant; only the encoder configuration is switched.
            if(_agoraValidator.IsLocalScreenShareParticipant(uid))
            {
                _agoraValidator.UpdateVideoEncoderConfiguration(true);
                Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"Local screen share participant joined - uid: {uid}",
                callerMethodName: nameof(OnUserJoined));
                return;
            }
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"uid: {uid}",
                callerMethodName: nameof(OnUserJoined));
            AgoraParticipant participant = new AgoraParticipant(uid);
            _dorriVoParticipantListener.OnParticipantJoined(participant);
            // A remote screen share uid is still reported as a participant. It is also tracked as
            // a screen receive and window share, and never added as a regular user in the quality
            // manager.
            if (_agoraValidator.IsRemoteScreenShareParticipant(uid))
            {
                _agoraQualityManager.StartStopScreenReceive(uid,true);
                AgoraRemoteWindowShare windowShare 
                    = new AgoraRemoteWindowShare(uid);
                _dorriVoRemoteWindowShareListener.
                    OnRemoteWindowShareAdded(windowShare, participant);
                _agoraValidator.UpdateVideoEncoderConfiguration(true);
                // Any earlier pending timer is replaced, so at most one screen share is watched at
                // a time: the most recently joined one.
                StartScreenShareTimer(uid);
            }
            else
            {
                _agoraQualityManager.AddUser(uid);
            }
        }

        /// <summary>
        /// Occurs when another participant left the call.
        /// </summary>
        /// <param name="uid">UID of the participant left the meeting.</param>
        /// <param name="reason">The reason.</param>
        public override void OnUserOffline(uint uid, USER_OFFLINE_REASON_TYPE reason)
        {
            // When the local share's own uid goes offline, the stop is posted and the encoder
            // configuration reverted. It is never reported as a participant leaving.
            if (_agoraValidator.IsLocalScreenShareParticipant(uid))
            {
                _agoraValidator.PostLocalStopShare();
                _agoraValidator.UpdateVideoEncoderConfiguration(false);
                Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"Local screen share participant left - uid: {uid}",
                callerMethodName: nameof(OnUserOffline));
                return;
            }
            AgoraParticipant participant = new AgoraParticipant(uid);
            if (_agoraValidator.IsRemoteScreenShareParticipant(uid))
            {
                _agoraQualityManager.StartStopScreenReceive(uid, false);
                AgoraRemoteWindowShare windowShare 
                    = new AgoraRemoteWindowShare(uid);
                _dorriVoRemoteWindowShareListener.
                    OnRemoteWindowShareRemoved(windowShare, participant,
                    (reason == USER_OFFLINE_REASON_TYPE.USER_OFFLINE_DROPPED));
                // The encoder configuration is reverted only when neither a remote nor a local
                // share is still running, so ending one share does not change the encoding of
                // another share that is still active.
                if (!_agoraQualityManager.IsRemoteScreenShareOn() && !_agoraValidator.IsLocalScreenShareOn())
                {
                    _agoraValidator.UpdateVideoEncoderConfiguration(false);
                }
            }
            else
            {
                _agoraQualityManager.RemoveUser(uid);
            }
            // Reported after the user has been removed from share or quality tracking. The flags
            // are true only for becoming audience and for a normal quit respectively, so a dropped
            // user gets false for both.
            _dorriVoParticipantListener.OnParticipantLeft(participant, 
                reason == USER_OFFLINE_REASON_TYPE.USER_OFFLINE_BECOME_AUDIENCE, 
                reason == USER_OFFLINE_REASON_TYPE.USER_OFFLINE_QUIT);
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnUserOffline {uid} {reason}",
                callerMethodName: nameof(OnUserOffline));
        }

        /// <summary>
        /// Reports which user is the loudest speaker.
        /// </summary>
        /// <param name="speakers">Returns audio volume information only if the speaker outputs the audio stream locally.</param>
        /// <param name="speakerNumber">indicates the total number of users.</param>
        /// <param name="totalVolume">Total volume after audio mixing. The value range is [0,255].</param>
        public override void OnAudioVolumeIndication(AudioVolumeInfo[] speakers, 
            uint speakerNumber, int totalVolume)
        {
            // Volume reports can arrive before RegisterParticipantListeners has been called, so
            // the whole report is dropped until a participant listener is set.
            if (_dorriVoParticipantListener == null)
            {
                return;
            }
            List<IDorriVoParticipant> participants = new List<IDorriVoParticipant>();
            if (speakers != null && speakers.Length > 0)
            {
                // Max followed by FirstOrDefault picks the first entry in array order among equal
                // volumes. For example, volumes 40, 200, 200 for uids 5, 7, 9 select uid 7 with
                // volume 200.
                uint maxVolume = speakers.Max(x => x.volume);
                uint LoudestSpeakerUID = speakers.FirstOrDefault(x => x.volume == maxVolume).uid;
                AgoraParticipant loudestSpeaker 
                    = new AgoraParticipant(LoudestSpeakerUID, volume: maxVolume);
                Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                     message: $"LoudestSpeaker UID: {LoudestSpeakerUID}",
                     callerMethodName: nameof(OnAudioVolumeIndication));
                _dorriVoParticipantListener.
                    OnLoudestParticipantChanged(loudestSpeaker, false);
                _agoraQualityManager.SetActiveSpeaker(LoudestSpeakerUID);
                // The dynamic list is sorted loudest first and leaves out zero-volume entries. For
                // volumes 0, 30, 80 it holds the 80 entry and then the 30 entry.
                foreach (AudioVolumeInfo speaker in speakers.OrderByDescending(s => s.volume))
                {
                    if(speaker.volume > 0)
                    {
                        participants.Add(new AgoraParticipant(
                            speaker.uid, volume: speaker.volume));
                    }
                }
            }
            // uid 0 is the local user. FirstOrDefault yields null when there is no such entry, and
            // the ?. yields null when speakers is null; NotifyLocalSpeakerVolume returns on null.
            NotifyLocalSpeakerVolume(speakers?.FirstOrDefault(x => x.uid == 0));
            // This call is always made once the listener is set, even when speakers is null or
            // empty. In that case the list is empty, which listeners receive as "no one speaking".
            _dorriVoParticipantListener.OnDynamicParticipantChanged(participants);
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                 message: nameof(OnAudioVolumeIndication),
                 callerMethodName: nameof(OnAudioVolumeIndication));
        }

        /// <summary>
        /// Reports runtime error
        /// </summary>
        /// <param name="err">Error Code</param>
        /// <param name="msg">Error Message</param>
        public override void OnError(int err, string msg)
        {
            Common.Logger.Instance.MediaError(entityIdentification: _entityIdentification,
                 message: $"OnError {err} {msg}");
        }

        /// <summary>
        /// Active speaker callback
        /// </summary>
        /// <param name="uid">The active speaker uid.</param>
        public override void OnActiveSpeaker(uint uid)
        {
            // Same effect as the loudest speaker in a volume report, but the participant carries
            // no volume.
            AgoraParticipant loudestSpeaker = new AgoraParticipant(uid);
            _dorriVoParticipantListener.OnLoudestParticipantChanged(loudestSpeaker, false);
            _agoraQualityManager.SetActiveSpeaker(uid);
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                 message: $"OnActiveSpeaker - uid: {uid}",
                 callerMethodName: nameof(OnActiveSpeaker));
        }

        /// <summary>
        /// Occurs when [video device state changed].
        /// </summary>
        /// <param name="deviceId">The device unique identifier.</param>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="deviceState">State of the device.</param>
        public override void OnVideoDeviceStateChanged(string deviceId, int deviceType, int deviceState)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                 message: $"OnVideoDeviceStateChanged: {deviceId}, {deviceType}, {deviceState}",
                 callerMethodName: nameof(OnVideoDeviceStateChanged));
            // The SDK passes the device type and state as ints, and they are cast to its enums.
            // Only video capture devices are handled; every other device type is logged only.
            MEDIA_DEVICE_TYPE mediaType = (MEDIA_DEVICE_TYPE)deviceType;
            if (mediaType == MEDIA_DEVICE_TYPE.VIDEO_CAPTURE_DEVICE)
            {
                MEDIA_DEVICE_STATE_TYPE state = (MEDIA_DEVICE_STATE_TYPE)deviceState;
                switch (state)
                {
                    // Unplugged, not present and disabled all count as removal. The camera is
                    // identified by id only, with an empty name.
                    case MEDIA_DEVICE_STATE_TYPE.MEDIA_DEVICE_STATE_UNPLUGGED:
                    case MEDIA_DEVICE_STATE_TYPE.MEDIA_DEVICE_STATE_NOT_PRESENT:
                    case MEDIA_DEVICE_STATE_TYPE.MEDIA_DEVICE_STATE_DISABLED:
                        _dorriVoLocalCameraListener.OnLocalCameraRemoved(
                            new AgoraLocalCamera(deviceId, String.Empty));
                        break;
                    case MEDIA_DEVICE_STATE_TYPE.MEDIA_DEVICE_STATE_ACTIVE:
                        string deviceName;
                        // An activated camera is reported only when its name can be resolved. If
                        // the name lookup fails, the device is not announced at all.
                        if (_agoraValidator.GetVideoDeviceName(deviceId, out deviceName))
                        {
                            _dorriVoLocalCameraListener.
                                OnLocalCameraAdded(new AgoraLocalCamera(deviceId, deviceName));
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Occurs when remote participants video state is changed.
        /// </summary>
        /// <param name="uid">UID of the participant.</param>
        /// <param name="state">State of the video.</param>
        /// <param name="reason">The reason.</param>
        /// <param name="elapsed">The elapsed.</param>
        public override void OnRemoteVideoStateChanged(uint uid, REMOTE_VIDEO_STATE state, 
            REMOTE_VIDEO_STATE_REASON reason, int elapsed)
        {
            AgoraParticipant remoteParticipant = new AgoraParticipant(uid);
            AgoraRemoteCamera remoteCamera = new AgoraRemoteCamera(uid);
            // Only these state and reason pairs change the camera list. Every other combination,
            // such as a freeze or network-caused stop, is only logged, and the camera stays as it
            // was. Repeated decoding reports can call OnRemoteCameraAdded again for the same uid.
            if (state == REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_DECODING 
                && (reason == REMOTE_VIDEO_STATE_REASON.REMOTE_VIDEO_STATE_REASON_LOCAL_UNMUTED 
                || reason == REMOTE_VIDEO_STATE_REASON.REMOTE_VIDEO_STATE_REASON_REMOTE_UNMUTED 
                || reason == REMOTE_VIDEO_STATE_REASON.REMOTE_VIDEO_STATE_REASON_INTERNAL))
            {
                _dorriVoRemoteCameraListener.OnRemoteCameraAdded(remoteCamera, remoteParticipant);
            }
            else if (state == REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_STOPPED 
                && reason == REMOTE_VIDEO_STATE_REASON.REMOTE_VIDEO_STATE_REASON_REMOTE_MUTED)
            {
                _dorriVoRemoteCameraListener.OnRemoteCameraRemoved(remoteCamera, remoteParticipant);
            }
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                 message: $"OnRemoteVideoStateChanged {uid} {state} {reason}",
                 callerMethodName: nameof(OnRemoteVideoStateChanged));
        }

        /// <summary>
        /// Occurs when connection state changed.
        /// </summary>
        /// <param name="state">State of the connection.</param>
        /// <param name="reason">The reason.</param>
        public override void OnConnectionStateChanged(CONNECTION_STATE_TYPE state,
            CONNECTION_CHANGED_REASON_TYPE reason)
        {
            // The state switch and the reason switch are independent, so one callback can trigger
            // both. For example, FAILED with SAME_UID_LOGIN reports OnFailure with OperationFailed
            // and then raises OnStateChangedForSameUIDEvent.
            switch (state)
            {
                case CONNECTION_STATE_TYPE.CONNECTION_STATE_RECONNECTING:
                    HandleReconnectingState();
                    break;
                case CONNECTION_STATE_TYPE.CONNECTION_STATE_FAILED:
                    HandleConnectionFailedState(reason);
                    break;
                default:
                    break;
            }
            switch (reason)
            {
                case CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_SAME_UID_LOGIN:
                    OnStateChangedForSameUIDEvent?.Invoke();
                    break;
                case CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_TOO_MANY_BROADCASTERS:
                    OnStateChangedForBroadCastersEvent?.Invoke();
                    break;
                default:
                    break;
            }
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                 message: $"OnConnectionStateChanged - state: {state}, reason: {reason}",
                 callerMethodName: nameof(OnConnectionStateChanged));
        }

        /// <summary>
        /// Handles the reconnecting state.
        /// </summary>
        private void HandleReconnectingState()
        {
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                Messenger.Default.Send(new Reconnect(ReconnectStatus.Reconnecting));
            }));
        }

        /// <summary>
        /// Handles the connection failed state.
        /// </summary>
        /// <param name="reason">The reason.</param>
        private void HandleConnectionFailedState(CONNECTION_CHANGED_REASON_TYPE reason)
        {
            IsConnected = false;
            // Every FAILED state reaches the connection listener exactly once, always with true as
            // the second argument, after IsConnected has been cleared.
            switch (reason)
            {
                case CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_INTERRUPTED:
                    _dorriVoConnectionListener.
                        OnFailure(TaltalixConnectorFailReason.TaltalixConnectorfailreasonInvalidToken, true);
                    break;
                case CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_JOIN_FAILED:
                    _dorriVoConnectionListener.OnFailure(TaltalixConnectorFailReason.TaltalixConnectorFailReasonTokenExpired, true);
                    break;
                default:
                    _dorriVoConnectionListener.
                        OnFailure(TaltalixConnectorFailReason.TaltalixConnectorfailreasonMiscError, true);
                    break;
            }
        }

        /// <summary>
        /// Occurs when [virtual background source enabled].
        /// </summary>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        /// <param name="reason">The reason.</param>
        public override void OnVirtualBackgroundSourceEnabled(bool enabled, VIRTUAL_BACKGROUND_SOURCE_STATE_REASON reason)
        {
            // Success is only logged. Of the failure reasons, only the three below are logged; any
            // other reason passes silently.
            if (reason == VIRTUAL_BACKGROUND_SOURCE_STATE_REASON.VIRTUAL_BACKGROUND_SOURCE_STATE_REASON_SUCCESS)
            {
                Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                                 message: $"OnVirtualBackgroundSourceEnabled Success: {enabled} {reason} ",
                                 callerMethodName: nameof(OnVirtualBackgroundSourceEnabled));
                return;
            }

            switch (reason)
            {
                case VIRTUAL_BACKGROUND_SOURCE_STATE_REASON.VIRTUAL_BACKGROUND_SOURCE_STATE_REASON_DEVICE_NOT_SUPPORTED:
                case VIRTUAL_BACKGROUND_SOURCE_STATE_REASON.VIRTUAL_BACKGROUND_SOURCE_STATE_REASON_IMAGE_NOT_EXIST:
                case VIRTUAL_BACKGROUND_SOURCE_STATE_REASON.VIRTUAL_BACKGROUND_SOURCE_STATE_REASON_COLOR_FORMAT_NOT_SUPPORTED:
                    Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                                 message: $"OnVirtualBackgroundSourceEnabled {enabled} {reason} ",
                                 callerMethodName: nameof(OnVirtualBackgroundSourceEnabled));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Occurs when [lastmile quality].
        /// </summary>
        /// <param name="quality">The quality.</param>
        public override void OnLastmileQuality(int quality)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                                message: $"OnLastmileQuality: {quality}",
                                callerMethodName: nameof(OnLastmileQuality));
            // A missing configuration counts as disabled.
            if (BaseGlobalVariables.Instance.AppConfig?.IsLastmileTestEnabled ?? false)
            {
                OnLastmileQualityTested?.Invoke(quality);
            }
        }

        /// <summary>
        /// Occurs when [lastmile probe result].
        /// </summary>
        /// <param name="result">The result.</param>
        public override void OnLastmileProbeResult(LastmileProbeResult result)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                                message: $"OnLastmileProbeResult - state: {result.state}, " +
                                $"uplinkPacketLoss: {result.uplinkReport.packetLossRate}, " +
                                $"downlinkPacketLoss: {result.downlinkReport.packetLossRate}, " +
                                $"RTT: {result.rtt}",
                                callerMethodName: nameof(OnLastmileProbeResult));
        }

        /// <summary>
        /// Occurs when [audio device state changed].
        /// </summary>
        /// <param name="deviceId">The device unique identifier.</param>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="deviceState">State of the device.</param>
        public override void OnAudioDeviceStateChanged(string deviceId, 
            int deviceType, int deviceState)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                                message: $"OnAudioDeviceStateChanged: {deviceId}, " +
                                $"{((MEDIA_DEVICE_TYPE)deviceType)}, " +
                                $"{((MEDIA_DEVICE_STATE_TYPE)deviceState)}",
                                callerMethodName: nameof(OnAudioDeviceStateChanged));
            OnAudioStateChanged?.Invoke(deviceId, deviceType, deviceState);
        }

        /// <summary>
        /// Occurs when [local audio state changed].
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="error">The error.</param>
        public override void OnLocalAudioStateChanged(LOCAL_AUDIO_STREAM_STATE state, 
            LOCAL_AUDIO_STREAM_ERROR error)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnLocalAudioStateChanged: {state} {error}",
                callerMethodName: nameof(OnLocalAudioStateChanged));
            if (!BaseGlobalVariables.Instance.AppConfig.isAudioVideoErrorEnabled)
            {
                return;
            }
            if (state == LOCAL_AUDIO_STREAM_STATE.LOCAL_AUDIO_STREAM_STATE_RECORDING)
            {
                // Only a RECORDING report with error OK sets this flag; a RECORDING report with
                // any other error clears it. The error code is forwarded in both cases, so
                // listeners also receive OK.
                _audioRecordState = error == LOCAL_AUDIO_STREAM_ERROR.LOCAL_AUDIO_STREAM_ERROR_OK;
                OnAudioDeviceError?.Invoke((int)error);
            }
            else if (_audioRecordState || 
                state != LOCAL_AUDIO_STREAM_STATE.LOCAL_AUDIO_STREAM_STATE_ENCODING)
            {
                OnAudioDeviceError?.Invoke((int)error);
            }
        }

        /// <summary>
        /// Occurs when [remote audio state changed].
        /// </summary>
        /// <param name="uid">The uid.</param>
        /// <param name="state">The state.</param>
        /// <param name="reason">The reason.</param>
        /// <param name="elapsed">The elapsed.</param>
        public override void OnRemoteAudioStateChanged(uint uid, REMOTE_AUDIO_STATE state, 
            REMOTE_AUDIO_STATE_REASON reason, int elapsed)
        {
            AgoraParticipant remoteParticipant = new AgoraParticipant(uid);
            AgoraRemoteMicrophone remoteMicrophone = new AgoraRemoteMicrophone(uid);
            // Only the reason decides the microphone state; the state argument is ignored. Reasons
            // other than a remote mute or unmute leave the microphone state untouched.
            if (reason == REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_REMOTE_UNMUTED)
            {
                _dorriVoRemoteMicrophoneListener.OnRemoteMicrophoneStateUpdated
                    (remoteMicrophone, remoteParticipant, DorriVoDeviceState.DorriVoDevicestateResumed);
            }
            else if (reason == REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_REMOTE_MUTED)
            {
                _dorriVoRemoteMicrophoneListener.OnRemoteMicrophoneStateUpdated
                    (remoteMicrophone, remoteParticipant, DorriVoDeviceState.DorriVoDevicestatePaused);
            }
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnRemoteAudioStateChanged {uid} {reason}",
                callerMethodName: nameof(OnRemoteAudioStateChanged));
        }

        /// <summary>
        /// Occurs when [audio device volume changed].
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="volume">The volume.</param>
        /// <param name="muted">if set to <c>true</c> [muted].</param>
        public override void OnAudioDeviceVolumeChanged(MEDIA_DEVICE_TYPE deviceType, 
            int volume, bool muted)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnAudioDeviceVolumeChanged - deviceType: {deviceType}, " +
                $"volume: {volume}, muted: {muted}",
                callerMethodName: nameof(OnAudioDeviceVolumeChanged),
                isLogInRelease: false);
            
            if (deviceType == MEDIA_DEVICE_TYPE.AUDIO_PLAYOUT_DEVICE)
            {
                // Raised only on a change of the muted flag. Both trackers start false, so an
                // initial "not muted" report raises nothing, while an initial "muted" report does.
                if(_speakerMuted != muted)
                {
                    _speakerMuted = muted;
                    // The speaker change is raised on the WPF UI thread. The microphone change
                    // below is raised on the thread that delivers this callback, so its handlers
                    // must marshal UI work themselves.
                    System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        OnSystemSpeakerMuteStatusChangeEvent?.Invoke(muted);
                    }));
                }
            }
            if (deviceType == MEDIA_DEVICE_TYPE.AUDIO_RECORDING_DEVICE)
            {
                if (_micMuted != muted)
                {
                    _micMuted = muted;
                    OnSystemMicMuteStatusChangeEvent?.Invoke(muted);
                }
            }
        }

        /// <summary>
        /// Occurs when [audio device test volume indication].
        /// </summary>
        /// <param name="volumeType">Type of the volume.</param>
        /// <param name="volume">The volume.</param>
        public override void OnAudioDeviceTestVolumeIndication(AudioDeviceTestVolumeType volumeType, 
            int volume)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnAudioDeviceTestVolumeIndication - deviceType: {volumeType}, " +
                $"volume: {volume}",
                isLogInRelease: false,
                callerMethodName: nameof(OnAudioDeviceTestVolumeIndication));
            // Test indications of any other volume type are ignored.
            if (volumeType == AudioDeviceTestVolumeType.MIC_DEVICE)
            {
                OnMicDeviceTestIndication?.Invoke(volume);
            }
            else if (volumeType == AudioDeviceTestVolumeType.SPEAK_DEVICE)
            {
                OnSpeakerDeviceTestIndication?.Invoke(volume);
            }
        }

        /// <summary>
        /// Occurs when rtc stats are reported.
        /// </summary>
        /// <param name="stats">The statistics.</param>
        public override void OnRtcStats(RtcStats stats)
        {
           Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
               message: $"OnRtcStats: duration:{stats.duration}," +
                $"txBytes:{stats.txBytes}," +
                $"rxBytes:{stats.rxBytes}," +
                $"txAudioBytes:{stats.txAudioBytes}," +
                $"txVideoBytes:{stats.txVideoBytes}," +
                $"rxAudioBytes:{stats.rxAudioBytes}," +
                $"rxVideoBytes:{stats.rxVideoBytes} " +
                $"txKBitRate:{stats.txKBitRate}," +
                $"rxKBitRate:{stats.rxKBitRate}," +
                $"rxAudioKBitRate:{stats.rxAudioKBitRate}," +
                $"txAudioKBitRate:{stats.txAudioKBitRate}," +
                $"rxVideoKBitRate:{stats.rxVideoKBitRate}," +
                $"txVideoKBitRate:{stats.txVideoKBitRate}," +
                $"lastmileDelay:{stats.lastmileDelay}," +
                $"txPacketLossRate:{stats.txPacketLossRate}," +
                $"rxPacketLossRate:{stats.rxPacketLossRate}," +
                $"userCount:{stats.userCount}," +
                $"cpuAppUsage:{stats.cpuAppUsage}," +
                $"cpuTotalUsage:{stats.cpuTotalUsage}," +
                $"gatewayRtt:{stats.gatewayRtt}," +
                $"memoryAppUsageRatio:{stats.memoryAppUsageRatio}," +
                $"memoryTotalUsageRatio:{stats.memoryTotalUsageRatio}," +
                $"memoryAppUsageInKbytes:{stats.memoryAppUsageInKbytes}",
                callerMethodName: nameof(OnRtcStats));
            // Counts the stats reports received since the last Clear.
            _printTimer++;
            _agoraQualityManager.UpdateRtcStats(stats);
        }

        /// <summary>
        /// Reports the network quality of each user.
        /// </summary>
        /// <param name="uid">User ID. If uid = 0, the network quality of the local user is reported. </param>
        /// <param name="txQuality">Uplink network quality rating of the user in terms of the transmission bitrate, packet loss rate, average RTT (Round-Trip Time) and jitter of the uplink network.</param>
        /// <param name="rxQuality">Downlink network quality rating of the user in terms of the packet loss rate, average RTT (Round-Trip Time) and jitter of the downlink network.</param>
        public override void OnNetworkQuality(uint uid, int txQuality, int rxQuality)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
              message: $"OnNetworkQuality UserID: {uid}, txQuality: {txQuality}, rxQuality :{rxQuality}",
              callerMethodName: nameof(OnNetworkQuality));
            // uid 0 is the local user. Network quality for remote users is only logged, and local
            // quality is processed on the WPF UI thread.
            if(uid == 0)
            {
                System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _agoraQualityManager.ProcessLocalNetworkQuality(txQuality, rxQuality);
                }));
            }
        }

        /// <summary>
        /// Reports the statistics of the local video stream, including the actual framerate and bitrate of the local video.
        /// </summary>
        /// <param name="stats">The statistics.</param>
        public override void OnLocalVideoStats(LocalVideoStats stats)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnLocalVideoStats: sentFrameRate {stats.sentFrameRate}, " +
                $"encodedFrameWidth {stats.encodedFrameWidth}, " +
                $"encodedFrameHeight {stats.encodedFrameHeight}, ",
                callerMethodName: nameof(OnLocalVideoStats));
            _agoraQualityManager.UpdateLocalVideoStats(stats);
        }

        /// <summary>
        /// Reports the statistics of the video stream from each remote user.
        /// </summary>
        /// <param name="stats">The statistics.</param>
        public override void OnRemoteVideoStats(RemoteVideoStats stats)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnRemoteVideoStats " +
                $"{stats.uid}, {stats.width}x{stats.height}@{stats.decoderOutputFrameRate}, {stats.rxStreamType}",
                callerMethodName: nameof(OnRemoteVideoStats));
            _agoraQualityManager.UpdateRemoteVideoStats(stats);
        }

        /// <summary>
        /// Occurs when the published local media stream falls back to an audio-only stream due to poor network conditions or switches back to the video after the network conditions improve.
        /// </summary>
        /// <param name="isFallbackOrRecover">
        /// true: The locally published stream falls back to audio-only due to poor network conditions.
        /// false: The locally published stream switches back to the video after the network conditions improve.
        /// </param>
        public override void OnLocalPublishFallbackToAudioOnly(bool isFallbackOrRecover)
        {
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                Messenger.Default.Send(new LocalAudioOnlyMessage() { IsAudioOnly = isFallbackOrRecover });
            }));
            
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnLocalPublishFallbackToAudioOnly " +
                $"isFallbackOrRecover: {isFallbackOrRecover}",
                callerMethodName: nameof(OnLocalPublishFallbackToAudioOnly));
        }

        /// <summary>
        /// Occurs when the remote media stream falls back to audio-only due to poor network conditions or switches back to the video stream after the network conditions improve.
        /// </summary>
        /// <param name="uid">The user ID of the remote user sending the video stream.</param>
        /// <param name="isFallbackOrRecover">true: The subscribed media stream falls back to audio only due to poor network conditions.
        /// false: The subscribed media stream switches back to the video stream after the network conditions improve.</param>
        public override void OnRemoteSubscribeFallbackToAudioOnly(uint uid, bool isFallbackOrRecover)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"Audio only state changed: {uid} {isFallbackOrRecover}",
                callerMethodName: nameof(OnRemoteSubscribeFallbackToAudioOnly));
            // The fallback is always logged, but without this setting neither the camera list nor
            // the audio-only set changes.
            if (!BaseGlobalVariables.Instance.AppConfig.isRemoteSubscribeFallbackRequired)
            {
                return;
            }
            AgoraParticipant remoteParticipant = new AgoraParticipant(uid);
            AgoraRemoteCamera remoteCamera = new AgoraRemoteCamera(uid);
            // Falling back to audio only is treated like the remote camera being turned off, and
            // recovery like it being turned on. The quality manager keeps the audio-only set in
            // step.
            if (isFallbackOrRecover)
            {
                _agoraQualityManager.AddAudioOnlyUser(uid);
                _dorriVoRemoteCameraListener.OnRemoteCameraRemoved(remoteCamera, remoteParticipant);
            }
            else
            {
                _agoraQualityManager.RemoveAudioOnlyUser(uid);
                _dorriVoRemoteCameraListener.OnRemoteCameraAdded(remoteCamera, remoteParticipant);
            }
        }

        /// <summary>
        /// Occurs when [local video state changed].
        /// </summary>
        /// <param name="localVideoState">State of the local video.</param>
        /// <param name="error">The error.</param>
        public override void OnLocalVideoStateChanged(LOCAL_VIDEO_STREAM_STATE localVideoState, 
            LOCAL_VIDEO_STREAM_ERROR error)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"{localVideoState} {error}",
                callerMethodName: nameof(OnLocalVideoStateChanged));
            // The capture start is always reported, whether or not error reporting is enabled. The
            // error is forwarded for every state when enabled, including error 0 for OK.
            if(localVideoState == LOCAL_VIDEO_STREAM_STATE.LOCAL_VIDEO_STREAM_STATE_CAPTURING) 
            {
                System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _agoraValidator.OnLocalCameraCaptureStarted();
                }));
            }
            if (!BaseGlobalVariables.Instance.AppConfig.isAudioVideoErrorEnabled)
            {
                return;
            }
            OnVideoDeviceError?.Invoke((int)error);
        }

        /// <summary>
        /// Occurs when [first remote video frame].
        /// </summary>
        /// <param name="uid">The uid.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="elapsed">The elapsed.</param>
        public override void OnFirstRemoteVideoFrame(uint uid, int width, int height, int elapsed)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnFirstRemoteVideoFrame " +
                $"UserId: {uid}",
                callerMethodName: nameof(OnFirstRemoteVideoFrame));
            // A null configuration does not return here, because null compares unequal to 0.
            if (BaseGlobalVariables.Instance.AppConfig?.SecondsToWaitBeforeSendingFailureScreenShareEvent == 0)
            {
                return;
            }
            // Only the share whose uid matches the pending timer clears it. A first frame from any
            // other uid, or arriving when no timer is pending, changes nothing.
            if (_agoraValidator.IsRemoteScreenShareParticipant(uid) &&
                _screenShareTimer != null && (uint)_screenShareTimer.Tag == uid)
            {
                OnScreenShareReceived?.Invoke((uint)_screenShareTimer.Tag, false);
                StopScreenShareTimer();
            }
        }

        /// <summary>
        /// Occurs when token expires.
        /// </summary>
        public override void OnRequestToken()
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnRequestToken),
                callerMethodName: nameof(OnRequestToken),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [user mute audio].
        /// </summary>
        /// <param name="uid">The uid.</param>
        /// <param name="muted">if set to <c>true</c> [muted].</param>
        public override void OnUserMuteAudio(uint uid, bool muted)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnUserMuteAudio {uid} {muted}",
                callerMethodName: nameof(OnUserMuteAudio),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [warning].
        /// </summary>
        /// <param name="warn">The warn.</param>
        /// <param name="msg">The MSG.</param>
        public override void OnWarning(int warn, string msg)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnWarning {warn} {msg}",
                callerMethodName: nameof(OnWarning));
        }

        /// <summary>
        /// Occurs when [audio route changed].
        /// </summary>
        /// <param name="routing">The routing.</param>
        public override void OnAudioRouteChanged(AUDIO_ROUTE_TYPE routing)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnAudioRouteChanged route-type: {routing}",
                callerMethodName: nameof(OnAudioRouteChanged),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [first remote video decoded].
        /// </summary>
        /// <param name="uid">The uid.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="elapsed">The elapsed.</param>
        public override void OnFirstRemoteVideoDecoded(uint uid, int width, int height, int elapsed)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnFirstRemoteVideoDecoded),
                callerMethodName: nameof(OnFirstRemoteVideoDecoded),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [video size changed].
        /// </summary>
        /// <param name="uid">The uid.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="rotation">The rotation.</param>
        public override void OnVideoSizeChanged(uint uid, int width, int height, int rotation)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnVideoSizeChanged - uid: {uid}, rotation: {rotation}",
                callerMethodName: nameof(OnVideoSizeChanged),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [client role changed].
        /// </summary>
        /// <param name="oldRole">The old role.</param>
        /// <param name="newRole">The new role.</param>
        public override void OnClientRoleChanged(CLIENT_ROLE_TYPE oldRole, CLIENT_ROLE_TYPE newRole)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
               message: $"OnClientRoleChanged from {oldRole} to {newRole}",
               callerMethodName: nameof(OnClientRoleChanged));
        }

        /// <summary>
        /// Occurs when [user mute video].
        /// </summary>
        /// <param name="uid">The uid.</param>
        /// <param name="muted">if set to <c>true</c> [muted].</param>
        public override void OnUserMuteVideo(uint uid, bool muted)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnUserMuteVideo {uid} {muted}",
                callerMethodName: nameof(OnUserMuteVideo),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [api call executed].
        /// </summary>
        /// <param name="err">The err.</param>
        /// <param name="api">The API.</param>
        /// <param name="result">The result.</param>
        public override void OnApiCallExecuted(int err, string api, string result)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnApiCallExecuted - {err} {api} {result}",
                callerMethodName: nameof(OnApiCallExecuted));
        }

        /// <summary>
        /// Occurs when [first local audio frame published].
        /// </summary>
        /// <param name="elapsed">The elapsed.</param>
        public override void OnFirstLocalAudioFramePublished(int elapsed)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnFirstLocalAudioFramePublished),
                callerMethodName: nameof(OnFirstLocalAudioFramePublished),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [stream injected status].
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="uid">The uid.</param>
        /// <param name="status">The status.</param>
        public override void OnStreamInjectedStatus(string url, uint uid, int status)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnStreamInjectedStatus),
                callerMethodName: nameof(OnStreamInjectedStatus),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [stream message error].
        /// </summary>
        /// <param name="uid">The uid.</param>
        /// <param name="streamId">The stream unique identifier.</param>
        /// <param name="code">The code.</param>
        /// <param name="missed">The missed.</param>
        /// <param name="cached">The cached.</param>
        public override void OnStreamMessageError(uint uid, int streamId, 
            int code, int missed, int cached)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnStreamMessageError - uid: {uid}, stramId: {streamId}, error-code: {code}",
                callerMethodName: nameof(OnStreamMessageError),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [stream message].
        /// </summary>
        /// <param name="uid">The uid.</param>
        /// <param name="streamId">The stream unique identifier.</param>
        /// <param name="data">The data.</param>
        /// <param name="length">The length.</param>
        public override void OnStreamMessage(uint uid, int streamId, byte[] data, uint length)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnStreamMessage - uid: {uid}, streamId: {streamId}",
                callerMethodName: nameof(OnStreamMessage),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [transcoding updated].
        /// </summary>
        public override void OnTranscodingUpdated()
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnTranscodingUpdated),
                callerMethodName: nameof(OnTranscodingUpdated),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [media engine start call success].
        /// </summary>
        public override void OnMediaEngineStartCallSuccess()
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnMediaEngineStartCallSuccess),
                callerMethodName: nameof(OnMediaEngineStartCallSuccess),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [user super resolution enabled].
        /// </summary>
        /// <param name="uid">The uid.</param>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        /// <param name="reason">The reason.</param>
        public override void OnUserSuperResolutionEnabled(uint uid, bool enabled, 
            SUPER_RESOLUTION_STATE_REASON reason)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnUserSuperResolutionEnabled - " +
                $"uid: {uid}, enabled: {enabled}, reason: {reason}",
                callerMethodName: nameof(OnUserSuperResolutionEnabled),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [media engine load success].
        /// </summary>
        public override void OnMediaEngineLoadSuccess()
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnMediaEngineLoadSuccess),
                callerMethodName: nameof(OnMediaEngineLoadSuccess),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [token privilege will expire].
        /// </summary>
        /// <param name="token">The token.</param>
        public override void OnTokenPrivilegeWillExpire(string token)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnTokenPrivilegeWillExpire),
                callerMethodName: nameof(OnTokenPrivilegeWillExpire),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [remote audio statistics].
        /// </summary>
        /// <param name="stats">The statistics.</param>
        public override void OnRemoteAudioStats(RemoteAudioStats stats)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnRemoteAudioStats - " +
                $"uid: {stats.uid}, audioLossRate: {stats.audioLossRate}",
                callerMethodName: nameof(OnRemoteAudioStats),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [local audio statistics].
        /// </summary>
        /// <param name="stats">The statistics.</param>
        public override void OnLocalAudioStats(LocalAudioStats stats)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnLocalAudioStats - " +
                $"packetLossRate: {stats.txPacketLossRate}",
                callerMethodName: nameof(OnLocalAudioStats),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [first local video frame].
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="elapsed">The elapsed.</param>
        public override void OnFirstLocalVideoFrame(int width, int height, int elapsed)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnFirstLocalVideoFrame),
                callerMethodName: nameof(OnFirstLocalVideoFrame),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [first local video frame published].
        /// </summary>
        /// <param name="elapsed">The elapsed.</param>
        public override void OnFirstLocalVideoFramePublished(int elapsed)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnFirstLocalVideoFramePublished),
                callerMethodName: nameof(OnFirstLocalVideoFramePublished),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [user enable video].
        /// </summary>
        /// <param name="uid">The uid.</param>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        public override void OnUserEnableVideo(uint uid, bool enabled)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnUserEnableVideo {uid} {enabled}",
                callerMethodName: nameof(OnUserEnableVideo),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [remote audio mixing begin].
        /// </summary>
        public override void OnRemoteAudioMixingBegin()
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnRemoteAudioMixingBegin),
                callerMethodName: nameof(OnRemoteAudioMixingBegin),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [remote audio mixing end].
        /// </summary>
        public override void OnRemoteAudioMixingEnd()
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnRemoteAudioMixingEnd),
                callerMethodName: nameof(OnRemoteAudioMixingEnd),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [audio effect finished].
        /// </summary>
        /// <param name="soundId">The sound unique identifier.</param>
        public override void OnAudioEffectFinished(int soundId)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnAudioEffectFinished),
                callerMethodName: nameof(OnAudioEffectFinished),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [user enable local video].
        /// </summary>
        /// <param name="uid">The uid.</param>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        public override void OnUserEnableLocalVideo(uint uid, bool enabled)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnUserEnableLocalVideo),
                callerMethodName: nameof(OnUserEnableLocalVideo),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [RTMP streaming state changed].
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="state">The state.</param>
        /// <param name="errCode">The error code.</param>
        public override void OnRtmpStreamingStateChanged(string url, 
            RTMP_STREAM_PUBLISH_STATE state, RTMP_STREAM_PUBLISH_ERROR_TYPE errCode)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnRtmpStreamingStateChanged),
                callerMethodName: nameof(OnRtmpStreamingStateChanged),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [local user registered].
        /// </summary>
        /// <param name="uid">The uid.</param>
        /// <param name="userAccount">The user account.</param>
        public override void OnLocalUserRegistered(uint uid, string userAccount)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnLocalUserRegistered),
                callerMethodName: nameof(OnLocalUserRegistered),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [user information updated].
        /// </summary>
        /// <param name="uid">The uid.</param>
        /// <param name="info">The information.</param>
        public override void OnUserInfoUpdated(uint uid, UserInfo info)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnUserInfoUpdated),
                callerMethodName: nameof(OnUserInfoUpdated),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [audio publish state changed].
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="oldState">State of the old.</param>
        /// <param name="newState">State of the new.</param>
        /// <param name="elapseSinceLastState">The elapse since last state.</param>
        public override void OnAudioPublishStateChanged(string channel, 
            STREAM_PUBLISH_STATE oldState, STREAM_PUBLISH_STATE newState, int elapseSinceLastState)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnAudioPublishStateChanged),
                callerMethodName: nameof(OnAudioPublishStateChanged),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [video publish state changed].
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="oldState">State of the old.</param>
        /// <param name="newState">State of the new.</param>
        /// <param name="elapseSinceLastState">The elapse since last state.</param>
        public override void OnVideoPublishStateChanged(string channel, 
            STREAM_PUBLISH_STATE oldState, STREAM_PUBLISH_STATE newState, int elapseSinceLastState)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"{channel} {oldState} {newState} {elapseSinceLastState}",
                callerMethodName: nameof(OnVideoPublishStateChanged));
        }

        /// <summary>
        /// Occurs when [audio mixing state changed].
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="reason">The reason.</param>
        public override void OnAudioMixingStateChanged(AUDIO_MIXING_STATE_TYPE state, 
            AUDIO_MIXING_REASON_TYPE reason)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: nameof(OnAudioMixingStateChanged),
                callerMethodName: nameof(OnAudioMixingStateChanged),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [network type changed].
        /// </summary>
        /// <param name="type">The type.</param>
        public override void OnNetworkTypeChanged(NETWORK_TYPE type)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnNetworkTypeChanged {type}",
                callerMethodName: nameof(OnNetworkTypeChanged),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [channel media relay state changed].
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="code">The code.</param>
        public override void OnChannelMediaRelayStateChanged(CHANNEL_MEDIA_RELAY_STATE state, 
            CHANNEL_MEDIA_RELAY_ERROR code)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnChannelMediaRelayStateChanged - state: {state}, error-code: {code}",
                callerMethodName: nameof(OnChannelMediaRelayStateChanged),
                isLogInRelease: false);
        }

        /// <summary>
        /// Occurs when [channel media relay event].
        /// </summary>
        /// <param name="code">The code.</param>
        public override void OnChannelMediaRelayEvent(CHANNEL_MEDIA_RELAY_EVENT code)
        {
            Common.Logger.Instance.MediaInfo(entityIdentification: _entityIdentification,
                message: $"OnChannelMediaRelayEvent {code}",
                callerMethodName: nameof(OnChannelMediaRelayEvent),
                isLogInRelease: false);
        }

        #endregion OverRidden
    }
}
