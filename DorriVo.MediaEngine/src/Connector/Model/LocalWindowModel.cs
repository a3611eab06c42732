using DorriVo.MediaEngine.Interfaces;

namespace Connector.Model
{
    /// <summary>
    /// An application window offered for sharing; the process id tells which application owns it.
    /// </summary>
    public class LocalWindowModel
    {
        public LocalWindowModel(IDorriVoLocalWindow localWindow)
        {
            Object = localWindow;
        }

        public IDorriVoLocalWindow Object { get; }

        public string Id => Object?.GetId();

        public string DisplayName => Object?.GetName();

        public uint ProcessId => Object?.GetProcessId() ?? 0;

        /// <summary>Set while the window is the one being shared.</summary>
        public bool IsSelected { get; set; }
    }
}
