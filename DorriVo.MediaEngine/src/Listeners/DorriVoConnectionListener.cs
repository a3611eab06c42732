/*
 * Receives connection callbacks from the connector and replays each one on the WPF UI thread. For
 * each callback the TaltalixCallWrapper singleton is informed first, and then the connection view
 * model handles the UI side. Both steps can be skipped in states read from the conference view
 * model. RegisterNotifications and UnRegisterNotifications only delegate to the connection view
 * model, and exceptions inside a callback are logged rather than propagated.
 */
using Connector.Listeners;
using System;
using System.Reflection;
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.Enums;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.ListenerInterface;
using DorriVo.MediaEngine.Interfaces;

namespace DorriVo.MediaEngine.Listeners
{
    public class DorriVoConnectionListener : ListenerBase, IDorriVoConnectionListener
    {
        private static IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "DorriVoConnectionListener" };
        private readonly IConnectionListenerViewModel _connectionListenerViewModel;

        public DorriVoConnectionListener(IConferenceViewModel viewModel, IConnectionListenerViewModel connectionListenerViewModel) : base(viewModel)
        {
            // The field is filled from the SimpleIoc default container. Each callback checks it
            // for null and in that case only logs a warning.
            _connectionListenerViewModel =
                GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<IConnectionListenerViewModel>();
        }
        public void RegisterNotifications()
        {
            _connectionListenerViewModel.RegisterNotifications();
        }

        public void UnRegisterNotifications()
        {
            _connectionListenerViewModel.UnRegisterNotifications();
        }

        public void OnSuccess()
        {
            // BeginInvoke queues the work and returns at once, so the connector thread is not held
            // up. With no Application.Current the callback is dropped.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    LogCallback(MethodBase.GetCurrentMethod().Name);
                    // The call wrapper is notified before the null check, so it sees the success
                    // even when there is no view model.
                    MediaEngine.Conference.TaltalixCallWrapper.GetInstance().EventOnVidyoConnectionSuccess();
                    if (_connectionListenerViewModel == null)
                    {
                        DorriVo.Common.Logger.Instance.LogWarningMessage(_entityIdentification, "_connectionListenerViewModel is null", "OnSuccess");
                        return;

                    }
                    else
                    {
                        _connectionListenerViewModel.HandleVidyoOnSuccess();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, nameof(OnSuccess), ex);
                }
            }));

        }

        public void OnFailure(TaltalixConnectorFailReason reason, bool showErrorDialog = true)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() => 
            {
                try
                {
                    LogErrorCallback($"Recieved OnFailure callback: {MethodBase.GetCurrentMethod().Name}, reason: {reason}");
                    // When a manual reconnect is required and the conference already counts the
                    // connection as lost, the failure is only logged. Neither the call wrapper nor
                    // the view model is told about it.
                    if (MediaEngine.Conference.TaltalixCallWrapper.GetInstance().IsManualReconnectRequired() && ViewModel.GetIsConnectionLost())
                    {
                        DorriVo.Common.Logger.Instance.Info(_entityIdentification, $"Recieved OnFailure on connection lost reason: {reason}", false, nameof(OnFailure));
                        return;
                    }
                    MediaEngine.Conference.TaltalixCallWrapper.GetInstance().EventOnVidyoConnectionFailure(reason);
                    if (_connectionListenerViewModel == null)
                    {
                        DorriVo.Common.Logger.Instance.LogWarningMessage(_entityIdentification, "_connectionListenerViewModel is null", "OnFailure");
                        return;
                    }
                    else
                    {
                        // showErrorDialog is passed through unchanged; the third argument is
                        // always false from this path.
                        _connectionListenerViewModel.HandleVidyoOnFailure(reason, showErrorDialog, false);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, nameof(OnFailure), ex);
                }            
            }));
        }


        public void OnDisconnected(TaltalixConnectorDisconnectReason reason)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    LogErrorCallback($"Recieved OnDisconnected callback: {MethodBase.GetCurrentMethod().Name}, reason: {reason}");
                    // The call wrapper hears about every disconnect, including those during a room
                    // switch.
                    DorriVo.MediaEngine.Conference.TaltalixCallWrapper.GetInstance().EventOnVidyoDisconnected(reason);

                    // During a room switch the view model is not notified; only a log line is
                    // written.
                    if (ViewModel.GetIsRoomSwitch())
                    {
                        DorriVo.Common.Logger.Instance.Info(_entityIdentification, "OnConnectorDisconnected triggered", true, nameof(OnDisconnected));
                        return;
                    }

                    if (_connectionListenerViewModel == null)
                    {
                        DorriVo.Common.Logger.Instance.LogWarningMessage(_entityIdentification, $"_connectionListenerViewModel is null", "OnDisconnected");
                        return;
                    }
                    else
                    {
                        _connectionListenerViewModel.HandleVidyoOnDisconnected(reason);
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the other callbacks, this one logs only the exception message.
                    DorriVo.Common.Logger.Instance.LogError(_entityIdentification, $"Disconnecting failed. Reason: {ex.Message}", "OnDisconnected");
                }
            }));
        }        

    }
}
