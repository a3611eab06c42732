// Stand-in for the PubNub C# SDK (namespace PubnubApi). There is no messaging service behind it:
// subscribing reports a connected status to the listeners at once, publishing goes nowhere, and no
// message ever arrives. Only the members the client calls, written from its calls.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PubnubApi
{
    public enum PNStatusCategory
    {
        PNConnectedCategory,
        PNReconnectedCategory,
        PNDisconnectedCategory
    }

    public enum PNReconnectionPolicy
    {
        LINEAR
    }

    public enum PNLogVerbosity
    {
        NONE,
        BODY
    }

    public interface IPubnubLog
    {
        void WriteToLog(string logText);
    }

    public class PNConfiguration
    {
        public bool Secure { get; set; }
        public string PublishKey { get; set; }
        public string SubscribeKey { get; set; }
        public string AuthKey { get; set; }
        public PNReconnectionPolicy ReconnectionPolicy { get; set; }
        public string Origin { get; set; }
        public PNLogVerbosity LogVerbosity { get; set; }
        public IPubnubLog PubnubLog { get; set; }
    }

    public class PNStatus
    {
        public PNStatusCategory Category { get; set; }
    }

    public class PNMessageResult<T>
    {
        public T Message { get; set; }
        public string Channel { get; set; }
    }

    /// <summary>
    /// Receives the status changes and the messages of the channels a client subscribed to.
    /// </summary>
    public abstract class SubscribeCallback
    {
        public abstract void Message<T>(Pubnub pubnub, PNMessageResult<T> message);
        public abstract void Status(Pubnub pubnub, PNStatus status);
    }

    public class SubscribeOperation<T>
    {
        private readonly Pubnub _pubnub;
        private string[] _channels = new string[0];

        internal SubscribeOperation(Pubnub pubnub)
        {
            _pubnub = pubnub;
        }

        public SubscribeOperation<T> Channels(string[] channels)
        {
            _channels = channels ?? new string[0];
            return this;
        }

        public void Execute()
        {
            // Listeners get the connected status synchronously, on the calling thread, before
            // Execute returns. The SDK reports it later from its own thread, once the subscribe
            // request has succeeded.
            _pubnub.Subscribed(_channels, PNStatusCategory.PNConnectedCategory);
        }
    }

    public class PublishOperation
    {
        public PublishOperation Channel(string channel)
        {
            return this;
        }

        public PublishOperation Message(object message)
        {
            return this;
        }

        /// <summary>
        /// The returned task is already complete and carries no result. The SDK's ExecuteAsync
        /// gives a PNResult&lt;PNPublishResult&gt; once the server answers.
        /// </summary>
        public Task ExecuteAsync()
        {
            return Task.CompletedTask;
        }
    }

    public class Pubnub
    {
        private readonly List<SubscribeCallback> _listeners = new List<SubscribeCallback>();
        private readonly HashSet<string> _channels = new HashSet<string>();

        private readonly PNConfiguration _config;

        public Pubnub(PNConfiguration config)
        {
            _config = config;
        }

        public void SetAuthToken(string token)
        {
            _config.AuthKey = token;
        }

        public void AddListener(SubscribeCallback listener)
        {
            _listeners.Add(listener);
        }

        public SubscribeOperation<T> Subscribe<T>()
        {
            return new SubscribeOperation<T>(this);
        }

        public PublishOperation Publish()
        {
            return new PublishOperation();
        }

        /// <summary>
        /// Leaves every channel; the listeners hear a disconnected status.
        /// </summary>
        public void UnsubscribeAll<T>()
        {
            _channels.Clear();
            Notify(PNStatusCategory.PNDisconnectedCategory);
        }

        internal void Subscribed(IEnumerable<string> channels, PNStatusCategory category)
        {
            _channels.UnionWith(channels);
            Notify(category);
        }

        private void Notify(PNStatusCategory category)
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener.Status(this, new PNStatus { Category = category });
            }
        }
    }
}
