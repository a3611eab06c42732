/*
 * Runs the hidden screen-share window: it receives commands from a host process through
 * AgoraScreenShareRecevier, turns them into Agora connector calls, and reports results back
 * through the same controller. It passes itself to the connector factory as the event receiver, so
 * connector callbacks land in its On...Event methods. A RequestScreenShare message stores the
 * share parameters and starts a 100 ms timer that calls JoinChannel while the connector is Idle;
 * the join success callback then starts a screen or window share and sets _isScreenShareGoing.
 * That flag and the connector State, which this file sets only to Idle or Connected, gate the
 * other handlers. Join timeouts and join errors reported by the event handler end in
 * NotifyScreenShareError, which resets State to Idle and tells the host.
 */
using agora.rtc;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using DorriVo.Common.InterProcess;
using DorriVo.Common;
using DorriVo.Common.ScreenShare;
using DorriVo.Entities.Enums;

namespace ObreNex
{
    public partial class MainWindow : Window,  IAgoraEventReceiver
    {
        /// <summary>
        /// Win32 HWND_MESSAGE value; passed to SetParent in OnSourceInitialized to turn this window
        /// into a message-only window.
        /// </summary>
        private const int HWND_MESSAGE = -3;

        /// <summary>
        /// Link to the host process: raises MessageReceived for host commands and carries success,
        /// failure and state notifications back.
        /// </summary>
        private AgoraScreenShareRecevier _screenShareController;
        private IAgoraConnector _agoraConnector;
        private IScreenShareLog _screenShareLog;
        /// <summary>
        /// Parameters of the current share; replaced by RequestScreenShare,
        /// ShareOrStopComputerAudio and CaptureParamsUpdateRequired messages and read by every
        /// join, start and stop call.
        /// </summary>
        private AgoraScreenShareData _agoraScreenShareData;
        /// <summary>
        /// Join retry timer; recreated by each JoinChannel call and stopped once a join is
        /// accepted, times out or throws.
        /// </summary>
        private System.Timers.Timer _connectTimer;

        /// <summary>
        /// Ticks since the last JoinChannel call; compared with the timeout in OnConnectTimerTick.
        /// </summary>
        private int _connectCount;
        /// <summary>
        /// True from a successful join and share start until StopScreenShare; it blocks new joins
        /// and share-error notifications and gates the HealthChecked and
        /// CaptureParamsUpdateRequired handling.
        /// </summary>
        private bool _isScreenShareGoing = false;

        private IntPtr _hwnd;
        private IntPtr _oldParent;

        // to allow setting the parent process as hwnd of screeshare
        [DllImport("user32.dll")]
        private static extern IntPtr SetParent(IntPtr hwnd, IntPtr hwndNewParent);

        /// <summary>
        /// Built from the controller and the loopback address; closed and cleared in
        /// OnMainWindowClosing.
        /// </summary>
        private ScreenShareHostWire _screenShareHostWire;

        private static IEntityIdentification entityIdentification = new EntityIdentification()
        {
            EntityName = nameof(MainWindow)
        };

        public MainWindow()
        {
            InitializeComponent();

            // The Loaded handler does all the setup; Closing tears the same objects down.
            Loaded += OnMainWindowLoaded;
            Closing += OnMainWindowClosing;

            _screenShareLog = new ScreenShareLog();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            if (PresentationSource.FromVisual(this) is System.Windows.Interop.HwndSource source)
            {
                _hwnd = source.Handle;

                // SetParent returns the previous parent, which is kept in _oldParent.
                _oldParent = SetParent(_hwnd, (IntPtr)HWND_MESSAGE);

                // the child has to be also visible otherwise it would show up as black screen on the parent process
                // but first need to hide it as to not to appear on JM login window
                Visibility = Visibility.Hidden;
            }
        }

        private void OnMainWindowLoaded(object sender, RoutedEventArgs e)
        {
            _screenShareLog.MediaInfo(entityIdentification, "ObreNex load started");
            string[] args = Environment.GetCommandLineArgs();
            // Expects at least two arguments after the executable path; args[1] is used as the
            // Agora app id below.
            _screenShareLog.MediaInfo(entityIdentification, "Command Line Args :" + args[1]?.ToString() + " " + args[2]?.ToString());
            // starting ObreNex
            _screenShareController = new AgoraScreenShareRecevier(_screenShareLog);
            _screenShareHostWire = new ScreenShareHostWire(_screenShareController, _screenShareLog, "127.0.0.1");
            // The handler and the connector are in place before InitializeScreenShare runs; the
            // message handlers use _agoraConnector without a null check.
            _screenShareController.MessageReceived += OnScreenShareMessageReceived;

            // Initialize the screen share below 
            InitAgora(args[1]);

            _screenShareController.InitializeScreenShare();

            _screenShareLog.MediaInfo(entityIdentification, "ObreNex load completed");
        }

