using DorriVo.Common;
using Newtonsoft.Json;
using PubnubApi;
using System;

namespace NORVITRO.Services
{
    /// <summary>
    /// PubNub listener: passes connection status changes and messages (as JSON text) on to the
    /// service that subscribed.
    /// </summary>
    public class TaltalixSubscribeCallback : SubscribeCallback
    {
        public event Action<PNStatusCategory> onConnectionEstablished;
        public event Action<string> onMessageReceived;

        public override void Status(Pubnub pubnub, PNStatus status)
        {
            onConnectionEstablished?.Invoke(status.Category);
        }

        public override void Message<T>(Pubnub pubnub, PNMessageResult<T> message)
        {
            object body = message == null ? null : (object)message.Message;
            var text = body as string ?? JsonConvert.SerializeObject(body);
            onMessageReceived?.Invoke(text);
        }
    }

    /// <summary>
    /// Sends the PubNub SDK's own log lines to the application log.
    /// </summary>
    public class PlatformPubnubLog : IPubnubLog
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(PlatformPubnubLog) };

        public void WriteToLog(string logText)
        {
            Logger.Instance.Info(_entityIdentification, logText, false, nameof(WriteToLog));
        }
    }
}
