/*
 * Gathers the client's fixed values in one static class with no methods: relative server routes,
 * string.Format templates with {n} slots, query fragments, configuration key names, UI action
 * identifiers, regular-expression patterns and time formats. Routes are relative, so they are
 * joined to BaseEndPoint or to one of the cloud base properties, which start out null and are
 * assigned at run time by other code. Members declared const are compiled into every assembly that
 * uses them, while static readonly fields and properties are read at run time. The properties with
 * public setters are the only state here that can change while the program runs.
 */
using System;
using System.IO;

namespace DorriVo.Constant
{
    /// <summary>
    /// Holds every fixed value for the client in one static class.
    /// </summary>
    public static class Constants
    {
        #region Window Name
        /// <summary>
        /// As a const, this text is copied into each calling assembly at build time, so changing it
        /// takes effect there only after those assemblies are rebuilt.
        /// </summary>
        public const string FriendlyName = "DorriVo";

        public const string ShareScreenView = "ShareScreenView";
        #endregion
        #region Public/Private constants
        public const string Undefined = "undefined";

        /// <summary>
        /// The four sizes share the value 100 but are separate constants, so changing ChatsSize
        /// leaves the contact, room and group sizes as they are.
        /// </summary>
        public const int ChatsSize = 100;

        public const int ContactsSize = 100;

        public const int VcsSize = 100;

        public const int GroupsSize = 100;

        /// <summary>
        /// This is the file name with its extension, used where a file is named; ScreenShareAppName
        /// further down holds the same name without ".exe", the form that
        /// Process.GetProcessesByName expects.
        /// </summary>
        public const string ScreenShareExeName = "ObreNex.exe";

        public const string ChannelName = "ipc://DorriVoWindowsClient";

        // The application ClickOnce Path
        public const string ClickOncePath = @"AppData\Local\Apps\2.0";
        #endregion


        #region API EndPoints
        /// <summary>
        /// Set by BaseAppConfigSettings.BaseEnvChange, not by an initializer: reading
        /// BaseAppConfigSettings here would run its static constructor while this class's is still
        /// running, when the key names it reads are still null. It has a public setter, so any
        /// code can repoint every relative endpoint below at run time. Paths below carry no leading
        /// slash, so the base address is expected to end with one.
        /// </summary>
        public static string BaseEndPoint { get; set; }

        /// <summary>
        /// Set by BaseAppConfigSettings.BaseEnvChange the same way and also settable. Changing it
        /// affects only sockets opened afterwards.
        /// </summary>
        public static string WSEndPoint { get; set; }

        /// <summary>
        /// Routes are read at run time and appended to BaseEndPoint, for example a base ending in
        /// "/" followed by "user/login"; none of them repeat the base address.
        /// </summary>
        public static readonly string LoginEndPoint = @"user/login";
        public static readonly string LoginSwitch = @"login/switch";

        public static readonly string UserProfileEndPoint = @"my_profile";
        public static readonly string AddWhatsappNumber = @"profile/whatsapp/addnumber";
        public static readonly string NotificationsEnabled = @"user/notifications";
        public static readonly string EnableWhatsappNotification = @"profile/whatsapp";
        public static readonly string VerifyWhatsappNumber = @"profile/whatsapp/verifynumber";

        public static readonly string LoginRefreshEndPoint = @"refreshtoken";

        public static readonly string LogoutEndPoint = @"logout";

        /// <summary>
        /// SingUpFromPhone further down holds the same "verifyotp" text, so both names send
        /// requests to one route.
        /// </summary>
        public static readonly string GetOtp = @"getotp";
        public static readonly string VerifyOtp = @"verifyotp";

        public static readonly string IsOTTUser = @"isottuser";

        /// <summary>
        /// This is a settable property rather than a readonly field, so any code can replace the
        /// text at run time, and every later reader sees the new value.
        /// </summary>
        public static string TooManyAttempts { get; set; } = "too many attempts";

        public static readonly string ChatThreadEndPoint = @"chat/thread";

        /// <summary>
        /// A separator for joining route parts, for example ChatThreadEndPoint + Slash + an id
        /// gives "chat/thread/&lt;id&gt;".
        /// </summary>
        public static readonly string Slash = @"/";

        public static readonly string DiagnosticEndPoint = @"diagnostic";

        /// <summary>
        /// The trailing slash lets an id be appended directly: "profilepic/" + "&lt;id&gt;" gives
        /// "profilepic/&lt;id&gt;" with no extra separator.
        /// </summary>
        public static readonly string GetProfilePicturesEndPoint = @"profilepic/";

        public static readonly string CalenderPicEndPoint = @"my_profile/calendarpic";

        public static readonly string UploadProfilePicEndPoint = @"my_profile/uploadPic";

        public static readonly string DeleteProfilePicEndPoint = @"my_profile/unsetPic";

        public static readonly string UpdateProfileEndPoint = @"my_profile/update";

        public static readonly string VisibilityHidden = @"Hidden";

        public static readonly string VisibilityVisible = @"Visible";

        public static readonly string Whitelistlogin = @"whitelistlogin";
        #region Contacts

        public static readonly string ContactsEndPoint = @"contacts";

        public static readonly string PhoneContactsEndPoint = @"contacts/getottcontacts";

        #endregion

        /// <summary>
        /// Like the profile picture route, these end in "/" so a room or user id is appended
        /// straight after.
        /// </summary>
        public static readonly string GetRoomDetailsEndPoint = @"getroom/";

        public static readonly string GetUserRoomDetailsEndPoint = @"getUserRoom/";

        public static readonly string UrlDecode = @"shorturl/decode";

        public static readonly string ShareUrl = @"shorturl/getshareurlhash";

        /// <summary>
        /// Also ends in "/" for a directly appended id.
        /// </summary>
        public static readonly string VCInvite = @"vc/invite/";

        public static readonly string ActiveVCRoomsEndPoint = @"vc";

        public static readonly string GetGroupsDetailsEndPoint = @"groups";

        /// <summary>
        /// Differs from GetGroupsDetailsEndPoint only by the trailing slash, so choosing the wrong
        /// one changes the request path that is sent.
        /// </summary>
        public static readonly string CreateGroupsEndPoint = @"groups/";

