/*
 * Connector lifecycle states numbered from 0, running from idle and ready through connecting and
 * enabling media to connected, then disconnecting, disabling and dead.
 */
namespace DorriVo.Entities.Enums
{
    public enum TaltalixConnectorState
    {
        TaltalixConnectorstateIdle = 0,
        TaltalixConnectorstateReady,
        TaltalixConnectorstateEstablishingConnection,
        TaltalixConnectorstateFindingResource,
        TaltalixConnectorstateConnectingToResource,
        TaltalixConnectorstateEnablingMedia,
        TaltalixConnectorstateConnected,
        TaltalixConnectorstateDisconnecting,
        TaltalixConnectorstateDisabling,
        TaltalixConnectorstateDead,
        /// <summary>
        /// Follows Dead, so its value is 10; a default-initialised value is Idle, not this member.
        /// </summary>
        CONNECTOR_NOT_INITIALISED
    }
}
