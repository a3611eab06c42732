/*
 * Holds a conference's participants in a dictionary keyed by participant URI, and offers whole-map
 * replacement, single add and remove, lookups, counts and per-participant status changes over it.
 * Every member takes the one private lock before touching the map, so threads see it either before
 * or after a change, never mid-change. The map stays null until InitializeMap, Reset,
 * AddParticipant or AddRange assigns it, and most members dereference it unchecked, so one of
 * those must run first. Legacy participants are handled apart: RemoveAll keeps them, while
 * ParticipantsCount and GetFilteredList leave them out.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.ModelLayer.Conference.Interfaces;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorriVo.ModelLayer.Conference
{
    public class ParticipantsMapModel : IParticipantsMap
    {

        /// <summary>
        /// Null until first assigned; keys are each participant's participantUri, values are the
        /// stored participant objects themselves.
        /// </summary>
        private Dictionary<string, DorriVoGetParticipant> _participantsMap;
        public void AddParticipant(List<DorriVoGetParticipant> participants)
        {
            // Built outside the lock and then swapped in by reference, so readers see the old map
            // or the new one; a repeated or null URI makes ToDictionary throw and the current map
            // stays as it was.
            var map = participants.ToDictionary((x) => x.participantUri, x => x);
            lock (_lock)
            {
                _participantsMap = map;
            }
        }

        public void Add(DorriVoGetParticipant participant)
        {
            // A null participant or empty URI is ignored, and a URI already present keeps its
            // first entry.
            if (string.IsNullOrEmpty(participant?.participantUri))
                return;
            lock (_lock)
            {
                if (_participantsMap.ContainsKey(participant.participantUri))
                    return;
                _participantsMap.Add(participant.participantUri, participant);
            }
        }

        public void RemoveAll(string participantURI = null)
        {
            lock (_lock)
            {
                if (string.IsNullOrEmpty(participantURI))
                {
                    // Only non-legacy entries are removed, so legacy participants always survive;
                    // with a URI given, that participant survives too, e.g. {A legacy, B, C} with
                    // "C" leaves A and C.
                    _participantsMap.RemoveAll(x => !x.isLegacy);
                }
                else
                {
                    _participantsMap.RemoveAll(x => !x.isLegacy && x.participantUri != participantURI);
                }
            }
        }

        public void Remove(string participantURI)
        {
            lock (_lock)
            {
                // An absent URI is a no-op; a null URI throws from ContainsKey.
                if (!_participantsMap.ContainsKey(participantURI))
                    return;
                _participantsMap.Remove(participantURI);
            }
        }

        public void AddRange(IEnumerable<DorriVoGetParticipant> participants)
        {
            lock (_lock)
            {
                // The old map is discarded before the new entries are built, so a repeated URI
                // that makes ToDictionary throw leaves the map empty.
                _participantsMap = new Dictionary<string, DorriVoGetParticipant>();
                _participantsMap.AddRange(participants.ToDictionary((x) => x.participantUri, x => x));
            }
        }

        public bool ContainsKey(string uri)
        {
            // Null is answered here because Dictionary.ContainsKey throws on a null key; an
            // unassigned map also yields false.
            if (uri == null)
                return false;
            lock (_lock)
            {
                return _participantsMap != null && _participantsMap.ContainsKey(uri);
            }
        }

        public int DistinctCount()
        {
            lock (_lock)
            {
                // Counts users rather than entries: one UserId joined under two URIs counts once.
                return _participantsMap.Select(x => x.Value.UserId).Distinct().Count();
            }
        }

        /// <summary>
        /// Counts speakers only, like SpeakersCount, but returns 0 for an unassigned map instead of
        /// throwing.
        /// </summary>
        public int Count()
        {
            if (_participantsMap == null)
                return 0;
            lock (_lock)
            {
                return _participantsMap.Count(x => x.Value.participantType == Constants.Speaker);
            }
        }

        public int TotalParticipantInCall()
        {
            if (_participantsMap == null)
                return 0;
            lock (_lock)
            {
                // Includes legacy participants, unlike ParticipantsCount.
                return _participantsMap.Count;
            }
        }

        /// <summary>
        /// Moves a host's entry to the front by rebuilding the map with that pair first and the
        /// rest after it; IsHost takes the same lock again, which Monitor permits on the owning
        /// thread, and co-hosts are left where they are.
        /// </summary>
        public void Insert(string participantURI)
        {
            lock (_lock)
            {
                if (_participantsMap.ContainsKey(participantURI) && IsHost(participantURI))
                {
                    var value = _participantsMap[participantURI];
                    if (value != null)
                    {
                        var pair = new Dictionary<string, DorriVoGetParticipant>
                        {
                            { participantURI, value }
                        };
                        // The entry is removed before the concatenation, otherwise its key would
                        // appear twice and ToDictionary would throw.
                        _participantsMap.Remove(participantURI);
                        _participantsMap = pair.Concat(_participantsMap).ToDictionary(k => k.Key, v => v.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Reset works on an unassigned map by assigning a fresh one, whereas Clear needs the map
        /// to exist.
        /// </summary>
        public void Reset()
        {
            lock (_lock)
            {
                _participantsMap = new Dictionary<string, DorriVoGetParticipant>();
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _participantsMap.Clear();
            }
        }

        /// <summary>
        /// The participant URI must be present even for "handRaiseAll", which ignores status and
        /// lowers every hand; unknown actions change nothing.
        /// </summary>
        public void UpdateStatus(string action, string participantURI, bool status)
        {
            lock (_lock)
            {
                if (!_participantsMap.ContainsKey(participantURI))
                    return;
                switch (action)
                {
                    case "camera":
                        _participantsMap[participantURI].cameraStatus = status;
                        break;
                    case "mic":
                        _participantsMap[participantURI].micStatus = status;
                        break;
                    case "handRaise":
                        _participantsMap[participantURI].isHandRaise = status;
                        break;
                    case "handRaiseAll":
                        _participantsMap.Values.ToList().ForEach(x => x.isHandRaise = false);
                        break;
                }                
            }
        }

        public bool Any(string action = null, string param = null)
        {
            lock (_lock)
            {
                bool isVisit = false;
                switch (action)
                {
                    case "userID":
                        isVisit = _participantsMap.Any(x => x.Value.UserId == param);
                        break;
                    case "participantType":
                        isVisit = _participantsMap.Any(user => user.Value.participantType == param);
                        break;
                    case "isHost":
                        // True when some host or co-host other than the given URI exists.
                        isVisit = _participantsMap.Any(x => (x.Value.isHost || x.Value.isCoHost) && x.Value.participantUri != param);
                        break;
                    default:
                        // With no action this reports whether the map is null or empty, so true
                        // means no participants.
                        isVisit = _participantsMap == null || !_participantsMap.Any();
                        break;
                }
                return isVisit;
            }
        }

        public DorriVoGetParticipant Get(string participantURI)
        {
            lock (_lock)
            {
                // Returns null for an unknown URI.
                if (!_participantsMap.ContainsKey(participantURI))
                    return null;
                return _participantsMap[participantURI];
            }
        }

        public bool IsHost(string participantURI)
        {
            lock (_lock)
            {
                // False for unknown URIs; only isHost counts, co-hosts give false.
                if (!_participantsMap.ContainsKey(participantURI))
                    return false;
                return _participantsMap != null && _participantsMap[participantURI].isHost;
            }
        }
        public IEnumerable<KeyValuePair<string, DorriVoGetParticipant>> GetLegacy(bool isClientProfileSupported)
        {
            lock (_lock)
            {
                // Clients with profile support are judged by the deviceType text, others by the
                // isLegacy flag; ToList fixes the result inside the lock so later map changes
                // don't alter it.
                if (isClientProfileSupported)
                    return _participantsMap.Where(x => x.Value.deviceType == "Legacy").ToList();
                return _participantsMap.Where(x => x.Value.isLegacy).ToList();
            }
        }

        public int HandRaiseCount()
        {
            lock (_lock)
            {
                return _participantsMap.Count(p => p.Value.isHandRaise == true);
            }
        }

        public Dictionary<string, DorriVoGetParticipant> GetParticipants()
        {
            lock (_lock)
            {
                // Copies the dictionary only; its values are the same participant objects, so
                // changing them changes the map.
                return new Dictionary<string, DorriVoGetParticipant>(_participantsMap);
            }
        }
        public Dictionary<string, DorriVoGetParticipant> GetFilteredList(int participantsListCount)
        {
            lock (_lock)
            {
                // Skips the first participantsListCount non-legacy entries in enumeration order,
                // e.g. five non-legacy entries and a count of 3 return the last two.
                return _participantsMap.Where(x => !x.Value.isLegacy).Skip(participantsListCount).ToDictionary((i) => i.Key, (i) => i.Value); ;
            }
        }

        public KeyValuePair<string, DorriVoGetParticipant> FetchParticipant(string userId)
        {
            lock (_lock)
            {
                // With no match this returns the default pair, whose key and value are null.
                return _participantsMap.FirstOrDefault(x => x.Value.UserId == userId);
            }
        }

        public int FetchParticipantCount(string userId)
        {
            lock (_lock)
            {
                // Gives how many URIs one user is joined under.
                return _participantsMap.Count(x => x.Value.UserId == userId);
            }
        }

        public void UpdateParticipant(DorriVoGetParticipant participant)
        {
            lock (_lock)
            {
                // Only replaces existing entries; an unknown URI is not added.
                if (!_participantsMap.ContainsKey(participant.participantUri))
                    return;
                _participantsMap[participant.participantUri] = participant;
            }
        }

        public void InitializeMap()
        {
            lock (_lock)
            {
                // Keeps an existing map and its entries; only a null map is replaced.
                _participantsMap = _participantsMap ?? new Dictionary<string, DorriVoGetParticipant>();
            }
        }

        public bool HasParticipantsMap()
        {
            lock (_lock)
            {
                return _participantsMap != null;
            }
        }

        public int ParticipantsCount()
        {
            lock (_lock)
            {
                // Counts non-legacy participants only.
                return _participantsMap.Count(x => !x.Value.isLegacy);
            }
        }

        public int SpeakersCount()
        {
            lock (_lock)
            {
                return _participantsMap.Count(x => x.Value.participantType == Constants.Speaker);
            }
        }

        public KeyValuePair<string, DorriVoGetParticipant> GetParticipantByJoinTime(string userId)
        {
            lock (_lock)
            {
                // Among a user's entries, returns the one with the earliest join time, or the
                // default pair if the user has none.
                return _participantsMap.OrderBy(x => x.Value.participantJoinTime).FirstOrDefault(x => x.Value.UserId == userId);
            }
        }

        public KeyValuePair<string, DorriVoGetParticipant> GetSharingScreen()
        {
            lock (_lock)
            {
                // Returns the first screen sharer found, or the default pair.
                return _participantsMap.FirstOrDefault(x => x.Value.isSharingScreen);
            }
        }

        public bool IsCoHost(string participantURI)
        {
            lock (_lock)
            {
                if (!_participantsMap.ContainsKey(participantURI))
                    return false;
                return _participantsMap != null && _participantsMap[participantURI]?.isCoHost == true;
            }
        }
        public bool IsRemoteParticipantUnmuted()
        {
            lock (_lock)
            {
                // True when any participant has mic or camera on; an unassigned map gives false
                // rather than throwing.
                return _participantsMap?.Any(x => x.Value.micStatus || x.Value.cameraStatus)==true;
            }
        }

        public void ResetHandRaisedParticipants()
        {
            lock (_lock)
            {
                _participantsMap.Values.ToList().ForEach(x => x.isHandRaise = false);
            }
        }

        public void SetParticipantHandRaise(string id ,bool raised)
        {
            lock(_lock)
            {
                // Unknown ids are ignored.
                if(_participantsMap.ContainsKey(id))
                    _participantsMap[id].isHandRaise = raised;
            }
        }

        public void SetParticipantReaction(string id, Reactions reaction)
        {
            lock (_lock)
            {
                // Unknown ids are ignored; the reaction replaces any earlier one.
                if (_participantsMap.ContainsKey(id))
                    _participantsMap[id].reactionType = reaction;
            }
        }

        /// <summary>
        /// Guards both reads and reassignment of the map field, so every member must take it before
        /// touching the map.
        /// </summary>
        readonly object _lock = new object();
    }
}
