/*
 * Runs a separate screen-share executable and talks to it: StartScreenShareProcess launches
 * ObreNex.exe from the assembly folder with the app id and channel name as arguments, and
 * InitializeScreenShare builds a ScreenShareClientWire to the loopback address that carries later
 * commands. Before StartScreenShare or UpdateScreenShareParams send anything, a health-check
 * message goes over the wire. When that check fails, the process is relaunched with the remembered
 * app id and channel, the wire is cleared and the caller waits two seconds. The Notification
 * methods publish share-state messages on the MvvmLight Messenger.Default for any registered
 * recipients and log each one.
 */
using DorriVo.Common.InterProcess;
using DorriVo.Entities.Messages;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.ScreenShare;
using NORVITRO.Services.Interfaces;

namespace DorriVo.Services
{
    public class DorriVoClientMessaging : IDorriVoClientMessaging
    {
        /// <summary>
        /// Tags every log entry written by this class with its name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification()
        { EntityName = nameof(DorriVoClientMessaging) };
        /// <summary>
        /// Stored by StartScreenShareProcess so ReInitialiseScreenShareProcessIfClosed can relaunch
        /// with the same app id and channel name; both stay null until the first launch.
        /// </summary>
        private string _appId;
        private string _channelName;
        /// <summary>
        /// Taken only around the health-check send, so concurrent health checks do not write to the
        /// wire at the same time.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// Guard that turns StartScreenShareProcess into a no-op after the first launch; only
        /// ReInitialiseScreenShareProcessIfClosed clears it.
        /// </summary>
        private bool _isProcessStarted;
        /// <summary>
        /// Connection to the screen-share process; null until InitializeScreenShare runs and
        /// cleared again after each relaunch, so every use of it checks for null.
        /// </summary>
        private ScreenShareClientWire _screenShareClientWire;
        private readonly IRoomConnectStatus _roomConnectStatus;
        /// <summary>
        /// Folder in which ObreNex.exe is looked up, captured once at construction.
        /// </summary>
        private readonly string _assemblyDirectoryPath;

        public DorriVoClientMessaging(IRoomConnectStatus roomConnectStatus)
        {
            _roomConnectStatus = roomConnectStatus;
            _assemblyDirectoryPath = BaseGlobalVariables.Instance.AssemblyDirectoryPath;
        }

        /// <summary>
        /// Start screen share process
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="channelName"></param>
        /// <returns></returns>
        public async Task StartScreenShareProcess(string appId, string channelName)
        {
            // Second and later calls return at once without storing the new app id or channel
            // name.
            if (_isProcessStarted)
            {
                return;
            }

            _appId = appId;
            _channelName = channelName;
            // The flag is set before the launch, so a call that arrives while the launch is still
            // being awaited also returns early.
            _isProcessStarted = true;

            var screenShareProcessFile = Path.Combine(_assemblyDirectoryPath, "ObreNex.exe");

            // The two values are joined by one space, e.g. app id a1 and channel room7 give the
            // command line a1 room7.
            var startInfo = new ProcessStartInfo(screenShareProcessFile)
            {
                // set the parameter
                Arguments = $"{_appId} {_channelName}",
            };
            // Process.Start runs on a thread-pool task so the calling thread is not held during
            // the launch; the returned Process is not kept, and an exception from Process.Start
            // surfaces through this await.
            await Task.Factory.StartNew(() =>
            {
                // Start process and pass arguments
                return Process.Start(startInfo);
            });
            DorriVo.Common.Logger.Instance.Info(_entityIdentification, $"Screen share process started", true, nameof(StartScreenShareProcess));
        }

        /// <summary>
        /// Rise event for screen share failed
        /// </summary>
        public void ScreenShareFailedNotification()
        {
            // Sends a fixed code of -1, whereas ScreenShareStateChangedNotification forwards the
            // code it is given; subscribers receive both as ShareFailed.
            Messenger.Default.Send(new ShareFailed(-1));
            Logger.Instance.LogError(_entityIdentification, "Screen share didn't start, notify user about it",
                nameof(ScreenShareFailedNotification));
        }

        /// <summary>
        /// Rise event for on off Screen Share
        /// </summary>
        /// <param name="isScreenShare"></param>
        /// <param name="userId"></param>
        public void ScreenShareSuccessNotification(bool isScreenShare, int userId)
        {
            // Carries both the on/off flag and the id of the sharing user, so subscribers can tell
            // who changed the sharing state.
            Messenger.Default.Send(new ShareSuccess() { IsScreenShare = isScreenShare, ShareUserId = userId });
            Logger.Instance.Info(_entityIdentification, "Screen share started Successfully",
                methodName: nameof(ScreenShareSuccessNotification));
        }

        /// <summary>
        /// Notify event for Rejoin
        /// </summary>
        public void ScreenShareReJoinSuccessNotification()
        {
            Messenger.Default.Send(new ShareRejoin());
            Logger.Instance.Info(_entityIdentification, "Screen share rejoin started Successfully",
                methodName: nameof(ScreenShareReJoinSuccessNotification));
        }

        /// <summary>
        /// Notify event for stop screen share
        /// </summary>
        public void ScreenShareStoppedNotification()
        {
            Messenger.Default.Send(new ShareStopped());
            Logger.Instance.Info(_entityIdentification, "Screen share rejoin started Successfully",
               methodName: nameof(ScreenShareStoppedNotification));
        }

        /// <summary>
        /// Notify event for screen share started
        /// </summary>
        public void ScreenShareReStartedNotification()
        {
            Messenger.Default.Send(new ShareReStarted());
            Logger.Instance.Info(_entityIdentification, "Screen share rejoin started Successfully",
                methodName: nameof(ScreenShareReStartedNotification));
        }

