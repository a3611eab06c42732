using DorriVo.MediaEngine.Conference;

namespace DorriVo.MediaEngine.Interfaces
{

    /// <summary>
    /// View model side of chat delivery; receives what IDorriVoMessageListener passes on.
    /// </summary>
    public interface IMessageListenerViewModel
    {
        void ChatMessageReceived(IDorriVoParticipant participant, IDorriVoChatMessage chatMessage);
    }
}
