using GalaSoft.MvvmLight;
using DorriVo.MediaEngine.Interfaces;

namespace Connector.Model
{
    /// <summary>
    /// A local camera as the device lists and the UI see it. Id and name come from the engine's
    /// camera, which may be null for a cleared selection.
    /// </summary>
    public class LocalCameraModel : ObservableObject
    {
        public LocalCameraModel(IDorriVoLocalCamera localCamera)
        {
            Object = localCamera;
        }

        public IDorriVoLocalCamera Object { get; }

        public string Id => Object?.GetId();

        public string DisplayName => Object?.GetName();

        /// <summary>True when the model holds an engine camera that can send video.</summary>
        public bool CanStreamVideo => Object != null;

        public void SetPreviewLabel(string preview)
        {
            Object?.SetPreviewLabel(preview);
        }
    }
}
