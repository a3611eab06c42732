/*
 * Bridges camera callbacks from the media engine to an ITaltalixDeviceEventsListener and to the
 * MVVM Light messenger. Each callback is queued onto the WPF UI thread with BeginInvoke, wraps the
 * engine camera in a new LocalCameraModel, and logs instead of throwing on failure. Added, removed
 * and selected cameras go to the device listener, while state changes become CameraInUse or
 * LocalCameraStateChange messages.
 */
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Ui.Conference;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.MediaEngine.ListenerInterface;
using System;
using System.Windows;

namespace DorriVo.MediaEngine.Listeners
{
    internal class DorriVoLocalCameraListener : IDorriVoLocalCameraListener
    {
        private static IEntityIdentification lclEntityIdentification = new EntityIdentification { EntityName = "DorriVoLocalCameraListener" };
        private readonly ITaltalixDeviceEventsListener mDeviceEventListener;

        public DorriVoLocalCameraListener(ITaltalixDeviceEventsListener deviceEventListener)
        {
            mDeviceEventListener = deviceEventListener;
        }

        public void OnLocalCameraAdded(IDorriVoLocalCamera localCamera)
        {
            // The work is queued, not awaited: the engine thread returns before the listener runs,
            // and nothing happens if Application.Current is null.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // A new model is built for each callback, so repeated callbacks for one device
                    // hand over distinct objects.
                    mDeviceEventListener.AddLocalCamera(new Connector.Model.LocalCameraModel(localCamera));
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(lclEntityIdentification, ex, nameof(OnLocalCameraAdded));
                }
            }));
        }

        public void OnLocalCameraRemoved(IDorriVoLocalCamera localCamera)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    mDeviceEventListener.RemoveLocalCamera(new Connector.Model.LocalCameraModel(localCamera));
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(lclEntityIdentification, ex, nameof(OnLocalCameraRemoved));
                }
            }));
        }

        public void OnLocalCameraSelected(IDorriVoLocalCamera localCamera)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Goes through SetVidyoSelectedLocalCamera rather than a selection property,
                    // so the engine's own choice is what gets recorded.
                    mDeviceEventListener.SetVidyoSelectedLocalCamera(new Connector.Model.LocalCameraModel(localCamera));
                    // The null check only changes the log text; the model was already built from
                    // the possibly null camera.
                    if (localCamera == null)
                    {
                        Logger.Instance.Info(lclEntityIdentification, "Local camera selection cleared", true, nameof(OnLocalCameraSelected));
                    }
                    else
                    {
                        Logger.Instance.Info(lclEntityIdentification, $"Local camera selected: name={localCamera.GetName()} id={localCamera.GetId()}", true, nameof(OnLocalCameraSelected));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(lclEntityIdentification, ex, nameof(OnLocalCameraSelected));
                }
            }));
        }

        public void OnLocalCameraStateUpdated(IDorriVoLocalCamera localCamera, DorriVoDeviceState state)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Configure success, configure error and removal all send the same CameraInUse
                    // message, which carries no camera or state.
                    if ((state == DorriVoDeviceState.DorriVoDevicestateConfigureSuccess) || (state == DorriVoDeviceState.DorriVoDevicestateConfigureError) || (state == DorriVoDeviceState.DorriVoDevicestateRemoved))
                        Messenger.Default.Send(new CameraInUse());

                    // Started maps to true and Stopped to false, and the id is null when no camera
                    // object is supplied. States other than these five send nothing.
                    if ((state == DorriVoDeviceState.DorriVoDevicestateStarted) || (state == DorriVoDeviceState.DorriVoDevicestateStopped))
                        Messenger.Default.Send(new LocalCameraStateChange(state == DorriVoDeviceState.DorriVoDevicestateStarted, false, localCamera?.GetId()));
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(lclEntityIdentification, ex, nameof(OnLocalCameraStateUpdated));
                }
            }));            
        }
    }
}
