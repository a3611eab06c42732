/*
 * Drives a conference view model through the connection lifecycle: successful connect, connect
 * failure, disconnect, connector timeout and timer-exception messages, and reconnect events.
 * RegisterNotifications must run for the messenger handlers to fire. A Reconnecting message marks
 * the connection lost, starts a repeating timer and resets screen sharing. A later Reconnected
 * message subscribes to network-availability changes, and the next change reruns the success path
 * and refetches participant state. The timer repeatedly asks the user to retry or leave, and
 * leaving routes into the failure path with its dialog suppressed. UI work is marshalled onto the
 * application dispatcher.
 */
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.MediaEngine.Models;
using System;
using System.Threading.Tasks;
using DorriVo.MediaEngine.Conference;
using NORVITRO.Services;
using NORVITRO.Services.Models;
using NORVITRO.Views;
using NORVITRO.Views.Conference;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Windows;
using System.Linq;
using DorriVo.Entities.Ui.Conference;
using DorriVo.Entities.ResponseModels;
using AgoraProperties = DorriVo.Common.Properties.Resources;
using Resources = DorriVo.Common.Properties.Resources;
using System.Timers;
using Telerik.Windows.Controls;

namespace NORVITRO.ViewModels
{
    /// <summary>
    /// All call state is read from and written to ViewModel, the conference view model given to the
    /// base; the only state kept here is the reconnect flag.
    /// </summary>
    public class ConnectionListenerViewModel : ListenerViewModelBase<ViewModels.Conference.ConferenceViewModel2>, IConnectionListenerViewModel
    {
        #region Fields

        /// <summary>
        /// Shared by every instance as the source tag on all log entries from this class.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = "ConnectionListenerViewModel" };

        /// <summary>
        /// True from the first accepted Reconnecting message until the next network-availability
        /// change. While set, further Reconnecting messages are ignored; while clear, Reconnected
        /// messages are ignored.
        /// </summary>
        private bool _reconnecting;

        #endregion

        #region Constructor

        public ConnectionListenerViewModel(ViewModels.Conference.ConferenceViewModel2 conferenceViewModel)
            : base(conferenceViewModel)
        {
        }

        #endregion

        public void RegisterNotifications()
        {
            Messenger.Default.Register<ConnectorTimeOutMessage>(this, OnConnectorTimeOutMessage);
            Messenger.Default.Register<ConnectorTimerExceptionMessage>(this, OnConnectorTimerExceptionMessage);
            // Registered through a lambda, so UnRegisterNotifications removes it with the
            // type-only overload, which drops every Reconnect registration of this recipient.
            Messenger.Default.Register<Reconnect>(this, reconnect => ReconnectMessageReceivedAsync(reconnect));
        }

        public void UnRegisterNotifications()
        {
            Messenger.Default.Unregister<ConnectorTimeOutMessage>(this, OnConnectorTimeOutMessage);
            Messenger.Default.Unregister<ConnectorTimerExceptionMessage>(this, OnConnectorTimerExceptionMessage);
            Messenger.Default.Unregister<Reconnect>(this);
        }

