/*
 * Handles chat and start-call messages, the waiting room, the participant list and the
 * speaker/audience switch for the conference view model. Outgoing messages are built as
 * VidyoMessage objects, serialized to JSON and passed to the TaltalixCallWrapper singleton. Admit
 * and remove actions build a WaitingRoomModel from all waiting participants or the selected one
 * and send it to the waiting room service. On success they prune
 * ParticipantsVM.WaitingParticipants and refresh its count, the admit-all button and the list; a
 * pushed removal message does the same on the UI dispatcher. DoSelfUpgradeOrDegradeChecks decides
 * whether the local user moves between speaker and audience, sharing the _autoUpgrade and
 * _thresholdInformedToHost flags with SelfUpgradeOrDegrade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Conference.DTOs;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Messages;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.Ui;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;
using Newtonsoft.Json;
using GAConstants = DorriVo.Constant.GAConstants;
using Constants = DorriVo.Constant.Constants;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel : BaseViewModel, IConferenceViewModel
    {
        /// <summary>
        /// Does nothing when callData is null or has no users. Otherwise each user is copied into a
        /// CallUser with keep set to false, and the whole list goes out as one start-call message.
        /// </summary>
        private void SendStartCallGroupMessage(CallDataModel callData)
        {
            if (callData != null)
            {
                if (callData.users?.Any() == true)
                {
                    List<CallUser> users = new List<CallUser>();
                    foreach (var user in callData.users)
                    {
                        users.Add(new CallUser() { name = user.FullName, userId = user.userId, keep = false });
                    }
                    SendStartCallMessage(users);
                }
            }
        }

        private void SendStartCallMessage(List<CallUser> users)
        {
            // The message text is a fixed marker string, not user text, and unlike the public
            // SendVidyoGroupChatMessage no sender is attached.
            var vidyoMessage = new VidyoMessage
            {
                users = users,
                type = "PublicChat",
                message = "CONSTAHJDKDMNASBMASHWQEQWOECBEIWURGEWFBDSN@STARTCALL"
            };
            SendMessageToConnectedClient(vidyoMessage);
        }

        private void SendVidyoGroupChatMessage(VidyoMessage vidyoMessage)
        {
            // Only the text is forwarded. The users, sender and other fields of the VidyoMessage
            // are dropped, and the reaction argument is always Reactions.Nice.
            SendGroupChatMessage(vidyoMessage.message, null, null, DorriVo.Entities.Enums.Reactions.Nice);
        }
        /// <summary>
        /// Null or empty messages are not sent. Any exception while building or sending is logged
        /// and not rethrown, so callers get no failure signal.
        /// </summary>
        public void SendVidyoGroupChatMessage(string message, string name = null, string shareParticipantId = null)
        {
            try
            {
                if (!string.IsNullOrEmpty(message))
                {
                    // agoraShareUid is null when GetScreenShareDTO returns null, because the ?.
                    // skips the ToString call.
                    var vidyoMessage = new VidyoMessage
                    {
                        type = "PublicChat",
                        message = message,
                        sender = GetSenderInfo(),
                        targetParticipantName = name,
                        agoraShareUid = _screenShareModel.GetScreenShareDTO()?.agoraUid.ToString(),
                        shareParticipantId = shareParticipantId,
                    };
                    SendMessageToConnectedClient(vidyoMessage);
                }
            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_cvmEntityIdentification, ex);
            }
        }

        private void SendMessageToConnectedClient(VidyoMessage vidyoMessage)
        {
            // The whole message is serialized with Newtonsoft.Json, and its type string is also
            // passed on its own next to the payload.
            TaltalixCallWrapper.GetInstance().SendMessageToConnectedClient(JsonConvert.SerializeObject(vidyoMessage), vidyoMessage.type);
        }

        private SenderInfo GetSenderInfo()
        {
            // Without a signed-in profile the sender falls back to DisplayName and the constant
            // guest user ID; participantId is always CurrentParticipantURI.
            return new SenderInfo
            {
                name = GlobalInstance.UserProfile != null ? GlobalInstance.UserProfile.FullName : DisplayName,
                userId = GlobalInstance.UserProfile != null ? GlobalInstance.UserProfile._id : DorriVoConstant.GuestUserId,
                participantId = CurrentParticipantURI
            };
        }

        private void WaitingRoomLoadedMethod()
        {
            ParticipantsVM.ShowWaitingRoomList();
        }

        /// <summary>
        /// Closes the waiting-room pop-out, both waiting popups and the meeting overlay before
        /// acting. With multipleWaiting true every waiting participant is admitted; with false only
        /// the selected one is.
        /// </summary>
        public async Task AdmitWaitingParticipantsMethod(bool multipleWaiting = true)
        {
            try
            {
                ParticipantsVM.IsWaitingRoomMorePopOutVisible = false;
                IsWaitingPopUp = false;
                IsPIPWaitingPopUp = false;
                GlobalInstance.CloseMeetingOverlayView();
                // With no row selected, the participant matching WaitingParticipantId becomes the
                // selection, so a popup admit works without a list click. This selection also
                // supplies the DorriVoId used in AdmitOrRemoveWaitingParticipants.
                ParticipantsVM.SelectedWaitingParticipant = ParticipantsVM.SelectedWaitingParticipant ?? ParticipantsVM.WaitingParticipants.FirstOrDefault(x => x.UserId == WaitingParticipantId);
                // Both arrays come from the same list in the same order, so index i of the user
                // IDs and of the waiting room IDs refers to the same person. In single mode, a
                // missing selection gives arrays holding one null.
                var listOfWaitingParticipants = (multipleWaiting) ? ParticipantsVM.WaitingParticipants.Select(x => x.UserId).ToArray()
                                 : new[] { ParticipantsVM.SelectedWaitingParticipant?.UserId };
                var listOfWaitingRoomId = (multipleWaiting) ? ParticipantsVM.WaitingParticipants.Select(x => x.WaitingRoomId).ToArray()
               : new[] { ParticipantsVM.SelectedWaitingParticipant?.WaitingRoomId };
                var actionText = multipleWaiting ? DorriVo.Common.Properties.Resources.strWaitingRoomAdmitAll : DorriVo.Common.Properties.Resources.strWaitingRoomAccept;
                var memberDetails = new WaitingRoomModel
                {
                    waitingParticipentIds = listOfWaitingParticipants,
                    waitingRoomIds = listOfWaitingRoomId,
                    eventAction = actionText,
                    isWaiting = true,
                    isAccept = true
                };
                await AdmitOrRemoveWaitingParticipants(memberDetails);
                // The analytics event is tracked after the await whether or not the service
                // accepted the request; only an exception skips it.
                GAUtility.TrackGAEvent(DorriVo.Constant.GAConstants.GA_ParticipantPanel, multipleWaiting ? DorriVo.Constant.GAConstants.GA_AdmitAll : DorriVo.Constant.GAConstants.GA_AcceptWaiting,
                       DorriVo.Constant.GAConstants.GA_InsideCall);
            }
            catch (Exception ex) { Logger.Instance.Error(_cvmEntityIdentification, GAConstants.GA_ParticipantPanel, GAConstants.GA_AdmitAll, ex); }
        }

        /// <summary>
        /// Asks for confirmation first. Any answer but Yes ends the method with no request and no
        /// change to the list.
        /// </summary>
        public async Task RemoveWaitingParticipantMethod(bool multipleWaiting = true)
        {
            try
            {
                ParticipantsVM.IsWaitingRoomMorePopOutVisible = false;
                var dialogResult = await DialogService.ShowDialogYesNo(DorriVo.Common.Properties.Resources.WaitingRoomRemoveDialogTitle, DorriVo.Common.Properties.Resources.strRemoveParticipant, DorriVo.Common.Properties.Resources.strNo, DorriVo.Common.Properties.Resources.StrYes);
                if (dialogResult == DorriVo.Entities.Enums.DialogResult.Yes)
                {
                    ParticipantsVM.SelectedWaitingParticipant = ParticipantsVM.SelectedWaitingParticipant ?? ParticipantsVM.WaitingParticipants.FirstOrDefault(x => x.UserId == WaitingParticipantId);

                    var listOfWaitingParticipants = (multipleWaiting) ? ParticipantsVM.WaitingParticipants.Select(x => x.UserId).ToArray()
                                     : new[] { ParticipantsVM.SelectedWaitingParticipant.UserId };
                    var listOfWaitingRoomId = (multipleWaiting) ? ParticipantsVM.WaitingParticipants.Select(x => x.WaitingRoomId).ToArray()
                   : new[] { ParticipantsVM.SelectedWaitingParticipant.WaitingRoomId };

                    // Both flags are false here and true on admit. Of the two, only isAccept
                    // reaches the service; eventAction carries the reject label.
                    var memberDetails = new WaitingRoomModel
                    {
                        waitingParticipentIds = listOfWaitingParticipants,
                        waitingRoomIds = listOfWaitingRoomId,
                        eventAction = DorriVo.Common.Properties.Resources.strWaitingRoomReject,
                        isWaiting = false,
                        isAccept = false
                    };
                    await AdmitOrRemoveWaitingParticipants(memberDetails);
                    GAUtility.TrackGAEvent(DorriVo.Constant.GAConstants.GA_ParticipantPanel, DorriVo.Constant.GAConstants.GA_RejectWaiting, DorriVo.Constant.GAConstants.GA_InsideCall);
                }
            }
            catch (Exception ex) { Logger.Instance.Error(_cvmEntityIdentification, GAConstants.GA_ParticipantPanel, GAConstants.GA_RejectWaiting, ex); }
        }

        /// <summary>
        /// Sends the request, then lets GAUtility.ParseResult turn the service result into a bool.
        /// The local list is changed only when that bool is true; on false nothing is removed or
        /// refreshed.
        /// </summary>
        private async Task AdmitOrRemoveWaitingParticipants(WaitingRoomModel memberDetails)
        {
            // The DorriVoId always comes from the selected waiting participant, even for
            // admit-all or reject-all, where the ID lists cover everyone waiting.
            var serviceResult = await _waitingRoomService.AcceptOrRejectRequest(ParticipantsVM.SelectedWaitingParticipant?.DorriVoId,
                                                       memberDetails.waitingParticipentIds, memberDetails.isAccept, GAConstants.GA_ParticipantPanel, memberDetails.eventAction, memberDetails.waitingRoomIds);

            var result = await GAUtility.ParseResult<bool>(serviceResult, DialogService);
            if (result)
            {
                // Removal is by UserId. IDs that are no longer in the list, for example already
                // removed by a pushed message, are skipped.
                memberDetails.waitingParticipentIds.ToList().ForEach(id =>
                {
                    var waitingParticipant = ParticipantsVM.WaitingParticipants?.FirstOrDefault(x => x.UserId == id);
                    if (waitingParticipant != null)
                    {
                        ParticipantsVM.WaitingParticipants.Remove(waitingParticipant);
                    }
                });
                // The count is taken from the list after removal, and admit-all shows only for two
                // or more. Example: 3 waiting, 2 admitted, count becomes 1 and the button hides.
                ParticipantsVM.TotalNumberOfWaitingList = ParticipantsVM.WaitingParticipants.Count;
                IsAdmitAllbtnVisible = ParticipantsVM.TotalNumberOfWaitingList > 1;
                ParticipantsVM.ShowWaitingRoomList();
            }
        }

        /// <summary>
        /// Handles a pushed notice that a waiting participant is gone. A null message or an empty
        /// waitingRoomId is ignored. The update goes through Dispatcher.Invoke, so it runs on the
        /// UI thread and the caller blocks until it finishes; with no App.Current nothing happens.
        /// </summary>
        private void MessageReceivedToRemoveWaitingRoomParticipant(WaitingRoomData memberDetails)
        {
            if (string.IsNullOrEmpty(memberDetails?.waitingRoomId))
            {
                return;
            }
            App.Current?.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    // Matched by WaitingRoomId here, where the admit and remove path matches by
                    // UserId.
                    var waitingParticipant = ParticipantsVM.WaitingParticipants?.FirstOrDefault(x => x.WaitingRoomId == memberDetails?.waitingRoomId);
                    if (waitingParticipant != null)
                    {
                        ParticipantsVM.WaitingParticipants.Remove(waitingParticipant);
                    }
                    // The count comes from WaitingRoomParticipantCount, not from the list's Count.
                    // ShowWaitingPopUp then re-evaluates the popups, which hide once no one is
                    // waiting.
                    ParticipantsVM.TotalNumberOfWaitingList = ParticipantsVM.WaitingRoomParticipantCount();
                    IsAdmitAllbtnVisible = ParticipantsVM.TotalNumberOfWaitingList > 1;
                    ParticipantsVM.ShowWaitingRoomList();
                    ShowWaitingPopUp();
                }
                catch (Exception ex)
                {
                    DorriVo.Common.Logger.Instance.Error(_entityIdentification, ex);
                }
            }));

        }

        /// <summary>
        /// Changes the flags only while the conference window is active and not minimized;
        /// otherwise they keep their values.
        /// </summary>
        public void ShowWaitingPopUp()
        {
            if (ConfWindow?.IsActive == true && ConfWindow.WindowState != WindowState.Minimized)
            {
                // At most one popup is set: the normal one outside PIP, the PIP one inside it.
                // Both need the caller role and at least one waiting participant. A null list
                // makes the comparison false, so both hide.
                IsWaitingPopUp = !IsInPIPMode && ParticipantsVM.WaitingParticipants?.Count > 0 && IsCaller;
                IsPIPWaitingPopUp = IsInPIPMode && ParticipantsVM.WaitingParticipants?.Count > 0 && IsCaller;
            }
        }

        private string GetParticipantId(IDorriVoParticipant participant)
        {
            // Removes every occurrence of "Guest_" from the user ID, not just a leading one. A
            // null or empty ID gives an empty string.
            return !string.IsNullOrEmpty(participant.GetUserId()) ? participant.GetUserId().Replace("Guest_", string.Empty) : string.Empty;
        }

        /// <summary>
        /// Builds a new ParticipantsModel from server data. Several visibility flags depend on the
        /// local user's role as well as on the participant.
        /// </summary>
        public ParticipantsModel AddParticpants(DorriVoGetParticipant participant)
        {
            var isSelfUser = participant.participantUri == CurrentParticipantURI ? true : false;
            var participantDetails = new ParticipantsModel(DialogService)
            {

                IsCoHost = participant.isCoHost,
                IsHost = participant.isHost,
                Name = participant.participantName,
                Uri = participant.participantUri,
                Id = participant.participantId,
                UserId = participant.UserId,
                IsLegacy = participant.isLegacy,
                IsHandRaise = participant.isHandRaise,
                IsAudioStatus = GetMicStatus(participant),
                IsVideoStatus = GetCameraStatus(participant),
                IsEndCallStatus = GetEndCallStatus(participant),
                IsParticipant = !participant.isHost && !participant.isCoHost,
                IsRevokeHostVisible = GetRevokeHostStatus(participant),
                IsMakeHostVisible = GetMakeHostStatus(participant),
                IsMobileUser = GetMobileUserStatus(participant),
                IpAddress = participant.ipAddress,
                IsRemoveOptionVisible = GetRemoveOptionStatus(participant),
                IsSelfUser = isSelfUser,
                ProfilePicture = !string.IsNullOrEmpty(participant.image) ? participant.image : Constants.NoProfilePic,
                IsVcParticipantVisible = IsVCParticipant(participant.deviceType) && IsCaller,
                IsVcProfileVisible = IsVCParticipant(participant.deviceType),
                IsDowngradeVisible = GetDowngradeStatus(participant),
                IsBreakoutSessionProgress = IsBreakoutSessionProgress
            };
            // The label is set after construction because it reads Name and IsHost from the
            // finished model.
            UpdateParticipantUserLabel(participantDetails, participant);
            // For the local user, mic and camera are replaced with the live MicStatus and
            // CameraStatus. This check matches on CurrentParticipantURI, while GetMicStatus and
            // GetCameraStatus compare with LocalParticipant?.GetId().
            if (participant.participantUri == CurrentParticipantURI)
            {
                participantDetails.IsAudioStatus = MicStatus;
                participantDetails.IsVideoStatus = CameraStatus;
            }
            // Called last, after ProfilePicture and the other properties have their final values.
            participantDetails.UpdateProfilePicData();

            return participantDetails;
        }

        private bool GetDowngradeStatus(DorriVoGetParticipant participant)
        {
            // True only when client profiles are supported, the local user is the caller, no
            // breakout session is starting or in progress, and the participant is neither host nor
            // co-host. A null participant passes both role checks.
            if (IsClientProfileSupported && IsCaller && !IsBRSessionStart && !IsBreakoutSessionProgress && participant?.isHost != true && participant?.isCoHost != true)
            {
                return true;
            }
            return false;
        }

        private bool GetMobileUserStatus(DorriVoGetParticipant participant)
        {
            // Lower-casing makes the match case-insensitive, so "Android" and "IOS" count as
            // mobile.
            return (participant.deviceType.ToLower() == "android" || participant.deviceType.ToLower() == "ios");
        }

        private bool GetRemoveOptionStatus(DorriVoGetParticipant participant)
        {
            // Never shown for the local user. A local co-host may remove anyone but the host; a
            // local user who is not co-host sees it for everyone else, the host included. Example:
            // local co-host viewing the host gives false.
            return (participant.participantUri != CurrentParticipantURI && ((IsCoHost && !participant.isHost) || !IsCoHost));
        }

        private bool GetRevokeHostStatus(DorriVoGetParticipant participant)
        {
            // Shown only when host transfer is visible, the local user is not a co-host, and the
            // target is a co-host who is not the host.
            return HostTransferVisible && !IsCoHost && !participant.isHost && participant.isCoHost;
        }

        private bool GetEndCallStatus(DorriVoGetParticipant participant)
        {
            // A host may end the call for anyone but themselves; a co-host may do so for anyone
            // but the host and themselves. In either case the option stays hidden while the local
            // user is in a breakout.
            if ((GlobalInstance.IsHost && participant.participantUri != LocalParticipant?.GetId()) || (IsCoHost && !participant.isHost && participant.participantUri != LocalParticipant?.GetId()))
            {
                return !IsUserInBreakout;
            }
            return false;
        }

        private bool GetCameraStatus(DorriVoGetParticipant participant)
        {
            // The local participant uses the live local camera state; everyone else uses the
            // server-reported value.
            return participant.participantUri == LocalParticipant?.GetId() ? CameraStatus : participant.cameraStatus;
        }

        private bool GetMicStatus(DorriVoGetParticipant participant)
        {
            return participant.participantUri == LocalParticipant?.GetId() ? MicStatus : participant.micStatus;
        }

        private bool GetMakeHostStatus(DorriVoGetParticipant participant)
        {
            // Needs a non-null UserId, host transfer visible and a local user who is not co-host.
            // The target must be neither host nor co-host, and its UserId must not start with
            // "gu".
            return participant.UserId != null && HostTransferVisible && !IsCoHost &&
                        (!participant.isHost && !participant.isCoHost && !participant.UserId.StartsWith("gu"));
        }

        private void UpdateParticipantUserLabel(ParticipantsModel participantDetails, DorriVoGetParticipant participant)
        {
            if (participant.participantUri == CurrentParticipantURI)
            {
                // StrYouLbl is a format string that receives the name, so only the local user's
                // row gets the self label.
                participantDetails.DisplayName = string.Format(DorriVo.Common.Properties.Resources.StrYouLbl, participantDetails.Name);
            }
            else
            {
                participantDetails.DisplayName = participantDetails.Name;
            }
            // Host wins when both host and co-host are set. IsCurrentHost is written only in this
            // branch and keeps its default for everyone else.
            if (participantDetails.IsHost)
            {
                participantDetails.UserLabel = DorriVo.Common.Properties.Resources.StrMeetingHost;
                participantDetails.IsCurrentHost = participant.participantUri == CurrentParticipantURI;
            }
            else if (participantDetails.IsCoHost)
            {
                participantDetails.UserLabel = DorriVo.Common.Properties.Resources.StrMeetingCoHost;
            }
            else
            {
                participantDetails.UserLabel = string.Empty;
            }
            // The label shows only when one of the two role texts was set.
            participantDetails.IsUserLabelVisible = !string.IsNullOrEmpty(participantDetails.UserLabel);
        }
        private bool IsVCParticipant(string deviceType)
        {
            // Needs the dial-pad setting and an exact, case-sensitive "Legacy" device type.
            return IsVCDialPadVisibilityEnabled && deviceType == "Legacy";
        }

        private async Task PrepareMeetingUrl()
        {
            // Fetches the share URL and pin only while ShareLink is empty, so later calls do
            // nothing once it is set.
            if (string.IsNullOrEmpty(DorriVoConstant.ShareLink))
            {
                await GAUtility.GetShareUrlAndPinMethod(DorriVo.Constant.GAConstants.GA_InsideCall, DorriVo.Constant.GAConstants.GA_ShowHostInfo);
            }
        }

        /// <summary>
        /// Toggles the reaction popup passed in as the command parameter. Opening starts the
        /// auto-close timer and closing stops it.
        /// </summary>
        private void ShowReactionsCommandMethod(object obj)
        {
            var reactionsPopup = obj as Popup;
            SetReactionPopupOffSet(reactionsPopup);
            GlobalInstance.CurrentPopup = reactionsPopup;
            IsReactionPopupOpen = !IsReactionPopupOpen;
            GlobalInstance.CurrentPopup.IsOpen = IsReactionPopupOpen;
            if (IsReactionPopupOpen)
            {
                RecationPopupStartTimer();
            }
            else
            {
                ReactionPopupStopTimer();
            }
        }

        private void RecationPopupStartTimer()
        {
            // The guard keeps a single timer, so opening again before it fires does not restart
            // the interval.
            if (_reactionPopupTimer != null)
            {
                return;
            }
            _reactionPopupTimer = new System.Windows.Forms.Timer();
            _reactionPopupTimer.Interval = DorriVoConstant.NotifyTimer;
            _reactionPopupTimer.Tick += ReactionPopupTimerTick;
            _reactionPopupTimer.Start();
        }

        private void ReactionPopupTimerTick(object sender, EventArgs e)
        {
            // The first tick closes the popup and discards the timer, so an opened popup stays
            // open at most NotifyTimer milliseconds.
            ReactionPopupStopTimer();
        }

        /// <summary>
        /// Safe to call with no timer. IsReactionPopupOpen is cleared in both cases.
        /// </summary>
        private void ReactionPopupStopTimer()
        {
            if (_reactionPopupTimer != null)
            {
                _reactionPopupTimer.Stop();
                _reactionPopupTimer = null;
            }
            IsReactionPopupOpen = false;
        }

        private void SetReactionPopupOffSet(System.Windows.Controls.Primitives.Popup reactionsPopup)
        {
            // A MenuPositionValue of 0 shifts the popup 150 to the left, any other value 150 to
            // the right; it always sits 10 up.
            reactionsPopup.HorizontalOffset = (GlobalInstance.MenuPositionValue == 0) ? -150 : 150;
            reactionsPopup.VerticalOffset = -10;
        }

        public bool IsMaxParticipantCheckDone { get; set; }

        public bool IsAudienceMode
        {
            // Reads false whenever client profiles are unsupported, even if the backing field is
            // true.
            get { return _isAudienceMode && IsClientProfileSupported; }
            set
            {
                _isAudienceMode = value;
                RaisePropertyChanged(nameof(IsAudienceMode));
                // The mic and video buttons re-read their commands, so they are disabled in the
                // audience and enabled again after a move to speaker.
                RaisePropertyChanged(nameof(MicClickCommand));
                RaisePropertyChanged(nameof(VideoClickCommand));
                // Entering audience mode closes the mic alert toasts. LayoutVM and
                // IsAudienceModeChange receive the raw value, not gated by
                // IsClientProfileSupported.
                if (_isAudienceMode)
                {
                    CloseMicAlertMessageToastsMethod(false);
                }
                LayoutVM.IsAudienceMode = value;
                IsAudienceModeChange?.Invoke(value);
            }
        }

        public bool IsClientProfileSupported
        {
            // Asked of the wrapper on every read; nothing is cached.
            get { return TaltalixCallWrapper.GetInstance().IsClientProfileSupported(); }
        }

        private async Task DoSelfUpgradeOrDegradeChecks(List<DorriVoGetParticipant> participants)
        {
            try
            {
                // Returns at once without client-profile support. If the local user is not in the
                // list, currentParticipant is null and index is -1.
                if (!IsClientProfileSupported) return;
                var allowedCount = GetMaxAvailableParticipantSlots(participants);
                var sortedParticipants = GetParticipantsSorted(participants);
                DorriVoGetParticipant currentParticipant = sortedParticipants.FirstOrDefault(x => x.participantUri == CurrentParticipantURI);
                int index = sortedParticipants.IndexOf(currentParticipant);
                // At most one of upgrade and downgrade runs per call; SelfUpgradeOrDegrade runs
                // after either, or neither. Exceptions are logged and not rethrown.
                if (CheckSpeakerEligibility(currentParticipant, allowedCount))
                {
                    Logger.Instance.Info(_entityIdentification, $"Auto switching to speaker as slots are availble {_autoUpgrade} {allowedCount}");
                    await SelfUpgradeToParticipant();
                }
                else if (CheckAudienceEligibility(participants, allowedCount, currentParticipant, index))
                {
                    Logger.Instance.Info(_entityIdentification, $"Auto switching to audience as slots are not availble {IsCaller} {index} {currentParticipant?.isSharingScreen ?? false}");
                    await SelfDowngradeToAudience();
                }
                await SelfUpgradeOrDegrade(participants, allowedCount, currentParticipant);

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, ex);
            }
        }

        private async Task SelfUpgradeOrDegrade(List<DorriVoGetParticipant> participants, int allowedCount, DorriVoGetParticipant currentParticipant)
        {
            // _thresholdInformedToHost is set at once, so the large-meeting bar is shown to the
            // caller only once.
            if (IsToastRequired(currentParticipant, participants))
            {
                _thresholdInformedToHost = true;
                DisplayAudienceStickyBar(string.Format(DorriVo.Common.Properties.Resources.strLargeMeetingMessage, GlobalInstance.GetMaxParticipants()), isLargeMeeting: true, isInfo: true);
            }
            // Runs only before the first pass sets _autoUpgrade. With no free slots and the local
            // user missing from the list, devices are muted and the audience bar is shown.
            if (!_autoUpgrade && allowedCount <= 0 && currentParticipant == null)
            {
                await MuteDevicesWhenMovedToAudienceMode();
                DisplayAudienceStickyBar(DorriVo.Common.Properties.Resources.strAudienceWishToTalk, isLargeMeeting: false, isInfo: true);
            }
            // _autoUpgrade becomes true after the first pass, so UpdateLayout is called here only
            // once.
            if (!_autoUpgrade)
            {
                _autoUpgrade = true;
                UpdateLayout();
            }
        }

        private bool IsToastRequired(DorriVoGetParticipant currentParticipant, List<DorriVoGetParticipant> participants)
        {
            // Example: max 100, 100 participants, caller is a speaker, not yet informed and not in
            // a breakout gives true. A null list makes the count comparison false.
            if (IsCaller && currentParticipant?.participantType == Constants.Speaker && !_thresholdInformedToHost
                && participants?.Count() >= GlobalInstance.GetMaxParticipants() && !IsUserInBreakout)
            {
                return true;
            }
            return false;

        }
    }
}