        public static readonly string DeleteGroupEndPoint = @"groups/delete/";

        public static readonly string LeaveGroupEndPoint = @"groups/leave";

        public static readonly string AdvancedMeetingOptionsEndPoint = @"user/meetingpreferences";

        public static readonly string UserPreferencesEndPoint = @"user/personalroompreferences";

        /// <summary>
        /// Ends in "?roomID=", so the id is appended as the value, and any further parameter must
        /// start with "&amp;", not "?".
        /// </summary>
        public static readonly string RoomPreferencesEndPoint = @"room/personalroompreferences?roomID=";

        public static readonly string RoomDetailsByExtEndPoint = @"shorturl/roomdetails";

        public static readonly string RoomDetailsForHost = @"shorturl/roomdetails/host";

        public static readonly string isPinEndPoint = @"shorturl/roomdetails/ispin";

        public static readonly string CaptchaVerify = @"captcha/verify";

        public static readonly string CaptchaRefresh = @"captcha/refresh";

        /// <summary>
        /// A template with one slot: string.Format(StartWhiteBoard, "42") gives
        /// "rooms/42/whiteboard/startsharing"; GetWhiteBoardDetails below fills the same way.
        /// </summary>
        public static readonly string StartWhiteBoard = @"rooms/{0}/whiteboard/startsharing";

        public static readonly string GetWhiteBoardDetails = @"rooms/{0}/whiteboard";

        /// <summary>
        /// These numeric limits are readonly rather than const, so assemblies that use them read
        /// the value at run time and pick up a change without being rebuilt.
        /// </summary>
        public static readonly int TickertextLengthValue = 256;

        public static readonly int MaxAudienceCount = 1000;

        #region Schedule Meeting Details

        public static readonly string ScheduleMeetingEndPoint = @"meeting";
        public static readonly string ScheduleMeetingOutlookEndPoint = @"meeting/outlook";
        public static readonly string OutlookUpdateEndPoint = @"meeting/outlookmeeting";
        public static readonly string CancelScheduleMeetingDetailsEndPoint = @"meeting/cancel";
        public static readonly string AddtoDorrivo = @"shorturl/addtodorrivo";
        public static readonly string ScheduleMeetingDetailsEndPoint = @"meeting/meetingDetails";
        /// <summary>
        /// The {0} slot takes the date text inside the query string; the format of that text is
        /// chosen by the caller, not here.
        /// </summary>
        public static readonly string DashboardMeetings = "dashboardmeetings/v1?date={0}";
        public static readonly string MeetingRecordings = "recording/bymeeting/{0}";
        /// <summary>
        /// Two slots: string.Format(recordings, "h1", "t2") gives
        /// "shorturl/getVideo?hash=h1&amp;tempAuth=t2". string.Format inserts values as given, so
        /// any value that may hold "&amp;" or "=" needs URL-escaping first.
        /// </summary>
        public static readonly string recordings = "shorturl/getVideo?hash={0}&tempAuth={1}";


        #endregion

        public static readonly string CallHistoryEndPoint = @"calls";

        public static readonly string LeaveRoomEndPoint = @"leaveall";

        public static readonly string DeleteRoomEndPoint = @"delete-room";

        public static readonly string LockRoomNodeEndPoint = @"lock-room";

        public static readonly string UnlockRoomNodeEndPoint = @"unlock-room";

        public static readonly string ChangePasswordEndPoint = @"changePassword";

        public static readonly string ForgotPasswordEndPoint = @"invokeResetPassword";

        /// <summary>
        /// Already carries its own query string, so anything appended to it must start with
        /// "&amp;".
        /// </summary>
        public static readonly string AppConfigEndPoint = @"config?os_type=windows";

        public static readonly string GetParticipantCount = @"getParticipants";

        /// <summary>
        /// Also carries a fixed query, "VC=true", that is always sent.
        /// </summary>
        public static readonly string GetVCS = @"portal/getparticipants?VC=true";

        public static readonly string MuteVideoAll = @"muteVideoAll";

        public static readonly string MuteAudioAll = @"muteAudioAll";

        public static readonly string StartRecording = @"recording/start";

        public static readonly string StopRecording = @"recording/stop";

        public static readonly string EndParticipant = @"endparticipant";

        public static readonly string ActiveCall = @"calls/inAnActiveCall";

        /// <summary>
        /// The offset is fixed at 0, so this route always asks for the first page of notifications.
        /// </summary>
        public static readonly string NotificationUnread = @"notifications?offset=0";

        public static readonly string NotificationPost = @"notifications";

        public static readonly string MuteAudio = @"muteAudio";

        public static readonly string StopVideo = @"stopVideo";

        public static readonly string SolleraSaml = @"authorize/saml";

        public static readonly string GoogleSaml = @"authorize/google";

        public static readonly string FaceBookSaml = @"authorize/facebook";
        public static readonly string Create = "create";

        public static readonly string FavouriteEndPoint = @"favourites/";

        public static readonly string GetAllFavouritesEndPoint = @"getallfavourites";

        public static readonly string PostFeedback = @"feedback/capture";

        public static readonly string GetFeedback = @"feedback/reasons";

        public static readonly string TenantConfig = @"config/tenantconfig";

        public static readonly string StaticConfig = @"cstatic/connect.json";

        public static readonly string ProfileConfig = @"utils/wtc";

        /// <summary>
        /// Ends in "?", so the caller appends the parameters directly with no leading separator.
        /// </summary>
        public static readonly string Journal = @"journals?";

        public static readonly string Call = @"call";

        public static readonly string Callv1 = @"call/v1";

        public static readonly string JoinCall = @"joinCall/v1";

        public static readonly string DisconnectActiveCall = @"disconnectActiveCall";

        public static readonly string CallAccept = @"callAccept";

        public static readonly string UserEngagedInCall = @"userEngagedInCall";

        public static readonly string GlobalSearchEndPoint = @"search/v1";

        public static readonly string Generic = "generic";

        public static readonly string ParticipantChange = "participantChange";

        public static readonly string EmailInvite = @"contacts/invite/email";

        public static readonly string RejectInvite = @"contacts/invites/reject";

        public static readonly string AcceptInvite = @"contacts/invites/accept";

