/*
 * Participant trust levels: local 0, federated 1, anonymous 2.
 */
namespace DorriVo.Entities.Enums
{
    public enum TaltalixParticipantTrust
    {
        TaltalixParticipanttrustLocal = 0,
        TaltalixParticipanttrustFederated,
        TaltalixParticipanttrustAnonymous
    }
}
