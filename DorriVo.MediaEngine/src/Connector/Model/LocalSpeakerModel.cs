using GalaSoft.MvvmLight;
using DorriVo.MediaEngine.Interfaces;

namespace Connector.Model
{
    /// <summary>
    /// A local speaker as the device lists and the UI see it.
    /// </summary>
    public class LocalSpeakerModel : ObservableObject
    {
        private bool _isSelected;

        public LocalSpeakerModel(IDorriVoLocalSpeaker localSpeaker)
        {
            Object = localSpeaker;
        }

        public IDorriVoLocalSpeaker Object { get; }

        public string Id => Object?.GetId();

        public string DisplayName => Object?.GetName();

        /// <summary>True for the one selected speaker.</summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => Set(ref _isSelected, value);
        }
    }
}