        public static readonly string ContactRequests = @"contacts/invites";

        public static readonly string ExternalContacts = @"contacts/emailcontacts";

        /// <summary>
        /// The history id is appended directly after "historyId=".
        /// </summary>
        public static readonly string GetConferenceDetails = "getconferencedetails?historyId=";

        public static readonly string searchbyemail = "contacts/searchbyemail";

        public static readonly string Participantleave = "participantleave";

        public static readonly string ZeroValue = "0";

        public static readonly string RecordingMeeting = @"recording/bymeeting";

        public static readonly string MeetingRecordingStarted = "Meeting recording has started.";

        public static readonly string MeetingRecordingEnded = "Meeting recording ended and saved.";

        public static readonly string GlobalSearchNonSOLLERAEndPoint = @"contacts/search";

        public static readonly string InvitedParticipantsEndPoint = @"calls/invitedParticipants/";

        public static readonly string ResolveParticipantListEndPoint = @"meeting/resolveParticipantList";

        public static readonly string AcceptMeetingRoom = @"shorturl/waitingroom/accept";

        public static readonly string RejectMeetingRoom = @"shorturl/waitingroom/reject";

        public static readonly string StopMeetingRoom = @"shorturl/waitingroom/stopwaiting";

        public static readonly string LogUpload = @"logs/upload";

        public static readonly string LogStream = @"upload/stream";

        public static readonly string SentInvite = @"external/invite";

        public static readonly string UserInvite = @"user/invite";

        public static readonly string SingUpFromEmail = @"sign/signup";

        public static readonly string ResendEmail = @"sign/resend";

        /// <summary>
        /// Same route text as VerifyOtp above.
        /// </summary>
        public static readonly string SingUpFromPhone = "verifyotp";

        public static readonly string IsValidInviteCode = @"external/isvalid";

        /// <summary>
        /// The {0} slot is the meeting id; the "sendMap=true" query is always part of the result.
        /// </summary>
        public static readonly string likesdetails = "meeting/{0}/webinar/likesdetails?sendMap=true";

        public static readonly string unansweredCount = "meeting/{0}/webinar/qnas/unansweredCount";

        /// <summary>
        /// A bare query pair with no leading "?" or "&amp;"; the caller supplies the separator that
        /// fits its position in the query.
        /// </summary>
        public static readonly string RegisteredAttendees = "registered=true";
        public static readonly string WebinarPortal = "authwebinarportal";
        /// <summary>
        /// The {0} slot is a media id; the type value "video/mp4" is sent with its slash unescaped,
        /// exactly as written.
        /// </summary>
        public static readonly string MediaPlay = "media/mediaplay/{0}?type=video/mp4";
        public static readonly string LiveAnswerURL = "meeting/{0}/webinar/qnas/{1}/answerlive";
        public static readonly string LiveAnswerDoneURL = "meeting/{0}/webinar/qnas/{1}/answerlivedone";
        public static readonly string GetLogoURL = "meeting/{0}/webinar/logo.png";
        public static readonly string GetInCallBgBanner = "meeting/{0}/webinar/banner.png";
        public static readonly string uploadwelcomeBanner = "meeting/{0}/webinar/uploadwelcomebanner";
        public static readonly string UploadWelcomeLogo = "meeting/{0}/webinar/uploadwelcomelogo";
        public static readonly string UploadLogoURL = "meeting/{0}/webinar/uploadlogo";
        public static readonly string UploadRegistrationBanner = "meeting/{0}/webinar/uploadregistrationbanner";
        public static readonly string UploadRegistrationLogo = "meeting/{0}/webinar/uploadregistrationlogo";
        /// <summary>
        /// Three slots, where {2} follows "download" with no separator, so the third value must
        /// bring its own leading character, or be empty to end the path at "download".
        /// </summary>
        public static readonly string DownloadURL = "meeting/{0}/webinar/{1}/download{2}";
        public static readonly string UpdateBrandURL = "meeting/{0}/webinar/updatebrand";
        public static readonly string UploadInCallBanner = "meeting/{0}/webinar/uploadbanner";
        public static readonly string StartBroadcastingURL = "meeting/{0}/webinar/startbroadcasting";
        public static readonly string StopBroadcastingURL = "meeting/{0}/webinar/stopbroadcasting";
        public static readonly string GetRegistrationBanner = "meeting/{0}/webinar/registrationbanner.png";
        public static readonly string GetRegistrationLogo = "meeting/{0}/webinar/registrationlogo.png";
        public static readonly string GetwelcomeBanner = "meeting/{0}/webinar/welcomebanner.png";
        public static readonly string GetWelcomeLogo = "meeting/{0}/webinar/welcomelogo.png";
        public static readonly string DashboardWebinars = "dashboardmeetings/webinars?date={0}";
        /// <summary>
        /// Starts with "?", so it can only follow a path that has no query yet.
        /// </summary>
        public static readonly string DateQueryParam = "?date={0}";
        public static readonly string dorrivoProKey = "3082010A0282010100E043AD8DB56746E94DB06BFDBD4492722005B76D457BC63A265C7C631BBAFCF04F28AF312B37CBFE7EA5F6084C3D87540ADE69B9D1A21171EDD6D74AC2134112440EC041B0911C74AE9D5734E707D88C17F583011B1104223F963585A5C37BC0CDA9684E672370C5DB9E62731EF09DC4731831FCFE454D6E8BDD172C951CAADE88E530161A7B9E026493297CF3F0DD623BDE3CE3A4B497D173E2CE5360D9737BF05D541E74F0C044EB7A88AF23B46C21F96FC205EFDD828FAA699B89A4FB38A402487AF07EF2B72EAE79F05350555945F404CB2F4359AEA5F3CC4E9F6858758637EB1E96F90C47B03628FFBA29D2CA59F7912F2B0B92FBE58447A532A6ADBEA30203010001";
        /// <summary>
        /// GuestLogin and TaltalixCloudGuestLoginEndPoint hold the same route text, as do
        /// PostParticipantStatus and TaltalixCloudRoomConnectionStatusPoint.
        /// </summary>
        public static readonly string GuestLogin = "roomconnectionstatus/login";
        public static readonly string GuestJoincall = "joincall/v1/guest";
        public static readonly string GuestLeavecall = "leaveall/guest";
        public static readonly string PostParticipantStatus = "roomconnectionstatus";
        public static readonly string GetParticipantStatus = "roomconnectionstatus/get";
        public static readonly string UpdateCoHostOrHandRaise = "roomconnectionstatus/hosts";
        public static readonly string ShareScreenCheck = "roomconnectionstatus/sharescreen";
        /// <summary>
        /// These four control routes are written with "roomConnectionStatus" in mixed case, unlike
        /// the other roomconnectionstatus routes; the text is sent exactly as written.
        /// </summary>
        public static readonly string AudioMute = "roomConnectionStatus/control/audio";
        public static readonly string VideoMute = "roomConnectionStatus/control/video";
        public static readonly string AudioAll = "roomConnectionStatus/control/audioAll";
        public static readonly string VideoAll = "roomConnectionStatus/control/videoAll";
        public static readonly string RemoveParticipant = "portal/removeparticipant";
        public static readonly string Welcomebanner = "webinar/uploadwelcomebanner";
        /// <summary>
        /// These three begin with "/" while Welcomebanner above does not, so each needs different
        /// separator handling when it is joined to a preceding segment.
        /// </summary>
        public static readonly string Uploadbanner = "/webinar/uploadbanner";
        public static readonly string Uploadwelcomelogo = "/webinar/uploadwelcomelogo";
        public static readonly string Uploadlogo = "/webinar/uploadlogo";
        public static readonly string Youtubepathname = "youtube";
        public static readonly string Facebookpathname = "facebook";
        public static readonly string Eventcategorytypes = "melrito/eventTypes";
        public static readonly string EventTags = "melrito/tags";
        /// <summary>
        /// Six-digit hex colour strings in "#RRGGBB" form; they become brushes only after being
        /// converted by the UI code.
        /// </summary>
        public static readonly string ValidBorderBrush = "#979CAA";
        public static readonly string InvalidBorderBrush = "#C71720";
        public static readonly string webinarRegistrationFields = "webinar/registrationFields";
        public static readonly string ParticipantType = "roomconnectionstatus/control/participantType";
        public static readonly string EventTempAuth = "tempAuth";
        public static readonly string ExpectedAttendeeCount = "melrito/expectedAttendeeCount";
        /// <summary>
        /// Begins with "&amp;", so it must follow a query that already has its "?".
        /// </summary>
        public static readonly string CameraPrivacy = "&cameraPrivacy=true";
        public static readonly string AudioLevel = "roomconnectionstatus/audiolevel";
        public static readonly string LinkedinPathName = "linkedin.com";
        #endregion

