/*
 * Handles the client side of joining and starting meetings. It validates a typed meeting link or
 * ID and password, checks for webinar redirects, captcha and web-only media engines, fetches room
 * details, and turns server error codes into UI messages. A successful join builds a
 * ConferenceModel and call data and hands them to the UI through the MvvmLight messenger instead
 * of returning them. Several flows share instance state: RoomDetailsResponse from the last room
 * lookup, _isOnAddTransferScreen (set by each entry point, read by OpenTransferCall) and the
 * restricted-meeting flag. Because it also writes process-wide globals such as GlobalInstance,
 * DorriVoConstant and Sharelinkitem, the order of calls inside the join flows matters.
 * PrepareMeetingList separately maps dashboard meetings into bindable list items with time flags
 * and context menus.
 */
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Calling;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.RequestModels.Conference;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Login;
using DorriVo.Entities.Ui.Meetings;
using NORVITRO.ModelLayer.Interfaces;
using DorriVo.Services.SocketLayer;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Media.Imaging;
using CommonUtility = DorriVo.Common.CommonUtility;
using GAConstants = DorriVo.Constant.GAConstants;
using Logger = DorriVo.Common.Logger;

namespace NORVITRO.ModelLayer.Meetings
{
    /// <summary>
    /// JoinMeetingModel Class with the implementation of  Join meeting/ Join call methods
    /// </summary>
    public class JoinMeetingModel : BaseModel, IJoinMeetingModel
    {
        private readonly IScheduleService _scheduleService;
        private readonly IDialogService _dialogService;
        private readonly IConferenceService _conferenceService;
        private readonly ICallingService _callingService;
        private readonly IRoomConnectStatus _roomConnectStatus;
        private readonly IProfileService _profileService;
        /// <summary>
        /// Not readonly because ResetSocketConnection swaps in a new socket service when a
        /// ResetSocketConnectionModel message arrives; the error handlers that set presence always
        /// use whichever instance is current.
        /// </summary>
        private ISocketService _socketService;
        private readonly IHistoryService _historyService;
        private readonly IServiceUtility _serviceUtility;
        /// <summary>
        /// Copied from the request by each entry point (GetRoomDetails, NewMeetingMethod,
        /// JoinMeetingMethod, JoinOngoingCall) and read by OpenTransferCall, so the
        /// add/transfer-to-device prompt is not raised again while the user is already on that
        /// screen.
        /// </summary>
        private bool _isOnAddTransferScreen;
        private bool _isBlockedToRestrictedMeeting;

        // A BitmapImage, typed object so the model loads where WPF is absent (the tests under Mono).
        public object CaptchaImageSource { get; private set; }

        /// <summary>
        /// Result of the most recent room lookup in ProceedJoinMeeting.
        /// PexipMediaEngineCheck(RequestRoomDetails) and ProceedOngingCall read it later, so it
        /// must be populated by GetRoomDetails before either runs.
        /// </summary>
        public ServiceResult<UrlDecodeResponse> RoomDetailsResponse { get; private set; }

        /// <summary>
        /// Reset to false at the start of every ParseErrorCode call and set to true only by the
        /// handler for error code 469; the setter raises PropertyChanged so bound views update.
        /// </summary>
        public bool IsBlockedToRestrictedMeeting
        {
            get { return _isBlockedToRestrictedMeeting; }
            set
            {
                _isBlockedToRestrictedMeeting = value;
                RaisePropertyChanged(nameof(IsBlockedToRestrictedMeeting));
            }
        }

        /// <summary>
        /// Identifies this class in every Logger call made here.
        /// </summary>
        private readonly DorriVo.Common.IEntityIdentification _entityIdentification = new DorriVo.Common.EntityIdentification()
        { EntityName = "JoinMeetingModel" };

        /// <summary>
        /// Maps a server error code, as a string, to the UI action for it; InitializeParseErrors
        /// replaces this empty instance with the populated table during construction.
        /// </summary>
        private Dictionary<string, Action<RoomDetailsResponse>> _parseErrorHandler = new Dictionary<string, Action<RoomDetailsResponse>>();

        /// <summary>
        /// Contructor to initialize JoinMeetingModel
        /// </summary>
        public JoinMeetingModel()
        {
            // Registered before the services are resolved so a socket reset message can replace
            // _socketService for the whole lifetime of the model.
            Messenger.Default.Register<ResetSocketConnectionModel>(this, ResetSocketConnection);
            // Each service must already be registered in SimpleIoc before this constructor runs,
            // since all of them are resolved eagerly here.
            _scheduleService = SimpleIoc.Default.GetInstance<IScheduleService>();
            _dialogService = SimpleIoc.Default.GetInstance<IDialogService>();
            _conferenceService = SimpleIoc.Default.GetInstance<IConferenceService>();
            _callingService = SimpleIoc.Default.GetInstance<ICallingService>();
            _roomConnectStatus = SimpleIoc.Default.GetInstance<IRoomConnectStatus>();
            _profileService = SimpleIoc.Default.GetInstance<IProfileService>();
            _socketService = SimpleIoc.Default.GetInstance<ISocketService>();
            _historyService = SimpleIoc.Default.GetInstance<IHistoryService>();
            _serviceUtility = SimpleIoc.Default.GetInstance<IServiceUtility>();

            InitializeParseErrors();
        }

        /// <summary>
        /// This is to retrieve room details
        /// </summary>
        /// <param name="roomDetails"></param>
        public async Task<JoinMeetingResponeDto> GetRoomDetails(RequestRoomDetails roomDetails)
        {
            // Entry point for joining by typed link or meeting ID. It normalises the input,
            // validates it, checks for a webinar redirect and then runs the captcha and
            // room-details flow in ProceedJoinMeeting. The returned DTO starts with HasError true
            // and keeps it on every early return; only a room lookup that ParseErrorCode accepts
            // clears it.
            Logger.Instance.Info(_entityIdentification, "Join meeting initiated: " + roomDetails.link);
            var responseResult = new JoinMeetingResponeDto
            {
                HasError = true,
            };
            _isOnAddTransferScreen = roomDetails.isOnAddTransferScreen;
            try
            {
                // Trim link from UI to avoid empty leading char space
                var meetingId = roomDetails.link;
                // remove spaces and dashes for correct number validation
                meetingId = meetingId.Replace(" ", "").Replace("-", "").Trim();
                // Encoded ampersands are restored first so the query string parses into separate
                // parameters and the link checks below see the real separators.
                roomDetails.link = roomDetails.link.Replace("%26", "&");

                Uri.TryCreate(roomDetails.link, UriKind.Absolute, out Uri uriResult);
                var isUrl = IsUrl(roomDetails.link);
                // For an http/https link the meeting ID comes from the query parameter instead of
                // the stripped text; if the parameter is missing the ID is null and
                // IsRoomDetailsValid rejects it without setting any message.
                if (isUrl)
                {
                    var myUri = uriResult;
                    var myUriQuery = myUri.Query;
                    var hasMeetingId = HttpUtility.ParseQueryString(myUriQuery).Get(Constants.MeetingIdQueryName);
                    meetingId = hasMeetingId;
                }

                if (!IsRoomDetailsValid(roomDetails, meetingId, isUrl, ref responseResult))
                {
                    return responseResult;
                }

                roomDetails.isUrl = isUrl;
                // The validated ID is stored as the extension that ProceedJoinMeeting passes to
                // the room-details service.
                roomDetails.@extension = meetingId;

                // The isUrl variable is reused here to hold the webinar result; when true, the
                // browser has already been opened on the webinar page and no native join is
                // attempted.
                isUrl = await JoinIsWebinar(meetingId, roomDetails.pin, roomDetails.displayName);
                if (isUrl)
                {
                    responseResult.IsWebinar = true;
                    return responseResult;
                }

                if (!responseResult.ErrorMeetingIDVisible)
                {
                    responseResult = await ProceedJoinMeeting(roomDetails);
                }
            }
            catch (Exception ex)
            {
                // Any exception in the flow is logged and tracked, and the caller receives the DTO
                // in whatever state it had reached, still marked HasError unless
                // ProceedJoinMeeting completed.
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_JoinAMeeting, GAConstants.GA_JoinClicked, ex);
                CommonUtility.TrackError(ex);
            }
            return responseResult;
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure, so only the earliest
        /// problem's message is set on responseResult. Example: a plain ID with pin "abc" fails the
        /// password-complexity check (no upper case, no digit) and never reaches the length check.
        /// A null request or empty extension returns false with no message at all.
        /// </summary>
        private bool IsRoomDetailsValid(RequestRoomDetails roomDetails, string extension, bool isUrl, ref JoinMeetingResponeDto responseResult)
        {
            if (roomDetails == null || string.IsNullOrEmpty(extension))
            {
                return false;
            }
            // Computed for every input but consulted only for non-URL input in
            // LinkErrorMsgUrlOrNumber, where an ID containing anything other than ASCII letters
            // and digits is rejected.
            Regex pattern = new Regex("^[a-zA-Z0-9]+$");
            var isValidExtension = pattern.IsMatch(extension);
            if (!IsMeetingLinkOrIdEmpty(roomDetails.link, responseResult))
            {
                return false;
            }

            if (!ValidateDisplayName(roomDetails.displayName, responseResult))
            {
                return false;
            }

            if (!ValidateMeetingLink(roomDetails.link, isUrl, responseResult))
            {
                return false;
            }

            if (!ValidatExtension(extension, isUrl, responseResult))
            {
                return false;
            }

            if (!InValidPassword(isUrl, roomDetails.pin, responseResult))
            {
                return false;
            }

            return IsRoomDetailsPropertiesValid(roomDetails, isValidExtension, isUrl, ref responseResult);
        }

        /// <summary>
        /// Second half of the validation chain, again stopping at the first failure: pin length,
        /// special characters and extension format apply only to typed IDs; a link must carry a
        /// pin; and finally any empty pin is rejected with the pin-required message.
        /// </summary>
        private bool IsRoomDetailsPropertiesValid(RequestRoomDetails roomDetails, bool isValidExtension, bool isUrl, ref JoinMeetingResponeDto responseResult)
        {
            if (!InvalidPinLength(roomDetails.pin, isUrl, responseResult))
            {
                return false;
            }

            if (!SpcChrCheck(isUrl, roomDetails.pin, responseResult))
            {
                return false;
            }

            if (!LinkErrorMsgUrlOrNumber(isValidExtension, isUrl, responseResult))
            {
                return false;
            }

            if (!JoinMeetingInvalidLink(roomDetails.pin, isUrl, responseResult))
            {
                return false;
            }

            return IsPinEmpty(roomDetails.pin, responseResult);
        }

