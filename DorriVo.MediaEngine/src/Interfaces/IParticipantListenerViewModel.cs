/*
 * View model side of participant events, taking the same participant interface as
 * IDorriVoParticipantListener, plus list updates and a join or leave chime.
 */
using DorriVo.MediaEngine.Conference;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorriVo.MediaEngine.Interfaces
{
    public interface IParticipantListenerViewModel
    {
        void OnParticipantJoined(IDorriVoParticipant participant);
        void UpdateTaltalixParticipantListAsync(IDorriVoParticipant participant);

        Task PlayChimeMethod(bool join = true);

        /// <summary>
        /// Adds roomSwitch to the listener's flags; roomSwitch and movedToAudience default to false
        /// and participantLeft to true.
        /// </summary>
        Task ParticipantLeft(IDorriVoParticipant participant, bool roomSwitch = false, bool movedToAudience = false, bool participantLeft = true);

        void OnLoudestParticipantChanged(IDorriVoParticipant participant, bool audioOnly);

        void OnDynamicParticipantChanged(List<IDorriVoParticipant> participants);
    }
}
