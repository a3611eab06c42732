/*
 * Immutable message holding a reconnect status that is fixed at construction.
 */
using DorriVo.Entities.Enums;

namespace DorriVo.MediaEngine.Models
{
    public class Reconnect
    {
        public Reconnect(ReconnectStatus status)
        {
            Status = status;
        }

        public ReconnectStatus Status { get; }
    }
}