        /// <summary>
        /// Runs on first connect and again from the reconnect completion handler. JoinStarted gates
        /// the analytics and join notifications, so a reconnect pass after a completed join skips
        /// them.
        /// </summary>
        public async Task HandleVidyoOnSuccess()
        {
            try
            {
                // Set by the failure path after a caller unlocked a locked room and rejoined;
                // re-locking here restores the lock once connected, and the flag is cleared so it
                // happens once.
                if (ViewModel.IsCallLockRoomRequired)
                {
                    await ViewModel.HostControlsVM.LockUnlockRoom(Constants.LockRoomNodeEndPoint,
                        Convert.ToString(ViewModel.RoomDetails.roomid), GAConstants.GA_LockMeeting, true);
                    ViewModel.IsCallLockRoomRequired = false;
                    ViewModel.AddMore = false;
                    ViewModel.HostControlsVM.IsRoomLocked = true;
                }

                ViewModel.RoomConnectState = ConnectionState.Connected;

                if (ViewModel.JoinStarted)
                {
                    // Join time is now minus HitStartTime; a hit at 10:00:00 connecting at
                    // 10:00:04 records four seconds.
                    ViewModel.GAUtility.TrackGATiming(GAConstants.GA_InsideCall, GAConstants.GA_CallConnect, DateTime.Now - ViewModel.HitStartTime);
                    ViewModel.GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_VideoConnectorStarted);
                    await ViewModel.UserEngagedInCall();
                    await ViewModel.NotifyCallJoined();
                    // Cleared last, so if either awaited call throws, JoinStarted stays true and
                    // the catch only logs.
                    ViewModel.JoinStarted = false;
                }
            }
            catch (Exception e)
            {
                Logger.Instance.LogError(_entityIdentification, e.ToString(), "HandleVidyoOnSuccess");
            }
        }

        /// <summary>
        /// Marks the room failed, picks a message by reason and, unless a caller hit a locked room,
        /// shows an optional dialog, uninitializes the connector and stops the call on the
        /// dispatcher.
        /// </summary>
        public async Task HandleVidyoOnFailure(TaltalixConnectorFailReason reason, bool showOkDialog = true,bool isReconnectFailed = false)
        {
            try
            {
                ViewModel.RoomConnectState = ConnectionState.Failed;
                ViewModel.Error = string.Format("Connection failed {0}Reason: {1}", Environment.NewLine, reason);

                string errorMsg = null;
                // Every listed reason logs a warning and selects the generic room-connect message.
                if (reason == TaltalixConnectorFailReason.TaltalixConnectorfailreasonInvalidToken ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorFailReasonRoomKeyError ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorFailReasonServiceUnavailableError ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorfailreasonMiscError ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorfailreasonConnectionFailed ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorFailReasonTokenExpired ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorFailReasonSignInFailed ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorFailReasonSignInTimeOut ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorFailReasonNoCameraAccess ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorFailReasonNoMicrophoneAccess ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorFailReasonInvalidAppId ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorFailReasonInvalidAppIdOrToken ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorFailReasonPermissionDenied ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorfailreasonRejected ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorFailReasonLeaveChannelRejected ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorFailReasonAlreadyInUse ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorFailReasonNotSupported ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorFailReasonNoPermission ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorfailreasonConnectionTimeout ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorfailreasonConnectionLost ||
                    reason == TaltalixConnectorFailReason.TaltalixConnectorfailreasonMiscError)
                {
                    Logger.Instance.LogWarningMessage(_entityIdentification,
                        string.Format("Connection failed Reason: {0}", reason),
                        "HandleVidyoOnFailure");
                    errorMsg = Resources.RoomConnectFailed;
                }

                // ResourceFull and RoomLocked are checked separately after the list and set their
                // own messages.
                if (reason == TaltalixConnectorFailReason.TaltalixConnectorfailreasonResourceFull)
                {
                    errorMsg = Resources.RoomFull;
                    Logger.Instance.Info(_entityIdentification, Resources.RoomFull);
                }
                else if (reason == TaltalixConnectorFailReason.TaltalixConnectorfailreasonRoomLocked)
                {
                    errorMsg = Resources.RoomLocked;
                    Logger.Instance.Info(_entityIdentification, Resources.RoomLocked);
                    // A caller facing a locked room unlocks it, rejoins and flags a re-lock for
                    // HandleVidyoOnSuccess, then returns early with no dialog, uninitialize or
                    // StopCall.
                    if (ViewModel.IsCaller)
                    {
                        await ViewModel.HostControlsVM.LockUnlockRoom(Constants.UnlockRoomNodeEndPoint,
                            Convert.ToString(ViewModel.RoomDetails.roomid), GAConstants.GA_UnLockMeeting, true);

                        ViewModel.JoinCall();
                        ViewModel.IsCallLockRoomRequired = true;
                        return;
                    }

                }

                // Any reason matched by none of the checks above falls back to the general error
                // text.
                errorMsg = errorMsg ?? Resources.GeneralErrorMsg;

                // The timer's Leave path passes false here, so the user sees no second dialog
                // after choosing to leave.
                if (showOkDialog)
                {
                    await ViewModel.DialogService.ShowOkDialog(errorMsg, Resources.GeneralErrorMessage,
                        true);
                }

                await ViewModel.UninitializeConnector();

                // Invoke with an async lambda returns its Task, which is awaited, so this method
                // finishes only after StopCall completes.
                await App.Current.Dispatcher.Invoke(async () =>
                {
                    // Only a failed reconnect leaves the call before stopping it; the default is
                    // false.
                    if (isReconnectFailed)
                    {
                        ViewModel.LeaveCall();
                    }
                    ViewModel.RoomConnectState = ConnectionState.Failed;
                    await ViewModel.StopCall(TaltalixConnectorDisconnectReason.TaltalixConnectordisconnectreasonMiscError);
                });
            }
            catch (Exception e)
            {
                Logger.Instance.LogError(_entityIdentification, e.ToString(), "HandleVidyoOnFailure");
            }
        }

