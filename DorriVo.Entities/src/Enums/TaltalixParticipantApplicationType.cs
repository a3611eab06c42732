/*
 * Participant application kinds: none (0), recorder (1) and gateway (2).
 */
namespace DorriVo.Entities.Enums
{
    public enum TaltalixParticipantApplicationType
    {
        TaltalixParticipantAPPLICATIONTYPE_None = 0,
        TaltalixParticipantAPPLICATIONTYPE_Recorder,
        TaltalixParticipantAPPLICATIONTYPE_Gateway
    }
}
