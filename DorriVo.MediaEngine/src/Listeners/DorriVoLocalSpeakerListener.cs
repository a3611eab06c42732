using Connector.Model;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.Common;
using System;
using DorriVo.MediaEngine.ListenerInterface;
using System.Windows;
using DorriVo.Entities.Enums;

namespace DorriVo.MediaEngine.Listeners
{
    /// <summary>
    /// Passes local speaker events to the device-events listener on the UI thread. Unlike the
    /// microphone listener, none of these handlers catch exceptions.
    /// </summary>
    internal class DorriVoLocalSpeakerListener : IDorriVoLocalSpeakerListener
    {
        private readonly ITaltalixDeviceEventsListener mDeviceEventListener;
        private static IEntityIdentification localSpeakerListenerIdentification = new EntityIdentification() { EntityName = "DorriVoLocalSpeakerListener" };
        public DorriVoLocalSpeakerListener(ITaltalixDeviceEventsListener taltalixDeviceEventsListener)
        {
            mDeviceEventListener = taltalixDeviceEventsListener;
        }

        /// <summary>
        /// Called when the list of local speakers has subsequent items to add, typically triggered by hardware events.
        /// The listener implementation will typically want to update the applicationís local speakers list,
        /// but should avoid directly inspecting the list passed to OnLocalSpeakerAdded.
        /// </summary>
        /// <param name="localSpeaker"></param>
        public void OnLocalSpeakerAdded(IDorriVoLocalSpeaker localSpeaker)
        {
            // Queued with BeginInvoke, so the engine thread does not wait. The event is dropped
            // when there is no Application.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                mDeviceEventListener.AddLocalSpeaker(new LocalSpeakerModel(localSpeaker));
            }));
        }

        /// <summary>
        /// Called when the list of local speakers has less items, typically triggered by hardware events.
        /// The listener implementation will typically want to update the applicationís local speakers list,
        /// but should avoid directly inspecting the list passed to OnLocalSpeakerRemoved
        /// </summary>
        /// <param name="localSpeaker"></param>
        public void OnLocalSpeakerRemoved(IDorriVoLocalSpeaker localSpeaker)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                mDeviceEventListener.RemoveLocalSpeaker(new LocalSpeakerModel(localSpeaker));
            }));
        }

        /// <summary>
        /// Called when the currently selected local speaker changes. This could result from the user
        /// manipulating platform speaker settings, a call to selectLocalSpeaker(), or other reasons.
        /// </summary>
        /// <param name="localSpeaker"></param>
        public void OnLocalSpeakerSelected(IDorriVoLocalSpeaker localSpeaker)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                // localSpeaker may be null here. That is how a cleared selection arrives, and the
                // branch below logs it as such.
                mDeviceEventListener.SetVidyoSelectedLocalSpeaker(new LocalSpeakerModel(localSpeaker));
                if (localSpeaker == null)
                {
                    Logger.Instance.Info(localSpeakerListenerIdentification, "Local speaker selection cleared", isLogInRelease: true, methodName: nameof(OnLocalSpeakerSelected));
                }
                else
                {
                    Logger.Instance.Info(localSpeakerListenerIdentification, $"Local speaker selected: name={localSpeaker.GetName()} id={localSpeaker.GetId()}", isLogInRelease: true, methodName: nameof(OnLocalSpeakerSelected));
                }
            }));
        }

        /// <summary>
        /// Called when a local speaker state gets updated
        /// </summary>
        /// <param name="localSpeaker"></param>
        /// <param name="state"></param>
        public void OnLocalSpeakerStateUpdated(IDorriVoLocalSpeaker localSpeaker, DorriVoDeviceState state)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The null-conditional calls keep this log line working when the engine
                // reports a state without a device, as in the microphone version.
                Logger.Instance.Info(localSpeakerListenerIdentification, $"Local speaker state changed: name={localSpeaker?.GetName()} id={localSpeaker?.GetId()} state={state.ToString()}", isLogInRelease: true, methodName: nameof(OnLocalSpeakerStateUpdated));
            }));
        }
    }
}
