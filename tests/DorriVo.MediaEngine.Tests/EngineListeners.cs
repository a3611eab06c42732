/*
 * Implements the five listener interfaces the engine wrapper calls, turning each callback into one
 * short text line on a blocking queue. Tests call Next to take the lines in arrival order.
 * Callbacks may come on the engine's threads while the test thread waits in Next; the thread-safe
 * collection handles that. Events that nobody takes stay queued and come out of later Next calls
 * first, so a test reads past every event it triggers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using DorriVo.Entities.Enums;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.ListenerInterface;

namespace DorriVo.MediaEngine.Tests
{
    /// <summary>
    /// Stands where the client's listeners stand (theirs hand every event to the WPF dispatcher)
    /// and writes each event it hears as one line, for the tests to wait on.
    /// </summary>
    internal class EngineListeners : IDorriVoConnectionListener, IDorriVoParticipantListener,
        IDorriVoRemoteCameraListener, IDorriVoRemoteMicrophoneListener, IDorriVoRemoteWindowShareListener
    {
        /// <summary>
        /// The default BlockingCollection is backed by a ConcurrentQueue, so lines come out first
        /// in, first out; it is never completed, so Add never throws.
        /// </summary>
        private readonly BlockingCollection<string> _events = new BlockingCollection<string>();

        /// <summary>The next event, waiting up to five seconds for it.</summary>
        public string Next()
        {
            // Returns "no event" after five seconds instead of throwing, so an Assert.Equal on the
            // expected line fails and shows that text.
            return _events.TryTake(out string e, TimeSpan.FromSeconds(5)) ? e : "no event";
        }

        public void OnSuccess() => _events.Add("connected");
        /// <summary>
        /// The reason is written by its enum name after "failed "; showErrorDialog is not recorded.
        /// </summary>
        public void OnFailure(TaltalixConnectorFailReason reason, bool showErrorDialog = true) => _events.Add($"failed {reason}");
        public void OnDisconnected(TaltalixConnectorDisconnectReason reason) => _events.Add($"disconnected {reason}");

        public void OnParticipantJoined(IDorriVoParticipant participant) =>
            _events.Add($"joined {participant.GetId()}{(participant.IsLocal() ? " local" : "")}");
        public void OnParticipantLeft(IDorriVoParticipant participant, bool movedToAudience = false, bool participantLeft = true) =>
            _events.Add($"left {participant.GetId()} audience:{movedToAudience} quit:{participantLeft}");
        /// <summary>
        /// Only records that the event happened; the participant list is not written.
        /// </summary>
        public void OnDynamicParticipantChanged(List<IDorriVoParticipant> participants) => _events.Add("speakers");
        public void OnLoudestParticipantChanged(IDorriVoParticipant participant, bool audioOnly) => _events.Add("loudest");

        public void OnRemoteCameraAdded(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant) =>
            _events.Add($"camera on {remoteCamera.GetId()}");
        public void OnRemoteCameraRemoved(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant) =>
            _events.Add($"camera off {remoteCamera.GetId()}");
        public void OnRemoteCameraStateUpdated(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant, DorriVoDeviceState state) =>
            _events.Add($"camera {state}");

        public void OnRemoteMicrophoneStateUpdated(IDorriVoRemoteMicrophone remoteMicrophone, IDorriVoParticipant participant, DorriVoDeviceState state) =>
            _events.Add($"microphone {state} {participant.GetId()}");
        public void OnRemoteMicrophoneAdded(IDorriVoRemoteMicrophone remoteMicrophone, IDorriVoParticipant participant) => _events.Add("microphone added");
        public void OnRemoteMicrophoneRemoved(IDorriVoRemoteMicrophone remoteMicrophone, IDorriVoParticipant participant) => _events.Add("microphone removed");
        public void RemoteMicrophoneStateUpdated(IDorriVoRemoteMicrophone remoteMicrophone, IDorriVoParticipant participant, DorriVoDeviceState state) =>
            _events.Add($"microphone {state}");

        public void OnRemoteWindowShareAdded(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant) => _events.Add("share on");
        public void OnRemoteWindowShareRemoved(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant, bool isDisconnected = false) =>
            _events.Add("share off");
        public void OnRemoteWindowShareStateUpdated(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant, DorriVoDeviceState state) =>
            _events.Add("share state");
    }
}
