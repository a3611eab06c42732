/*
 * Declares the callback signatures the connector layer uses to report device, network, connection
 * and screen-share events to the application. The class holds no state; apart from these nested
 * delegate types it has only an empty constructor, so it serves purely as a container for them.
 */
using DorriVo.Entities.Enums;
using System.Threading.Tasks;

namespace DorriVo.MediaEngine.Conference
{
    public class TaltalixConnectorEvents
    {
        #region Delegate

        public delegate void OnLocalUserSpeaking();

        public delegate void OnScreenShareReceived(uint screenShareId, bool success);
        /// <summary>
        /// Unlike the other delegates, this one returns a Task, so whoever raises it can await the
        /// handler, and every subscriber must return a task rather than void.
        /// </summary>
        public delegate Task OnSystemMicMuteStatusChange(bool bMuted);

        public delegate void OnSystemSpeakerMuteStatusChange(bool bMuted);

        public delegate void OnSelectedSpeakerMuted(bool bMuted);

        /// <summary>
        /// Connection State Change event will be sent to the application via this Delegate while in Multi-Stream mode 
        /// E.g. Broadcaster Mode when a particiapnt with same UID joined inside the channel
        /// </summary>
        public delegate void OnConnectionStateChangedForBroadCasters();

        public delegate void OnMicrophonePrivacyChange(bool privacyEnabled);

        public delegate void OnConnectorConnected(bool microphonePrivacyEnabled);

        public delegate void OnConnectorInitialized();

        public delegate void OnConnectionStateChangedForSameUID();

        public delegate void OnConnectorDisconnected();

        public delegate void OnRTCReconnected();

        public delegate void OnConnectorInitializeTimeout();

        /// <summary>
        /// The quality arrives as a raw int, not mapped to NetworkQualityType like the two
        /// delegates below.
        /// </summary>
        public delegate void OnLastmileQualityTested(int quality);

        public delegate void OnNetworkQualityChange(NetworkQualityType networkQualityMode);

        public delegate void OnNetworkQualityDetected(NetworkQualityType networkQualityMode);
        public delegate void OnAudioDeviceError(int errorType);
        public delegate void OnAudioDeviceSwitched(string deviceName);
        public delegate void OnVideoDeviceError(int errorType);
        /// <summary>
        /// Device id, type and state arrive as a raw string and ints, with no enum mapping applied.
        /// </summary>
        public delegate void OnAudioStateChanged(string deviceId, int deviceType, int deviceState);

        public delegate void OnMicDeviceTestIndication(int volume);
        public delegate void OnSpeakerDeviceTestIndication(int volume);


        #endregion
        #region Constructor & destructor

        public TaltalixConnectorEvents()
        {
        }

        #endregion
    }
}