        #region Connection
        /// <summary>
        /// The dialog is awaited first, so teardown waits for the user. For RoomLocked the call is
        /// left running after the dialog; the callers in this class pass other reasons.
        /// </summary>
        private async Task CloseConnection(string message, string header, TaltalixConnectorFailReason reason)
        {
            Logger.Instance.LogWarningMessage(_entityIdentification,
                string.Format("Call disconneted with reason: {0}", reason),
                "CloseConnection");

            await ViewModel.DialogService.ShowOkDialog(message, header, true);

            if (reason == TaltalixConnectorFailReason.TaltalixConnectorfailreasonRoomLocked)
            {
                return;
            }

            await App.Current?.Dispatcher.Invoke(async () =>
            {
                try
                {
                    await ViewModel.UninitializeConnector();
                    ViewModel.RoomConnectState = ConnectionState.Failed;
                    await ViewModel.StopCall(TaltalixConnectorDisconnectReason.TaltalixConnectordisconnectreasonMiscError);
                }
                catch (Exception e)
                {
                    Logger.Instance.Error(_entityIdentification, e);
                }
            });
        }

        public async Task HandleVidyoOnDisconnected(TaltalixConnectorDisconnectReason reason)
        {
            // Source and token are refreshed before teardown; the internet check is only logged,
            // and the call is stopped with the reason received.
            await App.Current?.Dispatcher.Invoke(async () =>
            {
                try
                {
                    ViewModel.RefreshSourceAndToken();
                    var netAvaliability = DorriVo.Common.CheckingInternet.IsConnectedToInternet();
                    Logger.Instance.Info(_entityIdentification, $"OnDisconnected: reason: {reason} isNetAvailable: {netAvaliability}");
                    Logger.Instance.Info(_entityIdentification, "Start leaving the call.");

                    await ViewModel.UninitializeConnector();
                    ViewModel.RoomConnectState = ConnectionState.Failed;
                    await ViewModel.StopCall(reason);

                    Logger.Instance.Info(_entityIdentification, "End leaving the call.");
                }
                catch (Exception e)
                {
                    Logger.Instance.Error(_entityIdentification, e);
                }
            });
        }

