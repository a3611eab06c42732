/*
 * Keeps a WebSocket4Net client connected to the server for real-time events and presence, and
 * falls back to polling an HTTP journal while the socket is down. Wireup builds the timers,
 * subscribes to session and network events, creates the socket and starts connecting.
 * websocket_Opened logs in, announces presence, replays queued messages and stops polling;
 * Websocket_Closed rebuilds the socket and starts polling. Messages from the socket and from
 * polled journals both pass through Websocket_MessageReceived, and lastJournalId, set by both
 * paths, tells the poll where to resume. Messages sent while the socket is not open wait in
 * messageList and are replayed when it opens.
 */
using GalaSoft.MvvmLight.Ioc;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Socket;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Socket_Layer;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using SuperSocket.ClientEngine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using WebSocket4Net;
using Timer = System.Timers.Timer;

namespace NORVITRO.Services
{
    /// <summary>
    /// Call Wireup before the other members. Close stops the timers and drops the event
    /// subscriptions, and a later Wireup creates them again.
    /// </summary>
    public class SocketService : ISocketService
    {
        #region Variables

        /// <summary>
        /// ReinitSocket replaces this on every call instead of reusing it, and disposes the
        /// previous instance.
        /// </summary>
        private WebSocket _websocket;
        /// <summary>
        /// amLiveTimer drives the presence heartbeat; pollingTimer drives journal polling only
        /// while the socket is down. Close nulls both, and a failed heartbeat token check nulls
        /// amLiveTimer. Wireup recreates whichever one is null.
        /// </summary>
        protected Timer amLiveTimer, pollingTimer;
        /// <summary>
        /// Outgoing messages held while the socket is not open; ProcessQueueMessages replays those
        /// still within MessageRetryDuration.
        /// </summary>
        protected List<MessageQueue> messageList;
        /// <summary>
        /// Id of the last journal seen, taken from a socket message's data.journalId or from a
        /// polled journal. It is passed to GetSocketEvents so a poll fetches only what came after
        /// it.
        /// </summary>
        protected string lastJournalId;
        protected string socketMessage;
        protected readonly IJournalService journalService;
        /// <summary>
        /// Set when Websocket_Closed starts polling and cleared when the socket opens again, so a
        /// second close does not restart the timer.
        /// </summary>
        protected bool pollingStarted;
        protected readonly IMessageProcesser messageProcesser;
        /// <summary>
        /// Starts true and changes only on network availability events. While it is false, Connect,
        /// SetPresenceState and the heartbeat do nothing.
        /// </summary>
        private bool _networkState = true;
        /// <summary>
        /// Local address the socket binds to when Wireup is called with defaulted false; null lets
        /// the OS choose.
        /// </summary>
        private IPAddress _ipAddress;
        /// <summary>
        /// Keeps repeated Wireup calls from subscribing the static SystemEvents and network
        /// handlers twice; Close clears it.
        /// </summary>
        private bool _eventsSubscribed;
        /// <summary>
        /// semaphoreLock lets only one Connect run at a time, so two callers cannot both see a
        /// closed socket and both call Open. pollingLock keeps polls from overlapping.
        /// </summary>
        protected SemaphoreSlim semaphoreLock = new SemaphoreSlim(1, 1), pollingLock = new SemaphoreSlim(1, 1);

        private readonly IRestClient _client;
        private readonly IEntityIdentification entityIdentification = new EntityIdentification
        {
            EntityName = "SocketService"
        };
        /// <summary>
        /// Stays true until the first open. The first websocket_Opened only clears it; later ones
        /// stop polling.
        /// </summary>
        private bool _initialConnect = true;
        public event ReconnectEvents.OnConnectionEstablished ConnectionEstablished;

        public SocketService(IRestClient restClient)
        {
            // Both services come from the SimpleIoc default container, so they must be registered
            // before this class is constructed.
            journalService = SimpleIoc.Default.GetInstance<IJournalService>();
            messageProcesser = SimpleIoc.Default.GetInstance<IMessageProcesser>();
            this.messageList = new List<MessageQueue>();
            _client = restClient;
        }

        #endregion

        #region Properties

        public bool Connected { get; private set; }

        #endregion

        #region Re-InitalizeSocket

