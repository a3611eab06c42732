/*
 * Drives one incoming-call popup from ringing through answer, minimize or timeout.
 * InitializeCalling records the caller's room in GlobalInstance and builds the room details.
 * UpdateMyplayer starts the ringtone and a 42-second timeout whose callback, StopShowing, stops
 * ringing and closes the window. AcceptCall stops the ring and timer and reports acceptance
 * through the calling service. It then hands off to the web client, opens a webinar prep page, or
 * fills a ConferenceModel and sends it over the messenger. The popup window is never held
 * directly: each window action looks it up in GlobalInstance.IncomingWindows by matching its Tag
 * against this model's Tag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Socket;
using DorriVo.Entities.Ui;
using NORVITRO.ModelLayer;
using NORVITRO.Services.Interfaces;
using WMPLib;
using DorriVo.Common.Properties;

namespace DorriVo.ModelLayer.IncomingCall
{
    public class InComingCallModel : BaseModel, IInComingCallModel
    {
        #region Private Fields
        private static readonly IEntityIdentification _entityIdentification =
            new EntityIdentification { EntityName = nameof(InComingCallModel) };
        private readonly ICallingService _callingService;
        /// <summary>
        /// Created afresh by UpdateMyplayer and only disposed by StopTimer, never set back to null,
        /// so disposing it again from several teardown paths is harmless.
        /// </summary>
        private Timer _stateTimer;
        private readonly NORVITRO.ModelLayer.Interfaces.IJoinMeetingModel _joinMeetingModel;
        /// <summary>
        /// Exists only while the ringtone plays; StopPlayer closes it and clears the reference, so
        /// null here means nothing is ringing.
        /// </summary>
        private WindowsMediaPlayer myplayer;
        #endregion

        #region Public Properties
        /// <summary>
        /// Must equal the window's Tag, compared as a string, or minimize, positioning and close
        /// all find no window.
        /// </summary>
        public string Tag { get; set; }

        #endregion

        #region Constructors
        public InComingCallModel(IDialogService dialogService,
            ICallingService callingService, NORVITRO.ModelLayer.Interfaces.IJoinMeetingModel joinMeetingModel)
        {
            _callingService = callingService;
            _joinMeetingModel = joinMeetingModel;
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Update the Player Volume and Start
        /// </summary>
        public void UpdateMyplayer()
        {
            // The timeout is 42000 ms, 42 seconds, and it passes a non-null state so StopShowing
            // reports a missed call. It runs for a silent tune too, and replaces the timeout of a
            // call whose window this one took over.
            StopTimer();
            _stateTimer = new Timer(StopShowing, true, 42000, 42000);
            // The silent setting skips only the ringtone.
            if (GlobalInstance.DorriVoTune == Resources.strSilent)
            {
                return;
            }

            myplayer = new WindowsMediaPlayer();
            // The tune file is expected to sit beside the assembly, under
            // GlobalInstance.AssemblyDirectoryPath.
            myplayer.URL = GlobalInstance.AssemblyDirectoryPath + @"\call_receive.mp3";
            // Plays the tune five times.
            myplayer.settings.playCount = 5;
            myplayer.settings.volume = GlobalInstance.Volume;
            myplayer.controls.play();
        }
        /// <summary>
        /// Step 1 Accept call,Steps for Accepting Call
        /// Step 2 Send Accepting Message
        /// Step 3 Open Main Window and Connect Main Room
        /// </summary>
        /// <param name="callDetails"></param>
        public async Task AcceptCall(PostRoomDetailsModel callDetails, CallDataModel data, bool isMuteCamera)
        {
            // Cleared before the null check, so even a call rejected for missing details no longer
            // counts as incoming.
            GlobalInstance.InComingCall = false;
            if (callDetails == null)
            {
                return;
            }
            // Ringing and the timeout stop before the awaited accept request, so the timer cannot
            // close the window or report a missed call while the request is in flight.
            StopPlayer();
            StopTimer();
            await SendCallAcceptMessage(GAConstants.GA_IncomingCall, GAConstants.GA_IncomingCall);
            // Only a true result takes the web path; a missing AppConfig yields null and falls
            // through to the webinar check.
            if (GlobalInstance.AppConfig?.IsWebSupportedMediaEnginesExists(null, null, callDetails.data) == true)
            {
                // The web client gets the meeting id and PIN, with the mic on and the camera on
                // unless the user chose to mute it.
                MessengerInstance.Send(new MeetingWebSupportMessage()
                {
                    meetingId = callDetails?.data.dorrivoId,
                    password = callDetails?.data.roomPIN,
                    micState = true,
                    cameraState = !isMuteCamera
                });
                Close();
                return;
            }
            else if (callDetails.data.isWebinar == true)
            {
                // Accepting with the camera off adds the camera privacy suffix; otherwise the plain
                // prep-page URL is used. The format fills in the id and PIN.
                Process.Start(string.Format(!isMuteCamera ? GlobalInstance.AppConfig.EventsUrlInfo.PreppageUrl :
                        GlobalInstance.AppConfig.EventsUrlInfo.PreppageUrl + Constants.CameraPrivacy,
                    callDetails.data.dorrivoId,
                    callDetails.data.roomPIN));
                Close();
                return;
            }
            // The popup closes before the conference is set up, so on every return below,
            // including missing call data, the window is already gone.
            Close();
            var conferenceModel = new ConferenceModel();
            conferenceModel.HostName = callDetails.data.owner;
            Sharelinkitem.PIN = callDetails.data.roomPIN;
            DorriVoConstant.DisplayName = GlobalInstance.UserProfile?.FullName;
            conferenceModel.MuteMicrophone = GetMicStatus(callDetails);
            conferenceModel.Topic = callDetails.data.title;
            conferenceModel.IsRestrictedMeeting = callDetails.data.isRestrictedMeeting;
            conferenceModel.IsClassroomMode = callDetails.data.isClassroomMode;
            // This replaces the owner set a few lines above, so the host field is the HostName
            // that stays; likewise Topic ends up as UpdateCallTopic's result.
            conferenceModel.HostName = callDetails.data.host;
            conferenceModel.IsCoHost = callDetails.data.isCoHost;
            conferenceModel.IsHost = callDetails.data.hostId == GlobalInstance.UserProfile?._id;
            conferenceModel.MuteCamera = isMuteCamera;
            conferenceModel.Topic = UpdateCallTopic(callDetails);
            var callData = data;
            conferenceModel.callData = data;
            // Without call data nothing is sent, so no conference opens even though the call was
            // accepted and its window closed.
            if (callData == null)
            {
                return;
            }
            conferenceModel.GeneralStreamingOptions = _joinMeetingModel.FetchStreamingOptions(callData.ytlivestreamByDorrivoId,
                callData.fblivestreamByDorrivoId, callData.customlivestreamByDorrivoId);
            // A scheduled meeting's id takes precedence over the plain meeting id.
            GlobalInstance.MeetingId = callData.scheduleMeetingId ?? callData.meetingId;
            conferenceModel.MainRoomLegacyConnect = callData.legacyConnect;
            // The host always speaks; others speak only while the room is below the participant
            // limit. For example, with a limit of 100, 99 speakers admits one more and 100 does
            // not.
            conferenceModel.IsSpeaker = conferenceModel.IsHost || callData.speakerCount < GlobalInstance.GetMaxParticipants();
            conferenceModel.IsScheduledMeeting = callData.isScheduledMeeting;
            // A direct call needs both the one-to-one flag and exactly one user in the list.
            GlobalInstance.DirectCall = callData.isOneToOneCall && callData?.users?.Count == 1;
            DorriVoParticipants roomConnectionStatusInfo = new DorriVoParticipants()
            {
                isRecordingAllowedForRoom = callData.isRecordingAllowedForRoom,
                isHardMute = callData.isHardMute,
                isSoftMute = callData.isSoftMute
            };
            conferenceModel.roomConnectionStatusInfo = roomConnectionStatusInfo;
            conferenceModel.IsIncomingCall = true;
            // The invited list is fetched only for a call with a history id; otherwise
            // InvitedParticipants stays unset.
            if (!string.IsNullOrEmpty(callDetails.data?.historyId))
            {
                InvitedParticipantList invitedParticipant = await _callingService.GetJoinInvitedParticipants(callDetails.data?.historyId);
                conferenceModel.InvitedParticipants = invitedParticipant?.participants;
            }

            // Sending the filled ConferenceModel is the last step; whatever subscribes to it takes
            // over from here.
            MessengerInstance.Send(conferenceModel);
        }

        /// <summary>
        /// Hard mute wins. Otherwise the mic is muted on soft mute, or when more than 5 speakers
        /// are present and "Mute my microphone when joining" is on.
        /// </summary>
        private bool? GetMicStatus(PostRoomDetailsModel callDetails)
        {
            // Missing data means not muted, and the method never actually returns null despite its
            // nullable type. Example: with the setting on and no mute flags, 6 speakers mutes and
            // 5 does not.
            if (callDetails.data == null)
            {
                return false;
            }
            if (callDetails.data.isHardMute)
            {
                return callDetails.data.isHardMute;
            }
            return callDetails.data.isSoftMute || (callDetails.data.speakerCount > 5 && GlobalInstance?.IsMuteMicrophoneEnabled == true);
        }

        public async Task SendCallAcceptMessage(string eventCategory, string eventAction)
        {
            // A null history id is sent as an empty string.
            CallAcceptData acceptData = new CallAcceptData
            {
                status = true,
                userId = GlobalInstance.UserProfile?._id,
                deviceId = GlobalInstance.DeviceUUid,
                historyId = GlobalInstance.HistoryId ?? string.Empty
            };
            // The two strings are passed through unchanged as the event category and action.
            await _callingService.CallAccept(acceptData, eventCategory, eventAction);
        }

        public void StopShowing(object stateInfo = null)
        {
            // When called by the timeout this runs on a thread-pool thread, so the work is
            // marshalled synchronously to the UI thread; with no WPF Application nothing happens
            // at all.
            Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    GlobalInstance.InComingCall = false;
                    StopTimer();
                    StopPlayer();
                    // Only the timer passes a state, so only a timeout reports a missed call here;
                    // the message handlers below pass nothing.
                    if (stateInfo != null)
                    {
                        if (GlobalInstance.CallerRoomDetails?.data != null)
                        {
                            // The missed-call text is formatted with the caller's owner name, and
                            // 3000 is passed as the last argument.
                            Messenger.Default.Send(new CallNotification(string.Format(Resources.strCallMissed, GlobalInstance.CallerRoomDetails.data.owner),
                                string.Empty, 3000));
                        }
                    }
                    Close();
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed so a failure inside the timeout callback
                    // goes no further.
                    Logger.Instance.Error(_entityIdentification, ex);
                }
            });
        }

        public void MessageReceived()
        {
            // StopShowing without a state sends no notice, so this method sends the missed-call
            // notice itself, after clearing the room details and asking history to refresh.
            StopShowing();
            GlobalInstance.InComingCall = false;
            GlobalInstance.RoomDetails = null;
            Messenger.Default.Send(new HistoryRefresh(true));
            // A missing owner formats as an empty name instead of throwing.
            Messenger.Default.Send(new CallNotification(string.Format(Resources.strCallMissed, GlobalInstance.CallerRoomDetails?.data?.owner) ?? string.Empty,
                string.Empty, 3000));
        }

        public void CallingMessageReceived()
        {
            // The same teardown as MessageReceived but with no missed-call notice; InComingCall is
            // cleared only through StopShowing here.
            StopShowing();
            GlobalInstance.RoomDetails = null;
            Messenger.Default.Send(new HistoryRefresh(true));
        }

        public void MinimizeCall()
        {
            // Tag.ToString() runs on each window until a match is found, so windows ahead of this
            // one need a non-null Tag.
            var incomingCallWindow = GlobalInstance.IncomingWindows?.FirstOrDefault(x => x.Tag.ToString().Equals(Tag));
            if (incomingCallWindow != null)
            {
                incomingCallWindow.WindowState = WindowState.Minimized;
                // Only the ringtone stops; the timeout keeps running, so a minimized call is still
                // closed and reported missed after 42 seconds.
                StopPlayer();
            }
        }

        public CallRoomDetailsModel InitializeCalling(PostRoomDetailsModel callDetails)
        {
            // A call without data returns null and leaves every global untouched.
            if (callDetails?.data == null)
            {
                return null;
            }

            // Later steps read these globals: SendCallAcceptMessage sends HistoryId, and the
            // timeout's missed-call text uses CallerRoomDetails.
            GlobalInstance.InComingCall = true;
            GlobalInstance.CallerRoomDetails = callDetails;
            GlobalInstance.HistoryId = callDetails.data.historyId;
            if (string.IsNullOrEmpty(callDetails.data.historyId))
            {
                // An empty history id is only logged; setup continues, and the accept message
                // later carries an empty history id.
                Logger.Instance.Info(_entityIdentification, "historyId is empty", true);
            }
            CallRoomDetailsModel roomDetails = GetRoomDetails(callDetails);
            if (GlobalInstance.NORVITROLogin)
            {
                // legacyConnect is copied only for NORVITRO logins; otherwise it keeps the value
                // GetRoomDetails left.
                roomDetails.legacyConnect = callDetails.data.legacyConnect;
            }
            GlobalInstance.DorrivoId = roomDetails.dorrivoId;

            return roomDetails;
        }

        public string GetIncomingCallTitle(PostRoomDetailsModel callDetails)
        {
            // A saved phone contact whose Id matches the owner id supplies the name; otherwise the
            // call's owner field is used.
            string displayName = GlobalInstance?.AllPhoneContactList?.FirstOrDefault(x => x.Id == callDetails.data.owner_id)?.Name ?? callDetails?.data?.owner;
            if (callDetails?.data != null)
            {
                // As a side effect, stores the names of the call's users in
                // DorriVoConstant.UserActiveNamelst.
                DorriVoConstant.UserActiveNamelst = callDetails.data.users.Select(x => x.name).ToList();
            }

            // Every occurrence of Constants.Undefined is removed from the name; a null name stays
            // null.
            return displayName?.Replace(Constants.Undefined, string.Empty);
        }

        public void StopPlayer()
        {
            // Closing and nulling the player makes repeated calls harmless.
            if (myplayer != null)
            {
                myplayer.close();
                myplayer = null;
            }
        }
        #endregion

        #region Private Functions
        private void Close()
        {
            try
            {
                // The window work sits in a local function, so where WPF is absent (the tests under
                // Mono) its failure to load is caught and logged here like any other.
                CloseWindow();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }

            void CloseWindow()
            {
                // Removing the window from IncomingWindows after closing it keeps later lookups by
                // Tag from finding a closed window.
                var incomingCallWindow = GlobalInstance.IncomingWindows?.FirstOrDefault(x => x.Tag.ToString().Equals(Tag));
                if (incomingCallWindow != null)
                {
                    incomingCallWindow.Close();
                    GlobalInstance.IncomingWindows.Remove(incomingCallWindow);
                }
                else
                {
                    // A missing window is logged at info level with the Tag, not treated as an
                    // error.
                    Logger.Instance.Info(_entityIdentification, "Incoming Call Close Failed :" + Tag, false);
                }
            }
        }

        private void StopTimer()
        {
            _stateTimer?.Dispose();
        }

        private CallRoomDetailsModel GetRoomDetails(PostRoomDetailsModel callDetails)
        {
            // Copies the room, gateway, PIN, Agora and media-engine fields straight across;
            // callers must already have checked data for null.
            return new CallRoomDetailsModel()
            {
                roomid = callDetails.data.room_id,
                roomkey = callDetails.data.room,
                roomurl = callDetails.data.callurl,
                extension = callDetails.data.extension,
                gatewayip = callDetails.data.gateway_ip,
                dorrivoId = callDetails.data.dorrivoId,
                roomPin = callDetails.data.roomPIN,
                vpin = callDetails.data.vpin,
                agoraRtmToken = callDetails.data.agoraRtmToken,
                agoraToken = callDetails.data.agoraToken,
                agoraUid = callDetails.data.agoraUid,
                agoraScreenShareInfo = callDetails.data.agoraScreenShareInfo,
                mediaEngine = callDetails.data.mediaEngine,
                agoraMaxParticipants = callDetails.data.agoraMaxParticipants,
                forBetaTesting = callDetails.data.forBetaTesting
            };
        }

        public void SetInComingWindowToBottomRight()
        {
            var incomingCallWindow = GlobalInstance.IncomingWindows?.FirstOrDefault(x => x.Tag.ToString().Equals(Tag));
            if (incomingCallWindow != null)
            {
                // Example: with a 1920 by 1040 work area the 420-wide popup lands at Left 1490 and
                // Top 730, 10 pixels in from the right edge.
                incomingCallWindow.Width = 420d;
                incomingCallWindow.Height = Constants.PopUpHeight;
                var area = SystemParameters.WorkArea;
                incomingCallWindow.Top = area.Height - Convert.ToInt32(310);
                incomingCallWindow.Left = area.Width - Convert.ToInt32(430);
            }
        }

        private string UpdateCallTopic(PostRoomDetailsModel callDetails)
        {
            // A group id of "0" always uses the topic; any other group prefers a non-empty title
            // and falls back to the topic.
            if (callDetails.data.group_id == "0")
            {
                return callDetails.data.topic;
            }
            if (!string.IsNullOrEmpty(callDetails.data.title))
            {
                return callDetails.data.title;
            }
            return callDetails.data.topic;
        }

        #endregion
    }
}