        private void InitAgora(string appId)
        {
            // The connector is created and initialised once; a later call keeps the first app id.
            if (_agoraConnector == null)
            {
                _agoraConnector = AgoraConstructor.CreateAgoraConnector(this, _screenShareLog);
                _agoraConnector.Initialise(new AgoraConnectorInit() { AppId = appId});
            }
        }

        private void OnScreenShareMessageReceived(AgoraScreenShareMessage agoraScreenShareMessage)
        {
            switch (agoraScreenShareMessage.Message)
            {
                case "RequestScreenShare":
                    // Forced to Idle so the first timer tick attempts a join instead of waiting
                    // for the timeout.
                    _agoraConnector.State = TaltalixConnectorState.TaltalixConnectorstateIdle;
                    _screenShareController.StopShareTimer();
                    _agoraScreenShareData = JsonConvert.DeserializeObject<AgoraScreenShareData>(agoraScreenShareMessage.JsonData);
                    _screenShareLog.MediaInfo(entityIdentification, $"Request to start screen share recevied, joining the channel App Id:{_agoraScreenShareData.AppId}," +
                        $"Channel: {_agoraScreenShareData.Channel}, UserId: {_agoraScreenShareData.UserId}, Monitor Index: {_agoraScreenShareData.MonitorIndex}, " +
                        $"Window Id: {_agoraScreenShareData.WindowId}, width: {_agoraScreenShareData.Width}, " +
                        $"height: {_agoraScreenShareData.Height}, fps: {_agoraScreenShareData.Fps}, bitrate: {_agoraScreenShareData.Bitrate}, orientation: {_agoraScreenShareData.Orientation}");
                    // Returns at once while a share is running, so a request during an active
                    // share does not rejoin.
                    JoinChannel();
                    break;
                case "StopScreenShare":
                    _screenShareLog.MediaInfo(entityIdentification, "Request to stop screen share recevied");
                    StopScreenShare();
                    break;
                case "ShareOrStopComputerAudio":
                    // Replaces the share parameters even when the log below then reports null
                    // data.
                    _agoraScreenShareData = JsonConvert.DeserializeObject<AgoraScreenShareData>(agoraScreenShareMessage.JsonData);
                    if (_agoraScreenShareData != null)
                    {
                        _screenShareLog.MediaInfo(entityIdentification, $"Request to stop or stop computer audio recevied {_agoraScreenShareData.IsComputerAudioShared}");
                        ShareOrStopComputerAudio();
                    }
                    else
                    {
                        _screenShareLog.MediaError(entityIdentification, $"AgoraScreenShareData is null on ShareOrStopComputerAudio");
                    }
                    break;
                default:
                    // Messages not matched here go to the second switch; ones unknown there too
                    // are ignored.
                    OnOtherScreenShareMessageReceived(agoraScreenShareMessage);
                    break;
            }
        }

        private void OnOtherScreenShareMessageReceived(AgoraScreenShareMessage agoraScreenShareMessage)
        {
            switch (agoraScreenShareMessage.Message)
            { 
                case "HealthChecked":
                    { 
                        // Stops only a running share whose host reports no call in progress.
                        if (_isScreenShareGoing && !agoraScreenShareMessage.CallIsOn)
                        { 
                            _screenShareLog.MediaInfo(entityIdentification, "Stopping screen share since no active meeting");
                            StopScreenShare();
                        }
                        break;
                    }
                case "CaptureParamsUpdateRequired":
                    { 
                        // Ignored when no share is running, leaving _agoraScreenShareData
                        // unchanged.
                        if (_isScreenShareGoing)
                        { 
                            _agoraScreenShareData = JsonConvert.DeserializeObject<AgoraScreenShareData>(agoraScreenShareMessage.JsonData);
                            _agoraConnector.UpdateCaptureParameters(_agoraScreenShareData);
                            _screenShareLog.MediaInfo(entityIdentification, "New window opened, ScreenCaptureParameters update required");
                        }
                        break;
                    }
            }
        }

        private void StopScreenShare()
        {          
            // Cleared first so a pending timer tick returns at once and NotifyShareScreen can
            // report errors again.
            _isScreenShareGoing = false;
            StopConnectorTimer();
            _agoraConnector.StopScreenShare(_agoraScreenShareData);
            // A false result forces State to Idle at once; on success Idle is set later by
            // OnLeaveChannelSuccessEvent when the leave callback arrives.
            if (!_agoraConnector.LeaveChannel())
            {
                OnLeaveChannelFailureEvent();
            }
        }

