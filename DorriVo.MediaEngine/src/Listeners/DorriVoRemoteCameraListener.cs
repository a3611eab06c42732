using Connector.Listeners;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.Common;
using DorriVo.Entities.Enums;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.ListenerInterface;
using System;
using System.Windows;
 

namespace DorriVo.MediaEngine.Listeners
{
    /// <summary>
    /// Passes remote camera events to the conference view model on the UI thread.
    /// </summary>
    public class DorriVoRemoteCameraListener : ListenerBase, IDorriVoRemoteCameraListener
    {
        private readonly IConferenceViewModel _conferenceViewModel;
        public DorriVoRemoteCameraListener(IConferenceViewModel viewModel) : base(viewModel)
        {
            _conferenceViewModel = viewModel;
        }

        /// <summary>
        /// Called when the list of remote cameras has subsequent items to add, typically triggered by hardware events.
        /// The listener implementation will typically want to update the applicationís remote cameras list,
        /// but should avoid directly inspecting the list passed to onRemoteCameraAdded
        /// </summary>
        /// <param name="remoteCamera"></param>
        /// <param name="participant"></param>
        public void OnRemoteCameraAdded(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant)
        {
            // Add and remove are queued in arrival order on the same dispatcher, so they reach the
            // view model in the order the engine sent them.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                _conferenceViewModel.RemoteCameraAdded(remoteCamera, participant);
            }));
        }

        /// <summary>
        /// Called when the list of remote cameras has less items, typically triggered by hardware events.
        /// The listener implementation will typically want to update the applicationís remote cameras list,
        /// but should avoid directly inspecting the list passed to onRemoteCameraRemoved
        /// </summary>
        /// <param name="remoteCamera"></param>
        /// <param name="participant"></param>
        public void OnRemoteCameraRemoved(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                _conferenceViewModel.RemoteCameraRemoved(remoteCamera, participant);
            }));
        }

        /// <summary>
        /// Called when a remote camera state gets updated
        /// </summary>
        /// <param name="remoteCamera"></param>
        /// <param name="participant"></param>
        /// <param name="state"></param>
        public void OnRemoteCameraStateUpdated(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant, DorriVoDeviceState state)
        {
            // An empty dispatcher call, so remote camera state updates have no effect on the app.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {

            }));
        }
    }
}
