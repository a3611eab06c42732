/*
 * Receives chat messages; AgoraRtmEventHandler passes the sender participant and the raw-JSON
 * message here.
 */
using DorriVo.MediaEngine.Conference;

namespace DorriVo.MediaEngine.ListenerInterface
{

    public interface IDorriVoMessageListener
    {
        void OnChatMessageReceived(IDorriVoParticipant participant, IDorriVoChatMessage chatMessage);
    }
}
