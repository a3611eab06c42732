/*
 * Handles participant-panel actions inside a conference: toggling a selected participant's camera
 * or microphone, removing them, granting or revoking co-host rights, raising and lowering hands,
 * and sending public or private chat messages through the connector. Most actions follow one path:
 * close the open popup, compare the selected participant with the local one, call
 * RoomConnectService, and on success send a control string through SendGroupChatMessage or
 * SendPrivateChatMessage, then record a GA event. A co-host change takes three steps:
 * OpenHostRightsShareDialog publishes a MuteDialogModel, ShowHostRightsDialog turns such a model
 * into a confirm dialog, and GrantRevokeCoHostRights runs the grant or revoke on the UI
 * dispatcher. Hand-raise state lives in the ParticipantMap entry, the ParticipantsList item and
 * the current participant record, and the hand methods update these in turn.
 */
namespace NORVITRO.ViewModels
{
    using GalaSoft.MvvmLight.Command;
    using DorriVo.Common;
    using DorriVo.Constant;
    using DorriVo.Entities;
    using DorriVo.MediaEngine.Conference;
    using NORVITRO.Core;
    using DorriVo.Entities.DTOs.Conference;
    using DorriVo.Entities.Enums;
    using DorriVo.Entities.Ui;
    using NORVITRO.ModelLayer.Conference.DTOs;
    using DorriVo.ModelLayer.Conference.Interfaces;
    using NORVITRO.Services.Models;
    using NORVITRO.ViewModels.Conference;
    using Newtonsoft.Json;
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using static DorriVo.MediaEngine.Conference.TaltalixCallWrapper;
    using static DorriVo.Entities.Ui.Conference.PwdUpdatePmiModel;
    using log4net.DateFormatter;
    using NORVITRO.Services;
    using NORVITRO.Services.Interfaces;
    using DorriVo.MediaEngine.Interfaces;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;
    using DorriVo.Entities.Ui.Conference;
    using DorriVo.Entities.Messages;

    public partial class ConferenceViewModel : BaseViewModel, IConferenceViewModel
    {
        #region ICommands
        /// <summary>
        /// Each read of these expression-bodied properties builds a new RelayCommand, so a binding
        /// that reads the property once keeps that one instance.
        /// </summary>
        public ICommand ParticipantChatCommand =>
            new RelayCommand(ParticipantChatMethod);

        public ICommand ParticipantHostRenameCommand =>
            new RelayCommand(ParticipantHostRenameMethod);

        public ICommand InstallEdgeBrowserCommand =>
            new RelayCommand(InstallEdgeBrowserMethod);

        /// <summary>
        /// This one is a settable auto-property with no initializer in this part of the class, so
        /// it stays null until something assigns it.
        /// </summary>
        public ICommand ShowSortByWebinarParticipantPopUpCommand { get; set; }

        /// <summary>
        /// The hand button always passes fromServer false, so HandRaiseMethod flips the flag and
        /// broadcasts it instead of showing the host-lowered toast.
        /// </summary>
        public ICommand HandRaiseCommand =>
            new RelayCommand(async () => await HandRaiseMethod(false));

        /// <summary>
        /// Grant and revoke share OpenHostRightsShareDialog: true asks to make the selected
        /// participant a co-host, false asks to remove the role.
        /// </summary>
        public ICommand ParticipantGrantHostRightsCommand =>
            new RelayCommand(() => OpenHostRightsShareDialog(true));

        public ICommand ParticipantRevokeHostRightsCommand =>
            new RelayCommand(() => OpenHostRightsShareDialog(false));

        public ICommand WaitingRoomLoadedCommand =>
            new RelayCommand(WaitingRoomLoadedMethod);

        /// <summary>
        /// The flag passed is true for the all-participants command and false for the
        /// single-participant one; the remove commands below follow the same pattern.
        /// </summary>
        public ICommand AdmitAllWaitingParticipantCommand =>
            new RelayCommand(async () => await AdmitWaitingParticipantsMethod(true));

        public ICommand AdmitSingleParticipantCommand =>
          new RelayCommand(async () => await AdmitWaitingParticipantsMethod(false));

        public ICommand RemoveAllWaitingParticipantCommand =>
            new RelayCommand(async () => await RemoveWaitingParticipantMethod(true));

