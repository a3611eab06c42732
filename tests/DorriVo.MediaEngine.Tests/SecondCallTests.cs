/*
 * Checks the AgoraConnectorWrapper singleton across two calls in one session. The constructor
 * writes the wrapper's private handler fields and initialised flag by reflection and registers
 * null view-model factories in SimpleIoc. Dispose removes these again, so the next test starts
 * from the same state. One test registers two CallScreen objects in turn and fires a remote-mute
 * callback at the shared handler; CallScreen queues each microphone report for Next. Another holds
 * the wrapper's private semaphore to show that a share-list refresh waits for it.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using agora.rtc;
using Connector.Model;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Conference.Agora;
using DorriVo.MediaEngine.Interfaces;
using GalaSoft.MvvmLight.Ioc;
using Xunit;

namespace DorriVo.MediaEngine.Tests
{
    /// <summary>
    /// Two calls in one session, each registering its conference screen with the wrapper as
    /// ProceedWithCall does, the first ended as StopCall ends it. The wrapper's Initialise runs
    /// through the WPF dispatcher, which Mono lacks, so the test puts in place what it leaves:
    /// an event handler, an RTM handler and the initialised flag.
    /// </summary>
    public class SecondCallTests : IDisposable
    {
        /// <summary>
        /// A process-wide singleton: fields set on it persist after this test unless Dispose resets
        /// them.
        /// </summary>
        private readonly AgoraConnectorWrapper _wrapper = AgoraConnectorWrapper.GetInstance();
        private readonly AgoraEventHandler _handler;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets this setup and its
        /// matching Dispose.
        /// </summary>
        public SecondCallTests()
        {
            _handler = new AgoraEventHandler(_wrapper, new AgoraQualityManager());
            SetField("_agoraEventHandler", _handler);
            SetField("_agoraRtmEventHandler", new AgoraRtmEventHandler());
            // The field name is used exactly as the wrapper spells it; GetField fails on any other
            // spelling.
            SetField("_connectorInitialsed", true);
            // The listeners the wrapper builds take these from the container; the remote
            // microphone's reports go to the screen itself.
            SimpleIoc.Default.Register<IParticipantListenerViewModel>(() => null);
            SimpleIoc.Default.Register<IMessageListenerViewModel>(() => null);
            SimpleIoc.Default.Register<IRemoteWindowShareListenerViewModel>(() => null);
        }

        public void Dispose()
        {
            SimpleIoc.Default.Unregister<IParticipantListenerViewModel>();
            SimpleIoc.Default.Unregister<IMessageListenerViewModel>();
            SimpleIoc.Default.Unregister<IRemoteWindowShareListenerViewModel>();
            // Unregisters the screens from the test, then returns the wrapper fields to their
            // uninitialised values.
            _wrapper.UnregisterListenersAsync();
            SetField("_connectorInitialsed", false);
            SetField("_agoraEventHandler", null);
            SetField("_agoraRtmEventHandler", null);
        }

        /// <summary>
        /// Writes a private instance field of the wrapper by name; an unknown name makes GetField
        /// return null and SetValue throw.
        /// </summary>
        private void SetField(string name, object value) =>
            typeof(AgoraConnectorWrapper).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_wrapper, value);

        [Fact]
        public void ASecondCallsEventsReachTheSecondCallsScreen()
        {
            var first = new CallScreen();
            var second = new CallScreen();
            // The first call's screen is registered, then unregistered, before the second
            // registers.
            _wrapper.RegisterEventHandlersAsync(first, IntPtr.Zero);
            _wrapper.UnregisterListenersAsync();

            _wrapper.RegisterEventHandlersAsync(second, IntPtr.Zero);
            // What the SDK reports when a remote user mutes.
            _handler.OnRemoteAudioStateChanged(22, REMOTE_AUDIO_STATE.REMOTE_AUDIO_STATE_STOPPED,
                REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_REMOTE_MUTED, 0);

            Assert.Equal("microphone DorriVoDevicestatePaused 22", second.Next());
            // Count 0 shows the unregistered first screen received nothing.
            Assert.Equal(0, first.Count);
        }

        [Fact]
        public void ARefreshOfTheShareListWaitsForTheEngineInUse()
        {
            // Takes the wrapper's private engine semaphore, so the refresh below must wait for its
            // release.
            var engine = (SemaphoreSlim)typeof(AgoraConnectorWrapper).GetField("_singleThreadAccess", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_wrapper);
            engine.Wait();
            var refresh = Task.Run(() => _wrapper.RefreshScreenShareItems());

            // Still blocked after 500 ms, and CurrentCount 0 shows the refresh has not taken the
            // semaphore. After Release it must finish within 5 s.
            Assert.False(refresh.Wait(500));
            Assert.Equal(0, engine.CurrentCount);
            engine.Release();
            Assert.True(refresh.Wait(5000));
        }

        /// <summary>A connected conference screen that writes each remote microphone change.</summary>
        private class CallScreen : IConferenceViewModel
        {
            private readonly BlockingCollection<string> _events = new BlockingCollection<string>();

            /// <summary>
            /// Waits up to 5 s for a report and returns "no event" otherwise, so a missing report
            /// fails the comparison instead of hanging the test.
            /// </summary>
            public string Next() => _events.TryTake(out string e, TimeSpan.FromSeconds(5)) ? e : "no event";
            public int Count => _events.Count;

            /// <summary>
            /// Always reports the room as connected; the members below do nothing.
            /// </summary>
            public ConnectionState GetRoomConnectState() => ConnectionState.Connected;
            public void RemoteMicrophoneStateUpdated(IDorriVoRemoteMicrophone remoteMicrophone, IDorriVoParticipant participant, DorriVoDeviceState state) =>
                _events.Add($"microphone {state} {participant.GetId()}");

            public string CurrentParticipantURI { get; set; }
            public void CleanSharingRelated() { }
            public bool GetIsRoomSwitch() => false;
            public bool GetIsConnectionLost() => false;
            public void AddLocalWindow(LocalWindowModel window) { }
            public void ShowShareLabels(ShareLabel shareLabel) { }
            public void ClearLocalWindows() { }
            public void AddLocalMonitor(LocalMonitorModel monitor) { }
            public void ClearLocalMonitors() { }
            public void RemoteCameraRemoved(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant) { }
            public void RemoteCameraAdded(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant) { }
        }
    }
}
