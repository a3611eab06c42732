using DorriVo.Entities.Enums;

namespace DorriVo.MediaEngine.Conference
{
/// <summary>
/// interface which can hold different type of participants
/// </summary>
    public interface IDorriVoParticipant
    {
        /// <summary>
        /// Describes one conference member, local or remote, in the same form whatever the
        /// underlying SDK.
        /// </summary>
        TaltalixParticipantApplicationType GetApplicationType();
        string GetId();
        string GetName();
        TaltalixParticipantTrust GetTrust();
        /// <summary>
        /// Separate from GetId; for Agora participants the id comes from the numeric RTM user id.
        /// </summary>
        string GetUserId();
        bool IsLocal();

        /// <summary>
        /// Volume is unsigned, so it is never negative.
        /// </summary>
        uint GetUserVolume();
    }
}
