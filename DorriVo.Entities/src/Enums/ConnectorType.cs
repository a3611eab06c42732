/*
 * Three connector kinds, numbered 0 to 2 in declaration order.
 */
namespace DorriVo.Entities.Enums
{
    public enum ConnectorType
    {
        AgoraConnector,
        native,
        Airtel
    }
}
