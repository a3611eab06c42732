using Connector.Listeners;
using DorriVo.Common;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.ListenerInterface;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using DorriVo.Entities.Enums;
using GalaSoft.MvvmLight.Ioc;
using DorriVo.Constant;

namespace DorriVo.MediaEngine.Listeners
{
    /// <summary>
    /// Passes participant events to the participant view model and plays the join and leave chimes.
    /// </summary>
    public class DorriVoParticipantListener : ListenerBase, IDorriVoParticipantListener
    {
        private readonly IParticipantListenerViewModel _participantListenerViewModel;
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = "DorriVoParticipantListener" };
        public DorriVoParticipantListener(IConferenceViewModel viewModel) : base(viewModel)
        {
            _participantListenerViewModel = SimpleIoc.Default.GetInstance<IParticipantListenerViewModel>();
        }

        /// <summary>
        /// Called when a participant joins the room
        /// </summary>
        /// <param name="participant"></param>
        public void OnParticipantJoined(IDorriVoParticipant participant)
        {
            try
            {
                IDorriVoParticipant tempparticipant = participant;
                
                Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // This log line reads participant, not tempparticipant. Both refer to the same
                    // object.
                    Logger.Instance.LogInfoMessage(_entityIdentification, ">> OnParticipantJoined() for participant " + participant.GetName());
                    _participantListenerViewModel.OnParticipantJoined(tempparticipant);
                    _participantListenerViewModel.UpdateTaltalixParticipantListAsync(tempparticipant);
                    Logger.Instance.LogInfoMessage(_entityIdentification, "<< OnParticipantJoined() for participant " + participant.GetName());

                }));

                // Remote screen-share participants appear in the list but play no join chime. The
                // null-conditional lets a null participant reach this check.
                if (BaseGlobalVariables.Instance.IsRemoteScreenShareParticipant(participant?.GetId()))
                {
                    return;
                }

                // The chime runs on the thread pool, so sound playback never holds up the UI
                // update queued above.
                Task.Run(() =>
                {
                    return _participantListenerViewModel.PlayChimeMethod(true);
                });
               
            }
            catch (Exception ex)
            {
                Logger.Instance.LogException(_entityIdentification, ex);
            }
        }

        /// <summary>
        /// Called when a participant is not a SfuParticipant but a synthesized participant. The reason for this callback is that in SFU environment, we
        /// synthesize SFU participants to directly use the participant list functions provided in conference models.
        /// Because of this Obviously we need to hide this participant from dsktopapp's UI but we do not want to expose that participant on client API event level.
        /// </summary>
        /// <param name="participant"></param>
        /// <param name="movedToAudience">Indicates that the participant joined as audiance</param>
        /// <param name="participantLeft">Indicates that the participant left the conference only</param>
        public void OnParticipantLeft(IDorriVoParticipant participant, bool movedToAudience = false, bool participantLeft = true)
        {
            IDorriVoParticipant tempparticipant = participant;
            
            // The room-switch flag is read on the UI thread when the lambda runs, not at the
            // moment the event arrives.
            Application.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                await _participantListenerViewModel.ParticipantLeft(tempparticipant, ViewModel.GetIsRoomSwitch(),movedToAudience,participantLeft);
            }));
            // A move to the audience updates the list but plays no leave chime.
            if (movedToAudience)
            {
                return;
            }

            if (!BaseGlobalVariables.Instance.IsRemoteScreenShareParticipant(participant?.GetId()))
                Task.Run(() =>
                {
                    return _participantListenerViewModel.PlayChimeMethod(false);
                });
            
        }

        /// <summary>
        /// Called when the list of participants who are talking most loudest changes. Provides at most N=9 participants in order.
        /// When the size of this list is less than 9, the list is right-padded with null to size N for convenience.
        /// Also provides a flag indicating whether the list contains audio only participants.
        /// </summary>
        /// <param name="participants"></param>
        public void OnDynamicParticipantChanged(List<IDorriVoParticipant> participants)
        {
            // The list may be right-padded with null entries up to nine, so consumers must skip
            // nulls.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                  _participantListenerViewModel.OnDynamicParticipantChanged(participants);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, nameof(OnDynamicParticipantChanged), ex, methodName: nameof(OnDynamicParticipantChanged));
                }
            }));
        }

        /// <summary>
        /// Called when the lead reported participant changes.
        /// </summary>
        /// <param name="participant"></param>
        /// <param name="audioOnly"></param>
        public void OnLoudestParticipantChanged(IDorriVoParticipant participant, bool audioOnly)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    _participantListenerViewModel.OnLoudestParticipantChanged(participant,audioOnly);

                }
                catch(Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(OnLoudestParticipantChanged));
                }
            }));
        }

    }
}
