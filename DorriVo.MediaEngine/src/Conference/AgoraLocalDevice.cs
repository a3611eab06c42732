namespace DorriVo.MediaEngine.Conference
{
    /// <summary>
    /// A fixed snapshot of a device's id and name as the engine lists it, with no native engine
    /// object behind it; the engine selects devices by id.
    /// </summary>
    internal abstract class AgoraLocalDevice
    {
        private readonly string _id;
        private readonly string _name;

        protected AgoraLocalDevice(string id, string name)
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
    }
}
