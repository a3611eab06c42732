/*
 * Forwards chat messages from the media engine to a message view model that is resolved once from
 * the SimpleIoc container at construction.
 */
using Connector.Listeners;
using DorriVo.MediaEngine.ListenerInterface;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.MediaEngine.Conference;
using GalaSoft.MvvmLight.Ioc;
using System.Threading.Tasks;

namespace DorriVo.MediaEngine.Listeners
{
    public class DorriVoMessageListener : ListenerBase, IDorriVoMessageListener
    {
        private readonly IMessageListenerViewModel _messageListenerViewModel;
        public DorriVoMessageListener(IConferenceViewModel viewModel) : base(viewModel)
        {
            // The view model must be registered in SimpleIoc before this listener is built; the
            // same instance then handles every message.
            _messageListenerViewModel = SimpleIoc.Default.GetInstance<IMessageListenerViewModel>();
        }

        /// <summary>
        /// Chat message received
        /// </summary>
        /// <param name="participant">received from participant</param>
        /// <param name="chatMessage">received chat</param>
        public void OnChatMessageReceived(IDorriVoParticipant participant, IDorriVoChatMessage chatMessage)
        {
            // Runs on a thread-pool task rather than the UI dispatcher, so the view model must
            // marshal any UI work itself, and messages arriving close together may be handled out
            // of order.
            Task.Run(() =>
            {
               _messageListenerViewModel.ChatMessageReceived(participant, chatMessage);

            });
        }
    }
}
