/*
 * Declares join, leave, rejoin, share-start and share-state callbacks for an Agora event receiver;
 * share-state changes carry an integer error code.
 */
namespace DorriVo.Common.InterProcess
{
    public interface IAgoraEventReceiver
    {
        void OnJoinChannelSuccessEvent();
        void OnLeaveChannelSuccessEvent();
        void OnScreenShareStartSuccessEvent();
        void OnJoinChannelFailureEvent();
        void OnReJoinChannelSuccessEvent();
        void OnScreenShareStateChangedEvent(int errorType);
    }
}
