/*
 * Represents a remote participant's microphone by its numeric id, and returns that id as decimal
 * text for both its id and its name.
 */
using DorriVo.Common;

namespace DorriVo.MediaEngine.Conference.Agora
{
    public class AgoraRemoteMicrophone : IDorriVoRemoteMicrophone
    {
        private readonly uint _id;

        public AgoraRemoteMicrophone(uint id)
        {
            _id = id;
        }
        public string GetId()
        {
            return _id.ToString();
        }

        public string GetName()
        {
            return _id.ToString();
        }
    }
}
