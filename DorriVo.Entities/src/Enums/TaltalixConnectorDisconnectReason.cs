/*
 * Reasons a connector disconnected, numbered from 0 in declaration order, from a plain disconnect
 * through lost connections and timeouts to local, remote and general errors.
 */
namespace DorriVo.Entities.Enums
{
    public enum TaltalixConnectorDisconnectReason
    {
        TaltalixConnectordisconnectreasonDisconnected = 0,
        TaltalixConnectordisconnectreasonConnectionLost,
        TaltalixConnectordisconnectreasonConnectionTimeout,
        TaltalixConnectordisconnectreasonNoResponse,
        TaltalixConnectordisconnectreasonTerminated,
        TaltalixConnectordisconnectreasonMiscLocalError,
        TaltalixConnectordisconnectreasonMiscRemoteError,
        TaltalixConnectordisconnectreasonMiscError,
        /// <summary>
        /// None is last, at 8, so default(TaltalixConnectorDisconnectReason) is Disconnected, not
        /// None.
        /// </summary>
        TaltalixConnectordisconnectreasonNone
    }
}
