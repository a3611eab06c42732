/*
 * Bridges the agorartm messaging callbacks to the app's chat listener and tracks login state. On
 * login success it sets IsConnected and joins the channel named by ChannelName through
 * RtmConnector, so both properties must be set before login completes. Login failure and logout
 * clear IsConnected. Peer messages and channel messages both go through OnMessageReceived. That
 * method reads the sender name from the JSON, parses the sender id as uint, and hands an
 * AgoraParticipant and an AgoraChatMessage to the listener set by RegisterMessageEventListener.
 * The remaining callbacks only log.
 */
using System;
using DorriVo.Common;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.MediaEngine.ListenerInterface;
using Newtonsoft.Json;
using agorartm;
using DorriVo.Constant;

namespace DorriVo.MediaEngine.Conference.Agora
{
    internal class AgoraRtmEventHandler : IAgoraRtmCallback
    {
        /// <summary>
        /// Shared by every instance and passed to each Logger call, so log lines name this handler.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(AgoraRtmEventHandler) };

        /// <summary>
        /// Null until RegisterMessageEventListener runs; a message arriving before then throws
        /// inside OnMessageReceived, where it is caught, logged and dropped.
        /// </summary>
        private IDorriVoMessageListener _dorriVoMessageListener;

        public AgoraRtmEventHandler()
        {
        }

        /// <summary>
        /// Set true only by OnRtmLoginSuccess and false by login failure or logout; connection
        /// state changes only log, and a failed channel join leaves it true.
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// Dereferenced without a null check in OnRtmLoginSuccess, so it must be assigned before
        /// login succeeds.
        /// </summary>
        public AgoraRtmEngine RtmConnector { get; set; }

        public string ChannelName { get; set; }

        public override void OnRtmLoginSuccess()
        {
            IsConnected = true;
            Logger.Instance.MediaInfo(_entityIdentification,
                "onRtmLoginSuccess", false, nameof(OnRtmLoginSuccess));
            // The join is issued from the login callback, so it always follows a successful login;
            // a non-zero result is only logged.
            JOIN_CHANNEL_ERR joinChannelRes = RtmConnector.JoinChannel(ChannelName);
            if (joinChannelRes != 0)
            {
                Logger.Instance.MediaError(_entityIdentification,
                    $"Rtm.JoinChannel failed! {joinChannelRes}");
            }
        }

        public void RegisterMessageEventListener(IDorriVoMessageListener dorriVoMessageListener)
        {
            _dorriVoMessageListener = dorriVoMessageListener;
        }

        public override void OnRtmLoginFailure(LOGIN_ERR_CODE errorCode)
        {
            IsConnected = false;
            Logger.Instance.MediaInfo(_entityIdentification,
                $"onRtmLoginFailure: {errorCode}", true, nameof(OnRtmLoginFailure));
        }

        public override void OnRtmLogout(LOGOUT_ERR_CODE errorCode)
        {
            IsConnected = false;
            Logger.Instance.MediaInfo(_entityIdentification,
                $"OnRtmLogout: {errorCode}", true, nameof(OnRtmLogout));
        }

        public override void OnRtmConnectionStateChanged(CONNECTION_STATE state,
            CONNECTION_CHANGE_REASON reason)
        {
            Logger.Instance.MediaInfo(_entityIdentification,
                $"OnRtmConnectionStateChanged: {state} {reason}", true, nameof(OnRtmConnectionStateChanged));
        }

        public override void OnRtmSendMessageResult(long messageId, PEER_MESSAGE_ERR_CODE errorCode)
        {
            Logger.Instance.MediaInfo(_entityIdentification,
                $"OnRtmSendMessageResult: {messageId} {errorCode}", true, nameof(OnRtmSendMessageResult));
        }

        public override void OnRtmMessageReceivedFromPeer(string peerId, string message)
        {
            // Dispatch runs before the log, and OnMessageReceived catches its own exceptions, so
            // the log line is written even when dispatch fails.
            OnMessageReceived(peerId, message);
            Logger.Instance.MediaInfo(_entityIdentification,
                $"OnRtmMessageReceivedFromPeer: {peerId} {message}", true, nameof(OnRtmMessageReceivedFromPeer));
        }

        public override void OnRtmJoinSuccess()
        {
            Logger.Instance.MediaInfo(_entityIdentification,
                $"OnRtmJoinSuccess", true, nameof(OnRtmJoinSuccess));
        }

        public override void OnRtmJoinFailure(JOIN_CHANNEL_ERR errorCode)
        {
            Logger.Instance.MediaInfo(_entityIdentification,
                $"OnRtmJoinFailure: {errorCode}", true, nameof(OnRtmJoinFailure));
        }

        public override void OnRtmLeave(LEAVE_CHANNEL_ERR errorCode)
        {
            Logger.Instance.MediaInfo(_entityIdentification,
                $"OnRtmLeave: {errorCode}", true, nameof(OnRtmLeave));
        }

        public override void OnRtmMessageReceived(string userId, string message)
        {
            // OnMessageReceived already catches its own failures, so this catch covers the info
            // log call.
            try
            {
                OnMessageReceived(userId, message);
                Logger.Instance.MediaInfo(_entityIdentification,
                    $"OnRtmMessageReceived: {userId} {message}", true, nameof(OnRtmMessageReceived));
            }
            catch (Exception)
            {
                Common.Logger.Instance.MediaError(_entityIdentification,
                    $"{nameof(OnRtmMessageReceived)}: {userId} {message}");
            }
        }

        public override void OnRtmChannelSendMessageResult(long messageId, CHANNEL_MESSAGE_ERR_CODE state)
        {
            Logger.Instance.MediaInfo(_entityIdentification,
                $"OnRtmChannelSendMessageResult: {messageId} {state}", true, nameof(OnRtmChannelSendMessageResult));
        }

        public override void OnRtmMemberJoined(string memberId)
        {
            Logger.Instance.MediaInfo(_entityIdentification,
                $"OnRtmMemberJoined: {memberId}", true, nameof(OnRtmMemberJoined));
        }

        public override void OnRtmMemberLeft(string memberId)
        {
            Logger.Instance.MediaInfo(_entityIdentification,
                $"OnRtmMemberLeft: {memberId}", true, nameof(OnRtmMemberLeft));
        }

        private void OnMessageReceived(string userId, string message)
        {
            try
            {
                // Parsed only to read the sender's name; malformed JSON throws and the message is
                // dropped after logging, while a null result or missing sender leaves the name
                // null through the ?. chain.
                VidyoMessage chat =
                    JsonConvert.DeserializeObject<VidyoMessage>(message);
                // Ids must be decimal text within uint range: "42" gives 42u, while "abc" or
                // "4294967296" throws and the message is dropped.
                var idValue = uint.Parse(userId);
                AgoraParticipant participant = new AgoraParticipant(idValue, false, chat?.sender?.name, 0u);
                // Wraps the original JSON string, not the deserialized object.
                AgoraChatMessage chatMessage = new AgoraChatMessage(message);

                _dorriVoMessageListener.OnChatMessageReceived(participant, chatMessage);
            }
            catch (Exception)
            {
                // Every failure ends here with the user id and raw message logged, and the
                // exception is not rethrown.
                Common.Logger.Instance.MediaError(_entityIdentification,
                    $"{nameof(OnMessageReceived)}: {userId} {message}");
            }
        }
    }
}
