/*
 * Typed clients for the local inter-process links. Each subclass fixes a service interface, a
 * port-list key and an index. The base builds a ServiceWire TCP client that logs in with the
 * shared zero-knowledge credentials. Every wrapper method goes through Send or Call, which run the
 * proxy call, log any exception and return false or the default value. Disconnect disposes and
 * clears the client, after which calls return the default without trying.
 */
using DorriVo.Common.InterProcess.DTO;
using DorriVo.Common.ScreenShare;
using DorriVo.Constant;
using ServiceWire.TcpIp;
using System;
using System.Net;

namespace DorriVo.Common.InterProcess
{
    /// <summary>
    /// A logged-in ServiceWire connection to a host on this machine. TcpClient stays null when
    /// the host could not be reached; each call reports failure instead of throwing.
    /// </summary>
    public abstract class ClientWire<T> where T : class
    {
        /// <summary>
        /// This field is static per closed generic type, so each interface gets its own log name.
        /// For example, ScreenShareClientWire logs as IAgoraScreenShareRecevierWire.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = typeof(T).Name + "Wire" };

        public TcpClient<T> TcpClient { get; private set; }

        protected ClientWire(string ipAddress, string portsKey, int portIndex)
        {
            try
            {
                // IPAddress.Parse throws on a malformed address, and the catch then leaves
                // TcpClient null. The port is read from the shared registry list at portIndex, so
                // host and client resolve the same number.
                var endPoint = new IPEndPoint(IPAddress.Parse(ipAddress), ServiceWireUtility.GetServiceWirePort(portsKey, portIndex));
                TcpClient = new TcpClient<T>(new TcpZkEndPoint(DemoZkRepository.UserName, DemoZkRepository.Password, endPoint));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ClientWire<T>));
            }
        }

        protected bool Send(Action<T> call, string methodName)
        {
            // Wraps the void call so that a call which returns normally yields true. A null client
            // or a thrown exception yields default(bool), which is false.
            return Call(proxy => { call(proxy); return true; }, methodName);
        }

        protected TResult Call<TResult>(Func<T, TResult> call, string methodName)
        {
            try
            {
                // A null client is not logged; it simply falls through to the default result.
                if (TcpClient != null)
                {
                    return call(TcpClient.Proxy);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, methodName);
            }
            // default is false for bool, 0 for numbers and null for references. Callers of Call
            // therefore get the same value for a failure as for a real answer that equals the
            // default.
            return default;
        }

        public void Disconnect()
        {
            // Clearing the property after disposing makes a second Disconnect do nothing, and
            // later Send calls return false without touching the network.
            TcpClient?.Dispose();
            TcpClient = null;
        }
    }

    /// <summary>
    /// The client's connection to the screen-share process.
    /// </summary>
    public class ScreenShareClientWire : ClientWire<IAgoraScreenShareRecevier>
    {
        /// <summary>
        /// Both directions of the screen-share link share DorriVoPortsKey: index 1 is this wire's
        /// port and index 0 is the one DorriVoClientWire uses.
        /// </summary>
        public ScreenShareClientWire(string ipAddress) : base(ipAddress, Constants.DorriVoPortsKey, 1) { }

        public bool StartScreenShare(AgoraScreenShareData data) => Send(p => p.StartScreenShare(data), nameof(StartScreenShare));
        public bool StopSceenShare() => Send(p => p.StopSceenShare(), nameof(StopSceenShare));
        public bool ShareOrStopComputerAudio(AgoraScreenShareData data) => Send(p => p.ShareOrStopComputerAudio(data), nameof(ShareOrStopComputerAudio));
        public bool UpdateScreenShareParams(AgoraScreenShareData data) => Send(p => p.UpdateScreenShareParams(data), nameof(UpdateScreenShareParams));
        /// <summary>
        /// The wrapper name differs from the remote method: this calls ReceivedHealthCheckedMessage
        /// on the far side.
        /// </summary>
        public bool SendHealthCheckedMessage(bool callIsOn) => Send(p => p.ReceivedHealthCheckedMessage(callIsOn), nameof(SendHealthCheckedMessage));
        public bool ScreenShareQuit() => Send(p => p.QuitScreenShareProcess(), nameof(ScreenShareQuit));
    }

    /// <summary>
    /// The screen-share process's connection back to the client.
    /// </summary>
    public class DorriVoClientWire : ClientWire<IDorriVoClientMessaging>
    {
        public DorriVoClientWire(string ipAddress) : base(ipAddress, Constants.DorriVoPortsKey, 0) { }

        public bool InitializeScreenShare() => Send(p => p.InitializeScreenShare(), nameof(InitializeScreenShare));
        public bool ScreenShareSuccessNotification(bool isScreenShare, int userId) =>
            Send(p => p.ScreenShareSuccessNotification(isScreenShare, userId), nameof(ScreenShareSuccessNotification));
        public bool ScreenShareFailedNotification() => Send(p => p.ScreenShareFailedNotification(), nameof(ScreenShareFailedNotification));
        public bool ScreenShareReJoinSuccessNotification() => Send(p => p.ScreenShareReJoinSuccessNotification(), nameof(ScreenShareReJoinSuccessNotification));
        public bool ScreenShareStateChangedNotification(int errorType) =>
            Send(p => p.ScreenShareStateChangedNotification(errorType), nameof(ScreenShareStateChangedNotification));

        /// <summary>
        /// The client's answer; false when it cannot be reached.
        /// </summary>
        public bool ReceivedHealthCheckNotification() => Call(p => p.ReceivedHealthCheckNotification(), nameof(ReceivedHealthCheckNotification));
    }

    /// <summary>
    /// The client's connection to the room controller (Sutra).
    /// </summary>
    public class SutraClientWire : ClientWire<ISutraCommandReceiver>
    {
        /// <summary>
        /// Index 0 of SutraPortsKey, a list kept apart from the screen-share ports.
        /// </summary>
        public SutraClientWire(string ipAddress) : base(ipAddress, Constants.SutraPortsKey, 0) { }

        public bool ResponseDirectCallCommand(DorriVoToSutra response) => Send(p => p.ResponseDirectCallCommand(response), nameof(ResponseDirectCallCommand));
        public bool ResponseGenricCommand(GenericResponse response) => Send(p => p.ResponseGenricCommand(response), nameof(ResponseGenricCommand));
        public bool ResponseMeetingsCommand(MeetingCommandResponse response) => Send(p => p.ResponseMeetingsCommand(response), nameof(ResponseMeetingsCommand));
    }
}
