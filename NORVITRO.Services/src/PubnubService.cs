/*
 * Implements the socket service on PubNub. Wireup closes any existing subscription and asks the
 * server, on the user or guest endpoint, to enable PubNub. It then subscribes to the returned
 * channel through a TaltalixSubscribeCallback and starts a timer that resends presence every
 * OnlineInterval seconds. The callback's status events set Connected and raise
 * ConnectionEstablished. Messages reach the message processor only while an access token exists.
 * Send publishes on the same channel only while Connected, and Close stops the timer and
 * unsubscribes. Presence is set and read over REST, and the statuses read are broadcast by the
 * message processor.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.ResponseModels;
using GalaSoft.MvvmLight.Ioc;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Socket_Layer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PubnubApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Timers;

namespace NORVITRO.Services
{
    /// <summary>
    /// The socket service over PubNub, used when the app config asks for PubNub (see the locator and
    /// ServiceUtility.ToggleSocketConnection). Wireup tells the server to route the user's events to
    /// PubNub and subscribes to the channel it names (the user id when it names none); events go to
    /// the message processor as socket events do. Presence goes over REST, with the same heartbeat.
    /// </summary>
    public class PubnubService : ISocketService
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(PubnubService) };
        private readonly IRestClient _client;
        private readonly IMessageProcesser _messageProcesser;
        /// <summary>
        /// Null until Wireup subscribes and again after Close.
        /// </summary>
        private Pubnub _pubnub;
        /// <summary>
        /// Set by Wireup and used by Send, so Send publishes on the channel this client listens to.
        /// </summary>
        private string _channel;
        /// <summary>
        /// Presence heartbeat; it exists only between a successful Wireup and Close.
        /// </summary>
        private Timer _amLiveTimer;

        public event ReconnectEvents.OnConnectionEstablished ConnectionEstablished;

        public bool Connected { get; private set; }

        public PubnubService(IRestClient restClient)
        {
            _client = restClient;
            // The message processor comes from the container rather than the constructor.
            _messageProcesser = SimpleIoc.Default.GetInstance<IMessageProcesser>();
        }

        public async Task Wireup(bool defaulted = true)
        {
            try
            {
                // Closing first means a repeated Wireup does not leave an old timer or
                // subscription running. It also clears Connected until the new subscription
                // reports in.
                Close();
                // With no access token nothing is subscribed and Connected stays false.
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken)) return;

                var isUser = BaseGlobalVariables.Instance?.UserProfile != null;
                // A signed-in user, one with a profile, uses the user endpoint; anyone else uses
                // the guest one.
                var uri = Constants.BaseEndPoint + (isUser ? Constants.EnablePubnub : Constants.GuestEnablePubnub);
                var response = await _client.PostAsync(uri, new StringContent("{}", Encoding.UTF8, "application/json"), "{}", nameof(PubnubService), nameof(Wireup));
                var body = response != null && response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
                // The channel comes from the reply's channel field. A failed call, an empty body
                // or a missing field falls back to the user id. A guest has no user id, so a guest
                // whose reply names no channel stops at the next line.
                _channel = (string.IsNullOrWhiteSpace(body) ? null : (string)JObject.Parse(body)["channel"]) ?? BaseGlobalVariables.Instance?.UserProfile?._id;
                if (string.IsNullOrEmpty(_channel)) return;

                var callback = new TaltalixSubscribeCallback();
                callback.onConnectionEstablished += OnStatus;
                callback.onMessageReceived += OnMessage;
                // The access token becomes the PubNub auth key. The configuration is built once
                // here, so a new token takes effect only at the next Wireup.
                _pubnub = new Pubnub(new PNConfiguration
                {
                    Secure = true,
                    PublishKey = BaseGlobalVariables.Instance.AppConfig?.PubNubPublishKey,
                    SubscribeKey = BaseGlobalVariables.Instance.AppConfig?.PubNubSubscribeKey,
                    AuthKey = DorriVoConstant.Accesstoken,
                    ReconnectionPolicy = PNReconnectionPolicy.LINEAR,
                    LogVerbosity = AppConfigSettings.Logging ? PNLogVerbosity.BODY : PNLogVerbosity.NONE,
                    PubnubLog = new PlatformPubnubLog()
                });
                _pubnub.AddListener(callback);
                // Subscribe returns without waiting. Connected turns true only when the callback
                // reports Connected or Reconnected.
                _pubnub.Subscribe<string>().Channels(new[] { _channel }).Execute();

                // OnlineInterval is in seconds, so 30 gives 30000 ms. AutoReset repeats the timer
                // until Close stops it, and it runs even before PubNub reports a connection.
                _amLiveTimer = new Timer { Interval = TimeSpan.FromSeconds(AppConfigSettings.OnlineInterval).TotalMilliseconds, AutoReset = true };
                // callFromInside true lets the heartbeat report for guests too. During a call the
                // status sent is busy instead of the user's own status.
                _amLiveTimer.Elapsed += async (s, e) => await SetPresenceState(BaseGlobalVariables.Instance.CallIsOn ? "busy" : BaseGlobalVariables.Instance.UserStatus, true);
                _amLiveTimer.Start();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(Wireup));
            }
        }

        public async Task Send(JObject json)
        {
            // While disconnected, events are dropped rather than queued, and the event name is
            // logged.
            if (!Connected)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, $"Not connected, dropped {json["event"]}", nameof(Send));
                return;
            }
            await _pubnub.Publish().Channel(_channel).Message(json.ToString()).ExecuteAsync();
        }

        public void Close()
        {
            _amLiveTimer?.Stop();
            _amLiveTimer = null;
            _pubnub?.UnsubscribeAll<string>();
            _pubnub = null;
            Connected = false;
        }

        /// <summary>
        /// As on the socket: a guest reports presence only from the heartbeat or a call, and an
        /// empty status means online.
        /// </summary>
        public async Task SetPresenceState(string userStatus, bool callFromInside = false)
        {
            try
            {
                var isUser = BaseGlobalVariables.Instance?.UserProfile != null;
                // Nothing is sent without a token. A guest (no profile) is skipped unless the call
                // comes from the heartbeat or from a call.
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken) || (!isUser && !callFromInside)) return;

                // An empty or null status is sent as online.
                var json = new JObject(new JProperty("status", string.IsNullOrEmpty(userStatus) ? Constants.Stronline : userStatus));
                var uri = Constants.BaseEndPoint + (isUser ? Constants.SetUserStatus : Constants.GuestSetUserStatus);
                await _client.PutAsync(uri, new StringContent(json.ToString(), Encoding.UTF8, "application/json"), json.ToString(), "Set User Status", "Set User Status");
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SetPresenceState));
            }
        }

        public async Task GetPresenceState(List<string> userIds)
        {
            try
            {
                // Null ids are removed from the caller's own list. A null list, or one left empty,
                // sends nothing.
                userIds?.RemoveAll(x => x == null);
                if (userIds?.Any() != true) return;

                var payLoad = new JObject(new JProperty("userIds", userIds));
                var uri = Constants.BaseEndPoint + (BaseGlobalVariables.Instance?.UserProfile != null ? Constants.GetUserStatus : Constants.GuestGetUserStatus);
                var response = await _client.PostAsync(uri, new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json"), payLoad.ToString(), "Get User Status", "Get User Status");
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    var statuses = JsonConvert.DeserializeObject<ResponseUserStatusDetail>(await response.Content.ReadAsStringAsync());
                    // Only a 200 reply with a data array reaches the message processor.
                    if (statuses?.data != null)
                    {
                        _messageProcesser.BroadcastPresenceStatus(statuses.data.ToList());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetPresenceState));
            }
        }

        private void OnStatus(PNStatusCategory status)
        {
            Logger.Instance.Info(_entityIdentification, $"Pubnub Connection Status {status}", true, nameof(OnStatus));
            // Connected follows every status report, so any category other than Connected or
            // Reconnected, such as a disconnect, sets it false. ConnectionEstablished fires on
            // each connect and each reconnect.
            Connected = status == PNStatusCategory.PNConnectedCategory || status == PNStatusCategory.PNReconnectedCategory;
            if (Connected)
            {
                ConnectionEstablished?.Invoke();
            }
        }

        private void OnMessage(string message)
        {
            // Messages that arrive with no access token, for example after sign-out, are ignored.
            if (string.IsNullOrEmpty(message) || string.IsNullOrEmpty(DorriVoConstant.Accesstoken)) return;
            _messageProcesser.Process(message);
        }
    }
}
