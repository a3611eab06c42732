/*
 * Reacts to participant events from the media engine on behalf of ConferenceViewModel2: joins,
 * departures, changes to the dynamic participant set and to the loudest speaker, and the
 * join/leave chime. Most handlers return early unless the connector is connected, then push
 * changes into the conference view model and its participant map, and log any exception instead of
 * rethrowing it. A departure runs in a fixed order: local removal, then the map and rendered list,
 * then the view model's own handling, a possible direct-call end, and finally the video layout. A
 * loudest-speaker change is applied at once or delayed by a two-second one-shot WinForms timer. A
 * static semaphore serialises chime playback across all instances.
 */
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NORVITRO.ViewModels.Conference
{

    public class ParticipantListenerViewModel : ListenerViewModelBase<ConferenceViewModel2>, IParticipantListenerViewModel
    {
        /// <summary>
        /// Shared identity passed to every log call from this class.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = nameof(ParticipantListenerViewModel),
        };
        /// <summary>
        /// Static, so across every instance only one chime plays at a time; each PlayChimeMethod
        /// call holds it for about two seconds.
        /// </summary>
        static SemaphoreSlim _chimeLock = new SemaphoreSlim(1, 1);

        public ParticipantListenerViewModel(ConferenceViewModel2 conferenceViewModel) : base(conferenceViewModel)
        {

        }
        public void OnParticipantJoined(IDorriVoParticipant participant)
        {
            // For the caller, whether more people may be added is recomputed on each join: only
            // when the room is unlocked and the role check passes.
            if(ViewModel.IsCaller)
            {
                ViewModel.AddMore = !ViewModel.HostControlsVM.IsRoomLocked && ViewModel.HostControlsVM.RoleBasedCallValidation();
            }
            ViewModel.OnParticipantJoined(participant);
        }

        /// <summary>
        /// Despite the name this runs synchronously. It logs the join, records the local
        /// participant, may send a force-mute message and notifies chat; nothing happens unless the
        /// connector is connected.
        /// </summary>
        public void UpdateTaltalixParticipantListAsync(IDorriVoParticipant participant)
        {
            Logger.Instance.LogInfoMessage(_entityIdentification, ">> UpdateTaltalixParticipantListAsync()", nameof(UpdateTaltalixParticipantListAsync));
            try
            {
                if (GetConnectorState() != TaltalixConnectorState.TaltalixConnectorstateConnected)
                {
                    return;
                }
                string userName = participant.GetName();

                if (participant.IsLocal())
                {
                    // A local join resets the shared count to 1, the local user alone;
                    // UpdateParticipantList later recounts it from the map.
                    DorriVoConstant.ParticipantCount = 1;
                    ViewModel.SetCurrentParticipant(participant);
                    Logger.Instance.Info(_entityIdentification, $"Local User Name:{userName}, Id:{participant.GetId()} joined", isLogInRelease: true, nameof(UpdateTaltalixParticipantListAsync));
                }
                else
                {
                    Logger.Instance.Info(_entityIdentification, $"Name:{userName}, Id:{participant.GetId()} joined", isLogInRelease: true, nameof(UpdateTaltalixParticipantListAsync));
                }

                // When the local side is the caller, not a co-host, and force mute is on, the new
                // participant receives a private control message addressed by both its id and user
                // id.
                if (UpdateTaltalixParticipantChat())
                {
                    ViewModel.SendPrivateChatMessage("SAGHKGHJAGJHGAYWTYDTDUY@FORCE_HARD_MUTE", null, participant.GetId(), participant.GetUserId());
                    Logger.Instance.Info(_entityIdentification, "ForceMuted message sent", isLogInRelease: true, nameof(UpdateTaltalixParticipantListAsync));
                }

                if (participant.IsLocal())
                {
                    // The local participant object itself is broadcast, so messenger subscribers
                    // registered for that type receive it.
                    Messenger.Default.Send(participant);
                }


                // The private-chat dropdown is shown only with at least two participants and the
                // chat panel visible.
                if (ShowPrivateParticipantDropdown())
                {
                    Messenger.Default.Send(new ChatNotificationMessage() { FunctionName = "ShowPrivateParticipantDropdown" });
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, nameof(OnParticipantJoined), ex, methodName: nameof(UpdateTaltalixParticipantListAsync));
            }
        }

        private bool UpdateTaltalixParticipantChat() => ViewModel.IsCaller && !ViewModel.IsCoHost && ViewModel.HostControlsVM.IsForceMuted;

        private bool ShowPrivateParticipantDropdown() => DorriVoConstant.ParticipantCount >= 2 && ViewModel.IsChatsVisible;

        /// <summary>
        /// Handles a departure, a room switch or a move to audience. It does nothing for a null
        /// participant, when disconnected outside a room switch, or while the call is closing.
        /// Exceptions are logged, not rethrown, so the awaiting caller never sees them.
        /// </summary>
        public async Task ParticipantLeft(IDorriVoParticipant participant, bool roomSwitch = false, bool movedToAudience = false, bool participantLeft = true)
        {
            try
            {
                // A roomSwitch bypasses the connector check, so a switch is still processed while
                // the connector is not connected.
                if (ParticipantLeftNullCheck(participant, roomSwitch))
                {
                    return;
                }

                string userName = ViewModel.GetParticipantName(participant.GetId());
                if (!ViewModel.GlobalInstance.CallIsClosing)
                {
                    Logger.Instance.Info(_entityIdentification, $"Name:{userName}, Id:{participant.GetId()} has left", isLogInRelease: true, nameof(ParticipantLeft));

                    // The local participant is removed only when the view model is not mid room
                    // switch, and before the map is updated.
                    if (participant.IsLocal() && !ViewModel.IsRoomSwitch)
                    {
                        await ViewModel.RemoveCurrentParticipant();
                    }
                    await UpdateParticipantList(participant, movedToAudience);

                    // Chime simulation defaults to on; during a room switch it is turned off
                    // whenever the call wrapper reports that a left simulation is required.
                    bool doSimulateChime = true;
                    if (ViewModel.IsRoomSwitch)
                    {
                        doSimulateChime = !TaltalixCallWrapper.GetInstance().IsParticipantLeftSimulationRequired();
                    }
                    ViewModel.OnParticipantLeft(participant, doSimulateChime);

                    // EventLeave may end the whole call here, after the view model has already
                    // processed the departure.
                    await EventLeave(roomSwitch, movedToAudience, participantLeft, participant);

                    CurrentParticipantLeftCall(participant, movedToAudience);

                    ViewModel.SetVideoSizeParams();

                    Logger.Instance.Info(_entityIdentification, GAConstants.GA_ExitPlayChimePlayed, false, nameof(ParticipantLeft));
                }

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, nameof(ParticipantLeft), ex, methodName: nameof(ParticipantLeft));
            }
        }
        /// <summary>
        /// True means skip: the participant is null, or the connector is not connected and this is
        /// not a room switch. E.g. roomSwitch true, disconnected, non-null participant gives false,
        /// so processing continues.
        /// </summary>
        private bool ParticipantLeftNullCheck(IDorriVoParticipant participant, bool roomSwitch = false)
        {
            return (!roomSwitch && (GetConnectorState() != TaltalixConnectorState.TaltalixConnectorstateConnected)) ||
                    participant == null;
        }        
        
        /// <summary>
        /// Removes the participant from the map and the rendered list. A participant moved to
        /// audience is re-added to the map with its type set to audience, so it stays counted.
        /// </summary>
        private async Task UpdateParticipantList(IDorriVoParticipant participant, bool movedToAudience)
        {
            DorriVoGetParticipant mappedParticipant = null;

            if(!ViewModel.IsRoomSwitch)
            {
                if (ViewModel.GlobalInstance.AppConfig?.isInviteeParticipantFeatureEnabled == true)
                {
                    ViewModel.ParticipantsVM.ReAddInviteParticipant(participant.GetId());
                }
            }

            // The mapped entry is captured before removal because the audience re-add below needs
            // it.
            if (ViewModel.ParticipantMap.ContainsKey(participant.GetId()))
                mappedParticipant = ViewModel.ParticipantMap.Get(participant.GetId());

            ViewModel.ParticipantMap.Remove(participant.GetId());

            if (movedToAudience && mappedParticipant != null)
            {
                mappedParticipant.participantType = Constants.Audience;
                ViewModel.ParticipantMap.Add(mappedParticipant);
            }

            // Make sure local participant count gets updated
            DorriVoConstant.ParticipantCount = ViewModel.ParticipantMap?.Count() ?? 0;

            await ViewModel.ParticipantsVM.ParticipantsRenderingRefresh(null);
            // The rendered item is matched by Uri equal to the participant id.
            ViewModel.ParticipantsVM.ParticipantsList.Remove(ViewModel.ParticipantsVM.ParticipantsList.FirstOrDefault(x => x.Uri == participant.GetId()));
        }
        /// <summary>
        /// Sets LeftCall only for the participant whose id equals CurrentParticipantURI, while the
        /// call is on and LeftCall is not yet set, and not for a move to audience or a remote
        /// screen-share participant.
        /// </summary>
        private void CurrentParticipantLeftCall(IDorriVoParticipant participant, bool movedToAudience)
        {
            if (ViewModel.GlobalInstance.CallIsOn && !ViewModel.LeftCall && !movedToAudience && !TaltalixCallWrapper.GetInstance().IsRemoteScreenShareParticipant(participant.GetId())
                && participant.GetId() == ViewModel.CurrentParticipantURI)
            {
                ViewModel.LeftCall = true;
            }
        }
        /// <summary>
        /// Ends the call only in a one-to-one call with no breakout session started, on a real
        /// departure that is not a room switch or audience move; screen-share participants never
        /// trigger it.
        /// </summary>
        private async Task EventLeave(bool roomSwitch, bool movedToAudience, bool participantLeft, IDorriVoParticipant participant)
        {
            if (ViewModel.GlobalInstance.IsRemoteScreenShareParticipant(participant?.GetId()))
            {
                return;
            }
            Logger.Instance.Info(_entityIdentification, $"roomSwitch:{!roomSwitch}, movedToAudience : {!movedToAudience} _isOnetoOneCall: {ViewModel.IsOnetoOneCall}  BRSessionStart: {!ViewModel.IsBRSessionStart} participantLeft :{participantLeft}", isLogInRelease: true, nameof(EventLeave));

            if (!roomSwitch && !movedToAudience && ViewModel.IsOnetoOneCall && !ViewModel.IsBRSessionStart && participantLeft)
            {
                Logger.Instance.Info(_entityIdentification, "EndCall: Direct Call, you are alone!", isLogInRelease: true, nameof(EventLeave));
                await ViewModel.EventLeave(isUnlockRoomCheckRequired: true);
            }
        }
        /// <summary>
        /// After the view model takes in the new list, the display flags are synced from the
        /// current audio and video state and the shared active-name list is made non-null.
        /// </summary>
        public void OnDynamicParticipantChanged(List<IDorriVoParticipant> participants)
        {
            try
            {
                if ((GetConnectorState() != TaltalixConnectorState.TaltalixConnectorstateConnected) ||
                    participants == null)
                {
                    return;
                }

                ViewModel.OnDynamicParticipantChanged(participants);
                ViewModel.IsVideoDisplay = ViewModel.IsVideo;
                ViewModel.IsAudioDisplay = ViewModel.IsAudio;
                DorriVoConstant.UserActiveNamelst = DorriVoConstant.UserActiveNamelst ?? new List<string>();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, nameof(OnDynamicParticipantChanged), ex, methodName: nameof(OnDynamicParticipantChanged));
            }
        }
        /// <summary>
        /// A fresh timer is built for each event. When the loudest-speaker timer is enabled in
        /// config and the participant is already rendered, the update waits two seconds; otherwise
        /// the tick handler runs at once with the same timer.
        /// </summary>
        public void OnLoudestParticipantChanged(IDorriVoParticipant participant, bool audioOnly)
        {
            try
            {
                if (GetConnectorState() != TaltalixConnectorState.TaltalixConnectorstateConnected)
                {
                    return;
                }
                var timer = GetTimer(participant);
                if (timer == null)
                {
                    return;
                }
                if (ViewModel.GlobalInstance.AppConfig?.IsLoudestSpeakerTimerRequired == true && ViewModel.IsParticipantInRenderList(participant.GetId()))
                {
                    timer.Start();
                }
                else
                {
                    LoudestSpeakerChangeTimer_Tick(timer, null);
                }


            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, nameof(OnDynamicParticipantChanged), ex, methodName: nameof(OnLoudestParticipantChanged));
            }
        }

        /// <summary>
        /// Plays the join or leave chime file from the assembly directory, only for the caller and
        /// only when host controls allow chimes. The player is closed after a fixed two-second
        /// wait, so longer audio is stopped. The lock is released in finally, also on error.
        /// </summary>
        public async Task PlayChimeMethod(bool join = true)
        {
            try
            {
                await _chimeLock.WaitAsync();
                if (ViewModel.HostControlsVM.PlayChime && ViewModel.IsCaller)
                {
                    var myplayer = new WMPLib.WindowsMediaPlayer
                    {
                        URL = ViewModel.GlobalInstance.AssemblyDirectoryPath + (join ? "\\join_meeting_chime.mp3" : "\\leave_meeting_chime.mp3")
                    };
                    myplayer.settings.playCount = 1;
                    myplayer.settings.volume = 100;
                    myplayer.controls.play();
                    await Task.Delay(2000);
                    myplayer.close();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, nameof(PlayChimeMethod), ex, methodName: nameof(PlayChimeMethod));
            }
            finally
            {
                _chimeLock.Release();
            }
        }

        private System.Windows.Forms.Timer GetTimer(IDorriVoParticipant participant)
        {
            var timer = new System.Windows.Forms.Timer();
            timer.Interval = (int)TimeSpan.FromSeconds(2).TotalMilliseconds; //2 Seconds
            timer.Tick += new EventHandler(LoudestSpeakerChangeTimer_Tick);
            // The participant travels in Tag so the shared tick handler knows whom the event was
            // for.
            timer.Tag = participant;
            return timer;
        }
        /// <summary>
        /// Runs on the UI dispatcher. It tears down the timer (stop, unhook, dispose) before
        /// updating, so each timer fires once. The speaking name and id are set only when a name is
        /// found, but the view model is told of the change regardless.
        /// </summary>
        private void LoudestSpeakerChangeTimer_Tick(object sender, EventArgs e)
        {
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    var timer = sender as System.Windows.Forms.Timer;
                    var participant = timer.Tag as IDorriVoParticipant;
                    timer.Enabled = false;
                    timer.Stop();
                    timer.Tick -= new System.EventHandler(LoudestSpeakerChangeTimer_Tick);
                    timer.Dispose();
                    string participantName = ViewModel.GetParticipantName(participant?.GetId());
                    if (!string.IsNullOrEmpty(participantName))
                    {
                        ViewModel.ParticipantSpeaking = participantName;
                        ViewModel.SpeakingParticipantId = participant?.GetId();
                    }
                    ViewModel.OnLoudestParticipantChanged(participant, false);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, nameof(OnDynamicParticipantChanged), ex, methodName: nameof(LoudestSpeakerChangeTimer_Tick));
                }
            });
        }
    }
}
