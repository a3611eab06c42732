using Connector.Listeners;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.ListenerInterface;
using DorriVo.Entities.Enums;
using GalaSoft.MvvmLight.Ioc;

namespace DorriVo.MediaEngine.Listeners
{
    /// <summary>
    /// Passes remote window-share events straight to a view model resolved from SimpleIoc.
    /// </summary>
    public class DorriVoRemoteWindowShareListener : ListenerBase, IDorriVoRemoteWindowShareListener
    {
        private readonly IRemoteWindowShareListenerViewModel _remoteWindowShareListenerViewModel;
        
        public DorriVoRemoteWindowShareListener(IConferenceViewModel viewModel) : base(viewModel)
        {
            _remoteWindowShareListenerViewModel = SimpleIoc.Default.GetInstance<IRemoteWindowShareListenerViewModel>();
        }

       

        /// <summary>
        /// Called when the list of remote windows has subsequent items to add, typically triggered by hardware events.
        /// The listener implementation will typically want to update the applicationís remote windows list,
        /// but should avoid directly inspecting the list passed to onRemoteWindowShareAdded
        /// </summary>
        /// <param name="remoteWindowShare"></param>
        /// <param name="participant"></param>
        public void OnRemoteWindowShareAdded(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant)
        {
            // Runs on the engine's calling thread with no dispatcher hop or try/catch. The view
            // model must marshal UI work and handle its own exceptions.
            _remoteWindowShareListenerViewModel.OnRemoteWindowShareAdded(remoteWindowShare, participant);
        }

        /// <summary>
        /// Called when the list of remote windows has less items, typically triggered by hardware events.
        /// The listener implementation will typically want to update the applicationís remote windows list,
        /// but should avoid directly inspecting the list passed to onRemoteWindowShareRemoved
        /// </summary>
        /// <param name="remoteWindowShare"></param>
        /// <param name="participant"></param>
        public void OnRemoteWindowShareRemoved(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant, bool isDisconnected = false)
        {
            // isDisconnected defaults to false, so callers that omit it report an ordinary
            // removal.
            _remoteWindowShareListenerViewModel.OnRemoteWindowShareRemoved(remoteWindowShare, participant, isDisconnected);            
        }

        /// <summary>
        /// Called when a remote window state gets updated
        /// </summary>
        /// <param name="remoteWindowShare"></param>
        /// <param name="participant"></param>
        /// <param name="state"></param>
        public void OnRemoteWindowShareStateUpdated(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant, DorriVoDeviceState state)
        {
            _remoteWindowShareListenerViewModel.OnRemoteWindowShareStateUpdated(remoteWindowShare, participant, state);
        }
    }
}