        #endregion
        #region Communication
        /// <summary>
        /// The finally block unregisters this handler, so later timeout messages are ignored until
        /// RegisterNotifications runs again.
        /// </summary>
        private void OnConnectorTimeOutMessage(ConnectorTimeOutMessage mesg)
        {
            App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    Logger.Instance.Info(_entityIdentification, GAConstants.GA_ConnectionTimeOutError);
                    ViewModel.GAUtility.TrackGAEvent(GAConstants.GA_ConnectionTimeOutError, GAConstants.GA_ConnectionTimeOutError, GAConstants.GA_JoinAMeeting);
                    await CloseConnection(AgoraProperties.VidyoConnectorTimeOutError, AgoraProperties.GeneralErrorMessage,
                    TaltalixConnectorFailReason.TaltalixConnectorfailreasonConnectionFailed);
                }
                catch (Exception e)
                {
                    Logger.Instance.Error(_entityIdentification, e);
                }
                finally
                {
                    Messenger.Default.Unregister<ConnectorTimeOutMessage>(this);
                }
            }));
        }

        /// <summary>
        /// Same pattern as the timeout handler: log the exception detail, close with a failure
        /// dialog, then unregister.
        /// </summary>
        private void OnConnectorTimerExceptionMessage(ConnectorTimerExceptionMessage msg)
        {
            App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    Logger.Instance.Error(_entityIdentification, msg.ExceptionDetail);
                    await CloseConnection(AgoraProperties.VidyConnectionFailed, AgoraProperties.GeneralErrorMessage,
                        TaltalixConnectorFailReason.TaltalixConnectorfailreasonMiscError);
                }
                catch (Exception e)
                {
                    Logger.Instance.Error(_entityIdentification, e);
                }
                finally
                {
                    Messenger.Default.Unregister<ConnectorTimerExceptionMessage>(this);
                }
            }));
        }
        #endregion
        #region Reconnect
        /// <summary>
        /// Clears the bad-connection flag, marks the connection lost, shows the reconnecting popup
        /// only when the config enables it, and starts the reconnect timer.
        /// </summary>
        private void ReconnectHandler()
        {
            try
            {
                Logger.Instance.Info(_entityIdentification, "Network available => reconnecting.");

                if (ViewModel.IsBadConnection)
                {
                    ViewModel.IsBadConnection = false;
                }

                ViewModel.IsConnectionLost = true;

                if (ViewModel.GlobalInstance.AppConfig.isNoNetworkEnabled)
                {
                    ViewModel.OpenReconnectingPopupView();
                }
                InitAgoraReconnectTimer();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        private void ReconnectMessageReceivedAsync(Reconnect reconnect)
        {
            switch (reconnect.Status)
            {
                case ReconnectStatus.Reconnecting:
                    // A repeated Reconnecting message during an ongoing reconnect is dropped here.
                    if (_reconnecting)
                    {
                        return;
                    }
                    Logger.Instance.Info(_entityIdentification, "Received reconnect event from Agora");
                    // Set before the work below, so Reconnecting messages that arrive during it
                    // are already ignored.
                    _reconnecting = true;
                    DorriVo.Common.CheckingInternet.CheckForInternetConnection(true, false);
                    ReconnectHandler();
                    ResetScreenShareOnDisconnect();
                    break;

                case ReconnectStatus.Reconnected:
                    // A Reconnected message without a preceding Reconnecting is ignored.
                    if (!_reconnecting)
                    {
                        return;
                    }
                    Logger.Instance.Info(_entityIdentification, "Reconnected event received from Agora, reconnection process started");
                    // Completion waits for the next availability change; the handler removes
                    // itself after it runs.
                    NetworkEventsObserver.NetworkAvailabilityChanged += NetworkEventsObserver_NetworkAvailabilityChanged;
                    DorriVo.Common.CheckingInternet.CheckForInternetConnection(true, false);
                    break;
            }
        }

        /// <summary>
        /// The availability value is not examined, so any change completes the reconnect.
        /// BeginInvoke only queues the work, so the timer cleanup and unsubscribe below run before
        /// it.
        /// </summary>
        private void NetworkEventsObserver_NetworkAvailabilityChanged(NetworkAvailability networkAvailability)
        {
            // Cleared first, so a new Reconnecting message is accepted again from this point.
            _reconnecting = false;

            App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    await HandleVidyoOnSuccess();

                    ViewModel.GlobalInstance.CloseMeetingOverlayView(true);

                    Logger.Instance.Info(_entityIdentification, "Update local user status on reconnect");
                    await ViewModel.UpdateCurrentParticipant(null, false, true, false, true);

                    // The local user is updated first, then after a 500 ms pause the remote
                    // participants are refetched.
                    await Task.Delay(500);

                    Logger.Instance.Info(_entityIdentification, "Fethch updated remote users status on reconnect");
                    await ViewModel.ParticipantsVM.ParticipantsReFetchMethod(true, true, false, true);

                    // Reset only after the refetch succeeds; an exception leaves the connection
                    // marked lost.
                    ViewModel.IsConnectionLost = false;

                    Logger.Instance.Info(_entityIdentification, "Reconnect completed successfully");
                }
                catch (Exception e)
                {
                    Logger.Instance.Error(_entityIdentification, e);
                }
            }));

            ViewModel.CleanupAgoraReconnectTimer();

            NetworkEventsObserver.NetworkAvailabilityChanged -= NetworkEventsObserver_NetworkAvailabilityChanged;
        }

        private void ResetScreenShareOnDisconnect()
        {
            // A picture-in-picture window is maximized before any sharing reset.
            if (ViewModel.IsInPIPMode)
            {
                ViewModel.MaximizeMeetingPage();
            }

            if (BaseGlobalVariables.Instance.SharingOn)
            {
                ViewModel.ResetScreenShare();
            }
        }
        #endregion

        #region Timer

        /// <summary>
        /// Does nothing unless a call is on. The timer is created once and reused. Its interval is
        /// agoraReconnectTime in seconds, so 30 gives 30000 ms. AutoReset makes it fire repeatedly
        /// until CleanupAgoraReconnectTimer runs. The Elapsed handler is attached only at creation,
        /// so restarting does not attach it twice.
        /// </summary>
        private void InitAgoraReconnectTimer()
        {
            if (ViewModel.GlobalInstance.CallIsOn )
            {
                if (ViewModel.ConnectionLostAgoraTimer == null)
                {
                    ViewModel.ConnectionLostAgoraTimer = new Timer(TimeSpan.FromSeconds(ViewModel.GlobalInstance.AppConfig.agoraReconnectTime).TotalMilliseconds);
                    ViewModel.ConnectionLostAgoraTimer.Elapsed += ConnectionLostTimer_Elapsed;
                    ViewModel.ConnectionLostAgoraTimer.AutoReset = true;
                }

                ViewModel.ConnectionLostAgoraTimer.Start();

                Logger.Instance.Info(_entityIdentification, "Connection lost timer started");
            }
        }

        /// <summary>
        /// No SynchronizingObject is set, so Elapsed runs on a thread-pool thread, and the dialog
        /// is dispatched to the UI thread.
        /// </summary>
        private void ConnectionLostTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                var dialogResult = await ViewModel.DialogService.ShowConfirmDialog(DorriVo.Common.Properties.Resources.strNetworkMessage,
                    DorriVo.Common.Properties.Resources.strNetworkError, DorriVo.Common.Properties.Resources.strRetry,
                    DorriVo.Common.Properties.Resources.strMeetingLeaveLabel);

                // Yes is the Leave button (the second one): it ends the call as a lost connection
                // with no second dialog. Retry (the first button) answers No; it and any other
                // answer leave the timer running.
                if (dialogResult == DorriVo.Entities.Enums.DialogResult.Yes)
                {
                    ViewModel.CleanupAgoraReconnectTimer();
                    // The failure event is raised on the call wrapper, and then the failure path
                    // runs. ConnectionLost is in the reason list there, which selects the
                    // room-connect message, but no dialog is shown.
                    TaltalixCallWrapper.GetInstance().EventOnVidyoConnectionFailure(TaltalixConnectorFailReason.TaltalixConnectorfailreasonConnectionLost);
                    await HandleVidyoOnFailure(TaltalixConnectorFailReason.TaltalixConnectorfailreasonConnectionLost, false);
                }
            }));
        }

        #endregion



    }
}
