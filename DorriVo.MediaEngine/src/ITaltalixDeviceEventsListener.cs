/*
 * Receives local device list changes as Connector.Model camera, speaker and microphone models,
 * with add, remove and set-selected calls for each kind. Unlike the IDorriVoLocal*Listener
 * interfaces, it takes models rather than engine device wrappers.
 */
using Connector.Model;

namespace DorriVo.MediaEngine
{
    public interface ITaltalixDeviceEventsListener
    {
        void AddLocalCamera(LocalCameraModel camera);
        void RemoveLocalCamera(LocalCameraModel camera);
        void SetVidyoSelectedLocalCamera(LocalCameraModel camera);
        void AddLocalSpeaker(LocalSpeakerModel speaker);
        void RemoveLocalSpeaker(LocalSpeakerModel speaker);
        void SetVidyoSelectedLocalSpeaker(LocalSpeakerModel speaker);
        void RemoveLocalMicrophone(LocalMicrophoneModel mic);
        void AddLocalMicrophone(LocalMicrophoneModel mic);
        void SetVidyoSelectedLocalMicrophone(LocalMicrophoneModel mic);
    }
}
