/*
 * Wraps a screen monitor's id, name and image string, all fixed at construction, behind
 * IDorriVoLocalMonitor so listener code can list it without touching engine types.
 */
using DorriVo.MediaEngine.Interfaces;

namespace DorriVo.MediaEngine.Conference
{
    internal class AgoraLocalMonitor : IDorriVoLocalMonitor
    {
        private readonly string _id;
        private readonly string _name;
        /// <summary>
        /// Holds the constructor's image argument; GetImage returns it unchanged.
        /// </summary>
        private readonly string _icon;
        public AgoraLocalMonitor(string id, string name, string image)
        {
            _id = id;
            _name = name;
            _icon = image;
        }

        public string GetId()
        {
            return _id;
        }

        public string GetImage()
        {
            return _icon;
        }

        /// <summary>
        /// Get a non-blocking snapshot image of the window.
        /// NOT CURRENTLY IMPLEMENTED 
        /// </summary>
        /// <param name="maxWidth"></param>
        /// <param name="maxHeight"></param>
        public void GetMonitorPreview(ulong maxWidth, ulong maxHeight)
        {
        }

        public string GetName()
        {
            return _name;
        }

        /// <summary>
        /// No engine object backs this monitor, so callers always receive null.
        /// </summary>
        public object GetNativeObject()
        {
            return null;
        }
    }
}
