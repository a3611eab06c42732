/*
 * Host and participant control actions in a meeting, such as mute states, locks, disconnects,
 * recording, video mute and breakout locks. There are 36 members numbered 0 to 35 in declaration
 * order, so inserting one mid-list shifts every later value.
 */
namespace DorriVo.Entities.Enums
{
    public enum PortalActions
    {
        HardMuteAllEnabled,
        HardMuteAllDisabled,
        SoftAllEnabled,
        SoftAllDisabled,
        Locked,
        Unlocked,
        DisonnectAll,
        StartedRecording,
        StoppedRecording,
        AudioMuted,
        AudioUnMuted,
        VideoMuted,
        VideoUnmuted,
        Disonnect,
        SoftMuteEnabled,
        SoftMuteDisabled,
        HardMuteDisabled,
        HardMuteEnabled,
        VideoHardMuteDisabled,
        VideoHardMuteEnabled,
        VideoHardMuteAllEnabled,
        VideoHardMuteAllDisabled,
        RemoveParticipant,
        AttendeeBreakoutLocked,
        AttendeeBreakoutUnlocked,
        /// <summary>
        /// From here the list adds command-style names beside the past-tense states above, e.g.
        /// AudioMute 25 beside AudioMuted 9; each is a separate value.
        /// </summary>
        AudioMute,
        AudioMuteHardMute,
        AudioUnMute,
        AudioUnMuteHardMute,
        /// <summary>
        /// Disconnect (29) and Disonnect (13) are distinct members with different values.
        /// </summary>
        Disconnect,
        DisconnectAll,
        StartRec,
        StopRec,
        VideoMuteAll,
        VideoUnMuteAll,
        /// <summary>
        /// VideoUnMuted (35) and VideoUnmuted (12) differ only in letter case; C# treats them as
        /// separate members.
        /// </summary>
        VideoUnMuted
    }
}
