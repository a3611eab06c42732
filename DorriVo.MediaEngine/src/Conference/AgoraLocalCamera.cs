using DorriVo.MediaEngine.Interfaces;

namespace DorriVo.MediaEngine.Conference
{
    /// <summary>
    /// A camera as the engine lists it.
    /// </summary>
    internal class AgoraLocalCamera : AgoraLocalDevice, IDorriVoLocalCamera
    {
        public AgoraLocalCamera(string id, string name) : base(id, name)
        {
        }

        /// <summary>
        /// The engine draws no label on its preview, so there is nothing to set.
        /// </summary>
        public void SetPreviewLabel(string preview)
        {
        }
    }
}
