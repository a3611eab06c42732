// Stand-in for the Agora RTM (real-time messaging) SDK for Windows, namespace agorartm: login,
// one channel, channel and peer messages. Engines in one process that log in and join the same
// channel name exchange their messages; nothing leaves the process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using agora.rtc;

namespace agorartm
{
    public enum LOGIN_ERR_CODE
    {
        LOGIN_ERR_OK = 0,
    }

    public enum LOGOUT_ERR_CODE
    {
        LOGOUT_ERR_OK = 0,
    }

    public enum JOIN_CHANNEL_ERR
    {
        JOIN_CHANNEL_ERR_OK = 0,
    }

    public enum LEAVE_CHANNEL_ERR
    {
        LEAVE_CHANNEL_ERR_OK = 0,
    }

    public enum CHANNEL_MESSAGE_ERR_CODE
    {
        CHANNEL_MESSAGE_ERR_CODE_SUCCESS = 0,
    }

    public enum PEER_MESSAGE_ERR_CODE
    {
        PEER_MESSAGE_ERR_OK = 0,
    }

    public enum CONNECTION_STATE
    {
    }

    public enum CONNECTION_CHANGE_REASON
    {
    }

    /// <summary>The RTM callbacks; each does nothing unless overridden.</summary>
    public abstract class IAgoraRtmCallback
    {
        public virtual void OnRtmLoginSuccess()
        {
        }

        public virtual void OnRtmLoginFailure(LOGIN_ERR_CODE errorCode)
        {
        }

        public virtual void OnRtmLogout(LOGOUT_ERR_CODE errorCode)
        {
        }

        public virtual void OnRtmConnectionStateChanged(CONNECTION_STATE state, CONNECTION_CHANGE_REASON reason)
        {
        }

        public virtual void OnRtmSendMessageResult(long messageId, PEER_MESSAGE_ERR_CODE errorCode)
        {
        }

        public virtual void OnRtmMessageReceivedFromPeer(string peerId, string message)
        {
        }

        public virtual void OnRtmJoinSuccess()
        {
        }

        public virtual void OnRtmJoinFailure(JOIN_CHANNEL_ERR errorCode)
        {
        }

        public virtual void OnRtmLeave(LEAVE_CHANNEL_ERR errorCode)
        {
        }

        public virtual void OnRtmMessageReceived(string userId, string message)
        {
        }

        public virtual void OnRtmChannelSendMessageResult(long messageId, CHANNEL_MESSAGE_ERR_CODE state)
        {
        }

        public virtual void OnRtmMemberJoined(string memberId)
        {
        }

        public virtual void OnRtmMemberLeft(string memberId)
        {
        }
    }

    /// <summary>
    /// Stand-in RTM engine. Callbacks run on a pool thread in the order they were raised.
    /// </summary>
    public sealed class AgoraRtmEngine : IDisposable
    {
        private static readonly List<AgoraRtmEngine> Engines = new List<AgoraRtmEngine>();
        private static long _lastMessageId;

        private readonly CallbackQueue _callbacks = new CallbackQueue();
        private readonly IAgoraRtmCallback _callback;
        private string _userId;
        private string _channel;