        #region cloud and ticket Id Point


        //Baseurl of Cloud have be passed
        public static string TaltalixCloudBaseEndPoint { get; set; }
        /// <summary>
        /// Neither cloud base property has an initializer, so both stay null until other code
        /// assigns them; the cloud routes below are relative to them.
        /// </summary>
        public static string UploadTejDriveCloudApiBaseUrl { get; set; }

        //JC End Points
        public static readonly string TaltalixCloudLoginEndPoint = @"account/external/login"; //( BaseUrl needs to be passed)
        public static readonly string TaltalixCloudLoggoutEndPoint = @"security/users/logout";//( BaseUrl needs to be passed)
        public static readonly string TaltalixCloudTokenRefreshEndPoint = @"account/token/refresh";//( BaseUrl needs to be passed)
        public static readonly string TaltalixCloudFileUploadEndPoint = @"upload/files"; //( BaseUrl needs to be passed)

        public static readonly string TaltalixCloudChunkedInitiateEndPoint = @"upload/files/chunked/initiate";//( BaseUrl needs to be passed)
        /// <summary>
        /// Ends in "?uploadId=", so the id returned by the initiate call is appended directly as
        /// the value.
        /// </summary>
        public static readonly string TaltalixCloudChunkedUploadEndPoint = @"upload/files/chunked?uploadId=";//( BaseUrl needs to be passed)

        public static readonly string TaltalixCloudFileSharingEndPoint = @"share/meeting/links";//( BaseUrl needs to be passed)

        public static readonly string TaltalixCloudGuestLoginEndPoint = @"roomconnectionstatus/login"; //(Guest )
        public static readonly string TaltalixCloudGuestRoomConnctionEndPoint = @"roomconnectionstatus/guest"; //(Guest )
        public static readonly string TaltalixCloudRoomConnectionStatusPoint = @"roomconnectionstatus";


        //In chat End Points
        public static readonly string InChatThreadEndPoint = @"chat/getThreadForChat";
        /// <summary>
        /// Guest variants add "/guest" to the signed-in route, for example "chat/getThreadForChat"
        /// becomes "chat/getThreadForChat/guest"; GuestEnablePubnub and the guest status routes
        /// below follow the same pattern.
        /// </summary>
        public static readonly string GuestInCallChatThreadEndPoint = @"chat/getThreadForChat/guest";


        public static readonly string InChatThreadPostEndPoint = @"chat/getThreadForChat/postmessage";
        public static readonly string InChatThreadMessageEndPoint = @"chat/getThreadForChat/messages";

        /// <summary>
        /// A bare query pair with no leading separator.
        /// </summary>
        public static readonly string ChatPreviousRead = @"previous=read";
        public static readonly string TaltalixCloudDeleteChatEndPoint = @"nms/meeting/trash";
        public static readonly string ChatDeleteEndPoint = @"messages/deletemessages";

        //Invite
        public static readonly string InsideCallInviteVC = @"externalmeetings/teams/join";