        /// <summary>
        /// Returns true when the pin is unacceptable, the opposite of what its name suggests. For
        /// links it always returns false, since link pins are not checked here. For a typed ID the
        /// pin must be non-blank, ASCII alphanumeric and contain at least one upper-case letter,
        /// one lower-case letter and one digit; "Abc12" passes, while "abc12" and "ABC12" fail.
        /// </summary>
        private bool ValidatePin(bool isUrl, string pin)
        {
            var isValidPin = true;
            if (!isUrl)
            {
                var pattern = new Regex("^[a-zA-Z0-9]+$");
                isValidPin = pattern.IsMatch(pin);
            }
            return !isUrl
                      && (string.IsNullOrWhiteSpace(pin)
                        || !isValidPin
                        || !pin.Any(char.IsUpper)
                        || !pin.Any(char.IsLower)
                        || !pin.Any(char.IsDigit));
        }

        /// <summary>
        /// Only absolute http or https URIs count as links; any other text, including other
        /// schemes, is treated as a meeting ID.
        /// </summary>
        private bool IsUrl(string link)
        {
            return Uri.TryCreate(link, UriKind.Absolute, out Uri uriResult)
                   && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
        }

        private async Task<JoinMeetingResponeDto> ProceedJoinMeeting(RequestRoomDetails roomDetails)
        {
            // A signed-in user's profile name takes priority; a guest's typed name is formatted
            // with the guest resource string and becomes the global display name used by the guest
            // login.
            DorriVoConstant.DisplayName = GlobalInstance?.UserProfile?.FullName ?? string.Format(Resources.StrGuest, roomDetails.displayName.Trim());
            // The captcha result decides the DTO returned on every path below; a failed captcha
            // stops the flow before any room lookup.
            var responseResult = await VerifyCapcha(roomDetails);
            if (responseResult.IsErrorVisible)
            {
                return responseResult;
            }

            // The last two arguments mark the request as coming from a signed-in user and pass the
            // transfer flag; the captcha id and text from this attempt go with it so the server
            // can check them.
            RoomDetailsResponse = await _conferenceService.GetRoomDetails(roomDetails.@extension, roomDetails.pin, null, GlobalInstance.CaptchaId, roomDetails.captureText, GlobalInstance.UserProfile != null, null, true, transferCall: roomDetails.transferCall);

            // Must follow the assignment above because the check reads RoomDetailsResponse; when
            // the room needs a web-supported media engine, a message is sent and the native join
            // stops with HasError still true.
            if (PexipMediaEngineCheck(roomDetails))
            {
                return responseResult;
            }

            _serviceUtility.TrackGAEvent(GlobalInstance.UserProfile != null ? GAConstants.GA_JoinAMeeting : GAConstants.GA_JoinGuest, GAConstants.GA_RoomDetailsFetched);

            // If the feature is on and the account already has other active devices, the transfer
            // prompt is shown and the join stops here.
            if (OpenTransferCall(roomDetails.@extension, RoomDetailsResponse.Data?.deviceIds))
            {
                return responseResult;
            }

            // Carries the request values that the error handlers (waiting room in particular) need
            // to resume the join later; ParseErrorCode fills in the waiting-room fields.
            var room = new RoomDetailsResponse
            {
                pin = roomDetails.pin,
                extension = roomDetails.@extension,
                displayName = roomDetails.displayName.Trim(),
                audio = roomDetails.audio,
                video = roomDetails.video,
                transferCall = roomDetails.transferCall
            };

            // An error handled by a registered handler gives hasError true with an empty message,
            // so ValidateDetails shows no inline error while HasError still blocks callers such as
            // JoinOngoingCall from continuing.
            var parseError = ParseErrorCode(RoomDetailsResponse, room, out var hasError);
            responseResult.HasError = hasError;
            responseResult = ValidateDetails(!string.IsNullOrEmpty(parseError), parseError, responseResult);
            responseResult.IsWaitingRoomEnabled = room.isWaitingEnabled;
            return responseResult;
        }

