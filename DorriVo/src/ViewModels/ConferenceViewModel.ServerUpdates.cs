/*
 * Handles the server-driven side of a conference call for the local user. It covers host requests
 * to turn the mic or camera on or off, call notifications, call transfers and session locks, and
 * it sends the user's own status back to the server. A host request is applied at once when the
 * user is a caller and the request targets their own id. It is also accepted at once when the
 * hardUnmute config is set and the request came from meeting controls. Otherwise the user is asked
 * through a modal dialog, or through an actionable toast in PIP mode. UpdateCurrentParticipant
 * sends status one update at a time through _participantUpdateLock, with retries via Polly, and
 * RefreshCurrentParticipant writes server state back onto mic, camera and host flags under
 * _isRefreshRequiredLock.
 */
using AutoMapper;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Conference;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Conference.Agora;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.Services;
using NORVITRO.Core;
using NORVITRO.Services;
using NORVITRO.Services.Models;
using NORVITRO.Utilities;
using Microsoft.Win32;
using Newtonsoft.Json;
using Polly;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using CommonResources = DorriVo.Common.Properties.Resources;
using Mapper = AutoMapper.Mapper;
using Size = System.Windows.Size;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel : BaseViewModel, DorriVo.MediaEngine.Interfaces.IConferenceViewModel
    {
        /// <summary>
        /// Applies a host's request to turn audio on. An empty targetUserId or a missing profile
        /// never counts as self, so in those cases the confirmation path runs even for a caller.
        /// </summary>
        private async Task UpdateAudioStatusReceived(string targetUserId = "", string hostName = "", bool fromMeetingControls = false)
        {
            bool isForSelf = GlobalInstance.UserProfile != null && !string.IsNullOrEmpty(targetUserId) && GlobalInstance.UserProfile._id == targetUserId;

            // IsCaller is true for host, co-host or global host (see RefreshCurrentParticipant);
            // only such a user targeted by id skips the prompt.
            if (IsCaller && isForSelf)
            {
                MicStatus = true;
                // True selects the audio update here; UpdateVideoStatusReceived passes false for
                // the camera.
                await SetCurrentParticipantAudioVideoStatus(true);
            }
            else
                await UpdateMicStatusWithConfirmation(hostName, fromMeetingControls);

            // Recomputed after either path because ProcessHardMuteAudio may have set IsForceMuted;
            // true gives the UnmuteAll label, false the force-mute label.
            HostControlsVM.ForceMuteUnmuteAllBtnContent = HostControlsVM.IsForceMuted ? CommonResources.UnmuteAll : CommonResources.strForceMute;
        }

        /// <summary>
        /// Chooses how an audio request is answered. A null AppConfig makes the hardUnmute test
        /// false.
        /// </summary>
        private async Task UpdateMicStatusWithConfirmation(string hostName, bool fromMeetingControls)
        {
            GlobalInstance.CloseMeetingOverlayView(false);

            // Auto-accept needs both the hardUnmute config and a request from meeting controls;
            // for example, hardUnmute true with fromMeetingControls false still prompts the user.
            if (GlobalInstance.AppConfig?.hardUnmute == true && fromMeetingControls)
            {
                await UpdateMicOnRequestStatus(true);
            }
            else if (IsInPIPMode)
            {
                // In PIP mode only a dialog-type toast is raised, and its MicAllow/MicLater
                // actions decide the outcome; nothing here waits for the answer.
                DisplayToastMessage(CommonResources.strMicRequest, string.Format(CommonResources.MicUnmute, hostName), toastType: ToastType.Dialog, toastAction1: ToastAction.MicAllow, toastAction2: ToastAction.MicLater);
            }
            else
            {
                var dialogResult = await DialogService.ShowConfirmDialog(string.Format(CommonResources.MicUnmute, hostName), CommonResources.strMicRequest, CommonResources.Allow, CommonResources.Later, false, true, true);
                // Only an explicit Yes accepts; Later or any other result goes down the decline
                // path.
                await UpdateMicOnRequestStatus(dialogResult == DialogResult.Yes);
            }
        }

        /// <summary>
        /// Accepting switches the mic on, reports it to the server and tracks the allow event.
        /// Declining tracks the deny event and sends a fixed private chat message to
        /// ParticipantURI/ParticipantId.
        /// </summary>
        private async Task UpdateMicOnRequestStatus(bool dialogResult)
        {
            if (dialogResult)
            {
                MicStatus = true;
                await SetCurrentParticipantAudioVideoStatus(true);
                GAECameraAudioOnRequestStatus(GAConstants.GA_AllowHostToStartAudio);
            }
            else
            {
                GAECameraAudioOnRequestStatus(GAConstants.GA_DenyHostToStartAudio);
                SendPrivateChatMessage("ZFDSRTTOERJJDFBNDNDFMNSDBBG@MIC_DECLINE", null, ParticipantURI, ParticipantId);
            }
        }

        /// <summary>
        /// Builds the toast for a host mute. isForAll picks the mute-all wording, and isHardMute
        /// replaces both title and text with force-mute wording.
        /// </summary>
        private void ProcessHardMuteAudio(bool isHardMute, string hostName, bool isForAll)
        {
            string title = isForAll ? CommonResources.strMuteAll : CommonResources.MicMuteToolTip;
            string message = isForAll ? string.Format(CommonResources.msgHostMuteAll, hostName) : string.Format(CommonResources.AudioMute, hostName);

            if (isHardMute)
            {
                title = CommonResources.strForceMute;
                message = isForAll ? string.Format(CommonResources.msgHostForceMuteAll, hostName) : string.Format(CommonResources.HardMutedPtpMsg, hostName);
                // This flag feeds the mute-all button label and DisplayMuteToast; MicStatus itself
                // is not changed in this method.
                HostControlsVM.IsForceMuted = true;
            }

            DisplayToastMessage(title, message);
        }

        /// <summary>
        /// Entry point for host camera commands. An empty hostName becomes Constants.StringHost so
        /// the toast text always names someone.
        /// </summary>
        public void ParticipantServerVideoStatusReceived(string message, bool update = false, bool isForAll = false, bool isHardMute = false, string targetUserId = "", string hostName = "", bool fromMeetingControls = false)
        {
            try
            {
                hostName = string.IsNullOrEmpty(hostName) ? Constants.StringHost : hostName;

                // The async lambda runs as an Action, so Invoke returns on the UI thread once the
                // lambda reaches its first await rather than after the whole request flow.
                App.Current.Dispatcher.Invoke(new Action(async () =>
                {
                    // "mute" always turns the camera off, hard or not. "unmute" with both hard and
                    // for-all flags only lifts the force-mute: the camera stays off and a toast
                    // says so. Every other case, such as a plain "unmute", becomes a camera-on
                    // request.
                    if (message == "mute")
                    {
                        ProcessHardMuteVideo(message, hostName, isHardMute, isForAll);
                        return;
                    }
                    else if (message == "unmute" && isHardMute && isForAll)
                    {
                        SetCameraStatus(false);
                        DisplayToastMessage(CommonResources.StrCamersUnMuteTitle, string.Format(CommonResources.msgHostRemoveCameraForceMute, hostName));
                        return;
                    }

                    await UpdateVideoStatusReceived(targetUserId, hostName, fromMeetingControls);
                    return;
                }));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_confviewmlEntityIdentification, GAConstants.GA_InsideCall, GAConstants.GA_ParticipantServerVideoStatusReceived, ex);
            }
        }

        /// <summary>
        /// Applies a host's request to turn the camera on, using the same self/caller test as the
        /// audio path.
        /// </summary>
        private async Task UpdateVideoStatusReceived(string targetUserId = "", string hostName = "", bool fromMeetingControls = false)
        {
            bool isForSelf = GlobalInstance.UserProfile != null && !string.IsNullOrEmpty(targetUserId) && GlobalInstance.UserProfile._id == targetUserId;

            if (IsCaller && isForSelf)
            {
                // SetCameraStatus reports whether the status actually changed; when it did not,
                // the preview and server update are skipped.
                bool isCameraStatusChanged = SetCameraStatus(true);
                if (!isCameraStatusChanged)
                    return;
                TaltalixCallWrapper.GetInstance().ShowPreview(true);
                await SetCurrentParticipantAudioVideoStatus(false);
            }
            else
            {
                await ProcessCameraOnRequestStatus(hostName, fromMeetingControls);
            }
        }

        /// <summary>
        /// When the camera was already off, SetCameraStatus returns false and no toast is shown.
        /// </summary>
        private void ProcessHardMuteVideo(string message, string hostName, bool isHardMute, bool isForAll)
        {
            if (!SetCameraStatus(false))
                return;

            // The only caller passes "mute", so VideoMute is the normal text, and the force-mute
            // texts replace it when isHardMute is set.
            string msgForToast = message == "mute" ? string.Format(CommonResources.VideoMute, hostName) : string.Format(CommonResources.VideoUnMuteMsg, hostName);
            if (isHardMute)
            {
                msgForToast = isForAll ? string.Format(CommonResources.msgHostCameraForceMuteAll, hostName) : string.Format(CommonResources.msgHostCameraForceMute, hostName);
            }
            DisplayToastMessage(CommonResources.StrCamersMuteTitle, msgForToast);
        }

        /// <summary>
        /// Builds the camera request prompt. Manual audio-only mode gets an Allow/Later prompt
        /// whose AutoClose follows SmallPipBottomBar. Otherwise an Accept/Decline prompt with
        /// AutoClose off is shown, but only if no camera prompt is already pending.
        /// </summary>
        private async Task ProcessCameraOnRequestStatus(string hostName, bool fromMeetingControls)
        {
            GlobalInstance.CloseMeetingOverlayView(false);

            if (GlobalInstance.AppConfig?.hardUnmute == true && fromMeetingControls)
            {
                await UpdateCameraOnRequestStatus(true);
            }
            else
            {
                var toastModel = new CameraToastModel();

                if (LayoutVM.IsManualAudioOnlyModeEnabled)
                {
                    toastModel.Title = CommonResources.strVideoRequest;
                    toastModel.Message = CommonResources.VideoUnmuteAOMode;
                    toastModel.HostName = hostName;
                    toastModel.ActionText1 = CommonResources.Allow;
                    toastModel.ActionText2 = CommonResources.Later;
                    toastModel.AutoClose = SmallPipBottomBar;
                    toastModel.OptionsReverseRequired = true;
                    toastModel.ToastAction1 = ToastAction.CameraAllow;
                    toastModel.ToastAction2 = ToastAction.CameraLater;
                    await CheckAndUpdateCameraStatus(toastModel);
                }
                else if (!IsRequestedCamera)
                {
                    IsRequestedCamera = true;
                    toastModel.Title = CommonResources.strCameraRequest;
                    toastModel.Message = CommonResources.VideoUnmute;
                    toastModel.HostName = hostName;
                    toastModel.ActionText1 = CommonResources.strAccept;
                    toastModel.ActionText2 = CommonResources.strDecline;
                    toastModel.AutoClose = false;
                    toastModel.OptionsReverseRequired = true;
                    toastModel.ToastAction1 = ToastAction.CameraAccept;
                    toastModel.ToastAction2 = ToastAction.CameraDecline;
                    await CheckAndUpdateCameraStatus(toastModel);
                }
            }
            // Reset after the awaited dialog closes. In PIP mode the toast is not awaited, so the
            // flag clears at once.
            IsRequestedCamera = false;
        }

        /// <summary>
        /// Message is a format string that gets the host name filled in. PIP mode answers through
        /// toast actions, and a modal dialog answers inline.
        /// </summary>
        private async Task CheckAndUpdateCameraStatus(CameraToastModel toastModel)
        {
            if (IsInPIPMode)
            {
                DisplayToastMessage(toastModel.Title, string.Format(toastModel.Message, toastModel.HostName), toastType: ToastType.Dialog, toastAction1: toastModel.ToastAction1, toastAction2: toastModel.ToastAction2);
            }
            else
            {
                var dialogResult = await DialogService.ShowConfirmDialog(string.Format(toastModel.Message, toastModel.HostName), toastModel.Title, toastModel.ActionText1, toastModel.ActionText2, toastModel.AutoClose, true, toastModel.OptionsReverseRequired);
                await UpdateCameraOnRequestStatus(dialogResult == DialogResult.Yes);
            }
        }

        /// <summary>
        /// Yes turns the camera on and tracks the allow event; any other answer goes to
        /// DenyHostToStartVideo.
        /// </summary>
        private async Task UpdateCameraOnRequestStatus(bool dialogResult)
        {
            if (dialogResult)
            {
                await UnMuteCameraOnRequest();
                GAECameraAudioOnRequestStatus(GAConstants.GA_AllowHostToStartVideo);
            }
            else
            {
                DenyHostToStartVideo();
            }
        }

        /// <summary>
        /// Mirrors the mic decline: it tracks the deny event and sends a fixed private chat message
        /// to the participant.
        /// </summary>
        private void DenyHostToStartVideo()
        {
            GAECameraAudioOnRequestStatus(GAConstants.GA_DenyHostToStartVideo);
            SendPrivateChatMessage("ZFDSRTTOERJJDFBNDNDFMNSDBBG@VIDEO_DECLINE", null, ParticipantURI, ParticipantId);
        }

        /// <summary>
        /// Every allow or deny outcome is tracked under the participant panel category with a
        /// success label.
        /// </summary>
        private void GAECameraAudioOnRequestStatus(string eventAction)
        {
            GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, eventAction, GAConstants.GA_Success);
        }

        /// <summary>
        /// Manual audio-only mode is left first through its command. VideoMethod is then called
        /// only while CameraStatus is false, so a camera that is already on is left alone.
        /// </summary>
        private async Task UnMuteCameraOnRequest()
        {
            if (LayoutVM.IsManualAudioOnlyModeEnabled)
            {
                LayoutVM.SwitchAudioOnlyModeCommand.Execute(new object());
            }

            if (!CameraStatus)
            {
                await VideoMethod();
            }
        }

        /// <summary>
        /// Ignored when the model is null or no call is active. "endcall" is compared
        /// case-sensitively, and every other type counts as a calling notification.
        /// </summary>
        private async Task CallNotificationReceived(CallNotification model)
        {
            if (model == null || !GlobalInstance.CallIsOn)
                return;

            if (model.Type == "endcall")
            {
                // If the Dispatcher accessor shows access it is UI Thread or else Background Thread.
                if (App.Current?.Dispatcher.CheckAccess() == true)
                {
                    await CallNotificationReceivedInternal(model);
                }
                else
                {
                    App.Current?.Dispatcher.Invoke(new Action(async () =>
                    {
                        await CallNotificationReceivedInternal(model);
                    }));
                }
            }
            else
            {
                // Invoke with a Func<Task> returns the lambda's Task, so the outer await does wait
                // for RefreshCallingNotifications to finish.
                await App.Current.Dispatcher.Invoke(async () =>
                {
                    await RefreshCallingNotifications(model);
                });
            }
        }

        /// <summary>
        /// Stores the server message as EndType and clears AutoDisconnect, which
        /// CallTransferredReceived sets to true, then leaves with the second argument true.
        /// </summary>
        private async Task CallNotificationReceivedInternal(CallNotification model)
        {
            EndType = model.Message;
            AutoDisconnect = false;
            Logger.Instance.Info(_entityIdentification, "EndCall: CallNotification recevied", true, nameof(CallNotificationReceivedInternal));

            await EventLeave("", true);
        }

        /// <summary>
        /// Marks the dialed user named in the notification as no longer ringing and not answered,
        /// and refreshes the calling list and count. The caller-only handling runs even when no
        /// user matched.
        /// </summary>
        private async Task RefreshCallingNotifications(CallNotification model)
        {
            var user = GetCallingUser(model);

            if (user != null)
            {
                user.IsCalling = false;
                user.IsNotAnswered = true;
                ParticipantsVM.RefreshCallingList();
                ParticipantsVM.RefreshCallingCount();
            }
            await UpdateEndCallInfo(model);
        }

        /// <summary>
        /// Runs only for callers. Call-cut and in-another-call notifications stop the ringtone, the
        /// remaining call list is re-sent, and the server message is shown in an OK dialog.
        /// </summary>
        private async Task UpdateEndCallInfo(CallNotification model)
        {
            if (!IsCaller)
                return;

            if (model.Type == "callcutnotification" || model.Type == "InAnotherCallNotification")
                ParticipantsVM.StopRingTone();

            SendDeclineMessage();
            await DialogService.ShowOkDialog(model.Message, CommonResources.CallNotification, SmallPipBottomBar, "");

            // Ends the meeting when nobody is still ringing in a direct call with fewer than two
            // participants. For example, a direct call where the only dialed user declines, with a
            // count of 1, sends EndAllMeeting.
            if (!ParticipantsVM.ConferenceUsersList.Any(x => x.IsCalling)
                && GlobalInstance.DirectCall
                && DorriVoConstant.ParticipantCount < 2)
            {
                GlobalInstance.CallNotAnswered = true;
                Messenger.Default.Send(new NotificationMessageForConference("EndAllMeeting"));
            }
        }

        /// <summary>
        /// Rebuilds the dialed-user list from ConferenceReCallingList. keep is the inverse of
        /// IsCalling: a user still ringing gets false, and a user who stopped gets true. The list
        /// is then sent through SendStartCallMessage.
        /// </summary>
        private void SendDeclineMessage()
        {
            var users = new List<CallUser>();
            foreach (var user in ParticipantsVM.ConferenceReCallingList)
            {
                users.Add(new CallUser
                {
                    name = user.Name,
                    userId = user.UserId,
                    keep = !user.IsCalling
                });
            }
            SendStartCallMessage(users);
        }

        /// <summary>
        /// Matches on user id or name and takes the first hit. A null model compares both fields
        /// against null.
        /// </summary>
        private ConferenceUserDto GetCallingUser(CallNotification model)
        {
            var users = ParticipantsVM.ConferenceUsersList;
            //Since this method will get trigger when app in background, so to avoid nullRef Exception
            if (users == null)
                return null;
            return users.FirstOrDefault(x => x.UserId == model?.userId || x.Name == model?.userName);
        }

        /// <summary>
        /// Handles the call moving to another device. Only the exact type "EndCall" is handled,
        /// which differs in case from the "endcall" check in CallNotificationReceived.
        /// </summary>
        private async Task CallTransferredReceived(CallTransferred model)
        {
            if (model == null || model.Type != "EndCall")
                return;

            GlobalInstance.OnCallInAnotherDevice = true;
            App.Current.Dispatcher.Invoke(() =>
            {
                DisplayToastMessage(CommonResources.strCallSwitchedTitle, CommonResources.CallSwitched);
            });
            // The toast is shown first and the leave starts 2000 ms later.
            await Task.Delay(2000);
            EndType = "self";
            AutoDisconnect = true;
            // Captured before EventLeave so the user's host or co-host role is still known while
            // leaving.
            IsAnyCoHost = IsHost || IsCoHost;
            Logger.Instance.Info(_entityIdentification, "EndCall: Call Transferred received", true, nameof(CallTransferredReceived));

            await EventLeave(string.Empty, model.IsUnlockRoomRequired);
        }

        /// <summary>
        /// On session lock, the camera and mic are each switched through their methods only if
        /// currently on. Every session switch reason, lock or not, clears CurrentParticipantsHash.
        /// </summary>
        private async void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.SessionLock && CameraStatus)
                await VideoMethod();

            if (e.Reason == SessionSwitchReason.SessionLock && MicStatus)
                await MicMethod();

            CurrentParticipantsHash = string.Empty;
        }

        /// <summary>
        /// Copies the join details from rmDetails, with roomid used as ChannelName; a null
        /// rmDetails leaves all three fields null. Direct calls use the profile's full name as
        /// DisplayName, and other calls use GetDisplayName.
        /// </summary>
        private void DirectJoinConference(CallRoomDetailsModel rmDetails = null)
        {
            try
            {
                RoomUrl = rmDetails?.roomurl;
                RoomKey = rmDetails?.roomkey;
                ChannelName = rmDetails?.roomid;
                DisplayName = GlobalInstance.DirectCall ? GlobalInstance.UserProfile?.FullName : GetDisplayName;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, GAConstants.GA_DirectJoinConference, ex);
            }
        }

        private void DismissPoorNetworkPopupMethod()
        {
            IsPoorNetworkPopupDismissed = true;
        }

        /// <summary>
        /// Sends a disconnected status for the current participant only when the map returns an
        /// entry whose URI equals CurrentParticipantURI; a missing entry does nothing.
        /// </summary>
        public async Task RemoveCurrentParticipant()
        {
            try
            {
                var participant = ParticipantMap.Get(CurrentParticipantURI);
                if (participant?.participantUri == CurrentParticipantURI)
                {
                    await UpdateCurrentParticipant(participant, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_ParticipantPanel, "RemoveParticipant", ex);
            }
        }

        /// <summary>
        /// Sends the user's own status to the server, one call at a time behind
        /// _participantUpdateLock. A null participant falls back to the map entry for
        /// CurrentParticipantURI; if that is also missing, an error is logged and nothing is sent.
        /// </summary>
        public async Task UpdateCurrentParticipant(DorriVoGetParticipant dorriVoParticipant = null, bool disconnect = false, bool updateRequired = true, bool isRefresh = false, bool reConnect = false)
        {
            try
            {
                await _participantUpdateLock.WaitAsync();

                // A true result means skip: the guard returns true when the update must not run.
                if (CanExecuteUpdateParticipant(updateRequired))
                {
                    return;
                }

                dorriVoParticipant = dorriVoParticipant ?? ParticipantMap.Get(CurrentParticipantURI);
                var dorriVoUpdateParticipant = Mapper.Map<DorriVoUpdateParticipant>(dorriVoParticipant);

                if (dorriVoParticipant == null)
                {
                    Logger.Instance.LogError(_confviewmlEntityIdentification, "Missing current participant object hence update to server failed.");
                    return;
                }

                UpdateParticipantStatus(dorriVoUpdateParticipant, disconnect);

                await UpdateDorriVoParticipant(dorriVoUpdateParticipant, isRefresh, reConnect);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_confviewmlEntityIdentification, ex.ToString());
            }
            finally
            {
                // Released only while the count is zero, so this finally block cannot raise the
                // count when the lock is not held.
                if (_participantUpdateLock.CurrentCount == 0)
                {
                    _participantUpdateLock.Release();
                }
            }
        }

        /// <summary>
        /// disconnect sets status to "disconnected". isHost is only ever set to true here, never
        /// cleared.
        /// </summary>
        private void UpdateParticipantStatus(DorriVoUpdateParticipant dorriVoUpdateParticipant, bool disconnect)
        {
            if (disconnect)
            {
                dorriVoUpdateParticipant.status = "disconnected";
            }

            if (GlobalInstance.IsHost)
            {
                dorriVoUpdateParticipant.isHost = true;
            }
        }

        /// <summary>
        /// Decides whether an update is skipped, and returns true to skip. With client profile
        /// support and no URI yet, it first creates a local participant from RoomDetails.agoraUid,
        /// which becomes 0 when RoomDetails or the uid is null, and populates the current
        /// participant before the URI is checked.
        /// </summary>
        private bool CanExecuteUpdateParticipant(bool updateRequired)
        {
            if (IsClientProfileSupported && string.IsNullOrEmpty(CurrentParticipantURI))
            {
                AgoraParticipant participant = new AgoraParticipant((uint)(RoomDetails?.agoraUid ?? 0), true, null);
                PopulateCurrentParticipant(participant);
            }

            // Skips when there is no application, no active call, no update request or still no
            // URI; the log prints these four conditions in order.
            if (App.Current == null || !GlobalInstance.CallIsOn || !updateRequired || string.IsNullOrEmpty(CurrentParticipantURI))
            {
                Logger.Instance.LogError(_entityIdentification,
                    $"UpdateCurrentParticipant failed: {App.Current == null} {GlobalInstance.CallIsOn} {updateRequired} {string.IsNullOrEmpty(CurrentParticipantURI)}");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills name, history, room, device and media fields, then sends them. The name falls back
        /// to DorriVoConstant.DisplayName and the device id falls back to HashDeviceUid when
        /// DeviceUUid is empty.
        /// </summary>
        private async Task UpdateDorriVoParticipant(DorriVoUpdateParticipant dorriVoUpdateParticipant, bool isRefresh, bool reConnect)
        {
            if (dorriVoUpdateParticipant == null || RoomDetails == null)
            {
                Logger.Instance.LogWarningMessage(_confviewmlEntityIdentification,
                    $"dorriVoUpdateParticipant : {dorriVoUpdateParticipant == null} CallIsClosing : {GlobalInstance.CallIsClosing} RoomDetails : {RoomDetails == null}");
                return;
            }

            dorriVoUpdateParticipant.participantName = GlobalInstance?.UserProfile?.FullName ?? DorriVoConstant.DisplayName;
            dorriVoUpdateParticipant.historyId = GlobalInstance.HistoryId;
            dorriVoUpdateParticipant.dorrivoId = RoomDetails.dorrivoId;
            dorriVoUpdateParticipant.roomID = RoomDetails.roomid.ToString();
            dorriVoUpdateParticipant.roomPin = RoomDetails.roomPin;
            dorriVoUpdateParticipant.deviceId = !string.IsNullOrEmpty(GlobalInstance.DeviceUUid) ? GlobalInstance.DeviceUUid : GlobalVariables.Instance.HashDeviceUid;
            dorriVoUpdateParticipant.cameraStatus = CameraStatus;
            dorriVoUpdateParticipant.micStatus = MicStatus;
            if (IsClientProfileSupported)
            {
                dorriVoUpdateParticipant.participantType = TaltalixCallWrapper.GetInstance().GetParticipantType();
            }

            // The user is treated as a guest whenever GlobalVariables has no user profile.
            var isGuest = GlobalVariables.Instance.UserProfile == null;

            // Polly retries only error results whose code is not 403, up to 3 retries and so at
            // most 4 calls. A 403 or a success returns at once. Exceptions are not handled by this
            // policy and reach UpdateCurrentParticipant's catch.
            await Policy
                .HandleResult<ServiceResult<bool>>(x => x.HasError && x.ErrorCode != 403)
                .RetryAsync(retryCount: 3, onRetry: (outcome, retryNumber, context) =>
                {
                    Logger.Instance.LogWarningMessage(_confviewmlEntityIdentification, $"Request failed with {outcome?.Result?.Message}. Retry attempt {retryNumber}");
                })
                 .ExecuteAsync(async () =>
                 {
                     var response = await RoomConnectService.UpdateMyStatus(dorriVoUpdateParticipant, isGuest, isRefresh, reConnect);
                     return response;
                 });
        }

        /// <summary>
        /// Stores the server's participants hash, which becomes null when the response or data is
        /// missing, and clears CurrentParticipant.source, the field whose "user" value makes
        /// RefreshCurrentParticipant skip.
        /// </summary>
        public void SetCurrentParticipantsHash(ServiceResult<DorriVoParticipants> serviceResult)
        {
            CurrentParticipantsHash = serviceResult?.Data?.participantsHash;
            CurrentParticipant.source = string.Empty;

            // Only incoming calls sync recording and whiteboard state. The whiteboard counts as
            // shared only outside audio-only mode.
            if (ConfModel.IsIncomingCall)
            {
                IsRecording = serviceResult?.Data?.isRecording ?? false;
                IsWhiteBoardShared = serviceResult?.Data?.whiteboardshared == true
                    && !LayoutVM.IsAudioOnlyMode;
            }
        }

        /// <summary>
        /// Shows the mute toast when either a soft mute-all or a force-mute is in effect.
        /// </summary>
        public void DisplayMuteToast()
        {
            if (IsSoftMuteAll || HostControlsVM.IsForceMuted)
            {
                ShowMuteToastMethod();
            }
        }

        /// <summary>
        /// Applies server state for the current user under _isRefreshRequiredLock. A null
        /// participant or one whose source is "user" is skipped, and RestRefreshRequiredLock runs
        /// in finally even on that early return.
        /// </summary>
        public async Task RefreshCurrentParticipant(DorriVoGetParticipant dorriVoParticipant)
        {
            try
            {
                await _isRefreshRequiredLock.WaitAsync();

                if (CheckCurrentParticipantRefreshRequired(dorriVoParticipant))
                {
                    return;
                }

                RefreshMicStatus(dorriVoParticipant);

                RefreshCameraStatus(dorriVoParticipant);

                // A raised hand shows the lower-hand icon; otherwise the raise-hand icon is shown.
                RaiseHandIconImageSource = dorriVoParticipant.isHandRaise ? Resources[ResourceConstants.LOWERHANDSICON] : Resources[ResourceConstants.RAISEHANDICON];
                //Set the actual hostControl and feature control for current user as per status from server.
                IsCaller = dorriVoParticipant.isHost || dorriVoParticipant.isCoHost || GlobalInstance.IsHost;
                IsHost = dorriVoParticipant.isHost;
                // Share labels are rechecked only when the co-host right actually changes, and the
                // change is logged.
                if (IsCoHost != dorriVoParticipant.isCoHost)
                {
                    Logger.Instance.Info(_entityIdentification, $"CoHost rights client:{IsCoHost} and Server: {dorriVoParticipant.isCoHost}", true, nameof(RefreshCurrentParticipant));
                    IsCoHost = dorriVoParticipant.isCoHost;
                    CheckShareLabelsForCoHost();
                }
                HostControlsVM.SetupGeneralStreamingInfo();

                UpdateParticipantFlags(dorriVoParticipant);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_confviewmlEntityIdentification, ex.ToString(), "RefreshCurrentParticipant");
            }
            finally
            {
                RestRefreshRequiredLock();
            }
        }

        /// <summary>
        /// SetCameraStatus runs only on a mismatch, so a matching server value does not switch the
        /// camera again.
        /// </summary>
        private void RefreshCameraStatus(DorriVoGetParticipant dorriVoParticipant)
        {
            if (CameraStatus != dorriVoParticipant.cameraStatus)
            {
                SetCameraStatus(dorriVoParticipant.cameraStatus);
            }
        }

        private void RefreshMicStatus(DorriVoGetParticipant dorriVoParticipant)
        {
            if (MicStatus != dorriVoParticipant.micStatus)
            {
                MicStatus = dorriVoParticipant.micStatus;
            }
        }

        /// <summary>
        /// IsHost is promoted only from false to true, when the server says host and not co-host.
        /// For example, false with isHost true and isCoHost false becomes true, while true always
        /// stays true.
        /// </summary>
        private void UpdateParticipantFlags(DorriVoGetParticipant dorriVoParticipant)
        {
            IsRecorderEnabled = GetRecorderFlag;
            GlobalInstance.IsHost = !GlobalInstance.IsHost && dorriVoParticipant.isHost && !dorriVoParticipant.isCoHost ? dorriVoParticipant.isHost : GlobalInstance.IsHost;
        }

        /// <summary>
        /// True means skip: a null participant, or one whose source is "user".
        /// </summary>
        private bool CheckCurrentParticipantRefreshRequired(DorriVoGetParticipant dorriVoParticipant)
        {
            return dorriVoParticipant is null || (!string.IsNullOrEmpty(dorriVoParticipant.source) && dorriVoParticipant.source == "user");
        }

        /// <summary>
        /// Returns an empty string when the id is not in the map.
        /// </summary>
        public virtual string GetParticipantName(string id)
        {
            var participant = ParticipantMap.Get(id);
            return participant?.participantName ?? string.Empty;
        }

        /// <summary>
        /// Stops the timer and drops the reference; a null timer does nothing.
        /// </summary>
        public void CleanupAgoraReconnectTimer()
        {
            if (ConnectionLostAgoraTimer == null)
            {
                return;
            }

            ConnectionLostAgoraTimer.Stop();
            ConnectionLostAgoraTimer = null;
        }

        #region DorriVo interface methods

        /// <summary>
        /// These media-engine callbacks do nothing here and only take effect when overridden.
        /// </summary>
        internal virtual void OnRemoteCameraRemoved(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant) { }
        internal virtual void OnRemoteCameraAdded(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant) { }
        internal virtual void OnParticipantJoined(IDorriVoParticipant participant) { }
        internal virtual void OnParticipantLeft(IDorriVoParticipant participant, bool render = true) { }
        internal virtual void OnLoudestParticipantChanged(IDorriVoParticipant participant, bool audioOnly) { }
        internal virtual void OnDynamicParticipantChanged(List<IDorriVoParticipant> participants) { }
        internal virtual void OnRemoteWindowShareAdded(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant) { }
        internal virtual void OnRemoteWindowShareRemoved(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant, bool render = true) { }
        #endregion
    }
}
