/*
 * Routes a request to add this device to a call, or move a call onto it, down one of four join
 * paths. The path is chosen by which flag the caller set: an active call, a calendar entry, a
 * typed link or PIN, or the personal room. Each path ends with a TrackGACallTransfer analytics
 * call reporting success or failure. Between RegisterMessages and UnregisterMessages it also
 * handles CallFinish messages; when the ended meeting matches this one it shows a dialog and sends
 * a forced-logout login model. Back rebuilds a StartMeeting message from the current flags and
 * meeting item.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.Socket;
using DorriVo.Entities.Ui;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using Newtonsoft.Json;
using System.Web;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Common = DorriVo.Common;

namespace NORVITRO.ViewModels.JoinMeeting
{
    public class AddOrTransferCallToDeviceViewModel : RootViewModel
    {
        private static IEntityIdentification _entityIdentification =
            new EntityIdentification() { EntityName = nameof(AddOrTransferCallToDeviceViewModel) };
        private readonly IJoinMeetingModel _joinMeetingModel;
        private readonly IDialogService _dialogService;
        public BindableMeetingDto SelectedMeetingItem { get; set; }
        public string Link { get; set; }
        public string Pin { get; set; }
        public string MeetingID { get; set; }
        /// <summary>
        /// AddTransferCallMethod reads these flags in a fixed order, and only the first true one is
        /// acted on.
        /// </summary>
        public bool IsPersonalRoom { get; set; }
        public bool IsJoinMeeting { get; set; }
        public bool IsJoinMeetingViaCalendar { get; set; }
        public bool IsJoinActiveCall { get; set; }
        /// <summary>
        /// IsAudio and IsVideo go straight through as turn-off flags on the calendar path. They are
        /// negated for the personal-room and JoinCall requests and passed unchanged in the
        /// room-details request.
        /// </summary>
        public bool IsAudio { get; set; }
        public bool IsVideo { get; set; }

        public AddOrTransferCallToDeviceViewModel(IDialogService dialogService, IJoinMeetingModel joinMeetingModel) : base(dialogService)
        {
            _joinMeetingModel = joinMeetingModel;
            _dialogService = dialogService;
        }

        #region Command 
        /// <summary>
        /// Both commands share AddTransferCallMethod and differ only in the transferCall argument.
        /// Each read of these properties builds a new RelayCommand.
        /// </summary>
        public ICommand AddDeviceToCallCommand => new RelayCommand(async () => await AddTransferCallMethod());      
        public ICommand TransferCallToDeviceCommand => new RelayCommand(async () => await AddTransferCallMethod(true));      
        public ICommand BackCommand => new RelayCommand(() => BackMethod());
        #endregion

        /// <summary>
        /// Call this before the screen is in use so a meeting ending elsewhere can close it;
        /// UnregisterMessages removes the same handler.
        /// </summary>
        public void RegisterMessages()
        {
            MessengerInstance.Register<CallFinish>(this, MeetingEndedMessageReceived);
        }
        public void UnregisterMessages()
        {
            MessengerInstance.Unregister<CallFinish>(this, MeetingEndedMessageReceived);
        }

        #region Methods

        private async Task AddTransferCallMethod(bool transferCall = false)
        {
            try
            {
                // When offline the method stops here without recording any analytics event.
                if (!IsConnectedToInternet(true))
                {
                    return;
                }
                // The order active call, calendar, link, personal room decides which path runs
                // when several flags are set. With no flag set, the attempt is tracked as a
                // failure.
                if (IsJoinActiveCall)
                {
                    // For an active call the meeting item itself is the message. The two flags
                    // tell its receiver that the request came from this screen and whether to
                    // transfer.
                    SelectedMeetingItem.IsOnAddTransferScreen = true;
                    SelectedMeetingItem.TransferCall = transferCall;
                    Messenger.Default.Send(SelectedMeetingItem);
                    _joinMeetingModel.TrackGACallTransfer(true);
                    return;
                }
                if (IsJoinMeetingViaCalendar)
                {
                    JoinViaCalender(transferCall);
                    _joinMeetingModel.TrackGACallTransfer(true);
                    return;
                }
                if (IsJoinMeeting)
                {
                    // JoinMeeting catches and logs its own errors, so this path goes on to send
                    // HomeModel and track success after it returns.
                    await JoinMeeting(transferCall);
                    Messenger.Default.Send(new DorriVo.Entities.Ui.HomeModel());
                    _joinMeetingModel.TrackGACallTransfer(true);
                    return;
                }
                if (IsPersonalRoom)
                {
                    // The personal room starts a new meeting rather than joining one. Audio and
                    // video are the negations of IsAudio and IsVideo, so a set flag turns that
                    // stream off.
                    RequestNewMeeting requestNewMeeting = new RequestNewMeeting
                    {
                        personnelRoom = IsPersonalRoom,
                        video = !IsVideo,
                        audio = !IsAudio,
                        isOnAddTransferScreen = true,
                        transferCall = transferCall
                    };
                    await _joinMeetingModel.NewMeetingMethod(requestNewMeeting);
                    _joinMeetingModel.TrackGACallTransfer(true);
                    return;
                }
                _joinMeetingModel.TrackGACallTransfer(false);
            }
            catch (Exception exception)
            {
                // A failure in any path is logged and reported as a failed transfer.
                _joinMeetingModel.TrackGACallTransfer(false);
                Logger.Instance.Error(_entityIdentification,
                    exception, nameof(AddTransferCallMethod));
            }
        }
        private void BackMethod()
        {
            try
            {
                // PreparationRoomModel is sent first, then a StartMeeting rebuilt from the flags
                // and meeting item. The null-conditional reads let Back work without a selected
                // item, with isParticipant falling back to false.
                Messenger.Default.Send(new PreparationRoomModel(false, false));
                StartMeeting model = new StartMeeting();
                model.isJoinMeeting = IsJoinMeeting;
                model.joinMeetingviaCalendar = IsJoinMeetingViaCalendar;
                model.meetingName = SelectedMeetingItem?.Name;
                model.isParticipant = SelectedMeetingItem?.IsParticipant ?? false;
                model._id = SelectedMeetingItem?.Id;
                model.SelectedMeetingItem = SelectedMeetingItem;
                Messenger.Default.Send(model);
                _joinMeetingModel.TrackGACallTransfer(false, GAConstants.GA_LeftCallTransfer);
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification,
                    exception, nameof(BackMethod));
                _joinMeetingModel.TrackGACallTransfer(false);
            }
        }
        /// <summary>
        /// The calendar path only sends a message; the receiver of JoinMeetingCalendar performs the
        /// join.
        /// </summary>
        private void JoinViaCalender(bool transferCall = false)
        {
            JoinMeetingCalendar model = new JoinMeetingCalendar();
            model.Id = SelectedMeetingItem?.Id;
            model.IsTurnOffMicroPhone = IsAudio;
            model.IsTurnOffVideo = IsVideo;
            model.IsOnAddTransferScreen = true;
            model.TransferCall = transferCall;
            Messenger.Default.Send(model);
        }
        private async Task JoinMeeting(bool transferCall = false)
        {
            try
            {
                Logger.Instance.Info(_entityIdentification, "Join meeting initiated: " + Link);

                LoaderVisibility = true;
                string roomKey = string.Empty;
                Uri myUri = null;
                // extension is Link with spaces and hyphens removed, so 'abc-def 12' becomes
                // 'abcdef12'. It is taken before Link is rewritten below.
                string extension = Link;
                extension = extension.Replace(" ", "").Replace("-", "").Trim();
                // Encoded ampersands are restored before parsing, so 'a%26b' becomes 'a&b'. isUrl
                // is true only for an absolute http or https link.
                Link = Link.Replace("%26", "&");
                bool isUrl = Uri.TryCreate(Link, UriKind.Absolute, out myUri)
                                                                    && (myUri.Scheme == Uri.UriSchemeHttp
                                                                   || myUri.Scheme == Uri.UriSchemeHttps);

                string displayName = GlobalInstance.UserProfile?.FullName;
                RequestRoomDetails requestRoomDetails = new RequestRoomDetails
                {
                    link = Link,
                    displayName = displayName,
                    pin = Pin,
                    audio = IsAudio,
                    video = IsVideo,
                    isOnAddTransferScreen = true,
                    transferCall = transferCall
                };
                // JoinCall later reads the model's RoomDetailsResponse rather than this returned
                // value.
                JoinMeetingResponeDto joinMeetingResponeDto = await _joinMeetingModel.GetRoomDetails(requestRoomDetails);
                if (joinMeetingResponeDto.HasError)
                {
                    // The three error parts are joined together, and a dialog appears only if the
                    // result is non-empty. The join stops either way.
                    if (!string.IsNullOrEmpty(joinMeetingResponeDto.ErrorMessageText + joinMeetingResponeDto.ErrorMeetingID + joinMeetingResponeDto.ErrorPasswordID))
                    {
                        await _dialogService.ShowOkDialog(
                                joinMeetingResponeDto.ErrorMessageText + joinMeetingResponeDto.ErrorMeetingID + joinMeetingResponeDto.ErrorPasswordID,
                                Common.Properties.Resources.DorriVoTitle,
                                true);
                    }
                    return;
                }

                JoinCall(roomKey, isUrl, extension, transferCall);
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_JoinAMeeting, GAConstants.GA_JoinClicked, exception);
                CommonUtility.TrackError(exception);
            }
        }
        private void JoinCall(string roomKey, bool isUrl, string extension, bool transferCall = false)
        {
            // The join is queued on the UI dispatcher at Background priority, so JoinMeeting
            // returns before it runs and its try/catch never sees join errors. This lambda
            // therefore logs its own.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(async () =>
            {
                try
                {
                    string displayName = GlobalInstance.UserProfile?.FullName;
                    ScheduledMeetingParams scheduledMeetingParams = new ScheduledMeetingParams
                    {
                        Response = _joinMeetingModel.RoomDetailsResponse?.Data,
                        DisplayName = displayName?.Trim(),
                        Pin = _joinMeetingModel.RoomDetailsResponse?.Data?.roomDetails.roomPin ?? Pin,
                        RoomKey = roomKey,
                        Video = !IsVideo,
                        Audio = !IsAudio,
                        DorrivoId = isUrl && string.IsNullOrEmpty(extension) ? extension : null,
                        SourcePage = "Home",
                        TransferCall = transferCall
                    };
                    await _joinMeetingModel.JoinScheduledMeeting(scheduledMeetingParams);
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification,
                    exception, nameof(JoinCall));
                }
            }));
        }
        private void MeetingEndedMessageReceived(CallFinish model)
        {
            try
            {
                // Messages without a meeting id are ignored.
                if (model?.data == null || string.IsNullOrEmpty(model?.data.meetingId))
                {
                    return;
                }
                // When only a link is known, the id is read from the query string: for an absolute
                // URI only the part after '?' is parsed, otherwise the whole Link is. The result
                // stays in MeetingID for later messages.
                if (String.IsNullOrEmpty(MeetingID) && !String.IsNullOrEmpty(Link))
                {
                    Uri linkUri;
                    MeetingID = HttpUtility.ParseQueryString(Uri.TryCreate(Link, UriKind.Absolute, out linkUri) ? linkUri.Query.TrimStart('?') : Link).Get(Constants.MeetingId);
                }
                // A match on either the derived MeetingID or the selected item's MeetingId closes
                // the screen. The event is tracked whether or not it matched.
                if (MeetingID == model?.data.meetingId || SelectedMeetingItem?.MeetingId == model?.data.meetingId)
                {
                    _dialogService.ShowOkDialog(Common.Properties.Resources.MeetingEnded, Common.Properties.Resources.DorriVoTitle, true);
                    BackToHomeMethod();
                }
                _joinMeetingModel.TrackGACallTransfer(false, model.@event);
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification,
                    exception, nameof(MeetingEndedMessageReceived));
                _joinMeetingModel.TrackGACallTransfer(false);
            }
        }
        private void BackToHomeMethod()
        {
            // Builds a force-logout login request with an empty password, which
            // CreateLoginDTOModel turns into the message sent below.
            LoginDto loginDto = new LoginDto
            {
                UserName = GlobalInstance.UserProfile?.FullName,
                Password = string.Empty,
                ForceLogout = true,
                LoginFlow = false,
                RefreshRequired = false
            };

            var roomFlowModel = ServiceUtility.CreateLoginDTOModel(loginDto);
            // Invoke runs the send on the UI thread and blocks until it finishes, so receivers run
            // on the UI thread whatever thread raised CallFinish.
            App.Current.Dispatcher.Invoke(() =>
            {
                MessengerInstance.Send(roomFlowModel);
            });
        }

        #endregion

    }
}
