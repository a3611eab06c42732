/*
 * Represents a remote participant's camera by its numeric id. Both the id and the name are that id
 * as decimal text, and no native object is exposed.
 */
using DorriVo.Common;

namespace DorriVo.MediaEngine.Conference.Agora
{
    public class AgoraRemoteCamera : ITaltalixRemoteCamera
    {
        private readonly uint _id;

        public AgoraRemoteCamera(uint id)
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