        public ICommand RemoveSingleWaitingParticipantCommand =>
    new RelayCommand(async () => await RemoveWaitingParticipantMethod(false));

        
        /// <summary>
        /// Passes the view's ScrollChangedEventArgs straight to ParticipantsScrollChangedCommand.
        /// </summary>
        public RelayCommand<System.Windows.Controls.ScrollChangedEventArgs> AttendiesScrollCommand =>
           new RelayCommand<System.Windows.Controls.ScrollChangedEventArgs>(ParticipantsScrollChangedCommand);


        /// <summary>
        /// The command parameter reaches ShowReactionsCommandMethod as an untyped object.
        /// </summary>
        public ICommand ShowReactionsCommand =>
          new RelayCommand<object>((o) => ShowReactionsCommandMethod(o));


        #endregion

        #region Private methods
        /// <summary>
        /// Applies a new room PIN only when the model has both a PIN and a meeting id and that id
        /// equals MainRoomMeetingID with its spaces removed. Example: a MainRoomMeetingID of "123
        /// 456 789" matches a model id of "123456789", while "123-456-789" would not. On a match it
        /// sets the share-link PIN, rebuilds DorriVoConstant.ShareLink and copies the PIN into
        /// RoomDetails when it exists.
        /// </summary>
        private void UpdateMeetingPassword(PwdUpdatePmiModel model)
        {
            try
            {
                // The null-conditional chain makes a null model or null data count as an empty
                // PIN, so this guard also covers those cases.
                if (string.IsNullOrEmpty(model?.data?.roomPIN)) return;
                if (string.IsNullOrEmpty(model.data.meetingId)) return;
                if (model.data.meetingId != MainRoomMeetingID?.Replace(" ", string.Empty)) return;
                Sharelinkitem.PIN = model.data.roomPIN;
                // The link base is the API address with every "/api/" removed; the meeting id
                // again loses all spaces, and the PIN is inserted as pwd without URL encoding.
                DorriVoConstant.ShareLink = $"{AppConfigSettings.ApiAddress.Replace("/api/", string.Empty)}/shortener?meetingId={MainRoomMeetingID.Replace(" ", "")}&pwd={Sharelinkitem.PIN}";
                if (RoomDetails != null)
                {
                    RoomDetails.roomPin = Sharelinkitem.PIN;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so steps already done stay done: for example
                // the PIN can be set while ShareLink keeps its old value.
                Logger.Instance.Error(_cvmEntityIdentification, ex, MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion
        #region Public method

        /// <summary>
        /// Sets two grid-size strings and then recalculates the layout. With a shared whiteboard,
        /// VideoSpan stays "160" and OtherRowSpan becomes "*" so the other row takes the rest;
        /// otherwise VideoSpan becomes "*" and OtherRowSpan stays "0".
        /// </summary>
        public void SetVideoSizeParams()
        {
            // Both defaults are written first, so each branch has to override only one of them.
            VideoSpan = Convert.ToString(160);
            OtherRowSpan = Convert.ToString(0);
            if (IsWhiteBoardShared)
            {
                OtherRowSpan = "*";
            }
            else
            {
                VideoSpan = "*";
            }
            // LayoutHeightCal runs after both spans are final.
            LayoutHeightCal();
        }
        private void ParticipantChatMethod()
        {
        }

        private void ParticipantHostRenameMethod()
        {
        }

        

        /// <summary>
        /// A local selection toggles the local camera through VideoMethod, unless the layout is
        /// audio-only. Any other selection with a non-blank Uri gets a VideoMute request, a private
        /// control string and ToggleParticipantVideo. With no selection and a LocalParticipant that
        /// has an id, nothing happens. When both are null, null == null holds and the local branch
        /// runs.
        /// </summary>
        public async Task ParticipantVideoMethod()
        {
            try
            {
                // The popup closes before any check, so it also closes on the paths that do
                // nothing else.
                GlobalInstance.CloseCurrentPopup();

                if (ParticipantsVM.SelectedParticipant?.Uri == LocalParticipant?.GetId())
                {
                    if (LayoutVM.IsAudioOnlyMode)
                        return;
                    await VideoMethod();
                    // CameraStatus is read after VideoMethod has finished, so the event reports
                    // the new local state.
                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, CameraStatus ? GAConstants.GA_ParticipantPanelHostStartVideo : GAConstants.GA_ParticipantPanelHostStopVideo, GAConstants.GA_Success);
                    return;
                }
                if (!string.IsNullOrWhiteSpace(ParticipantsVM.SelectedParticipant?.Uri))
                {
                    var currentSelectedParticipant = ParticipantsVM.SelectedParticipant;
                    // The suffix is chosen from the flag before the toggle: a participant whose
                    // video is on gets the string ending in @STOP, and one whose video is off gets
                    // @START.
                    string videoMessage = currentSelectedParticipant.IsVideoStatus ? "MOKMJBNJDCBDSNFBSDFMNDSBFNMASDEIWEHDSA@STOP" : "MOKMJBNJDCBDSNFBSDFMNDSBFNMASDEIWEHDSA@START";
                    await  RoomConnectService.VideoMute(RoomDetails?.dorrivoId,RoomDetails?.roomid.ToString(),currentSelectedParticipant.Id,true);
                    SendPrivateChatMessage(videoMessage, GlobalInstance.UserProfile?._id, currentSelectedParticipant.Uri, currentSelectedParticipant.Id);
                    // The remote request and the private message go out before the participant
                    // map is updated, so a failure in either skips that update and lands in the
                    // catch.
                    await ToggleParticipantVideo(currentSelectedParticipant);
                    // This reads the video flag after ToggleParticipantVideo has run.
                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, currentSelectedParticipant.IsVideoStatus ? GAConstants.GA_ParticipantVideoStop : GAConstants.GA_ParticipantVideoStart, GAConstants.GA_Success);
                }
            }
            catch (Exception ex)
            {
                GAEventsParticipantVideoStatus(GAConstants.GA_Failure);
                // The failure log always uses the stop label, whichever way the toggle was going.
                Logger.Instance.Error(_cvmEntityIdentification, GAConstants.GA_ParticipantPanel, GAConstants.GA_ParticipantVideoStop, ex, null, nameof(ParticipantVideoMethod));
            }
        }
        /// <summary>
        /// Picks the start label when the selected participant's video flag is true and the stop
        /// label otherwise; a null selection counts as false. ?? binds tighter than ?:, so the
        /// expression reads (flag ?? false) ? start : stop.
        /// </summary>
        private void GAEventsParticipantVideoStatus(string sucess)
        {
            GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, ParticipantsVM.SelectedParticipant?.IsVideoStatus ?? false ?GAConstants.GA_ParticipantVideoStart : GAConstants.GA_ParticipantVideoStop, sucess);
        }

        public async Task ParticipantAudioMethod()
        {
            try
            {
                GlobalInstance.CloseCurrentPopup();

                if (ParticipantsVM.SelectedParticipant?.Uri == LocalParticipant?.GetId())
                {
                    await MicMethod();
                    // MicStatus is read after MicMethod has finished, so the event reports the new
                    // local state.
                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, MicStatus ? GAConstants.GA_ParticipantPanelHostUnMute : GAConstants.GA_ParticipantPanelHostMute, GAConstants.GA_Success);

                    return;
                }
                if (!string.IsNullOrWhiteSpace(ParticipantsVM.SelectedParticipant?.Uri))
                {
                    var currentSelectedParticipant = ParticipantsVM.SelectedParticipant;
                    string audioMessage = currentSelectedParticipant.IsAudioStatus ? "ZFDSRTTOERJJDFBNDJKSFBNDFMNSDBBGNAERQW@STOP" : "ZFDSRTTOERJJDFBNDJKSFBNDFMNSDBBGNAERQW@START";
                    // The message is sent even when UpdateParticipantMic later decides not to call
                    // the server.
                    SendPrivateChatMessage(audioMessage, GlobalInstance.UserProfile?._id, currentSelectedParticipant?.Uri, currentSelectedParticipant?.Id);
                    await UpdateParticipantMic(currentSelectedParticipant);
                    // Success is recorded whenever UpdateParticipantMic returns without throwing,
                    // whatever the server answered.
                    GAEventsParticipantAudioStatus(GAConstants.GA_Success);
                }
            }
            catch (Exception ex)
            {
                GAEventsParticipantAudioStatus(GAConstants.GA_Failure);
                Logger.Instance.Error(_cvmEntityIdentification, GAConstants.GA_ParticipantPanel, "Participant Audio On/Off", ex, null, nameof(ParticipantAudioMethod));
            }
        }

