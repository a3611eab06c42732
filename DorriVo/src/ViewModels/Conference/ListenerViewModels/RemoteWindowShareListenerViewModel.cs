/*
 * Receives remote screen-share events from the media engine and applies them to the conference
 * view model passed to the constructor. Every handler queues its work on the WPF dispatcher with
 * BeginInvoke, so the caller returns at once, and nothing is queued when Application.Current is
 * null. The added and removed handlers keep ViewModel.IsOverride, GlobalInstance.RemoteSharingOn
 * and the layout in step. IsOverride marks a share that arrived while another was already on, and
 * the remove handler uses it to decide whether to clear RemoteSharingOn and re-apply the layout.
 */
using System;
using System.Windows;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;

namespace NORVITRO.ViewModels.Conference.ListenerViewModels
{
    public class RemoteWindowShareListenerViewModel : ListenerViewModelBase<ConferenceViewModel2>, IRemoteWindowShareListenerViewModel
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "RemoteWindowShareListenerViewModel" };

        public RemoteWindowShareListenerViewModel(ConferenceViewModel2 conferenceViewModel) : base(conferenceViewModel)
        {

        }

        public void OnRemoteWindowShareAdded(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant)
        {
            RemoteWindowShareAdded(remoteWindowShare, participant);
        }

        private void RemoteWindowShareAdded(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Events that arrive while the room is not connected are dropped.
                    if (ViewModel.RoomConnectState != ConnectionState.Connected)
                        return;
                    Logger.Instance.Info(_entityIdentification, "Screen receive started", isLogInRelease: true, nameof(RemoteWindowShareAdded));
                    // Stores the sharer's id; the audio-only branch below uses it.
                    ViewModel.RemoteShareScreenId = participant.GetId();
                    if (ViewModel.WindowSharesCount() == 0 && !ViewModel.IsWhiteBoardShared)
                        ViewModel.LayoutVM.CurrentLayoutName();
                    // A share arriving while remote sharing is already on is flagged as an
                    // override before it is forwarded, and only then is RemoteSharingOn set.
                    if (ViewModel.GlobalInstance.RemoteSharingOn)
                        ViewModel.IsOverride = true;

                    ViewModel.OnRemoteWindowShareAdded(remoteWindowShare, participant);
                    ViewModel.GlobalInstance.RemoteSharingOn = true;

                    if (ViewModel.LayoutVM.IsManualAudioOnlyModeEnabled)
                    {
                        TaltalixCallWrapper.GetInstance().MuteRemoteVideoStream(ViewModel.RemoteShareScreenId, false);
                    }
                    Logger.Instance.Info(_entityIdentification, "Screen receive initiated", isLogInRelease: true, nameof(RemoteWindowShareAdded));
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, "OnRemoteWindowShareAdded", ex, null, nameof(RemoteWindowShareAdded));
                }
            }));
        }

        public void OnRemoteWindowShareRemoved(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant, bool isDisconnected)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    Logger.Instance.Info(_entityIdentification, "Share screen remove started", isLogInRelease: true, nameof(OnRemoteWindowShareRemoved));
                    ViewModel.UpdateShareFlagOnDisconnect(participant, isDisconnected);
                    // An override ends when the removed share belongs to the participant recorded
                    // as ShareParticipantId; a null participant compares as null.
                    if (ViewModel.IsOverride)
                    {
                        if (ViewModel.ShareParticipantId == participant?.GetId())
                            ViewModel.IsOverride = false;
                    }

                    bool displayRemoveParticipantOnMainView = true;
                    // During a room switch the call wrapper decides whether the removal is shown
                    // on the main view; outside a switch it always is.
                    if (ViewModel.IsRoomSwitch)
                    {
                        displayRemoveParticipantOnMainView = !TaltalixCallWrapper.GetInstance().IsParticipantLeftSimulationRequired();
                    }
                    ViewModel.OnRemoteWindowShareRemoved(remoteWindowShare, participant, displayRemoveParticipantOnMainView);

                    if (ViewModel.GlobalInstance.RemoteSharingOn)
                    {
                        // Remote sharing stays marked on only while an override is still active
                        // and no whiteboard is shared.
                        if (!ViewModel.IsOverride || ViewModel.IsWhiteBoardShared)
                        {
                            ViewModel.GlobalInstance.RemoteSharingOn = false;
                        }
                    }

                    // With no sharing left, the share labels are cleared and get an empty user
                    // name.
                    if (!ViewModel.IsAnySharingGoingOn)
                    {
                        ViewModel.ShowShareLabels(new ShareLabel { stop = false, label = false, userName = string.Empty });
                    }

                    // The layout is re-applied with its current settings only when no override is
                    // active. The flag is then reset regardless, so every removal ends with
                    // IsOverride false.
                    if (!ViewModel.IsOverride)
                    {
                        ViewModel.LayoutVM.ChangeLayout(ViewModel.LayoutVM.CurrentLayout, ViewModel.LayoutVM.CurrentTiles, false);
                    }
                    ViewModel.IsOverride = false;
                    Logger.Instance.Info(_entityIdentification, "Share screen remove initiated", isLogInRelease: true, nameof(OnRemoteWindowShareRemoved));
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, "OnRemoteWindowShareRemoved", ex, null, nameof(OnRemoteWindowShareRemoved));
                }
            }));
        }

        public void OnRemoteWindowShareStateUpdated(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant, DorriVoDeviceState state)
        {
            // Unlike the other handlers, this one has no try/catch, so an exception from the
            // forward call is not logged here.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ViewModel.RoomConnectState != ConnectionState.Connected)
                    return;
                ViewModel.OnRemoteWindowShareStateUpdated(remoteWindowShare, participant, state);
            }));
        }
    }
}
