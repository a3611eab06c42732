/*
 * Contract for the conference media connector that view models drive. It connects to and
 * disconnects from rooms and selects and previews local cameras, microphones, speakers, windows
 * and monitors. It places local and remote streams into native window handles and controls
 * privacy, volume and virtual background. It also raises the connection and device events declared
 * below. It extends IDisposable, so its owner must dispose it. Local devices are passed as
 * Connector.Model models, and remote streams as the engine's participant, camera and window-share
 * interfaces.
 */
using Connector.Model;
using System;
using System.Threading.Tasks;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.MediaEngine.Models;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Structs;
using DorriVo.Entities.Meetings;

namespace DorriVo.MediaEngine.Conference
{
    public interface ITaltalixCommonVideoWrapper: IDisposable
    {
        bool Initialized { get; }
        /// <summary>
        /// Settable directly as well as through SetMicrophonePrivacy; CameraPrivacy is read-only
        /// and changes through SetCameraPrivacyAsync.
        /// </summary>
        bool MicrophonePrivacy { get; set; }
        bool CameraPrivacy { get; }
        bool IsMicrophonePrivacyInitialised { get; }
        bool IsCameraPrivacyInitialised { get; }
        int SpeakerVolumeLevel { get; set; }
        int MicrophoneVolumeLevel { get; set; }

        bool IsVideoStreamDisabled { get; set; }

        /// <summary>
        /// call backs
        /// </summary>
        event TaltalixConnectorEvents.OnConnectorConnected onConnectorConnected;
        /// <summary>
        /// All events use delegate types declared in TaltalixConnectorEvents, so their signatures
        /// are defined there.
        /// </summary>
        event TaltalixConnectorEvents.OnConnectorInitialized onConnectorInitialized;
        event TaltalixConnectorEvents.OnConnectorInitializeTimeout onConnectorInitializeTimeout;
        event TaltalixConnectorEvents.OnConnectorDisconnected onConnectorDisconnected;
        event TaltalixConnectorEvents.OnConnectionStateChangedForSameUID OnStateChangedForSameUIDEvent;
        event TaltalixConnectorEvents.OnConnectionStateChangedForBroadCasters OnStateChangedForBroadCastersEvent;
        event TaltalixConnectorEvents.OnVideoDeviceError OnVideoDeviceError;
        event TaltalixConnectorEvents.OnAudioDeviceError OnAudioDeviceError;
        event TaltalixConnectorEvents.OnLastmileQualityTested OnLastmileQualityTested;
        event TaltalixConnectorEvents.OnLocalUserSpeaking OnLocalUserSpeaking;
        event TaltalixConnectorEvents.OnAudioDeviceSwitched OnAudioDeviceSwitched;
        event TaltalixConnectorEvents.OnSystemSpeakerMuteStatusChange OnSystemSpeakerMuteStatusChangeEvent;
        event TaltalixConnectorEvents.OnSystemMicMuteStatusChange OnSystemMicMuteStatusChangeEvent;
        event TaltalixConnectorEvents.OnSelectedSpeakerMuted OnSelectedSpeakerMuted;
        event TaltalixConnectorEvents.OnSpeakerDeviceTestIndication OnSpeakerDeviceTestIndication;
        event TaltalixConnectorEvents.OnMicDeviceTestIndication OnMicDeviceTestIndication;
        event TaltalixConnectorEvents.OnScreenShareReceived OnScreenShareReceived;

        /// <summary>
        /// Takes all room connection parameters in a single ConnectToRoomDto.
        /// </summary>
        void ConnectToRoom(ConnectToRoomDto connectToRoomDTO);
        void Disconnect();

        /// <summary>
        /// Views are identified by native window handles (IntPtr) throughout this interface;
        /// internalCall defaults to false.
        /// </summary>
        bool HideView(IntPtr viewId, bool internalCall = false);

        void ConnectorInitialize();

        /// <summary>
        /// Overloaded with ShowPreview(bool) below; this form takes a target handle, a pixel size
        /// and a camera.
        /// </summary>
        void ShowPreview(IntPtr handle, uint width, uint height, LocalCameraModel localCamera);

        void ShowLocalSettingsPreview(IntPtr handle, ViewResolution viewResolution, LocalCameraModel localCamera, bool muteVideo);

        /// <summary>
        /// Returns bool rather than a Task despite the Async suffix, as do the camera and speaker
        /// Select methods; only window and monitor sharing return Task&lt;bool&gt;.
        /// </summary>
        bool SelectLocalMicrophoneAsync(LocalMicrophoneModel localMicrophone);

        bool SelectLocalSpeakerAsync(LocalSpeakerModel localSpeaker);

        void SyncSelectedDevices();

        bool AssignViewToLocalCamera(IntPtr viewId, LocalCameraModel localCamera, bool displayCropped, bool allowZoom);

        /// <summary>
        /// prime defaults to false; position and resolution come as separate values.
        /// </summary>
        bool ShowViewAt(IntPtr viewId, ViewPosition viewPosition, ViewResolution viewResolution, bool prime = false);

        bool ShowViewLabel(IntPtr viewId, bool showLabel);

