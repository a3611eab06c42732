/*
 * Receives participant join and leave events, dynamic participant list changes and loudest-speaker
 * changes.
 */
using DorriVo.MediaEngine.Conference;
using System.Collections.Generic;

namespace DorriVo.MediaEngine.ListenerInterface
{
    public interface IDorriVoParticipantListener
    {
        void OnParticipantJoined(IDorriVoParticipant participant);

        /// <summary>
        /// movedToAudience defaults to false and participantLeft to true; the view model's
        /// ParticipantLeft mirrors both.
        /// </summary>
        void OnParticipantLeft(IDorriVoParticipant participant, bool movedToAudience = false, bool participantLeft = true);

        void OnDynamicParticipantChanged(List<IDorriVoParticipant> participants);

        void OnLoudestParticipantChanged(IDorriVoParticipant participant, bool audioOnly);
    }
}