        private void ShareOrStopComputerAudio()
        {
            // Restarts the share in place: stops it, reapplies the channel profile from the new
            // data, then starts a screen or window share again without leaving the channel.
            _agoraConnector.StopScreenShare(_agoraScreenShareData);
            _agoraConnector.SetChannelProfile(_agoraScreenShareData);
            if (_agoraScreenShareData.IsScreenShare)
            {
                _screenShareLog.MediaInfo(entityIdentification, "Joined channel, now starting screen share");
                _agoraConnector.StartScreenShare(_agoraScreenShareData);
            }
            else
            {
                _screenShareLog.MediaInfo(entityIdentification, $"Joined channel, now starting window share {_agoraScreenShareData.WindowId}");
                _agoraConnector.StartWindowShare(_agoraScreenShareData);
            }
        }

        /// <summary>
        /// Starts a timer here that joins into the channel.
        /// </summary>
        public void JoinChannel()
        {
            if (_isScreenShareGoing)
            {
                return;
            }
            try
            {
                // Resets the attempt count so each request gets the full timeout.
                _connectCount = 0;
                // Polls every 100 ms. A new timer is made on each call and the old one is
                // disposed.
                if (_connectTimer != null)
                {
                    _connectTimer.Elapsed -= OnConnectTimerTick;
                    _connectTimer.Dispose();
                }
                _connectTimer = new System.Timers.Timer();
                _connectTimer.Interval = Convert.ToInt32(100);
                _connectTimer.Elapsed += OnConnectTimerTick;                
                _connectTimer.Start();
                _screenShareLog.MediaInfo(entityIdentification, "Started Agora connector Timer");
            }
            catch (System.Exception ex)
            {
                _screenShareLog.MediaError(entityIdentification, ex.ToString());
            }
        }

        /// <summary>
        /// Each tick tries a join while State is Idle, waits while it is not, and gives up once
        /// _connectCount passes the timeout.
        /// </summary>
        private void OnConnectTimerTick(object sender, EventArgs e)
        {
            if (_isScreenShareGoing)
            {
                return;
            }
            try
            {
                // Stopped at the start of every tick and restarted only in the retry branches, so
                // success, timeout or an exception leaves it stopped.
                _connectTimer.Stop();
                _connectCount++;
                // Ticks are 100 ms apart, so the constant is scaled by ten; for example, a value
                // of 3 allows 30 ticks and gives up on tick 31, about 3.1 seconds in.
                int connectorTimeOut = Convert.ToInt32(AgoraMessageConstants.VidyoConnectorTimeOut) * 10;
                _screenShareLog.MediaInfo(entityIdentification, $"Vidyo connector state: {_agoraConnector.State}");

                if (_agoraConnector.State == TaltalixConnectorState.TaltalixConnectorstateIdle)
                {
                    _screenShareLog.MediaInfo(entityIdentification, $"Attempting to connect to Room As Guest count: {_connectCount}");
                    // True means the join was started; State becomes Connected only later, in
                    // OnJoinChannelSuccessEvent.
                    var result =_agoraConnector.JoinChannel(_agoraScreenShareData);
                    if (result)
                    {
                        StopConnectorTimer();
                        _screenShareLog.MediaInfo(entityIdentification, "JoinChannel initiated " + _agoraScreenShareData.Channel + " " + _agoraScreenShareData.UserId);
                    }
                    else
                    {
                        _screenShareLog.MediaInfo(entityIdentification, $"Attempt Number {_connectCount} of AgoraConnectorJoinChannel failed.");
                        // State is still Idle here, so OnJoinChannelFailureEvent does report the
                        // failure.
                        if (_connectCount > connectorTimeOut)
                        {
                            StopConnectorTimer();
                            OnJoinChannelFailureEvent();
                        }
                        else
                        {
                            _connectTimer.Start();
                        }
                    }
                }
                else if (_connectCount > connectorTimeOut)
                {
                    StopConnectorTimer();
                    _screenShareLog.MediaInfo(entityIdentification, $"Attempt Number {_connectCount} of AgoraConnectorJoinChannel failed because of timeout.");
                    // Reported directly: OnJoinChannelFailureEvent acts only while Idle, which
                    // this branch never is.
                    NotifyScreenShareError();
                }
                else
                {
                    // State is not Idle, so this tick makes no attempt and only waits for the next
                    // one.
                    _connectTimer.Start();
                }
            }
            catch (System.Exception ex)
            {
                // An exception stops retrying; it is logged but not reported to the host.
                StopConnectorTimer();
                _screenShareLog.MediaError(entityIdentification, ex.ToString());
            }
        }

        private void StopConnectorTimer()
        {
            if (_connectTimer != null)
            {
                _connectTimer.Stop();
                _screenShareLog.MediaInfo(entityIdentification, "Stopped Agora connector Timer");
            }
        }

