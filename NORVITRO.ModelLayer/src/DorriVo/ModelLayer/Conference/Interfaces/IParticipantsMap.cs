/*
 * Declares a keyed store of call participants, with string keys such as a participant URI or user
 * id and DorriVoGetParticipant values. It covers bulk and single inserts, removal, status,
 * hand-raise and reaction updates, lookups and several counts. GetParticipants and GetFilteredList
 * expose the store as a Dictionary.
 */
namespace DorriVo.ModelLayer.Conference.Interfaces
{
    using DorriVo.Entities.Ui;
    using System.Collections.Generic;


    public interface IParticipantsMap
    {
        /// <summary>
        /// participantURI defaults to null, so RemoveAll can be called with no argument.
        /// </summary>
        void RemoveAll(string participantURI = null);

        void AddParticipant(List<DorriVoGetParticipant> participants);

        void AddRange(IEnumerable<DorriVoGetParticipant> participants);

        /// <summary>
        /// ContainsKey
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        bool ContainsKey(string uri);

        /// <summary>
        /// Count and DistinctCount are two separate counts, and both return int.
        /// </summary>
        int Count();

        int DistinctCount();

        /// <summary>
        /// Insert
        /// </summary>
        /// <param name="participantURI"></param>
        void Insert(string participantURI);

        /// <summary>
        /// Reset
        /// </summary>
        void Reset();

        /// <summary>
        /// Clear
        /// </summary>
        void Clear();

        void UpdateStatus(string action, string participantURI, bool status);

        /// <summary>
        /// Both filters default to null, so the call can be made with no arguments.
        /// </summary>
        bool Any(string action = null, string param = null);
        DorriVoGetParticipant Get(string participantURI);

        void Add(DorriVoGetParticipant participant);

        bool IsHost(string participantURI);

        /// <summary>
        /// Remove
        /// </summary>
        /// <param name="participantURI"></param>
        void Remove(string participantURI);

        /// <summary>
        /// GetLegacy
        /// </summary>
        /// <param name="isClientProfileSupported"></param>
        /// <returns></returns>
        IEnumerable<KeyValuePair<string, DorriVoGetParticipant>> GetLegacy(bool isClientProfileSupported);
        /// <summary>
        /// HandRaiseCount, SetParticipantHandRaise and ResetHandRaisedParticipants together read,
        /// set and clear hand-raise state keyed by participant id.
        /// </summary>
        int HandRaiseCount();
        Dictionary<string, DorriVoGetParticipant> GetParticipants();
        /// <summary>
        /// Returns a KeyValuePair, which is a struct, so the result itself can never be null.
        /// </summary>
        KeyValuePair<string, DorriVoGetParticipant> FetchParticipant(string userId);
        void UpdateParticipant(DorriVoGetParticipant participant);
        /// <summary>
        /// Creates the map; HasParticipantsMap reports whether that has happened yet.
        /// </summary>
        void InitializeMap();
        int FetchParticipantCount(string userId);
        bool HasParticipantsMap();
        int ParticipantsCount();
        KeyValuePair<string, DorriVoGetParticipant> GetParticipantByJoinTime(string userId);

        int SpeakersCount();

        /// <summary>
        /// Takes an int count and returns a Dictionary with the same key and value types as
        /// GetParticipants.
        /// </summary>
        Dictionary<string, DorriVoGetParticipant> GetFilteredList(int participantsListCount);

        KeyValuePair<string, DorriVoGetParticipant> GetSharingScreen();

        bool IsCoHost(string participantURI);

        bool IsRemoteParticipantUnmuted();

        void ResetHandRaisedParticipants();

        void SetParticipantHandRaise(string id, bool raised);

        /// <summary>
        /// The reaction is one value of the Entities.Enums.Reactions enum, set per participant id.
        /// </summary>
        void SetParticipantReaction(string id, Entities.Enums.Reactions reaction);

        int TotalParticipantInCall();

    }
}
