using DorriVo.MediaEngine.Interfaces;

namespace DorriVo.MediaEngine.Conference
{
    /// <summary>
    /// A fixed snapshot of a speaker's id and name as the engine lists it. Playback volume is set
    /// on the engine as a whole (AgoraConnectorWrapper.SetSpeakerVolume), not per device.
    /// </summary>
    internal class AgoraLocalSpeaker : IDorriVoLocalSpeaker
    {
        private readonly string _id;
        private readonly string _name;

        public AgoraLocalSpeaker(string id, string name)
        {
            _id = id;
            _name = name;
        }

        public string GetId()
        {
            return _id;
        }

        public string GetName()
        {
            return _name;
        }

        public object GetNativeObject()
        {
            return null;
        }

        public void SetVolume(uint volumePercent)
        {
        }
    }
}
