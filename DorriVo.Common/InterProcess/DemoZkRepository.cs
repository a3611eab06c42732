using ServiceWire.ZeroKnowledge;

namespace DorriVo.Common.InterProcess
{
    /// <summary>
    /// Zero-knowledge credentials of the local wires: hosts check clients against this one
    /// user, and the client wires log in with it.
    /// </summary>
    public class DemoZkRepository : IZkRepository
    {
        internal const string UserName = "dorrivo";
        internal const string Password = "dorrivo-local-wire";
        private readonly ZkProtocol _protocol = new ZkProtocol();
        private ZkPasswordHash _hash;

        public ZkPasswordHash GetPasswordHashSet(string username)
        {
            if (username != UserName)
            {
                return null;
            }
            return _hash ?? (_hash = _protocol.HashCredentials(UserName, Password));
        }
    }
}