        /// <summary>
        /// If defaulted is true or no address is known, LocalEndPoint stays null. Otherwise the
        /// socket binds to _ipAddress with port 0, so the OS picks the port.
        /// </summary>
        private void ReinitSocket(bool defaulted = true)
        {
            _websocket?.Dispose();

            // Uses TLS 1.2, turns off Nagle batching through NoDelay, and sends a ping every 2
            // seconds to keep the connection active. Handlers are attached to this new instance
            // only.
            _websocket = new WebSocket(Constants.WSEndPoint, sslProtocols: SslProtocols.Tls12)
            {
                NoDelay = true,
                EnableAutoSendPing = true,
                AutoSendPingInterval = 2,
                LocalEndPoint = defaulted || _ipAddress == null ? null : new IPEndPoint(_ipAddress, 0)
            };

            _websocket.Opened += websocket_Opened;
            _websocket.Error += Websocket_Error;
            _websocket.Closed += Websocket_Closed;
            _websocket.MessageReceived += Websocket_MessageReceived;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only a socket that is currently open gets closed. The socket object itself stays until
        /// the next ReinitSocket disposes it.
        /// </summary>
        public virtual void Close()
        {
            Logger.Instance.Info(entityIdentification, $"{nameof(SocketService)}.Close() >>");

            if (_websocket != null && _websocket.State == WebSocketState.Open)
            {
                _websocket.Close();
            }

            // Websocket_Closed returns early while Connected is false, so a close after this point
            // starts no reconnect and no polling.
            Connected = false;
            amLiveTimer?.Stop();
            pollingTimer?.Stop();
            amLiveTimer = null;
            pollingTimer = null;

            LogToWindow("Closed!\r\n");
            // Removing the static event handlers also drops the references SystemEvents and the
            // observer hold to this instance.
            SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
            NetworkEventsObserver.NetworkAvailabilityChanged -= NetworkEventsObserver_NetworkAvailabilityChanged;
            _eventsSubscribed = false;

            Logger.Instance.Info(entityIdentification, $"{nameof(SocketService)}.Close() <<");
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Only starts opening the socket: WebSocket4Net's Open returns before the handshake
        /// completes, and success arrives through websocket_Opened. Exceptions are logged, and
        /// finally releases the semaphore.
        /// </summary>
        private async Task Connect()
        {
            try
            {
                await semaphoreLock.WaitAsync();

                // Skips when offline, when there is no access token, before ReinitSocket has
                // created a socket, or when the socket is already open or opening. Repeated calls
                // therefore never open it twice.
                var canConnect = _networkState && !string.IsNullOrEmpty(DorriVoConstant.Accesstoken) && _websocket != null &&
                        _websocket.State != WebSocketState.Open && _websocket.State != WebSocketState.Connecting;
                if (!canConnect) return;

                LogToWindow($"Connecting to {Constants.WSEndPoint}\r\n");
                _websocket.Open();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(entityIdentification, $"{nameof(SocketService)}: Connect" + ex.Message);
            }
            finally
            {
                semaphoreLock.Release();
            }
        }

        /// <summary>
        /// Sends the login event through Send, so if the socket is not open yet the request is
        /// queued or starts a connect instead of going out. With no token it returns without
        /// sending.
        /// </summary>
        private async Task Login()
        {
            try
            {
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken)) return;

                // Builds {"event":"login","data":{"token":...}} using the current access token.
                var loginRequest = JObject.Parse(@"{""event"":""login""}");
                loginRequest["data"] = new JObject { ["token"] = DorriVoConstant.Accesstoken };
                await Send(loginRequest);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex);
            }
        }

        /// <summary>
        /// The socket state picks one of three outcomes. Null, Closing or Connecting queue the
        /// message. Closed or None (-1) queue it and start Connect. The remaining state, Open,
        /// sends it at once.
        /// </summary>
        public virtual async Task Send(JObject json)
        {
            try
            {
                messageList = messageList ?? new List<MessageQueue>();
                if (IsValidWebSocketState())
                {
                    QueueMessages(json);
                    return;
                }

                if (_websocket.State == WebSocketState.Closed || (int)_websocket.State == -1)
                {
                    QueueMessages(json);
                    await Connect();
                    return;
                }

                // Login events are never written to the log, which keeps the access token out of
                // it.
                if (AppConfigSettings.Logging && json["event"]?.ToString() != "login")
                {
                    LogToWindow("SEND -> " + json.ToString(Newtonsoft.Json.Formatting.None) + "\r\n");
                }

                _websocket.Send(json.ToString());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(entityIdentification, $"{nameof(SocketService)}: Send" + ex.ToString());
            }
        }

