/*
 * Wraps one ChatThreadDto, null until a caller assigns it.
 */
using DorriVo.Entities.DTOs.Chat;

namespace DorriVo.Entities.Messages
{
    public class SelectedChatThreadMessage
    {
        public ChatThreadDto SelectedChatThread { get; set; }
    }
}
