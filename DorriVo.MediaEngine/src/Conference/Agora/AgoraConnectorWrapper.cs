/*
 * Wraps the Agora RTC and RTM engines behind the application's common video connector interface,
 * as a lazily created singleton. Initialise builds the engine on a background task while a 2.5 s
 * timer polls it on the UI thread. Only when that task has completed is the connector marked
 * initialised, the initialised event raised and camera privacy turned on. ConnectToRoom then
 * drives a 100 ms join-retry timer: while the state is idle, each tick sets the cloud proxy,
 * rebuilds the RTM instance if needed, applies encoding and role, joins the RTC channel and logs
 * into RTM. Engine calls are serialised by one non-reentrant semaphore, window handles are mapped
 * to video canvases in three dictionaries, and screen sharing runs in a separate process reached
 * through ServiceWireHelper.
 */
using agora.rtc;
using agorartm;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Polly;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using DorriVo.Common;
using DorriVo.Common.ScreenShare;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Structs;
using Connector.Model;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.MediaEngine.Listeners;
using DorriVo.MediaEngine.Models;
using NORVITRO.Shared.Utilities;

namespace DorriVo.MediaEngine.Conference.Agora
{
    /// <summary>
    /// Implements three interfaces. Many public members start by returning a neutral value when the
    /// instance is disposed or disposing, or when the engine has not yet been marked initialised,
    /// so callers get false, empty or no-op results instead of exceptions in those states.
    /// </summary>
    public class AgoraConnectorWrapper : ITaltalixCommonVideoWrapper, IDisposable, IAgoraValidator
    {
        /// <summary>
        /// Raised from OnTimedEventInitialized on the UI thread once the init task has completed.
        /// It is invoked directly rather than with ?., so a subscriber has to be attached before
        /// initialisation finishes.
        /// </summary>
        public event TaltalixConnectorEvents.OnConnectorInitialized onConnectorInitialized;
        /// <summary>
        /// Raised when the 120 s cancellation has fired before the init task finished. Both started
        /// and initialised flags are reset just before it, so a handler may call
        /// ConnectorInitialize again and get a fresh attempt.
        /// </summary>
        public event TaltalixConnectorEvents.OnConnectorInitializeTimeout onConnectorInitializeTimeout;
        /// <summary>
        /// Raised only by TriggerDisconnectedEvent, which always marshals to the UI thread before
        /// invoking it.
        /// </summary>
        public event TaltalixConnectorEvents.OnConnectorDisconnected onConnectorDisconnected;
        /// <summary>
        /// Raised by TriggerConnectedEvent on the UI thread with the current microphone privacy
        /// field as its argument, before HandleDevicesOnConnectorConnected reconciles the selected
        /// devices.
        /// </summary>
        public event TaltalixConnectorEvents.OnConnectorConnected onConnectorConnected;
        /// <summary>
        /// This and the other forwarding events add and remove handlers directly on
        /// _agoraEventHandler. That field is created only inside InitializeAgora, so subscribing
        /// before the init task has built it dereferences a null field.
        /// </summary>
        public event TaltalixConnectorEvents.OnConnectionStateChangedForSameUID OnStateChangedForSameUIDEvent
        {
            add
            {
                _agoraEventHandler.OnStateChangedForSameUIDEvent += value;
            }
            remove
            {
                _agoraEventHandler.OnStateChangedForSameUIDEvent -= value;
            }
        }

        public event TaltalixConnectorEvents.OnConnectionStateChangedForBroadCasters OnStateChangedForBroadCastersEvent
        {
            add
            {
                _agoraEventHandler.OnStateChangedForBroadCastersEvent += value;
            }
            remove
            {
                _agoraEventHandler.OnStateChangedForBroadCastersEvent -= value;
            }
        }

        public event TaltalixConnectorEvents.OnVideoDeviceError OnVideoDeviceError
        {
            add
            {
                _agoraEventHandler.OnVideoDeviceError += value;
            }
            remove
            {
                _agoraEventHandler.OnVideoDeviceError -= value;
            }
        }

        public event TaltalixConnectorEvents.OnAudioDeviceError OnAudioDeviceError
        {
            add
            {
                _agoraEventHandler.OnAudioDeviceError += value;
            }
            remove
            {
                _agoraEventHandler.OnAudioDeviceError -= value;
            }
        }

        // Arg : deviceName
        public event TaltalixConnectorEvents.OnAudioDeviceSwitched OnAudioDeviceSwitched;

        public event TaltalixConnectorEvents.OnLastmileQualityTested OnLastmileQualityTested
        {
            add
            {
                _agoraEventHandler.OnLastmileQualityTested += value;
            }
            remove
            {
                _agoraEventHandler.OnLastmileQualityTested -= value;
            }
        }

        public event TaltalixConnectorEvents.OnLocalUserSpeaking OnLocalUserSpeaking
        {
            add
            {
                _agoraEventHandler.OnLocalUserSpeaking += value;
            }
            remove
            {
                _agoraEventHandler.OnLocalUserSpeaking -= value;
            }
        }

        public event TaltalixConnectorEvents.OnSystemSpeakerMuteStatusChange OnSystemSpeakerMuteStatusChangeEvent
        {
            add
            {
                _agoraEventHandler.OnSystemSpeakerMuteStatusChangeEvent += value;
            }
            remove
            {
                _agoraEventHandler.OnSystemSpeakerMuteStatusChangeEvent -= value;
            }
        }

        public event TaltalixConnectorEvents.OnSystemMicMuteStatusChange OnSystemMicMuteStatusChangeEvent
        {
            add
            {
                _agoraEventHandler.OnSystemMicMuteStatusChangeEvent += value;
            }
            remove
            {
                _agoraEventHandler.OnSystemMicMuteStatusChangeEvent -= value;
            }
        }
        public event TaltalixConnectorEvents.OnSpeakerDeviceTestIndication OnSpeakerDeviceTestIndication
        {
            add
            {
                _agoraEventHandler.OnSpeakerDeviceTestIndication += value;
            }
            remove
            {
                _agoraEventHandler.OnSpeakerDeviceTestIndication -= value;
            }
        }

        public event TaltalixConnectorEvents.OnMicDeviceTestIndication OnMicDeviceTestIndication
        {
            add
            {
                _agoraEventHandler.OnMicDeviceTestIndication += value;
            }
            remove
            {
                _agoraEventHandler.OnMicDeviceTestIndication -= value;
            }
        }

        /// <summary>
        /// Raised from HandleDevicesOnConnectorConnected only when the playback device reports
        /// itself muted on call join, so its argument is true whenever it fires.
        /// </summary>
        public event TaltalixConnectorEvents.OnSelectedSpeakerMuted OnSelectedSpeakerMuted;

        public event TaltalixConnectorEvents.OnScreenShareReceived OnScreenShareReceived
        {
            add
            {
                _agoraEventHandler.OnScreenShareReceived += value;
            }
            remove
            {
                _agoraEventHandler.OnScreenShareReceived -= value;
            }
        }

        /// <summary>
        /// Backing field for GetInstance. It is never reset, so after Dispose the same disposed
        /// instance keeps being returned and most of its members short-circuit.
        /// </summary>
        private static AgoraConnectorWrapper _taltalixConnectorWrapper = null;
        /// <summary>
        /// One shared identity passed to every log call in this class so its entries can be
        /// filtered together.
        /// </summary>
        private static IEntityIdentification _entityIdentification =
            new EntityIdentification()
            {
                EntityName = nameof(AgoraConnectorWrapper)
            };

        /// <summary>
        /// The setter also stores the level in the global settings. InitialiseInternal reads that
        /// global copy back on the next initialisation, and SetSpeakerVolume is what actually
        /// pushes the level to the engine.
        /// </summary>
        public int SpeakerVolumeLevel
        {
            get
            {
                return _speakerVolume;
            }
            set
            {
                _speakerVolume = value;
                BaseGlobalVariables.Instance.AgoraSpeakerVolume = _speakerVolume;
            }
        }

        /// <summary>
        /// GetRecordingVolume reads the global copy written by this setter, not _microphoneVolume,
        /// so both must stay in step through this property.
        /// </summary>
        public int MicrophoneVolumeLevel
        {
            get
            {
                return _microphoneVolume;
            }
            set
            {
                _microphoneVolume = value;
                BaseGlobalVariables.Instance.AgoraMicroPhoneVolume = _microphoneVolume;
            }
        }

