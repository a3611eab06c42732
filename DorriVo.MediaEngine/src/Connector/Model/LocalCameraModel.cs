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
        private bool _canStreamVideo;

        public LocalCameraModel(IDorriVoLocalCamera localCamera)
        {
            Object = localCamera;
        }

        public IDorriVoLocalCamera Object { get; }

        public string Id => Object?.GetId();

        public string DisplayName => Object?.GetName();

        /// <summary>True for the one selected camera.</summary>
        public bool CanStreamVideo
        {
            get => _canStreamVideo;
            set => Set(ref _canStreamVideo, value);
        }

        public void SetPreviewLabel(string preview)
        {
            Object?.SetPreviewLabel(preview);
        }
    }
}
