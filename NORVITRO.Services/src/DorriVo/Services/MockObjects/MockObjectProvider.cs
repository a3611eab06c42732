/*
 * Produces fake meeting participants from one static list that lives across calls. The first call
 * fills it with 250 participants whose ids, names, device types and URIs are random. Every later
 * call changes the same list in place: it flips the camera and mic flags on a random set of
 * participants, removes up to nine, adds up to nine, and returns the list.
 */
using System;
using System.Collections.Generic;
using DorriVo.Common;
using DorriVo.Entities.Ui;

namespace DorriVo.Services.MockObjects
{
    public static class MockObjectProvider
    {
        private static Common.IEntityIdentification entityIdentification =
            new EntityIdentification() {EntityName = nameof(MockObjectProvider)};
        /// <summary>
        /// GetRandomParticipants returns this same list instance, so a list obtained earlier
        /// changes when the method is called again.
        /// </summary>
        private static List<DorriVoGetParticipant> _participants = new List<DorriVoGetParticipant>();

        private static void AddRandomParticipant(Random random)
        {
            DorriVoGetParticipant participants = new DorriVoGetParticipant();
            // A fresh GUID keeps each user id unique.
            participants.UserId = "u-" + Guid.NewGuid();
            // Get a random number from 1 to 3
            switch (random.Next(1,4))
            {
                // random.Next(1, 4) excludes its upper bound, so it yields 1, 2 or 3 and the
                // device type is Windows, Mac or iOS.
                case 1:
                    participants.deviceType = "Windows";
                    break;
                case 2:
                    participants.deviceType = "Mac";
                    break;
                case 3:
                    participants.deviceType = "iOS";
                    break;
                case 4:
                    participants.deviceType = "Android";
                    break;
                default:
                    participants.deviceType = "Windows";
                    break;
            }

            // Upper bounds are exclusive, so the id is an eight-digit number from 77777777 to
            // 88888887 and the name one from 11111111 to 22222221, both as strings.
            participants.participantId = random.Next(77777777, 88888888).ToString();
            participants.participantName = random.Next(11111111, 22222222).ToString();
            participants.participantUri = "scip:CsAPI" + Guid.NewGuid() + ";transport = TLS";
            participants.source = "user";
            participants.status = "connected";

            _participants.Add(participants);
        }

        public static List<DorriVoGetParticipant> GetRandomParticipants()
        {
            Random random = new Random();

            // The list is filled only while it is empty, which is on the first call or after it
            // has been emptied.
            if (_participants.Count == 0)
            {
                try
                {
                    for (int counter = 0; counter < 250; counter++)
                    {
                        AddRandomParticipant(random);
                    }
                }
                catch (Exception e)
                {
                    // If an add throws, the participants added so far stay in the list, and the
                    // next call takes the mutation branch because the count is no longer zero.
                    Logger.Instance.Error(entityIdentification, e, nameof(GetRandomParticipants));
                }
            }
            else
            {
                // Changing the status of the random participant
                int number = random.Next(0, _participants.Count - 1);
                // The number of flips is drawn from 0 to Count minus 2, e.g. at most 248 with 250
                // participants; each pick lies between the loop counter and Count minus 2, so one
                // participant can be flipped twice and end unchanged.
                int index = 0;
                for (int counter = 0; counter < number; counter++)
                {
                    index = random.Next(counter, _participants.Count -1);
                    _participants[index].cameraStatus = !_participants[index].cameraStatus;
                    _participants[index].micStatus = !_participants[index].micStatus;
                }

                // Remove participants and add participants
                number = random.Next(0, 10);
                // Removes 0 to 9 participants, one random index at a time.
                for (int counter = 0; counter < number; counter++)
                {
                    index = random.Next(0, _participants.Count - 1);
                    _participants.RemoveAt(index);
                }

                number = random.Next(0, 10);
                // Adds 0 to 9 new participants, so the count drifts up or down between calls.
                for (int counter = 0; counter < number; counter++)
                {
                    AddRandomParticipant(random);
                }
            }

            return _participants;
        }
    }
}
