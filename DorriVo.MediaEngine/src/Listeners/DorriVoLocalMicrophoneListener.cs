using Connector.Model;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.Common;
using System;
using DorriVo.MediaEngine.ListenerInterface;
using System.Windows;
using DorriVo.Entities.Ui.Conference;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Entities.Enums;
using static DorriVo.Constant.GAConstants;

namespace DorriVo.MediaEngine.Listeners
{
    /// <summary>
    /// Forwards local microphone events from the media engine to the device-events listener on the
    /// UI thread. Each handler queues its work with BeginInvoke and returns at once, so the engine
    /// thread never waits on the UI.
    /// </summary>
    public class DorriVoLocalMicrophoneListener : IDorriVoLocalMicrophoneListener
    {
        private readonly ITaltalixDeviceEventsListener mDeviceEventListener;
        private static IEntityIdentification localMicrophoneListenerIdentification = new EntityIdentification() { EntityName = "DorriVoLocalMicrophoneListener" };
        public DorriVoLocalMicrophoneListener(ITaltalixDeviceEventsListener deviceEventListener)
        {
            mDeviceEventListener = deviceEventListener;
        }

        /// <summary>
        /// Called when the list of local microphones has subsequent items to add, typically triggered by hardware events.
        /// The listener implementation will typically want to update the applicationís local microphones list,
        /// but should avoid directly inspecting the list passed to onLocalMicrophoneAdded
        /// </summary>
        /// <param name="localMicrophone"></param>
        public void OnLocalMicrophoneAdded(IDorriVoLocalMicrophone localMicrophone)
        {
            // When there is no WPF Application, for example during shutdown, the event is dropped
            // without any log entry.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The try has to sit inside the lambda. A catch around BeginInvoke would not see
                // exceptions thrown later on the dispatcher thread.
                try
                {
                    mDeviceEventListener.AddLocalMicrophone(new LocalMicrophoneModel(localMicrophone));
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(localMicrophoneListenerIdentification, exception, nameof(OnLocalMicrophoneAdded));
                }
            }));
        }

        /// <summary>
        /// Called when the list of local microphones has less items, typically triggered by hardware events.
        /// The listener implementation will typically want to update the applicationís local microphones list,
        /// but should avoid directly inspecting the list passed to onLocalMicrophoneRemoved
        /// </summary>
        /// <param name="localMicrophone"></param>
        public void OnLocalMicrophoneRemoved(IDorriVoLocalMicrophone localMicrophone)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    mDeviceEventListener.RemoveLocalMicrophone(new LocalMicrophoneModel(localMicrophone));
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(localMicrophoneListenerIdentification, exception, nameof(OnLocalMicrophoneRemoved));
                }
            }));
        }

        /// <summary>
        /// Called when the currently selected local microphone changes. This could result from the user
        /// manipulating platform microphone settings, a call to selectLocalMicrophone(), or other reasons
        /// </summary>
        /// <param name="localMicrophone"></param>
        public void OnLocalMicrophoneSelected(IDorriVoLocalMicrophone localMicrophone)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // A model is built and passed on even when localMicrophone is null, which is
                    // how a cleared selection is reported.
                    mDeviceEventListener.SetVidyoSelectedLocalMicrophone(new LocalMicrophoneModel(localMicrophone));

                    if (localMicrophone == null)
                    {
                        Logger.Instance.Info(localMicrophoneListenerIdentification, "Local microphone selection cleared", isLogInRelease: true, methodName: nameof(OnLocalMicrophoneSelected));
                    }
                    else
                    {
                        Logger.Instance.Info(localMicrophoneListenerIdentification, $"Local microphone selected: name={localMicrophone.GetName()} id={localMicrophone.GetId()}", isLogInRelease: true, methodName: nameof(OnLocalMicrophoneSelected));
                    }
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(localMicrophoneListenerIdentification, exception, nameof(OnLocalMicrophoneSelected));
                }
            }));
        }

        /// <summary>
        /// Called when a local microphone state gets updated
        /// </summary>
        /// <param name="localMicrophone"></param>
        /// <param name="state"></param>
        public void OnLocalMicrophoneStateUpdated(IDorriVoLocalMicrophone localMicrophone, DorriVoDeviceState state)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Only MUTED and UNMUTED are broadcast as a mute change. Every other state is
                    // logged and nothing else.
                    if ((state == DorriVoDeviceState.DorriVoDevicestatePaused || state == DorriVoDeviceState.DorriVoDevicestateResumed))
                    {
                        Messenger.Default.Send(new LocalMicrophoneStateChange(state == DorriVoDeviceState.DorriVoDevicestatePaused, false));
                    }

                    // The null-conditional calls keep this log line working when the engine
                    // reports a state without a device.
                    Logger.Instance.Info(localMicrophoneListenerIdentification, $"Local microphone state changed: name={localMicrophone?.GetName()} id={localMicrophone?.GetId()} state={state.ToString()}", isLogInRelease: true, methodName: nameof(OnLocalMicrophoneStateUpdated));
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(localMicrophoneListenerIdentification, exception, nameof(OnLocalMicrophoneStateUpdated));
                }
            }));
        }
    }
}