        private AgoraRtmEngine(IAgoraRtmCallback callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// Every argument but the callback is ignored, where the SDK uses the app id, log settings,
        /// cloud proxy and area code to set up its connection.
        /// </summary>
        public static AgoraRtmEngine CreateRtmEngine(string appId, string logFilePath, bool enableCloudProxy, uint areaCode,
                                                     IAgoraRtmCallback callback, int logLevel)
        {
            return new AgoraRtmEngine(callback);
        }

        /// <summary>
        /// The token is never checked and login always succeeds with OnRtmLoginSuccess, whereas the
        /// SDK can reject the token or app and report OnRtmLoginFailure.
        /// </summary>
        public LOGIN_ERR_CODE Login(string token, string userId)
        {
            lock (Engines)
            {
                _userId = userId;
                if (!Engines.Contains(this))
                {
                    Engines.Add(this);
                }
            }

            Raise(c => c.OnRtmLoginSuccess());
            return LOGIN_ERR_CODE.LOGIN_ERR_OK;
        }

        public LOGOUT_ERR_CODE Logout()
        {
            lock (Engines)
            {
                Engines.Remove(this);
            }

            Raise(c => c.OnRtmLogout(LOGOUT_ERR_CODE.LOGOUT_ERR_OK));
            return LOGOUT_ERR_CODE.LOGOUT_ERR_OK;
        }

        public JOIN_CHANNEL_ERR JoinChannel(string channelId)
        {
            lock (Engines)
            {
                _channel = channelId;
                foreach (AgoraRtmEngine other in Members(channelId))
                {
                    string userId = _userId;
                    other.Raise(c => c.OnRtmMemberJoined(userId));
                }
            }

            Raise(c => c.OnRtmJoinSuccess());
            return JOIN_CHANNEL_ERR.JOIN_CHANNEL_ERR_OK;
        }

        public LEAVE_CHANNEL_ERR LeaveChannel(string channelId)
        {
            lock (Engines)
            {
                foreach (AgoraRtmEngine other in Members(channelId))
                {
                    string userId = _userId;
                    other.Raise(c => c.OnRtmMemberLeft(userId));
                }

                _channel = null;
            }

            Raise(c => c.OnRtmLeave(LEAVE_CHANNEL_ERR.LEAVE_CHANNEL_ERR_OK));
            return LEAVE_CHANNEL_ERR.LEAVE_CHANNEL_ERR_OK;
        }

        public CHANNEL_MESSAGE_ERR_CODE SendChannelMessage(string channelId, string message, bool enableOfflineMessaging,
                                                          bool enableHistoricalMessaging)
        {
            long messageId = Interlocked.Increment(ref _lastMessageId);
            lock (Engines)
            {
                foreach (AgoraRtmEngine other in Members(channelId))
                {
                    string userId = _userId;
                    other.Raise(c => c.OnRtmMessageReceived(userId, message));
                }
            }

            Raise(c => c.OnRtmChannelSendMessageResult(messageId, CHANNEL_MESSAGE_ERR_CODE.CHANNEL_MESSAGE_ERR_CODE_SUCCESS));
            return CHANNEL_MESSAGE_ERR_CODE.CHANNEL_MESSAGE_ERR_CODE_SUCCESS;
        }

        public CHANNEL_MESSAGE_ERR_CODE SendPeerMessage(string peerId, string message, bool enableOfflineMessaging,
                                                       bool enableHistoricalMessaging)
        {
            long messageId = Interlocked.Increment(ref _lastMessageId);
            lock (Engines)
            {
                // A peer id that no logged-in engine holds still gives the sender success below,
                // where the SDK reports the peer as unreachable; an id held by several engines
                // delivers to each of them.
                foreach (AgoraRtmEngine peer in Engines.Where(e => e._userId == peerId))
                {
                    string userId = _userId;
                    peer.Raise(c => c.OnRtmMessageReceivedFromPeer(userId, message));
                }
            }

            Raise(c => c.OnRtmSendMessageResult(messageId, PEER_MESSAGE_ERR_CODE.PEER_MESSAGE_ERR_OK));
            return CHANNEL_MESSAGE_ERR_CODE.CHANNEL_MESSAGE_ERR_CODE_SUCCESS;
        }

        public void Dispose()
        {
            lock (Engines)
            {
                Engines.Remove(this);
            }
        }

        /// <summary>The other logged-in engines in the channel.</summary>
        private IEnumerable<AgoraRtmEngine> Members(string channelId)
        {
            return Engines.Where(e => e != this && e._channel == channelId).ToList();
        }

        private void Raise(Action<IAgoraRtmCallback> callback)
        {
            if (_callback != null)
            {
                _callbacks.Post(() => callback(_callback));
            }
        }
    }
}

namespace agora.rtm
{
    /// <summary>
    /// The client imports agora.rtm and uses none of its types (its messaging goes through
    /// agorartm); this type only lets the namespace exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
