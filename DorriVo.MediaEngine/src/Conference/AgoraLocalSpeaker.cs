using DorriVo.MediaEngine.Interfaces;

namespace DorriVo.MediaEngine.Conference
{
    /// <summary>
    /// A fixed snapshot of a speaker's id and name as the engine lists it. Playback volume is set
    /// on the engine as a whole (AgoraConnectorWrapper.SetSpeakerVolume), not per device.
    /// </summary>
    internal class AgoraLocalSpeaker : AgoraLocalDevice, IDorriVoLocalSpeaker
    {
        public AgoraLocalSpeaker(string id, string name) : base(id, name)
        {
        }

        public void SetVolume(uint volumePercent)
        {
        }
    }
}