        /// <summary>
        /// Returns false and requests a popup when the link or ID is empty.
        /// </summary>
        private bool IsMeetingLinkOrIdEmpty(string link, JoinMeetingResponeDto response)
        {
            if (DorriVo.Common.CustomValidation.IsEmpty(link))
            {
                response.IsShowPopUp = true;
                response.MessageText = Resources.JoinMeetingInvalidLink;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows the inline error only when a message exists; otherwise the DTO is returned
        /// unchanged.
        /// </summary>
        private JoinMeetingResponeDto ValidateDetails(bool isError, string error, JoinMeetingResponeDto response)
        {
            if (isError)
            {
                response.IsErrorVisible = true;
                response.ErrorMessageText = error;
                return response;
            }

            return response;
        }

        private bool ValidateDisplayName(string displayName, JoinMeetingResponeDto response)
        {
            if (DorriVo.Common.CustomValidation.IsEmpty(displayName))
            {
                response.IsShowPopUp = true;
                response.MessageText = Resources.JoinMeetingEmptyName;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fails when the input is a link that lacks the pin query name and is not a
        /// shortener-plus-join link, or whenever the lowercased text contains the add-to marker,
        /// regardless of whether it is a link. Because &amp;&amp; binds tighter than ||, the add-to
        /// test stands on its own.
        /// </summary>
        private bool ValidateMeetingLink(string link, bool isUrl, JoinMeetingResponeDto response)
        {
            if (isUrl && !link.ToLower().Contains(Constants.PinQueryName) && (!link.ToLower().Contains(Constants.Shortener) || !link.ToLower().Contains(Constants.join)) || link.ToLower().Contains(Constants.Addtodorrivo))
            {
                response.ErrorMeetingIDVisible = true;
                response.ErrorMeetingID = Resources.JoinMeetingInvalidLink;
                Logger.Instance.Info(_entityIdentification, "Invalid Meeting link Please check again" + link);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only links are length-checked: an extension taken from a link must be at least 10
        /// characters, so "123456789" (9 characters) is rejected.
        /// </summary>
        private bool ValidatExtension(string extension, bool isUrl, JoinMeetingResponeDto response)
        {
            if (isUrl && (extension == null || extension.Length < 10))
            {
                response.ErrorMeetingIDVisible = true;
                response.ErrorMeetingID = Resources.JoinMeetingInvalidLink;
                Logger.Instance.Info(_entityIdentification, "Invalid extension please check again" + extension);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A link whose query had no pin is reported as an invalid link rather than as a missing
        /// password.
        /// </summary>
        private bool JoinMeetingInvalidLink(string pin, bool isUrl, JoinMeetingResponeDto response)
        {
            if (isUrl && string.IsNullOrWhiteSpace(pin))
            {
                response.ErrorMeetingIDVisible = true;
                response.ErrorMeetingID = Resources.JoinMeetingInvalidLink;
                Logger.Instance.Info(_entityIdentification, "Pin was empty hence invalid meeting link ");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Final check for any input; unlike the other checks it also sets HasError explicitly,
        /// alongside the pin-required message.
        /// </summary>
        private bool IsPinEmpty(string pin, JoinMeetingResponeDto response)
        {
            if (string.IsNullOrWhiteSpace(pin))
            {
                response.ErrorPasswordVisible = true;
                response.HasError = true;
                response.ErrorPasswordID = Resources.strJoinMeetingPinErrorMsg;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wraps ValidatePin, whose true result means the pin fails the complexity rules.
        /// </summary>
        private bool InValidPassword(bool isUrl, string pin, JoinMeetingResponeDto response)
        {
            if (ValidatePin(isUrl, pin))
            {
                response.ErrorPasswordVisible = true;
                response.ErrorPasswordID = Resources.strInValidPassword;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Minimum pin length of 5 for typed IDs only; links skip it.
        /// </summary>
        private bool InvalidPinLength(string pin, bool url, JoinMeetingResponeDto response)
        {
            if (pin.Length < 5 && !url)
            {
                response.ErrorPasswordVisible = true;
                response.ErrorPasswordID = Resources.InvalidPinLength;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rejects typed-ID pins containing anything that is not a letter or digit. The preceding
        /// ValidatePin regex already restricts to ASCII alphanumerics, so this rarely triggers on
        /// its own.
        /// </summary>
        private bool SpcChrCheck(bool isUrl, string pin, JoinMeetingResponeDto response)
        {
            if (!isUrl && !pin.ToCharArray().All(char.IsLetterOrDigit))
            {
                response.ErrorPasswordVisible = true;
                response.ErrorPasswordID = Resources.SpcChrCheckMsg;
                return false;
            }

            return true;
        }

        /// <summary>
        /// A typed ID that is not purely alphanumeric gets the "link or number" message.
        /// </summary>
        private bool LinkErrorMsgUrlOrNumber(bool isValidExtension, bool isUrl, JoinMeetingResponeDto response)
        {
            if (!isValidExtension && !isUrl)
            {
                response.ErrorMeetingIDVisible = true;
                response.ErrorMeetingID = Resources.strJoinMeetingLinkErrorMsgUrlOrNumber;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The captcha is checked only when one has been issued (global CaptchaText set) and the
        /// view reports it visible. On a failed verification a new captcha is requested (null text,
        /// refresh mode), the global id and text are replaced, the image is rebuilt and an error
        /// DTO is returned. If verification succeeds, or the refresh returns no data, the DTO comes
        /// back without a visible error and the join continues.
        /// </summary>
        private async Task<JoinMeetingResponeDto> VerifyCapcha(RequestRoomDetails roomDetails)
        {
            var responseResult = new JoinMeetingResponeDto
            {
                HasError = true,
            };
            if (!string.IsNullOrEmpty(GlobalInstance.CaptchaText) && roomDetails.isCaptchaVisible)
            {
                var captchaResult = await _conferenceService.CaptchaVerifyOrRefresh(GlobalInstance.CaptchaId, roomDetails.captureText, true);
                if (!captchaResult.Data.success)
                {
                    var serviceResult = await _conferenceService.CaptchaVerifyOrRefresh(GlobalInstance.CaptchaId, null, false);
                    if (serviceResult.Data != null)
                    {
                        DorriVo.Common.BaseGlobalVariables.Instance.CaptchaId = serviceResult.Data.captchaId;
                        DorriVo.Common.BaseGlobalVariables.Instance.CaptchaText = serviceResult.Data.captcha;
                        serviceResult.HasError = true;
                        serviceResult.Message = Resources.CaptchaError;
                        // Cleared first so the view never keeps the rejected image if decoding the
                        // new one fails.
                        CaptchaImageSource = null;
                        if (!string.IsNullOrWhiteSpace(GlobalInstance.CaptchaText))
                        {
                            ConvertBase64ToImage(GlobalInstance.CaptchaText);
                        }
                        responseResult.IsErrorVisible = true;
                        responseResult.ErrorMessageText = serviceResult.Message;
                        return responseResult;
                    }
                }
            }
            return responseResult;
        }

        //join a meeting
        public async Task<bool> JoinScheduledMeeting(ScheduledMeetingParams meetingParams)
        {
            try
            {
                // Joins a room whose details are already fetched: it derives mute states, builds
                // the ConferenceModel, logs a guest in if needed and then places the call. It
                // returns false only for missing room details or a failed guest login; the catch
                // path falls through to true.
                Logger.Instance.Info(_entityIdentification, "Join call flow started");
                if (meetingParams.Response == null || meetingParams.Response.roomDetails == null)
                {
                    Logger.Instance.Info(_entityIdentification, "JoinScheduledMeeting roomDetails is null");
                    return false;
                }
                var room = GetCallRoomDetailsModel(meetingParams.Response, meetingParams.CallDuration);
                // Stored globally before GetPostRoomDetailsModel and GetConferenceModel run, since
                // later call data reads global room state.
                DorriVo.Common.BaseGlobalVariables.Instance.DorrivoId = room.dorrivoId;

                GlobalInstance.CallerRoomDetails = GetPostRoomDetailsModel(meetingParams.Response);

                // The current user is treated as the caller (host) when the owner's user id equals
                // the signed-in profile id.
                var caller = meetingParams.Response.ownerDetails?.userId == GlobalInstance.UserProfile?._id;

                bool? muteCamera = null;
                bool? softMute = false;
                // Hard mute forces the microphone muted; otherwise the requested Audio value is
                // kept, and it may be null.
                var muteMicroPhone = IsMuteMicroPhone(meetingParams.Response, meetingParams.Audio);
                var forceMute = IsForceMute(meetingParams.Response);

                if (caller)
                {
                    // For the host, an explicit Video choice wins; otherwise the camera is muted
                    // when the room's hostVideo option is false. A missing hostVideo leaves it
                    // null, which GetConferenceModel turns into false.
                    muteCamera = meetingParams.Video ?? !meetingParams.Response.roomDetails.advancedOptions?.hostVideo;
                    softMute = IsSoftMute(meetingParams.Response, forceMute);
                }
                else
                {
                    // Participants are muted and soft-muted when participant audio is off and hard
                    // mute is not forced. Example: participantAudio false, no hard mute, Audio
                    // false gives muteMicroPhone true and softMute true. With hard mute on, the
                    // earlier forced value is kept.
                    muteMicroPhone = IsParticipantMuteMicroPhone(meetingParams.Response, forceMute, muteMicroPhone);
                    softMute = IsParticipantSoftMute(meetingParams.Response, forceMute, muteMicroPhone);
                    muteCamera = meetingParams.Video;
                }
                UpdateShareLink(meetingParams);
                DorriVoConstant.DisplayName = meetingParams.DisplayName;
                var conferenceParams = new ConferenceParams()
                {
                    Response = meetingParams.Response,
                    MuteMicroPhone = muteMicroPhone,
                    Caller = caller,
                    MuteCamera = muteCamera,
                    ShareScreen = meetingParams.ShareScreen,
                    SourcePage = meetingParams.SourcePage,
                    ForceMute = forceMute,
                    SoftMute = softMute,
                    RoomDetails = room,
                    EndTime = meetingParams.EndTime
                };
                // Must run before ProcessedJoinScheduledMeeting because it sets
                // GlobalInstance.RoomDetails, which the call socket message reads.
                var conferenceModel = GetConferenceModel(conferenceParams);

                // An explicitly passed id wins over the one in the room details.
                meetingParams.DorrivoId = GetDorriVoId(meetingParams);

                // Signed-in users skip this step; a failed guest login aborts before any call is
                // placed.
                if (!await GuestLogin(meetingParams.DorrivoId, room.roomid.ToString(), room.roomPin))
                {
                    return false;
                }

                await ProcessedJoinScheduledMeeting(meetingParams, conferenceModel);
            }
            catch (Exception ex)
            {
                GAEventStatus(GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_JoinAMeeting, GAConstants.GA_JoinClicked, ex);
                CommonUtility.TrackError(ex);
            }

            return true;
        }

        /// <summary>
        /// Builds the join call data from the global room details and the conference owner, places
        /// the call, attaches invited participants for signed-in users, and finally sends the
        /// ConferenceModel to the UI. Failures are logged and tracked, and no model is sent.
        /// </summary>
        public async Task ProcessedJoinScheduledMeeting(ScheduledMeetingParams meetingParams, ConferenceModel conferenceModel)
        {
            try
            {
                var call = new CallSocketMessage
                {
                    rmDetails = GlobalInstance.RoomDetails,
                    owner = conferenceModel.Owner,
                    dorrivoId = meetingParams.DorrivoId,
                    topic = meetingParams.Response.roomDetails.topic
                };
                var callData = PrepareJoinCallSocketMessage(call);
                // Set after PrepareJoinCallSocketMessage because that method builds a fresh
                // CallDataModel.
                callData.isClassroomMode = IsClassroomMode(meetingParams);
                conferenceModel.callData = callData;

                TrackJoinAMeeting();
                var res = await _callingService.JoinCall(callData, GAConstants.GA_Home, GAConstants.GA_JoinClicked, meetingParams.TransferCall);
                if (res != null && GlobalInstance.UserProfile != null)
                {
                    // The invited-participants lookup uses the history id from the join response
                    // and is skipped for guests.
                    var invitedParticipants = await _callingService.GetJoinInvitedParticipants(res.historyId);
                    conferenceModel.InvitedParticipants = invitedParticipants?.participants;
                }
                conferenceModel.roomConnectionStatusInfo = res?.roomConnectionStatusInfo;
                conferenceModel.StartTime = res?.startTime;
                conferenceModel.IsScheduledMeeting = meetingParams.IsScheduledMeeting;
                _serviceUtility.TrackGAScreenView(GAConstants.GA_InsideCall);
                // The ConferenceModel is sent only after all call fields are filled; the receiving
                // view starts the call from it.
                MessengerInstance.Send(conferenceModel);
            }
            catch (Exception ex)
            {
                GAEventStatus(GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_JoinAMeeting, GAConstants.GA_JoinClicked, ex);
                CommonUtility.TrackError(ex);
            }
        }

        private string GetDorriVoId(ScheduledMeetingParams meetingParams)
        {
            return meetingParams.DorrivoId ?? meetingParams.Response.roomDetails.dorrivoId;
        }

        private bool IsClassroomMode(ScheduledMeetingParams meetingParams)
        {
            return meetingParams.Response.roomDetails.advancedOptions?.isClassroomMode ?? false;
        }

        /// <summary>
        /// Returns true when participant audio is disabled and hard mute is off; otherwise it
        /// passes the incoming microphone state through.
        /// </summary>
        private bool? IsParticipantSoftMute(UrlDecodeResponse response, bool forceMute, bool? muteMicroPhone)
        {
            return !forceMute && response.roomDetails.advancedOptions?.participantAudio == false ? true : muteMicroPhone;
        }

        /// <summary>
        /// Same rule as IsParticipantSoftMute, applied to the participant's microphone state.
        /// </summary>
        private bool? IsParticipantMuteMicroPhone(UrlDecodeResponse response, bool forceMute, bool? muteMicroPhone)
        {
            return !forceMute && response.roomDetails.advancedOptions?.participantAudio == false ? true : muteMicroPhone;
        }

        /// <summary>
        /// A missing participantAudio option counts as allowed, so soft mute applies only when it
        /// is explicitly false and hard mute is off.
        /// </summary>
        private bool? IsSoftMute(UrlDecodeResponse response, bool forceMute)
        {
            return !forceMute && !(response.roomDetails.advancedOptions?.participantAudio ?? true);
        }

        /// <summary>
        /// Becomes GlobalInstance.CallerRoomDetails; owner fields are null when the response has no
        /// owner details.
        /// </summary>
        private PostRoomDetailsModel GetPostRoomDetailsModel(UrlDecodeResponse response)
        {
            var roomDetailsResponse = new PostRoomDetailsModel
            {
                data = new CallDataModel
                {
                    owner_id = response.ownerDetails?.userId,
                    room = response.roomDetails.room_key,
                    callurl = response.roomDetails.room_url,
                    extension = response.roomDetails.extension,
                    gateway_ip = response.roomDetails.gateway_ip,
                    owner_name = response.ownerDetails?.name,
                    agoraMaxParticipants = response.agoraMaxParticipants
                }
            };
            return roomDetailsResponse;
        }

        /// <summary>
        /// Prefers room_key and room_url and falls back to roomkey and roomurl when the first are
        /// null.
        /// </summary>
        private CallRoomDetailsModel GetCallRoomDetailsModel(UrlDecodeResponse response, string callDuration)
        {
            var roomDetails = new CallRoomDetailsModel()
            {
                roomid = response.roomDetails.roomID,
                roomkey = response.roomDetails.room_key ?? response.roomDetails.roomkey,
                roomurl = response.roomDetails.room_url ?? response.roomDetails.roomurl,
                extension = response.roomDetails.extension,
                gatewayip = response.roomDetails.gateway_ip,
                private_ip = response.roomDetails.private_ip,
                dial_in_no = response.roomDetails.dial_in_no,
                dorrivoId = response.roomDetails.dorrivoId,
                roomPin = response.roomDetails.roomPin,
                vpin = response.roomDetails.vpin,
                callDuration = callDuration,
                agoraRtmToken = response.agoraRtmToken,
                agoraToken = response.agoraToken,
                agoraUid = response.agoraUid,
                agoraScreenShareInfo = response.agoraScreenShareInfo,
                mediaEngine = response.roomDetails.mediaEngine,
                legacyConnect = response.roomDetails?.legacyConnect,
                agoraMaxParticipants = response.agoraMaxParticipants,
                forBetaTesting = response.forBetaTesting
            };
            return roomDetails;
        }

        /// <summary>
        /// Null-safe: missing room details or options mean no forced mute.
        /// </summary>
        private bool IsForceMute(UrlDecodeResponse response)
        {
            return response.roomDetails?.advancedOptions?.participantHardAudioMute == true;
        }

        /// <summary>
        /// Maps the join parameters into the model the call view consumes; null mute and soft-mute
        /// values become false. It also writes global state: Sharelinkitem.PIN gets the main-room
        /// PIN, GlobalInstance.RoomDetails gets the call room details, and DirectCall is cleared.
        /// </summary>
        private ConferenceModel GetConferenceModel(ConferenceParams conferenceParams)
        {
            var hostName = GetHostName(conferenceParams);
            var conferenceModel = new ConferenceModel
            {
                callData = null,
                Topic = conferenceParams.Response.roomDetails.topic,
                IsAudio = false,
                IsCaller = conferenceParams.Caller,
                MuteMicrophone = conferenceParams.MuteMicroPhone ?? false,
                MuteCamera = conferenceParams.MuteCamera ?? false,
                ShareScreen = conferenceParams.ShareScreen,
                HostName = hostName,
                SourcePage = conferenceParams.SourcePage,
                ForceMute = conferenceParams.ForceMute,
                SoftMute = conferenceParams.SoftMute ?? false,
                EndTime = conferenceParams.EndTime,
                IsCoHost = conferenceParams.Response.ownerDetails?.isHostRight ?? false,
                IsRestrictedMeeting = conferenceParams.Response.roomDetails.advancedOptions?.isRestrictedMeeting ?? false,
                MainRoomDorriVoID = conferenceParams.Response.roomDetails.mainRoomDorrivoId,
                MainRoomLegacyConnect = conferenceParams.Response.roomDetails.mainRoomLegacyConnect,
                MainRoomPIN = GetMainRoomPIN(conferenceParams.Response.roomDetails),
                HostTransferVisible = GlobalInstance.AppConfig?.isCoHostFeatureEnabled ?? false
            };
            Sharelinkitem.PIN = conferenceModel.MainRoomPIN;
            GlobalInstance.RoomDetails = conferenceParams.RoomDetails;
            GlobalInstance.DirectCall = false;

            // In a breakout room the room id and name come from the breakout details, and
            // IsUserInBreakout needs a non-empty breakout id.
            if (conferenceParams.Response.breakoutDetail != null)
            {
                conferenceModel.ParticipantsRoomName = conferenceParams.Response.breakoutDetail?.name;
                conferenceModel.IsUserInBreakout = !string.IsNullOrEmpty(conferenceParams.Response.breakoutDetail?._id);
                conferenceModel.RoomId = conferenceParams.Response.breakoutDetail?._id;
            }

            var owner = new UserProfileResponseNodeModel()
            {
                name = conferenceParams.Response.ownerDetails?.name,
                email = conferenceParams.Response.ownerDetails?.email,
                phoneNo = conferenceParams.Response.ownerDetails?.phoneNo,
                tenantId = conferenceParams.Response.ownerDetails?.tenantId,
                _id = conferenceParams.Response.ownerDetails?.userId
            };

            conferenceModel.GeneralStreamingOptions = FetchStreamingOptions(conferenceParams.Response?.roomDetails?.ytlivestreamByDorrivoId, conferenceParams.Response?.roomDetails?.fblivestreamByDorrivoId, conferenceParams.Response?.roomDetails?.customlivestreamByDorrivoId);

            conferenceModel.Owner = owner;
            conferenceModel.IsClassroomMode = conferenceParams.Response.roomDetails.advancedOptions?.isClassroomMode ?? false;
            conferenceModel.IsSpeaker = GetParticipantMode(conferenceParams.Response);

            return conferenceModel;
        }

        /// <summary>
        /// The host name shown is the owner's name for participants and the user's own profile name
        /// for the caller.
        /// </summary>
        private string GetHostName(ConferenceParams conferenceParams)
        {
            return !conferenceParams.Caller
                ? conferenceParams.Response.ownerDetails?.FullName
                : GlobalInstance.UserProfile?.FullName;
        }

        /// <summary>
        /// Falls back to the room's own PIN when no main-room PIN is present, so breakout joins
        /// share the main room's PIN when one exists.
        /// </summary>
        private string GetMainRoomPIN(CallRoomDetails2 roomDetails)
        {
            return string.IsNullOrEmpty(roomDetails.mainRoomPIN) ? roomDetails.roomPin : roomDetails.mainRoomPIN;
        }

        /// <summary>
        /// The ?? binds before ?:, so a missing hard-mute option counts as false and the requested
        /// state is returned.
        /// </summary>
        private bool? IsMuteMicroPhone(UrlDecodeResponse response, bool? muteMicroPhone)
        {
            return response.roomDetails.advancedOptions?.participantHardAudioMute ?? false ? true : muteMicroPhone;
        }

        /// <summary>
        /// With an existing share link and a new pin, the old pin value found under the pin query
        /// name is replaced everywhere it occurs in the link. With no share link, one is built from
        /// the API base address with "/api/" removed, the space-free id and the pin. If the pin is
        /// missing and a link exists, the link is left unchanged.
        /// </summary>
        private void UpdateShareLink(ScheduledMeetingParams meetingParams)
        {
            if (!string.IsNullOrEmpty(DorriVoConstant.ShareLink) && !string.IsNullOrEmpty(meetingParams.Pin))
            {
                var pin = HttpUtility.ParseQueryString(DorriVoConstant.ShareLink).Get(Constants.PinQueryName);
                DorriVoConstant.ShareLink = !string.IsNullOrEmpty(pin) ? DorriVoConstant.ShareLink.Replace(pin, meetingParams.Pin) : DorriVoConstant.ShareLink;
            }
            else if (string.IsNullOrEmpty(DorriVoConstant.ShareLink))
            {
                if (!string.IsNullOrEmpty(meetingParams?.DorrivoId) && !string.IsNullOrEmpty(meetingParams?.Pin))
                {
                    DorriVoConstant.ShareLink = string.Format("{0}/shortener?meetingId={1}&pwd={2}", DorriVo.Common.AppConfigSettings.ApiAddress.Replace("/api/", string.Empty), meetingParams.DorrivoId.Replace(" ", ""), meetingParams.Pin);
                }
            }
        }

        /// <summary>
        /// Breakout participants are always speakers. Otherwise the user is a speaker only while
        /// the speaker count is below the configured maximum: with a maximum of 5, a count of 4
        /// gives true and 5 gives false.
        /// </summary>
        private bool GetParticipantMode(UrlDecodeResponse response)
        {
            if (response.breakoutDetail != null)
            {
                return true;
            }
            Logger.Instance.Info(_entityIdentification, $"SpeakerCount {response.speakerCount} , MaxParticipants {GlobalInstance.GetMaxParticipants()}");
            return response.speakerCount < GlobalInstance.GetMaxParticipants();
        }

        /// <summary>
        /// Null streams yield settings with Streaming and Enabled false and empty URLs and keys.
        /// </summary>
        public StreamingOptionsModel FetchStreamingOptions(PortalStream ytStream, PortalStream fblStream, PortalStream customStream = null)
        {
            var streamingOptions = new StreamingOptionsModel
            {
                YoutubeSettings = PrepareStreamModel(ytStream),
                FacebookSettings = PrepareStreamModel(fblStream),
                CustomSettings = PrepareStreamModel(customStream)
            };
            return streamingOptions;
        }

        /// <summary>
        /// Starts a new meeting in the user's own or a generated room. It fetches room details,
        /// diverts to the web media engine or device transfer when needed, reads advanced mute
        /// options for a personal room, joins the call and sends the ConferenceModel through
        /// JoinPersonnelRoom. Any failure shows a general error dialog.
        /// </summary>
        public async Task NewMeetingMethod(RequestNewMeeting meeting)
        {
            try
            {
                TrackStartMeeting(meeting.sourcePage);
                var startTime = DateTime.Now;
                var room = await _conferenceService.GetCallRoomDetails(meeting.personnelRoom);
                if (PexipMediaEngineCheck(room.Data, meeting))
                {
                    return;
                }

                await _serviceUtility.ParseResult(room, _dialogService, false);
                _isOnAddTransferScreen = meeting.isOnAddTransferScreen;
                if (OpenTransferCall(room.Data?.dorrivoId, room.Data?.deviceIds))
                {
                    return;
                }
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_RoomDetailsFetched);
                // The request's audio and video flags are used directly as mute states here; the
                // web-engine check sends their negations as the device on/off states.
                var muteMicroPhone = meeting?.audio == true;
                var muteCamera = meeting?.video == true;
                var muteOnjoin = false;
                var isParticipantSoftMute = false;
                // Cleared because an instant meeting is not tied to a scheduled meeting id.
                GlobalInstance.ScheduledMeetingId = null;

                if (meeting.personnelRoom)
                {
                    var serviceResult = await _profileService.GetAdvancedMeetingOptions();
                    var response = await _serviceUtility.ParseResult(serviceResult, _dialogService, false);
                    // Only a personal room reads the account's advanced options; for other rooms
                    // both hard and soft mute stay false.
                    muteOnjoin = response?.participantHardAudioMute ?? false;
                    isParticipantSoftMute = response?.participantAudio == false;
                }

                GlobalInstance.DirectCall = false;
                // Reads GlobalInstance.RoomDetails for the room fields; JoinPersonnelRoom checks
                // the same global and sends nothing when it is null.
                var call = new CallSocketMessage
                {
                    rmDetails = GlobalInstance.RoomDetails,
                    owner = GlobalInstance.UserProfile,
                    dorrivoId = room.Data?.dorrivoId
                };
                var callData = PrepareJoinCallSocketMessage(call);

                DirectCallResponseModel joineeDetails = null;
                if (callData != null)
                {
                    _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_ReadyForCall);
                    joineeDetails = await _callingService.JoinCall(callData, GAConstants.GA_StartMeeting, GAConstants.GA_NewMeetingStarted, meeting.transferCall);
                }
                var conferenceParams = new JoinPersonnelRoomModel
                {
                    MicroPhoneMute = muteMicroPhone,
                    MicroCamera = muteCamera,
                    SourcePage = meeting.sourcePage,
                    SoftMute = isParticipantSoftMute,
                    HardMute = muteOnjoin,
                    IsPMI = meeting.personnelRoom
                };
                JoinPersonnelRoom(conferenceParams, callData, joineeDetails?.roomConnectionStatusInfo);
                TrackStartMeeting(meeting.sourcePage);
                _serviceUtility.TrackGATiming(GAConstants.GA_StartMeeting, GAConstants.GA_NewMeetingStarted, DateTime.Now - startTime);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, GAConstants.GA_NewMeetingStarted, ex);
                CommonUtility.TrackError(ex);
                await _dialogService.ShowOkDialog(Resources.GeneralErrorMsg, Resources.GeneralErrorMessage);
            }
        }

        private void TrackStartMeeting(string sourcePage)
        {
            if (sourcePage == "Home")
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_StartMeeting, GAConstants.GA_NewMeetingStarted);
            }
        }

        /// <summary>
        /// Joins a meeting picked from the meeting list. On the add/transfer screen the audio and
        /// video flags are inverted before use, so they are read as mute states downstream. Nothing
        /// happens if the meeting details cannot be fetched.
        /// </summary>
        public async Task JoinMeetingMethod(RequestNewJoinMeeting requestNewJoinMeeting)
        {
            try
            {
                _isOnAddTransferScreen = requestNewJoinMeeting.isOnAddTransferScreen;
                if (requestNewJoinMeeting.isOnAddTransferScreen)
                {
                    requestNewJoinMeeting.audio = !requestNewJoinMeeting.audio;
                    requestNewJoinMeeting.video = !requestNewJoinMeeting.video;
                }
                var result = await _scheduleService.GetMeetingDetails(requestNewJoinMeeting.selectedMeetingItem?.Id);
                if (result != null)
                {
                    GlobalInstance.MeetingId = requestNewJoinMeeting.selectedMeetingItem?.Id;
                    GlobalInstance.DorrivoId = result.dorrivoId;
                    await JoinMeeting(result, requestNewJoinMeeting);
                }

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, GAConstants.GA_StartMeeting, ex);
            }
        }

        /// <summary>
        /// Expects a string of the form "prefix,base64data" and decodes only the part after the
        /// first comma into a WPF BitmapImage. Any failure, such as a missing comma or invalid
        /// base64, is logged and leaves CaptchaImageSource null.
        /// </summary>
        public void ConvertBase64ToImage(string captchaString)
        {
            try
            {
                CaptchaImageSource = null;
                string[] parts = captchaString.Split(',');
                if (parts.Length > 0)
                {
                    byte[] byteCode = Convert.FromBase64String(parts[1]);
                    var image = new BitmapImage();
                    var mem = new MemoryStream(byteCode);

                    image.BeginInit();
                    image.StreamSource = mem;
                    image.EndInit();
                    CaptchaImageSource = image;
                }
            }
            catch (Exception ex)
            {
                CaptchaImageSource = null;
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "ConvertBase64ToImage", ex);
            }
        }

        /// <summary>
        /// Returns an empty ServiceResult rather than null when the history lookup throws.
        /// </summary>
        public async Task<ServiceResult<CallHistoryDetails>> CheckOngoingCall(BindableMeetingDto selectedMeetingItem)
        {

            var result = new ServiceResult<CallHistoryDetails>();
            try
            {
                result = await _historyService.GetHistoryRoomDetails(selectedMeetingItem?.Id);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "JoinOngoingCall", ex);
                CommonUtility.TrackError(ex);
            }

            return result;
        }

        /// <summary>
        /// Rejoins an ongoing call from history. A history entry with a room PIN is run through the
        /// full GetRoomDetails validation and room lookup, with the dorrivo id as the link. Only
        /// when that clears HasError does ProceedOngingCall join with the freshly stored
        /// RoomDetailsResponse. An entry with data but no PIN is reported as an ended meeting.
        /// </summary>
        public async Task<JoinMeetingResponeDto> JoinOngoingCall(JoinOngoingCall joinOngoing)
        {
            var responseResult = new JoinMeetingResponeDto
            {
                HasError = true,
            };
            try
            {
                _isOnAddTransferScreen = joinOngoing.isOnAddTransferScreen;
                var respone = await _historyService.GetHistoryRoomDetails(joinOngoing.selectedMeetingItem?.Id);
                await _serviceUtility.ParseResult(respone, _dialogService, false);
                if (respone.Data != null && !string.IsNullOrEmpty(respone.Data.roomPIN))
                {
                    var roomDetails = new RequestRoomDetails
                    {
                        link = respone.Data?.dorrivoId,
                        displayName = GlobalInstance.UserProfile?.FullName,
                        pin = respone.Data?.roomPIN,
                        audio = joinOngoing.isAudio,
                        video = joinOngoing.isVideo,
                        isOnAddTransferScreen = joinOngoing.isOnAddTransferScreen,
                        transferCall = joinOngoing.transferCall
                    };
                    responseResult = await GetRoomDetails(roomDetails);
                    if (!responseResult.HasError)
                    {
                        await ProceedOngingCall(joinOngoing);
                    }
                }
                ShowMeetingEndError(respone, ref responseResult);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "JoinOngoingCall", ex);
                CommonUtility.TrackError(ex);
            }
            return responseResult;
        }

        /// <summary>
        /// For the listed source pages the audio and video flags are inverted, turning the view's
        /// on/off states into the mute states JoinScheduledMeeting expects. The room data comes
        /// from RoomDetailsResponse, so GetRoomDetails must have run just before.
        /// </summary>
        private async Task ProceedOngingCall(JoinOngoingCall joinOngoing)
        {
            var responseResult = new JoinMeetingResponeDto
            {
                HasError = true,
            };
            if (joinOngoing.source == "JoinMeeting" || joinOngoing.source == "Home" || joinOngoing.source == "Recents" || joinOngoing.source == "Contacts")
            {
                joinOngoing.isVideo = !joinOngoing.isVideo;
                joinOngoing.isAudio = !joinOngoing.isAudio;
            }
            var conferenceParams = new ScheduledMeetingParams
            {
                Response = RoomDetailsResponse?.Data,
                DisplayName = GlobalInstance.UserProfile?.FullName,
                Pin = RoomDetailsResponse?.Data?.roomDetails.roomPin,
                DorrivoId = RoomDetailsResponse?.Data?.roomDetails.dorrivoId,
                Video = joinOngoing.isVideo,
                Audio = joinOngoing.isAudio,
                SourcePage = "Home",
                TransferCall = joinOngoing.transferCall,
                IsScheduledMeeting = false
            };
            var status = await JoinScheduledMeeting(conferenceParams);
            if (!status)
            {
                responseResult.IsShowPopUp = true;
                responseResult.MessageText = Resources.GeneralErrorMsg;
            }
        }



        /// <summary>
        /// Only a present history entry with an empty PIN triggers the meeting-ended popup; a
        /// missing entry sets nothing here.
        /// </summary>
        private void ShowMeetingEndError(ServiceResult<CallHistoryDetails> respone, ref JoinMeetingResponeDto responseResult)
        {
            if (respone.Data != null && string.IsNullOrEmpty(respone.Data.roomPIN))
            {
                responseResult.IsShowPopUp = true;
                responseResult.MessageText = Resources.Str_MeetingEnded;
            }
        }

        /// <summary>
        /// Converts dashboard meetings into list items. A null list gives an empty collection. When
        /// isPastMeeting is requested, entries whose IsPastMeeting helper returns false are
        /// skipped. Each item's flags and time fields are derived from the meeting and the current
        /// user, and its context menu is filled last because the menu depends on those flags.
        /// </summary>
        public ObservableCollection<BindableMeetingDto> PrepareMeetingList(List<DashboardMeeting> meetingsList, bool isFromHome = true, bool isPastMeeting = false)
        {
            var meetings = new ObservableCollection<BindableMeetingDto>();
            if (meetingsList == null)
                return meetings;

            foreach (var meeting in meetingsList)
            {
                var pastMeeting = IsPastMeeting(meeting);
                if (isPastMeeting && !pastMeeting)
                {
                    continue;
                }
                var meet = new BindableMeetingDto
                {
                    ParticipantsDetails = new List<ParticipantDto>(),
                    Id = meeting._id,
                    Name = GetMeetingName(meeting),
                    HostEmail = GetHostEmail(meeting),
                    HostName = GetHostName(meeting)
                };

                var IsHost = this.IsHost(meeting);
                meet.IsHost = IsHost;
                meet.IsShowDelete = IsHost;
                meet.IsParticipant = !IsHost;
                meet.IsPersonalMeeting = false;
                meet.IsShowEdit = IsHost;
                meet.IsRepeatMeeting = IsRepeateMeeting(meeting);

                if (meet.IsRepeatMeeting)
                {
                    meet.IsShowEdit = GetShowEdit(IsHost);
                }

                meet.IsWebinar = IsWebinar(meeting);
                var IsScheduled = meeting.type != "call";
                meet.IsScheduled = IsScheduled;
                meet.IsHostDetailsVisible = IsHostDetailsVisible(meet);
                // Stored as the negation of the helper's result, so an item whose end time is
                // still ahead gets IsPastMeeting false.
                meet.IsPastMeeting = !pastMeeting;
                meet.IsOngoingCall = meeting.isActive;
                meet.IsButtonTextJoin = IsButtonTextJoin(meet, meeting);
                meet.IsMoreOptionsVisible = IsScheduled;
                meet.UserId = meeting.userId;
                meet.GroupId = meeting.groupId;
                meet.IsRestrictedMeeting = meeting.isRestrictedMeeting;
                meet.IsCustomWebinar = IsCustomWebinar(meeting);
                meet.IsRecorded = meeting.isRecorded;
                meet.StartDateTime = meeting.startTime;
                meet.HistoryIds = meeting.historyIds;
                // Must run before TimeRemaining is copied, because MeetingTime is only filled by
                // SetOngoingFlagsToMeetingItem for meetings that start within 15 minutes or are
                // already running.
                SetTimeForMeetingItem(meeting, meet);
                meet.TimeRemaining = meet.MeetingTime;
                meet.IsRemainingTimeVisible = IsRemainingTimeVisible(meet, meeting);
                meet.Description = meeting.description;
                // Ids containing "sm-" mark scheduled-meeting entries.
                meet.IsScheduledMeeting = meeting._id.Contains("sm-");

                UpcomingMeetingPanelList(meet);
                meetings.Add(meet);
            }
            return meetings;
        }

        /// <summary>
        /// Menu entries are appended in display order. For regular meetings: share (unless
        /// restricted), edit, view details (always), cancel and decline, each gated by its flag.
        /// Webinars get their own set instead.
        /// </summary>
        private void UpcomingMeetingPanelList(BindableMeetingDto meet)
        {

            if (!meet.IsWebinar)
            {
                if (!meet.IsRestrictedMeeting)
                {
                    meet.ContextMenuCollection.Add(new ContextMenuData { Label = Resources.strShareInvitation, Name = Constants.ShareInvitation });
                }

                if (meet.IsShowEdit)
                {
                    meet.ContextMenuCollection.Add(new ContextMenuData { Label = Resources.strEditMeeting, Name = Constants.EditMeeting });
                }

                meet.ContextMenuCollection.Add(new ContextMenuData { Label = Resources.StrViewmeetingdetails, Name = Constants.ViewMeetingDetails });
                if (meet.IsShowDelete)
                {
                    meet.ContextMenuCollection.Add(new ContextMenuData { Label = Resources.CancelMeeting, Name = Constants.DeleteMeeting });
                }

                if (GetShowDeclineButton(meet))
                {
                    meet.ContextMenuCollection.Add(new ContextMenuData { Label = Resources.DeclineMeeting, Name = Constants.DeclineMeeting });
                }

            }

            if (meet.IsWebinar)
            {
                ContextMenuWebinarOptions(meet);
            }

        }
        /// <summary>
        /// Custom-portal webinars get no invite-copy or edit entries, only the cancel entry when
        /// the user may delete.
        /// </summary>
        private static void ContextMenuWebinarOptions(BindableMeetingDto meet)
        {

            if (!meet.IsCustomWebinar)
            {
                meet.ContextMenuCollection.Add(new ContextMenuData { Label = Resources.strCopyPanelistInvite, Name = Constants.CopySpeakerInvite });
                meet.ContextMenuCollection.Add(new ContextMenuData { Label = Resources.StrCopyAttendee, Name = Constants.CopyAttendeeInvite });
                if (meet.IsShowEdit)
                {
                    meet.ContextMenuCollection.Add(new ContextMenuData { Label = Resources.EditwebinarText, Name = Constants.EditEvent });
                }
            }

            if (meet.IsShowDelete)
            {
                meet.ContextMenuCollection.Add(new ContextMenuData { Label = Resources.CancelWebinarHeader, Name = Constants.CancelEvent });
            }

        }
        /// <summary>
        /// Decline is offered only to non-hosts, only when the app config enables it, and only for
        /// items not flagged as past.
        /// </summary>
        private bool GetShowDeclineButton(BindableMeetingDto selectedMeetingItem)
        {
            if (!selectedMeetingItem.IsHost)
            {
                if (DorriVo.Common.BaseGlobalVariables.Instance.AppConfig?.isDeclineMeetingEnable ?? false)
                {
                    return !selectedMeetingItem.IsPastMeeting;
                }
            }
            return false;
        }

        private bool IsCustomWebinar(DashboardMeeting meeting)
        {
            return meeting.webinar?.webinarPortal?.enabled ?? false;
        }

        private bool IsWebinar(DashboardMeeting meeting)
        {
            return meeting.webinar != null && meeting.webinar.enabled;
        }

        private bool IsHostDetailsVisible(BindableMeetingDto meet)
        {
            return meet.IsScheduled && meet.IsParticipant;
        }

        private bool IsRepeateMeeting(DashboardMeeting meeting)
        {
            return meeting.repeatOptions != null && meeting.repeatOptions.repeat != Constants.none;
        }

        /// <summary>
        /// The user counts as host when they match either the host record or the creating user id.
        /// </summary>
        private bool IsHost(DashboardMeeting meeting)
        {
            return meeting.host?._id == GlobalInstance.UserProfile?._id || meeting.userId == GlobalInstance.UserProfile?._id;
        }

        /// <summary>
        /// For a meeting that is not running the join label follows participant status; for an
        /// ongoing call it shows join unless the current user started the call.
        /// </summary>
        private bool IsButtonTextJoin(BindableMeetingDto meet, DashboardMeeting meeting)
        {
            return !meet.IsOngoingCall ?
                meet.IsParticipant :
                !string.Equals(meeting.userId, GlobalInstance.UserProfile?._id);
        }

        /// <summary>
        /// Recurring meetings are editable by the host only when recurring edit is enabled in
        /// config or the global login flag is set.
        /// </summary>
        private bool GetShowEdit(bool isHost)
        {
            return ((DorriVo.Common.BaseGlobalVariables.Instance.AppConfig?.isEditRecurringEnabled ?? false) || DorriVo.Common.BaseGlobalVariables.Instance.NORVITROLogin) && isHost;
        }

        /// <summary>
        /// Returns true while the end time is still ahead. After the end it returns false, except
        /// for a call whose start and end clock times match, which returns its isActive flag so a
        /// still-running instant call stays listed.
        /// </summary>
        private bool IsPastMeeting(DashboardMeeting meeting)
        {

            if (meeting.endTime.ToLocalTime() <= DateTime.Now)
            {
                if (meeting.type == "call")
                {
                    if (meeting.startTime.ToLongTimeString() == meeting.endTime.ToLongTimeString())
                    {
                        return meeting.isActive;
                    }
                }
                return false;
            }
            return true;

        }

        private bool IsRemainingTimeVisible(BindableMeetingDto meet, DashboardMeeting meeting)
        {
            return !string.IsNullOrEmpty(meet.TimeRemaining) && meeting.endTime.ToLocalTime() > DateTime.Now && meeting.type != "call";
        }

        /// <summary>
        /// Without a host record, the first comma-separated part of the title is used as the host
        /// name.
        /// </summary>
        private string GetHostName(DashboardMeeting meeting)
        {
            return meeting.host != null ? $"{meeting.host?.name} {meeting.host?.lname}" : meeting.title.Split(',')?.FirstOrDefault();
        }

        /// <summary>
        /// Fills the display times in the local culture's short format and the start-button, today
        /// and tomorrow flags. The time from now until the start is then used to mark imminent or
        /// running meetings.
        /// </summary>
        public void SetTimeForMeetingItem(DashboardMeeting meeting, BindableMeetingDto meet)
        {
            var dtStartTime = meeting.startTime.ToLocalTime();
            var dtEndTime = meeting.endTime.ToLocalTime();
            meet.AddtoCalendarVisible = meeting.type != "call";
            meet.Time = $"{CommonUtility.GetCultureShortTimeFormat(dtStartTime)} - {CommonUtility.GetCultureShortTimeFormat(dtEndTime)}";
            meet.StartTime = CommonUtility.GetCultureShortTimeFormat(dtStartTime);
            meet.EndTime = string.Format(Resources.StrtoTime, CommonUtility.GetCultureShortTimeFormat(dtEndTime));
            var diffResult = dtStartTime.Subtract(DateTime.Now.ToLocalTime());
            // The start button stays visible until the end time passes, and after that only while
            // the call is ongoing.
            meet.IsStartButtonVisible = dtEndTime >= DateTime.Now.ToLocalTime() || meet.IsOngoingCall;
            if (dtStartTime.Date == DateTime.Now.Date)
            {
                meet.TodayMeeting = true;
            }
            if (dtStartTime.Date == DateTime.Now.Date.AddDays(1))
            {
                meet.TomorrowMeeting = true;
            }
            SetOngoingFlagsToMeetingItem(diffResult, meet);
        }

        /// <summary>
        /// Calls with several names in the title show the first name plus the rest as a count:
        /// "A,B,C" becomes "A +2". Other meeting types use the topic.
        /// </summary>
        private string GetMeetingName(DashboardMeeting meeting)
        {
            var result = string.Empty;
            if (meeting.title != null && meeting.type == "call")
            {
                result = meeting.title.Contains(",") ?
                    $"{meeting.title?.Split(',')?.FirstOrDefault()} +{ meeting.title?.Split(',')?.Count() - 1}" : meeting.title;
            }
            else
            {
                result = meeting.topic;
            }
            return result;
        }

        /// <summary>
        /// Applies when the start is less than 15 minutes away or already passed within the same
        /// day. Example: a start 10 minutes ahead gives Days 0, Hours 0, Minutes 10 and counts as
        /// ongoing. A start 5 minutes ago gives Minutes -5, which also hides add-to-calendar. A
        /// start 2 hours ago gives Hours -2, so it counts as ongoing but the calendar flag is left
        /// as it was.
        /// </summary>
        private void SetOngoingFlagsToMeetingItem(TimeSpan diffResult, BindableMeetingDto meet)
        {
            if (diffResult.Days == 0 && diffResult.Hours <= 0 && diffResult.Minutes < 15)
            {
                meet.OnGoingMeeting = true;
                meet.MeetingTime = CommonUtility.GetMeetingTime(diffResult);
                if (diffResult.Hours == 0 && diffResult.Minutes < 0)
                {
                    meet.AddtoCalendarVisible = false;
                }
            }
        }

        /// <summary>
        /// Builds the socket payload for joining: the current user as the only user entry, room
        /// fields from call.rmDetails, owner fields from call.owner, and token and ids from
        /// globals. As side effects it records the owner tenant id globally and appends any manual
        /// IPs to the active-names list.
        /// </summary>
        public CallDataModel PrepareJoinCallSocketMessage(CallSocketMessage call)
        {
            // The active-names list is created on first use so the AddRange below never runs on
            // null.
            DorriVoConstant.UserActiveNamelst = DorriVoConstant.UserActiveNamelst ?? new List<string>();
            var callData = new CallDataModel
            {
                users = new List<CallUser>()
            };
            callData = AddCurrentUserToCallList(callData);
            callData.callurl = call.rmDetails?.roomurl;
            // These flags are sent as strings: group "0" and not disconnected.
            callData.group_id = "0";
            callData.is_disconnect = "false";
            callData.owner = call.owner?.FullName;
            callData.owner_name = call.owner?.FullName;
            callData.owner_id = call.owner?._id;
            callData.owner_phoneNo = call.owner?.phoneNo;
            callData.owner_emailId = call.owner?.email;
            callData.room = call.rmDetails?.roomkey;
            callData.tenantId = call.owner?.tenantId;
            callData.owner_tenantId = call.owner?.tenantId;
            GlobalInstance.OwnerTeanantId = call.owner?.tenantId;
            callData.room_id = Convert.ToString(call.rmDetails?.roomid);
            var ipAddress = new List<string>();

            if (call != null && call.manualIps != null && call.manualIps.Any() == true)
            {
                callData.manualIps = call.manualIps;
                ipAddress.AddRange(call.manualIps.Select(x => x.ipaddress).ToList());
            }

            // The fallback title uses the comma-joined manual IPs when there are any, otherwise
            // the user's full name.
            var userNames = string.IsNullOrEmpty(string.Join(",", ipAddress)) ? GlobalInstance.UserProfile?.FullName : string.Join(",", ipAddress);
            callData.title = !string.IsNullOrEmpty(call.topic) ? call.topic : string.Format(Resources.DorriVoMeetingTitle, userNames);
            DorriVoConstant.UserActiveNamelst.AddRange(ipAddress.ToList());
            callData.token = DorriVoConstant.Accesstoken;
            callData.extension = Convert.ToString(call.rmDetails?.extension);
            callData.gateway_ip = call.rmDetails?.gatewayip;
            callData.historyId = GlobalInstance.HistoryId;
            callData.meetingId = GlobalInstance.MeetingId;
            callData.dorrivoId = call.dorrivoId;
            return callData;
        }


        /// <summary>
        /// Always replaces the user list with one entry: the guest id for guests, the profile
        /// fields for signed-in users.
        /// </summary>
        private CallDataModel AddCurrentUserToCallList(CallDataModel callData)
        {
            callData.users = new List<CallUser>();
            if (GlobalInstance.UserProfile == null)
            {
                var guestUser = new CallUser
                {
                    userId = DorriVoConstant.GuestUserId
                };
                callData.users.Add(guestUser);
            }
            else
            {
                var CallUser = new CallUser
                {
                    userId = GlobalInstance.UserProfile._id,
                    email = GlobalInstance.UserProfile.email,
                    name = GlobalInstance.UserProfile.name,
                    phoneNo = GlobalInstance.UserProfile.phoneNo,
                    tenantId = GlobalInstance.UserProfile.tenantId
                };
                callData.users.Add(CallUser);
            }
            return callData;
        }
        /// <summary>
        /// Returns the message to show inline, or an empty string when there is none or a
        /// registered handler dealt with the error. A waiting-room response is turned into error
        /// code 464 with HasError set, so it dispatches to ShowWaitigRoom after the room is filled
        /// with the waiting-room id, user id and topic. Example: ErrorCode 469 runs
        /// RestrictedMeeting; an unmapped code returns the server message or the general error
        /// text.
        /// </summary>
        private string ParseErrorCode(ServiceResult<UrlDecodeResponse> response, RoomDetailsResponse room, out bool hasError)
        {
            hasError = false;
            IsBlockedToRestrictedMeeting = false;
            if (response.Data?.waitingroom != null)
            {
                room.waitingroomId = response?.Data.waitingroomId;
                room.isWaitingEnabled = response.Data.waitingroom.Value;
                room.userId = response.Data?.userId ?? GlobalInstance.UserProfile?._id;
                room.topic = response.Data?.topic;
                response.ErrorCode = 464;
                response.HasError = true;
            }

            string error = string.Empty;
            if (response?.HasError == true)
            {
                hasError = true;
                // Codes are matched as strings, so the keys in InitializeParseErrors must be the
                // ErrorCode values in their ToString form.
                if (_parseErrorHandler.ContainsKey(response.ErrorCode.ToString()))
                {
                    _parseErrorHandler[response.ErrorCode.ToString()](room);
                }
                else
                {
                    error = string.IsNullOrEmpty(response.Message) ? Resources.GeneralErrorMsg : response.Message;
                }
            }

            return error;
        }

        /// <summary>
        /// Each code runs one UI action instead of returning text; these handlers communicate only
        /// through messenger messages and presence updates.
        /// </summary>
        private void InitializeParseErrors()
        {
            _parseErrorHandler = new Dictionary<string, Action<RoomDetailsResponse>>
            {
                { "464", ShowWaitigRoom },
                { "465", ShowPreLoginModel },
                { "466", OrganizationOnly },
                { "469", RestrictedMeeting },
                { "403", RedirectToLogin },
            };
        }

        /// <summary>
        /// Resets presence to online, then asks the UI for the organization-only dialog.
        /// </summary>
        private void OrganizationOnly(RoomDetailsResponse room)
        {
            ValidateRoomDetailsResponse(room);
            _socketService.SetPresenceState("online", false);
            MessengerInstance.Send<CustomDialogBoxModel>(new CustomDialogBoxModel { OrganizationOnly = true });
        }

        /// <summary>
        /// Sets the bound flag before sending the message so the view can see the blocked state
        /// when it handles the message.
        /// </summary>
        private void RestrictedMeeting(RoomDetailsResponse room)
        {
            ValidateRoomDetailsResponse(room);
            IsBlockedToRestrictedMeeting = true;
            MessengerInstance.Send<UnSignedInRestrictedMeetingMessage>(new UnSignedInRestrictedMeetingMessage());
        }

        /// <summary>
        /// The empty argument is passed as it stands to the static redirect.
        /// </summary>
        private void RedirectToLogin(RoomDetailsResponse room)
        {
            ValidateRoomDetailsResponse(room);
            Logger.Instance.LogError(_entityIdentification, "Refresh token failed, hence redirecting him to login");
            ServiceUtility.RedirectToLogin("");
        }

        /// <summary>
        /// The pre-login model is sent before the dialog model with OrganizationOnly false, so
        /// receivers get them in that order.
        /// </summary>
        private void ShowPreLoginModel(RoomDetailsResponse room)
        {
            ValidateRoomDetailsResponse(room);
            _socketService.SetPresenceState("online", false);
            var customDialogBoxModel = new CustomDialogBoxModel { OrganizationOnly = false };
            // pre login popup
            var model = new PreLoginModel();
            MessengerInstance.Send(model);
            MessengerInstance.Send(customDialogBoxModel);
        }

        /// <summary>
        /// The dialog receives every value needed to resume the join once the host admits the user,
        /// including the request's pin, extension, mute choices and transfer flag.
        /// </summary>
        private void ShowWaitigRoom(RoomDetailsResponse room)
        {
            ValidateRoomDetailsResponse(room);
            _socketService.SetPresenceState("online", false);
            var messageDialog = new WaitingRoomDialogModel
            {
                IsWaitingEnabled = room.isWaitingEnabled,
                UserId = room.userId,
                Pin = room.pin,
                Extension = room.extension,
                Video = room.video,
                Audio = room.audio,
                DisplayName = room.displayName,
                Topic = room.topic,
                WaitingRoomId = room.waitingroomId,
                TransferCall = room.transferCall
            };
            MessengerInstance.Send(messageDialog);
        }


        private void TrackJoinAMeeting()
        {
            _serviceUtility.TrackGAEvent(GlobalInstance.UserProfile != null ? GAConstants.GA_JoinAMeeting : GAConstants.GA_JoinGuest, GAConstants.GA_RoomDetailsFetched);
        }

        /// <summary>
        /// Starts the call view for a newly started meeting using the global room details; nothing
        /// is sent when those are missing. The user is always the caller here, and HostName reads
        /// UserProfile directly, so a signed-in user is assumed.
        /// </summary>
        private void JoinPersonnelRoom(JoinPersonnelRoomModel joinPersonnelRoomModel, CallDataModel callData, DorriVoParticipants roomConnectionStatusInfo)
        {
            if (GlobalInstance.RoomDetails == null)
                return;

            GlobalInstance.CallerRoomDetails = new PostRoomDetailsModel
            {
                data = new CallDataModel
                {
                    owner_id = GlobalInstance.UserProfile?._id,
                    room = GlobalInstance.RoomDetails.roomkey,
                    callurl = GlobalInstance.RoomDetails.roomurl,
                    extension = GlobalInstance.RoomDetails.extension,
                    gateway_ip = GlobalInstance.RoomDetails.gatewayip,
                    owner_name = GlobalInstance.UserProfile?.FullName,
                    dorrivoId = GlobalInstance.RoomDetails.dorrivoId
                }
            };
            GlobalInstance.DorrivoId = GlobalInstance.RoomDetails.dorrivoId;
            var conferenceModel = new ConferenceModel
            {
                AutoDisconnect = joinPersonnelRoomModel.CallSwitch,
                ForceMute = joinPersonnelRoomModel.HardMute,
                SoftMute = joinPersonnelRoomModel.SoftMute,
                IsCaller = true,
                MuteMicrophone = joinPersonnelRoomModel.MicroPhoneMute,
                MuteCamera = joinPersonnelRoomModel.MicroCamera,
                callData = callData,
                HostName = GlobalInstance.UserProfile.FullName,
                SourcePage = joinPersonnelRoomModel.SourcePage,
                IsPMI = joinPersonnelRoomModel.IsPMI,
                roomConnectionStatusInfo = roomConnectionStatusInfo,
                IsScheduledMeeting = false
            };

            // A blank EndType keeps the model's default.
            conferenceModel.EndType = !string.IsNullOrEmpty(joinPersonnelRoomModel.EndType) ? joinPersonnelRoomModel.EndType : conferenceModel.EndType;
            DorriVoConstant.DisplayName = GlobalInstance.UserProfile?.FullName;
            Sharelinkitem.PIN = GlobalInstance.RoomDetails.roomPin; ;
            MessengerInstance.Send(conferenceModel);
        }

        /// <summary>
        /// Guests must log in against the room before joining, using the global display name and
        /// device details; on success the web socket is connected. A signed-in user returns true
        /// without any request.
        /// </summary>
        private async Task<bool> GuestLogin(string dorrivoId, string roomId, string roomPin)
        {
            if (GlobalInstance.UserProfile != null)
            {
                return true;
            }
            var guestLogin = new GuestLogin()
            {
                dorrivoId = dorrivoId,
                name = DorriVoConstant.DisplayName,
                roomID = roomId,
                roomPin = roomPin,
                machineIp = GlobalInstance.IpAddress,
                participantEndPointName = GlobalInstance.DeviceType,
                participantEndPointType = "windows",
                deviceId = DorriVo.Common.BaseGlobalVariables.Instance.DeviceUUid
            };
            var serviceGuestResult = await _roomConnectStatus.Guestlogin(guestLogin);
            var isValid = await _serviceUtility.ParseResult(serviceGuestResult, _dialogService, false);
            if (isValid)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinGuest, GAConstants.GA_GuestLoginsuccess);
                await ServiceUtility.ConnectWebSocket();
            }
            else
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinGuest, GAConstants.GA_GuestLoginfail);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Joins a meeting from its stored details: it sets the share link and PINs, extracts the
        /// meeting id from the URL query, decides mute states, checks the web media engine and
        /// device transfer, looks up the room and then calls JoinScheduledMeeting. An error message
        /// from ParseErrorCode is shown in a dialog and stops the join.
        /// </summary>
        private async Task JoinMeeting(MeetingDetailDto meetingDetail, RequestNewJoinMeeting join)
        {
            try
            {
                // The meeting URL falls back to the plain url field when meetingUrl is empty.
                var meetingUrl = string.IsNullOrEmpty(meetingDetail.meetingUrl) ?
                meetingDetail.url : meetingDetail.meetingUrl;

                DorriVoConstant.ShareLink = meetingUrl;
                DorriVoConstant.DisplayName = GlobalInstance.UserProfile?.FullName;
                Sharelinkitem.PIN = meetingDetail.pin;
                Sharelinkitem.AttendeeURL = meetingDetail.Webinar?.registration?.url ?? meetingDetail.Webinar?.activation?.url;
                var uri = new Uri(meetingUrl.Replace("%26", "&"));
                var meetingId = HttpUtility.ParseQueryString(uri.Query)
                    .Get(Constants.MeetingId);
                var muteMicroPhone = GetMicroPhoneStatus(meetingDetail, join, out var muteCamera);

                if (ValidateMeetingInfo(meetingUrl, meetingId))
                {
                    return;
                }

                var serviceResult = await _conferenceService.GetRoomDetails(meetingDetail?.dorrivoId, meetingDetail.pin, null, null, null, true, null, true, transferCall: join.transferCall);

                if (PexipMediaEngineCheck(serviceResult.Data, meetingDetail, muteMicroPhone, muteCamera))
                {
                    return;
                }

                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_RoomDetailsFetched);

                if (OpenTransferCall(meetingDetail?.dorrivoId, serviceResult.Data?.deviceIds))
                {
                    return;
                }

                // Mute states are inverted back into audio/video on-flags for the waiting-room
                // handler.
                var room = new RoomDetailsResponse
                {
                    pin = meetingDetail.pin,
                    extension = meetingId,
                    displayName = GlobalInstance.UserProfile.FullName,
                    audio = !muteMicroPhone,
                    video = !muteCamera,
                    transferCall = join.transferCall
                };

                var error = ParseErrorCode(serviceResult, room, out var hasError);
                if (hasError && !string.IsNullOrEmpty(error))
                {
                    await _dialogService.ShowOkDialog(error, Resources.GeneralErrorMessage);
                    return;
                }
                // The duration is converted from milliseconds to minutes for display: 3,600,000
                // becomes 60.
                var duration = string.Format(Resources.strMins, TimeSpan.FromMilliseconds(meetingDetail.scheduledDuration).TotalMinutes);
                var conferenceParams = new ScheduledMeetingParams
                {
                    Response = serviceResult.Data,
                    DisplayName = DorriVoConstant.DisplayName,
                    Pin = meetingDetail.pin,
                    Video = muteCamera,
                    Audio = muteMicroPhone,
                    SourcePage = join.sourcePage,
                    EndTime = CommonUtility.ToLocalShortDateTime(meetingDetail.endTime),
                    TransferCall = join.transferCall,
                    CallDuration = duration
                };
                await JoinScheduledMeeting(conferenceParams);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, GAConstants.GA_StartMeeting, ex);
                CommonUtility.TrackError(ex);
            }
        }

        /// <summary>
        /// Returns true when the join must stop: no URL gives the invalid-time message, a URL
        /// without a meeting id gives the invalid-link message. The dialogs are not awaited.
        /// </summary>
        private bool ValidateMeetingInfo(string meetingUrl, string meetingId)
        {
            if (DorriVo.Common.CustomValidation.IsEmpty(meetingUrl))
            {
                _ = _dialogService.ShowOkDialog(Resources.JoinMeetingInvalidTime,
                    Resources.JoinMeetingHeaderLabel);
                return true;
            }

            if (string.IsNullOrEmpty(meetingId))
            {
                _ = _dialogService.ShowOkDialog(Resources.JoinMeetingInvalidLink,
                    Resources.JoinMeetingHeaderLabel);
                return true;
            }

            return false;
        }

        /// <summary>
        /// From the Home page the request's audio and video flags become mute states directly.
        /// Elsewhere the meeting creator is unmuted and has the camera muted only when hostVideo is
        /// false; every other user starts with microphone and camera muted.
        /// </summary>
        private bool GetMicroPhoneStatus(MeetingDetailDto meetingDetail, RequestNewJoinMeeting requestNewJoinMeeting, out bool muteCamera)
        {
            bool muteMicroPhone;
            if (requestNewJoinMeeting.sourcePage == "Home")
            {
                muteMicroPhone = requestNewJoinMeeting.audio;
                muteCamera = requestNewJoinMeeting.video;
            }
            else
            {
                muteMicroPhone = !string.Equals(GlobalInstance.UserProfile._id, meetingDetail.createdBy);

                if (string.Equals(GlobalInstance.UserProfile._id, meetingDetail.createdBy))
                {
                    muteCamera = meetingDetail.advancedOptions?.hostVideo == false;
                }
                else
                {
                    muteCamera = true;
                }
            }
            return muteMicroPhone;
        }
        /// <summary>
        /// Diverts to the add/transfer-device flow when the feature is enabled, the user is not
        /// already on that screen, other devices are active, and this device is not one of them.
        /// Example: deviceIds ["d1"] with this device "d2" returns true and the caller stops its
        /// join.
        /// </summary>
        private bool OpenTransferCall(string dorrivoId, List<string> deviceIds)
        {
            if ((GlobalInstance.AppConfig?.IsAddDeviceOrTransferCallFeatureEnabled ?? false)
                && !_isOnAddTransferScreen
                && deviceIds != null
                && deviceIds.Any())
            {
                if ((deviceIds?.Any(x => x == GlobalInstance.DeviceUUid)) == false)
                {
                    MessengerInstance.Send(new AddOrTransferCallToDeviceModel(dorrivoId));
                    _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_WaitingJoin, GAConstants.GA_Success);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A null stream produces a model with Streaming and Enabled false and null URLs and key.
        /// </summary>
        private PortalStreamDetailsModel PrepareStreamModel(PortalStream portalStream)
        {
            return new PortalStreamDetailsModel
            {
                Streaming = portalStream?.streaming ?? false,
                StreamKey = portalStream?.streamKey,
                ServerUrl = portalStream?.serverUrl,
                StreamPageUrl = portalStream?.streamPageUrl,
                Enabled = portalStream?.enabled ?? false
            };
        }

        private void ResetSocketConnection(ResetSocketConnectionModel socketConnectionModel)
        {
            _socketService = socketConnectionModel.NewSocketService;
        }

        /// <summary>
        /// Reports the status under the guest category when nobody is signed in.
        /// </summary>
        private void GAEventStatus(string status)
        {
            if (GlobalInstance.UserProfile != null)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_RoomDetailsFetched, status);
            }
            else
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinGuest, GAConstants.GA_RoomDetailsFetched, status);
            }
        }

        private void ValidateRoomDetailsResponse(RoomDetailsResponse room = null)
        {
        }



        /// <summary>
        /// Asks the server whether the id and pin belong to a webinar. When it does and a redirect
        /// URL is given, the escaped display name is appended as a name parameter and the page is
        /// opened with the system's default handler. Only http or https targets are opened. It
        /// returns true only when the page was opened; any exception, including a null id or pin,
        /// returns false.
        /// </summary>
        public async Task<bool> JoinIsWebinar(string dorrivoId, string pin, string displayName = "")
        {
            try
            {
                var postData = new IsWebinarDataModel
                {

                    dorrivoId = dorrivoId.Trim(),
                    pin = pin.Trim()
                };

                var isWebinarData = await _scheduleService?.GetIsWebinarDetails(postData);


                if (isWebinarData?.isWebinar == true)
                {
                    if (!string.IsNullOrEmpty(isWebinarData?.redirectUrl))
                    {
                        var redirectUrl = !string.IsNullOrEmpty(displayName)
                            ? $"{isWebinarData.redirectUrl}&name={Uri.EscapeDataString(displayName)}"
                            : isWebinarData.redirectUrl;
                        if (!IsUrl(redirectUrl))
                        {
                            Logger.Instance.Info(_entityIdentification, "JoinIsWebinar redirect url is not an http or https address");
                            return false;
                        }
                        Process.Start(new Uri(redirectUrl).AbsoluteUri);
                        return true;
                    }
                }

                return false;
            }


            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "JoinIsWebinar");
                return false;

            }
        }
        /// <summary>
        /// The email is preferred over the phone number, and the value is wrapped as "( value )"
        /// with spaces inside the parentheses.
        /// </summary>
        private string GetHostEmail(DashboardMeeting meeting)
        {
            var phoneNumberOrEmail = meeting.hostInfo?.email ?? meeting.hostInfo?.phoneNo;
            if (!string.IsNullOrEmpty(phoneNumberOrEmail))
            {
                return $"{"("} {phoneNumberOrEmail} {")"}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads RoomDetailsResponse, so it must run after the room lookup. If the room needs a
        /// web-supported media engine it sends the join data to the web flow and returns true. It
        /// prefers the server's dorrivo id and PIN and falls back to the request's values when the
        /// response has no room details.
        /// </summary>
        private bool PexipMediaEngineCheck(RequestRoomDetails roomDetails)
        {
            if (GlobalInstance.AppConfig.IsWebSupportedMediaEnginesExists(RoomDetailsResponse.Data, null, null))
            {
                MessengerInstance.Send(new MeetingWebSupportMessage()
                {
                    meetingId = RoomDetailsResponse.Data?.roomDetails == null ? roomDetails?.extension : RoomDetailsResponse.Data.roomDetails?.dorrivoId,
                    password = RoomDetailsResponse.Data?.roomDetails == null ? roomDetails?.pin : RoomDetailsResponse.Data.roomDetails?.roomPin,
                    micState = roomDetails.audio,
                    cameraState = roomDetails.video
                });

                return true;
            }

            return false;
        }

        /// <summary>
        /// Used by NewMeetingMethod; the request's audio and video flags are mute states, so they
        /// are negated to give the device on states.
        /// </summary>
        private bool PexipMediaEngineCheck(CallRoomDetailsModel response, RequestNewMeeting meeting)
        {
            if (GlobalInstance.AppConfig.IsWebSupportedMediaEnginesExists(null, response, null))
            {
                MessengerInstance.Send(new MeetingWebSupportMessage()
                {
                    meetingId = response?.dorrivoId,
                    password = response?.roomPin,
                    micState = meeting.audio == false,
                    cameraState = meeting.video == false
                });

                return true;
            }

            return false;
        }

        /// <summary>
        /// Used for list joins; the mute states are negated into on states, and displayBtn is false
        /// for this path.
        /// </summary>
        private bool PexipMediaEngineCheck(UrlDecodeResponse response, MeetingDetailDto  meetingDetail,  bool muteMicroPhone, bool muteCamera)
        {
            if (GlobalInstance.AppConfig.IsWebSupportedMediaEnginesExists(response, null, null))
            {
                MessengerInstance.Send(new MeetingWebSupportMessage()
                {
                    meetingId = meetingDetail.dorrivoId,
                    password = meetingDetail?.pin,
                    micState = muteMicroPhone == false,
                    cameraState = muteCamera == false,
                    displayBtn = false
                });
                return true;
            }

            return false;
        }

        /// <summary>
        /// A failure without a reason is reported with the coding-error reason, so every failure
        /// event carries a reason.
        /// </summary>
        public void TrackGACallTransfer(bool success, string reason = "")
        {
            if (!success && string.IsNullOrEmpty(reason))
            {
                reason = GAConstants.GA_CodingError;
            }
            _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_WaitingApproved, success ? GAConstants.GA_Success : GAConstants.GA_Failure, false, "", "", reason);
        }
    }
}
