/*
 * Callbacks the Agora event handler raises on the share window, plus notifications, such as share
 * timers, the window passes to its host controller.
 */
namespace ObreNex
{
    public interface IAgoraEventReceiver
    {
        void OnJoinChannelSuccessEvent();
        void OnLeaveChannelSuccessEvent();
        void OnScreenShareStartSuccessEvent();
        void OnJoinChannelFailureEvent();
        void OnScreenShareStateChangedEvent(int errorType);
        void NotifyShareScreen(bool isError);
        void ScreenShareReJoinSuccessNotification();
        void StartShareTimer();
        void StopShareTimer();
    }
}