        public void NotifyShareScreen(bool isError)
        {
            // notify on error but wait for 'LOCAL_VIDEO_STREAM_STATE_CAPTURING' state
            if (isError && !_isScreenShareGoing)
            {
                NotifyScreenShareError();
            }
        }

        public void OnJoinChannelSuccessEvent()
        {
            // Stops any remaining retry so no further join is attempted.
            StopConnectorTimer();
            _agoraConnector.State = TaltalixConnectorState.TaltalixConnectorstateConnected;

            // IsScreenShare selects sharing the screen; otherwise the window named by WindowId is
            // shared.
            if (_agoraScreenShareData.IsScreenShare)
            {
                _screenShareLog.MediaInfo(entityIdentification, "Joined channel, now starting screen share");
                _agoraConnector.StartScreenShare(_agoraScreenShareData);
            }
            else
            {
                _screenShareLog.MediaInfo(entityIdentification, $"Joined channel, now starting window share {_agoraScreenShareData.WindowId}");
                _agoraConnector.StartWindowShare(_agoraScreenShareData);
            }

            // Set after the start call, which also ends join-time error reporting through
            // NotifyShareScreen.
            _isScreenShareGoing = true;
        }

        public void OnJoinChannelFailureEvent()
        {
            // Example: a connection failure after a successful join finds State Connected and is
            // ignored.
            if (_agoraConnector.State == TaltalixConnectorState.TaltalixConnectorstateIdle)
            {
                _screenShareLog.MediaError(entityIdentification, "Joining channel failed");
                NotifyScreenShareError();
            }
        }

        public void OnLeaveChannelSuccessEvent()
        {
            // Null-tolerant because the leave callback is queued on the dispatcher and can run
            // after OnMainWindowClosing has set _agoraConnector to null.
            if (_agoraConnector != null)
            {
                _agoraConnector.State = TaltalixConnectorState.TaltalixConnectorstateIdle;
            }
            _screenShareLog?.MediaInfo(entityIdentification, "Leave channel success");
        }

        private void OnLeaveChannelFailureEvent()
        {
            _agoraConnector.State = TaltalixConnectorState.TaltalixConnectorstateIdle;
            _screenShareLog.MediaError(entityIdentification, "Leave channel failure");
        }

        public void OnScreenShareStartSuccessEvent()
        {
            // Success is reported to the host only for METRICS shares; other types send nothing.
            if (_agoraScreenShareData.Type == ShareType.METRICS)
            {
                _screenShareController.ScreenShareSuccessNotification(_agoraScreenShareData.IsScreenShare, _agoraScreenShareData.UserId);
                _screenShareLog.MediaInfo(entityIdentification, "Screen share started successfully");
            }
        }

        public void OnScreenShareStateChangedEvent(int errorType)
        {
            _screenShareLog.MediaInfo(entityIdentification, $"Screen share video state changed to {errorType}");
            _screenShareController.ScreenShareStateChangedNotification(errorType);
        }

        public void ScreenShareReJoinSuccessNotification()
        {
            _screenShareController.ScreenShareReJoinSuccessNotification();
        }

        public void StartShareTimer()
        {
            _screenShareController.StartShareTimer();
        }

        public void StopShareTimer()
        {
            _screenShareController.StopShareTimer();
        }

        private void NotifyScreenShareError()
        {
            // Leaves only if joined; State is then forced to Idle without waiting for the leave
            // callback.
            if (_agoraConnector.State == TaltalixConnectorState.TaltalixConnectorstateConnected)
            {
                _agoraConnector.LeaveChannel();
            }

            _agoraConnector.State = TaltalixConnectorState.TaltalixConnectorstateIdle;
            _screenShareLog.MediaError(entityIdentification, "Screen share start failure");
            _screenShareController.ScreenShareFailedNotification("Screen share didn't start, notify user about it");
        }

        private void OnMainWindowClosing(object sender, CancelEventArgs e)
        {
            _screenShareLog.MediaInfo(entityIdentification, "Destroying connector");
            // Unsubscribed first so no host message reaches the handlers while the timer, wire and
            // connector are torn down.
            _screenShareController.MessageReceived -= OnScreenShareMessageReceived;

            if (_connectTimer != null)
            {
                _connectTimer.Stop();
                _connectTimer.Dispose();
            }

            if (_screenShareHostWire != null)
            {
                _screenShareHostWire.CloseConnection();
                _screenShareHostWire = null;
            }

            if (_agoraConnector != null)
            {
                // Nulled after disposal so OnLeaveChannelSuccessEvent skips the connector if its
                // queued callback runs later.
                _agoraConnector.Dispose();
                _agoraConnector = null;
            }
        }
    }
}
