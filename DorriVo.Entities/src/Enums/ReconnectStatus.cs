/*
 * Reconnect progress stored as ushort: None 0, Reconnecting 1, Reconnected 2.
 */
namespace DorriVo.Entities.Enums
{
    public enum ReconnectStatus : ushort
    {
        None = 0,
        Reconnecting,
        Reconnected
    }
}
