/*
 * Wraps a shareable application window as an id, a name and its owning process id, all set once in
 * the constructor and read back through the IDorriVoLocalWindow getters.
 */
using DorriVo.MediaEngine.Interfaces;
namespace DorriVo.MediaEngine.Conference
{
    internal class AgoraLocalWindow : IDorriVoLocalWindow
    {
        private readonly string _id;
        private readonly string _name;
        private readonly uint _processId;
        public AgoraLocalWindow(string id, string name, uint processId)
        {
            _id = id;
            _name = name;
            _processId = processId;
        }

        public string GetId()
        {
            return _id;
        }
        /// <summary>
        /// No image is stored for a window, so this always returns an empty string, never null.
        /// </summary>
        public string GetImage()
        {
            return "";
        }
        /// <summary>
        ///  NOT CURRENTLY IMPLEMENTED
        /// </summary>
        /// <param name="maxWidth"></param>
        /// <param name="maxHeight"></param>
        public void GetIconPreview(ulong maxWidth, ulong maxHeight)
        {
        }

        public string GetName()
        {
            return _name;
        }
        /// <summary>
        /// No engine object backs this window, so callers always receive null.
        /// </summary>
        public object GetNativeObject()
        {
            return null;
        }

        /// <summary>
        /// Returns the process id passed in at construction, unchanged.
        /// </summary>
        public uint GetProcessId()
        {
            return _processId;
        }
    }
}
