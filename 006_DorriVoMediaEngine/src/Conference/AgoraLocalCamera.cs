using DorriVo.MediaEngine.Interfaces;

namespace DorriVo.MediaEngine.Conference
{
    /// <summary>
    /// A fixed snapshot of a camera's id and name as the engine lists it, with no native engine
    /// object behind it; the engine selects cameras by id.
    /// </summary>
    internal class AgoraLocalCamera : IDorriVoLocalCamera
    {
        private readonly string _id;
        private readonly string _name;

        public AgoraLocalCamera(string id, string name)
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

        /// <summary>
        /// The engine draws no label on its preview, so there is nothing to set.
        /// </summary>
        public void SetPreviewLabel(string preview)
        {
        }
    }
}