        //Dorrivo EndPoints
        public static readonly string CREATEBREAKOUTROOM = @"calls/{0}/breakout";
        /// <summary>
        /// Templates with {0} for the call id and {1} for a breakout room id, for example
        /// string.Format(ASSIGNPARTICIPANT, "c1", "r2") gives "calls/c1/breakout/r2/assign"; the
        /// single-slot routes take only the call id.
        /// </summary>
        public static readonly string GET_EDIT_DELETE_BREAKOUTROOM = @"calls/{0}/breakout/{1}";
        public static readonly string ASSIGNPARTICIPANT = @"calls/{0}/breakout/{1}/assign";
        public static readonly string LEAVEBREAKOUT = @"calls/{0}/breakout/{1}/leave";
        public static readonly string MOVEPARTICIPANT = @"calls/{0}/breakout/move";
        public static readonly string STARTBREAKOUTROOM = @"calls/{0}/breakout/start";
        public static readonly string ENDBREAKOUTROOM = @"calls/{0}/breakout/end";
        public static readonly string RANDOMASSIGN = @"calls/{0}/breakout/randomassign";
        public static readonly string UNASSIGNALL = @"calls/{0}/breakout/unassignall";
        /// <summary>
        /// A user-facing message, not a route.
        /// </summary>
        public static readonly string CHARACTERRESTRICTIONS = "Sorry, this character(<>) is not allowed";

        /// <summary>
        /// A general form of the fixed provider routes: string.Format(OtherSaml, google) gives
        /// "authorize/google", the same as GoogleSaml, but with sollera_saml it gives
        /// "authorize/sollera_saml", which differs from SolleraSaml ("authorize/saml").
        /// </summary>
        public static readonly string OtherSaml = @"authorize/{0}";
        public static readonly string EnablePubnub = "notifications/enablepubnub";
        public static readonly string GuestEnablePubnub = "notifications/enablepubnub/guest";

        /// <summary>
        /// The {0} slot takes the meeting id for both the webinar route and the attendee route.
        /// </summary>
        public static readonly string JoinWebinar = "meeting/joinwebinar/{0}";
        public static readonly string JoinAttendee = "meeting/joinattendee/{0}";
        public static readonly string GetUserStatus = "notifications/userstatus";
        public static readonly string SetUserStatus = "notifications/setuserstatus";
        public static readonly string GuestGetUserStatus = "notifications/userstatus/guest";
        public static readonly string GuestSetUserStatus = "notifications/setuserstatus/guest";
        public static readonly string PrivateChat = "PrivateChat";
        public static readonly string PublicChat = "PublicChat";
        public static readonly string HealthCheck = "sync_time";
        /// <summary>
        /// An international dialling prefix stored with its "+"; it is prepended as text, so it is
        /// not checked against the number it is joined to.
        /// </summary>
        public static readonly string STDCODE = "+91";

        public static readonly string WebinarQueryName = "isWebinar";
        /// <summary>
        /// Holds the same text as MeetingIdQueryName below, so either name yields "meetingId".
        /// </summary>
        public static readonly string MeetingId = "meetingId";
        public static readonly string PinQueryName = "pwd";
        public static readonly string MeetingIdQueryName = "meetingId";
        public static readonly string UnlockMeeting = "unlock";
        public static readonly string LockMeeting = "lock";
        public static readonly string Unmute = "unmute";
        public static readonly string Mute = "mute";
        public static readonly string Conference = "Conference";
        public static readonly string Addtodorrivo = @"addtodorrivo?";
        public static readonly string Token = "";
        public static readonly string LoginFile = "Loginfile";
        #endregion

        #region App.Configs
        #region URLs
        public static readonly string BASE_URL = "https://";
        public static readonly string tempBASE_URL = "https://";

        public static readonly string URL_without_s = "http://";
        #endregion

        #region AppConfig

        /// <summary>
        /// Category texts attached to diagnostic reports sent to DiagnosticEndPoint; a receiver
        /// that groups reports by category depends on these exact values.
        /// </summary>
        public static readonly string Diagnostic_ApiFail = "api_failure";

        public static readonly string Diagnostic_AppException = "app_exception";

        public static readonly string Diagnostic_Case_Error = "error";

        public static readonly string Diagnostic_Event = "app_event";

        /// <summary>
        /// A lowercase status text for comparison with results; a differently cased value such as
        /// "Success" does not equal it under ordinal comparison.
        /// </summary>
        public static readonly string success = "success";

        #endregion

        #region EventCategories

        public static readonly string Webinar = "webinar";
        public static readonly string Attendee = "attendee";
        public static readonly string Attendees = "attendees";
        public static readonly string Comments = "comments";
        /// <summary>
        /// Holds a forward slash, the same text as Slash.
        /// </summary>
        public static readonly string Backlash = "/";
        /// <summary>
        /// Query pieces joined in order, for example "comments" + Limit + "20" + Offset + "40"
        /// gives "comments?limit=20&amp;offset=40"; Limit carries the "?", so it must come before
        /// Offset, From and Past.
        /// </summary>
        public static readonly string Limit = "?limit=";
        public static readonly string Offset = "&offset=";
        public static readonly string From = "&from=";
        /// <summary>
        /// Status and Type have no leading separator; the caller adds Question or "&amp;" in front
        /// depending on their position.
        /// </summary>
        public static readonly string Status = "status=";
        public static readonly string Question = "?";
        public static readonly string Ticker = "ticker";
        public static readonly string Type = "type=";
        public static readonly string all = "all";
        /// <summary>
        /// A complete "&amp;past=true" pair, only valid after a query has been opened.
        /// </summary>
        public static readonly string Past = "&past=true";
        public static readonly string Stats = "stats";
        public static readonly string approve = "approve";
        public static readonly string reject = "reject";
        public static readonly string Share = "share";
        public static readonly string LiveStream = "livestream";
        /// <summary>
        /// Start and stop actions, appended after LiveStream to form the request path.
        /// </summary>
        public static readonly string LiveStreamStart = "start";
        public static readonly string LiveStreamStop = "stop";
        #endregion

        #region Userprovisioning
        public static readonly string TypeValue = "h.323";
        #endregion

        #region Authentication Tokens

        public static readonly string UserProvisioningToTaltalixCloud = "jc";

        public static readonly string TaltalixCloudTokenEncDecEndPoint = @"encdec";

        public static readonly string GuestUser = "Guest User";
        #endregion

        #region Dynamic App Config Settings

