/*
 * Kinds of element placed in a layout: participant tiles, paging buttons, labels, icons, overlays
 * and self view.
 */
namespace DorriVo.Entities.Enums
{
    public enum LayoutElementType
    {
        Participant,
        NextPageButton,
        PreviousPageButton,
        SpeakingLabel,
        OutCallProfile,
        TRANS_OVERLAY_VIEW,
        PARTICIPANT_SPEAKING_ICON,
        SELF_VIEW
    }
}
