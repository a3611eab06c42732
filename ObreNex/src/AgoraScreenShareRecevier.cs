/*
 * Bridges this share process and the main DorriVo process. Outgoing notifications go through a
 * DorriVoClientWire on the loopback address, and incoming requests become AgoraScreenShareMessage
 * objects raised through MessageReceived. Two timers run on thread-pool threads. A 5-second
 * repeating health check closes the app once the client reports the main process is not alive, and
 * a 2-second share watchdog reports share failure on its first elapse unless StopShareTimer runs
 * before it. CloseAndDisposeApp is the shutdown path: it stops the health check, disposes the
 * client and closes the main window on the UI thread.
 */
using DorriVo.Common;
using DorriVo.Common.InterProcess;
using DorriVo.Common.ScreenShare;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using Newtonsoft.Json;
using System;
using System.Timers;
using System.Windows;

namespace ObreNex
{
    /// <summary>
    /// This class talks to the DorriVo app over ServiceWire communication
    /// </summary>
    public class AgoraScreenShareRecevier : IAgoraScreenShareRecevier, IDisposable
    {
        private readonly IScreenShareLog _screenShareLog;
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "AgoraScreenShareRecevier"
        };
        private bool _disposed;
        private Timer _appHealthCheckTimer;
        private Timer _shareHealthTimer;
        /// <summary>
        /// Created in the constructor and set to null by Dispose. InitializeScreenShare tolerates
        /// null, but the other notification methods call it directly.
        /// </summary>
        private DorriVoClientWire _dorriVoClient;

        /// <summary>
        /// Subscribers receive every request as an AgoraScreenShareMessage. Message names the
        /// request, and JsonData carries the serialized share data when there is any.
        /// </summary>
        public event OnMessageReceived MessageReceived;

        /// <summary>
        /// Connects the client and starts the health check at once, so checks begin as soon as the
        /// receiver exists.
        /// </summary>
        public AgoraScreenShareRecevier(IScreenShareLog screenShareLog)
        {
            _screenShareLog = screenShareLog;
            _dorriVoClient = new DorriVoClientWire("127.0.0.1");
            StartHealthCheckTimer();
        }

        public void ScreenShareSuccessNotification(bool isScreenShare, int userId)
        {
            _dorriVoClient.ScreenShareSuccessNotification(isScreenShare, userId);
            _screenShareLog.MediaInfo(_entityIdentification, $"Screen share started Successfully");
        }

        public void InitializeScreenShare()
        {
            _dorriVoClient?.InitializeScreenShare();
        }

        /// <summary>
        /// Sends a StopScreenShare message to subscribers first, then tells the main process that
        /// the share failed.
        /// </summary>
        public void ScreenShareFailedNotification(string logMessage)
        {
            StopSceenShare();
            _dorriVoClient.ScreenShareFailedNotification();
            _screenShareLog.MediaInfo(_entityIdentification, logMessage);
        }

        public void ScreenShareReJoinSuccessNotification()
        {
            _dorriVoClient.ScreenShareReJoinSuccessNotification();
            _screenShareLog.MediaInfo(_entityIdentification, "Rejoin Success sent");
        }

        public void ScreenShareStateChangedNotification(int errorType)
        {
            _dorriVoClient.ScreenShareStateChangedNotification(errorType);
            _screenShareLog.MediaInfo(_entityIdentification, "Screen share state changed, notify user as required");
        }

        /// <summary>
        /// Replaces any running health timer, unhooking its handler first so the old timer no
        /// longer calls it, then starts a new 5000 ms repeating timer.
        /// </summary>
        public void StartHealthCheckTimer()
        {
            if (_appHealthCheckTimer != null)
            {
                _appHealthCheckTimer.Stop();
                _appHealthCheckTimer.Elapsed -= OnHealthCheckTimerElapsed;
                _appHealthCheckTimer = null;
            }

            _appHealthCheckTimer = new Timer();
            var interval = 5;
            _appHealthCheckTimer.Interval = TimeSpan.FromSeconds(interval).TotalMilliseconds;
            _appHealthCheckTimer.AutoReset = true;
            _appHealthCheckTimer.Elapsed += OnHealthCheckTimerElapsed;
            _appHealthCheckTimer.Start();
            _screenShareLog.MediaInfo(_entityIdentification, $"HealthCheck: Started Screen Share Health Check Timer");
        }