        private void GAEventsParticipantAudioStatus(string sucess)
        {
            // GetAudioStatus turns a true audio flag into the audio-off label and false into
            // audio-on; a null selection counts as false and reports audio-on.
            GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GetAudioStatus(ParticipantsVM.SelectedParticipant?.IsAudioStatus ?? false), sucess);
        }

        private string GetAudioStatus(bool isAudioStatus)
        {
            return isAudioStatus ? GAConstants.GA_ParticipantAudioOff : GAConstants.GA_ParticipantAudioOn;
        }

        /// <summary>
        /// Calls AudioMute only when the participant's audio is on, or the participant is the
        /// signed-in user, or force-mute is active; otherwise it returns without a request. The
        /// value sent is the negated audio flag. Example: audio on sends true; audio off for
        /// another user without force-mute makes no call at all. The mic GA event fires only when
        /// the response Data is exactly true.
        /// </summary>
        private async Task UpdateParticipantMic(ParticipantsModel selectedParticipant)
        {
            if (selectedParticipant.IsAudioStatus || (selectedParticipant.UserId == GlobalInstance.UserProfile?._id || this.HostControlsVM.IsForceMuted))
            {
                // RoomDetails is dereferenced directly here, so it must be set; a null ends in the
                // caller's catch.
                var responseAudio = await RoomConnectService.AudioMute(RoomDetails.dorrivoId, RoomDetails.roomid.ToString(), selectedParticipant.Id, !selectedParticipant.IsAudioStatus);
                if (responseAudio?.Data == true)
                {
                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_ClickedonMicicon, GAConstants.GA_InsideCall);
                }
            }
        }

        /// <summary>
        /// Returns at once for a null participant. Only a caller or co-host sends the end control
        /// string privately and asks the server to remove the participant, who leaves
        /// NonSpeakersList only when the response Data is true. The success event is recorded even
        /// when the role check fails and nothing was sent.
        /// </summary>
        private async Task ParticipantEndCallMethod(ParticipantsModel selectedParticipant)
        {
            try
            {
                if (selectedParticipant == null)
                    return;
                GlobalInstance.CloseCurrentPopup();
                if (IsCaller || IsCoHost)
                {
                    SendPrivateChatMessage("BODSRTTOERJJDFBNDJKSFBNDFMNSDBBGNBRYERQW@END", GlobalInstance.UserProfile?._id, selectedParticipant.Uri, selectedParticipant.Id);
                    var responseRemoveParticipant = await RoomConnectService.RemoveParticipant(RoomDetails?.dorrivoId, selectedParticipant.Id);
                    if (responseRemoveParticipant?.Data == true)
                    {
                        ParticipantsVM.NonSpeakersList?.Remove(selectedParticipant);
                    }
                }
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_RemoveParticipant, GAConstants.GA_Success);
            }
            catch (Exception ex) 
            {
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_RemoveParticipant, GAConstants.GA_Failure);
                Logger.Instance.Error(_cvmEntityIdentification, ex, nameof(ParticipantEndCallMethod));
            }
        }

        /// <summary>
        /// Builds a MuteDialogModel with MakeHost and RevokeHost set as opposites and the selected
        /// participant's UserId, which is null when nothing is selected, then publishes it through
        /// the MVVM Light messenger. This method opens no view itself.
        /// </summary>
        private void OpenHostRightsShareDialog(bool shareRights)
        {
            GlobalInstance.CloseCurrentPopup();
            var message = new MuteDialogModel()
            {
                MakeHost = shareRights,
                RevokeHost = !shareRights,
                SelectedUserId = ((ProfilePicInfo)this.ParticipantsVM.SelectedParticipant)?.UserId
            };
            this.MessengerInstance.Send(message);
        }

        /// <summary>
        /// Opens the shared confirm dialog for the co-host change. Its Yes sends the CoHostDto that
        /// GrantRevokeCoHostRights receives, and that method closes the dialog.
        /// </summary>
        private void ShowHostRightsDialog(MuteDialogModel model)
        {
            // The view's DataContext is cast to MuteDialogViewModel, so the located view must
            // carry that view model or the cast throws.
            var view = ViewModelLocator.GetView<MuteDialogViewModel>(false);
            var dialog = (MuteDialogViewModel)view.DataContext;
            dialog.MakeHost = model.MakeHost;
            dialog.RevokeHost = model.RevokeHost;
            dialog.SelectedUserId = model.SelectedUserId;
            // Header and message text follow MakeHost, but the name put into the message comes
            // from the currently selected participant, not from the model's SelectedUserId.
            dialog.Header = model.MakeHost ? DorriVo.Common.Properties.Resources.StrCoHost : DorriVo.Common.Properties.Resources.RemoveCoHost;
            dialog.Message = string.Format(model.MakeHost ? DorriVo.Common.Properties.Resources.MakeCoHostMsg : DorriVo.Common.Properties.Resources.RemoveCoHostMsg, ParticipantsVM.SelectedParticipant?.Name);
            // The dialog gets this view model's DialogService before it opens as an overlay.
            dialog.UpdateDialogService(DialogService);
            dialog.OpenOverlayViews(view, true);
        }
        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke with an async lambda; Invoke returns at
        /// the lambda's first await, so the server call finishes after this method returns. It
        /// closes the overlay, finds the participant through GetParticipantByJoinTime with
        /// model.userId, and calls the grant or revoke method according to makeCoHost. When
        /// Application.Current is null, nothing runs.
        /// </summary>
        private void GrantRevokeCoHostRights(CoHostDto model)
        {
            Application.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    this.GlobalInstance.CloseMeetingOverlayView(false);
                    // With a null ParticipantMap the whole ?. chain yields null, and the check
                    // below returns.
                    var selectedParticipant = ParticipantMap?.GetParticipantByJoinTime(model.userId).Value;
                    if (selectedParticipant == null) return;
                    // Only UserId, Uri and Name are copied into the new model; the grant and
                    // revoke methods read just UserId, Uri and Name.
                    NORVITRO.ModelLayer.Conference.DTOs.ParticipantsModel participant = new NORVITRO.ModelLayer.Conference.DTOs.ParticipantsModel(this.DialogService)
                    {
                        UserId = selectedParticipant.UserId,
                        Uri = selectedParticipant.participantUri,
                        Name = selectedParticipant.participantName
                    };
                    if (model.makeCoHost) await this.ParticipantGrantHostRightsMethod(participant);
                    else await this.ParticipantRevokeHostRightsMethod(participant);
                }
                catch (Exception ex)
                {

                    Logger.Instance.Error(_cvmEntityIdentification, ex, nameof(GrantRevokeCoHostRights));
                }
            }));


        }
        /// <summary>
        /// A guest, recognised by an empty UserId, gets an OK dialog and no request; a blank Uri
        /// returns silently. Otherwise the loader shows and UpdateCoHostOrHandRaise is called with
        /// the user id in the co-host array, no hand-raise ids and true. On success the grant
        /// control string is broadcast with the user's id and name. The finally hides the loader on
        /// every path, including the early returns.
        /// </summary>
        private async Task ParticipantGrantHostRightsMethod(ParticipantsModel selectedParticipant)
        {
            ServiceResult<bool> responseCoHost = null;
            try
            {
                if (string.IsNullOrEmpty(((ProfilePicInfo)selectedParticipant)?.UserId))
                {
                    await this.DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.StrHostTransferredguestuser, DorriVo.Common.Properties.Resources.DorriVoTitle, SmallPipBottomBar);
                    return;
                }
                if (string.IsNullOrWhiteSpace(selectedParticipant?.Uri)) return;
                string[] selectedIds = new string[] { ((ProfilePicInfo)selectedParticipant)?.UserId };
                LoaderVisibility = true;
                responseCoHost = await RoomConnectService.UpdateCoHostOrHandRaise(RoomDetails.dorrivoId, RoomDetails.roomid.ToString(), RoomDetails.roomPin, selectedIds, null, true);
                if (responseCoHost?.Data == true)
                {
                    SendGroupChatMessage("COHEGUYGTUYGJHGBMABJIHJKJANMB@COHOST_GRANT", ((ProfilePicInfo)selectedParticipant)?.UserId, ((ProfilePicInfo)selectedParticipant)?.Name, Reactions.None);
                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_GrantHostRightsParticipant);
                }
                else
                {
                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_GrantHostRightsParticipant, GAConstants.GA_Failure);
                    // Example: a response with Data false and an empty Message shows the default
                    // resource text; a null response does the same.
                    var reason = string.IsNullOrEmpty(responseCoHost?.Message) ? DorriVo.Common.Properties.Resources.StrFiveCohostsandcohoststonewcohosts : responseCoHost?.Message;
                    await this.DialogService.ShowOkDialog(reason, DorriVo.Common.Properties.Resources.DorriVoTitle, true);
                }
            }
            catch (Exception ex)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_GrantHostRightsParticipant, GAConstants.GA_Failure);
                Logger.Instance.Error(_cvmEntityIdentification, ex, nameof(ParticipantGrantHostRightsMethod));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Sends the same request as the grant, with false as the last argument. It has no guest
        /// check, no loader and no dialog; a failed response only records a GA failure event.
        /// </summary>
        private async Task ParticipantRevokeHostRightsMethod(ParticipantsModel selectedParticipant)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(selectedParticipant?.Uri)) return;
                string[] selectedIds = new string[] { ((ProfilePicInfo)selectedParticipant)?.UserId };
                var responseCoHost = await RoomConnectService.UpdateCoHostOrHandRaise(RoomDetails.dorrivoId, RoomDetails.roomid.ToString(), RoomDetails.roomPin, selectedIds, null, false);
                if (responseCoHost?.Data == true)
                {
                    SendGroupChatMessage("COHEGUYGTUYGJHGBMABJIHJKJANMB@COHOST_REVOKE", ((ProfilePicInfo)selectedParticipant)?.UserId, ((ProfilePicInfo)selectedParticipant)?.Name, Reactions.None);
                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_RevokeHostRightsParticipant);
                }
                else
                {
                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_RevokeHostRightsParticipant, GAConstants.GA_Failure);
                }
            }
            catch (Exception ex)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_RevokeHostRightsParticipant, GAConstants.GA_Failure);
                Logger.Instance.Error(_cvmEntityIdentification, ex, nameof(ParticipantRevokeHostRightsMethod));
            }
        }

        /// <summary>
        /// Both labels depend only on IsUserInBreakout, and both are read when HandRaiseMethod
        /// reports its result.
        /// </summary>
        protected string GetGASuccessLable
        {
            get
            {
                return IsUserInBreakout ? GAConstants.GA_SuccessBreakoutRoom : GAConstants.GA_Success;
            }
        }

        private string GetGAFailureLable
        {
            get
            {
                return IsUserInBreakout ? GAConstants.GA_FailureBreakoutRoom : GAConstants.GA_Failure;
            }
        }
        /// <summary>
        /// Finds the current participant by CurrentParticipantURI. When one is found, it flips or
        /// clears the hand flag, announces or toasts the change, and sets the toolbar icon: the
        /// lower-hand icon while the hand is raised, the raise-hand icon otherwise. The finally
        /// reports GA from the flag as it stands after the update, using the success label when
        /// raised and the failure label otherwise, even when no participant was found.
        /// </summary>
        private async Task HandRaiseMethod(bool fromServer = false, bool isForAll = false)
        {
            var currentParticipant = ParticipantMap.Get(CurrentParticipantURI);

            try
            {
                if (currentParticipant != null)
                {
                    await UpdateHandRaiseForCurrentParticipant(currentParticipant, fromServer);
                    await ShowHandRaise(fromServer, isForAll, currentParticipant);
                    RaiseHandIconImageSource = currentParticipant?.isHandRaise ?? false ? Resources[DorriVo.Common.ResourceConstants.LOWERHANDSICON] : Resources[DorriVo.Common.ResourceConstants.RAISEHANDICON];
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, GAConstants.GA_ParticipantPanel, "HandRaiseMethod", ex, null, "HandRaiseMethod");
            }
            finally
            {
                bool isHandRaise = currentParticipant?.isHandRaise ?? false;
                TrackisHandRaiseGA(isHandRaise, isHandRaise ? GetGASuccessLable : GetGAFailureLable);
                await Task.CompletedTask;
            }
        }

        private void TrackisHandRaiseGA(bool isHandRaise, String success)
        {
            // A true flag maps to the lower-hand action and false to the hand-raise action.
            GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, isHandRaise ? GAConstants.GA_InsideCallLowerHand : GAConstants.GA_InsideCallHandRaise, success);
        }

        /// <summary>
        /// A local change broadcasts a public control string ending in HAND_RAISE or
        /// PARTICIPANT_LOWER_HAND, chosen from the already-updated flag; a change that comes from
        /// the server shows the host-lowered toast instead.
        /// </summary>
        private async Task ShowHandRaise(bool fromServer, bool isForAll, DorriVoGetParticipant currentParticipant)
        {
            if (!fromServer && (currentParticipant != null))
            {
                SendGroupChatMessage(currentParticipant.isHandRaise ? "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@HAND_RAISE" : "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@PARTICIPANT_LOWER_HAND", null, null, Reactions.None);
            }
            else if (fromServer)
            {
                await DisplayMuteToast(isForAll);
            }
        }

        /// <summary>
        /// When all hands were lowered, it first runs HostControlsVM.LowerAllHandsMethod with the
        /// host string and true and then shows the all-participants toast; otherwise it shows only
        /// the single-hand toast.
        /// </summary>
        private async Task DisplayMuteToast(bool isForAll)
        {
            if (isForAll)
                await HostControlsVM.LowerAllHandsMethod(DorriVo.Constant.Constants.StringHost, true);

            DisplayToastMessage(DorriVo.Common.Properties.Resources.strHandRaiseTitle, isForAll ? DorriVo.Common.Properties.Resources.StrHostloweredallParticipants : DorriVo.Common.Properties.Resources.StrHostlowerdhand);
        }

        private async Task UpdateHandRaiseForCurrentParticipant(DorriVoGetParticipant currentParticipant, bool fromServer)
        {
            // From the server the flag always becomes false (!true); a local call flips it.
            // Example: raised with fromServer false becomes lowered, and lowered with fromServer
            // true stays lowered.
            currentParticipant.isHandRaise = fromServer ? !fromServer : !currentParticipant.isHandRaise;

            // BeginInvoke queues the toast without waiting and reads the flag when it runs. It
            // shows a toast only for a raised hand: speaker-specific text for a speaker, the
            // allow-to-speak text for anyone else.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (currentParticipant.isHandRaise)
                {
                    DisplayToastMessage(DorriVo.Common.Properties.Resources.strHandRaiseTitle, currentParticipant.participantType == DorriVo.Constant.Constants.Speaker ? DorriVo.Common.Properties.Resources.Strhandraised : DorriVo.Common.Properties.Resources.strAllowYouToSpeak);
                }
            }));

            // The map, the list item and the current participant record are updated in that order,
            // and _lastAction is then stamped with local time.
            ParticipantMap.UpdateStatus("handRaise", CurrentParticipantURI,currentParticipant.isHandRaise);
            SelfLowerHand(currentParticipant.isHandRaise);
            await UpdateCurrentParticipant(currentParticipant,false,true);
            _lastAction = DateTime.Now;
        }

        private void SelfLowerHand(bool isHandRaise)
        {
            // Only the first list entry whose Uri matches CurrentParticipantURI is changed; when
            // nothing matches, nothing changes.
            var user = ParticipantsVM.ParticipantsList.FirstOrDefault(x => x.Uri == CurrentParticipantURI);
            if(user !=null) user.IsHandRaise = isHandRaise;
        }
        public async Task LowerHandForCurrentParticipant()
        {
            // The flag is cleared under _lock and the refresh is awaited afterwards, because C#
            // does not allow await inside a lock block.
            lock (_lock)
            {
                CurrentParticipant.isHandRaise = false;
            }
            await RefreshCurrentParticipant(CurrentParticipant);
        }
        public void LowerAllHands()
        {
            // ToList takes a snapshot before ForEach runs; every item is marked lowered locally,
            // with no server call or message.
            ParticipantsVM.ParticipantsList.ToList().ForEach(x => x.IsHandRaise = false);
        }

        /// <summary>
        /// Lowers a participant's hand once IsAllowedToLowerHand passes. The map entry and the
        /// map's hand-raise status are cleared before the server is asked, so the local state shows
        /// lowered even when the request fails. The selected Id goes in the hand-raise array with
        /// false, and a true response broadcasts a public control string with the participant's Uri
        /// and name.
        /// </summary>
        public async Task ParticipantLowerHandMethod(ParticipantsModel selectedParticipant)
        {
            try
            {
                GlobalInstance.CloseCurrentPopup();
                if (selectedParticipant == null || !IsAllowedToLowerHand(selectedParticipant))
                {
                    return;
                }
                var user = ParticipantMap.Get(selectedParticipant.Uri);
                if(user!=null) user.isHandRaise = false;
                ParticipantMap.SetParticipantHandRaise(selectedParticipant.Uri, false);
                string[] selectedIds = new string[] { selectedParticipant.Id };
                var response = await RoomConnectService.UpdateCoHostOrHandRaise(RoomDetails.dorrivoId, RoomDetails.roomid.ToString(), RoomDetails.roomPin, null, selectedIds, false);
                if (response?.Data == true)
                {
                    SendGroupChatMessage("QSGXVGHSVXHSGVGVSDJHBSOUYIUY@HOST_LOWER_HAND", selectedParticipant.Uri, ((ProfilePicInfo)selectedParticipant)?.Name, Reactions.None);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, GAConstants.GA_ParticipantPanel, "ParticipantLowerHandMethod", ex, null, nameof(ParticipantLowerHandMethod));
            }
        }

        /// <summary>
        /// Only a caller passes. A caller who selects themselves gets true, and as a side effect
        /// the toolbar icon and own list entry are reset here; for another participant the result
        /// is true only with a non-blank Uri. Anyone who is not a caller gets false, whatever
        /// IsCoHost is.
        /// </summary>
        private bool IsAllowedToLowerHand(ParticipantsModel selectedParticipant)
        {
            if (string.Equals(selectedParticipant?.Uri, LocalParticipant?.GetId()) && IsCaller)
            {
                RaiseHandIconImageSource = Resources[DorriVo.Common.ResourceConstants.RAISEHANDICON];
                SelfLowerHand(false);
                return true;
            }
            if (IsCaller) { return !string.IsNullOrWhiteSpace(selectedParticipant?.Uri); }
            return false;
        }

        /// <summary>
        /// Sends nothing for an empty message, an uninitialized wrapper or a connector that is not
        /// connected. Otherwise it builds a PublicChat message carrying the reaction's enum name,
        /// adds the target name and id only when targetId is non-empty, attaches sender info, and
        /// hands the Json.NET text and its type to the wrapper. There is no try/catch here, so
        /// serialization or send errors reach the caller.
        /// </summary>
        public void SendGroupChatMessage(string message, string targetId = null, string participantName = null, Reactions reaction = Reactions.None)
        {
            if (!string.IsNullOrEmpty(message) && TaltalixCallWrapper.GetInstance().Initialized)
            {
                if (TaltalixCallWrapper.GetInstance().GetState() != TaltalixConnectorState.TaltalixConnectorstateConnected)
                {
                    return;
                }

                VidyoMessage vidyoMessage = new VidyoMessage { type = "PublicChat", message = message, reactionsType = reaction.ToString() };
                if (!string.IsNullOrEmpty(targetId))
                {
                    vidyoMessage.targetParticipantName = participantName;
                    vidyoMessage.targetParticipantId = targetId;
                }

                vidyoMessage.sender = GetSenderInfo();
                TaltalixCallWrapper.GetInstance().SendMessageToConnectedClient(JsonConvert.SerializeObject(vidyoMessage), vidyoMessage.type);
            }
        }
        /// <summary>
        /// Returns quietly when the connector is not connected or the target Uri is empty. It does
        /// not check Initialized and does not reject an empty message. The Uri is sent as
        /// targetParticipantId and the participant Id as targetParticipantGuestId. Any exception is
        /// logged here and not rethrown.
        /// </summary>
        public void SendPrivateChatMessage(string message, string targetHostUserId = null, string participantURI = null, string participantId = null)
        {
            try
            {
                if (TaltalixCallWrapper.GetInstance().GetState() != TaltalixConnectorState.TaltalixConnectorstateConnected)
                {
                    return;
                }

                if (string.IsNullOrEmpty(participantURI))
                {
                    return;
                }
                VidyoMessage vidyoMessage = new VidyoMessage
                {
                    type = "PrivateChat",
                    message = message,
                    targetParticipantId = participantURI,
                    targetParticipantGuestId = participantId,
                    targetHostUserId = targetHostUserId,
                    sender = GetSenderInfo()
                };
                TaltalixCallWrapper.GetInstance().SendMessageToConnectedClient(JsonConvert.SerializeObject(vidyoMessage), vidyoMessage.type);
            }
            catch(Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, GAConstants.GA_Chat, "PrivateChat", ex, null, MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion
    }
}