        /// <summary>
        /// These are configuration key names, not values: code looks up a setting under each text,
        /// so editing a text changes which entry is read.
        /// </summary>
        public static readonly string HOSTNAME = "HostName";
        public static readonly string APPNAME = "AppName";
        public static readonly string ENV = "Env";
        public static readonly string APPCENTERKEY = "AppCenterKey";
        public static readonly string AGORAAPPID = "AgoraAppId";
        public static readonly string MsiUpdateEnabled = "MsiUpdateEnabled";
        public static readonly string APIKEY = "apiKey";
        public static readonly string APISECRET = "apiSecret";
        /// <summary>
        /// The field name and the key text differ here: JIOCLOUDAPIBASEURL looks up the key
        /// "TaltalixCloudApiBaseUrl", and only the text matters for the lookup.
        /// </summary>
        public static readonly string JIOCLOUDAPIBASEURL = "TaltalixCloudApiBaseUrl";
        public static readonly string UPLOADTEJDRIVECLOUDAPIBASEURL = "UploadTejDriveCloudApiBaseUrl";
        public static readonly string JIOCLOUDAPIKEY = "JiocloudApiKey";
        public static readonly string PINNINGENABLED = "PinningEnabled";

        public static readonly string JIOCLOUDAPISECRET = "TaltalixCloudApiSecret";
        public static readonly string JIOCLOUDDELETEAPIBASEURL = "TaltalixCloudDeleteApiBaseUrl";
        /// <summary>
        /// Names the key whose value chooses the default environment among the names listed at the
        /// end of this region.
        /// </summary>
        public static readonly string DEFAULTENV = "DefaultEnv";
        public static readonly string Help = "Help";
        public static readonly string TermsValue = "TermsValue";
        public static readonly string PolicyValue = "PolicyValue";
        public static readonly string ProductUpdateValue = "ProductUpdateValue";
        public static readonly string FAQS = "FAQS";
        public static readonly string Download = "Download";
        public static readonly string SignUp = "SignUp";
        public static readonly string Forgotpassword = "ForgotPassword";
        public static readonly string EditProfile = "EditProfile";
        public static readonly string WhiteBoardPage = "WhiteBoardPage";
        public static readonly string SSOLoginLink = "SSOLoginLink";
        public static readonly string ApiBaseUrl = "ApiBaseUrl";
        public static readonly string SocketBaseUrl = "SocketBaseUrl";
        public static readonly string pageSize = "pageSize";
        public static readonly string Logging = "Logging";
        public static readonly string AppAnalyticsEnabled = "AppAnalyticsEnabled";
        public static readonly string PrivateIPRange = "PrivateIPRange";
        public static readonly string messageRetryDuration = "messageRetryDuration";
        public static readonly string onlineInterval = "onlineInterval";
        public static readonly string pollingInterval = "pollingInterval";
        public static readonly string maxTiles = "maxTiles";
        public static readonly string TrackingID = "TrackingID";
        public static readonly string AnalyticsURL = "AnalyticsURL";
        public static readonly string platform = "platform";
        public static readonly string UserDownloadFolder = "UserDownloadFolder";
        public static readonly string FileSize = "FileSize";
        /// <summary>
        /// Three visibility levels, stored as text.
        /// </summary>
        public static readonly string Private = "Private";
        public static readonly string Limited = "Limited";
        public static readonly string Public = "Public";
        public static readonly string CloudLoggingAPIKey = "CloudLoggingAPIKey";
        public static readonly string CloudLoggingIndex = "CloudLoggingIndex";
        public static readonly string CloudLoggingEndUri = "CloudLoggingEndUri";
        /// <summary>
        /// Environment names as text; a configured value must match one of these exactly to select
        /// it.
        /// </summary>
        public static readonly string Dev = "Dev";
        public static readonly string STAGE1 = "Stage1";
        public static readonly string PRESTAGE = "PreStage";
        public static readonly string STAGE2 = "Stage2";
        public static readonly string REPLICA = "Replica";
        public static readonly string PREPROD = "PreProd";
        public static readonly string DR = "DR";
        public static readonly string PRO = "Pro";
        #endregion

        #region Log Constants

        /// <summary>
        /// Starts with a space so it can be appended straight to a display name: "&lt;name&gt;" +
        /// Guest gives "&lt;name&gt; (Guest)".
        /// </summary>
        public static readonly string Guest = " (Guest)";
        public static readonly string GuestLoginUser = "Guest Login";
        /// <summary>
        /// The custom URI scheme name, without the colon; a link using it takes the form
        /// "dorrivo:...".
        /// </summary>
        public static readonly string UriScheme = "dorrivo";
        /// <summary>
        /// The client's own executable file name, including ".exe".
        /// </summary>
        public static readonly string AppName = "DorriVo.exe";
        public static readonly string DorriVoPortsKey = "DorriVoPortsKey";
        public static readonly string DorriVoInstance = "DorriVoInstance";
        public static readonly string SutraPortsKey = "SutraPortsKey";
        public static readonly string Theme = "Theme";
        public static readonly string http = "http";
        public static readonly string none = "none";
        public static readonly string strNA = "NA";
        /// <summary>
        /// Held as text rather than a number, so callers parse it before use.
        /// </summary>
        public static readonly string VidyoConnectorTimeOut = "3";
        public static readonly string UnMute = "Unmute";
        /// <summary>
        /// Two-slot display templates: string.Format(TwoFormatGeneralDisplay, "a", "b") gives "a -
        /// b", while StrCallPopup gives "a b".
        /// </summary>
        public static readonly string StrCallPopup = "{0} {1}";
        public static readonly string TwoFormatGeneralDisplay = "{0} - {1}";
        /// <summary>
        /// Held as text; parsed as 5 with the usual 1024 × 1024 bytes per MB, it gives 5,242,880
        /// bytes.
        /// </summary>
        public static readonly string ChunkSizeInMB = "5";
        public static readonly string StickyNotes = "Sticky Notes";
        public static readonly string All = "All";
        public static readonly string Android = "android";
        public static readonly string iOS = "ios";
        /// <summary>
        /// Two spaces, not one.
        /// </summary>
        public static readonly string BlankSpace = "  ";
        public static readonly string StrOK = "OK";

        #endregion