        /// <summary>
        /// Rise event for state change
        /// </summary>
        /// <param name="errorType"></param>
        public void ScreenShareStateChangedNotification(int errorType)
        {
            Messenger.Default.Send(new ShareFailed(errorType));
            Logger.Instance.Info(_entityIdentification, "Screen share state changed, notify user as required",
                methodName: nameof(ScreenShareStateChangedNotification));
        }

        /// <summary>
        /// Called when we get health check notification
        /// </summary>
        /// <returns></returns>
        public bool ReceivedHealthCheckNotification()
        {
            try
            {
                lock (_lockObject)
                {
                    // The null-conditional with ?? false makes a missing wire count as a failed
                    // check; the current CallIsOn value goes with the message, and true is
                    // returned only when the send reports success.
                    if (_screenShareClientWire?.SendHealthCheckedMessage(BaseGlobalVariables.Instance.CallIsOn) ?? false)
                    {
                        Logger.Instance.Info(_entityIdentification, "Sent health checked notification",
                            methodName: nameof(ReceivedHealthCheckNotification));
                        return true;
                    }

                    Logger.Instance.LogWarningMessage(_entityIdentification, "Failed to send health checked notification",
                        methodName: nameof(ReceivedHealthCheckNotification));
                }
            }
            catch (Exception e)
            {
                // An exception from the send is logged as a warning and becomes a false result
                // instead of propagating.
                Logger.Instance.LogWarningMessage(_entityIdentification, e.ToString(),
                    nameof(ReceivedHealthCheckNotification));
            }

            return false;
        }

        /// <summary>
        /// initialize process and start calling the service
        /// </summary>
        public void InitializeScreenShare()
        {
            // A new wire is built when none exists or when the existing one has no TcpClient; a
            // wire that has a TcpClient is kept as it is.
            if (_screenShareClientWire?.TcpClient == null)
            {
                _screenShareClientWire = new ScreenShareClientWire("127.0.0.1");
            }
            Logger.Instance.Info(_entityIdentification, "Screen share client initialized",
                methodName: nameof(InitializeScreenShare));
        }

        /// <summary>
        /// Reinitialize screen share process if it is not establised
        /// </summary>
        /// <returns></returns>
        public async Task ReInitialiseScreenShareProcessIfClosed()
        {
            // A passing health check means the process answers, so nothing is relaunched.
            if (ReceivedHealthCheckNotification())
            {
                return;
            }

            Logger.Instance.LogWarningMessage(_entityIdentification, $"ReInitializing screen share process started",
                methodName: nameof(ReInitialiseScreenShareProcessIfClosed));
            // Clearing the flag lets StartScreenShareProcess pass its guard, and it relaunches
            // with the last stored app id and channel name.
            _isProcessStarted = false;
            await StartScreenShareProcess(_appId, _channelName);
            // The old wire is dropped after the launch, so StartScreenShare and
            // UpdateScreenShareParams see null and report failure until InitializeScreenShare
            // builds a new one.
            _screenShareClientWire = null;
            Logger.Instance.LogWarningMessage(_entityIdentification, $"ReInitializing screen share process completed",
                methodName: nameof(ReInitialiseScreenShareProcessIfClosed));
        }

        /// <summary>
        /// Start screen share
        /// </summary>
        /// <param name="agoraScreenShareData"></param>
        /// <returns></returns>
        public async Task<bool> StartScreenShare(AgoraScreenShareData agoraScreenShareData)
        {
            // On a failed health check the process is relaunched and the method waits 2000 ms for
            // it to come up before using the wire.
            if (!ReceivedHealthCheckNotification())
            {
                await ReInitialiseScreenShareProcessIfClosed();
                await Task.Delay(2000);
            }
            // Returns false both when there is no wire and when the wire reports that the start
            // failed; the log message records which of the two happened.
            if (_screenShareClientWire == null || !_screenShareClientWire.StartScreenShare(agoraScreenShareData))
            {
                Logger.Instance.Error(_entityIdentification, $"Failed to start share screen and client is null {_screenShareClientWire == null} ?.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stop screen share
        /// </summary>
        public void StopSceenShare()
        {
            // Does nothing when there is no wire.
            _screenShareClientWire?.StopSceenShare();
        }

        /// <summary>
        /// Share or stop computer audio
        /// </summary>
        /// <param name="agoraScreenShareData"></param>
        /// <returns></returns>
        public bool ShareOrStopComputerAudio(AgoraScreenShareData agoraScreenShareData)
        {
            // Returns false when there is no wire, otherwise the wire's own result.
            return _screenShareClientWire?.ShareOrStopComputerAudio(agoraScreenShareData) ?? false;
        }

        public void Disconnect()
        {
            // The quit message goes out before the connection is closed; a null wire skips both
            // calls.
            _screenShareClientWire?.ScreenShareQuit();
            _screenShareClientWire?.Disconnect();
        }

        /// <summary>
        /// Update screen share params, called when screen share is on and on another device triggers a new start screen share
        /// </summary>
        /// <param name="agoraScreenShareData"></param>
        /// <returns></returns>
        public async Task UpdateScreenShareParams(AgoraScreenShareData agoraScreenShareData)
        {
            // Same recovery as StartScreenShare, but a failure here is only logged and the caller
            // gets no result to check.
            if (!ReceivedHealthCheckNotification())
            {
                await ReInitialiseScreenShareProcessIfClosed();
                await Task.Delay(2000);
            }
            if (_screenShareClientWire == null || !_screenShareClientWire.UpdateScreenShareParams(agoraScreenShareData))
            {
                Logger.Instance.Error(_entityIdentification, $"Failed to UpdateScreenShareParams and client is null {_screenShareClientWire == null} ?.");
            }
        }
    }
}