        /// <summary>
        /// The setter runs the microphone unmute step on the UI thread. From another thread it is
        /// queued with BeginInvoke instead of Invoke, so the caller never waits on the dispatcher
        /// while holding the access lock.
        /// </summary>
        public bool MicrophonePrivacy
        {
            get
            {
                return _microphonePrivacy;
            }
            set
            {
                // After disposal the assignment is dropped entirely, so the getter keeps returning
                // the last value set before disposal.
                if (IsDisposedOrDisposing())
                {
                    return;
                }

                // The field is written before any dispatcher hop. GetRecordingVolume and the
                // logging in MuteLocalAudioStream therefore see the new value at once, even when
                // the device unmute step is queued and runs later.
                _microphonePrivacy = value;

                if (IsDispatcherAccessible())
                {
                    InvokeMicrophonePrivacy();
                }
                else
                {
                    //Note: To avoid Reentrancy Error
                    Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        InvokeMicrophonePrivacy();
                    }));
                }
            }
        }

        public bool CameraPrivacy
        {
            get
            {
                // A disposed instance reports the camera as not private.
                if (IsDisposedOrDisposing())
                {
                    return false;
                }

                // Until camera privacy has been set once, the camera is reported as private.
                if (!IsCameraPrivacyInitialised)
                {
                    return true;
                }

                return _cameraPrivacy;
            }
        }

        /// <summary>
        /// Read when joining: StartConnectToRoom mutes or unmutes the local video stream with this
        /// value right after JoinChannel is accepted.
        /// </summary>
        public bool IsVideoStreamDisabled { get; set; } = false;

        /// <summary>
        /// Count 1 and maximum 1, so there is a single holder at a time. Waits are untimed and
        /// happen on whatever thread calls, including the UI thread.
        /// </summary>
        private SemaphoreSlim _singleThreadAccess = new SemaphoreSlim(1, 1);
        /// <summary>
        /// 0xFFFFFFFF is the value shown in logs until RTM is first created.
        /// </summary>
        private uint _areaCode = 0xFFFFFFFF; // Default
        /// <summary>
        /// _initTimer is a System.Timers timer that fires on the thread pool. _connectTimer and
        /// _deviceTimer below are WinForms timers that tick on the message loop of the thread that
        /// started them.
        /// </summary>
        private System.Timers.Timer _initTimer;
        private IAgoraRtcEngine _connector;
        private AgoraRtmEngine _rtmConnector;
        /// <summary>
        /// _connectorInitialsed becomes true only in OnTimedEventInitialized.
        /// _connectorInitialseStarted guards ConnectorInitialize against duplicate requests and is
        /// cleared only by the init timeout.
        /// </summary>
        private bool _connectorInitialsed = false;
        private bool _connectorInitialseStarted = false;
        /// <summary>
        /// The devices last applied by the selection methods. A selection rejected by validation
        /// leaves these untouched, and a selection whose engine call fails is still stored.
        /// </summary>
        private LocalMicrophoneModel _selectedLocalMicrophone = null;
        private LocalSpeakerModel _selectedLocalSpeaker = null;
        private LocalCameraModel _selectedLocalCamera = null;
        /// <summary>
        /// While false, the next SetCameraPrivacyAsync skips the same-value log and simply applies
        /// its value. IsSelectedCameraValid clears it when the selection goes from or to no camera.
        /// </summary>
        private bool _cameraPrivacyInitialised = false;
        private bool _cameraPrivacy = false;
        private bool _microphonePrivacyInitialised = false;
        /// <summary>
        /// Tick counter for the join-retry loop. It is reset by ConnectToRoom and compared against
        /// the retry limit in ConnectTimer_Tick.
        /// </summary>
        private int _connectCount = 0;
        private System.Windows.Forms.Timer _connectTimer;
        /// <summary>
        /// Set by ConnectToRoom. Its channel name, tokens, uid and host or speaker flags feed the
        /// join, the RTM login and leave, and the share data.
        /// </summary>
        private ConnectToRoomDto _roomDetail = null;
        private bool _disposed = false;
        private bool _disposing = false;
        /// <summary>
        /// Changes only when UpdateClientRole gets ERROR_OK, and GetParticipantType reads it.
        /// </summary>
        private CLIENT_ROLE_TYPE _clientRole = CLIENT_ROLE_TYPE.CLIENT_ROLE_AUDIENCE; // Default is audience.
        /// <summary>
        /// The last recording volume sent to the engine. -1 means unknown and makes the next
        /// AdjustRecordingSignalVolumeInternal call reach the engine whatever the computed value
        /// is.
        /// </summary>
        private int _recordingVolume = -1;
        /// <summary>
        /// These starting levels are replaced in InitialiseInternal by the values stored in the
        /// global settings.
        /// </summary>
        private int _speakerVolume = 25;
        private int _microphoneVolume = 50;
        /// <summary>
        /// Whether the current RTM instance was built with the proxy on. RecreateRTMInstance
        /// compares it with the freshly computed need to decide whether to rebuild.
        /// </summary>
        private bool _proxyConnected = false;
        private AgoraRtmEventHandler _agoraRtmEventHandler;
        /// <summary>
        /// Null until InitializeAgora fetches them from the engine. The selection, device name and
        /// audio-state paths use them directly, so those paths need a completed engine build.
        /// </summary>
        private IVideoDeviceManager _videoDeviceManager;
        private IAudioPlaybackDeviceManager _audioPlaybackDeviceManager;
        private IAudioRecordingDeviceManager _audioRecordingDeviceManager;

        /// <summary>
        /// The three local device listeners are created by the init task around the device event
        /// listener. Of these, only the camera listener is registered with _agoraEventHandler.
        /// </summary>
        private DorriVoLocalCameraListener _dorriVoLocalCameraListener;

        private DorriVoLocalMicrophoneListener _dorriVoLocalMicrophoneListener;

        private DorriVoLocalSpeakerListener _dorriVoLocalSpeakerListener;

        private DorriVoMessageListener _dorriVoMessageListener;

        private DorriVoParticipantListener _dorriVoParticipantListener;

        private DorriVoRemoteCameraListener _dorriVoRemoteCameraListener;

        private DorriVoRemoteWindowShareListener _DorriVoRemoteWindowShareListener;

        private DorriVoRemoteMicrophoneListener _dorriVoRemoteMicrophoneListener;

        private DorriVoConnectionListener _dorriVoConnectionListener;

        private DorriVoLocalMonitorListener _dorriVoLocalMonitorListener;

        /// <summary>
        /// Stored by RegisterEventHandlersAsync even when disposed, and reused by InitScreenShare
        /// to build the local share listeners.
        /// </summary>
        private IConferenceViewModel _confViewModel;

        private DorriVoLocalWindowShareListener _dorriVoLocalWindowShareListener;

        /// <summary>
        /// Receives RTC callbacks. It is created in InitializeAgora and holds the connection flag
        /// that IsConnected and GetState read.
        /// </summary>
        private AgoraEventHandler _agoraEventHandler;

        /// <summary>
        /// The engine build task. OnTimedEventInitialized polls its IsCompleted and IsCanceled
        /// states.
        /// </summary>
        private Task _agoraTaskInit;

        /// <summary>
        /// Non-null from the start of a local share until Cleanup. IsLocalScreenShareOn,
        /// IsLocalScreenShareParticipant and the computer-audio helpers all key on it.
        /// </summary>
        private AgoraScreenShareData _currentScreenShareData;

        private LogConfig _logConfig;

        /// <summary>
        /// A single object reused and mutated for every virtual background change. It is created in
        /// ConfigureAgoraConnector before any SetBackground call can run.
        /// </summary>
        private VirtualBackgroundSource _backgroundSource;
        /// <summary>
        /// Delays the microphone-switch announcement by 3 s. It is replaced on every microphone
        /// switch and stopped by a speaker switch.
        /// </summary>
        private System.Windows.Forms.Timer _deviceTimer;

        /// <summary>
        /// Created per initialisation in InitialiseInternal. Its token is passed to the init task
        /// and also tells OnTimedEventInitialized that the 120 s limit has passed.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Maps a native window handle to the canvas bound to it. The remote camera map drives
        /// ShowViewAt quality updates and view swaps, and ClearViewMap empties all three maps.
        /// </summary>
        private Dictionary<IntPtr, VideoCanvas> _viewRemoteCameraMapper = new Dictionary<IntPtr, VideoCanvas>();

        private Dictionary<IntPtr, VideoCanvas> _viewRemoteWindowShareMapper =
            new Dictionary<IntPtr, VideoCanvas>();

        private Dictionary<IntPtr, VideoCanvas> _viewLocalCameraMapper = new Dictionary<IntPtr, VideoCanvas>();

        /// <summary>
        /// Tracks which remote users are visible and decides each one's remote stream type. It is
        /// also handed out as the call stats provider.
        /// </summary>
        private AgoraQualityManager _agoraQualityManager = new AgoraQualityManager();

        /// <summary>
        /// Set by the init task. AppId and AreaCode are read later by ConfigureAgoraConnector, RTM
        /// creation and the share data.
        /// </summary>
        private TaltalixAgoraConnectorInit _initData;

        /// <summary>
        /// Backing field for MicrophonePrivacy. GetRecordingVolume and MuteLocalAudioStream read it
        /// through the property.
        /// </summary>
        private bool _microphonePrivacy = false;

        /// <summary>
        /// Private, so instances come only through GetInstance.
        /// </summary>
        private AgoraConnectorWrapper()
        {
        }

        /// <summary>
        /// Lazily created singleton. The creation is not synchronised, so the first call should
        /// come from a single thread.
        /// </summary>
        public static AgoraConnectorWrapper GetInstance()
        {
            // The check and the assignment are separate steps, so two threads arriving together
            // could each construct an instance.
            if (_taltalixConnectorWrapper == null)
            {
                _taltalixConnectorWrapper = new AgoraConnectorWrapper();
            }

            return _taltalixConnectorWrapper;
        }

        #region OnDevice

        /// <summary>
        /// Copies the generic DeviceManager camera choice into the Agora DeviceManager. An empty
        /// id, including a missing selection, leaves the Agora selection unchanged. The microphone
        /// and speaker methods below follow the same rule.
        /// </summary>
        private void SetSelectedCamera()
        {
            string cameraId = DeviceManager.GetInstance()?.SelectedCamera?.Id ?? string.Empty;
            string cameraName = DeviceManager.GetInstance()?.SelectedCamera?.DisplayName ?? string.Empty;
            if (cameraId != string.Empty)
            {
                DeviceManager.GetAgoraInstance(this).SelectedCamera =
                    new LocalCameraModel(new AgoraLocalCamera(cameraId, cameraName));
            }
        }

        private void SetSelectedMicrophone()
        {
            string micId = DeviceManager.GetInstance()?.SelectedMicroPhone?.Id ?? string.Empty;
            string micName = DeviceManager.GetInstance()?.SelectedMicroPhone?.DisplayName ?? string.Empty;
            if (micId != string.Empty)
            {
                DeviceManager.GetAgoraInstance(this).SelectedMicroPhone =
                new LocalMicrophoneModel(new AgoraLocalMicrophone(micId, micName));
            }
        }

        private void SetSelectedSpeaker()
        {
            string speakerId = DeviceManager.GetInstance()?.SelectedSpeaker?.Id ?? string.Empty;
            string speakerName = DeviceManager.GetInstance()?.SelectedSpeaker?.DisplayName ?? string.Empty;
            if (speakerId != string.Empty)
            {
                DeviceManager.GetAgoraInstance(this).SelectedSpeaker =
                                new LocalSpeakerModel(new AgoraLocalSpeaker(speakerId, speakerName));
            }
        }

        /// <summary>
        /// Goes through the singleton's Initialized, which is this same instance, so nothing is
        /// disabled before the engine is marked initialised.
        /// </summary>
        private void DisableAgoraConnector()
        {
            if (!GetInstance().Initialized)
            {
                return;
            }

            _connector.DisableVideo();
            _connector.DisableAudio();
            // Resetting to -1 makes the next AdjustRecordingSignalVolumeInternal call reach the
            // engine even if the computed volume equals the old value.
            _recordingVolume = -1;
        }

        /// <summary>
        /// Turning to Agora enables media every time. Device sync and notifications run only when
        /// coming from another connector, so they are not registered twice.
        /// </summary>
        public void ConnectorSwitch_Changed(ConnectorType prev, ConnectorType selected)
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }

            Logger.Instance.Info(_entityIdentification,
                $"Connetor Type Previous: {prev} Current : {selected}", methodName: nameof(ConnectorSwitch_Changed));
            // Turning to Agora enables video and runs the full audio setup, which ends in
            // AdjustRecordingSignalVolume taking the lock, so this must not be called while the
            // lock is held.
            if (selected == ConnectorType.AgoraConnector)
            {
                _connector.EnableVideo();
                EnableAgoraAudio();
                if (prev == ConnectorType.AgoraConnector)
                {
                    return;
                }

                SetSelectedCamera();
                SetSelectedMicrophone();
                SetSelectedSpeaker();
                // SetSpeakerVolume and SetMicrophoneVolume ignore their argument, so null is
                // passed. They reapply the stored levels scaled to the engine's 0 to 400 range.
                SetSpeakerVolume(null);
                SetMicrophoneVolume(null);
                RegisterDeviceNotifications();
            }
            else
            {
                // Switching away disables both media. The device selection handlers are detached,
                // so later selections no longer reach this connector.
                DisableAgoraConnector();
                UnregisterDeviceNotifications();
            }
        }

        /// <summary>
        /// Each registration adds the three handlers again, so two registrations without an
        /// unregistration would run each selection twice. ConnectorSwitch_Changed avoids this by
        /// returning early when the previous type was already Agora.
        /// </summary>
        private void RegisterDeviceNotifications()
        {
            DeviceManager agoraDeviceManager = DeviceManager.GetAgoraInstance(this);
            agoraDeviceManager.OnCameraSelectedEvent += AgoraConnectorWrapper_onCameraSelected;
            agoraDeviceManager.OnMicrophoneSelectedEvent += AgoraConnectorWrapper_onMicrophoneSelected;
            agoraDeviceManager.OnSpeakerSelectedEvent += AgoraConnectorWrapper_onSpeakerSelected;
        }

        private void UnregisterDeviceNotifications()
        {
            DeviceManager agoraDeviceManager = DeviceManager.GetAgoraInstance(this);
            agoraDeviceManager.OnCameraSelectedEvent -= AgoraConnectorWrapper_onCameraSelected;
            agoraDeviceManager.OnMicrophoneSelectedEvent -= AgoraConnectorWrapper_onMicrophoneSelected;
            agoraDeviceManager.OnSpeakerSelectedEvent -= AgoraConnectorWrapper_onSpeakerSelected;
        }
        #endregion OnDevice

        /// <summary>
        /// A SemaphoreSlim(1,1) guards every engine call. It is not reentrant: a locked method must
        /// call only the *Internal variants. Calling another locking method on the same thread
        /// would block forever.
        /// </summary>
        private void LockAgoraAccess()
        {
            // Blocks the calling thread with no timeout until the current holder releases.
            _singleThreadAccess.Wait();
        }

        /// <summary>
        /// Releases only when the count is 0. This makes extra unlock calls harmless, such as in
        /// finally blocks reached after an early return. It also means any holder's lock can be
        /// released by any caller.
        /// </summary>
        private void UnlockAgoraAccess()
        {
            if (_singleThreadAccess.CurrentCount == 0)
            {
                _singleThreadAccess.Release();
            }
        }

        /// <summary>
        /// Steps in order: enable audio, set the speech profile, start volume indication, force
        /// local volume reporting, then apply the recording volume. Each failure is logged and the
        /// next step still runs. The last step takes the access lock, so callers must not hold it.
        /// </summary>
        private void EnableAgoraAudio()
        {
            ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.EnableAudio();
            CheckAndPrintError(err, nameof(EnableAgoraAudio) + "." + nameof(_connector.EnableAudio));

            err = (ERROR_CODE_TYPE)_connector.SetAudioProfile(AUDIO_PROFILE_TYPE.AUDIO_PROFILE_SPEECH_STANDARD,
                                                                            AUDIO_SCENARIO_TYPE.AUDIO_SCENARIO_DEFAULT);
            CheckAndPrintError(err, nameof(EnableAgoraAudio) + "." + nameof(_connector.SetAudioProfile));

            // The interval comes from config in seconds and is converted to milliseconds; the
            // default of 1 s gives 1000 ms.
            int indicationInterval =
                (int)TimeSpan.FromSeconds(BaseGlobalVariables.Instance.AppConfig?.TimeIntervalBetweenTwoVolumeIndication ?? 1)
                    .TotalMilliseconds; //ms
            // Example: with no app config the interval is 1000 ms and the smoothness 5. A
            // configured interval of 2 gives 2000 ms.
            int smoothnessLevel = BaseGlobalVariables.Instance.AppConfig?.VolumeIndicationSmoothnessLevel ?? 5; // 5 by default
            // The final true asks the engine to add voice activity detection for the local user to
            // the volume callbacks.
            err = (ERROR_CODE_TYPE)_connector.EnableAudioVolumeIndication(indicationInterval, smoothnessLevel, true);
            CheckAndPrintError(err, nameof(EnableAgoraAudio) + "." + nameof(_connector.EnableAudioVolumeIndication));

            // Forces the local volume to be reported even while muted, which the local speaking
            // indicator depends on.
            err = (ERROR_CODE_TYPE)_connector.SetParameters(
                                    "{\"che.audio.force_report_local_volume\": true}");
            CheckAndPrintError(err, nameof(EnableAgoraAudio) + "." + nameof(_connector.SetParameters));

            // Called after the profile and indication settings, so the engine's capture volume
            // matches the stored level and the current microphone privacy.
            AdjustRecordingSignalVolume();
        }

        #region Initialization

        /// <summary>
        /// The area code must have a value here, or .Value throws. Video is enabled before audio.
        /// Publishing falls back to audio only, and subscribing falls back to the low stream.
        /// </summary>
        private void ConfigureAgoraConnector()
        {
            ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.Initialize(new RtcEngineContext(_initData.AppId,
                                                                (AREA_CODE)_initData.AreaCode.Value, null));
            CheckAndPrintError(err, nameof(InitializeAgora) + "." + nameof(_connector.Initialize));

            // The profile defaults to live broadcasting, the profile in which client roles apply,
            // so the later SetClientRole calls have effect.
            SetChannelProfile();

            // The parameterless overload enables dual stream, applies the normal camera settings
            // and pushes the low-stream parameters when they are configured.
            err = SetVideoEncoderConfiguration();
            CheckAndPrintError(err, nameof(InitializeAgora) + "." + nameof(SetVideoEncoderConfiguration));

            err = (ERROR_CODE_TYPE)_connector.EnableVideo();
            CheckAndPrintError(err, nameof(InitializeAgora) + "." + nameof(_connector.EnableVideo));

            // Must exist before EnableCamera or the preview call SetBackground, because the
            // background methods mutate this object.
            _backgroundSource = new VirtualBackgroundSource();

            // Runs on the init task thread, outside the access lock, so the lock taken at the end
            // of EnableAgoraAudio is free here.
            EnableAgoraAudio();

            err = (ERROR_CODE_TYPE)_connector.SetLocalPublishFallbackOption(STREAM_FALLBACK_OPTIONS.
                                                                        STREAM_FALLBACK_OPTION_AUDIO_ONLY);
            CheckAndPrintError(err, nameof(InitializeAgora) + "." + nameof(_connector.SetLocalPublishFallbackOption));

            err = (ERROR_CODE_TYPE)_connector.SetRemoteSubscribeFallbackOption(STREAM_FALLBACK_OPTIONS.
                                                                        STREAM_FALLBACK_OPTION_VIDEO_STREAM_LOW);
            CheckAndPrintError(err, nameof(InitializeAgora) + "." + nameof(_connector.SetRemoteSubscribeFallbackOption));
        }

        // 3rd Party API Call that may or may not return
        [Obsolete("ThridParty", false)]
        private Task InitializeAgora(TaltalixAgoraConnectorInit initData, ITaltalixDeviceEventsListener deviceEventListener)
        {
            // The token is passed to StartNew: if it is already cancelled before the task is
            // scheduled to run, the task ends cancelled without running the body. Once the body
            // starts, the token is never checked again.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    Logger.Instance.MediaInfo(_entityIdentification, "Started initializing agora connector",
                        callerMethodName: nameof(InitializeAgora));
                    // A second run after the engine exists returns at once, so device managers and
                    // listeners are not rebuilt and _initData keeps its first value.
                    if (_connector != null)
                    {
                        Logger.Instance.MediaInfo(_entityIdentification, "Agora connector already constructed",
                          callerMethodName: nameof(InitializeAgora));
                        return;
                    }

                    // Stored before the engine is built, because ConfigureAgoraConnector and later
                    // RTM creation read the app id and area code from it.
                    _initData = initData;

                    // The SDK log file name carries the current day as yyyyMMdd, so each day gets
                    // its own file. The folder is created in ConnectorInitialize.
                    string agoraSdkLogPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                                           "\\NORVITRO\\AgoraLogs\\" + "agorasdk" + DateTime.Today.ToString("yyyyMMdd") + ".log";
                    // Log verbosity follows the app logging switch: info when logging is on,
                    // warnings only when it is off.
                    _logConfig = new LogConfig()
                    {
                        filePath = agoraSdkLogPath,
                        fileSize = 10000,
                        level = AppConfigSettings.Logging ? LOG_LEVEL.LOG_LEVEL_INFO : LOG_LEVEL.LOG_LEVEL_WARN
                    };

                    // The engine config always uses the global area. The configured area code is
                    // applied later, in ConfigureAgoraConnector through Initialize.
                    RtcEngineConfig config = new RtcEngineConfig(_initData.AppId, _logConfig,
                                                                        AREA_CODE.AREA_CODE_GLOB);
                    // The handler is attached right after the engine is created and before
                    // ConfigureAgoraConnector, so callbacks raised during configuration already
                    // have a receiver.
                    _connector = AgoraRtcEngine.GetEngine(config);
                    _agoraEventHandler = new AgoraEventHandler(this, _agoraQualityManager);
                    _connector.InitEventHandler(_agoraEventHandler);

                    ConfigureAgoraConnector();
                    Logger.Instance.MediaInfo(_entityIdentification, "ConfigureAgoraConnector initialize completed",
                          callerMethodName: nameof(InitializeAgora));

                    // The listeners must exist before the Update methods below, because each
                    // Update method reports every enumerated device to them.
                    _dorriVoLocalCameraListener = new DorriVoLocalCameraListener(deviceEventListener);
                    _dorriVoLocalMicrophoneListener = new DorriVoLocalMicrophoneListener(deviceEventListener);
                    _dorriVoLocalSpeakerListener = new DorriVoLocalSpeakerListener(deviceEventListener);
                    // Only the camera listener is registered with the RTC handler. Microphone and
                    // speaker changes reach their listeners through HandleAudioStateChanged
                    // instead.
                    _agoraEventHandler.RegisterDevicesEventListener(_dorriVoLocalCameraListener);

                    _videoDeviceManager = _connector.GetAgoraRtcVideoDeviceManager();
                    _agoraRtmEventHandler = new AgoraRtmEventHandler();
                    // When RTC reconnects, the RTM instance is recreated and logged in again,
                    // because the proxy or area may have changed with the network.
                    _agoraEventHandler.OnRTCReconnect += ReconnectRTMProxy;

                    Logger.Instance.MediaInfo(_entityIdentification, "CreateVideoDeviceManager initialize completed", callerMethodName: nameof(InitializeAgora));

                    UpdateVideoDeviceManager();

                    // Hot-plug and default-device changes for audio arrive through this event and
                    // are routed by HandleAudioStateChanged to the add, switch and remove
                    // handlers.
                    _agoraEventHandler.OnAudioStateChanged += HandleAudioStateChanged;

                    UpdateAudioPlaybackDeviceManager();
                    UpdateAudioRecordingDeviceManager();


                    Logger.Instance.MediaInfo(_entityIdentification, "Completed initializing agora connector",
                                           callerMethodName: nameof(InitializeAgora));
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and not rethrown, so the task finishes in the
                    // completed state rather than faulted, and the poll timer treats it as done.
                    Logger.Instance.Error(_entityIdentification, ex, nameof(InitializeAgora));
                }
            }, _cancellationTokenSource.Token); // 3rd Party API Call that may or may not return
        }

        /// <summary>
        /// Makes the engine follow the system default recording device, reports every enumerated
        /// microphone to the listener, then records the engine's current device as the generic
        /// DeviceManager selection.
        /// </summary>
        private void UpdateAudioRecordingDeviceManager()
        {
            _audioRecordingDeviceManager = _connector.GetAgoraRtcAudioRecordingDeviceManager();
            _audioRecordingDeviceManager.FollowSystemRecordingDevice(true);
            foreach (DeviceInfo device in _audioRecordingDeviceManager.EnumerateRecordingDevices())
            {
                _dorriVoLocalMicrophoneListener.OnLocalMicrophoneAdded(new AgoraLocalMicrophone(device.deviceId,
                                                                                                device.deviceName));
            }

            // Reads whichever device the engine is using now, which, while following the system,
            // is the system default.
            DeviceInfo info = _audioRecordingDeviceManager.GetRecordingDeviceInfo();
            DeviceManager.GetInstance().SelectedMicroPhone = new LocalMicrophoneModel(new AgoraLocalMicrophone(
                                                                                    info.deviceId, info.deviceName));
        }

        /// <summary>
        /// Same sequence as the recording version, for playback devices and the speaker listener.
        /// </summary>
        private void UpdateAudioPlaybackDeviceManager()
        {
            _audioPlaybackDeviceManager = _connector.GetAgoraRtcAudioPlaybackDeviceManager();
            _audioPlaybackDeviceManager.FollowSystemPlaybackDevice(true);
            foreach (DeviceInfo device in _audioPlaybackDeviceManager.EnumeratePlaybackDevices())
            {
                _dorriVoLocalSpeakerListener.OnLocalSpeakerAdded(new AgoraLocalSpeaker(device.deviceId,
                                                                                          device.deviceName));
            }

            DeviceInfo info = _audioPlaybackDeviceManager.GetPlaybackDeviceInfo();
            DeviceManager.GetInstance().SelectedSpeaker = new LocalSpeakerModel(new AgoraLocalSpeaker(info.deviceId,
                                                                                                info.deviceName));
        }

        /// <summary>
        /// Runs during init and again after initialisation when no camera is selected. Each call
        /// reports every camera to the listener again.
        /// </summary>
        private void UpdateVideoDeviceManager()
        {
            _videoDeviceManager = _connector.GetAgoraRtcVideoDeviceManager();
            foreach (DeviceInfo device in _videoDeviceManager.EnumerateVideoDevices())
            {
                _dorriVoLocalCameraListener.OnLocalCameraAdded(new AgoraLocalCamera(device.deviceId,
                                                                                    device.deviceName));
            }
        }

        /// <summary>
        /// During a screen share, the dual stream is off and the camera encodes at the low-quality
        /// size. Otherwise the normal video config is used. Without a config, the engine defaults
        /// apply.
        /// </summary>
        public ERROR_CODE_TYPE SetVideoEncoderConfiguration(bool isScreenShare)
        {
            // If an exception is thrown before the first engine call assigns err, ERROR_ABORTED is
            // what the caller gets.
            ERROR_CODE_TYPE err = ERROR_CODE_TYPE.ERROR_ABORTED;

            try
            {
                // Dual stream is turned off during a screen share and on otherwise.
                err = (ERROR_CODE_TYPE)_connector.EnableDualStreamMode(!isScreenShare);
                CheckAndPrintError(err, nameof(SetVideoEncoderConfiguration) + "." + nameof(_connector.EnableDualStreamMode));

                VideoEncoderConfiguration videoEncoderConfiguration = new VideoEncoderConfiguration();
                AgoraBandwidthConfig agoraBandwidthConfig = BaseGlobalVariables.Instance.AppConfig?.agoraBandwidthConfig;
                // Example: isScreenShare true with a bandwidth config encodes the camera at the
                // lowQualityVideo width, height, fps and bitrate. isScreenShare true without a
                // config sends an empty configuration, leaving the engine defaults.
                if (agoraBandwidthConfig != null && isScreenShare)
                {
                    videoEncoderConfiguration.dimensions = new VideoDimensions(agoraBandwidthConfig.lowQualityVideo.width,
                                                                                agoraBandwidthConfig.lowQualityVideo.height);
                    videoEncoderConfiguration.frameRate = (FRAME_RATE)agoraBandwidthConfig.lowQualityVideo.fps;
                    videoEncoderConfiguration.bitrate = agoraBandwidthConfig.lowQualityVideo.bitrate;
                }
                else if (!isScreenShare)
                {
                    // Unlike the parameterless overload, this branch does not push the low-stream
                    // parameters again.
                    if (agoraBandwidthConfig?.video != null)
                    {
                        videoEncoderConfiguration.dimensions = new VideoDimensions(agoraBandwidthConfig.video.width,
                                                                                        agoraBandwidthConfig.video.height);
                        videoEncoderConfiguration.frameRate = (FRAME_RATE)agoraBandwidthConfig.video.fps;
                        videoEncoderConfiguration.bitrate = agoraBandwidthConfig.video.bitrate;
                    }
                }
                // The error returned is the result of this last call, since it overwrites the
                // dual-stream result.
                err = (ERROR_CODE_TYPE)_connector.SetVideoEncoderConfiguration(videoEncoderConfiguration);
                CheckAndPrintError(err, nameof(SetVideoEncoderConfiguration) + "." + nameof(_connector.SetVideoEncoderConfiguration));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SetVideoEncoderConfiguration));
            }

            return err;
        }

        /// <summary>
        /// Used during engine configuration and before every join attempt, so configuration changes
        /// made between attempts take effect on the next one.
        /// </summary>
        public ERROR_CODE_TYPE SetVideoEncoderConfiguration()
        {
            ERROR_CODE_TYPE err = ERROR_CODE_TYPE.ERROR_ABORTED;

            try
            {
                err = (ERROR_CODE_TYPE)_connector.EnableDualStreamMode(true);
                CheckAndPrintError(err, nameof(SetVideoEncoderConfiguration) + "." + nameof(_connector.EnableDualStreamMode));

                VideoEncoderConfiguration videoEncoderConfiguration = new();
                AgoraBandwidthConfig agoraBandwidthConfig = BaseGlobalVariables.Instance.AppConfig?.agoraBandwidthConfig;
                if (agoraBandwidthConfig?.video != null)
                {
                    videoEncoderConfiguration.dimensions = new VideoDimensions(agoraBandwidthConfig.video.width,
                                                                                    agoraBandwidthConfig.video.height);
                    videoEncoderConfiguration.frameRate = (FRAME_RATE)agoraBandwidthConfig.video.fps;
                    videoEncoderConfiguration.bitrate = agoraBandwidthConfig.video.bitrate;
                }

                // The result reported to the caller is the low-stream parameter result when that
                // step runs, otherwise the encoder call's result.
                err = SetVideoConfigAndParameters(videoEncoderConfiguration, agoraBandwidthConfig);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SetVideoEncoderConfiguration));
            }

            return err;
        }

        /// <summary>
        /// Applies the encoder settings, then the low-stream parameters only when lowQualityVideo
        /// exists and isEnabled is set.
        /// </summary>
        private ERROR_CODE_TYPE SetVideoConfigAndParameters(VideoEncoderConfiguration videoEncoderConfiguration,
                                                                                AgoraBandwidthConfig agoraBandwidthConfig)
        {
            ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.SetVideoEncoderConfiguration(videoEncoderConfiguration);
            CheckAndPrintError(err, nameof(SetVideoEncoderConfiguration) + "." + nameof(_connector.SetVideoEncoderConfiguration));

            // The low-stream size and rate are passed as an engine parameter, since they are not
            // part of the encoder config. The returned error is from this call when it runs.
            if (agoraBandwidthConfig?.lowQualityVideo != null && agoraBandwidthConfig.lowQualityVideo.isEnabled)
            {
                // Example: a low stream of 320 by 180 at 15 fps with bitrate 140 produces
                // {"che.video.lowBitRateStreamParameter":{"width":320,"height":180,"frameRate":15,"bitRate":140}}.
                string json = "{\"che.video.lowBitRateStreamParameter\":" +
                    "{\"width\":" +
                    $"{agoraBandwidthConfig.lowQualityVideo.width}" +
                    ",\"height\":" +
                    $"{agoraBandwidthConfig.lowQualityVideo.height}" +
                    ",\"frameRate\":" +
                    $"{agoraBandwidthConfig.lowQualityVideo.fps}" +
                    ",\"bitRate\":" +
                    $"{agoraBandwidthConfig.lowQualityVideo.bitrate}" + "}" + "}";
                err = (ERROR_CODE_TYPE)_connector.SetParameters(json);
                // Success is logged as info and failure as a warning with the JSON included, so
                // the exact parameters can be checked in the logs.
                if (err != ERROR_CODE_TYPE.ERROR_OK)
                {
                    Logger.Instance.LogWarningMessage(_entityIdentification,
                          String.Format("SetParameters low quality Failed: {0} {1}", err, json),
                          methodName: nameof(SetVideoConfigAndParameters));
                }
                else
                {
                    Logger.Instance.Info(_entityIdentification,
                           $"Low quality params: {json}",
                           false, nameof(SetVideoConfigAndParameters));
                }
            }

            return err;
        }

        /// <summary>
        /// Runs on the UI thread. It starts the engine task with a 120 s cancellation and a
        /// one-shot 2.5 s poll timer. If initialisation has already completed, it does nothing.
        /// </summary>
        private void InitialiseInternal(TaltalixAgoraConnectorInit initData, ITaltalixDeviceEventsListener deviceEventListener)
        {
            if (_connectorInitialsed)
            {
                return;
            }
            // The trace source is created once and kept in the global settings across
            // reinitialisations.
            if (BaseGlobalVariables.Instance.AgoraLog == null)
            {
                BaseGlobalVariables.Instance.AgoraLog = new TraceSource(name: "AgoraSource");
            }
            Logger.Instance.Info(_entityIdentification, $"Connector initialisation started " +
                $"{initData.IsNoAudioDetectedEnabled}, app id set: {!string.IsNullOrEmpty(initData.AppId)}", methodName: nameof(InitialiseInternal));

            // Restores the levels saved by the property setters, which write them back to the
            // global settings unchanged.
            MicrophoneVolumeLevel = BaseGlobalVariables.Instance.AgoraMicroPhoneVolume;
            SpeakerVolumeLevel = BaseGlobalVariables.Instance.AgoraSpeakerVolume;

            // The timeout is armed before the task is created, so the 120 s count starts here, not
            // when the task body begins.
            _cancellationTokenSource = new CancellationTokenSource();
            // Return with a timout
            _cancellationTokenSource.CancelAfter(120000); //Wait for ms-II 2 min

            // Returns immediately. The engine build runs on a pool thread while this UI-thread
            // method goes on to start the poll timer.
            _agoraTaskInit = InitializeAgora(initData, deviceEventListener);

            // Start a timer to check if the connector is initialised
            _initTimer = new System.Timers.Timer(2500);
            // The handler runs first 2.5 s after Start and marshals itself to the UI dispatcher
            // before reading any state.
            _initTimer.Elapsed += OnTimedEventInitialized;
            _initTimer.AutoReset = false;
            _initTimer.Start();
        }

        /// <summary>
        /// Public entry for initialisation. A disposed instance ignores the request.
        /// </summary>
        public void Initialise(TaltalixAgoraConnectorInit initData, ITaltalixDeviceEventsListener deviceEventListener)
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }
            // Initialisation must run on the UI thread. From another thread it is marshalled with
            // a blocking Invoke, and exceptions there are logged instead of reaching the caller.
            if (IsDispatcherAccessible())
            {
                InitialiseInternal(initData, deviceEventListener);
            }
            else
            {
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        InitialiseInternal(initData, deviceEventListener);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Error(_entityIdentification, ex, nameof(Initialise));
                    }
                });
            }

        }

        /// <summary>
        /// Runs only if Dispose() was never called, because that call suppresses finalisation.
        /// </summary>
        ~AgoraConnectorWrapper()
        {
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// The leave and logout are gated on the RTC handler's connection flag, not on any RTM
        /// state, and they use _roomDetail from the last ConnectToRoom.
        /// </summary>
        private void LeaveRTMChannel()
        {
            if (IsConnected)
            {
                _rtmConnector.LeaveChannel(_roomDetail.ChannelName);
                _rtmConnector.Logout();
            }
        }

        /// <summary>
        /// Resetting _proxyConnected to false means the next RecreateRTMInstance sees a proxy
        /// change whenever the proxy is needed, which also reapplies the RTC cloud proxy.
        /// </summary>
        private void ClearRTMInstance()
        {
            _proxyConnected = false;
            _rtmConnector?.Dispose();
            _rtmConnector = null;
        }

        /// <summary>
        /// Guard for engine calls that must not run before OnTimedEventInitialized has set the
        /// initialised flag. It logs a warning and throws InvalidOperationException.
        /// </summary>
        private IAgoraRtcEngine GetConnector()
        {
            if (!_connectorInitialsed)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, "Connector accessed in invalid state!",
                    methodName: nameof(GetConnector));
                throw new InvalidOperationException();
            }

            return _connector;
        }

        /// <summary>
        /// False while disposing or disposed, even when the engine exists and was initialised.
        /// </summary>
        public bool Initialized
        {
            get
            {
                if (IsDisposedOrDisposing())
                {
                    return false;
                }

                return _connectorInitialsed;
            }
        }

        /// <summary>
        /// Same disposed rule as Initialized; the getter is read by CameraPrivacy to decide whether
        /// to report the default.
        /// </summary>
        public bool IsCameraPrivacyInitialised
        {
            get
            {
                if (IsDisposedOrDisposing())
                {
                    return false;
                }

                return _cameraPrivacyInitialised;
            }
        }

        public bool IsMicrophonePrivacyInitialised
        {
            get
            {
                if (IsDisposedOrDisposing())
                {
                    return false;
                }

                return _microphonePrivacyInitialised;
            }
        }

        /// <summary>
        /// Reflects the RTC handler's connection flag, and false before the handler exists.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (IsDisposedOrDisposing())
                {
                    return false;
                }

                // The handler can be null if the init task has not reached its creation, hence the
                // null-conditional.
                return _agoraEventHandler?.IsConnected ?? false;
            }
        }

        /// <summary>
        /// Polls the initialisation task every 2.5 s. AutoReset is false, so each tick restarts the
        /// timer itself only while the task is still running. Timer callbacks arrive on a pool
        /// thread, so the work is marshalled to the UI dispatcher first. The cancellation source
        /// fires after 120 s; after that the timeout event is raised and polling ends.
        /// </summary>
        private void OnTimedEventInitialized(Object source, ElapsedEventArgs e)
        {
            if (!IsDispatcherAccessible())
            {
                Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    OnTimedEventInitialized(source, e);
                }));
                return;
            }

            // The task token is checked only when the task starts, so a cancelled source can still
            // leave the engine task running. The timeout path therefore resets both flags, which
            // lets ConnectorInitialize start again.
            if (_agoraTaskInit.IsCanceled || _cancellationTokenSource.IsCancellationRequested)
            {
                Logger.Instance.Info(_entityIdentification, "Connector initialisation timed-out", true, methodName: nameof(OnTimedEventInitialized));
                _connectorInitialseStarted = false;
                _connectorInitialsed = false;
                _cancellationTokenSource.Cancel();
                onConnectorInitializeTimeout?.Invoke();
                _initTimer.Stop();
                return;
            }

            if (!_agoraTaskInit.IsCompleted)
            {
                Logger.Instance.Info(_entityIdentification, "Connector initialisation still in progress", true, methodName: nameof(OnTimedEventInitialized));
                _initTimer.Start();
            }
            else
            {
                Logger.Instance.Info(_entityIdentification, "Connector is initialised", true,
                    nameof(OnTimedEventInitialized));
                // _connectorInitialsed is set only here. Until then, Initialized is false and
                // GetConnector throws, even though _connector may already exist.
                _connectorInitialsed = true;
                // The initialised event fires before the camera fallback and the camera privacy
                // step, so its handlers run while the camera state is still the engine's own.
                onConnectorInitialized.Invoke();
                // If the generic DeviceManager still has no camera, cameras are enumerated and
                // reported again so the listener gets another chance to populate one.
                if (DeviceManager.GetInstance().SelectedCamera == null)
                {
                    UpdateVideoDeviceManager();
                }
                // Camera privacy starts as on, so the camera stays off until it is turned on
                // explicitly.
                SetCameraPrivacyAsync(true);
            }
        }

        /// <summary>
        /// A second request while one is in progress is ignored. The flag is cleared only by the
        /// init timeout.
        /// </summary>
        public void ConnectorInitialize()
        {
            // Entry point for starting the engine. It only prepares the log folder and config and
            // hands off to Initialise; readiness is reported later by the initialised or timeout
            // event.
            if (IsDisposedOrDisposing())
            {
                return;
            }

            // Stays false when initialisation is skipped, duplicated or throws. The finally block
            // logs only in those cases.
            bool agoraInitialisationCompleted = false;
            try
            {
                if (_connectorInitialseStarted)
                {
                    Logger.Instance.Info(_entityIdentification, "Agora initialisation duplicate request has come",
                        true, methodName: nameof(ConnectorInitialize));
                    return;
                }
                _connectorInitialseStarted = true;
                Logger.Instance.Info(_entityIdentification, "Agora initialisation started",
                    true, methodName: nameof(ConnectorInitialize));

                // The folder is created before InitializeAgora builds the daily SDK log path
                // inside it, and RecreateRTMInstance puts the RTM log in the same folder.
                string logPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                                    "\\NORVITRO\\AgoraLogs\\";
                if (!Directory.Exists(logPath))
                {
                    Directory.CreateDirectory(logPath);
                }

                // Returns true only when Initialise was actually started, which happens only while
                // the call wrapper is not yet initialised.
                agoraInitialisationCompleted = AgoraConnectorInitialize();
            }

            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, methodName: nameof(ConnectorInitialize));
            }
            finally
            {
                if (!agoraInitialisationCompleted)
                {
                    Logger.Instance.Info(_entityIdentification, $"Agora initialisation completed", true, methodName: nameof(ConnectorInitialize));
                }
            }
        }

        /// <summary>
        /// Runs only while the call wrapper is not yet initialised. Device notifications are
        /// attached before Initialise, so selections made during setup are seen.
        /// </summary>
        private bool AgoraConnectorInitialize()
        {
            bool agoraInitialisationCompleted = false;
            if (TaltalixCallWrapper.GetInstance().Initialized == false)
            {
                // Exclusive audio capture for sharing applies only when the global flag is on and
                // the config does not disable the feature. With no config the disable flag counts
                // as false.
                bool audioCaptureForScreenShareMode = BaseGlobalVariables.Instance.IsExclusiveAudioCaptureEnabled
                                                    && !(BaseGlobalVariables.Instance.AppConfig?.disableExclusiveCatpureFeature ?? false);
                // Config fallbacks when values are missing: no-audio detection on, the app id from
                // app settings, and the global area code.
                TaltalixAgoraConnectorInit initData = new TaltalixAgoraConnectorInit(
                    audioCaptureForScreenShareMode,
                    BaseGlobalVariables.Instance.AppConfig?.DisableSOLLERASpecificVPNConfiguration ?? false,
                    BaseGlobalVariables.Instance.AppConfig?.isNoAudioDetectedEnabled ?? true,
                    BaseGlobalVariables.Instance.AppConfig?.agoraAppID ?? AppConfigSettings.AgoraAppId,
                    BaseGlobalVariables.Instance.AppConfig?.agoraAreaCode ?? (uint)AREA_CODE.AREA_CODE_GLOB);
                DeviceManager agDeviceManager = DeviceManager.GetAgoraInstance(this);
                // These are the same three handlers that RegisterDeviceNotifications attaches, so
                // both paths subscribe to the same DeviceManager events.
                agDeviceManager.OnCameraSelectedEvent += AgoraConnectorWrapper_onCameraSelected;
                agDeviceManager.OnMicrophoneSelectedEvent += AgoraConnectorWrapper_onMicrophoneSelected;
                agDeviceManager.OnSpeakerSelectedEvent += AgoraConnectorWrapper_onSpeakerSelected;
                // The Agora DeviceManager itself is passed as the device events listener that the
                // local camera, microphone and speaker listeners forward to.
                this.Initialise(initData, agDeviceManager);
                agoraInitialisationCompleted = true;
            }
            return agoraInitialisationCompleted;
        }

        public void SetTiles()
        {
        }

        public void DisableDebug()
        {
        }

        /// <summary>
        /// Turns the camera off, then clears the camera, microphone and speaker selections. Each
        /// step takes and releases the lock on its own, so none may be called with the lock held.
        /// </summary>
        public void UnSelectLocalDevicesAsync()
        {
            if (!Initialized)
            {
                return;
            }

            try
            {
                // Camera privacy is applied first, while a camera is still selected, before the
                // selection is cleared.
                SetCameraPrivacyAsync(privacy: true);
                SelectLocalCameraAsync(localCamera: null);
                SelectLocalMicrophoneAsync(localMicrophone: null);
                SelectLocalSpeakerAsync(null);
                DisableDebug();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(UnSelectLocalDevicesAsync),
                    methodName: nameof(UnSelectLocalDevicesAsync), ex: ex);
            }
        }

        /// <summary>
        /// Rejects a repeat selection: null when already null, or the same id as the current one.
        /// Either way, the selection change does nothing.
        /// </summary>
        private bool IsSelectedMicrophoneValid(LocalMicrophoneModel localMicrophone)
        {
            if (localMicrophone == null && localMicrophone == _selectedLocalMicrophone)
            {
                return false;
            }
            if (localMicrophone != null)
            {
                if (_selectedLocalMicrophone?.Id == localMicrophone.Id)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Applies a microphone choice to the engine under the lock and records it as the current
        /// selection.
        /// </summary>
        private bool SelectLocalMicrophone(LocalMicrophoneModel localMicrophone)
        {
            bool ret = false;
            try
            {
                // Validation runs inside the lock, so the comparison with _selectedLocalMicrophone
                // cannot race another selection.
                LockAgoraAccess();

                // The early return still passes through finally, which releases the lock.
                if (!IsSelectedMicrophoneValid(localMicrophone))
                {
                    return false;
                }

                ERROR_CODE_TYPE err = ERROR_CODE_TYPE.ERROR_OK;

                // A null microphone skips the engine entirely and just clears the stored
                // selection.
                if (localMicrophone != null)
                {
                    // The device is set only when the engine's current recording device differs.
                    // This avoids restarting capture when the system default already matches.
                    if (_audioRecordingDeviceManager.GetRecordingDeviceInfo().deviceId != localMicrophone.Id)
                        err = (ERROR_CODE_TYPE)_audioRecordingDeviceManager.SetRecordingDevice(localMicrophone.Id);
                }

                // The global id is recorded only during a call. NotifyAudioDeviceSwitch compares
                // against it to tell whether the device changed across joining.
                if (localMicrophone != null && BaseGlobalVariables.Instance.CallIsOn)
                {
                    BaseGlobalVariables.Instance.SelectedMicrophoneId = localMicrophone.Id;
                }
                // err stays ERROR_OK when no device change was needed or the microphone was null,
                // so nothing is logged in those cases.
                CheckAndPrintError(err, nameof(SelectLocalMicrophone) + "." + nameof(_audioRecordingDeviceManager.SetRecordingDevice));
                // The selection is stored whatever the engine returned; a failed
                // SetRecordingDevice appears only as a logged warning.
                _selectedLocalMicrophone = localMicrophone;

                Logger.Instance.Info(_entityIdentification, $"Selected microphone " +
                                   $"id: {_selectedLocalMicrophone?.Id} name: {_selectedLocalMicrophone?.DisplayName}",
                                                                    true, nameof(SelectLocalMicrophone));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(SelectLocalMicrophone),
                    methodName: nameof(SelectLocalMicrophone), ex: ex);
            }
            finally
            {
                UnlockAgoraAccess();
            }

            return ret;
        }

        /// <summary>
        /// Public wrapper that refuses work after disposal and otherwise selects directly; despite
        /// the name it runs synchronously.
        /// </summary>
        public bool SelectLocalMicrophoneAsync(LocalMicrophoneModel localMicrophone)
        {
            if (IsDisposedOrDisposing())
            {
                return false;
            }

            return SelectLocalMicrophone(localMicrophone);
        }

        /// <summary>
        /// Same rules as the microphone check: a repeated null or the same id as the current
        /// speaker is rejected.
        /// </summary>
        private bool IsSelectedSpeakerValid(LocalSpeakerModel localSpeaker)
        {
            if (localSpeaker == null && localSpeaker == _selectedLocalSpeaker)
            {
                return false;
            }
            if (localSpeaker != null)
            {
                if (_selectedLocalSpeaker?.Id == localSpeaker.Id)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Mirrors SelectLocalMicrophone for playback, including the in-call global id that
        /// NotifyAudioDeviceSwitch compares against.
        /// </summary>
        private bool SelectLocalSpeaker(LocalSpeakerModel localSpeaker)
        {
            bool ret = false;
            try
            {
                LockAgoraAccess();

                if (!IsSelectedSpeakerValid(localSpeaker))
                {
                    return false;
                }

                ERROR_CODE_TYPE err = ERROR_CODE_TYPE.ERROR_OK;
                // SetPlaybackDevice is called only when the engine's current playback device
                // differs from the requested id.
                if (localSpeaker != null)
                {
                    if (_audioPlaybackDeviceManager.GetPlaybackDeviceInfo().deviceId != localSpeaker.Id)
                        err = (ERROR_CODE_TYPE)_audioPlaybackDeviceManager.SetPlaybackDevice(localSpeaker.Id);
                }

                if (localSpeaker != null && BaseGlobalVariables.Instance.CallIsOn)
                {
                    BaseGlobalVariables.Instance.SelectedSpeakerId = localSpeaker.Id;
                }
                CheckAndPrintError(err, nameof(SelectLocalSpeaker) + "." + nameof(_audioPlaybackDeviceManager.SetPlaybackDevice));
                _selectedLocalSpeaker = localSpeaker;

                Logger.Instance.Info(_entityIdentification, $"Selected speaker " +
                                    $"id: {_selectedLocalSpeaker?.Id} name: {_selectedLocalSpeaker?.DisplayName}",
                                                                    true, nameof(SelectLocalSpeaker));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(SelectLocalSpeaker),
                    methodName: nameof(SelectLocalSpeaker), ex: ex);
            }
            finally
            {
                UnlockAgoraAccess();
            }

            return ret;
        }

        public bool SelectLocalSpeakerAsync(LocalSpeakerModel localSpeaker)
        {
            if (IsDisposedOrDisposing())
            {
                return false;
            }

            return SelectLocalSpeaker(localSpeaker);
        }

        /// <summary>
        /// Camera selection is checked by IsSelectedCameraValid, which allows the same id again, so
        /// SetDevice is repeated for a reselected camera.
        /// </summary>
        private bool SelectLocalCamera(LocalCameraModel localCamera)
        {
            bool ret = false;
            try
            {
                LockAgoraAccess();

                // Validation may also clear _cameraPrivacyInitialised as a side effect before any
                // engine call.
                if (!IsSelectedCameraValid(localCamera))
                {
                    return false;
                }

                ERROR_CODE_TYPE err = ERROR_CODE_TYPE.ERROR_OK;
                // A null camera, or one whose id is null or empty, logs a warning and skips
                // SetDevice; err then stays ERROR_OK.
                if (localCamera is null or { Id: null or { Length: 0 } })
                {
                    Logger.Instance.LogWarningMessage(_entityIdentification, $"Local camera is null or id is null", nameof(SelectLocalCamera));
                }
                else
                {
                    err = (ERROR_CODE_TYPE)_videoDeviceManager.SetDevice(localCamera.Id);
                }
                CheckAndPrintError(err, nameof(SelectLocalCamera) + "." + nameof(_videoDeviceManager.SetDevice));
                // A null camera is stored too, which EnableCamera later treats as having no device
                // to set.
                _selectedLocalCamera = localCamera;

                Logger.Instance.Info(_entityIdentification,
                    $"Selected camera name: {_selectedLocalCamera?.DisplayName} id: {_selectedLocalCamera?.Id}", true,
                    nameof(SelectLocalCamera));

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(SelectLocalCamera),
                    methodName: nameof(SelectLocalCamera), ex: ex);
            }
            finally
            {
                UnlockAgoraAccess();
            }

            return ret;
        }

        /// <summary>
        /// A null camera is rejected only when the current selection is also null. Choosing from or
        /// to no camera clears the privacy-initialised flag, so the next SetCameraPrivacyAsync
        /// reapplies its value unconditionally. Unlike the microphone and speaker checks,
        /// reselecting the same camera id is allowed.
        /// </summary>
        private bool IsSelectedCameraValid(LocalCameraModel localCamera)
        {
            if (localCamera == null && localCamera == _selectedLocalCamera)
            {
                return false;
            }
            if (_selectedLocalCamera == null || localCamera == null)
            {
                _cameraPrivacyInitialised = false;
            }

            return true;
        }

        /// <summary>
        /// Public wrapper that refuses work after disposal and otherwise selects synchronously.
        /// </summary>
        public bool SelectLocalCameraAsync(LocalCameraModel localCamera)
        {
            if (IsDisposedOrDisposing())
            {
                return false;
            }

            return SelectLocalCamera(localCamera);
        }

        #region Advanced API
        public void SetAdvancedOptions(bool bIgnoreInitCheck = false)
        {
            return;
        }

        #endregion Advanced API

        /// <summary>
        /// The preview is stopped first, then the stream is muted, then local video is disabled.
        /// The result reflects only the EnableLocalVideo call.
        /// </summary>
        private bool DisableCamera()
        {
            // A null engine means nothing to disable; returning false keeps _cameraPrivacy
            // unchanged.
            if (_connector == null)
            {
                return false;
            }

            // Each step's failure is logged but the following steps still run, so a failed
            // StopPreview does not prevent the stream from being muted.
            ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.StopPreview();
            CheckAndPrintError(err, nameof(SetCameraPrivacyAsync) + "." + nameof(_connector.StopPreview));

            err = (ERROR_CODE_TYPE)_connector.MuteLocalVideoStream(true);
            CheckAndPrintError(err, nameof(SetCameraPrivacyAsync) + "." + nameof(_connector.MuteLocalVideoStream) + " true");

            err = (ERROR_CODE_TYPE)_connector.EnableLocalVideo(false);
            CheckAndPrintError(err, nameof(SetCameraPrivacyAsync) + "." + nameof(_connector.EnableLocalVideo) + " false");


            return err == ERROR_CODE_TYPE.ERROR_OK;
        }

        /// <summary>
        /// The order matters here: local video is enabled and the device set before the background
        /// and preview are applied, and the stream is unmuted last. The result reflects only the
        /// final unmute call.
        /// </summary>
        private bool EnableCamera()
        {
            if (_connector == null)
            {
                return false;
            }

            // Local video is enabled first; the device and preview steps that follow need capture
            // switched on.
            ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.EnableLocalVideo(true);

            CheckAndPrintError(err, nameof(SetCameraPrivacyAsync) + "." + nameof(_connector.EnableLocalVideo) + " true");

            // Without a selected camera id, SetDevice is skipped and the engine keeps whatever
            // device it had.
            if (_selectedLocalCamera is null or { Id: null or { Length: 0 } })
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, $"Selected device is null: {err}", nameof(EnableCamera));
            }
            else
            {
                err = (ERROR_CODE_TYPE)_videoDeviceManager.SetDevice(_selectedLocalCamera?.Id);
            }
            CheckAndPrintError(err, nameof(SetCameraPrivacyAsync) + "." + nameof(_videoDeviceManager.SetDevice));
            // SetBackground reads the global background choice. An image choice falls back to none
            // when the file is missing, or when it is marked enterprise and the login flag is off.
            SetBackground();

            err = (ERROR_CODE_TYPE)_connector.StartPreview();
            CheckAndPrintError(err, nameof(SetCameraPrivacyAsync) + "." + nameof(_connector.StartPreview));

            err = (ERROR_CODE_TYPE)_connector.MuteLocalVideoStream(false);
            CheckAndPrintError(err, nameof(SetCameraPrivacyAsync) + "." + nameof(_connector.MuteLocalVideoStream) + $" {false}");

            return err == ERROR_CODE_TYPE.ERROR_OK;
        }

        /// <summary>
        /// The first call always applies the given privacy, even if it matches the default field
        /// value, because the engine state is not yet known. Later calls with the same value are
        /// logged but still applied again. _cameraPrivacy is updated only when the engine calls
        /// succeed.
        /// </summary>
        public bool SetCameraPrivacyAsync(bool privacy)
        {
            // When not initialised, false is returned and the privacy fields are left as they are.
            if (!Initialized)
            {
                return false;
            }

            bool ret = false;
            try
            {
                LockAgoraAccess();

                if (!_cameraPrivacyInitialised)
                {
                    _cameraPrivacyInitialised = true;
                }
                else if (_cameraPrivacy == privacy)
                {
                    Logger.Instance.Info(_entityIdentification, $"Camera privacy is same as before {_cameraPrivacy}",
                                         true, nameof(SetCameraPrivacyAsync));
                }

                // Example: privacy true runs DisableCamera. If EnableLocalVideo(false) returns
                // ERROR_OK, the field becomes true; otherwise it keeps the previous value and
                // false is returned.
                ret = privacy == true ? DisableCamera() : EnableCamera();

                // Only the final engine call decides success, because DisableCamera and
                // EnableCamera each return the result of their last step.
                if (ret)
                {
                    _cameraPrivacy = privacy;
                }

                Logger.Instance.Info(_entityIdentification, $"Camera privacy set to {_cameraPrivacy}", true, nameof(SetCameraPrivacyAsync));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, "SetCameraPrivacy",
                    methodName: nameof(SetCameraPrivacyAsync), ex: ex);
            }
            finally
            {
                UnlockAgoraAccess();
            }

            return ret;
        }

        public bool IsDeviceMuteRequired()
        {
            return false;
        }

        /// <summary>
        /// The privacy flag is set even when HD share keeps the stream live, because in that mode
        /// MuteLocalAudioStream is skipped on purpose so that computer audio keeps flowing. The
        /// recording volume is adjusted after the lock is released, since
        /// AdjustRecordingSignalVolume takes the lock itself.
        /// </summary>
        public bool SetMicrophonePrivacy(bool privacy, bool hdShareOn = false)
        {
            // Returns false without touching the stream or the privacy field when not initialised.
            if (!Initialized)
            {
                return false;
            }
            bool ret = false;
            try
            {
                LockAgoraAccess();

                // The first call only marks the state as initialised. Later calls with an
                // unchanged value log that fact and still apply it.
                if (!_microphonePrivacyInitialised)
                {
                    _microphonePrivacyInitialised = true;
                }
                else if (MicrophonePrivacy == privacy)
                {
                    Logger.Instance.Info(_entityIdentification,
                                  $"Microphone privacy is same as before {MicrophonePrivacy}", true,
                                  nameof(SetMicrophonePrivacy));
                }

                // During HD share the audio stream is left unmuted and ret is set true without an
                // engine call.
                if (!hdShareOn)
                {
                    ret = MuteLocalAudioStream(privacy);
                }
                else
                {
                    ret = true;
                    Logger.Instance.Info(_entityIdentification,
                                  $"MuteLocalAudioStream can't be muted when HD share on", true,
                                  nameof(SetMicrophonePrivacy));
                }

                // The property setter runs the device unmute step when privacy is off. On the UI
                // thread that happens here, while the lock is still held; its device call takes no
                // lock.
                MicrophonePrivacy = privacy;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(SetMicrophonePrivacy),
                    methodName: nameof(SetMicrophonePrivacy), ex: ex);
            }
            finally
            {
                UnlockAgoraAccess();
            }
            // Runs after the finally block released the lock, because AdjustRecordingSignalVolume
            // takes the lock itself.
            AdjustRecordingSignalVolume(privacy, hdShareOn);
            return ret;
        }

        /// <summary>
        /// The volume is recomputed during HD share, or when unmuting after a mute left it at 0.
        /// </summary>
        private void AdjustRecordingSignalVolume(bool privacy, bool hdShareOn)
        {
            // Example: unmuting after a mute that set _recordingVolume to 0 reapplies the stored
            // microphone volume. Unmuting when the last value was already nonzero does nothing
            // here.
            if (hdShareOn || (!privacy && _recordingVolume == 0))
            {
                AdjustRecordingSignalVolume();
            }
        }

        /// <summary>
        /// Prepares one join: swaps the connection listener, stores the room, starts the
        /// screen-share process and begins the retry timer. The join itself happens on later ticks.
        /// </summary>
        public void ConnectToRoom(ConnectToRoomDto connectToRoomDTO)
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }
            GitVersion.PrintCurrentGitHash();
            // The retry count starts again for each room connection.
            _connectCount = 0;
            // The previous listener is unregistered first, so two connection listeners are never
            // registered at once.
            if (_dorriVoConnectionListener != null)
            {
                _dorriVoConnectionListener.UnRegisterNotifications();
            }
            _dorriVoConnectionListener = new DorriVoConnectionListener(connectToRoomDTO.ConnectionEventReceiver, null);
            _dorriVoConnectionListener.RegisterNotifications();
            // Stored before the timer starts, because every tick reads the room's tokens, channel
            // and uid.
            _roomDetail = connectToRoomDTO;
            // Starts the screen-share process for this channel and opens the local host it calls back on.
            _ = ServiceWireHelper.StartScreenShareProcess(_initData.AppId, connectToRoomDTO.ChannelName);

            // The handler is given the new listener, so connection events from this join reach the
            // new receiver.
            _agoraEventHandler.RegisterConnectionEventListener(_dorriVoConnectionListener);

            Logger.Instance.Info(_entityIdentification, $"JoinChannel: channel-{connectToRoomDTO.ChannelName} uid-{connectToRoomDTO.AgoraUid}",
                                 methodName: nameof(ConnectToRoom));

            // A 100 ms interval. A WinForms timer raises Tick through the message loop of the
            // creating thread, so ConnectToRoom must run on a thread with a message loop for ticks
            // to arrive.
            _connectTimer = new System.Windows.Forms.Timer() { Interval = Convert.ToInt32(100) };
            _connectTimer.Tick += ConnectTimer_Tick;
            _connectTimer.Start();

            Logger.Instance.Info(_entityIdentification, "Started Agora connector Timer", methodName: nameof(ConnectToRoom));
        }

        /// <summary>
        /// Stopping does not reset _connectCount; only ConnectToRoom does.
        /// </summary>
        public void StopConnectorTimer()
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }
            if (_connectTimer != null)
            {
                _connectTimer.Stop();
                Logger.Instance.Info(_entityIdentification, "Stopped Agora connector Timer", methodName: nameof(StopConnectorTimer));
            }
        }

        /// <summary>
        /// Called with the lock held by DisconnectInternal and takes no lock itself. On a failed
        /// leave the instance is kept, and Cleanup disposes it afterwards.
        /// </summary>
        private void ClearRTMInternal()
        {
            try
            {
                if (_rtmConnector != null)
                {
                    // Uses _roomDetail, so it relies on a prior ConnectToRoom.
                    LEAVE_CHANNEL_ERR errRtmLeave = _rtmConnector.LeaveChannel(_roomDetail.ChannelName);
                    if (errRtmLeave != LEAVE_CHANNEL_ERR.LEAVE_CHANNEL_ERR_OK)
                    {
                        Logger.Instance.LogWarningMessage(_entityIdentification, $"Rtm.LeaveChannel failed! {errRtmLeave}",
                            nameof(ClearRTMInternal));
                    }
                    else
                    {
                        // The instance is disposed and dropped only after a successful leave.
                        _rtmConnector.Dispose();
                        _rtmConnector = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(ClearRTMInternal),
                    methodName: nameof(ClearRTMInternal), ex: ex);
            }
        }

        /// <summary>
        /// RTM leaves the channel first, then RTC. The RTM instance is dropped only when the leave
        /// succeeds.
        /// </summary>
        private void DisconnectInternal()
        {
            // Nothing happens when not initialised, so there is no channel to leave.
            if (Initialized)
            {
                try
                {
                    LockAgoraAccess();
                    // RTM is cleared under the same lock hold as the RTC leave, so no other engine
                    // call can run in between.
                    ClearRTMInternal();

                    // LeaveChannel result is logged but does not stop Cleanup from running
                    // afterwards in Disconnect.
                    ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)GetConnector().LeaveChannel();
                    CheckAndPrintError(err, nameof(DisconnectInternal) + "." + nameof(_connector.LeaveChannel));
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(DisconnectInternal),
                        methodName: nameof(DisconnectInternal), ex: ex);
                }
                finally
                {
                    UnlockAgoraAccess();
                }
            }
        }

        /// <summary>
        /// Disconnect and Cleanup each take the lock separately. The connect timer is always
        /// stopped, even when not initialised.
        /// </summary>
        public void Disconnect()
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }
            try
            {
                // The whole teardown is skipped when the engine was never marked initialised; only
                // the timer stop in finally runs.
                if (Initialized)
                {
                    DisconnectInternal();
                    Cleanup();
                    // GetState takes the lock again, after Cleanup has released it.
                    TaltalixConnectorState state = GetState();
                    Logger.Instance.Info(_entityIdentification,
                        $"Agora connector state after attempting to disconnect is {state}.", true,
                        nameof(Disconnect));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(Disconnect));
            }
            finally
            {
                // The join timer is stopped even if disconnecting threw, so no further join
                // attempts follow.
                StopConnectorTimer();
            }
        }

        /// <summary>
        /// Join-retry loop driven by a 100 ms WinForms timer. The timer is stopped on entry and
        /// restarted only when another tick is wanted, so ticks never overlap. The retry limit is
        /// Constants.VidyoConnectorTimeOut times 10 ticks; for example, a value of 30 gives 300
        /// ticks, about 30 seconds at 100 ms. When the limit is passed, a ConnectorTimeOutMessage
        /// is sent and the loop ends.
        /// </summary>
        private void ConnectTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                _connectTimer.Stop();
                _connectCount++;
                // GetState takes and releases the lock on its own, before StartConnectToRoom takes
                // it again.
                TaltalixConnectorState state = GetState();
                int retryCount = Convert.ToInt32(Constants.VidyoConnectorTimeOut) * 10;
                Logger.Instance.Info(_entityIdentification, $"Agora connector state: {state}", true,
                    nameof(ConnectTimer_Tick));

                // Joining is tried only while the state is Idle. Any other state, including
                // FailBack after disposal, just counts toward the limit.
                if (state == TaltalixConnectorState.TaltalixConnectorstateIdle)
                {
                    Logger.Instance.Info(_entityIdentification,
                                           $"Attempting to connect to Room As Guest count: {_connectCount}, MicrophonePrivacy: {MicrophonePrivacy}, " +
                                           $"VideoStream enabled: {!IsVideoStreamDisabled}", true,
                                           nameof(ConnectTimer_Tick));

                    // The timer stays stopped here; StartConnectToRoom decides, through
                    // IsConnectStatusResult or ConnectorLoginError, whether another tick is
                    // scheduled.
                    StartConnectToRoom();
                }
                else
                {

                    // Non-idle states such as Connected also just count toward the limit and
                    // re-arm the timer until it is passed.
                    if (_connectCount > retryCount)
                    {
                        StopConnectorTimer();
                        Logger.Instance.Info(_entityIdentification,
                            $"Attempt Number {_connectCount} of AgoraConnectorJoinChannel failed because of timeout.",
                            true, nameof(ConnectTimer_Tick));

                        // The MvvmLight Messenger delivers this to every recipient registered for
                        // the message type.
                        Messenger.Default.Send<ConnectorTimeOutMessage>(new ConnectorTimeOutMessage());
                    }
                    else
                    {
                        _connectTimer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop and is forwarded as a timer exception message
                // carrying the original exception.
                StopConnectorTimer();
                Logger.Instance.Error(_entityIdentification, ex, nameof(ConnectTimer_Tick));

                Messenger.Default.Send(new ConnectorTimerExceptionMessage
                {
                    ExceptionDetail = ex
                });
            }
        }

        /// <summary>
        /// Only a true result stops the timer and logs success; null or false logs the failure and
        /// restarts the timer for another attempt.
        /// </summary>
        private void IsConnectStatusResult(bool? isConnectSuccess)
        {
            if (isConnectSuccess != null && isConnectSuccess == true)
            {
                StopConnectorTimer();
                Logger.Instance.Info(_entityIdentification,
                    $"Attempt Number {_connectCount} of AgoraConnectorJoinChannel API call success, " +
                    $"RTM Proxy: {_proxyConnected}, Area Code: {_areaCode}",
                    true, nameof(IsConnectStatusResult));
            }
            else
            {
                Logger.Instance.Info(_entityIdentification, $"Attempt Number {_connectCount} of " +
                   $"AgoraConnectorJoinChannel failed, RTM Proxy: {_proxyConnected}, Area Code: {_areaCode}",
                   true, nameof(IsConnectStatusResult));
                // Restarting hands control back to ConnectTimer_Tick, which may now find the state
                // is no longer idle.
                _connectTimer.Start();
            }
        }

        /// <summary>
        /// Runs one join attempt under the access lock. The cloud proxy and the RTM instance must
        /// be in place before JoinChannel, because the messaging login that follows uses the same
        /// room detail. On success, IsConnectStatusResult stops the timer. On a JoinChannel error
        /// or an RTM login failure, ConnectorLoginError stops the timer and reports the error, so
        /// there is no further retry.
        /// </summary>
        private void StartConnectToRoom()
        {
            // Only changed from false after JoinChannel returns.
            bool? joinStatus = false;
            try
            {
                LockAgoraAccess();
                // SetCloudProxy runs here and may run again inside RecreateRTMInstance when the
                // proxy need has changed.
                SetCloudProxy();
                // Runs before JoinChannel so that the RTM instance exists for the login that
                // follows a successful join.
                RecreateRTMInstance();

                // Encoding is reapplied on every attempt, so config changes made between attempts
                // take effect.
                ERROR_CODE_TYPE err = SetVideoEncoderConfiguration();
                CheckAndPrintError(err, nameof(ConnectTimer_Tick) + "." + nameof(SetVideoEncoderConfiguration));

                // Hosts and speakers join as broadcasters; everyone else joins as audience.
                CLIENT_ROLE_TYPE clientRole = (_roomDetail.IsHost || _roomDetail.IsSpeaker) ?
                                                    CLIENT_ROLE_TYPE.CLIENT_ROLE_BROADCASTER : CLIENT_ROLE_TYPE.CLIENT_ROLE_AUDIENCE;
                SetClientRole(clientRole, nameof(ConnectTimer_Tick) + "." + nameof(SetClientRole));

                // Starts or stops the engine's audio debug dump according to the global checkbox
                // before each join.
                StartOrStopAudioDump();

                // The room uid is cast to uint for RTC; the RTM login below uses the same uid as a
                // string.
                err = (ERROR_CODE_TYPE)GetConnector().JoinChannel(_roomDetail.AgoraToken, _roomDetail.ChannelName,
                                              "", (uint)_roomDetail.AgoraUid);

                // True only for ERROR_OK; ERROR_JOIN_CHANNEL_REJECTED leaves it false even though
                // that case runs the success branch.
                joinStatus = err == ERROR_CODE_TYPE.ERROR_OK;


                // ERROR_JOIN_CHANNEL_REJECTED is handled like success: the local video mute state
                // is applied and the RTM login still runs.
                switch (err)
                {
                    case ERROR_CODE_TYPE.ERROR_OK:
                    case ERROR_CODE_TYPE.ERROR_JOIN_CHANNEL_REJECTED:
                        {
                            // Applies IsVideoStreamDisabled to the outgoing local video
                            // immediately after joining.
                            err = (ERROR_CODE_TYPE)GetConnector().MuteLocalVideoStream(IsVideoStreamDisabled);
                            CheckAndPrintError(err, nameof(_connector.MuteLocalVideoStream));
                            _agoraRtmEventHandler.ChannelName = _roomDetail.ChannelName;
                            // The channel name is set on the RTM handler before login, so that
                            // channel events arriving right after login are already matched to
                            // this room.
                            LOGIN_ERR_CODE errRtmLogIn = _rtmConnector.Login(_roomDetail.AgoraRtmToken,
                                                                                _roomDetail.AgoraUid.ToString());
                            // An RTM login failure ends the retry loop even though the RTC join
                            // was accepted.
                            if (errRtmLogIn != LOGIN_ERR_CODE.LOGIN_ERR_OK)
                            {
                                string rtmError = $"Rtm.Login failed! {errRtmLogIn}";
                                Logger.Instance.LogWarningMessage(_entityIdentification, rtmError, nameof(StartConnectToRoom));
                                ConnectorLoginError(nameof(StartConnectToRoom), rtmError);
                                return;
                            }

                            // joinStatus is false for ERROR_JOIN_CHANNEL_REJECTED, so that case
                            // restarts the timer and another tick follows. ERROR_OK stops the
                            // timer.
                            IsConnectStatusResult(joinStatus);
                        }

                        return;

                    // Any other JoinChannel error stops the loop and reports it; there is no retry
                    // for these codes.
                    default:
                        string error = $"JoinChannel Failed: {err}";
                        Logger.Instance.LogWarningMessage(_entityIdentification, error, nameof(StartConnectToRoom));
                        ConnectorLoginError(nameof(StartConnectToRoom), error);
                        return;
                }
            }
            catch (Exception exception)
            {
                // Exceptions, including GetConnector throwing when not initialised, end the loop
                // the same way as a JoinChannel error.
                ConnectorLoginError(nameof(StartConnectToRoom), exception.ToString());
            }
            finally
            {
                UnlockAgoraAccess();
            }
        }

        /// <summary>
        /// Wraps the text in an exception only so it can be logged and carried in the message; the
        /// exception is never thrown.
        /// </summary>
        private void ConnectorLoginError(string eventAction, string error)
        {
            var exception = new Exception(error);
            StopConnectorTimer();
            Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, eventAction,
                methodName: nameof(ConnectorLoginError), ex: exception);

            // Subscribers of the timer exception message see the same exception object that was
            // logged.
            Messenger.Default.Send(new ConnectorTimerExceptionMessage
            {
                ExceptionDetail = exception
            });
        }

        /// <summary>
        /// Retries SetClientRole up to 3 more times while the result is not ERROR_OK, waiting 2^n
        /// seconds between tries: 2 s, 4 s, then 8 s, for up to 14 s in total. This runs inside the
        /// caller's lock and on the caller's thread, which can be the UI thread.
        /// </summary>
        private void SetClientRole(CLIENT_ROLE_TYPE clientType, string log)
        {
            // Example: three failures followed by a success wait 2, 4 and 8 seconds between the
            // four calls. After four failures the last result is returned and ignored here.
            int count = 3;
            Policy
              .HandleResult<ERROR_CODE_TYPE>(r => r != ERROR_CODE_TYPE.ERROR_OK)
              .WaitAndRetry(count, retryAttempt => GetDelayTime(retryAttempt))
              .Execute(() => UpdateClientRole(clientType, log));
        }

        /// <summary>
        /// _clientRole changes only on success, so GetParticipantType reports the last role that
        /// was actually applied.
        /// </summary>
        private ERROR_CODE_TYPE UpdateClientRole(CLIENT_ROLE_TYPE clientType, string log)
        {
            // The engine is called directly rather than through GetConnector.
            ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.SetClientRole(clientType);
            if (CheckAndPrintError(err, log))
            {
                _clientRole = clientType;
                Logger.Instance.Info(_entityIdentification, $"Current role {clientType}", true,
                    nameof(UpdateClientRole));
            }

            return err;
        }

        private TimeSpan GetDelayTime(int retryAttempt)
        {
            Logger.Instance.LogWarningMessage(_entityIdentification, $"Request failed and Retry attempt {retryAttempt}",
                methodName: nameof(GetDelayTime));
            // Called by Polly with attempts numbered from 1, and logs each retry before the wait.
            return TimeSpan.FromSeconds(Math.Pow(2, retryAttempt));
        }

        private void StartOrStopAudioDump()
        {
            // Only a true flag starts the dump; otherwise the stop parameter is sent, even when no
            // dump is running.
            string json = BaseGlobalVariables.Instance.IsAudioDumpChecked == true ?
                                "{\"che.audio.start_debug_recording\":\"all\"}" :
                                "{\"che.audio.stop_debug_recording\":true}";
            ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.SetParameters(json);
            CheckAndPrintError(err, nameof(_connector.SetParameters) + " Failed: {0}");
        }

        private void SetCloudProxy()
        {
            // UDP proxy when ProxyEnabled is true, no proxy otherwise.
            CLOUD_PROXY_TYPE openCloudProxyType = (ProxyEnabled()) ? CLOUD_PROXY_TYPE.UDP_PROXY : CLOUD_PROXY_TYPE.NONE_PROXY;
            Logger.Instance.Info(_entityIdentification, $"Cloud Proxy Type: {openCloudProxyType}",
                true, nameof(SetCloudProxy));
            ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.SetCloudProxy(openCloudProxyType);
            CheckAndPrintError(err, nameof(SetCloudProxy));
        }

        /// <summary>
        /// Called at configuration with live broadcasting, and by the computer-audio path with the
        /// configured HD profile or live broadcasting.
        /// </summary>
        private void SetChannelProfile(CHANNEL_PROFILE_TYPE channelProfile = CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_LIVE_BROADCASTING)
        {
            ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.SetChannelProfile(channelProfile);
            CheckAndPrintError(err, nameof(SetChannelProfile));
        }

        /// <summary>
        /// The proxy is used inside the intranet, or when the primary network card has a non-empty
        /// entry in ProxyMap.
        /// </summary>
        private bool ProxyEnabled()
        {
            // GetPrimaryNic(false) picks the network card name used as the ProxyMap key; a key
            // whose value is empty counts as not configured.
            string nic = NetworkUtility.GetPrimaryNic(false);
            bool isConfigured = BaseGlobalVariables.ProxyMap.ContainsKey(nic)
                                && !string.IsNullOrEmpty(BaseGlobalVariables.ProxyMap[nic]);

            // The intranet check alone is enough to enable the proxy, whatever ProxyMap holds.
            return (NetworkUtility.IsUserInSOLLERAIntranet() || isConfigured);
        }

        /// <summary>
        /// Runs from the RTC reconnect event, outside the access lock, and uses _roomDetail from
        /// the last ConnectToRoom.
        /// </summary>
        private void ReconnectRTMProxy()
        {
            try
            {
                // Rebuilds the RTM instance only if the proxy need changed or there is none;
                // otherwise the existing instance is logged in again.
                RecreateRTMInstance();
                // A failed re-login stops the connect timer and reports through the timer
                // exception message, the same way as a join-time failure.
                LOGIN_ERR_CODE errRtmLogOut = _rtmConnector.Login(_roomDetail.AgoraRtmToken, _roomDetail.AgoraUid.ToString());
                if (errRtmLogOut != LOGIN_ERR_CODE.LOGIN_ERR_OK)
                {
                    string rtmError = $"Rtm.Login failed! {errRtmLogOut}";
                    Logger.Instance.LogWarningMessage(_entityIdentification, rtmError, nameof(ReconnectRTMProxy));
                    ConnectorLoginError(nameof(ReconnectRTMProxy), rtmError);
                }
            }
            catch (Exception ex)
            {
                ConnectorLoginError(nameof(ReconnectRTMProxy), ex.ToString());
            }
        }

        /// <summary>
        /// Recreates the RTM engine when the proxy need changes, or when there is none yet. The
        /// intranet, or a proxy set for the primary network card, forces the proxy on and switches
        /// the area to AREA_CODE_OC. Otherwise the configured area is kept. When the proxy state
        /// changes, the old instance is disposed and the RTC cloud proxy is set again, so that RTC
        /// and RTM agree.
        /// </summary>
        private void RecreateRTMInstance(bool initialConnect = false)
        {
            bool newProxyConnected = false;
            // Starts from the configured area; .Value throws if none was set.
            uint areaCode = _initData.AreaCode.Value;
            string nic = NetworkUtility.GetPrimaryNic(false);
            bool isConfigured = BaseGlobalVariables.ProxyMap.ContainsKey(nic)
                                && !string.IsNullOrEmpty(BaseGlobalVariables.ProxyMap[nic]);

            if (NetworkUtility.IsUserInSOLLERAIntranet() || isConfigured)
            {
                newProxyConnected = true;
                areaCode = (uint)AREA_CODE.AREA_CODE_OC;
            }

            // When the proxy need changed, the old instance is disposed, so the check below always
            // builds a new one with the new proxy and area.
            if (newProxyConnected != _proxyConnected)
            {
                ClearRTMInstance();
                SetCloudProxy();
            }
            // initialConnect forces a rebuild even with an instance present; both callers in this
            // class use the default false.
            if (initialConnect || _rtmConnector == null)
            {

                // 1 when app logging is on and 2 otherwise; the value is passed unchanged to
                // CreateRtmEngine.
                int logLevel = AppConfigSettings.Logging ? 1 : 2;
                string agoraRtmLogPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                     "\\NORVITRO\\AgoraLogs\\" + "RTMLog" + DateTime.Today.ToString("yyyyMMdd") + ".log";
                _rtmConnector = AgoraRtmEngine.CreateRtmEngine(
                    _initData.AppId, agoraRtmLogPath, newProxyConnected, areaCode,
                    _agoraRtmEventHandler, logLevel);

                // Proxy state and area are recorded only when an instance is created, so _areaCode
                // in logs reflects the live RTM instance.
                _proxyConnected = newProxyConnected;
                _areaCode = areaCode;
            }

            // The handler is always pointed at the current instance, even when no new instance was
            // created.
            _agoraRtmEventHandler.RtmConnector = _rtmConnector;
        }

        /// <summary>
        /// Binds a local camera to the handle, selects the camera and turns it on. The bind, the
        /// selection and the privacy call each take the lock, so this method must not be called
        /// while holding it.
        /// </summary>
        public void ShowPreview(IntPtr handle, uint width, uint height, LocalCameraModel localCamera)
        {
            if (!Initialized)
            {
                return;
            }

            try
            {
                Logger.Instance.Info(_entityIdentification,
                                    $"{handle} {width} {height} {localCamera}", 
                                    true, nameof(ShowPreview));

                // An invalid handle returns before anything is bound, so the camera is neither
                // selected nor turned on.
                if (handle == IntPtr.Zero || !WindowsPreviewHelper.IsWindowWrapper(handle))
                {
                    Logger.Instance.LogWarningMessage(_entityIdentification, $"Invalid viewId:{handle}", nameof(ShowPreview));
                    return;
                }
                // Rendering is fit, not cropped, with zoom off.
                AssignViewToLocalCamera(handle, localCamera, false, false);
                // ShowViewAt only acts on remote camera views, so for a local handle it changes
                // nothing unless the handle is also in the remote map.
                ShowViewAt(handle, EntityUtility.GetViewPosition(0, 0), EntityUtility.GetViewResolution(width, height));
                ShowViewLabel(handle, false);
                ShowAudioMeters(handle, false);
                // Calls the private selection directly, bypassing the disposed check in the public
                // wrapper.
                SelectLocalCamera(localCamera);
                // Turns the camera on, which also reapplies the background and starts the engine
                // preview.
                SetCameraPrivacyAsync(false);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ShowPreview));
            }
        }

        /// <summary>
        /// A BackgroundType not listed here leaves the virtual background unchanged.
        /// </summary>
        private void SetBackground()
        {
            switch (BaseGlobalVariables.Instance.SelectedVBType)
            {
                case BackgroundType.None:
                    SetVBNoneOrBlur();
                    break;
                case BackgroundType.Blur:
                    SetVBNoneOrBlur(isBlur: true);
                    break;
                case BackgroundType.Image:
                    SetLastSelectedVB();
                    break;
            }
        }

        private void SetLastSelectedVB()
        {
            // An enterprise background without the login flag falls back to no background.
            if (!BaseGlobalVariables.Instance.NORVITROLogin && (BaseGlobalVariables.Instance.SelectedVBProperties?.isEnterprise ?? false))
            {
                SetVBNoneOrBlur();
                return;
            }

            // A null or missing file also falls back to none inside SetVBImageInternal.
            SetVBImageInternal(BaseGlobalVariables.Instance.SelectedVBProperties?.VBImageURL);
        }

        /// <summary>
        /// Reuses ShowPreview, which turns the camera on, then sets the outgoing stream mute. A
        /// true muteVideo keeps the local preview while nothing is sent.
        /// </summary>
        public void ShowLocalSettingsPreview(IntPtr handle, ViewResolution viewResolution,
                                                       LocalCameraModel localCamera, bool muteVideo)
        {
            ShowPreview(handle, viewResolution.Width, viewResolution.Height, localCamera);
            // Runs after ShowPreview has released the lock and is not itself under it.
            ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.MuteLocalVideoStream(muteVideo);
            CheckAndPrintError(err, "HideSettingsPreviewStream");
        }

        /// <summary>
        /// Locked wrapper around ShowPreviewInternal.
        /// </summary>
        public bool ShowPreview(bool preview)
        {
            if (!Initialized)
            {
                return false;
            }

            bool ret = false;
            try
            {
                LockAgoraAccess();

                // The return inside try still passes through finally, which releases the lock.
                return ShowPreviewInternal(preview);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ShowPreview));
            }
            finally
            {
                UnlockAgoraAccess();
            }

            return ret;
        }

        /// <summary>
        /// Public and lock-free. Callers already holding the lock use it, as HideViewMainInternal
        /// does.
        /// </summary>
        public bool ShowPreviewInternal(bool preview)
        {
            if (!Initialized)
            {
                return false;
            }

            bool ret = false;
            try
            {
                // Start or stop is chosen by the flag, and ret reports whether that engine call
                // succeeded.
                ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)(preview ? GetConnector().StartPreview() : GetConnector().StopPreview());
                ret = CheckAndPrintError(err, preview ? nameof(_connector.StartPreview) : nameof(_connector.StopPreview));
                Logger.Instance.Info(_entityIdentification, $"Show preview: {preview}", true, nameof(ShowPreviewInternal));
                // Starting the preview reapplies the selected background, so the previewed frames
                // use the current choice.
                if (preview)
                {
                    SetBackground();
                }
            }

            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ShowPreviewInternal));
            }

            return ret;
        }

        /// <summary>
        /// Mutes the playback device itself rather than the received audio streams.
        /// </summary>
        public bool SetSpeakerPrivacy(bool privacy)
        {
            if (!Initialized)
            {
                return false;
            }

            bool ret = false;
            try
            {
                LockAgoraAccess();

                // The result is only logged; ret stays at its initial value.
                ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_audioPlaybackDeviceManager.SetPlaybackDeviceMute(privacy);
                CheckAndPrintError(err, nameof(SetSpeakerPrivacy) + "." + nameof(_audioPlaybackDeviceManager.SetPlaybackDeviceMute));
                Logger.Instance.Info(_entityIdentification, $"Speaker privacy:{privacy}", true, nameof(SetSpeakerPrivacy));

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SetSpeakerPrivacy));
            }
            finally
            {
                UnlockAgoraAccess();
            }

            return ret;
        }

        /// <summary>
        /// Only remote camera views change here. Position and size are not used; only the
        /// visible-user quality is refreshed, where prime may raise this user's stream.
        /// </summary>
        public bool ShowViewAt(IntPtr viewId, ViewPosition viewPosition, ViewResolution viewResolution, bool prime = false)
        {
            if (IsDisposedOrDisposing())
            {
                return false;
            }

            if (_viewRemoteCameraMapper.ContainsKey(viewId))
            {
                VideoCanvas video = _viewRemoteCameraMapper[viewId];
                // The quality manager decides the stream type for this uid, taking prime into
                // account.
                REMOTE_VIDEO_STREAM_TYPE quality = _agoraQualityManager.UpdateVisibleUser(video.uid, prime);

                // GetConnector throws when not initialised, and this method has no try block, so
                // that exception reaches the caller.
                ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)GetConnector().SetRemoteVideoStreamType(video.uid, quality);
                CheckAndPrintError(err, nameof(ShowViewAt) + "." + nameof(_connector.SetRemoteVideoStreamType));
                Logger.Instance.Info(_entityIdentification, $"Updated quality to userId:{video.uid}, type: {quality}", true, nameof(ShowViewAt));
            }

            return true;
        }

        /// <summary>
        /// Meters are not drawn by this connector; the call only reports whether the instance is
        /// still live.
        /// </summary>
        public bool ShowAudioMeters(IntPtr viewId, bool showMeters)
        {
            if (IsDisposedOrDisposing())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Binding a zero-handle canvas to the uid detaches that user's video. The quality
        /// bookkeeping still runs if the engine call throws.
        /// </summary>
        private void HideRemoteVideo(uint userId)
        {
            try
            {
                // A canvas with a zero view handle is built and then given the user's uid.
                VideoCanvas videoCanvas = new VideoCanvas(0, 0, "", 0)
                {
                    uid = userId
                };
                // GetConnector throws when not initialised; that exception is caught below like
                // engine errors.
                var connector = GetConnector();
                connector.SetupRemoteVideo(videoCanvas);
            }
            catch (Exception ex)
            {
                Logger.Instance.Info(_entityIdentification, "Ignoring SEH for now", true, nameof(HideRemoteVideo));
                Logger.Instance.Error(_entityIdentification, ex, nameof(HideRemoteVideo));
            }

            // When HideUser sets updateQualityForAll, every remaining visible user's stream type
            // is pushed again.
            _agoraQualityManager.HideUser(userId, out bool updateQualityForAll);
            if (updateQualityForAll)
            {
                UpdateQualityForAllVisibleUsers();
            }
        }

        /// <summary>
        /// Reissues SetRemoteVideoStreamType for every user the quality manager lists as visible. A
        /// failure for one user is logged and the loop continues.
        /// </summary>
        private void UpdateQualityForAllVisibleUsers()
        {
            foreach (KeyValuePair<uint, REMOTE_VIDEO_STREAM_TYPE> keyValuePair in
                    _agoraQualityManager.GetVisibleUsers())
            {
                ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)GetConnector().
                        SetRemoteVideoStreamType(keyValuePair.Key, keyValuePair.Value);
                CheckAndPrintError(err, nameof(UpdateQualityForAllVisibleUsers) + "." + nameof(_connector.SetRemoteVideoStreamType));
            }
            Logger.Instance.Info(_entityIdentification, "Quality updated for all users",
                                 true, nameof(UpdateQualityForAllVisibleUsers));
        }

        /// <summary>
        /// The canvas is bound before the stream quality is set. When the quality manager signals a
        /// wider change, every visible user is updated instead of just this one. The view map keeps
        /// one canvas per view; a reused view replaces its old entry.
        /// </summary>
        private void ShowRemoteVideo(uint userId, bool prime, IntPtr view, bool displayCroped)
        {
            // Fit shows the whole frame inside the view; hidden fills the view and crops the
            // overflow.
            RENDER_MODE_TYPE renderModeType = RENDER_MODE_TYPE.RENDER_MODE_FIT;
            if (displayCroped)
            {
                renderModeType = RENDER_MODE_TYPE.RENDER_MODE_HIDDEN;
            }
            // The handle is converted through long to the unsigned value that the canvas takes.
            VideoCanvas videoCanvas = new VideoCanvas((ulong)(long)view, renderModeType, "", userId);
            ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)GetConnector().SetupRemoteVideo(videoCanvas);
            CheckAndPrintError(err, nameof(ShowRemoteVideo) + "." + nameof(_connector.SetupRemoteVideo));

            // ShowUser returns this uid's stream type and reports through updateQualityForAll when
            // all visible users must be refreshed.
            var quality = _agoraQualityManager.ShowUser(userId, prime, out var updateQualityForAll);
            if (updateQualityForAll)
            {
                UpdateQualityForAllVisibleUsers();
            }
            else
            {
                err = (ERROR_CODE_TYPE)GetConnector().SetRemoteVideoStreamType(userId, quality);
                CheckAndPrintError(err, nameof(ShowRemoteVideo) + "." + nameof(_connector.SetRemoteVideoStreamType));
                Logger.Instance.Info(_entityIdentification, $"Updated quality to userId:{userId}, type: {quality}", true, nameof(ShowRemoteVideo));
            }

            if (_viewRemoteCameraMapper.ContainsKey(view))
            {
                _viewRemoteCameraMapper.Remove(view);
            }
            _viewRemoteCameraMapper.Add(view, videoCanvas);
        }

        /// <summary>
        /// A view may appear in any of the three maps and is removed from each. The local canvas is
        /// detached only when the last local view goes, so other local previews keep rendering.
        /// </summary>
        private void RemoveViewFromMappers(IntPtr viewId)
        {
            // Each remote removal hides that uid's video and may refresh every visible user's
            // quality.
            if (_viewRemoteCameraMapper.ContainsKey(viewId))
            {
                VideoCanvas viewRemoteCameraObj = _viewRemoteCameraMapper[viewId];
                _viewRemoteCameraMapper.Remove(viewId);
                HideRemoteVideo(viewRemoteCameraObj.uid);
            }

            if (_viewRemoteWindowShareMapper.ContainsKey(viewId))
            {
                VideoCanvas viewRemoteWindowShareObj = _viewRemoteWindowShareMapper[viewId];
                _viewRemoteWindowShareMapper.Remove(viewId);
                HideRemoteVideo(viewRemoteWindowShareObj.uid);
            }

            if (_viewLocalCameraMapper.ContainsKey(viewId))
            {
                _viewLocalCameraMapper.Remove(viewId);
                // When the last local view goes, a zero canvas detaches local rendering.
                if ((_viewLocalCameraMapper?.Count) == 0)
                {
                    ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)GetConnector().SetupLocalVideo(new VideoCanvas(0,
                        0, "", 0));
                    CheckAndPrintError(err, nameof(HideViewMain) + "." + nameof(_connector.SetupLocalVideo));
                }
            }
        }

        /// <summary>
        /// Locked wrapper around HideViewMainInternal. On an exception it still returns true.
        /// </summary>
        private bool HideViewMain(IntPtr viewId)
        {
            try
            {
                LockAgoraAccess();
                
                return HideViewMainInternal(viewId);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(HideViewMain));
            }
            finally
            {
                UnlockAgoraAccess();
            }

            // Reached only when an exception was caught.
            return true;
        }

        /// <summary>
        /// Lock-free body. ClearViewMap calls it through HideView with internalCall set while
        /// Cleanup holds the lock.
        /// </summary>
        private bool HideViewMainInternal(IntPtr viewId)
        {
            if (!Initialized)
            {
                return false;
            }

            // A zero or non-window handle returns false without touching the maps, so the entry
            // stays until a map is cleared.
            if (viewId == IntPtr.Zero || !WindowsPreviewHelper.IsWindowWrapper(viewId))
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, $"Invalid viewId:{viewId}", nameof(HideViewMainInternal));
                return false;
            }

            try
            {
                Logger.Instance.Info(_entityIdentification, $"Begin Hide view viewId: {viewId}",
                                           false, nameof(HideViewMainInternal));

                // Removing a local view stops the engine preview first, even when other local
                // views remain.
                if (_viewLocalCameraMapper.ContainsKey(viewId))
                {
                    ShowPreviewInternal(false);
                }

                // The handle is removed from every map it appears in, remote and local.
                RemoveViewFromMappers(viewId);

                Logger.Instance.Info(_entityIdentification, $"Hide view viewId: {viewId}",
                                           false, nameof(HideViewMainInternal));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(HideViewMainInternal));
            }

            return true;
        }

        /// <summary>
        /// Public entry for hiding a view. A disposed instance returns false.
        /// </summary>
        public bool HideView(IntPtr viewId, bool internalCall = false)
        {
            if (IsDisposedOrDisposing())
            {
                return false;
            }

            bool ret = false;
            if (!IsDispatcherAccessible())
            {
                // Invoke is blocking, so callers off the UI thread wait for the result. If the UI
                // thread is waiting on the access lock at that time, the two block each other.
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    //Note: To avoid Finalizer Thread Error
                    ret = internalCall ? HideViewMainInternal(viewId) : HideViewMain(viewId);
                });
            }
            else
            {
                // On the UI thread the work runs inline.
                ret = internalCall ? HideViewMainInternal(viewId) : HideViewMain(viewId);
            }
            return ret;
        }

        /// <summary>
        /// Registers once per call. The global flag prevents a second set of listeners while it is
        /// set. The flag is set only after the panel colour step, so an exception there leaves it
        /// unset.
        /// </summary>
        private void RegisterEventHandlers(IConferenceViewModel confViewModel, IntPtr panelHandle)
        {
            // Nothing is registered before initialisation, and the global flag stays unset so a
            // later call can register.
            if (!Initialized)
            {
                return;
            }
            if (BaseGlobalVariables.Instance.IsAgoraInsideCallListenersRegistered)
            {
                return;
            }
            try
            {
                // Listener creation runs under the lock so no engine callbacks are routed while
                // the set is being replaced.
                LockAgoraAccess();

                /// Participant Listeners
                _dorriVoParticipantListener = new DorriVoParticipantListener(confViewModel);
                // A new set of participant listeners is created on each registration and handed to
                // the RTC handler together.
                _dorriVoRemoteCameraListener = new DorriVoRemoteCameraListener(confViewModel);
                _DorriVoRemoteWindowShareListener = new DorriVoRemoteWindowShareListener(confViewModel);
                _dorriVoRemoteMicrophoneListener = new DorriVoRemoteMicrophoneListener(confViewModel);
                _agoraEventHandler.RegisterParticipantListeners(_dorriVoParticipantListener, _dorriVoRemoteCameraListener,
                                  _dorriVoRemoteMicrophoneListener, _DorriVoRemoteWindowShareListener);

                // Chat and other RTM messages reach the view model through this listener.
                _dorriVoMessageListener = new DorriVoMessageListener(confViewModel);
                // Registered on the RTM handler, which outlives the individual RTM instances
                // rebuilt by RecreateRTMInstance.
                _agoraRtmEventHandler.RegisterMessageEventListener(_dorriVoMessageListener);

                /// Local Listeners
                _dorriVoLocalMonitorListener = new DorriVoLocalMonitorListener(confViewModel);
                // The local monitor and window listeners are kept here for RefreshScreenShareItems
                // and are rebuilt by InitScreenShare.
                _dorriVoLocalWindowShareListener = new DorriVoLocalWindowShareListener(confViewModel);

                Logger.Instance.Info(_entityIdentification, $"Register Listeners on ViewModel:" +
                                                            $" {confViewModel.GetType().Name}, obj:{confViewModel.GetHashCode()}", true,
                                                            nameof(RegisterEventHandlers));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(RegisterEventHandlers));
            }
            finally
            {
                UnlockAgoraAccess();
            }

            try
            {
                // SetViewBackgroundColor runs after the lock is released.
                SetViewBackgroundColor(panelHandle, 0, 0, 0);
                BaseGlobalVariables.Instance.IsAgoraInsideCallListenersRegistered = true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(RegisterEventHandlers));
            }
        }

        /// <summary>
        /// Handles Video Area Events
        /// </summary>
        /// <param name="confViewModel"></param>
        /// <param name="panelHandle"></param>
        public void RegisterEventHandlersAsync(IConferenceViewModel confViewModel, IntPtr panelHandle)
        {
            // The view model is stored even when disposed; InitScreenShare later builds the share
            // listeners from it.
            _confViewModel = confViewModel;
            if (IsDisposedOrDisposing())
            {
                return;
            }

            /// NOTE: Since the previous call comes from View i.e. UI thread,
            /// no need anymore to do something like dispatcher.
            RegisterEventHandlers(confViewModel, panelHandle);
        }

        /// <summary>
        /// Clears the registered flag so that the next call can register a new listener set.
        /// </summary>
        private void UnregisterListeners()
        {
            if (!Initialized)
            {
                return;
            }
            try
            {
                // Taking and releasing the lock with no work in between waits for any engine call
                // already in progress to finish before the flag is cleared.
                LockAgoraAccess();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(UnregisterListeners));
            }
            finally
            {
                UnlockAgoraAccess();
            }

            // Clearing the flag allows the next RegisterEventHandlers to create listeners again.
            BaseGlobalVariables.Instance.IsAgoraInsideCallListenersRegistered = false;
            Logger.Instance.LogInfoMessage(_entityIdentification, $"Unregister listeners", nameof(UnregisterListeners));
        }

        /// <summary>
        /// Public wrapper that refuses work after disposal and otherwise unregisters synchronously.
        /// </summary>
        public void UnregisterListenersAsync()
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }

            UnregisterListeners();
        }

        /// <summary>
        /// Each call rebinds local video to this handle and records it. RemoveViewFromMappers
        /// detaches local video only when the map becomes empty.
        /// </summary>
        private void AssignViewToLocalCameraMain(IntPtr viewId, LocalCameraModel localCamera, bool displayCropped, bool allowZoom)
        {
            try
            {
                LockAgoraAccess();
                RENDER_MODE_TYPE renderModeType = RENDER_MODE_TYPE.RENDER_MODE_FIT;
                if (displayCropped)
                {
                    renderModeType = RENDER_MODE_TYPE.RENDER_MODE_HIDDEN;
                }
                // Uid 0 in the canvas stands for the local user.
                VideoCanvas videoCanvas = new VideoCanvas((ulong)(long)viewId, renderModeType, "", 0);
                ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)GetConnector().SetupLocalVideo(videoCanvas);
                CheckAndPrintError(err, nameof(AssignViewToLocalCameraMain) + "." + nameof(_connector.SetupLocalVideo));

                // The render mode is applied again together with mirroring turned off.
                err = (ERROR_CODE_TYPE)GetConnector().SetLocalRenderMode(renderModeType, VIDEO_MIRROR_MODE_TYPE.VIDEO_MIRROR_MODE_DISABLED);
                CheckAndPrintError(err, nameof(AssignViewToLocalCameraMain) + "." + nameof(_connector.SetLocalRenderMode));

                Logger.Instance.Info(_entityIdentification,
                                $"viewId:{viewId}, localCamera:{localCamera?.DisplayName}, displayCropper:{displayCropped}, allowZoom:{allowZoom}",
                                   true, nameof(AssignViewToLocalCameraMain));
                if (_viewLocalCameraMapper.ContainsKey(viewId))
                {
                    _viewLocalCameraMapper.Remove(viewId);
                }
                // A reused handle has its old entry removed first, because Add throws on a
                // duplicate key.
                _viewLocalCameraMapper.Add(viewId, videoCanvas);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(AssignViewToLocalCameraMain));
            }
            finally
            {
                UnlockAgoraAccess();
            }
        }

        /// <summary>
        /// From another thread, the call is forwarded to the UI thread and run again there. The
        /// handle check runs only on the UI thread.
        /// </summary>
        public bool AssignViewToLocalCamera(IntPtr viewId, LocalCameraModel localCamera, bool displayCropped, bool allowZoom)
        {
            // When not initialised, false is returned before any dispatcher hop.
            if (!Initialized)
            {
                return false;
            }

            bool ret = false;
            if (!IsDispatcherAccessible())
            {
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    ret = AssignViewToLocalCamera(viewId, localCamera, displayCropped, allowZoom);
                });
            }
            else
            {
                // The handle is checked only on the UI thread, after any hop.
                if (viewId == IntPtr.Zero || !WindowsPreviewHelper.IsWindowWrapper(viewId))
                {
                    Logger.Instance.LogWarningMessage(_entityIdentification,
                                $"Invalid viewId:{viewId}, localCamera:{localCamera?.DisplayName}, displayCropper:{displayCropped}, allowZoom:{allowZoom}",
                                nameof(AssignViewToLocalCamera));
                    return false;
                }
                AssignViewToLocalCameraMain(viewId, localCamera, displayCropped, allowZoom);
            }

            return ret;
        }

        /// <summary>
        /// Labels are not drawn by this connector; the call only reports whether the instance is
        /// still live.
        /// </summary>
        public bool ShowViewLabel(IntPtr viewId, bool showLabel)
        {
            if (IsDisposedOrDisposing())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Binds a remote camera to a handle under the lock. Screen-share participants are left to
        /// the window-share path.
        /// </summary>
        private bool AssignViewToRemoteCameraMain(IntPtr viewId, ITaltalixRemoteCamera remoteCamera, DisplayAttributes displayAttributes, bool prime)
        {
            bool ret = false;
            if (!Initialized)
            {
                return false;
            }
            if (viewId == IntPtr.Zero || !WindowsPreviewHelper.IsWindowWrapper(viewId))
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, $"Invalid viewId:{viewId}", nameof(AssignViewToRemoteCameraMain));
                return false;
            }

            try
            {
                LockAgoraAccess();

                // The remote id must parse as a uint, or the parse throws and the error is logged.
                // Screen-share participants are skipped here; they are shown through the
                // window-share path.
                uint uid = uint.Parse(remoteCamera.GetId());

                // The return inside try still releases the lock in finally.
                if (IsRemoteScreenShareParticipant(uid))
                {
                    return true;
                }

                // The map entry for this handle is replaced inside ShowRemoteVideo.
                ShowRemoteVideo(uid, prime, viewId, displayAttributes.DisplayCropped);
                Logger.Instance.Info(_entityIdentification,
                                 $"viewId:{viewId}, remoteCamera:{remoteCamera?.GetName()}, displayCropper:{displayAttributes.DisplayCropped}, allowZoom:{displayAttributes.AllowZoom}",
                                   true, nameof(AssignViewToRemoteCameraMain));

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(AssignViewToRemoteCameraMain));
            }
            finally
            {
                UnlockAgoraAccess();
            }
            return ret;
        }

        /// <summary>
        /// Marshals to the UI thread with a blocking Invoke when needed; a disposed instance
        /// returns false.
        /// </summary>
        public bool AssignViewToRemoteCamera(IntPtr viewId, ITaltalixRemoteCamera remoteCamera, DisplayAttributes displayAttributes, bool prime)
        {
            if (IsDisposedOrDisposing())
            {
                return false;
            }

            bool ret = false;
            if (!IsDispatcherAccessible())
            {
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    ret = AssignViewToRemoteCameraMain(viewId, remoteCamera, displayAttributes, prime);
                });
            }
            else
            {
                ret = AssignViewToRemoteCameraMain(viewId, remoteCamera, displayAttributes, prime);
            }

            return ret;
        }

        /// <summary>
        /// Both views must already be in the remote camera map. Otherwise false is returned and
        /// nothing changes.
        /// </summary>
        private bool IsViewIdValid(ref VideoCanvas oldView, ref VideoCanvas newView, IntPtr oldViewId, IntPtr newViewId)
        {
            // Fills both canvases from the map by handle. Both lookups always run, so the warning
            // covers either missing handle.
            bool bRet = true;
            if (_viewRemoteCameraMapper.ContainsKey(newViewId))
            {
                newView = _viewRemoteCameraMapper[newViewId];
            }
            else
            {
                bRet = false;
            }
            if (_viewRemoteCameraMapper.ContainsKey(oldViewId))
            {
                oldView = _viewRemoteCameraMapper[oldViewId];
            }
            else
            {
                bRet = false;
            }

            if (!bRet)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, $"oldviewId:{newViewId}, newviewId:{oldViewId} not available",
                                                nameof(IsViewIdValid));
                return bRet;
            }

            return bRet;
        }

        /// <summary>
        /// Swaps the uids of two mapped remote views, then binds each again. The new view id is not
        /// checked for zero, only for being a window.
        /// </summary>
        private bool SwapStreamsBetweenViewsMain(IntPtr oldViewId, IntPtr newViewId)
        {
            // Swaps two remote views under the lock. A disposed or uninitialised instance returns
            // false.
            bool ret = false;
            if (!Initialized)
            {
                return false;
            }
            // The old handle must be non-zero and a window; the new handle is only checked for
            // being a window.
            if (oldViewId == IntPtr.Zero || !WindowsPreviewHelper.IsWindowWrapper(oldViewId) || !WindowsPreviewHelper.IsWindowWrapper(newViewId))
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, $"Invalid viewId: {newViewId}, {oldViewId}", nameof(SwapStreamsBetweenViewsMain));
                return false;
            }
            try
            {
                LockAgoraAccess();
                VideoCanvas newView = new VideoCanvas();
                VideoCanvas oldView = new VideoCanvas();

                // Returning inside try still releases the lock in finally.
                if (!IsViewIdValid(ref oldView, ref newView, oldViewId, newViewId))
                {
                    return false;
                }

                // Example: the old view showing uid 7 and the new view showing uid 9 end up
                // showing 9 and 7. Both canvases are rebound and stored back under their handles.
                uint temp = newView.uid;
                newView.uid = oldView.uid;
                oldView.uid = temp;

                ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)GetConnector().SetupRemoteVideo(newView);
                CheckAndPrintError(err, nameof(SwapStreamsBetweenViews) + "." + nameof(_connector.SetupRemoteVideo) + " 1");

                err = (ERROR_CODE_TYPE)GetConnector().SetupRemoteVideo(oldView);
                CheckAndPrintError(err, nameof(SwapStreamsBetweenViews) + "." + nameof(_connector.SetupRemoteVideo) + " 2");

                // Writing back by indexer keeps each handle mapped to the canvas that now holds
                // the swapped uid.
                _viewRemoteCameraMapper[newViewId] = newView;
                _viewRemoteCameraMapper[oldViewId] = oldView;
                Logger.Instance.Info(_entityIdentification, $"oldviewId:{newViewId}, newviewId:{oldViewId}",
                                           true, nameof(SwapStreamsBetweenViewsMain));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SwapStreamsBetweenViewsMain));
            }
            finally
            {
                UnlockAgoraAccess();
            }

            return ret;
        }

        public bool SwapStreamsBetweenViews(IntPtr oldViewId, IntPtr newViewId)
        {
            if (IsDisposedOrDisposing())
            {
                return false;
            }

            bool ret = false;
            if (!IsDispatcherAccessible())
            {
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    //Note: To avoid Finalizer Thread Error
                    ret = SwapStreamsBetweenViewsMain(oldViewId, newViewId);
                });
            }
            else
            {
                ret = SwapStreamsBetweenViewsMain(oldViewId, newViewId);
            }
            return ret;
        }

        /// <summary>
        /// Binds a remote share to a handle with fit rendering; displayCropped is only logged.
        /// </summary>
        private void AssignViewToRemoteWindowShareMain(IntPtr viewId, IDorriVoRemoteWindowShare remoteWindowShare,
                                                                 bool displayCropped, bool allowZoom)
        {
            try
            {
                LockAgoraAccess();
                // The share id must parse as uint; otherwise the exception is logged and nothing
                // is bound.
                uint uid = uint.Parse(remoteWindowShare.GetId());
                VideoCanvas videoCanvas = new VideoCanvas((ulong)(long)viewId, RENDER_MODE_TYPE.RENDER_MODE_FIT, "", uid);
                ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)GetConnector().SetupRemoteVideo(videoCanvas);
                CheckAndPrintError(err, nameof(AssignViewToRemoteWindowShare) + "." + nameof(_connector.SetupRemoteVideo));
                Logger.Instance.Info(_entityIdentification,
                                  $"viewId:{viewId}, remoteWindowShare:{remoteWindowShare?.GetName()}, displayCropper:{displayCropped}, allowZoom:{allowZoom}",
                                   false, nameof(AssignViewToRemoteWindowShareMain));

                // A reused handle has its old entry removed first, because Add throws on a
                // duplicate key.
                if (_viewRemoteWindowShareMapper.ContainsKey(viewId))
                {
                    _viewRemoteWindowShareMapper.Remove(viewId);
                }

                _viewRemoteWindowShareMapper.Add(viewId, videoCanvas);

                // Sets a dark grey render background for this uid's share view.
                err = (ERROR_CODE_TYPE)_connector.SetParameters("{\"che.video.render_background_color\":" +
                    $"{{\"uid\":{uid}, \"r\":52, \"g\":54, \"b\":60}}}}");
                CheckAndPrintError(err, nameof(AssignViewToRemoteWindowShare) + "." + nameof(_connector.SetParameters));

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(AssignViewToRemoteWindowShareMain));
            }
            finally
            {
                UnlockAgoraAccess();
            }
        }

        /// <summary>
        /// Marshals to the UI thread with a blocking Invoke and checks the handle there.
        /// </summary>
        public bool AssignViewToRemoteWindowShare(IntPtr viewId, IDorriVoRemoteWindowShare remoteWindowShare,
                                                                bool displayCropped, bool allowZoom)
        {
            if (!Initialized)
            {
                return false;
            }

            bool ret = false;
            if (!IsDispatcherAccessible())
            {
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    ret = AssignViewToRemoteWindowShare(viewId, remoteWindowShare, displayCropped, allowZoom);
                });
            }
            else
            {
                if (viewId == IntPtr.Zero || !WindowsPreviewHelper.IsWindowWrapper(viewId))
                {
                    Logger.Instance.LogWarningMessage(_entityIdentification,
                                $"Invalid viewId:{viewId}, remote window share:{remoteWindowShare?.GetName()}, displayCropper:{displayCropped}, allowZoom:{allowZoom}",
                                nameof(AssignViewToRemoteWindowShare));
                    return false;
                }
                AssignViewToRemoteWindowShareMain(viewId, remoteWindowShare, displayCropped, allowZoom);
            }

            return ret;
        }

        /// <summary>
        /// Stats come from GetCallStatsProvider instead; this returns an empty string.
        /// </summary>
        public string GetStatsJson()
        {
            return string.Empty;
        }

        #region ScreenShare Functions

        /// <summary>
        /// The share itself runs in a separate service through ServiceWireHelper. This method only
        /// builds its parameters. The size, rate and HD settings are copied only when a screenShare
        /// config exists, and the same applies to the computer-audio flag, so without one audio is
        /// never shared.
        /// </summary>
        private async Task<bool> StartLocalWindowShareInternal(LocalWindowModel localWindowShare, ScreenShareDto agoraScreenShareDTO)
        {
            // IsScreenShare false marks a window share; the window id is parsed from the model id
            // and throws if it is not a uint.
            _currentScreenShareData = new AgoraScreenShareData()
            {
                AppId = _initData.AppId,
                AgoraToken = agoraScreenShareDTO.agoraToken,
                UserId = agoraScreenShareDTO.agoraUid,
                IsScreenShare = false,
                WindowId = uint.Parse(localWindowShare.Id),
                Channel = _roomDetail?.ChannelName
            };

            // Every link in the config chain must be present for the share sizes to be copied.
            if (BaseGlobalVariables.Instance.AppConfig != null && BaseGlobalVariables.Instance.AppConfig.agoraBandwidthConfig != null
                    && BaseGlobalVariables.Instance.AppConfig.agoraBandwidthConfig.screenShare != null)
            {
                var screenShareConfig = BaseGlobalVariables.Instance.AppConfig.agoraBandwidthConfig.screenShare;
                _currentScreenShareData.Width = screenShareConfig.width;
                _currentScreenShareData.Height = screenShareConfig.height;
                _currentScreenShareData.Fps = screenShareConfig.fps;
                _currentScreenShareData.Bitrate = screenShareConfig.bitrate;
                _currentScreenShareData.Orientation = screenShareConfig.orientation;
                _currentScreenShareData.IsComputerAudioShared = agoraScreenShareDTO.isHDSharingEnabled;
                _currentScreenShareData.HdChannelProfile = screenShareConfig.hdchannelprofile;
                _currentScreenShareData.HdWidth = screenShareConfig.hdwidth;
                _currentScreenShareData.HdHeight = screenShareConfig.hdheight;
                _currentScreenShareData.Hdfps = screenShareConfig.hdfps;
                // Records whether the proxy is in use, so the share process can match it.
                _currentScreenShareData.ProxyEnabled = ProxyEnabled();
            }

            // Switches profile, loopback and volumes for computer audio before the share service
            // starts, and only when the audio flag is set.
            ValidateAndEnableOrDisableComputerAudio(_currentScreenShareData.IsComputerAudioShared);
            // Awaited while the caller, SelectLocalWindowShare, still holds the lock.
            return await ServiceWireHelper.StartScreenShare(_currentScreenShareData);
        }

        /// <summary>
        /// The await runs while the access lock is held, so no other engine call can run until the
        /// share service answers. A null window means stop sharing.
        /// </summary>
        public async Task<bool> SelectLocalWindowShare(LocalWindowModel localWindowShare, ScreenShareDto agoraScreenShareDTO)
        {
            if (!Initialized)
            {
                return false;
            }

            bool ret = false;
            try
            {
                // SemaphoreSlim has no thread affinity, so releasing it in finally after the await
                // works even if the continuation runs on another thread.
                LockAgoraAccess();

                // A null window selects the stop branch.
                bool toShare = true;
                if (localWindowShare is null)
                {
                    toShare = false;
                }

                if (toShare)
                {
                    ret = await StartLocalWindowShareInternal(localWindowShare, agoraScreenShareDTO);
                }
                else
                {
                    // Stopping reports true whenever a share had been recorded.
                    ret = StopScreenShareInternal();
                }

                Logger.Instance.Info(_entityIdentification, $"localWindowShare:{localWindowShare?.DisplayName} {localWindowShare?.Id}, ret: {ret}",
                     true, nameof(SelectLocalWindowShare));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SelectLocalWindowShare));
            }
            finally
            {
                UnlockAgoraAccess();
            }

            return ret;
        }

        /// <summary>
        /// Returns false when no share has been started. _currentScreenShareData is not cleared
        /// here; Cleanup clears it.
        /// </summary>
        private bool StopScreenShareInternal()
        {
            if (_currentScreenShareData == null)
            {
                return false;
            }
            // The call is neither awaited nor checked, so true means only that a share had been
            // started.
            ServiceWireHelper.StopSceenShare();
            return true;
        }

        /// <summary>
        /// Runs after a local share has stopped. Computer audio is turned off only if the current
        /// share data had it on.
        /// </summary>
        public void PostLocalStopShare()
        {
            ValidateAndEnableOrDisableComputerAudio(false);
            Logger.Instance.Info(_entityIdentification, $"Stopping internal screen share", methodName: nameof(PostLocalStopShare));
        }

        public async Task<bool> SelectLocalWindowShareAsync(LocalWindowModel localWindowShare, ScreenShareDto screenShareDTO)
        {
            if (!Initialized)
            {
                return false;
            }

            return await SelectLocalWindowShare(localWindowShare, screenShareDTO);
        }

        /// <summary>
        /// This is like the window share, but for a monitor by index. The current process id is
        /// passed so that its own windows can be skipped in the capture.
        /// </summary>
        private async Task<bool> StartScreenShareInternal(LocalMonitorModel localMonitor, ScreenShareDto agoraScreenShareDTO)
        {
            // The monitor index is parsed from the model id; SkipProcessId is set at start here,
            // unlike window shares.
            _currentScreenShareData = new AgoraScreenShareData()
            {
                AppId = _initData.AppId,
                AgoraToken = agoraScreenShareDTO.agoraToken,
                UserId = agoraScreenShareDTO.agoraUid,
                IsScreenShare = true,
                MonitorIndex = int.Parse(localMonitor.Id),
                Channel = _roomDetail?.ChannelName,
                SkipProcessId = Process.GetCurrentProcess().Id
            };

            if (BaseGlobalVariables.Instance.AppConfig != null && BaseGlobalVariables.Instance.AppConfig.agoraBandwidthConfig != null
                    && BaseGlobalVariables.Instance.AppConfig.agoraBandwidthConfig.screenShare != null)
            {
                var ss = BaseGlobalVariables.Instance.AppConfig.agoraBandwidthConfig.screenShare;
                _currentScreenShareData.Width = ss.width;
                _currentScreenShareData.Height = ss.height;
                _currentScreenShareData.Fps = ss.fps;
                _currentScreenShareData.Bitrate = ss.bitrate;
                _currentScreenShareData.Orientation = ss.orientation;
                _currentScreenShareData.IsComputerAudioShared = agoraScreenShareDTO.isHDSharingEnabled;
                _currentScreenShareData.HdChannelProfile =
                    BaseGlobalVariables.Instance.AppConfig.agoraBandwidthConfig.screenShare.hdchannelprofile;
                _currentScreenShareData.HdWidth =
                    BaseGlobalVariables.Instance.AppConfig.agoraBandwidthConfig.screenShare.hdwidth;
                _currentScreenShareData.HdHeight =
                    BaseGlobalVariables.Instance.AppConfig.agoraBandwidthConfig.screenShare.hdheight;
                _currentScreenShareData.Hdfps =
                    BaseGlobalVariables.Instance.AppConfig.agoraBandwidthConfig.screenShare.hdfps;
                // Records whether the proxy is in use, so the share process can match it.
                _currentScreenShareData.ProxyEnabled =ProxyEnabled();
            }


            // Computer-audio setup runs before the share starts and only when the audio flag was
            // copied in from the config branch.
            ValidateAndEnableOrDisableComputerAudio(_currentScreenShareData.IsComputerAudioShared);
            return await ServiceWireHelper.StartScreenShare(_currentScreenShareData);
        }

        /// <summary>
        /// Same lock and branch structure as SelectLocalWindowShare, with a null monitor meaning
        /// stop.
        /// </summary>
        private async Task<bool> SelectLocalMonitor(LocalMonitorModel localMonitor, ScreenShareDto agoraScreenShareDTO)
        {
            if (!Initialized)
            {
                return false;
            }

            bool ret = false;
            try
            {
                LockAgoraAccess();

                bool toShare = true;
                if (localMonitor is null)
                {
                    toShare = false;
                }

                if (toShare)
                {
                    ret = await StartScreenShareInternal(localMonitor, agoraScreenShareDTO);
                }
                else
                {
                    ret = StopScreenShareInternal();
                }

                Logger.Instance.Info(_entityIdentification, $"localMonitor:{localMonitor?.DisplayName} {localMonitor?.Id}, ret: {ret}",
                     true, nameof(SelectLocalMonitor));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SelectLocalMonitor));
            }
            finally
            {
                UnlockAgoraAccess();
            }

            return ret;
        }

        /// <summary>
        /// Checks initialisation, then awaits the monitor selection.
        /// </summary>
        public async Task<bool> SelectLocalMonitorAsync(LocalMonitorModel localMonitor, ScreenShareDto agoraScreenShareDTO)
        {
            if (!Initialized)
            {
                return false;
            }

            return await SelectLocalMonitor(localMonitor, agoraScreenShareDTO);
        }

        #endregion ScreenShare Functions

        /// <summary>
        /// Dead when disposed; otherwise Connected or Idle from the RTC handler's flag. An
        /// exception keeps Dead.
        /// </summary>
        public TaltalixConnectorState GetState()
        {
            TaltalixConnectorState state = TaltalixConnectorState.TaltalixConnectorstateDead;
            if (IsDisposedOrDisposing())
            {
                return state;
            }

            try
            {
                // GetState takes the lock, so it must be called outside any held lock, as
                // Disconnect and ConnectTimer_Tick do.
                LockAgoraAccess();
                if (_agoraEventHandler.IsConnected)
                {
                    state = TaltalixConnectorState.TaltalixConnectorstateConnected;
                }
                else
                {
                    state = TaltalixConnectorState.TaltalixConnectorstateIdle;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetState));
            }
            finally
            {
                UnlockAgoraAccess();
            }

            return state;
        }

        /// <summary>
        /// Sends a chat through RTM under the lock. Nothing is sent before initialisation or
        /// without an RTM instance.
        /// </summary>
        public bool SendMessageToConnectedClient(string message, string type)
        {
            // The RTM instance is checked before the lock is taken.
            if (!Initialized || _rtmConnector == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                LockAgoraAccess();
                CHANNEL_MESSAGE_ERR_CODE errRtmSend = CHANNEL_MESSAGE_ERR_CODE.CHANNEL_MESSAGE_ERR_CODE_SUCCESS;
                // A public chat goes to the current room's channel. A private chat is parsed to
                // find the target id, and the raw JSON is sent as the peer message.
                if (string.Equals(type, Constants.PublicChat))
                {
                    errRtmSend = _rtmConnector.SendChannelMessage(_roomDetail?.ChannelName, message, true, false);
                }
                else if (string.Equals(type, Constants.PrivateChat))
                {
                    // A message that is not valid JSON throws, and the exception is logged in the
                    // catch below.
                    VidyoMessage vidyoMessage = JsonConvert.DeserializeObject<VidyoMessage>(message);
                    errRtmSend = _rtmConnector.SendPeerMessage(vidyoMessage?.targetParticipantId, message, true, false);
                }

                // Any other type sends nothing and leaves the success code, so no warning appears.
                if (errRtmSend != CHANNEL_MESSAGE_ERR_CODE.CHANNEL_MESSAGE_ERR_CODE_SUCCESS)
                {
                    Logger.Instance.LogWarningMessage(_entityIdentification, $"Rtm.SendChannelMessage failed! {errRtmSend} {type}",
                        nameof(SendMessageToConnectedClient));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SendMessageToConnectedClient));
            }
            finally
            {
                UnlockAgoraAccess();
            }

            return ret;
        }

        public bool SetViewBackgroundColor(IntPtr viewId, byte red, byte green, byte blue)
        {
            bool bDisposing = IsDisposedOrDisposing();

            return !bDisposing ? false : false;
        }

        #region VidyoTaltalixConnectorEvent

        /// <summary>
        /// RTC callback entry for a successful connection; disposed instances ignore it.
        /// </summary>
        public void EventOnVidyoConnectionSuccess()
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }

            TriggerConnectedEvent();
        }

        public void EventOnVidyoConnectionFailure(TaltalixConnectorFailReason reason)
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }
            // A connection failure runs the full Disconnect path, including stopping the join
            // timer.
            Disconnect();
        }

        /// <summary>
        /// RTC callback entry for a disconnection; disposed instances ignore it.
        /// </summary>
        public void EventOnVidyoDisconnected(TaltalixConnectorDisconnectReason reason)
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }
            TriggerDisconnectedEvent();
        }

        /// <summary>
        /// With no subscriber nothing happens, including the device reconciliation below.
        /// </summary>
        private void TriggerConnectedEvent()
        {
            if (onConnectorConnected == null)
            {
                return;
            }
            // From another thread the call is queued with BeginInvoke, so the caller does not wait
            // for the handlers.
            if (!IsDispatcherAccessible())
            {
                Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    TriggerConnectedEvent();
                }));
                return;
            }

            // Device reconciliation runs only after subscribers have been told about the
            // connection.
            onConnectorConnected.Invoke(_microphonePrivacy);
            HandleDevicesOnConnectorConnected();
        }

        private void TriggerDisconnectedEvent()
        {
            if (onConnectorDisconnected == null)
            {
                return;
            }
            if (!IsDispatcherAccessible())
            {
                Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    TriggerDisconnectedEvent();
                }));
                return;
            }

            onConnectorDisconnected.Invoke();
        }
        #endregion VidyoTaltalixConnectorEvent

        /// <summary>
        /// Views are removed from the end, because HideView also removes entries from the same
        /// maps. internalCall skips taking the lock again, since Cleanup already holds it.
        /// </summary>
        private void ClearViewMap()
        {
            for (int i = _viewRemoteCameraMapper.Count - 1; i >= 0; i--)
            {
                var kvp = _viewRemoteCameraMapper.ElementAt(i);
                HideView(kvp.Key, true);
            }
            // Clear afterwards drops any entry HideView left behind, for example when a handle
            // failed the window check.
            _viewRemoteCameraMapper.Clear();

            for (int i = _viewRemoteWindowShareMapper.Count - 1; i >= 0; i--)
            {
                var kvp = _viewRemoteWindowShareMapper.ElementAt(i);
                HideView(kvp.Key, true);
            }
            _viewRemoteWindowShareMapper.Clear();

            for (int i = _viewLocalCameraMapper.Count - 1; i >= 0; i--)
            {
                var kvp = _viewLocalCameraMapper.ElementAt(i);
                HideView(kvp.Key, true);
            }
            _viewLocalCameraMapper.Clear();
        }

        /// <summary>
        /// The RTM instance is disposed whether or not it left the channel. The connection and
        /// quality state are cleared so the next join starts empty.
        /// </summary>
        public void Cleanup()
        {
            // Clears views, share data, RTM and tracking state for the next join.
            if (IsDisposedOrDisposing())
            {
                return;
            }

            try
            {
                LockAgoraAccess();
                ClearViewMap();

                // Forgetting the share data makes IsLocalScreenShareOn report false and stops
                // later computer-audio changes from acting on it.
                _currentScreenShareData = null;

                _rtmConnector?.Dispose(); // The connector has to be disposed irrespective of whether it is Initialized or not
                _rtmConnector = null;
                // Resets quality tracking and the RTC handler's state so the next join starts
                // empty.
                _agoraQualityManager.Clear();
                _agoraEventHandler.Clear();
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, e, nameof(Cleanup));
            }
            finally
            {
                UnlockAgoraAccess();
            }
        }

        /// <summary>
        /// Internal
        /// </summary>
        /// <returns></returns>
        public bool InitScreenShare()
        {
            // Listeners for Local Shares
            _dorriVoLocalMonitorListener = new DorriVoLocalMonitorListener(_confViewModel);
            // Both share listeners are rebuilt from the stored view model before the disposed
            // check, then told to clear their lists.
            _dorriVoLocalWindowShareListener = new DorriVoLocalWindowShareListener(_confViewModel);
            /// No need of dispatcher while registering the below listeners, because the current call comes from UI thread

            if (IsDisposedOrDisposing())
            {
                return false;
            }

            // Both lists are emptied here, while RefreshScreenShareItems clears only the window
            // list before filling again.
            _dorriVoLocalMonitorListener.OnLocalMonitorsClearAll();
            _dorriVoLocalWindowShareListener.OnLocalWindowsClearAll();
            return true;
        }

        /// <summary>
        /// Explicit interface member taking the string id; the id must parse as uint or the parse
        /// throws.
        /// </summary>
        bool ITaltalixCommonVideoWrapper.IsRemoteScreenShareParticipant(string userId)
        {
            return IsDisposedOrDisposing() ? false : IsRemoteScreenShareParticipant(uint.Parse(userId));
        }

        /// <summary>
        /// Mutes or unmutes every remote video stream at once under the lock.
        /// </summary>
        public bool MuteAllRemoteVideoStreams(bool mute)
        {
            if (!Initialized)
            {
                return false;
            }

            bool ret = false;

            try
            {
                LockAgoraAccess();

                // The engine is called directly rather than through GetConnector.
                ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.MuteAllRemoteVideoStreams(mute);
                CheckAndPrintError(err, nameof(MuteAllRemoteVideoStreams) + "." + nameof(_connector.MuteAllRemoteVideoStreams));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(MuteAllRemoteVideoStreams));
            }
            finally
            {
                UnlockAgoraAccess();
            }

            return ret;
        }

        public bool MuteRemoteVideoStream(string userId, bool mute)
        {
            if (!Initialized)
            {
                return false;
            }

            bool ret = false;

            try
            {
                LockAgoraAccess();

                // The user id must parse as uint; otherwise the parse exception is logged.
                ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.MuteRemoteVideoStream(uint.Parse(userId), mute);
                CheckAndPrintError(err, nameof(MuteRemoteVideoStream) + "." + nameof(_connector.MuteRemoteVideoStream));
                Logger.Instance.Info(_entityIdentification, $"MuteRemoteVideoStream : {userId} {mute}", false,
                    nameof(MuteRemoteVideoStream));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(MuteRemoteVideoStream));
            }
            finally
            {
                UnlockAgoraAccess();
            }
            return ret;
        }

        /// <summary>
        /// This connector reconnects on its own, so no manual reconnect is requested.
        /// </summary>
        public bool IsManualReconnectRequired()
        {

            /// Reconnect Required only in case of vidyo.
            return false;
        }

        /// <summary>
        /// Builds a monitor entry for the share picker, with a thumbnail captured from the screen
        /// when possible.
        /// </summary>
        private AgoraLocalMonitor GetAgoraLocalMonitor(ScreenCaptureSourceInfo monitor,
                                                                     DisplayInfo screen)
        {
            // Captures the full screen into a bitmap for the thumbnail. If that fails, an entry
            // without an image is returned, using the monitor's own id and name in place of the
            // capture source's.
            try
            {
                // Creating a new Bitmap object
                Bitmap captureBitmap = new Bitmap(screen.ScreenWidth, screen.ScreenHeight, PixelFormat.Format32bppArgb);

                //Creating a Rectangle object which will capture our Current Screen
                System.Drawing.Rectangle captureRectangle = new System.Drawing.Rectangle(0, 0, screen.ScreenWidth, screen.ScreenHeight);

                //Creating a New Graphics Object
                Graphics captureGraphics = Graphics.FromImage(captureBitmap);

                //Copying Image from The Screen
                captureGraphics.CopyFromScreen(captureRectangle.Left, captureRectangle.Top, 0, 0, captureRectangle.Size);


                return new AgoraLocalMonitor(monitor?.sourceId.ToString(), monitor?.sourceName,
                                                                        CommonUtility.ConvertBitmapToImageSource(captureBitmap));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetAgoraLocalMonitor));
            }

            // Return without Image
            return new AgoraLocalMonitor(screen.ID.ToString(), screen.DisplayName, null);
        }

        /// <summary>
        /// Window entries carry the window id, name and owning process id without a thumbnail.
        /// </summary>
        private AgoraLocalWindow GetAgoraLocalWindow(DisplayInfo window)
        {
            return new AgoraLocalWindow(window.ID.ToString(), window.DisplayName, window.ProcessId);
        }

        /// <summary>
        /// Reports that ending the call and exiting completely is required.
        /// </summary>
        public bool IsEndCallRequired()
        {

            /// End call and exit completely required on vidyo only
            return true;
        }

        public bool IsParticipantLeftSimulationRequired()
        {
            /// Participant Left simulation required only in case of vidyo
            return true;
        }

        /// <summary>
        /// Forwards a simulated participant leave to the participant listener, if one is
        /// registered.
        /// </summary>
        public void ParticipantLeft(IDorriVoParticipant participant)
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }
            // The two flags are passed as false and true to the listener.
            _dorriVoParticipantListener?.OnParticipantLeft(participant, false, true);
        }

        /// <summary>
        /// Forwards a remote share removal to the window share listener, if one is registered.
        /// </summary>
        public void RemoteWindowShareRemoved(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant)
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }
            _DorriVoRemoteWindowShareListener?.OnRemoteWindowShareRemoved(remoteWindowShare, participant, false);
        }

        #region AgoraQualityManager

        /// <summary>
        /// Layout changes only update the quality manager; stream types are pushed on later view
        /// calls.
        /// </summary>
        public void SetCurrentLayout(LayoutType layoutType)
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }
            Logger.Instance.Info(_entityIdentification, $"Layout: {layoutType.ToString()}", true, nameof(SetCurrentLayout));
            _agoraQualityManager.ChangeLayout(layoutType);
        }

        public void SetWhiteboardStatus(bool bOn)
        {
            if(IsDisposedOrDisposing())
            {
                return;
            }

            Logger.Instance.Info(_entityIdentification, $"Whiteboard: {bOn}", false, nameof(SetWhiteboardStatus));
            // The whiteboard state is recorded before encoding changes, so the quality manager's
            // share check below already sees it.
            _agoraQualityManager.StartStopWhiteboardStatus(bOn);
            // Turning the whiteboard on always switches to screen-share encoding. Turning it off
            // goes back to camera encoding only when no remote share is active.
            if (bOn != false)
            {
                UpdateVideoEncoderConfiguration(bOn);
                return;
            }
            // Example: turning the whiteboard off while a remote share is on leaves the share
            // encoding in place.
            if (!_agoraQualityManager.IsRemoteScreenShareOn())
            {
                UpdateVideoEncoderConfiguration(bOn);
                return;
            }
        }

        /// <summary>
        /// A disposed instance hands out a fresh, empty quality manager rather than the live one.
        /// </summary>
        public ITaltalixCallStatsObjectProvider GetCallStatsProvider()
        {
            if (IsDisposedOrDisposing())
            {
                // The fresh manager carries no state from the call.
                return new AgoraQualityManager();
            }
            return _agoraQualityManager;
        }
        #endregion

        #region ITaltalixCommonVideoWrapperPending

        /// <summary>
        /// Reports that this connector depends on the connector instance while live.
        /// </summary>
        public bool IsConnectorDependent()
        {
            if (IsDisposedOrDisposing())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps the application role to the Agora role and applies it with retries while holding
        /// the lock.
        /// </summary>
        public void SetClientProfileType(TaltalixClientRoleType taltalixClientRoleType)
        {
            if (!Initialized)
            {
                return;
            }

            try
            {
                LockAgoraAccess();

                // Mapping is done by the shared mapper, so an unknown application role is handled
                // there.
                var agoraClientRoleType = TaltalixEnumTypesMapper.GetMappedClientRoleType(taltalixClientRoleType);
                SetClientRole(agoraClientRoleType, "SetClientProfile." + nameof(SetClientRole));

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SetClientProfileType));
            }
            finally
            {
                UnlockAgoraAccess();
            }

            return;
        }

        /// <summary>
        /// Reports the last role applied successfully, read under the lock.
        /// </summary>
        public string GetParticipantType()
        {
            if (!Initialized)
            {
                return string.Empty;
            }

            try
            {
                LockAgoraAccess();
                // Any role other than audience reports as speaker.
                return _clientRole == CLIENT_ROLE_TYPE.CLIENT_ROLE_AUDIENCE ? Constants.Audience : Constants.Speaker;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetParticipantType));
            }
            finally
            {
                UnlockAgoraAccess();
            }

            // Reached only after an exception; it reports speaker.
            return Constants.Speaker;
        }

        /// <summary>
        /// Rebuilds the picker lists from the engine's capture sources under the lock.
        /// </summary>
        public void RefreshScreenShareItems()
        {
            try
            {
                LockAgoraAccess();

                // The disposed check runs after the lock is taken; an early return still releases
                // it.
                if (IsDisposedOrDisposing() || _dorriVoLocalWindowShareListener == null)
                {
                    return;
                }

                // Only the window list is cleared before refilling; monitor entries are added
                // without clearing here.
                _dorriVoLocalWindowShareListener.OnLocalWindowsClearAll();

                List<DisplayInfo> windows = ScreenShareUtility.GetDisplayWindows();
                List<DisplayInfo> monitors = ScreenShareUtility.GetDisplayMonitors();

                // Thumbnails and icons are requested at 50 by 50.
                SIZE thumbSize = new SIZE(50, 50);
                SIZE iconSize = new SIZE(50, 50);

                // Every screen source is matched to the first monitor in the list, so all screen
                // entries use that monitor's size for the thumbnail. A window source is kept only
                // when a listed window matches its id or its process id.
                ScreenCaptureSourceInfo[] screens = _connector.GetScreenCaptureSources(thumbSize, iconSize, true);
                foreach (ScreenCaptureSourceInfo screen in screens)
                {
                    if (screen.type == ScreenCaptureSourceType.ScreenCaptureSourceType_Screen)
                    {
                        DisplayInfo monitor = monitors.FirstOrDefault();
                        _dorriVoLocalMonitorListener.OnLocalMonitorAdded(GetAgoraLocalMonitor(screen, monitor));
                    }
                    else if (screen.type == ScreenCaptureSourceType.ScreenCaptureSourceType_Window)
                    {
                        DisplayInfo window =
                            windows?.FirstOrDefault(x => x.ID == (int)screen.sourceId || x.ProcessId == (int)screen.sourceId);

                        // Window sources without a matching listed window are left out of the
                        // picker.
                        if (window is not null)
                        {
                            _dorriVoLocalWindowShareListener.OnLocalWindowShareAdded(GetAgoraLocalWindow(window));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(RefreshScreenShareItems));
            }
            finally
            {
                UnlockAgoraAccess();
            }
        }

        /// <summary>
        /// Locked wrapper for AdjustRecordingSignalVolumeInternal, so it must not be called with
        /// the lock held.
        /// </summary>
        private void AdjustRecordingSignalVolume()
        {
            try
            {
                LockAgoraAccess();
                AdjustRecordingSignalVolumeInternal();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, "UpdateMicrophoneVolumeLevel",
                    methodName: nameof(AdjustRecordingSignalVolume), ex: ex);
            }
            finally
            {
                UnlockAgoraAccess();
            }
        }

        /// <summary>
        /// Turns capture of the system playback into the sent audio on or off.
        /// </summary>
        private void EnableLoopbackRecording(bool enable)
        {
            ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.EnableLoopbackRecording(enable, string.Empty);
            CheckAndPrintError(err, nameof(EnableLoopbackRecording));
        }

        /// <summary>
        /// Acts only while the current share has computer audio on, so stopping a share without
        /// audio leaves the channel profile untouched.
        /// </summary>
        private void ValidateAndEnableOrDisableComputerAudio(bool enable)
        {
            // Nothing changes when there is no share or its audio flag is off.
            if (_currentScreenShareData == null || !(_currentScreenShareData.IsComputerAudioShared))
            {
                return;
            }
            EnableOrDisableComputerAudioInternal(enable);
        }

        /// <summary>
        /// The audio flag on the share data is updated before the helper call, so the share service
        /// sees the new state. When no share is active, the helper receives null.
        /// </summary>
        public bool EnableOrDisableComputerAudio(bool enable)
        {
            // Changes computer audio for the current share and tells the share process.
            if (!Initialized)
            {
                return false;
            }

            bool ret;
            try
            {
                Logger.Instance.Info(_entityIdentification, $"started", false, nameof(EnableOrDisableComputerAudio));

                // Taken after the first log line, so that line appears even when the lock is busy.
                LockAgoraAccess();

                if (_currentScreenShareData != null)
                {
                    _currentScreenShareData.IsComputerAudioShared = enable;
                }

                EnableOrDisableComputerAudioInternal(enable);

                Logger.Instance.Info(_entityIdentification, $"SDK Methods", false, nameof(EnableOrDisableComputerAudio));

                // The share process is told after the engine settings have changed.
                ret = ServiceWireHelper.ShareOrStopComputerAudio(_currentScreenShareData);

                Logger.Instance.Info(_entityIdentification, $"completed", false, nameof(EnableOrDisableComputerAudio));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(EnableOrDisableComputerAudio),
                    methodName: nameof(EnableOrDisableComputerAudio), ex: ex);
                // Returns false on exception; finally still releases the lock.
                return false;
            }
            finally
            {
                UnlockAgoraAccess();
            }

            return ret;
        }

        /// <summary>
        /// Switches the channel profile to the configured HD profile while computer audio is
        /// shared, and back to live broadcasting when it stops. On enable, the microphone stream is
        /// unmuted and its volume reapplied. Loopback volume becomes 100 when enabled and 0 when
        /// disabled.
        /// </summary>
        private void EnableOrDisableComputerAudioInternal(bool enable)
        {
            SetChannelProfile((CHANNEL_PROFILE_TYPE)(enable && _currentScreenShareData != null ? _currentScreenShareData.HdChannelProfile :
                              (int)CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_LIVE_BROADCASTING));
            if (enable)
            {
                // The stream is unmuted so loopback audio can be sent. The microphone itself stays
                // silent while privacy is on, because the recording volume then resolves to 0.
                MuteLocalAudioStream(false);
                AdjustRecordingSignalVolumeInternal();
            }
            // Loopback capture follows the flag in both directions.
            EnableLoopbackRecording(enable);
            AdjustLoopbackRecordingSignalVolume(enable);
        }

        /// <summary>
        /// Sets the outgoing microphone stream mute and reports whether the engine accepted it.
        /// </summary>
        private bool MuteLocalAudioStream(bool privacy)
        {
            // GetConnector throws when not initialised; callers catch that in their own try
            // blocks.
            ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)GetConnector().MuteLocalAudioStream(privacy);
            CheckAndPrintError(err, nameof(MuteLocalAudioStream));
            Logger.Instance.Info(_entityIdentification,
                $"Microphone privacy set to {MicrophonePrivacy}, return value: {err}", false, nameof(MuteLocalAudioStream));
            return err == ERROR_CODE_TYPE.ERROR_OK;
        }

        /// <summary>
        /// The recording volume is the stored microphone volume, or 0 while microphone privacy is
        /// on. The engine call is skipped when the value is unchanged. _recordingVolume is -1 after
        /// DisableAgoraConnector, which forces the next call to go through.
        /// </summary>
        private void AdjustRecordingSignalVolumeInternal()
        {
            try
            {
                // The microphone volume is taken from the global settings, or 0 while privacy is
                // on.
                int recordingVolume = GetRecordingVolume();

                if (_recordingVolume == recordingVolume)
                {
                    return;
                }

                // The raw 0 to 100 level is passed here without the scaling used by
                // SetMicrophoneVolume.
                ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.AdjustRecordingSignalVolume(recordingVolume);
                // _recordingVolume is updated only on success, so a failed call is retried on the
                // next adjustment.
                if (CheckAndPrintError(err, nameof(AdjustRecordingSignalVolumeInternal)))
                    _recordingVolume = recordingVolume;
                Logger.Instance.Info(_entityIdentification, $"Recording volume: {_recordingVolume}", true, nameof(AdjustRecordingSignalVolumeInternal));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(AdjustRecordingSignalVolumeInternal),
                    methodName: nameof(AdjustRecordingSignalVolumeInternal), ex: ex);
            }
        }

        /// <summary>
        /// Applies 100 or 0 to the loopback capture volume depending on the flag.
        /// </summary>
        private void AdjustLoopbackRecordingSignalVolume(bool hdShareOn = false)
        {
            try
            {
                // The engine call is made every time, with no comparison against a previous value.
                int loopbackRecordingVolume = GetLoopbackRecordingVolume(hdShareOn);
                ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.AdjustLoopbackRecordingSignalVolume(loopbackRecordingVolume);
                CheckAndPrintError(err, nameof(AdjustLoopbackRecordingSignalVolume));
                Logger.Instance.Info(_entityIdentification, $"Loopback Recording volume: {loopbackRecordingVolume}", true, nameof(AdjustLoopbackRecordingSignalVolume));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(AdjustLoopbackRecordingSignalVolume),
                    methodName: nameof(AdjustLoopbackRecordingSignalVolume), ex: ex);
            }
        }

        /// <summary>
        /// Example: privacy off with a stored level of 50 returns 50; privacy on returns 0.
        /// </summary>
        private int GetRecordingVolume()
        {
            if (!MicrophonePrivacy)
            {
                return BaseGlobalVariables.Instance.AgoraMicroPhoneVolume;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Example: HD share on gives 100, off gives 0.
        /// </summary>
        private int GetLoopbackRecordingVolume(bool hdShareOn = false)
        {
            if (!hdShareOn)
            {
                return 0;
            }
            else
            {
                return 100;
            }
        }

        /// <summary>
        /// True only on the WPF UI thread. With no Application it returns false, and the dispatcher
        /// branches then do nothing because Application.Current?. skips the call.
        /// </summary>
        private bool IsDispatcherAccessible()
        {
            if (Application.Current != null && Application.Current.Dispatcher.CheckAccess())
            {
                return true;
            }

            return false;
        }
        #endregion AgoraQualityManager

        public void SetLocalCameraMaxConstraint(LocalCameraModel localCamera, int noOfUsers)
        {
            // Not required to be implemented for Agora SDK
        }

        /// <summary>
        /// Sets an image background under the lock; the file path is logged first.
        /// </summary>
        public bool SetBackgroundImage(string sourceFilePath)
        {
            if (IsDisposedOrDisposing())
            {
                return false;
            }

            try
            {
                Logger.Instance.Info(_entityIdentification, $"Virtual background enabled with file path: {sourceFilePath}",
                                      true, nameof(SetBackgroundImage));

                // Taken after logging; the lock is released in finally on every path.
                LockAgoraAccess();
                return SetVBImageInternal(sourceFilePath);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, e, nameof(SetBackgroundImage));
                return false;
            }
            finally
            {
                UnlockAgoraAccess();
            }
        }

        /// <summary>
        /// Lock-free; callers are SetBackgroundImage under the lock and SetLastSelectedVB during
        /// camera and preview setup.
        /// </summary>
        private bool SetVBImageInternal(string sourceFilePath)
        {
            // A missing or empty path disables the virtual background and reports false.
            if (string.IsNullOrEmpty(sourceFilePath) || !File.Exists(sourceFilePath))
            {
                SetVBNoneOrBlur();
                return false;
            }

            // The shared background source is switched to image mode before the engine call.
            _backgroundSource.background_source_type = BACKGROUND_SOURCE_TYPE.BACKGROUND_IMG;
            _backgroundSource.source = sourceFilePath;
            // GetConnector throws when not initialised; callers catch that.
            ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)GetConnector().EnableVirtualBackground(true, _backgroundSource);

            if (!CheckAndPrintError(err, nameof(SetBackgroundImage)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns on blur under the lock.
        /// </summary>
        public void SetBackgroundBlur()
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }

            try
            {
                Logger.Instance.Info(_entityIdentification, "Virtual background Blur enabled", true, nameof(SetBackgroundBlur));

                LockAgoraAccess();
                SetVBNoneOrBlur(isBlur: true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SetBackgroundBlur));
            }
            finally
            {
                UnlockAgoraAccess();
            }
        }

        /// <summary>
        /// Turns off the virtual background under the lock.
        /// </summary>
        public void DisableVirtualBackground()
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }

            try
            {
                Logger.Instance.Info(_entityIdentification, "Virtual background disabled", true, nameof(DisableVirtualBackground));

                LockAgoraAccess();
                SetVBNoneOrBlur();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(DisableVirtualBackground));
            }
            finally
            {
                UnlockAgoraAccess();
            }
        }

        /// <summary>
        /// Blur uses the high degree; disabling passes the same source object with enable false.
        /// </summary>
        private void SetVBNoneOrBlur(bool isBlur = false)
        {
            ERROR_CODE_TYPE err;
            if (isBlur)
            {
                _backgroundSource.background_source_type = BACKGROUND_SOURCE_TYPE.BACKGROUND_BLUR;
                _backgroundSource.blur_degree = BACKGROUND_BLUR_DEGREE.BLUR_DEGREE_HIGH;
                err = (ERROR_CODE_TYPE)GetConnector().EnableVirtualBackground(true, _backgroundSource);
                CheckAndPrintError(err, nameof(SetBackgroundBlur));
                return;
            }

            // The source keeps its last image or blur settings while disabled.
            err = (ERROR_CODE_TYPE)GetConnector().EnableVirtualBackground(false, _backgroundSource);
            CheckAndPrintError(err, nameof(DisableVirtualBackground));
        }

        /// <summary>
        /// Sends a key press as a private chat through the call wrapper, and only while the call
        /// wrapper reports connected.
        /// </summary>
        public void PlayDtmfTone(LocalMicrophoneModel microphone, char dtmfChar, string selectedParticipantURI)
        {
            try
            {
                // The call wrapper is asked for state, not this instance.
                if (TaltalixCallWrapper.GetInstance().GetState() != TaltalixConnectorState.TaltalixConnectorstateConnected)
                {
                    return;
                }
                // The message text is a fixed prefix followed by the key character, and both
                // target fields hold the selected participant id.
                VidyoMessage message = new VidyoMessage
                {
                    type = "PrivateChat",
                    message = "DTMF_KEY_PLACEHOLDER@DTMF" + dtmfChar.ToString(),
                    targetParticipantId = selectedParticipantURI,
                    targetParticipantGuestId = selectedParticipantURI
                };
                // Serialised and sent as a private chat, which SendMessageToConnectedClient parses
                // again to find the target.
                TaltalixCallWrapper.GetInstance().SendMessageToConnectedClient(JsonConvert.SerializeObject(message), message.type);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "PrivateChat",
                    methodName: nameof(PlayDtmfTone), ex: ex);
            }
        }

        /// <summary>
        /// Starts the network probe; failures are logged and not rethrown.
        /// </summary>
        public void StartLastMileProbeTest()
        {
            try
            {
                if (!Initialized || IsDisposedOrDisposing())
                {
                    return;
                }
                // Probe rates stay at 0 without a bandwidth config. With one, 1 Mbps up and 3 Mbps
                // down are expected.
                uint uplinkBitrate = 0;
                uint downlinkBitrate = 0;
                if (BaseGlobalVariables.Instance.AppConfig?.agoraBandwidthConfig != null)
                {
                    uplinkBitrate = 1000000;
                    downlinkBitrate = 3000000;
                }

                // Both directions are always probed.
                LastmileProbeConfig config = new LastmileProbeConfig
                {
                    probeDownlink = true,
                    probeUplink = true,
                    expectedDownlinkBitrate = downlinkBitrate,
                    expectedUplinkBitrate = uplinkBitrate
                };
                ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)GetConnector().StartLastmileProbeTest(config);
                CheckAndPrintError(err, nameof(StartLastMileProbeTest));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(StartLastMileProbeTest));
            }
        }

        /// <summary>
        /// Stops the network probe when initialised; this method has no try block.
        /// </summary>
        public void StopLastMileProbeTest()
        {
            if (!Initialized || IsDisposedOrDisposing())
            {
                return;
            }
            ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)GetConnector().StopLastmileProbeTest();
            CheckAndPrintError(err, nameof(StopLastMileProbeTest));
        }

        /// <summary>
        /// Only the unmute direction reaches the system device. Muting happens through the stream
        /// mute in SetMicrophonePrivacy, not at the device.
        /// </summary>
        private void InvokeMicrophonePrivacy()
        {
            try
            {
                // Only unmuting reaches the system device, and only when a microphone has been
                // selected.
                if ((!(_microphonePrivacy)) && _selectedLocalMicrophone != null)
                {
                    SetSelectedAudioDeviceMute((int)MEDIA_DEVICE_TYPE.AUDIO_RECORDING_DEVICE, false);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(InvokeMicrophonePrivacy));
            }
        }


        /// <summary>
        /// Applies the global noise reduction checkbox to the engine's deep-learning denoise.
        /// </summary>
        public void SetNoiseReduction()
        {
            if (!Initialized || IsDisposedOrDisposing())
            {
                return;
            }

            try
            {
                LockAgoraAccess();
                // The same global flag decides both the engine call and the log label.
                ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)GetConnector().
                                EnableDeepLearningDenoise(BaseGlobalVariables.Instance.IsNoiseReductionChecked);
                CheckAndPrintError(err, BaseGlobalVariables.Instance.IsNoiseReductionChecked == true ?
                                       "EnableNoiseReduction" : "DisableNoiseReduction");
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SetNoiseReduction));
            }
            finally
            {
                UnlockAgoraAccess();
            }
        }

        /// <summary>
        /// Pushes the current process and the list of excluded windows to a running share. It does
        /// nothing unless the exclusion feature is on, a share exists, and a screenShare config
        /// exists.
        /// </summary>
        public async Task UpdateScreenCaptureParameters()
        {
            if (BaseGlobalVariables.Instance.AppConfig?.IsExcludeWindowsEnabled != true)
            {
                return;
            }
            try
            {
                LockAgoraAccess();

                // The disposed check runs inside the lock; an early return still releases it.
                if (IsDisposedOrDisposing() || !CaptureParametersUpdateRequired())
                {
                    return;
                }

                // The current process and the global exclusion list are recorded on the share data
                // itself before it is sent.
                _currentScreenShareData.SkipProcessId = Process.GetCurrentProcess().Id;
                _currentScreenShareData.ExcludeWindowIDs = BaseGlobalVariables.Instance.ExcludeWindowIDs?.ToArray();

                // Awaited while the lock is held, so other engine calls wait for the share process
                // to answer.
                await ServiceWireHelper.UpdateScreenShareParams(_currentScreenShareData);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(UpdateScreenCaptureParameters));
            }
            finally
            {
                UnlockAgoraAccess();
            }
        }

        /// <summary>
        /// True only with a screenShare config and an active share.
        /// </summary>
        private bool CaptureParametersUpdateRequired()
        {
            return BaseGlobalVariables.Instance.AppConfig?.agoraBandwidthConfig?.screenShare != null
                    && _currentScreenShareData != null;
        }

        #region Dispose
        /// <summary>
        /// Public dispose; disposal happens once.
        /// </summary>
        public void Dispose()
        {

            Dispose(true);
            // Suppresses the finaliser, so it will not call Dispose(false) later.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finaliser passes false, so no native cleanup happens from the finaliser thread. The
        /// order is: RTM logout, RTC leave, the share client, then engine disposal. Exceptions
        /// leave _disposing set, so the instance then reports itself as disposing for good.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            if (IsDisposedOrDisposing() || !dispose)
            {
                return;
            }

            try
            {
                _disposing = true;

                // RTM is left and cleared first, only when an instance exists.
                if (_rtmConnector != null)
                {
                    LeaveRTMChannel();
                    ClearRTMInstance();
                }

                // The RTC leave is issued only while the RTC handler reports connected.
                if (IsConnected)
                {
                    GetConnector()?.LeaveChannel();
                }

                // The share client is disconnected before the engine is disposed.
                ServiceWireHelper.DisconnectShareClient();

                // GetConnector throws if initialisation never completed; the catch then logs it
                // and _disposed stays false.
                GetConnector()?.Dispose(false);
                // Clearing the field makes later direct engine calls fail on null.
                _connector = null;
                _disposed = true;
                _disposing = false;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(Dispose));
            }
        }

        /// <summary>
        /// Both flags are checked, so calls made during teardown are refused as well as after it.
        /// </summary>
        private bool IsDisposedOrDisposing()
        {
            return _disposed || _disposing;
        }
        #endregion Dispose

        #region Agora Audio/Speaker/Camera Settings
        /// <summary>
        /// The UI volume of 0–100 is scaled by 4 to the engine's 0–400 range; 25 becomes 100. The
        /// speaker parameter is not used; the stored level is.
        /// </summary>
        public void SetSpeakerVolume(LocalSpeakerModel speaker)
        {
            if (!Initialized)
            {
                return;
            }
            try
            {
                LockAgoraAccess();

                int volumeLevel = (SpeakerVolumeLevel * 400) / 100;
                ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.AdjustPlaybackSignalVolume(volumeLevel);
                CheckAndPrintError(err, nameof(SetSpeakerVolume) + "." + nameof(_connector.AdjustPlaybackSignalVolume));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SetSpeakerVolume));
            }
            finally { UnlockAgoraAccess(); }
        }

        /// <summary>
        /// Example: the default level of 50 becomes 200 in the engine's range. The microphone
        /// argument is not used.
        /// </summary>
        public void SetMicrophoneVolume(LocalMicrophoneModel microphone)
        {
            if (!Initialized)
            {
                return;
            }
            try
            {
                LockAgoraAccess();

                // The same 0–100 to 0–400 scaling as the speaker. Note that
                // AdjustRecordingSignalVolumeInternal passes the raw 0–100 value without scaling.
                int volumeLevel = (MicrophoneVolumeLevel * 400) / 100;
                ERROR_CODE_TYPE err = (ERROR_CODE_TYPE)_connector.AdjustRecordingSignalVolume(volumeLevel);
                CheckAndPrintError(err, nameof(SetMicrophoneVolume) + "." + nameof(_connector.AdjustRecordingSignalVolume));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SetMicrophoneVolume));
            }
            finally { UnlockAgoraAccess(); }
        }

        /// <summary>
        /// Debug recording is delegated to the microphone model under the lock.
        /// </summary>
        public void EnableMicrophoneDebugRecording(LocalMicrophoneModel microphone, string dir)
        {
            if (!Initialized)
            {
                return;
            }
            try
            {
                LockAgoraAccess();
                // A null microphone does nothing.
                microphone?.EnableDebugRecording(dir);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(EnableMicrophoneDebugRecording));
            }
            finally { UnlockAgoraAccess(); }
        }

        public void DisableMicrophoneDebugRecording(LocalMicrophoneModel microphone)
        {
            if (!Initialized)
            {
                return;
            }
            try
            {
                LockAgoraAccess();
                microphone?.DisableDebugRecording();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(DisableMicrophoneDebugRecording));
            }
            finally { UnlockAgoraAccess(); }
        }

        /// <summary>
        /// A null microphone or an exception reports false.
        /// </summary>
        public bool IsMicrophoneDebugRecordingEnabled(LocalMicrophoneModel microphone)
        {
            if (!Initialized)
            {
                return false;
            }
            bool result = false;
            try
            {
                LockAgoraAccess();
                result = microphone?.IsDebugRecordingEnabled() ?? false;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(IsMicrophoneDebugRecordingEnabled));
            }
            finally { UnlockAgoraAccess(); }

            return result;
        }

        /// <summary>
        /// Adjusts audio processing on the selected microphone for the selected speaker.
        /// </summary>
        public void UpdateAudioProcessingInVidyo(bool audioProcessingDisabled)
        {
            // Returns early when not initialised or when the config turns the audio processing
            // feature on, so this path runs only when initialised with the feature off.
            if (UpdateAudioProcessingFeatureEnabled())
            {
                return;
            }

            DeviceManager deviceManager = DeviceManager.GetAgoraInstance(this);
            // All three selections must be present, otherwise nothing happens and nothing is
            // logged.
            if (deviceManager.LocalSpeakers != null && deviceManager.SelectedSpeaker != null
                                && deviceManager.SelectedMicroPhone != null)
            {
                // The selected speaker is looked up in the speaker list by id to get its
                // underlying object.
                LocalSpeakerModel selectedSpeaker = deviceManager.LocalSpeakers.
                                    FirstOrDefault(x => deviceManager.SelectedSpeaker.Id == x.Id);

                if (selectedSpeaker != null)
                {
                    try
                    {
                        LockAgoraAccess();
                        Logger.Instance.Info(_entityIdentification,
                                                $"AudioProcessing Disabled:" + Convert.ToString(audioProcessingDisabled) +
                                                ", for selected microphone:" + (deviceManager.SelectedMicroPhone?.DisplayName ?? string.Empty) +
                                                " and speaker:" + selectedSpeaker.DisplayName, true,
                                                nameof(UpdateAudioProcessingInVidyo));

                        // Both processing flags are set to the inverse of audioProcessingDisabled.
                        deviceManager.SelectedMicroPhone.SetAudioProcessing(selectedSpeaker.Object, !audioProcessingDisabled, !audioProcessingDisabled);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Error(_entityIdentification, ex, nameof(UpdateAudioProcessingInVidyo));
                    }
                    finally { UnlockAgoraAccess(); }
                }
                else
                {
                    // A speaker id with no match in the list is logged as an error with a
                    // placeholder exception.
                    Logger.Instance.Error(_entityIdentification, $"Selected Speaker is null to set Vidyo's AudioProcessing.",
                        new NullReferenceException(), nameof(UpdateAudioProcessingInVidyo));
                }
            }
        }

        private bool UpdateAudioProcessingFeatureEnabled()
        {
            return !Initialized || (BaseGlobalVariables.Instance.AppConfig?.isAudioProcessingFeatureEnabled ?? false);
        }

        // Though these are defined on IJIOCommonVideoWrapper.
        // Applies to Agora Only. IS needed to apply device selection before preview starts
        public void SyncSelectedDevices()
        {
            // Pushes the Agora DeviceManager's selections to the engine before the preview starts.
            if (IsDisposedOrDisposing())
            {
                return;
            }

            DeviceManager deviceManager = DeviceManager.GetAgoraInstance(this);
            // Compared with !=; when they differ the select method runs, and its validation still
            // drops a repeated microphone or speaker id, though not a repeated camera.
            if (deviceManager.SelectedCamera != _selectedLocalCamera)
            {
                SelectLocalCameraAsync(deviceManager.SelectedCamera);
            }

            if (deviceManager.SelectedMicroPhone != _selectedLocalMicrophone)
            {
                SelectLocalMicrophoneAsync(deviceManager.SelectedMicroPhone);
            }

            if (deviceManager.SelectedSpeaker != _selectedLocalSpeaker)
            {
                SelectLocalSpeakerAsync(deviceManager.SelectedSpeaker);
            }
        }

        /// <summary>
        /// A local share participant is a screen-share participant whose uid equals the current
        /// share's user id.
        /// </summary>
        public bool IsLocalScreenShareParticipant(uint userId)
        {
            if (!IsRemoteScreenShareParticipant(userId))
            {
                return false;
            }

            Logger.Instance.Info(_entityIdentification, $"screen share participant joined " +
                                                $"- uid: {userId} local share {BaseGlobalVariables.Instance.SharingOn}",
                                                       true, nameof(IsLocalScreenShareParticipant));

            // The share user id is compared after widening to long; with no active share the left
            // side is null and the comparison is false.
            if ((long?)_currentScreenShareData?.UserId == userId)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The global list of screen-share participants is the single source for this check.
        /// </summary>
        public bool IsRemoteScreenShareParticipant(uint userId)
        {
            if (IsDisposedOrDisposing())
            {
                return false;
            }

            // The uid is looked up by its decimal string form.
            return BaseGlobalVariables.Instance.IsRemoteScreenShareParticipant(userId.ToString());
        }

        public void OnLocalCameraCaptureStarted()
        {
        }

        /// <summary>
        /// FirstOrDefault on the DeviceInfo struct returns an empty struct when nothing matches, so
        /// a blank name means the device was not found.
        /// </summary>
        public bool GetAudioSpeakerDeviceName(string deviceId, out string deviceName)
        {
            if (IsDisposedOrDisposing())
            {
                deviceName = string.Empty;
                return false;
            }

            DeviceInfo info = _audioPlaybackDeviceManager.EnumeratePlaybackDevices()
                                                .FirstOrDefault(ad => ad.deviceId == deviceId);

            if (string.IsNullOrWhiteSpace(info.deviceName))
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, $"Device not found in Agora: {deviceId}",
                    nameof(GetAudioSpeakerDeviceName));
                deviceName = string.Empty;
                return false;
            }

            deviceName = info.deviceName;
            return true;
        }

        /// <summary>
        /// Same lookup as the speaker version, against recording devices.
        /// </summary>
        public bool GetAudioMicDeviceName(string deviceId, out string deviceName)
        {
            if (IsDisposedOrDisposing())
            {
                deviceName = string.Empty;
                return false;
            }

            DeviceInfo info = _audioRecordingDeviceManager.EnumerateRecordingDevices()
                                                .FirstOrDefault(ad => ad.deviceId == deviceId);

            if (string.IsNullOrWhiteSpace(info.deviceName))
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, $"Device not found in Agora: {deviceId}",
                    nameof(GetAudioMicDeviceName));
                deviceName = string.Empty;
                return false;
            }

            deviceName = info.deviceName;
            return true;
        }

        /// <summary>
        /// Same lookup as the audio versions, without the warning log.
        /// </summary>
        public bool GetVideoDeviceName(string deviceId, out string deviceName)
        {
            if (IsDisposedOrDisposing())
            {
                deviceName = string.Empty;
                return false;
            }
            DeviceInfo info = _videoDeviceManager.EnumerateVideoDevices()
                                                .FirstOrDefault(ad => ad.deviceId == deviceId);

            if (string.IsNullOrWhiteSpace(info.deviceName))
            {
                deviceName = string.Empty;
                return false;
            }

            deviceName = info.deviceName;
            return true;
        }

        /// <summary>
        /// Selection events from DeviceManager apply the new device and then unmute it at the
        /// system level.
        /// </summary>
        private void AgoraConnectorWrapper_onSpeakerSelected()
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }

            SelectLocalSpeaker(DeviceManager.GetAgoraInstance(this).SelectedSpeaker);
            // Runs even when the selection was rejected as a repeat, so the device is unmuted
            // either way.
            SetSelectedAudioDeviceMute((int)MEDIA_DEVICE_TYPE.AUDIO_PLAYBACK_DEVICE, false);
        }

        /// <summary>
        /// Same as the speaker handler, for the recording device.
        /// </summary>
        private void AgoraConnectorWrapper_onMicrophoneSelected()
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }

            SelectLocalMicrophone(DeviceManager.GetAgoraInstance(this).SelectedMicroPhone);
            SetSelectedAudioDeviceMute((int)MEDIA_DEVICE_TYPE.AUDIO_RECORDING_DEVICE, false);
        }

        /// <summary>
        /// Camera selection has no system mute step.
        /// </summary>
        private void AgoraConnectorWrapper_onCameraSelected()
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }

            SelectLocalCamera(DeviceManager.GetAgoraInstance(this).SelectedCamera);
        }

        /// <summary>
        /// The listener is given the id and name from the callback, which may be null for an
        /// unknown id.
        /// </summary>
        private void AudioManager_onSpeakerRemoved(string deviceId, string deviceName)
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }

            _dorriVoLocalSpeakerListener.OnLocalSpeakerRemoved(new AgoraLocalSpeaker(deviceId, deviceName));
        }

        /// <summary>
        /// The added device is reported only if the engine can already name it; otherwise it is
        /// just logged.
        /// </summary>
        private void AudioManager_onSpeakerAdded(string deviceId, string deviceName)
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }

            string deviceNameFetched = string.Empty;
            // The engine's name is used rather than the callback's.
            if (GetAudioSpeakerDeviceName(deviceId, out deviceNameFetched))
            {
                _dorriVoLocalSpeakerListener.OnLocalSpeakerAdded(new AgoraLocalSpeaker(deviceId, deviceNameFetched));
            }
            else
            {
                Logger.Instance.LogWarningMessage(_entityIdentification,
                                     $"Device name not found : {deviceId}, name: {deviceName}", 
                                     nameof(AudioManager_onSpeakerAdded));
            }
        }

        /// <summary>
        /// Same as the speaker removal, for microphones.
        /// </summary>
        private void AudioManager_onMicRemoved(string deviceId, string deviceName)
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }

            _dorriVoLocalMicrophoneListener.OnLocalMicrophoneRemoved(new AgoraLocalMicrophone(deviceId, deviceName));
        }

        /// <summary>
        /// Same as the speaker addition, for microphones.
        /// </summary>
        private void AudioManager_onMicAdded(string deviceId, string deviceName)
        {
            if (IsDisposedOrDisposing())
            {
                return;
            }

            string deviceNameFetched = string.Empty;
            if (GetAudioMicDeviceName(deviceId, out deviceNameFetched))
            {
                _dorriVoLocalMicrophoneListener.OnLocalMicrophoneAdded(new AgoraLocalMicrophone(deviceId, deviceNameFetched));
            }
            else
            {
                Logger.Instance.LogWarningMessage(_entityIdentification,
                   $"Device name not found : {deviceId}, name: {deviceName}",nameof(AudioManager_onMicAdded));
            }
        }

        #endregion Agora Audio/Speaker/Camera Settings

        /// <summary>
        /// Logs a warning for any non-OK code and returns whether the call succeeded.
        /// </summary>
        private bool CheckAndPrintError(ERROR_CODE_TYPE retErr, string func)
        {
            if (retErr != ERROR_CODE_TYPE.ERROR_OK)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, $"{func} Failed: {retErr}", nameof(CheckAndPrintError));

                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the share-aware encoding only when the low-quality config enables optimisation
        /// on screen sharing; otherwise nothing changes.
        /// </summary>
        public void UpdateVideoEncoderConfiguration(bool isScreenShare)
        {
            AgoraBandwidthConfig agoraBandwidthConfig = BaseGlobalVariables.Instance.AppConfig?.agoraBandwidthConfig;
            // Both the low-quality section and its optimisation switch must be present.
            if (agoraBandwidthConfig?.lowQualityVideo != null && agoraBandwidthConfig.lowQualityVideo.isOptimizeOnScreenSharingEnabled)
            {
                SetVideoEncoderConfiguration(isScreenShare);
            }
        }

        #region Vidyo interface for backward compatibility with Vidyo
        /// <summary>
        /// True from the start of a local share until Cleanup clears the share data.
        /// </summary>
        public bool IsLocalScreenShareOn()
        {
            return _currentScreenShareData != null;
        }

        /// <summary>
        /// Reports role support while the instance is live.
        /// </summary>
        public bool IsClientProfileSupported()
        {
            if (IsDisposedOrDisposing())
            {
                return false;
            }

            return true;
        }

        #endregion Vidyo interface for backward compatibility with Vidyo

        #region Agora Handling AudioDevice State changes
        /// <summary>
        /// The device info is looked up before dispatch. An unknown id yields the default struct,
        /// with a null name. IDLE is treated as added, ACTIVE as switched, and DISABLED or
        /// UNPLUGGED as removed.
        /// </summary>
        private void HandleAudioStateChanged(string deviceId, int deviceType, int deviceState)
        {
            DeviceInfo info = default;
            // Only playback and recording device types are looked up; any other type keeps the
            // default struct.
            if (deviceType == (int)MEDIA_DEVICE_TYPE.AUDIO_PLAYBACK_DEVICE)
            {
                info = _audioPlaybackDeviceManager.EnumeratePlaybackDevices().FirstOrDefault(x => x.deviceId == deviceId);
            }
            if (deviceType == (int)MEDIA_DEVICE_TYPE.AUDIO_RECORDING_DEVICE)
            {
                info = _audioRecordingDeviceManager.EnumerateRecordingDevices().FirstOrDefault(x => x.deviceId == deviceId);
            }

            switch (deviceState)
            {
                case (int)MEDIA_DEVICE_STATE_TYPE.MEDIA_DEVICE_STATE_IDLE:
                    HandleAudioDeviceAdded(deviceId, deviceType, info);
                    break;
                case (int)MEDIA_DEVICE_STATE_TYPE.MEDIA_DEVICE_STATE_ACTIVE:
                    HandleAudioDeviceSwitched(deviceType, info);
                    break;
                case (int)MEDIA_DEVICE_STATE_TYPE.MEDIA_DEVICE_STATE_DISABLED:
                case (int)MEDIA_DEVICE_STATE_TYPE.MEDIA_DEVICE_STATE_UNPLUGGED:
                    HandleAudioDeviceRemoved(deviceId, deviceType, info);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Seeds the Agora microphone selection from the engine's current device only when none is
        /// set.
        /// </summary>
        public void UpdateMicrophoneDevices()
        {
            DeviceInfo info = _audioRecordingDeviceManager.GetRecordingDeviceInfo();
            if (DeviceManager.GetAgoraInstance(this).SelectedMicroPhone == null)
                DeviceManager.GetAgoraInstance(this).SelectedMicroPhone = new LocalMicrophoneModel(new AgoraLocalMicrophone(info.deviceId, info.deviceName));
        }

        /// <summary>
        /// Seeds the Agora speaker selection from the engine's current device only when none is
        /// set.
        /// </summary>
        public void UpdateSpeakerDevices()
        {
            DeviceInfo info = _audioPlaybackDeviceManager.GetPlaybackDeviceInfo();
            if (DeviceManager.GetAgoraInstance(this).SelectedSpeaker == null)
                DeviceManager.GetAgoraInstance(this).SelectedSpeaker = new LocalSpeakerModel(new AgoraLocalSpeaker(info.deviceId, info.deviceName));
        }

        /// <summary>
        /// Routes an added device to the speaker or microphone handler by type; other types are
        /// ignored.
        /// </summary>
        private void HandleAudioDeviceAdded(string deviceId, int deviceType, DeviceInfo device)
        {
            {
                if (deviceType == (int)MEDIA_DEVICE_TYPE.AUDIO_PLAYBACK_DEVICE)
                    AudioManager_onSpeakerAdded(deviceId, device.deviceName);
                if (deviceType == (int)MEDIA_DEVICE_TYPE.AUDIO_RECORDING_DEVICE)
                    AudioManager_onMicAdded(deviceId, device.deviceName);
            }
        }

        /// <summary>
        /// Routes a removed device to the speaker or microphone handler by type; other types are
        /// ignored.
        /// </summary>
        private void HandleAudioDeviceRemoved(string deviceId, int deviceType, DeviceInfo device)
        {
            if (deviceType == (int)MEDIA_DEVICE_TYPE.AUDIO_PLAYBACK_DEVICE)
                AudioManager_onSpeakerRemoved(deviceId, device.deviceName);
            if (deviceType == (int)MEDIA_DEVICE_TYPE.AUDIO_RECORDING_DEVICE)
                AudioManager_onMicRemoved(deviceId, device.deviceName);
        }

        /// <summary>
        /// A speaker switch is announced at once. A microphone switch is announced after 3 s, so
        /// the engine can report the new device's name. A new timer is created for each switch.
        /// </summary>
        private void HandleAudioDeviceSwitched(int deviceType, DeviceInfo device)
        {
            // A speaker switch also stops any pending microphone announcement, so only the speaker
            // is announced.
            if (deviceType == (int)MEDIA_DEVICE_TYPE.AUDIO_PLAYBACK_DEVICE)
            {
                DeviceManager.GetAgoraInstance(this).SelectedSpeaker = new LocalSpeakerModel(
                                new AgoraLocalSpeaker(device.deviceId, device.deviceName));
                // The device name is shortened by the shared name helper before it is shown.
                OnAudioDeviceSwitched?.Invoke(CommonUtility.GetDeviceName(device.deviceName));
                _deviceTimer?.Stop();
            }
            if (deviceType == (int)MEDIA_DEVICE_TYPE.AUDIO_RECORDING_DEVICE)
            {
                DeviceManager.GetAgoraInstance(this).SelectedMicroPhone = new LocalMicrophoneModel(new AgoraLocalMicrophone(
                                device.deviceId, device.deviceName));
                // The old timer is stopped and disposed first, so a quick second switch restarts
                // the 3 s wait.
                _deviceTimer?.Stop();
                _deviceTimer?.Dispose();
                _deviceTimer = new System.Windows.Forms.Timer() { Interval = 3000 };
                _deviceTimer.Tick += OnDeviceTimerTick;
                _deviceTimer.Start();
            }
        }

        /// <summary>
        /// Sets the system mute of the playback or recording device; any other type leaves err OK
        /// and does nothing.
        /// </summary>
        public void SetSelectedAudioDeviceMute(int deviceType, bool mute)
        {
            ERROR_CODE_TYPE err = ERROR_CODE_TYPE.ERROR_OK;
            // Each type has its own engine manager.
            if (deviceType == (int)MEDIA_DEVICE_TYPE.AUDIO_PLAYBACK_DEVICE)
                err = (ERROR_CODE_TYPE)_audioPlaybackDeviceManager.SetPlaybackDeviceMute(mute);
            if (deviceType == (int)MEDIA_DEVICE_TYPE.AUDIO_RECORDING_DEVICE)
                err = (ERROR_CODE_TYPE)_audioRecordingDeviceManager.SetRecordingDeviceMute(mute);

            CheckAndPrintError(err, $"{nameof(SetSelectedAudioDeviceMute)} for {(MEDIA_DEVICE_TYPE)deviceType}");
        }

        /// <summary>
        /// Selections missing at connect are filled from the engine's current devices into the
        /// generic DeviceManager.
        /// </summary>
        private void HandleDevicesOnConnectorConnected()
        {
            // These checks read this class's stored selections, not the DeviceManager ones.
            if (_selectedLocalSpeaker == null)
            {
                DeviceInfo info = _audioPlaybackDeviceManager.GetPlaybackDeviceInfo();
                DeviceManager.GetInstance().SelectedSpeaker = new LocalSpeakerModel(
                                           new AgoraLocalSpeaker(info.deviceId, info.deviceName));
            }
            if (_selectedLocalMicrophone == null)
            {
                DeviceInfo info = _audioRecordingDeviceManager.GetRecordingDeviceInfo();
                DeviceManager.GetInstance().SelectedMicroPhone = new LocalMicrophoneModel(
                                           new AgoraLocalMicrophone(info.deviceId, info.deviceName));
            }

            // Runs after the fill-in, since it reads both stored selections.
            NotifyAudioDeviceSwitch();

            // The playback mute is read from the engine after joining.
            bool isSpeakerMuted = _audioPlaybackDeviceManager.GetPlaybackDeviceMute();
            Logger.Instance.Info(_entityIdentification,
                $"Selected devices on call join: Speaker {_selectedLocalSpeaker?.DisplayName}, speakerMuted: {isSpeakerMuted}" +
                $", Microphone: {_selectedLocalMicrophone?.DisplayName}", true, nameof(HandleDevicesOnConnectorConnected));

            // The event fires only when the device is muted.
            if (isSpeakerMuted)
            {
                OnSelectedSpeakerMuted?.Invoke(isSpeakerMuted);
            }
        }

        /// <summary>
        /// Starts or stops a device test; other device types leave err OK, so nothing is logged.
        /// </summary>
        public void StartOrStopAudioDeviceTest(int deviceType, bool enable, string audioFilePath = "")
        {
            ERROR_CODE_TYPE err = ERROR_CODE_TYPE.ERROR_OK;
            // A playback test plays the given file; stopping needs no path.
            if (deviceType == (int)MEDIA_DEVICE_TYPE.AUDIO_PLAYBACK_DEVICE)
                err = (ERROR_CODE_TYPE)(enable ? _audioPlaybackDeviceManager.StartPlaybackDeviceTest(audioFilePath) :
                                                 _audioPlaybackDeviceManager.StopPlaybackDeviceTest());
            else if (deviceType == (int)MEDIA_DEVICE_TYPE.AUDIO_RECORDING_DEVICE)
                err = (ERROR_CODE_TYPE)(enable ? _audioRecordingDeviceManager.StartRecordingDeviceTest(200) :
                                                 _audioRecordingDeviceManager.StopRecordingDeviceTest());
            // Logged with the device type and the direction.
            CheckAndPrintError(err, $"AudioDeviceTest for {(MEDIA_DEVICE_TYPE)deviceType} {(enable ? "Started" : "Stopped")}");
        }
        #endregion Agora Handling AudioDevice State changes

        /// <summary>
        /// Announces the microphone switch after the 3 s delay and then stops the timer.
        /// </summary>
        private void OnDeviceTimerTick(object sender, EventArgs e)
        {
            // Reads the engine's current recording device at tick time, not the one reported at
            // switch time.
            string deviceName = _audioRecordingDeviceManager.GetRecordingDeviceInfo().deviceName;
            OnAudioDeviceSwitched?.Invoke(CommonUtility.GetDeviceName(deviceName));
            _deviceTimer?.Stop();
        }

        /// <summary>
        /// At most one switch is announced, with the speaker taking priority. The stored ids are
        /// updated afterwards, so the same change is not announced twice. This expects both
        /// selections to be set by HandleDevicesOnConnectorConnected.
        /// </summary>
        private void NotifyAudioDeviceSwitch()
        {
            // Example: joining with speaker id A stored and the engine on B announces B's name and
            // stores B; a microphone change at the same moment is stored but not announced.
            if (BaseGlobalVariables.Instance.SelectedSpeakerId != _selectedLocalSpeaker.Id)
            {
                OnAudioDeviceSwitched?.Invoke(CommonUtility.GetDeviceName(_selectedLocalSpeaker.DisplayName));
            }
            else if (BaseGlobalVariables.Instance.SelectedMicrophoneId != _selectedLocalMicrophone.Id)
            {
                OnAudioDeviceSwitched?.Invoke(CommonUtility.GetDeviceName(_selectedLocalMicrophone.DisplayName));
            }
            // Both ids are stored whether or not anything was announced.
            BaseGlobalVariables.Instance.SelectedSpeakerId = _selectedLocalSpeaker.Id;
            BaseGlobalVariables.Instance.SelectedMicrophoneId = _selectedLocalMicrophone.Id;
        }
    }
}