        #region SSOLoginProvider
        /// <summary>
        /// Provider names that can fill OtherSaml's slot; only google and facebook produce the same
        /// routes as the fixed GoogleSaml and FaceBookSaml fields.
        /// </summary>
        public static readonly string sollera_saml = "sollera_saml";
        public static readonly string google = "google";
        public static readonly string facebook = "facebook";
        #endregion
        #endregion
        /// <summary>
        /// Presence texts, together with Busy and Offline below; all are lowercase.
        /// </summary>
        public static readonly string Stronline = "online";
        #region Calender Suite
        /// <summary>
        /// In the Google Calendar API, "primary" stands for the signed-in user's main calendar.
        /// </summary>
        public static readonly string GoogleCalenderId = "primary";
        /// <summary>
        /// An OAuth scope string asking for access to calendar events; it is sent in the sign-in
        /// request and is not called as an address.
        /// </summary>
        public static readonly string GoogleCalenderAuthURL = "https://www.googleapis.com/auth/calendar.events";
        public static readonly string DownloadFrameworkURL = "https://www.microsoft.com/en-in/download/confirmation.aspx?id=42642";
        #endregion
        public static readonly string StringHost = "Host";
        /// <summary>
        /// Both carry a leading "/" and a trailing "?", so they follow a host with no trailing
        /// slash and are followed directly by query pairs, for example "/join?" + "meetingId=123".
        /// </summary>
        public static readonly string Shortener = @"/shortener?";
        public static readonly string join = "/join?";
        public static readonly string Chat = "Chat";
        public static readonly string Recorder = "Recorder";
        public static readonly string SIP = "SIP";

        /// <summary>
        /// A recurrence-rule part; the day number is appended directly, for example "BYMONTHDAY=" +
        /// "15".
        /// </summary>
        public static readonly string BYMONTHDAY = "BYMONTHDAY=";

        /// <summary>
        /// In .NET, "T" and "Z" are not format specifiers, so they are copied as literal letters;
        /// the output is 8 digits, a "T", 6 digits and a "Z", 16 characters in all. Since "Z" is
        /// only a letter, the value must already be in UTC before formatting.
        /// </summary>
        public static readonly string DateFormat = "yyyyMMddTHHmmssZ";
        public static readonly string Agora = "agora";
        public static readonly string Vidyo = "vidyo";
        public static readonly string Pexip = "pexip";
        public static readonly string OSName = "Windows";
        public static readonly string Busy = "busy";
        public static readonly string Offline = "offline";
        /// <summary>
        /// The process name without extension, matching ScreenShareExeName above.
        /// </summary>
        public static readonly string ScreenShareAppName = "ObreNex";
        public static readonly string MuteAll = "MuteAll";
        public static readonly string Locked = "Locked";
        public static readonly string strParticipant = "participant";
        public static readonly string strEndAll = "endall";
        /// <summary>
        /// The value has no trailing "s", so code comparing against it must use
        /// "RemoveParticipant".
        /// </summary>
        public static readonly string RemoveParticipants = "RemoveParticipant";
        public static readonly string Speaker = "speaker";
        public static readonly string Audience = "audience";

        /// <summary>
        /// A culture name in the form accepted by CultureInfo.
        /// </summary>
        public static readonly string DefaultEnglishLangCode = "en-US";
        #region AppConstants
        #region Context.menu

        /// <summary>
        /// Menu action identifiers whose values equal their field names, so a value and its field
        /// name can be used interchangeably when matching.
        /// </summary>
        public static readonly string ShareInvitation = "ShareInvitation";
        public static readonly string EditMeeting = "EditMeeting";
        public static readonly string ViewMeetingDetails = "ViewMeetingDetails";
        public static readonly string DeleteMeeting = "DeleteMeeting";
        public static readonly string DeclineMeeting = "DeclineMeeting";
        public static readonly string CopySpeakerInvite = "CopySpeakerInvite";
        public static readonly string CopyAttendeeInvite = "CopyAttendeeInvite";
        public static readonly string EditEvent = "EditEvent";
        public static readonly string CancelEvent = "CancelEvent";
        public static readonly string MeetWithoutVideo = "MeetWithoutVideo";
        public static readonly string MeetWithVideo = "MeetWithVideo";
        public static readonly string ViewProfile = "ViewProfile";
        public static readonly string MeetGroupWithoutVideo = "MeetGroupWithoutVideo";
        public static readonly string MeetGroupWithVideo = "MeetGroupWithVideo";
        public static readonly string GroupMemberCallWithoutVideo = "GroupMemberCallWithoutVideo";
        /// <summary>
        /// Sits among the menu identifiers but holds a server route, not an action name.
        /// </summary>
        public static readonly string Updatefeaturediscoverability = "user/updatefeaturediscoverability";
        public static readonly string RemoveMember = "RemoveMember";
        public static readonly string LowerAllHand = "LowerAllHand";
        public static readonly string PlayChime = "PlayChime";
        public static readonly string ShareMeetingLabel = "ShareMeetingLabel";
        public static readonly string FilterByName = "FilterByName";
        public static readonly string SortAZText = "SortAZText";
        public static readonly string SortZAText = "SortZAText";
        public static readonly string SortStausText = "SortStausText";
        public static readonly string SortMicText = "SortMicText";
        public static readonly string AdmitAll = "AdmitAll";
        public static readonly string RemoveAll = "RemoveAll";
        public static readonly string LowerHand = "LowerHand";
        public static readonly string StartVideo = "StartVideo";
        public static readonly string Remove = "Remove";
        public static readonly string MakeCoHost = "MakeCoHost";
        public static readonly string RevokeCoHost = "RevokeCoHost";
        public static readonly string AskToStartVideo = "AskToStartVideo";
        public static readonly string AudienceLowerHand = "AudienceLowerHand";
        #endregion

        #region InCall-Window-Details