        private void StopHealthCheckTimer()
        {
            if (_appHealthCheckTimer == null)
            {
                return;
            }
            _appHealthCheckTimer.Stop();
            _appHealthCheckTimer.Elapsed -= OnHealthCheckTimerElapsed;
            _appHealthCheckTimer = null;
            _screenShareLog.MediaInfo(_entityIdentification, $"HealthCheck: Stopped Screen Share Health Check Timer");
        }

        private void OnHealthCheckTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // A false answer from the main process closes this process; a true answer is only
            // logged.
            var isAlive = _dorriVoClient.ReceivedHealthCheckNotification();
            if (!isAlive)
            {
                CloseAndDisposeApp("HealthCheck: Closing share screen process, since no response from DorriVo process");
                return;
            }
            _screenShareLog.MediaInfo(_entityIdentification, $"HealthCheck: Received alive response from DorriVo process");
        }

        /// <summary>
        /// Requests the parent DorriVo app to start share
        /// </summary>
        /// <param name="agoraScreenShareData"></param>
        public void StartScreenShare(AgoraScreenShareData agoraScreenShareData)
        {
            try
            {
                // Type is set on the caller's own object before serialization, so the caller sees
                // the change.
                agoraScreenShareData.Type = ShareType.Share;
                var agoraScreenShareMessage = new AgoraScreenShareMessage();
                agoraScreenShareMessage.Message = "RequestScreenShare";
                agoraScreenShareMessage.JsonData = JsonConvert.SerializeObject(agoraScreenShareData);
                // The watchdog starts before subscribers are notified, so unless StopShareTimer is
                // called within 2 seconds the share is reported as failed.
                StartShareTimer();
                MessageReceived?.Invoke(agoraScreenShareMessage);
                _screenShareLog.MediaInfo(_entityIdentification, "Request sent to start screen share");
            }
            catch (Exception ex)
            {
                _screenShareLog.MediaError(_entityIdentification, ex.Message);
            }
        }

        public void StopSceenShare()
        {
            SendScreenShareMessage("StopScreenShare", "Screen share stopped");
        }

        public void ShareOrStopComputerAudio(AgoraScreenShareData agoraScreenShareData)
        {
            try
            {
                // Same pattern as StartScreenShare, but with the AudioShare type and no watchdog.
                agoraScreenShareData.Type = ShareType.AudioShare;
                _screenShareLog.MediaInfo(_entityIdentification, $"started");
                var agoraScreenShareMessage = new AgoraScreenShareMessage();
                agoraScreenShareMessage.Message = "ShareOrStopComputerAudio";
                agoraScreenShareMessage.JsonData = JsonConvert.SerializeObject(agoraScreenShareData);
                _screenShareLog.MediaInfo(_entityIdentification, $"about to sent computer audio message");
                MessageReceived?.Invoke(agoraScreenShareMessage);
                _screenShareLog.MediaInfo(_entityIdentification, $"completed");
            }
            catch (Exception ex)
            {
                _screenShareLog.MediaError(_entityIdentification, ex.Message);
            }
        }

        /// <summary>
        /// Forwards the health-check answer with the call state to subscribers; no JSON data is
        /// attached.
        /// </summary>
        public void ReceivedHealthCheckedMessage(bool callIsOn)
        {
            try
            {
                var agoraScreenShareMessage = new AgoraScreenShareMessage();
                agoraScreenShareMessage.Message = "HealthChecked";
                agoraScreenShareMessage.CallIsOn = callIsOn;
                MessageReceived?.Invoke(agoraScreenShareMessage);
            }
            catch (Exception ex)
            {
                _screenShareLog.MediaError(_entityIdentification, ex.Message);
            }
        }

        public void UpdateScreenShareParams(AgoraScreenShareData agoraScreenShareData)
        {
            SendScreenShareMessage("CaptureParamsUpdateRequired", "Screen capture parameters update required", agoraScreenShareData);
        }

        public void QuitScreenShareProcess()
        {
            CloseAndDisposeApp("Closing based on AppQuit request");
        }

        public void StartShareTimer()
        {
            // A timer is built only when none exists, so a second call while one is live reuses it
            // rather than adding a second timer.
            if (_shareHealthTimer == null)
            {
                _shareHealthTimer = new Timer();
                var intervalInSeconds = 2;
                _shareHealthTimer.Interval = TimeSpan.FromSeconds(intervalInSeconds).TotalMilliseconds;
                _shareHealthTimer.AutoReset = true;
                _shareHealthTimer.Elapsed += OnShareHealthTimerElapsed;
                
            }
            _shareHealthTimer.Start();
            _screenShareLog.MediaInfo(_entityIdentification, $"Started Agora Screen Share Timer");
        }


        private void OnShareHealthTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped and dropped before failure is reported, so although AutoReset
            // is true it reports once per start.
            StopShareTimer();
            ScreenShareFailedNotification("Stopped Agora Screen Share Timer");
            
        }

        public void StopShareTimer()
        {
            _shareHealthTimer?.Stop();
            // Nulling the field makes the next StartShareTimer build a fresh timer.
            _shareHealthTimer = null;
            _screenShareLog.MediaInfo(_entityIdentification, $"Stopped Agora Screen Share Timer");
        }

        public void CloseAndDisposeApp(string logMessage)
        {
            try
            {
                // The health timer is stopped before Dispose disconnects and nulls the client, so
                // polling of the main process ends first.
                _screenShareLog.MediaInfo(_entityIdentification, logMessage);
                StopHealthCheckTimer();
                Dispose();

                //Ensure it triggers the event on UI thread
                if (Application.Current?.Dispatcher.CheckAccess() == true)
                {
                   // Already on the UI thread, so the window is closed directly.
                   Application.Current.MainWindow?.Close();
                }
                else
                {
                    // From a timer or other thread the close is queued on the dispatcher. If there
                    // is no current Application, nothing is closed.
                    Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Application.Current.MainWindow?.Close();
                    }));
                }
               
            }
            catch (Exception ex)
            {
                _screenShareLog.MediaInfo(_entityIdentification, ex.Message);
            }
        }

        /// <summary>
        /// JsonData stays unset when no share data is given, as for StopScreenShare. Exceptions
        /// thrown by subscribers are caught and logged.
        /// </summary>
        private void SendScreenShareMessage(string agoraMessage, string logMessage, AgoraScreenShareData agoraScreenShareData = null)
        {
            try
            {
                var agoraScreenShareMessage = new AgoraScreenShareMessage();
                agoraScreenShareMessage.Message = agoraMessage;

                if(agoraScreenShareData != null)
                {
                    agoraScreenShareMessage.JsonData = JsonConvert.SerializeObject(agoraScreenShareData);
                }

                MessageReceived?.Invoke(agoraScreenShareMessage);
                _screenShareLog.MediaInfo(_entityIdentification, logMessage);
            }
            catch (Exception ex)
            {
                _screenShareLog.MediaError(_entityIdentification, ex.Message);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs once: _disposed is set first, then the client is disconnected and every
        /// MessageReceived subscriber is dropped, so later requests reach no one.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            if (_disposed || !dispose)
            {
                return;
            }

            _disposed = true;
            _dorriVoClient?.Disconnect();
            _dorriVoClient = null;
            MessageReceived = null;
        }
    }
}
