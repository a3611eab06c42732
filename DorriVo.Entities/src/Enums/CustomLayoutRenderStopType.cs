/*
 * Reasons a custom layout render stops, from meeting end to share changes and timers.
 */
namespace DorriVo.Entities.Enums
{
    public enum CustomLayoutRenderStopType
    {
        MeetingEnd,
        ShareStarted,
        ReRender,
        ScreenShareStateChanged,
        MaxParticipantsChanged,
        OutsourcedTimer
    }
}