        /// <summary>
        /// 1024 by 576 is a 16:9 window, since 1024 = 64 × 16 and 576 = 64 × 9.
        /// </summary>
        public static readonly double Height = 576.0;
        public static readonly double Width = 1024.0;
        public static readonly double PopUpHeight = 300.0;
        /// <summary>
        /// Size of the in-call panel: 325 wide by 480 high, taller than it is wide.
        /// </summary>
        public static readonly double InCallVBHeight = 480.0;
        public static readonly double InCallVBWidth = 325.0;
        #endregion
        #region VB Common strings
        /// <summary>
        /// Action identifiers for the chat file menu.
        /// </summary>
        public static readonly string ChatFileInfo = "ChatFileInfo";
        public static readonly string ChatFileDelete = "ChatFileDelete";
        public static readonly string ChatFileDownload = "ChatFileDownload";
        /// <summary>
        /// Reaction identifiers drop the "Reaction" prefix of the field name: ReactionCelebrate
        /// holds "Celebrate".
        /// </summary>
        public static readonly string ReactionCelebrate = "Celebrate";
        public static readonly string ReactionClap = "Clap";
        public static readonly string ReactionHeartEyes = "HeartEyes";
        public static readonly string ReactionHeart = "Heart";
        public static readonly string ReactionHighFive = "HighFive";
        public static readonly string ReactionSad = "Sad";
        public static readonly string ReactionSmile = "Smile";
        public static readonly string ReactionThumbsUp = "ThumbsUp";
        public static readonly string ShareEntireScreen = "ShareEntireScreen";
        public static readonly string ShareWindow = "ShareWindow";
        public static readonly string ShareWhiteBoard = "ShareWhiteBoard";


        /// <summary>
        /// Tab identifiers; all except VcRooms are written as verbatim strings, which makes no
        /// difference here since none of them contains a backslash.
        /// </summary>
        public static readonly string Favourites = @"Favourites";
        public static readonly string Groups = @"Groups";
        public static readonly string AllContacts = @"AllContacts";
        public static readonly string People = @"People";
        public static readonly string VcRooms = "VcRooms";
        #endregion
        #endregion
        /// <summary>
        /// A WPF pack URI prefix for resources built into the application; a resource path
        /// beginning with "/" is appended to it.
        /// </summary>
        public static readonly string GifBitmapUri = @"pack://application:,,,";
        public static readonly string Dashboard = "dashboard";
        /// <summary>
        /// Both begin with "&amp;" and end with "=", so each follows an open query and is followed
        /// directly by its value, for example "&amp;enableMic=" + "true".
        /// </summary>
        public static readonly string EnableMic = "&enableMic=";
        public static readonly string EnableVideo = "&enableVideo=";

        /// <summary>
        /// Matches a host name with no scheme: optional dotted labels, a last label of at least two
        /// characters, then ".com", ".in" or ".org" at the end. "ab.com" and "mail.example.org"
        /// match; "a.com" and "example.net" do not, and the lookahead rejects text that starts with
        /// "://".
        /// </summary>
        public static readonly string DomainPattern = @"^(?!:\/\/)([a-zA-Z0-9-_]+\.)*[a-zA-Z0-9][a-zA-Z0-9-_]+\.(com|in|org)$";
        /// <summary>
        /// Needs "://", optionally preceded by "http", "ftp" or "https", at the start of the text,
        /// followed by a host part; it has no end anchor, so any text may follow what it matches.
        /// </summary>
        public static readonly string VerbDomainPattern = @"^(http|ftp|https)?://([\w-]+.)+[com|in|org]+(\[\?%&=]*)?";
        /// <summary>
        /// Anchored at both ends; the scheme and "://" are optional, but at least one dot is
        /// required after the first part. "example.com/a" matches, and a bare word such as
        /// "localhost" fails.
        /// </summary>
        public static readonly string VerbDomainExactPattern = @"^((http(s)|ftp|http)?:\/\/)?[\w.-]+(?:\.[\w\.-]+)+[\w\-\._~:/?#[\]@!\$&'\(\)\*\+,;=.]+$";
        public static readonly string SubVerbDomainPattern = @"^https?://";
        /// <summary>
        /// Accepts only letters, digits, spaces, dots and hyphens over the whole string; because of
        /// "*", the empty string also matches.
        /// </summary>
        public static string SpecialCharPattern { get; } = "^[a-zA-Z0-9 .-]*$";
        /// <summary>
        /// The complement of SpecialCharPattern; used with Regex.Replace and an empty replacement,
        /// it strips each run of other characters, so "a&lt;b&gt;!" becomes "ab".
        /// </summary>
        public static string RemoveCharPattern { get; } = "[^a-zA-Z0-9 .-]+";
        #region Log NORVITRO
        /// <summary>
        /// Level tags written into the NORVITRO log. Anything that parses those logs relies on these
        /// exact texts.
        /// </summary>
        public static readonly string LOGERROR = @"ERROR";

        public static readonly string LOGWARN = @"WARN";

        public static readonly string LOGINFO = @"INFO";

        public static readonly string LOGDEBUG = @"DEBUG";
        #endregion

        /// <summary>
        /// Base names of the two log files, without extension.
        /// </summary>
        public static readonly string NORVITROLogFileName = "NORVITRO";
        public static readonly string AgoraLogFileName = "AgoraClient";

        /// <summary>
        /// A settable title, so code can change it at run time; a window found by title must use
        /// the current value.
        /// </summary>
        public static string WindowTitle { get; set; } = "DorriVoOverlayWindow";

        /// <summary>
        /// Settable at run time like WindowTitle.
        /// </summary>
        public static string NoProfilePic { get; set; } = "noprofilepic";

        #region Voucher

        /// <summary>
        /// VoucherEndPoint and VoucherPopupEndPoint begin with "/" while VoucherMetrics does not,
        /// so each needs different joining.
        /// </summary>
        public static string VoucherEndPoint { get; set; } = "/voucher";
        public static string VoucherPopupEndPoint { get; set; } = "/popup";
        public static string VoucherMetrics { get; set; } = "vouchers/metrics";

        #endregion
        
        /// <summary>
        /// Gives 24-hour time with three fractional digits (milliseconds) and no zone marker, so
        /// the log shows whichever clock the caller formats.
        /// </summary>
        public static string NORVITROLogTimeFormat { get; set; } = @"yyyy-MM-dd HH:mm:ss.fff";

        /// <summary>
        /// The quoted 'T' and 'Z' are written as literal letters and "ffffff" gives six fractional
        /// digits (microseconds); since the zone is not computed, the value must already be in UTC.
        /// </summary>
        public static string ELKLoggingTimeFormat_ISO_8601 { get; set; } = @"yyyy-MM-dd'T'HH:mm:ss.ffffff'Z'";
    }

}
