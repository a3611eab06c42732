/*
 * Toast button actions, with None at 0: mic and camera permission answers, stop-recording choices,
 * and cancelling, leaving or ending a meeting.
 */
namespace DorriVo.Entities.Enums
{
    public enum ToastAction
    {
        None,
        MicAllow,
        MicLater,
        CameraAllow,
        CameraLater,
        CameraAccept,
        CameraDecline,
        AcceptStopRecording,
        DeclineStopRecording,
        CancelMeeting,
        LeaveMeeting,
        EndMeeting
    }
}
