/*
 * Queries and callbacks that an Agora conference component needs from its host. They cover
 * screen-share participant checks by uint id, device-name lookups by id with the name in an out
 * parameter, encoder reconfiguration, and local share state and stop.
 */
namespace DorriVo.MediaEngine.Conference.Agora
{
    public interface IAgoraValidator
    {
        bool IsLocalScreenShareParticipant(uint userId);

        bool IsRemoteScreenShareParticipant(uint userId);

        bool GetAudioSpeakerDeviceName(string deviceId, out string deviceName);

        bool GetAudioMicDeviceName(string deviceId, out string deviceName);

        bool GetVideoDeviceName(string deviceId, out string deviceName);

        void OnLocalCameraCaptureStarted();

        void UpdateVideoEncoderConfiguration(bool isScreenShare);

        bool IsLocalScreenShareOn();

        void PostLocalStopShare();
    }
}
