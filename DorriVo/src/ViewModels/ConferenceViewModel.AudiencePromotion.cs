/*
 * Decides who may sit as a speaker in a conference with a seat cap, and moves participants between
 * the speaker and audience roles. GetParticipantsSorted builds a priority-ordered speaker list
 * through a chain of Update helpers that share one dictionary keyed by participant URI, and each
 * step adds only speakers not already keyed. The host-side actions check the caller's rights, send
 * the target a private chat message, adjust the local panel lists and post the new type to the
 * server without waiting. The Self methods apply a role change on this client: media role, server
 * update, view-model flags and, when a host triggered it, a refetch and a sticky bar.
 */
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui;
using DorriVo.Entities.DTOs.Conference;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;
using NORVITRO.ModelLayer.Conference.DTOs;
using NORVITRO.ViewModels.Conference;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Constant;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel
    {
        /// <summary>
        /// Function check and allow participants to downgrade to audience members.
        /// </summary>
        /// <param name="participants">List of participants in the room</param>
        /// <param name="allowedCount">Number of participants can be added as speakers without committing participant limitation rule</param>
        /// <param name="currentParticipant">Current participant who is downgrading</param>
        /// <param name="currentUserIndex">Latest index of current participant</param>
        /// <returns>TRUE if eligible for downgrading</returns>
        private bool CheckAudienceEligibility(List<DorriVoGetParticipant> participants, int allowedCount, DorriVoGetParticipant currentParticipant, int currentUserIndex)
        {
            // The cap is read on every call, so a changed limit applies at once.
            var maxParticipants = GlobalInstance.GetMaxParticipants();

            // The cast yields null for any other subtype, which makes the whole test false. All
            // four conditions must hold. Example: cap 10, index 11, 12 participants and
            // allowedCount -2 gives true, because any nonzero allowedCount passes, negative ones
            // included.
            var result = (currentParticipant as DorriVoParticipant)?.participantType == Constants.Speaker && currentUserIndex >= maxParticipants &&
                       participants.Count > maxParticipants && allowedCount != 0;

            return result;
        }

        /// <summary>
        /// Function check and allow participants to upgrade as speaker members.
        /// </summary>
        /// <param name="currentParticipant">Current participant who is downgrading</param>
        /// <param name="allowedCount">Number of participants can be added as speakers</param>
        /// <returns>TRUE if eligible for upgrading as speaker</returns>
        private bool CheckSpeakerEligibility(DorriVoGetParticipant currentParticipant, int allowedCount)
        {
            // True only when no participant object is given, auto-upgrade is off
            // (SelfDowngradeToAudience sets it on after a host action) and at least one seat is
            // free.
            var result = currentParticipant == null && !_autoUpgrade && allowedCount > 0;
            return result;
        }

        /// <summary>
        /// Function which gets the current available seats after excluding the current audiences in conference.
        /// </summary>
        /// <param name="participants">List of participants</param>
        /// <returns>Count of available seat at the moment</returns>
        private int GetMaxAvailableParticipantSlots(List<DorriVoGetParticipant> participants)
        {
            // The result starts at the cap and may go below zero when the room is over capacity. A
            // null list leaves the full cap.
            int maxParticipants = GlobalInstance.GetMaxParticipants();

            if (participants != null)
            {
                // This first count takes plain speakers, meaning those neither host nor co-host.
                maxParticipants -= participants.Count(x => x.participantType.Equals(Constants.Speaker)
                                                    && x.isCoHost == false
                                                    && x.isHost == false);

                // Hosts and co-hosts are taken off whatever their participant type, so a host in
                // the audience still uses a seat. Example: cap 10, 4 plain speakers, 1 host and 1
                // co-host gives 10 - 4 - 2 = 4.
                maxParticipants -= participants.Count(x => x.isCoHost == true || x.isHost == true);
            }

            Logger.Instance.Info(_entityIdentification, "current available slots : " + maxParticipants);
            return maxParticipants;
        }

        /// <summary>
        /// Function which orders the speakers by priority: hosts, screen sharer, active speakers, co-hosts, others and additional devices.
        /// </summary>
        /// <param name="participants">List of participants</param>
        /// <returns>Sorted result in correct order</returns>
        private List<DorriVoGetParticipant> GetParticipantsSorted(List<DorriVoGetParticipant> participants)
        {
            // This map is shared by every step below and keyed by participant URI. A key already
            // present blocks any later step from adding that entry again.
            var mapParticipantList = new Dictionary<string, DorriVoGetParticipant>();
            // Only speaker-type entries are ranked. Audience members never reach the helpers.
            var dbSpeakersList = participants.Where(x => x.participantType == Constants.Speaker).ToList();

            // The steps must run in this order. Each step skips URIs that are already keyed, so an
            // earlier step decides a speaker's rank, and the returned list follows the order in
            // which entries were added.
            UpdateHostParticipants(mapParticipantList, dbSpeakersList);

            UpdateScrenshareParticipant(mapParticipantList, dbSpeakersList);

            UpdateActiveSpeakingParticipants(mapParticipantList, dbSpeakersList);

            UpdateCohostParticipants(mapParticipantList, dbSpeakersList);

            UpdateOtherParticipants(mapParticipantList, dbSpeakersList);

            UpdateMultiDeviceParticipants(mapParticipantList, dbSpeakersList);

            return mapParticipantList.Values.ToList();
        }

        /// <summary>
        /// This runs last and adds every speaker still missing, earliest join first. That includes
        /// the extra devices that the grouping steps skipped. Example: user U joins on device A at
        /// 10:00 and on device B at 10:05. An earlier step adds A, and this step adds B.
        /// </summary>
        private void UpdateMultiDeviceParticipants(Dictionary<string, DorriVoGetParticipant> mapParticipantList, List<DorriVoGetParticipant> dbSpeakersList)
        {
            var multiDeviceParticipant = dbSpeakersList.Where(x => !mapParticipantList.ContainsKey(x.participantUri)).OrderBy(p => p.participantJoinTime)?.ToList();
            if (multiDeviceParticipant != null && multiDeviceParticipant.Any())
            {
                multiDeviceParticipant.ForEach(x =>
                {
                    mapParticipantList.Add(x.participantUri, x);
                });
            }
        }

        /// <summary>
        /// Unkeyed speakers are grouped by UserId, and each user's earliest-joined entry is kept.
        /// Users are then ordered by join time, so one entry per user is added here and the rest
        /// are left for the multi-device step.
        /// </summary>
        private void UpdateOtherParticipants(Dictionary<string, DorriVoGetParticipant> mapParticipantList, List<DorriVoGetParticipant> dbSpeakersList)
        {
            var otherParticipants = dbSpeakersList.Where(x => !mapParticipantList.ContainsKey(x.participantUri)).GroupBy(x => x.UserId)
                    .Select(grp => grp.OrderBy(x => x.participantJoinTime).FirstOrDefault()).OrderBy(p => p.participantJoinTime)?.ToList();
            if (otherParticipants != null && otherParticipants.Any())
            {
                otherParticipants.ForEach(x =>
                {
                    mapParticipantList.Add(x.participantUri, x);
                });
            }
        }

        private void UpdateCohostParticipants(Dictionary<string, DorriVoGetParticipant> mapParticipantList, List<DorriVoGetParticipant> dbSpeakersList)
        {
            //Adding co-host participants 
            var cohostParticipants = dbSpeakersList.Where(x => x.isCoHost == true && !mapParticipantList.ContainsKey(x.participantUri));

            // A co-host on several devices shows up once, through the entry that joined earliest,
            // and the co-hosts are added in join order.
            var cohostList = cohostParticipants?.GroupBy(x => x.UserId)
                .Select(grp => grp.OrderBy(x => x.participantJoinTime).FirstOrDefault()).OrderBy(p => p.participantJoinTime)?.ToList();

            if (cohostList != null && cohostList.Any())
            {
                foreach (var cohost in cohostList)
                {
                    // If the URI is already mapped, the mapped entry is reused. Otherwise the
                    // co-host entry itself is added. In both cases it is added only when no mapped
                    // entry already has the same UserId.
                    var cohostParticipant = GetCohost(mapParticipantList, cohost.participantUri);
                    if (cohostParticipant != null && mapParticipantList.Values.FirstOrDefault(x => x.UserId == cohostParticipant.UserId) == null)
                    {
                        mapParticipantList.Add(cohost.participantUri, cohostParticipant);
                    }
                    else if (cohostParticipant == null && mapParticipantList.Values.FirstOrDefault(x => x.UserId == cohost.UserId) == null)
                    {
                        mapParticipantList.Add(cohost.participantUri, cohost);
                    }
                }
            }
        }

        /// <summary>
        /// This returns the entry mapped to the URI, or null when the URI is not a key.
        /// </summary>
        private DorriVoGetParticipant GetCohost(Dictionary<string, DorriVoGetParticipant> mapParticipantList, string participantUri)
        {
            if (mapParticipantList.ContainsKey(participantUri)) return mapParticipantList[participantUri];
            return null;
        }

        /// <summary>
        /// The URI keys come from _activeSpeakerList. A key becomes an entry only when a
        /// speaker-type participant has that URI, so active audience members and unknown keys are
        /// skipped.
        /// </summary>
        private void UpdateActiveSpeakingParticipants(Dictionary<string, DorriVoGetParticipant> mapParticipantList, List<DorriVoGetParticipant> dbSpeakersList)
        {
            //Adding participants who are either speaking or having either mic or video on 
            var speakerKeyList = _activeSpeakerList.Where(x => !mapParticipantList.ContainsKey(x.Key)).Select(y => y.Key).ToList();
            if (speakerKeyList != null && speakerKeyList.Any())
            {
                foreach (var speakerKey in speakerKeyList)
                {
                    var speaker = dbSpeakersList.FirstOrDefault(x => x.participantUri == speakerKey);
                    if (speaker != null) mapParticipantList.Add(speakerKey, speaker);
                }
            }
        }

        /// <summary>
        /// Only the first speaker flagged as sharing is taken. The key check stops a host who is
        /// sharing from being added twice.
        /// </summary>
        private void UpdateScrenshareParticipant(Dictionary<string, DorriVoGetParticipant> mapParticipantList, List<DorriVoGetParticipant> dbSpeakersList)
        {
            var screenSharer = dbSpeakersList.FirstOrDefault(x => x.isSharingScreen);
            if (screenSharer != null && !mapParticipantList.ContainsKey(screenSharer.participantUri)) mapParticipantList.Add(screenSharer.participantUri, screenSharer);
        }

        /// <summary>
        /// This runs first, on an empty map, so every host-flagged speaker is added. Two hosts with
        /// the same URI would make Add throw ArgumentException.
        /// </summary>
        private void UpdateHostParticipants(Dictionary<string, DorriVoGetParticipant> mapParticipantList, List<DorriVoGetParticipant> dbSpeakersList)
        {
            //Adding the host participants  
            var hostParticipants = dbSpeakersList.Where(x => x.isHost == true).ToList();

            if (hostParticipants != null && hostParticipants.Any())
            {
                hostParticipants.ForEach(x =>
                {
                    mapParticipantList.Add(x.participantUri, x);
                });
            }
        }

        /// <summary>
        /// Host-side move of another participant to the audience. Any exception is caught, logged
        /// and tracked as a failure, so callers never see it.
        /// </summary>
        public async Task DowngradeParticipantToAudience(ParticipantsModel selectedParticipant)
        {
            try
            {
                if (selectedParticipant == null) return;

                // Only the caller or a co-host may move others. Anyone else is logged and tracked
                // as a failure, and nothing changes.
                if (!IsCaller && !IsCoHost)
                {
                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_MoveToAudience, GAConstants.GA_Failure);
                    Logger.Instance.LogError(_cvmEntityIdentification, "Participants can't do this action", nameof(DowngradeParticipantToAudience));
                    return;
                }

                // Co-host rights are revoked and awaited before the target is notified and
                // retyped.
                GlobalInstance.CloseMeetingOverlayView();

                // Check if downgrading a co-host, then revoke the right before
                if (selectedParticipant.IsCoHost) await ParticipantRevokeHostRightsMethod(selectedParticipant);

                // send chat message [start]
                SendPrivateChatMessage("HOSTSTASDDAHJDKDMNASBMADASHW@DOWNGRADE_PARTICIPANT", selectedParticipant.UserId, selectedParticipant.Uri, participantId: selectedParticipant.Id);
                // send chat message [end]

                ParticipantsVM.ParticipantsList?.Remove(selectedParticipant);

                // The server update is started without waiting, so success is tracked before the
                // server answers, and errors from that post are not caught here.
                UpdatePartcipantType(DorriVo.Constant.Constants.Audience, selectedParticipant.Uri);

                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_MoveToAudience, GAConstants.GA_Success);

                GlobalInstance.DirectCall = false;
            }
            catch (Exception ex)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_MoveToAudience, GAConstants.GA_Failure);
                Logger.Instance.Error(_cvmEntityIdentification, ex, nameof(DowngradeParticipantToAudience));
            }
        }

        /// <summary>
        /// Update participant type with server
        /// </summary>
        /// <param name="type"></param>
        /// <param name="participantID"></param>
        private void UpdatePartcipantType(string type, string participantID)
        {
            // The payload names one participant, and the URI is sent in the id list.
            var model = new ParticipantType
            {
                dorrivoId = GlobalInstance.DorrivoId,
                roomID = RoomDetails.roomid,
                roomPin = RoomDetails.roomPin,
                participantType = type,
                participantIds = new List<string>() { participantID }
            };

            // The post runs in the background under the view model's cancellation token. A token
            // that is already cancelled stops it from starting.
            Task.Run(() => PostPartcipantType(model), CancellationToken);
        }

        private async Task PostPartcipantType(ParticipantType model)
        {
            // The service result is discarded, so a rejected update has no effect here.
            _ = await RoomConnectService.UpdateParticipantType(model);
        }

        /// <summary>
        /// Downgrade self participant to audience mode
        /// </summary>
        /// <param name="hostAction"></param>
        public async Task SelfDowngradeToAudience(bool hostAction = true, string source = "Self", bool isFetchRequired = true)
        {
            try
            {
                // The log text reads "Host" when hostAction is true and gives the full self
                // message otherwise.
                Logger.Instance.Info(_entityIdentification, hostAction ? "Host" : "Self downgraded to audience mode");

                // Screen sharing is stopped first when this client is the one sharing, because an
                // audience member cannot keep sharing.
                if (string.Equals(CurrentParticipantURI, ShareParticipantId)) await StopSharedScreen(isHostStop: hostAction);

                Messenger.Default.Send(new NotificationMessageForConference("CloseShareScreenView"));
                // The media role is switched to audience before the server update and the flag
                // changes.
                TaltalixCallWrapper.GetInstance().SetClientProfileType(TaltalixClientRoleType.CLIENT_ROLE_AUDIENCE);

                // Server update -[START]
                await UpdateCurrentParticipant(CurrentParticipant);
                // Server update -[END]

                IsSpeaker = false;
                IsAudienceMode = true;
                IsBackgroundSelectionEnabled = false;

                // A co-host loses co-host rights on moving to the audience, both on the server
                // request and in the local handling.
                if (CurrentParticipant.isCoHost)
                {
                    GrantRevokeCoHostRights(new CoHostDto
                    {
                        userId = CurrentParticipant.UserId,
                        makeCoHost = false,
                    });

                    HandleCoHostRevoke(CurrentParticipant.participantName, false);
                }

                // Passing zeros leaves no rows or columns for this client's own video tile in the
                // layout.
                HeightAndColumnSetting(0, 0);

                // Devices are muted after the role switch, so an audience member is never left
                // with a live mic or camera.
                await MuteDevicesWhenMovedToAudienceMode();

                if (hostAction)
                {
                    // This makes CheckSpeakerEligibility return false, so a participant moved down
                    // by a host is not promoted again automatically.
                    _autoUpgrade = true;
                    if (isFetchRequired) await ParticipantsVM.ParticipantsReFetchMethod(true);

                    DisplayAudienceStickyBar(DorriVo.Common.Properties.Resources.strAudienceWishToTalk, false, true);
                }

                GlobalInstance.DirectCall = false;
                ParticipantsVM.CloseSearchParticpants();
                RerenderSettings();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, ex, nameof(SelfDowngradeToAudience));
            }
        }

        /// <summary>
        /// Audience member mute their cam and mic if it's already unmuted
        /// </summary>
        private async Task MuteDevicesWhenMovedToAudienceMode()
        {
            // Each toggle is called only while its device status is on, so a device that is
            // already off is left alone.
            if (MicStatus) await MicMethod();
            if (CameraStatus) await VideoMethod();
        }

        // Used to upgrade participant mode from audience mode, without downgrade the participant in conference server
        public void UpgradeAudienceToParticipant()
        {
            try
            {
                // The same rights rule applies as for downgrading. Only the caller or a co-host
                // may promote.
                if (!IsCaller && !IsCoHost)
                {
                    Logger.Instance.LogError(_cvmEntityIdentification, "Participants can't do this action", nameof(UpgradeAudienceToParticipant));
                    return;
                }

                // speaker movement will only be allowed if speakers are less than the maximum allowed participants
                if (ParticipantMap?.Count() >= GlobalInstance.GetMaxParticipants())
                {
                    Logger.Instance.LogError(_cvmEntityIdentification, $"CurrentParticipant count {ParticipantMap?.Count()} & max allowed participants {GlobalInstance.GetMaxParticipants()}", nameof(UpgradeAudienceToParticipant));
                    // The cap is checked before the selection. If ParticipantMap is null, the
                    // lifted comparison is false and the promotion goes ahead.
                    DisplayToastMessage(DorriVo.Common.Properties.Resources.strParticipantLimitTitle, string.Format(DorriVo.Common.Properties.Resources.strAudienceMakeSpeakerMsgAtMax, GlobalInstance.GetMaxParticipants()), ToastType.Failure);
                    return;
                }

                if (ParticipantsVM.SelectedNonSpeaker == null) return;

                // The selected audience member is notified first, then retyped on the server in
                // the background, and finally removed from the local audience list.
                SendPrivateChatMessage("HOSTSTASDDAHJDKDMNASBMADASHWE@UPGRADE_AUDIENCE", ParticipantsVM.SelectedNonSpeaker.UserId, ParticipantsVM.SelectedNonSpeaker.Uri, participantId: ParticipantsVM.SelectedNonSpeaker.Id);

                UpdatePartcipantType(DorriVo.Constant.Constants.Speaker, ParticipantsVM.SelectedNonSpeaker.Uri);

                ParticipantsVM.NonSpeakersList?.Remove(ParticipantsVM.SelectedNonSpeaker);

                // Early returns for rights, the cap or no selection track nothing. Only success
                // and exceptions are tracked.
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_MoveToParticipants, GAConstants.GA_Success);
            }
            catch (Exception ex)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_MoveToParticipants, GAConstants.GA_Failure);
                Logger.Instance.Error(_cvmEntityIdentification, ex, nameof(UpgradeAudienceToParticipant));
            }
        }

        /// <summary>
        /// Upgrade self audience participant to participant through host action
        /// </summary>
        /// <returns></returns>
        public async Task SelfUpgradeToParticipant(bool hostAction = false, string participantId = default, string source = "Self", bool isFetchRequired = true)
        {
            // This applies the promotion on this client. Exceptions are logged and swallowed.
            try
            {
                Logger.Instance.Info(_entityIdentification, hostAction ? "Host" : "Self upgraded to speaker mode");

                // The role becomes broadcaster before the server update. Mic and camera privacy
                // are both set to true at the same moment, so the upgrade alone does not turn
                // either device on.
                TaltalixCallWrapper.GetInstance().SetClientProfileType(TaltalixClientRoleType.CLIENT_ROLE_BROADCASTER);
                TaltalixCallWrapper.GetInstance().SetMicrophonePrivacy(true);
                TaltalixCallWrapper.GetInstance().SetCameraPrivacyAsync(true);

                // Server update -[START]
                await UpdateCurrentParticipant(CurrentParticipant);
                // Server update -[END]

                IsSpeaker = true;
                IsAudienceMode = false;
                // Background selection is enabled again only where the platform supports it.
                // Downgrading always disables it.
                IsBackgroundSelectionEnabled = IsChangeBackgroundSupported();

                // Auto lower raise hand on user upgrade
                SendGroupChatMessage("QSGXVGHSVXHSGVGVSDJHBSOUYIUY@PARTICIPANT_LOWER_HAND", reaction: Reactions.LowerHand);

                if (hostAction)
                {
                    Logger.Instance.Info(_entityIdentification, "Start upgrading to speaker");

                    // The refetch reloads the participant data before the sticky bar is shown.
                    if (isFetchRequired) await ParticipantsVM.ParticipantsReFetchMethod(true);

                    string strHostAllowYouToSpeak = DorriVo.Common.Properties.Resources.strHostAllowYouToSpeak;
                    // The message names a co-host only when ParticipantMap reports participantId
                    // as one. Otherwise the host text is kept.
                    if (ParticipantMap.IsCoHost(participantId)) strHostAllowYouToSpeak = DorriVo.Common.Properties.Resources.strCoHostAllowYouToSpeak;
                    DisplayAudienceStickyBar(strHostAllowYouToSpeak, false, true);

                    Logger.Instance.Info(_entityIdentification, "End upgrading to speaker");
                }

                // This runs whether or not a host triggered the change, so the settings always
                // match the new role.
                RerenderSettings();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, ex, nameof(SelfUpgradeToParticipant));
            }
        }
    }
}