        bool ShowAudioMeters(IntPtr viewId, bool showMeters);

        bool SelectLocalCameraAsync(LocalCameraModel localCamera);

        void SetLocalCameraMaxConstraint(LocalCameraModel localCamera, int noOfUsers);

        bool IsMicrophoneDebugRecordingEnabled(LocalMicrophoneModel microphone);

        void EnableMicrophoneDebugRecording(LocalMicrophoneModel microphone, string dir);

        void UnregisterListenersAsync();

        void UpdateAudioProcessingInVidyo(bool audioProcessingDisabled);

        void DisableDebug();

        bool IsDeviceMuteRequired();

        /// <summary>
        /// hdShareOn is optional and defaults to false.
        /// </summary>
        bool SetMicrophonePrivacy(bool privacy, bool hdShareOn = false);

        void DisableMicrophoneDebugRecording(LocalMicrophoneModel microphone);

        void SetMicrophoneVolume(LocalMicrophoneModel microphone);

        void SetSpeakerVolume(LocalSpeakerModel speaker);

        /// <summary>
        /// Both screen-share selections are awaitable and take a ScreenShareDto alongside the
        /// chosen window or monitor.
        /// </summary>
        Task<bool> SelectLocalWindowShareAsync(LocalWindowModel localWindowShare, ScreenShareDto screenShareDTO);

        Task<bool> SelectLocalMonitorAsync(LocalMonitorModel localMonitor, ScreenShareDto agoraScreenShareDTO);

        TaltalixConnectorState GetState();

        void EventOnVidyoConnectionSuccess();

        void EventOnVidyoConnectionFailure(TaltalixConnectorFailReason reason);

        void EventOnVidyoDisconnected(TaltalixConnectorDisconnectReason reason);

        /// <summary>
        /// Remote streams are passed as engine interfaces: camera assignment takes
        /// DisplayAttributes and a prime flag, and window-share assignment takes separate crop and
        /// zoom flags.
        /// </summary>
        bool AssignViewToRemoteWindowShare(IntPtr viewId, IDorriVoRemoteWindowShare remoteWindowShare,
            bool displayCropped, bool allowZoom);
        bool AssignViewToRemoteCamera(IntPtr viewId, ITaltalixRemoteCamera remoteCamera,
            DisplayAttributes displayAttributes, bool prime);

        bool SendMessageToConnectedClient(string message, string type);

        string GetStatsJson();

        void RegisterEventHandlersAsync(IConferenceViewModel confViewModel, IntPtr panelHandle);

        bool ShowPreview(bool preview);

        void Cleanup();

        void UnSelectLocalDevicesAsync();

        void SetTiles();

        bool SetSpeakerPrivacy(bool privacy);

        bool SetCameraPrivacyAsync(bool privacy);

        void SetAdvancedOptions(bool bIgnoreInitCheck = false);

        bool InitScreenShare();

        /// <summary>
        /// Takes the user id as a string, while IAgoraValidator's same-named check takes a uint.
        /// </summary>
        bool IsRemoteScreenShareParticipant(string userId);

        bool MuteAllRemoteVideoStreams(bool mute);

        bool MuteRemoteVideoStream(string userId, bool mute);

        bool IsManualReconnectRequired();

        bool IsEndCallRequired();

        bool IsParticipantLeftSimulationRequired();

        void ParticipantLeft(IDorriVoParticipant participant);

        void RemoteWindowShareRemoved(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant);

        void ConnectorSwitch_Changed(ConnectorType prev, ConnectorType selected);

        void SetCurrentLayout(LayoutType layoutType);
        void SetWhiteboardStatus(bool bOn);

        /// <summary>
        /// Returns the provider of per-user and Agora RTC statistics plus network quality events.
        /// </summary>
        ITaltalixCallStatsObjectProvider GetCallStatsProvider();
        bool IsClientProfileSupported();
        void SetClientProfileType(TaltalixClientRoleType taltalixClientRoleType);
        bool SwapStreamsBetweenViews(IntPtr oldViewId, IntPtr newViewId);
        void RefreshScreenShareItems();
        string GetParticipantType();
        bool SetBackgroundImage(string sourceFilePath);

        void SetBackgroundBlur();
        void DisableVirtualBackground();
        void PlayDtmfTone(LocalMicrophoneModel microphone, char dtmfChar, string selectedParticipantURI);
        void StartLastMileProbeTest();
        void StopLastMileProbeTest();

        bool EnableOrDisableComputerAudio(bool enable);
        void SetNoiseReduction();
        void UpdateMicrophoneDevices();
        void UpdateSpeakerDevices();

        /// <summary>
        /// deviceType is a plain int shared with StartOrStopAudioDeviceTest, whose audioFilePath
        /// argument is optional.
        /// </summary>
        void SetSelectedAudioDeviceMute(int deviceType, bool mute);

        void StartOrStopAudioDeviceTest(int deviceType, bool enable, string audioFilePath = "");

        /// <summary>
        /// The only member returning a non-generic Task, so callers can await completion without a
        /// result.
        /// </summary>
        Task UpdateScreenCaptureParameters();
    }
}