        #region  helper methods 
        /// <summary>
        /// Despite its name, returns true when the message cannot go out now and must be queued. A
        /// null socket counts as such, which keeps the later State checks in Send from touching
        /// null.
        /// </summary>
        private bool IsValidWebSocketState()
        {
            return _websocket == null || _websocket.State == WebSocketState.Closing || _websocket.State == WebSocketState.Connecting;

        }
        /// <summary>
        /// changeStatus and isonline events are dropped instead of queued, because websocket_Opened
        /// sets presence again anyway. Every other event is appended with the current local time.
        /// </summary>
        protected void QueueMessages(JObject json)
        {
            string eventType = json["event"].ToString();

            if (eventType != "changeStatus" && eventType != "isonline")
            {
                messageList.Add(new MessageQueue { Message = json.ToString(), AttemptTime = DateTime.Now });
            }

            // Trims the list to PageSize by cutting from the end, so the oldest messages survive.
            // With PageSize 20 and 21 entries, RemoveRange(20, 1) discards the message just added.
            if (messageList.Count > BaseGlobalVariables.Instance.PageSize)
            {
                messageList.RemoveRange(BaseGlobalVariables.Instance.PageSize, messageList.Count - BaseGlobalVariables.Instance.PageSize);
            }
        }
        #endregion
        /// <summary>
        /// Sends the status by HTTP PUT, not over the socket. When not Connected it still calls
        /// Connect first so the socket starts coming up. An empty status becomes
        /// Constants.Stronline. It returns silently when IsNotInValidState is true.
        /// </summary>
        public virtual async Task SetPresenceState(string userStatus, bool callFromInside = false)
        {
            try
            {
                if (IsNotInValidState(callFromInside))
                {
                    return;
                }

                if (!Connected)
                    await Connect();

                Logger.Instance.Info(entityIdentification, $"SetPresenceState  Started");

                JObject json = null;
                json = new JObject(new JProperty("status", string.IsNullOrEmpty(userStatus) ? Constants.Stronline : userStatus));

                StringContent content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");

                // The guest endpoint is used when there is no user profile. Here that can only
                // happen when callFromInside let the call through.
                string requestUri = Constants.BaseEndPoint + (BaseGlobalVariables.Instance?.UserProfile != null ?
                    Constants.SetUserStatus : Constants.GuestSetUserStatus);

                await _client.PutAsync(requestUri, content, json.ToString(), "Set User Status", "Set User Status");
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex);
            }
        }

        /// <summary>
        /// Removes null ids from the caller's list in place and posts the rest. On a 200 response
        /// the returned statuses go to messageProcesser; other responses only log the payload. A
        /// null or emptied list sends nothing.
        /// </summary>
        public virtual async Task GetPresenceState(List<string> userIds)
        {
            try
            {
                if (!Connected)
                {
                    await Connect();
                }

                userIds?.RemoveAll(x => x == null);

                if (userIds?.Any() == true)
                {
                    JObject payLoad = new JObject(new JProperty("userIds", userIds));
                    StringContent content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");

                    string requestUri = Constants.BaseEndPoint + (BaseGlobalVariables.Instance?.UserProfile != null ?
                    Constants.GetUserStatus : Constants.GuestGetUserStatus);

                    HttpResponseMessage response = await _client.PostAsync(requestUri, content, payLoad.ToString(), "Get User Status", "Get User Status", false, false);

                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        string responseString = await response.Content.ReadAsStringAsync();
                        var responseObj = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseUserStatusDetail>(responseString);

                        if (responseObj?.data != null)
                        {
                            this.messageProcesser.BroadcastPresenceStatus(responseObj.data.ToList());
                        }
                    }
                    else
                    {
                        Logger.Instance.Info(entityIdentification, "Payload sent :" + payLoad.ToString(), true);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex);
            }
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// True means the presence update is skipped: when offline, when there is no token, or when
        /// there is no user profile and callFromInside is false.
        /// </summary>
        private bool IsNotInValidState(bool callFromInside)
        {
            return !_networkState || string.IsNullOrEmpty(DorriVoConstant.Accesstoken) || (BaseGlobalVariables.Instance?.UserProfile == null && !callFromInside);

        }

        /// <summary>
        /// Heartbeat run by amLiveTimer every OnlineInterval seconds. It checks the refresh token
        /// and sends presence again: busy during a call, otherwise the stored UserStatus. If there
        /// is no token or the check fails, the timer is stopped and nulled, so it stays off until
        /// Wireup creates a new one. Being async void, it catches all errors here.
        /// </summary>
        private async void TimerCallback(object sender, ElapsedEventArgs e = null)
        {
            try
            {
                if (!_networkState) return;

                var result = !string.IsNullOrEmpty(DorriVoConstant.Accesstoken);
                if (result)
                {
                    result = await ServiceUtility.ValidateRefreshTokenAsync("SocketService=>TimerCallback", false);
                }

                if (result)
                {
                    string status_1 = BaseGlobalVariables.Instance.CallIsOn ? "busy" : BaseGlobalVariables.Instance.UserStatus;

                    await SetPresenceState(status_1, callFromInside: true);
                }
                else
                {
                    amLiveTimer?.Stop();
                    amLiveTimer = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(entityIdentification, $"{nameof(SocketService)}: TimerCallback" + ex.ToString());
            }
        }

        /// <summary>
        /// Locking the session reports away and unlocking reports online; during a call both report
        /// busy. Other switch reasons leave the status empty, and SetPresenceState turns that into
        /// its default. Passing CallIsOn as callFromInside lets a user without a profile report
        /// busy, but not away or online.
        /// </summary>
        private async void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            Logger.Instance.Info(entityIdentification, $"{nameof(SocketService)}.SystemEvents_SessionSwitch() >>");
            string newstatus = string.Empty;
            if (e.Reason == SessionSwitchReason.SessionLock) //is Away
            {
                newstatus = BaseGlobalVariables.Instance.CallIsOn ? "busy" : "away";
            }
            else if (e.Reason == SessionSwitchReason.SessionUnlock)
            {
                newstatus = BaseGlobalVariables.Instance.CallIsOn ? "busy" : "online";
            }

            await SetPresenceState(newstatus, callFromInside: BaseGlobalVariables.Instance.CallIsOn);
            Logger.Instance.Info(entityIdentification, $"{nameof(SocketService)}.SystemEvents_SessionSwitch() <<");
        }

        /// <summary>
        /// Fetches journal events newer than lastJournalId and hands them to ProcessSocketEvent. It
        /// skips the fetch when IsValidPollingState is true, which despite the name means polling
        /// is not possible.
        /// </summary>
        protected async void PollingCallback(object sender, ElapsedEventArgs e = null)
        {
            bool bLocked = false;
            try
            {
                if (IsValidPollingState())
                {
                    return;
                }

                // The int overload of WaitAsync counts milliseconds, so this waits at most
                // PollingInterval / 5 ms. If an earlier poll still holds the lock, this tick is
                // dropped instead of starting a second fetch.
                bLocked = await pollingLock.WaitAsync(AppConfigSettings.PollingInterval / 5);
                if (!bLocked)
                    return;

                // ForceLogOut stops future ticks, but this tick still fetches.
                if (BaseGlobalVariables.Instance.ForceLogOut)
                {
                    pollingTimer.Stop();
                }

                var Socketevents = await journalService.GetSocketEvents(lastJournalId);
                if (Socketevents?.Data != null &&
                    Socketevents.Data.journals != null &&
                    Socketevents.Data.journals.Any())
                {
                    ProcessSocketEvent(Socketevents.Data);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(entityIdentification, $"{nameof(SocketService)}: PollingCallback" + ex.ToString());
            }
            finally
            {
                // Releases only when the lock was acquired, so an early return or a timed-out wait
                // does not over-release the semaphore.
                if (bLocked)
                    pollingLock.Release();
            }
        }

        /// <summary>
        /// Advances lastJournalId for every journal, including ones without metadata, so the next
        /// poll does not fetch them again. Each journal's metadata is serialized and handled on its
        /// own BackgroundWorker. The workers run concurrently, so handling order can differ from
        /// journal order.
        /// </summary>
        private void ProcessSocketEvent(JournalResponceModel socketEvents)
        {
            foreach (var item in socketEvents.journals)
            {
                lastJournalId = item._id;

                if (item.journalData != null && item.journalData.metaData != null)
                {
                    socketMessage = Newtonsoft.Json.JsonConvert.SerializeObject(item.journalData.metaData);

                    BackgroundWorker backgroundProcessEventWorker = new BackgroundWorker();
                    backgroundProcessEventWorker.DoWork +=
                        new DoWorkEventHandler(ProcessEvents_DoWork);
                    // The string is passed as the worker argument, so each worker keeps its own
                    // message even after the next journal overwrites socketMessage.
                    backgroundProcessEventWorker.RunWorkerAsync(socketMessage);
                }
            }
        }

        /// <summary>
        /// True when polling must be skipped: there is no token, polling is disabled in config, or
        /// there is no internet connection.
        /// </summary>
        private bool IsValidPollingState()
        {
            return string.IsNullOrEmpty(DorriVoConstant.Accesstoken) ||
                                !AppConfigSettings.PollingEnabled ||
                                !CheckingInternet.IsConnectedToInternet();
        }

        /// <summary>
        /// Feeds a polled message into the same handler used for live socket messages. The null
        /// sender tells Websocket_MessageReceived not to send an ack. The worker disposes itself
        /// when done.
        /// </summary>
        protected void ProcessEvents_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string Message = e.Argument as string;
                Websocket_MessageReceived(null, new MessageReceivedEventArgs(Message));
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(entityIdentification, $"{nameof(SocketService)}: ProcessEvents_DoWork" + ex.ToString());
            }
            finally
            {
                ((BackgroundWorker)sender).Dispose();
            }
        }

        /// <summary>
        /// Can be called again: timers and event subscriptions are created only when missing, but
        /// the socket is rebuilt every time. The heartbeat timer starts here. pollingTimer is only
        /// created; Websocket_Closed starts it later.
        /// </summary>
        public virtual async Task Wireup(bool defaulted = true)
        {
            try
            {
                Logger.Instance.Info(entityIdentification, $"{nameof(SocketService)}.Wireup() >>");

                if (amLiveTimer == null)
                {
                    // OnlineInterval is in seconds; for example, 30 gives an Interval of 30000 ms.
                    amLiveTimer = new Timer { Interval = TimeSpan.FromSeconds(AppConfigSettings.OnlineInterval).TotalMilliseconds };
                    amLiveTimer.Elapsed += TimerCallback;
                    amLiveTimer.AutoReset = true;
                    amLiveTimer.Start();
                }

                if (pollingTimer == null)
                {
                    // Not started here; AutoReset is set when polling actually begins.
                    pollingTimer = new Timer { Interval = TimeSpan.FromSeconds(AppConfigSettings.PollingInterval).TotalMilliseconds };
                    pollingTimer.Elapsed += PollingCallback;
                }

                if (!_eventsSubscribed)
                {
                    SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
                    NetworkEventsObserver.NetworkAvailabilityChanged += NetworkEventsObserver_NetworkAvailabilityChanged;
                    _eventsSubscribed = true;
                }

                ReinitSocket(defaulted);
                await Connect();
                // If the socket is not open yet, Send queues this login or starts Connect.
                // websocket_Opened sends another login once the handshake completes.
                await Login();

                Logger.Instance.Info(entityIdentification, $"{nameof(SocketService)}.Wireup() <<");
                Logger.Instance.Info(entityIdentification, "using socket service", true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex);
            }
        }

        /// <summary>
        /// Writes to the log only when AppConfigSettings.Logging is on.
        /// </summary>
        protected void LogToWindow(string text)
        {
            if (DorriVo.Common.AppConfigSettings.Logging)
            {
                Logger.Instance.Info(entityIdentification, text);
            }
        }

        public delegate void LogEventHandler(object sender, DorriVo.Entities.LogEventArgs args);

        /// <summary>
        /// The order matters: login, then presence, then Connected, then the replay of queued
        /// messages. This way queued events go out after the login request. ConnectionEstablished
        /// is raised last.
        /// </summary>
        private async void websocket_Opened(object sender, EventArgs e)
        {
            try
            {
                LogToWindow("Connected\r\n");
                await Login();
                var state = BaseGlobalVariables.Instance.CallIsOn ? "busy" : "online";
                await SetPresenceState(state, callFromInside: BaseGlobalVariables.Instance.CallIsOn);
                Connected = true;

                ProcessQueueMessages();

                ConnectionEstablished?.Invoke();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(entityIdentification, $"{nameof(SocketService)}: websocket_Opened" + ex.ToString());
            }
            finally
            {
                // Polling has never started before the first open, so that open only clears the
                // flag. Later opens end the fallback polling started by Websocket_Closed.
                if (!_initialConnect)
                {
                    Logger.Instance.Info(entityIdentification, "Polling stopped as socket connected");
                    pollingStarted = false;

                    // Wireup recreates a timer that Close or a failed token check nulled. It also
                    // rebuilds the socket and starts connecting again.
                    if (pollingTimer == null)
                    {
                        await Wireup();
                    }

                    pollingTimer.Stop();
                    // One last poll picks up journals recorded between the close and this reopen.
                    PollingCallback(null, null);
                }
                else
                {
                    _initialConnect = false;
                }
            }
        }

		/// <summary>
		/// Sends each queued message no older than MessageRetryDuration seconds, then clears the
		/// whole list, so older messages are dropped. With a limit of 60, a message queued 90
		/// seconds ago is discarded unsent. Without an access token nothing is sent and the queue
		/// is kept.
		/// </summary>
		protected void ProcessQueueMessages()
		{
			Logger.Instance.Info(entityIdentification, $"{nameof(SocketService)}.ProcessQueueMessages() >>");

			if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
				return;

			if (messageList != null && messageList.Any())
			{
				LogToWindow("Message Retry started : " + messageList.Count);
				foreach (var item in messageList)
				{
					var timeDiff = DateTime.Now.ToLocalTime().Subtract(item.AttemptTime);
					if (timeDiff.TotalSeconds <= AppConfigSettings.MessageRetryDuration)
						_websocket.Send(item.Message);
				}

				messageList.Clear();
			}

			Logger.Instance.Info(entityIdentification, $"{nameof(SocketService)}.ProcessQueueMessages() <<");
		}

		/// <summary>
		/// Acts only when a connected socket closes while the user is logged in. After Close, which
		/// sets Connected false, or after a logout that removes the token or sets ForceLogOut, it
		/// returns early.
		/// </summary>
		private async void Websocket_Closed(object sender, EventArgs e)
        {
            try
            {
                if (!Connected || BaseGlobalVariables.Instance.ForceLogOut || string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return;
                }
                Logger.Instance.Info(entityIdentification, $"{nameof(SocketService)}: Closed" + e?.ToString() + sender?.ToString(), true);

                Connected = false;
                // Called with no argument, so the new socket uses the default local endpoint and
                // drops any address binding from a network change.
                ReinitSocket();
                await Connect();

                // Polling starts once per outage and only for a user with a profile. The direct
                // PollingCallback call fetches at once instead of waiting a full interval.
                if (!pollingStarted && pollingTimer != null && BaseGlobalVariables.Instance.UserProfile != null)
                {
                    Logger.Instance.Info(entityIdentification, "Polling started as socket closed", true);

                    pollingStarted = true;
                    pollingTimer.AutoReset = true;
                    pollingTimer.Start();
                    PollingCallback(null, null);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(entityIdentification, ex.ToString());
            }
        }

        /// <summary>
        /// Only logs the error; reconnecting is left to Websocket_Closed.
        /// </summary>
        private void Websocket_Error(object sender, ErrorEventArgs e)
        {
            try
            {
                Logger.Instance.Info(entityIdentification, $"{nameof(SocketService)}: Websocket_Error" + e.Exception.ToString(), true);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(entityIdentification, ex.ToString());
            }
        }

        /// <summary>
        /// Handles live messages, where sender is the socket, and polled journals, where sender is
        /// null. It records the journal id, acks live messages and then dispatches the message.
        /// </summary>
        protected async void Websocket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            try
            {
                // Also skips bodies made only of empty objects: "{}" becomes "" after the Replace.
                if (string.IsNullOrEmpty(e?.Message) || string.IsNullOrEmpty(e.Message.Replace("{}", "")))
                {
                    return;
                }

                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return;
                }

                ParseWebSocketMessage(e.Message);
                // Parses the message a second time to get the event name; a message without one
                // gives a null event type.
                string eventType = JObject.Parse(e.Message)["event"]?.ToString();
                await SendAcknowledgementEvent(sender, eventType);
                HandleUnauthorizedEvent(eventType, e.Message);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex);
            }
        }

        /// <summary>
        /// Reacts only when availability actually changes. It then rewires when no address is given
        /// or the address differs from the last one. With an address, Wireup binds the new socket
        /// to it; without one, the OS chooses.
        /// </summary>
        private async void NetworkEventsObserver_NetworkAvailabilityChanged(NetworkAvailability networkAvailability)
        {
            if (_networkState == networkAvailability.IsAvailable)
            {
                return;
            }

            // Updated before Wireup so Connect sees the new state. Going offline with a new or
            // missing address still rebuilds the socket, but Connect does not open it.
            _networkState = networkAvailability.IsAvailable;

            try
            {
                bool isDefault = networkAvailability.IPAddress == null;

                if (isDefault || !Equals(_ipAddress, networkAvailability.IPAddress))
                {
                    _ipAddress = networkAvailability.IPAddress;

                    Logger.Instance.Info(entityIdentification, $"Adapter Changed {isDefault} {_ipAddress}", true);

                    await Wireup(isDefault);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex);
            }
        }

        //  helper methods 

        private void ParseWebSocketMessage(string message)
        {
            // Invalid JSON throws here; the try block in Websocket_MessageReceived catches it and
            // the message is dropped.
            var jobject = JObject.Parse(message);
            var obj = jobject["data"];

            // Only a data value that is an object with a journalId moves the polling position.
            if (obj is JObject && obj["journalId"] != null)
            {
                lastJournalId = obj["journalId"].ToString();
            }

            if (DorriVo.Common.AppConfigSettings.Logging)
            {
                LogToWindow("RECV <- " + message + "\r\n");
            }
        }

        /// <summary>
        /// Login replies are checked for "Unauthorized" and never passed to messageProcesser; every
        /// other event goes to it. On an unauthorized reply the heartbeat timer is stopped and a
        /// token refresh is tried, but only if the timer was still running, so repeated replies
        /// trigger one refresh.
        /// </summary>
        private void HandleUnauthorizedEvent(string eventType, string message)
        {
            if (eventType == "login")
            {
                if (message.Contains("Unauthorized"))
                {
                    Logger.Instance.Info(entityIdentification, "Unauthorized socket event recevied", true);
                    // Runs on the UI dispatcher. Application.Current is null outside a WPF
                    // application, and then nothing runs.
                    Application.Current?.Dispatcher.Invoke(new Action(async () =>
                    {
                        try
                        {
                            if (amLiveTimer != null)
                            {
                                amLiveTimer.Stop();
                                amLiveTimer = null;
                                await ServiceUtility.ValidateRefreshTokenAsync("SocketService=>HandleUnauthorizedEvent", false);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Instance.Error(entityIdentification, ex);
                        }
                    }));
                }
            }
            else
            {
                messageProcesser.Process(message);
            }
        }

        /// <summary>
        /// Acks only live messages, identified by a non-null sender. The timestamp is whole seconds
        /// since the Unix epoch in UTC; a time 90.7 seconds past the epoch gives 90.
        /// </summary>
        private async Task SendAcknowledgementEvent(object sender, string eventType)
        {
            if (sender != null)
            {
                TimeSpan t = (DateTime.UtcNow - new DateTime(1970, 1, 1));
                int secondsSinceEpoch = (int)t.TotalSeconds;

                SocketAck ackEvent = new SocketAck
                {
                    @event = "ack",
                    data = new SocketAckData
                    {
                        originalEvent = eventType,
                        timestamp = secondsSinceEpoch
                    }
                };

                // Goes through Send, so an ack for a socket that has just closed is queued like
                // any other message.
                await Send(JObject.FromObject(ackEvent));
            }
        }
        #endregion
    }

    /// <summary>
    /// One queued outgoing message: Message holds the serialized JSON and AttemptTime the local
    /// time it was queued. On replay, AttemptTime is checked against MessageRetryDuration.
    /// </summary>
    public class MessageQueue
    {
        public string Message { get; set; }
        public DateTime AttemptTime { get; set; }
    }
}
