/*
 * Represents a remote participant's window share by its numeric id. Both the id and the name are
 * that id as decimal text, and no native object is exposed.
 */
using DorriVo.Common;

namespace DorriVo.MediaEngine.Conference.Agora
{
    public class AgoraRemoteWindowShare : IDorriVoRemoteWindowShare
    {
        private readonly uint _id;

        public AgoraRemoteWindowShare(uint id)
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

        public object GetNativeObject()
        {
            return null;
        }
    }
}
