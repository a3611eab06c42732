using DorriVo.MediaEngine.Interfaces;

namespace Connector.Model
{
    /// <summary>
    /// A monitor offered for sharing, with its preview image.
    /// </summary>
    public class LocalMonitorModel
    {
        public LocalMonitorModel(IDorriVoLocalMonitor localMonitor)
        {
            Object = localMonitor;
        }

        public IDorriVoLocalMonitor Object { get; }

        public string Id => Object?.GetId();

        public string DisplayName => Object?.GetName();

        public string Image => Object?.GetImage();

        /// <summary>Set while the monitor is the one being shared.</summary>
        public bool IsSelected { get; set; }

        public void GetMonitorPreview(ulong maxWidth, ulong maxHeight)
        {
            Object?.GetMonitorPreview(maxWidth, maxHeight);
        }
    }
}
