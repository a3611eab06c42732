/*
 * Kinds of change that trigger a custom layout update, covering cameras, participants, hands,
 * reactions, sharing and layout settings, numbered from 0 in declaration order.
 */
namespace DorriVo.Entities.Enums
{
    public enum CustomLayoutUpdateType
    {
        CameraAdded,

        CameraRemoved,

        ParticipantJoined,

        ParticipantLeft,

        MicrophoneStateUpdated,

        HandRaised,

        LowerAllHands,

        LoudestParticipantChanged,

        ParticipantPinClicked,

        ManualAudioOnlyModeChanged,

        ReRender,

        ParticipantNameUpdate,

        MaxTilePerPageChanged,

        RightSideWindowsChanged,

        ReactionSent,

        /// <summary>
        /// None sits mid-list at value 15, so default(CustomLayoutUpdateType) is CameraAdded, not
        /// None.
        /// </summary>
        None,

        UnmutedParticipants,

        PARTICIPANT_MOVED,

        SelfPreviewChanged,

        RecordingControls,

        UpdateParticipants,

        LayoutReset,

        PresentationListClear,

        SharingStart,

        stopwhiteboardshare,

        ShareWindowSpacingUpdate
    }
}
