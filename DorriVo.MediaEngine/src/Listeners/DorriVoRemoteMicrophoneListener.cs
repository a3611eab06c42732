using Connector.Listeners;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.Common;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.ListenerInterface;
using System;
using System.Threading.Tasks;
using System.Windows;
using DorriVo.Entities.Enums; 
using static DorriVo.Constant.GAConstants;
 

namespace DorriVo.MediaEngine.Listeners
{
    /// <summary>
    /// Handles remote microphone events. Only state updates reach the view model; added and removed
    /// events queue empty work.
    /// </summary>
    public class DorriVoRemoteMicrophoneListener : ListenerBase, IDorriVoRemoteMicrophoneListener
    {
        private static IEntityIdentification clEntityIdentification = new EntityIdentification() { EntityName = "DorriVoRemoteMicrophoneListener" };
        public DorriVoRemoteMicrophoneListener(IConferenceViewModel viewModel) : base(viewModel)
        {

        }

        /// <summary>
        /// Called when the list of remote microphones has subsequent items to add, typically triggered by hardware events.
        /// The listener implementation will typically want to update the applicationís remote microphones list,
        /// but should avoid directly inspecting the list passed to onRemoteMicrophoneAdded
        /// </summary>
        /// <param name="remoteMicrophone"></param>
        /// <param name="participant"></param>
        public void OnRemoteMicrophoneAdded(IDorriVoRemoteMicrophone remoteMicrophone, IDorriVoParticipant participant)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {

            }));
        }

        /// <summary>
        ///Called when the list of remote microphones has less items, typically triggered by hardware events.
        ///The listener implementation will typically want to update the applicationís remote microphones list,
        ///but should avoid directly inspecting the list passed to onRemoteMicrophoneRemoved
        /// </summary>
        /// <param name="remoteMicrophone"></param>
        /// <param name="participant"></param>
        public void OnRemoteMicrophoneRemoved(IDorriVoRemoteMicrophone remoteMicrophone, IDorriVoParticipant participant)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {

            }));
        }

        /// <summary>
        /// Called when a remote microphone state gets updated
        /// </summary>
        /// <param name="remoteMicrophone"></param>
        /// <param name="participant"></param>
        /// <param name="state"></param>
        public void OnRemoteMicrophoneStateUpdated(IDorriVoRemoteMicrophone remoteMicrophone, IDorriVoParticipant participant, DorriVoDeviceState state)
        {
            // Moves off the engine thread right away, so a slow view model cannot stall the
            // engine's callback.
            Task.Run(() => { RemoteMicrophoneStateUpdated(remoteMicrophone, participant, state); });
        }

        public void RemoteMicrophoneStateUpdated(IDorriVoRemoteMicrophone remoteMicrophone, IDorriVoParticipant participant, DorriVoDeviceState state)
        {
            try
            {
                // State updates that arrive while the room is not connected are dropped, for
                // example during connect or teardown.
                if (ViewModel.GetRoomConnectState() != Entities.ConnectionState.Connected)
                {
                    return;
                }
                // A second thread-pool hop. The catch below sees only failures in the connection
                // check, not exceptions thrown by the view model.
                Task.Run(() =>
                {
                    ViewModel.RemoteMicrophoneStateUpdated(remoteMicrophone, participant, state);
                    
                });
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(clEntityIdentification, GA_InsideCall, nameof(OnRemoteMicrophoneStateUpdated), ex, methodName: nameof(RemoteMicrophoneStateUpdated));
            }
          
        }
    }
}
