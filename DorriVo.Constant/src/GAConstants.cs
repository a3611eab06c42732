/*
 * Holds the fixed text values that other code reads by field name, as one static class of static
 * readonly string fields with no methods and no other state. Nothing here formats, sends or checks
 * a value; callers take the text as it stands. Several fields share the same text, many texts are
 * prefixes or substrings of others, and case, spacing and word joining vary from one value to the
 * next. Any code that compares, groups or parses these values must therefore work on the exact
 * characters and not on the field names. A few values are not plain labels: a composite format
 * string, a number held as text and a two-space separator.
 */
namespace DorriVo.Constant
{
    /// <summary>
    /// Fixed labels sent to the usage analytics. They are static readonly rather than const, so
    /// callers read the value at runtime instead of having it copied into their own assemblies. The
    /// exact text, including case, spacing and spelling, is what gets reported, so editing a value
    /// starts a new series in the reports instead of continuing the old one.
    /// </summary>
    public static class GAConstants
    {
        /// <summary>
        /// The class has no static constructor, so these initializers run in the order written, no
        /// later than the first read of any field. Every value is a string literal, so
        /// initialization cannot throw.
        /// </summary>
        public static readonly string GA_AppStart = "Application Start";
        public static readonly string GA_Home = "Home";
        /// <summary>
        /// "Inside Call" is the leading text of many other values, such as GA_ShareScreenClicked,
        /// GA_StopShare, GA_InsideCallHelp and GA_InsideCallChatAttachment. A
        /// StartsWith(GA_InsideCall) test therefore matches all of them, while an equality test
        /// matches only this field.
        /// </summary>
        public static readonly string GA_InsideCall = "Inside Call";
        /// <summary>
        /// GA_Conference holds the same characters, so string == between the two returns true and
        /// both give the same hash code. Calling Dictionary.Add with both fields as keys throws
        /// ArgumentException on the second call.
        /// </summary>
        public static readonly string GA_Meetings = "Meetings";
        /// <summary>
        /// Four values begin with "Contact Request": this one, GA_RejectContactRequest, and the
        /// plural GA_ContactRequests and GA_ContactRequestsClick. A StartsWith("Contact Request")
        /// test matches all four, so telling accepted and rejected apart needs the full text.
        /// </summary>
        public static readonly string GA_AcceptContactRequest = "Contact Request Accepted";
        public static readonly string GA_AcceptWaiting = "Waiting Room Accept";
        public static readonly string GA_AddContact = "Add a Contact";
        public static readonly string GA_addmembertogroup = "Add Member to Group";
        public static readonly string GA_AddRoom = "Add Room";
        public static readonly string GA_AddToDorrivo = "Add to DorriVo";
        public static readonly string GA_AdminApproved = "Admin Approved";
        public static readonly string GA_AdmitAll = "Waiting Room Admit All";
        public static readonly string GA_AudioSettings = "Audio Settings";
        public static readonly string GA_CallConnect = "Call Connected";
        public static readonly string GA_CallEnd = "Call End";
        /// <summary>
        /// The text is "Decline", not a form of the field name, so a lookup by text must use that
        /// word.
        /// </summary>
        public static readonly string GA_CallRejected = "Decline";
        /// <summary>
        /// This value, GA_ChatData, GA_GData, GA_VData, GA_FavouriteData and GA_ScheduleMeetData
        /// all end in " Loading". EndsWith(" Loading") picks out exactly these six, and no other
        /// value in the class ends that way.
        /// </summary>
        public static readonly string GA_CData = "Contacts Data Loading";
        public static readonly string GA_Chat = "Chat";
        public static readonly string GA_ChatData = "Chats Loading";
        public static readonly string GA_ChatHistory = "Chat History";
        public static readonly string GA_ChatMessage = "Send Message";
        public static readonly string GA_ChatOpend = "Chat Opened";
        public static readonly string GA_ChatWithGroup = "Group Chat";
        /// <summary>
        /// One text covers both directions, so the value alone does not say whether audio went on
        /// or off.
        /// </summary>
        public static readonly string GA_ClickedonMicicon = "Participant Audio On/Off";
        public static readonly string GA_CodeEntered = "Invite Code Entered";
        public static readonly string GA_CompanyDomain = "Sign In with Company Domain";
        /// <summary>
        /// Has the same text as GA_Meetings, so the two fields cannot be told apart in reports.
        /// </summary>
        public static readonly string GA_Conference = "Meetings";
        public static readonly string GA_ContactProfile = "Contact Profile";
        public static readonly string GA_ContactRequests = "Contact Requests";
        public static readonly string GA_ContactRequestsClick = "Contact Requests Clicked";
        public static readonly string GA_Contacts = "Contacts";
        public static readonly string GA_ContactStarred = "Contact Starred";
        /// <summary>
        /// The text is "Send Contact Request" and carries no success or failure word, so the
        /// outcome cannot be read from this value alone.
        /// </summary>
        public static readonly string GA_Contactsuccess = "Send Contact Request";
        public static readonly string GA_ContactUnstarred = "Contact Unstarred";
        public static readonly string GA_CopiedtoClipboard = "Copy Link to Clipboard";
        public static readonly string GA_CreateGroup = "Create a Group";
        /// <summary>
        /// Has the same text as GA_ScheduleMeet.
        /// </summary>
        public static readonly string GA_CreateScheduleMeeting = "Schedule Meeting";
        public static readonly string GA_DeleteBreakoutRoom = "Delete Breakout Room";
        /// <summary>
        /// The trailing space is part of the reported label. Trimming it would split this event
        /// from its earlier data.
        /// </summary>
        public static readonly string GA_DeleteGroup = "Group Delete ";
        public static readonly string GA_DeleteMeeting = "Delete Scheduled Meeting";
        public static readonly string GA_DialVCRoom = "Dial out to VC Room";
        public static readonly string GA_EditGroup = "Group Edit";
        public static readonly string GA_EditMeeting = "Edit Meeting";
        /// <summary>
        /// "Edit PMI Clicked" begins with this text, so a prefix test on GA_EditPMI also matches
        /// GA_EditPMIClick. The same holds for GA_ViewProfile and GA_ViewProfileClick, and for
        /// GA_SignUp and GA_SignUpClick.
        /// </summary>
        public static readonly string GA_EditPMI = "Edit PMI";
        public static readonly string GA_EditPMIClick = "Edit PMI Clicked";
        public static readonly string GA_EndMeeting = "End Meeting for Everyone";
        public static readonly string GA_MeetingDuration = "Duration of Meeting";
        /// <summary>
        /// Lower-case token, kept alongside GA_screenview and GA_timing. Keep its case exactly as
        /// it is.
        /// </summary>
        public static readonly string GA_event = "event";
        /// <summary>
        /// GA_LoadExtrernalContact contains this text, so Contains(GA_ExtrernalContact) matches
        /// both values. Only an equality test keeps them apart.
        /// </summary>
        public static readonly string GA_ExtrernalContact = "Extrernal Contact";
        /// <summary>
        /// Sign-in values come in two forms, "Sign In - X" and "Sign In with X". This value and
        /// GA_SignInGoogle use the dash form, while GA_GoogleSignIn and GA_SigninwithFacebook use
        /// "with". The two values for one provider are therefore different strings.
        /// </summary>
        public static readonly string GA_FacebookSignIn = "Sign In - Facebook";
        public static readonly string GA_FavouriteData = "Favourites Loading";
        public static readonly string GA_Feedback = "Feedback";
        public static readonly string GA_ForgotPassword = "Forgot Password";
        public static readonly string GA_GData = "Groups Data Loading";
        public static readonly string GA_GeneralSettings = "General Settings";
        public static readonly string GA_GoogleSignIn = "Sign In with Google";
        /// <summary>
        /// The grant and revoke texts share no common wording: "Make Co-Host-Specific Participant"
        /// against "Revoke Host Rights To  Participant". Only the field names pair them.
        /// </summary>
        public static readonly string GA_GrantHostRightsParticipant = "Make Co-Host-Specific Participant";
        public static readonly string GA_Group = "Groups";
        public static readonly string GA_GroupProfile = "Group Profile";
        /// <summary>
        /// Has the same text as GA_Group.
        /// </summary>
        public static readonly string GA_GroupsTab = "Groups";
        public static readonly string GA_GroupStarred = "Group Starred";
        public static readonly string GA_GroupTabClick = "Groups Tab clicked";
        public static readonly string GA_GroupUnStarred = "Group Unstarred";
        public static readonly string GA_GroupVideoCall = "Group Video Call";
        public static readonly string GA_GuestLoginfail = "Guest Login (status = fail)";
        public static readonly string GA_GuestLoginsuccess = "Guest Login (status = success)";
        public static readonly string GA_IncomingCall = "Incoming Call";
        public static readonly string GA_InvitationClicked = "Copy Invitation Clicked";
        public static readonly string GA_Invite = "Click on Invite";
        public static readonly string GA_InvitedParticipant = "Participant Invite";
        public static readonly string GA_InviteInsideCall = "Invite People";
        public static readonly string GA_InviteOther = "Invite Other";
        public static readonly string GA_InviteVTC = "Add Inoperable VTC";
        public static readonly string GA_IsOTTValidUser = "Check OTT User";
        public static readonly string GA_TaltalixCloud = "Taltalix Cloud";
        /// <summary>
        /// This field's text ends in "clicked", while GA_JoinClicked holds "Join with Meeting ID".
        /// Choose between the two by the text each carries, not by the name.
        /// </summary>
        public static readonly string GA_Join = "Join clicked";
        public static readonly string GA_JoinClicked = "Join with Meeting ID";
        /// <summary>
        /// "Join as a Guest" begins GA_JoinGuestwithURL, GA_JoinGuestwithIdPassword,
        /// GA_JoinGuestMeetingError, the four Join as a Guest-Video/Audio values,
        /// GA_JoinGuestSettings and GA_JoinAsGuestDeeplinking. GA_JoinGuestClicked, "Join as Guest
        /// with Meeting ID", has no "a" after "as", so it does not match that prefix.
        /// </summary>
        public static readonly string GA_JoinGuest = "Join as a Guest";
        public static readonly string GA_JoinGuestClicked = "Join as Guest with Meeting ID";
        public static readonly string GA_JoinGuestwithURL = "Join as a Guest with Meeting URL";
        public static readonly string GA_JoinGuestwithIdPassword = "Join as a Guest with Meeting ID and Password";
        public static readonly string GA_JoinGuestMeetingError = "Join as a Guest Error Password Verification Failed";
        public static readonly string GA_RememberMeOnGuest = "Remember Me selected";
        public static readonly string GA_JoinwithURL = "Join a Meeting with Meeting URL";
        public static readonly string GA_JoinWithIdPassword = "Join a Meeting with Meeting ID and Password";
        public static readonly string GA_LeaveGroup = "Leave Group";
        public static readonly string GA_LeaveMeeting = "Leave Meeting";
        public static readonly string GA_LeaveRoom = "Leave Breakout Room";
        /// <summary>
        /// The trailing space and the spelling are part of the reported label.
        /// </summary>
        public static readonly string GA_LoadExtrernalContact = "Load Extrernal Contacts ";
        public static readonly string GA_LockMeeting = "Lock Meeting";
        public static readonly string GA_Login = "Login";
        public static readonly string GA_MarkAsMessage = "Read Message";
        public static readonly string GA_MeetingJoinError = "Meeting Join Error";
        public static readonly string GA_MeetwithoutVideo = "Meet without Video";
        /// <summary>
        /// Has the same text as GA_VideoCall.
        /// </summary>
        public static readonly string GA_MeetWithVideo = "Video Call";
        public static readonly string GA_MembersToGroup = "Invite Contact to Group";
        public static readonly string GA_MemToInstantGroup = "Invite Others to Chat";
        public static readonly string GA_MessagePopUp = "Message PopUp";
        /// <summary>
        /// This text runs its words together, while GA_ParticipantMovedBR uses spaces ("Participant
        /// Moved to BR"). The two share no prefix beyond "Participant", and a word split yields one
        /// token here.
        /// </summary>
        public static readonly string GA_MovedtoAnotherBR = "ParticipantMovedtoAnotherBR";
        /// <summary>
        /// Ordinal matching is case-sensitive. "Force Mute All".Contains("Mute") is true, but
        /// "Unmute All".Contains("Mute") is false because "mute" there is lower case.
        /// GA_MinimizeCallCommand and GA_OpenUnmuteAll also contain "Mute".
        /// </summary>
        public static readonly string GA_Mute = "Mute";
        public static readonly string GA_NewMeetingStart = "New Meeting Start";
        /// <summary>
        /// "New Meeting Started" begins with "New Meeting Start", so StartsWith(GA_NewMeetingStart)
        /// matches both fields. Only equality separates them.
        /// </summary>
        public static readonly string GA_NewMeetingStarted = "New Meeting Started";
        public static readonly string GA_OpenUnmuteAll = "Open Undo Force Mute";
        public static readonly string GA_OpenWindow = "Opening Window";
        public static readonly string GA_OTPSent = "OTP Sent";
        public static readonly string GA_ParticipantMovedBR = "Participant Moved to BR";
        public static readonly string GA_ParticipantPanel = "Participant Panel";
        public static readonly string GA_ParticipantsMute = "Mute All";
        public static readonly string GA_ParticipantsUnMute = "Unmute All";
        public static readonly string GA_ParticipantsForceMute = "Force Mute All";
        public static readonly string GA_ParticipantsForceUnmute = "Force Unmute All";
        public static readonly string GA_ParticipantVideoStop = "Video off - specific participant";
        /// <summary>
        /// The video-on and audio-on values begin "Request for", while the matching off values
        /// begin "Video off" or "Audio off". An on/off pair therefore shares no common prefix.
        /// </summary>
        public static readonly string GA_ParticipantVideoStart = "Request for Video on";
        public static readonly string GA_ParticipantAudioOn = "Request for Audio on";
        public static readonly string GA_ParticipantAudioOff = "Audio off - specific participant";
        public static readonly string GA_PasswordResetClick = "Click on Send Password Reset Link";
        public static readonly string GA_PMI = "Click on PMI Settings";
        public static readonly string GA_PreLog = "Introduction";
        public static readonly string GA_Preview = "Self View";
        public static readonly string GA_ProfileSettings = "Profile Settings";
        public static readonly string GA_ReadyForCall = "Ready For Call";
        public static readonly string GA_RecordingStarted = "Recording Started";
        public static readonly string GA_RecordingStopped = "Recording Stopped";
        public static readonly string GA_RefreshMeeting = "Meetings Refresh";
        /// <summary>
        /// Some values are single joined words with no spaces, such as this one,
        /// GA_ChangePassword's "ChangePassword" and GA_EventCustomRedirectUrl's
        /// "CustomRedirectUrl". Splitting on spaces yields one token for each of them.
        /// </summary>
        public static readonly string GA_RefreshToken = "RefreshToken";
        public static readonly string GA_RejectContactRequest = "Contact Request Rejected";
        public static readonly string GA_RejectWaiting = "Waiting Room Reject";
        public static readonly string GA_RemoveParticipant = "Remove-Specific Participant";
        /// <summary>
        /// "VC UnStarred" has a capital S, while GA_ContactUnstarred and GA_GroupUnUnStarred's
        /// counterpart text "Group Unstarred" do not. Grouping un-star values across VC, contact
        /// and group types therefore needs a case-insensitive comparison.
        /// </summary>
        public static readonly string GA_RemoveVCFavourites = "VC UnStarred";
        public static readonly string GA_ReportProblem = "Report a Problem";
        public static readonly string GA_ResendEmail = "Resend Email";
        /// <summary>
        /// The double space between "To" and "Participant" is part of the reported label.
        /// </summary>
        public static readonly string GA_RevokeHostRightsParticipant = "Revoke Host Rights To  Participant";
        public static readonly string GA_RoomDetails = "Waiting Room Details";
        public static readonly string GA_RoomDetailsFetched = "Room Details Fetched";
        /// <summary>
        /// Click values end in either "clicked" or "Clicked". This one, GA_Join, GA_GroupTabClick,
        /// GA_ShowHostInfo, GA_InsideCallChatClicked and GA_ParticipantClicked use lower case. An
        /// ordinal EndsWith("Clicked") misses these, for example "Save clicked".
        /// </summary>
        public static readonly string GA_SaveClick = "Save clicked";
        public static readonly string GA_Schedule = "Schedule Clicked";
        /// <summary>
        /// GA_ScheduleMeetData, "Schedule Meeting Loading", begins with this text, so a prefix test
        /// also matches it. GA_Schedule holds "Schedule Clicked" and does not.
        /// </summary>
        public static readonly string GA_ScheduleMeet = "Schedule Meeting";
        public static readonly string GA_ScheduleMeetData = "Schedule Meeting Loading";
        public static readonly string GA_screenview = "screenview";
        public static readonly string GA_SearchClicked = "Search Clicked";
        public static readonly string GA_SearchRecentCallHistory = "Search Recent Call History";
        public static readonly string GA_SendInvitation = "Send Meeting Invitation";
        /// <summary>
        /// The text is "Resend OTP". It shares only the word "OTP" with GA_OTPSent and
        /// GA_VerifyOTP.
        /// </summary>
        public static readonly string GA_SendOTP = "Resend OTP";
        public static readonly string GA_Settings = "Settings";
        public static readonly string GA_SettingsClick = "Click on Settings";
        /// <summary>
        /// This value and GA_ShareScreenParticularApp both begin with GA_ShareScreenClicked's text,
        /// followed by " - Entire Screen" or " - Particular App". A prefix test on
        /// GA_ShareScreenClicked matches all three values.
        /// </summary>
        public static readonly string GA_ShareScreen = "Inside Call Start Screen Share - Entire Screen";
        public static readonly string GA_ShareScreenClicked = "Inside Call Start Screen Share";
        public static readonly string GA_ShareScreenParticularApp = "Inside Call Start Screen Share - Particular App";
        public static readonly string GA_ShareWhiteboard = "Share Whiteboard";
        public static readonly string GA_ShowHostInfo = "Information Icon clicked";
        /// <summary>
        /// "Sign In" is the leading text of every "Sign In - X", "Sign In with X" and "Sign In
        /// Clicked" value. GA_Signout, "Signout", is a single word and does not match that prefix.
        /// </summary>
        public static readonly string GA_Sign = "Sign In";
        public static readonly string GA_SignInClick = "Sign In Clicked";
        public static readonly string GA_SignInGoogle = "Sign In - Google";
        public static readonly string GA_SignInwithEmail = "Sign In with Email";
        public static readonly string GA_SigninwithFacebook = "Sign In with Facebook";
        public static readonly string GA_SignInwithMobile = "Sign In with Mobile";
        public static readonly string GA_Signout = "Signout";
        public static readonly string GA_SignUp = "Sign Up";
        public static readonly string GA_SignUpClick = "Sign Up Clicked";
        public static readonly string GA_SignupEmail = "Sign Up with Email";
        public static readonly string GA_SignupMobile = "Sign Up with Mobile";
        public static readonly string GA_Socket = "Socket";
        public static readonly string GA_StartBreakoutSession = "Start Breakout Session";
        /// <summary>
        /// The trailing space is part of the reported label, so "Start a Meeting" without it counts
        /// as a different event.
        /// </summary>
        public static readonly string GA_StartMeeting = "Start a Meeting ";
        /// <summary>
        /// This value begins with GA_StartMeeting's text, including its trailing space. "Start a
        /// Meeting with Personal Meeting ID".StartsWith("Start a Meeting ") is true, and the same
        /// holds for GA_StartOneTimeMeeting.
        /// </summary>
        public static readonly string GA_StartPMI = "Start a Meeting with Personal Meeting ID";
        public static readonly string GA_StartOneTimeMeeting = "Start a Meeting with One Time Meeting ID";
        public static readonly string GA_FeedbackReasons = "Feedback Reasons";
        public static readonly string GA_StartVideo = "Start Video";
        public static readonly string GA_StopShare = "Inside Call Stop Screen Share";
        public static readonly string GA_StopVideo = "Stop Video";
        public static readonly string GA_StorageService = "Storage Service";
        /// <summary>
        /// "Post Call Feedback" contains GA_Feedback's text, as does GA_FeedbackReasons, so
        /// Contains("Feedback") matches all three.
        /// </summary>
        public static readonly string GA_SubmitFeedback = "Post Call Feedback";
        public static readonly string GA_SuccessfullyJoinedBR = "Successfully Joined BR";
        public static readonly string GA_TakeVersionUpdate = "Updated to latest version";
        public static readonly string GA_TestMic = "Test Mic";
        public static readonly string GA_TestSpeaker = "Test Speaker";
        public static readonly string GA_timing = "timing";
        public static readonly string GA_UnAssignAll = "Unassign All";
        /// <summary>
        /// The lock and unlock texts use different word orders, "Lock Meeting" against "Meeting
        /// Unlocked", so neither is a prefix or suffix of the other.
        /// </summary>
        public static readonly string GA_UnLockMeeting = "Meeting Unlocked";
        public static readonly string GA_UnMute = "Unmute";
        public static readonly string GA_Updates = "APP updates";
        public static readonly string GA_UserProfileDetails = "User Profile Details";
        public static readonly string GA_VCFavourites = "VC Starred";
        public static readonly string GA_VCProfile = "VC Profile";
        public static readonly string GA_VCVideoCall = "VC Video Call";
        public static readonly string GA_VData = "VC Data Loading";
        public static readonly string GA_VerifyOTP = "Verify OTP";
        /// <summary>
        /// EndsWith("Video Call") matches this value, GA_MeetWithVideo, GA_GroupVideoCall and
        /// GA_VCVideoCall. GA_VideoCallCompleted holds "Call Completed" and does not match.
        /// </summary>
        public static readonly string GA_VideoCall = "Video Call";
        /// <summary>
        /// "Call Completed" and GA_CallEnd's "Call End" share only the word "Call".
        /// </summary>
        public static readonly string GA_VideoCallCompleted = "Call Completed";
        public static readonly string GA_VideoConnectorStarted = "Video Connector Started";
        public static readonly string GA_VideoConnectorStarting = "Video Connector Starting";
        public static readonly string GA_VideoSettings = "Video Settings";
        public static readonly string GA_ViewProfile = "View Profile";
        public static readonly string GA_ViewProfileClick = "View Profile Clicked";
        /// <summary>
        /// "Waiting Room" begins GA_AcceptWaiting, GA_AdmitAll, GA_RejectWaiting and
        /// GA_RoomDetails, so "Waiting Room Admit All".StartsWith("Waiting Room") is true.
        /// GA_LeftWaitingRoom uses lower case ("User left waiting room") and does not match.
        /// </summary>
        public static readonly string GA_WaitingRoom = "Waiting Room";
        /// <summary>
        /// Here the first two words are joined, so "TaltalixCloud Session Token Home
        /// EncDcry".Contains(GA_TaltalixCloud) is false, because that field has a space between
        /// them.
        /// </summary>
        public static readonly string GA_TaltalixCloudSessionToken_Home_EncDcry = "TaltalixCloud Session Token Home EncDcry";
        public static readonly string GA_AppConfig = "App Config";
        public static readonly string GA_ChangePassword = "ChangePassword";
        public static readonly string GA_InvitationFlow = "Invitation Flow";
        public static readonly string GA_InviteByEmail = "Invite by Email";
        public static readonly string GA_EventCustomRedirectUrl = "CustomRedirectUrl";
        public static readonly string GA_Email = "Email";
        public static readonly string GA_DirectJoinConference = "DirectJoinConference";
        public static readonly string GA_ParticipantServerVideoStatusReceived = "ParticipantServerVideoStatusReceived";
        /// <summary>
        /// A diagnostic message, not an action label. Its text is reported as written.
        /// </summary>
        public static readonly string GA_Requestjiometid = "waiting request dorrivoId or member name null";
        public static readonly string GA_ExitPlayChimePlayed = "Exit Play Chime Played";
        public static readonly string GA_FreeEmailSignup = "Free Email Signup";
        public static readonly string GA_Favourites = "Favourites";
        /// <summary>
        /// GA_GuestLoginfail and GA_GuestLoginsuccess both begin with this text. Their parentheses,
        /// spaces and "=" are literal characters of the value.
        /// </summary>
        public static readonly string GA_GuestLogin = "Guest Login";
        /// <summary>
        /// "Join a Meeting" begins GA_JoinwithURL, GA_JoinWithIdPassword, the four Join a
        /// Meeting-Video/Audio values, GA_JoinMeetingSettings and GA_JoinMeetingDeeplinking. A
        /// prefix test on this field matches all of them.
        /// </summary>
        public static readonly string GA_JoinAMeeting = "Join a Meeting";
        /// <summary>
        /// The trailing full stop is part of the reported label.
        /// </summary>
        public static readonly string GA_ConnectionTimeOutError = "Connection Time Out Error.";

        /// <summary>
        /// A number stored as a string, so it must be parsed before any size comparison. For
        /// example, 10 MB is 10 × 1024 × 1024 = 10,485,760 bytes.
        /// </summary>
        public static readonly string GA_SingleFileSizeLimitInMB = "10";
        public static readonly string GA_ChatMedia = "Chat Media";
        public static readonly string GA_SmallImages = "Small Images";
        /// <summary>
        /// This is the only field here without the GA_ prefix, so a search for that prefix misses
        /// it. Its text spells "Vidyo" in full, unlike the field name.
        /// </summary>
        public static readonly string VidyConnectorTimerException = "Vidyo Connector Timer Exception";
        public static readonly string GA_Webinar = "Webinar";
        /// <summary>
        /// The inside- and outside-call attachment texts differ only in their first word, and both
        /// end in "Call Chat Attachment".
        /// </summary>
        public static readonly string GA_InsideCallChatAttachment = "Inside Call Chat Attachment";
        public static readonly string GA_OutsideCallChatAttachment = "Outside Call Chat Attachment";
        /// <summary>
        /// The upload and download values differ only in their verb and their final word, so
        /// EndsWith("Failed") picks out both failure values.
        /// </summary>
        public static readonly string GA_UploadFileSuccessfully = "Upload File Successfully";
        public static readonly string GA_UploadFileFailed = "Upload File Failed";
        public static readonly string GA_DownloadFileSuccessfully = "Download File Successfully";
        public static readonly string GA_DownloadFileFailed = "Download File Failed";
        /// <summary>
        /// StartsWith(GA_NoAudioFromMicDetected) matches this value, the three state values and the
        /// workaround-failed value. The two success values begin "Audio starting flowing" and do
        /// not match.
        /// </summary>
        public static readonly string GA_NoAudioFromMicDetected = "No Audio From Mic Detected";
        public static readonly string GA_NoAudioFromMicDetectedState1 = "No Audio From Mic Detected - init state";
        public static readonly string GA_NoAudioFromMicDetectedState2 = "No Audio From Mic Detected - workaround state2";
        public static readonly string GA_NoAudioFromMicDetectedState3 = "No Audio From Mic Detected - workaround state3";
        /// <summary>
        /// The number in these two names does not follow declaration order: Success2 comes first
        /// and holds "without workaround", while Success1 holds "after workaround".
        /// </summary>
        public static readonly string GA_NoAudioFromMicDetectedWorkaroundStateSuccess2 = "Audio starting flowing without workaround";
        public static readonly string GA_NoAudioFromMicDetectedWorkaroundStateSuccess1 = "Audio starting flowing after workaround";
        public static readonly string GA_NoAudioFromMicDetectedWorkaroundStateFailure = "No Audio From Mic Detected - workaround step failed";
        /// <summary>
        /// Two spaces, used as a separator when labels are joined. For example, "Audio Error" +
        /// GA_StringSpace + "Red" gives "Audio Error  Red".
        /// </summary>
        public static readonly string GA_StringSpace = "  ";

        /// <summary>
        /// Both "Start a Event" and GA_StartMeeting begin with "Start a ", so a prefix test that
        /// short matches meeting and event start values alike.
        /// </summary>
        public static readonly string GA_StartEvent = "Start a Event";
        /// <summary>
        /// These webinar and event values are joined words with no spaces, unlike most other
        /// labels.
        /// </summary>
        public static readonly string GA_EventCategorytypes = "EventCategory Types";
        public static readonly string GA_EventTags = "EventTags";
        public static readonly string GA_WebinarRegField = "WebinarRegistrationFields";
        public static readonly string GA_WebinarSendRegFields = "WebinarSendRegistrationFields";
        public static readonly string GA_ExpectedAttendee = "Expected Attendee Count";

        /// <summary>
        /// Has the same text as GA_JoinAMeeting.
        /// </summary>
        public static readonly string GA_JoinMeetingPage = "Join a Meeting";
        /// <summary>
        /// The hyphen sits where GA_StartMeeting has its trailing space, so "Start a Meeting-Video
        /// On".StartsWith(GA_StartMeeting) is false. These four values and GA_StartMeetingSettings
        /// match only the shorter "Start a Meeting".
        /// </summary>
        public static readonly string GA_StartMettingVideoOn = "Start a Meeting-Video On";
        public static readonly string GA_StartMettingVideoOff = "Start a Meeting-Video Off";
        public static readonly string GA_StartMettingAudioOn = "Start a Meeting-Audio On";
        public static readonly string GA_StartMettingAudioOff = "Start a Meeting-Audio Off";
        public static readonly string GA_ShareLinkViaOutlook = "Share Link via Outlook";

        /// <summary>
        /// Unlike the Start case, "Join a Meeting-Video On".StartsWith(GA_JoinAMeeting) is true,
        /// because GA_JoinAMeeting has no trailing space.
        /// </summary>
        public static readonly string GA_JoinMettingVideoOn = "Join a Meeting-Video On";
        public static readonly string GA_JoinMettingVideoOff = "Join a Meeting-Video Off";
        public static readonly string GA_JoinMettingAudioOn = "Join a Meeting-Audio On";
        public static readonly string GA_JoinMettingAudioOff = "Join a Meeting-Audio Off";

        public static readonly string GA_JoinGuestMettingVideoOn = "Join as a Guest-Video On";
        public static readonly string GA_JoinGuestMettingVideoOff = "Join as a Guest-Video Off";
        public static readonly string GA_JoinGuestMettingAudioOn = "Join as a Guest-Audio On";
        public static readonly string GA_JoinGuestMettingAudioOff = "Join as a Guest-Audio Off";

        /// <summary>
        /// Contains("Breakout Room") matches the delete, leave, rename, add-participants and
        /// enter-specific values. It does not match GA_SuccessBreakoutRoom
        /// ("Success_BreakoutRoom"), GA_StartBreakoutSession, or the values that use "BR".
        /// </summary>
        public static readonly string GA_BreakoutRoom = "Breakout Room";
        public static readonly string GA_RenameBreakoutRoom = "Rename Breakout Room";

        public static readonly string GA_BreakoutRoomAddParticipants = "Add Participants to Breakout Room";
        public static readonly string GA_BreakoutRoomMoveParticipants = "Move Participant to other Room";


        /// <summary>
        /// These use "Dialout to VCRoom-", while GA_DialVCRoom holds "Dial out to VC Room".
        /// "Dialout to VCRoom-SIP".StartsWith(GA_DialVCRoom) is false.
        /// </summary>
        public static readonly string GA_DialVCRoomSIP = "Dialout to VCRoom-SIP";
        public static readonly string GA_DialVCRoomH = "Dialout to VCRoom-H.323";

        /// <summary>
        /// The allow and deny values differ only in their first word, and each pair ends in "Host
        /// to Start Video" or "Host to Start Audio".
        /// </summary>
        public static readonly string GA_AllowHostToStartVideo = "Allow Host to Start Video";
        public static readonly string GA_DenyHostToStartVideo = "Deny Host to Start Video";

        public static readonly string GA_AllowHostToStartAudio = "Allow Host to Start Audio";
        public static readonly string GA_DenyHostToStartAudio = "Deny Host to Start Audio";

        /// <summary>
        /// "deselected" ends in "selected", so EndsWith("selected") matches both chime values and
        /// also GA_RememberMeOnGuest. An exact comparison is needed to tell them apart.
        /// </summary>
        public static readonly string GA_PlayEntryExitChimeSelected = "Play Entry/Exit Chime selected";
        public static readonly string GA_PlayEntryExitChimeDeselected = "Play Entry/Exit Chime deselected";

        public static readonly string GA_LowerAllHands = "Lower All Hands";
        public static readonly string GA_FilterByName = "Filter by Name";
        /// <summary>
        /// Both fields hold "Sort by" texts, so by value they group with GA_SortByCameraStatus and
        /// GA_SortByMicStatus rather than with GA_FilterByName.
        /// </summary>
        public static readonly string GA_FilterByNameAToZ = "Sort by Name (A-Z)";
        public static readonly string GA_FilterByNameZToA = "Sort by Name (Z-A)";
        public static readonly string GA_SortByCameraStatus = "Sort by Camera Status";
        public static readonly string GA_SortByMicStatus = "Sort by Mic Status";
        /// <summary>
        /// Contains(GA_ParticipantPanel) matches this value, GA_CloseparticipantPanel,
        /// GA_ParticipantClicked and GA_ParticipantPanel itself.
        /// </summary>
        public static readonly string GA_ShareMeeting = "Share Meeting-Participant Panel";
        public static readonly string GA_CloseparticipantPanel = "Close Participant Panel";
        
        /// <summary>
        /// GA_LowerAllHands, "Lower All Hands", does not contain "Lower Hand", so a substring test
        /// on one does not find the other.
        /// </summary>
        public static readonly string GA_InsideCallHandRaise = "Raise Hand";
        public static readonly string GA_InsideCallLowerHand = "Lower Hand";
        public static readonly string GA_InsideCallHelp = "Inside Call Help";
        public static readonly string GA_InsideCallFullScreen = "Full Screen Mode";
        public static readonly string GA_InsideCallAudioSettings = "Inside Call Audio Settings";
        public static readonly string GA_InsideCallVideoSettings = "Inside Call Video Settings";
        /// <summary>
        /// Both values contain "Audio-only Mode" and differ only in the leading "Enable" or
        /// "Disable".
        /// </summary>
        public static readonly string GA_InsideCallAudioOnlyMode = "Enable Audio-only Mode";
        public static readonly string GA_InsideCallAudioOnlyModeDisable = "Disable Audio-only Mode";
        /// <summary>
        /// This is a plain label, distinct from the formatted GA_NumberOfTiles text that carries
        /// the chosen count.
        /// </summary>
        public static readonly string GA_ChangeMaxNumberOfTiles = "Change Maximum Number of Tiles";
        public static readonly string GA_SwitchToGridLayout = "Switch to Grid Layout";
        public static readonly string GA_SwitchToActiveSpeakerLayout = "Switch to Active Speaker Layout";
        
        public static readonly string GA_HideNonVideoParticipants = "Hide Non-Video Participants";
        public static readonly string GA_ShowNonVideoParticipants = "Show Non-Video Participants";
        
        /// <summary>
        /// A composite format string. string.Format(GA_NumberOfTiles, 9) gives "Change the Max
        /// Video Tiles in Grid layout = 9". Sending it without formatting reports the literal
        /// "{0}".
        /// </summary>
        public static readonly string GA_NumberOfTiles = "Change the Max Video Tiles in Grid layout = {0}";
        
        public static readonly string GA_InsideCallChatClicked = "Inside Call Chat clicked";
        public static readonly string GA_JoinMeetingDeeplinking = "Join a Meeting through Deeplinking";
        public static readonly string GA_JoinAsGuestDeeplinking = "Join as a Guest through Deeplinking";
        public static readonly string GA_RecentMeetingJoined = "Recent Meeting Joined";
        public static readonly string GA_JoinMeetingSettings = "Join a Meeting-Settings";
        public static readonly string GA_JoinGuestSettings = "Join as a Guest-Settings";
        public static readonly string GA_StartMeetingSettings = "Start a Meeting-Settings";
        public static readonly string GA_SharePMI = "Share Personal Meeting ID";
        /// <summary>
        /// "Success" is a prefix of GA_SuccessBreakoutRoom, and "Failure" is a prefix of
        /// GA_FailureBreakoutRoom. StartsWith matches both members of each pair; only equality
        /// separates them.
        /// </summary>
        public static readonly string GA_Success = "Success";
        public static readonly string GA_Failure = "Failure";
        public static readonly string GA_SuccessBreakoutRoom = "Success_BreakoutRoom";
        public static readonly string GA_FailureBreakoutRoom = "Failure_BreakoutRoom";
        public static readonly string GA_ParticipantClicked = "Participant Panel clicked";
        public static readonly string GA_MoveToAudience = "Move to Audience";
        public static readonly string GA_MoveToParticipants = "Move to Participants"; 
        public static readonly string GA_InsideCallCopyLink = "Inside Call Copy Link";
        public static readonly string GA_InsideCallCopyInvitation = "Inside Call Copy Invitation";
        public static readonly string GA_VerifyPassword = "Verify Password";
        public static readonly string GA_GoToDashBoard = "Go to my Dashboard";
        public static readonly string GA_CallParicipantAgain = "Call Participant Again";
        public static readonly string GA_EnterSpecificBreakoutRoom = "Enter specific Breakout Room";
        /// <summary>
        /// The case differs from GA_ShareWhiteboard: ordinal Contains("Whiteboard") is true for
        /// "Share Whiteboard" and false for "WhiteBoard Start".
        /// </summary>
        public static readonly string GA_WhiteBoardStart = "WhiteBoard Start";
        public static readonly string GA_WhiteBoardStop = "WhiteBoard Stop";
        /// <summary>
        /// These use "-self" with no spaces around the hyphen, while the participant versions use "
        /// - specific participant", so the two groups share no suffix.
        /// </summary>
        public static readonly string GA_ParticipantPanelHostMute = "Audio off-self";
        public static readonly string GA_ParticipantPanelHostUnMute = "Audio on-self";
        public static readonly string GA_ParticipantPanelHostStartVideo = "Video on-self";
        public static readonly string GA_ParticipantPanelHostStopVideo = "Video off-self";

        /// <summary>
        /// Despite the name, this holds a short tag and not an error message. The message text is
        /// in GA_EncryptionTokenMessage.
        /// </summary>
        public static readonly string GA_EncryptionTokenErr = "EncyptionToken";
        /// <summary>
        /// Pairs with GA_EncryptionTokenErr as message and tag. Matching on this text needs its
        /// exact characters as written.
        /// </summary>
        public static readonly string GA_EncryptionTokenMessage = "Not able to enc/decypte the token";

        /// <summary>
        /// The extra spaces before "=" are layout only and do not change the values. Each click
        /// value ends in "Clicked" or "Added", and each apply value ends in "Applied".
        /// </summary>
        public static readonly string GA_BlurClick              = "Blur Image Clicked";
        public static readonly string GA_BlurApply              = "Blur Image Applied";
        public static readonly string GA_DefaultImageClick      = "Default Image Clicked";
        public static readonly string GA_DefaultImageApply      = "Default Image Applied";
        public static readonly string GA_CustomImageAdd         = "Custom Image Added";
        public static readonly string GA_CustomImageApply       = "Custom Image Applied";
        public static readonly string GA_PrepScreen = "Preparatory Screen";
        /// <summary>
        /// Both accept values begin with "Accept with ", so only the text after it tells video from
        /// audio-only.
        /// </summary>
        public static readonly string GA_AcceptCall = "Accept with Video";
        public static readonly string GA_AcceptAudioCall = "Accept with Audio Only";
        /// <summary>
        /// The text is "Mute Incoming Call", so choose this field by that value and not by its
        /// name.
        /// </summary>
        public static readonly string GA_MinimizeCallCommand = "Mute Incoming Call";
        public static readonly string GA_WhatsAppClicked = "WhatsApp Banner Clicked";
        /// <summary>
        /// The six notification values end in lower-case "enable" or "disable". An ordinal
        /// EndsWith("Enable") matches none of them.
        /// </summary>
        public static readonly string GA_EmailEnable = "Email notification enable";
        public static readonly string GA_EmailDisable = "Email notification disable";
        public static readonly string GA_SMSEnable = "SMS notification enable";
        public static readonly string GA_SMSDisable = "SMS notification disable";
        public static readonly string GA_WhatsAppEnable = "WhatsApp notification enable";
        public static readonly string GA_WhatsAppDisable = "WhatsApp notification disable";

        public static readonly string GA_VBPopupTip = "Virtual Background pop-up";
        /// <summary>
        /// These "Pop-up Appeared", "Pop-up Closed" and "Got it Clicked" texts are identical to the
        /// GA_RecordPopup* values. Only the accompanying GA_VBPopupTip or GA_RecordPopupTip label
        /// tells the two pop-ups apart.
        /// </summary>
        public static readonly string GA_VBPopupAppeared = "Pop-up Appeared";
        public static readonly string GA_VBPopupClosed = "Pop-up Closed";
        public static readonly string GA_VBPopupGotItClicked = "Got it Clicked";
        public static readonly string GA_VBChangeBackGroundClicked = "Change Background Clicked";

        public static readonly string GA_RecordPopupTip = "Record pop-up";
        /// <summary>
        /// Same text as the matching GA_VBPopup* fields. Pair it with GA_RecordPopupTip so the
        /// events stay distinguishable.
        /// </summary>
        public static readonly string GA_RecordPopupAppeared = "Pop-up Appeared";
        public static readonly string GA_RecordPopupClosed = "Pop-up Closed";
        public static readonly string GA_RecordPopupGotItClicked = "Got it Clicked";
        public static readonly string GA_RecordButtonClicked = "Record Button Clicked";

        /// <summary>
        /// The apostrophe here and in GA_LetsGetStarted is the plain ASCII character, so an
        /// equality test fails against text that uses a curly apostrophe.
        /// </summary>
        public static readonly string GA_WhatsNew = "What's New";
        public static readonly string GA_EditProfile = "Edit Profile";
        /// <summary>
        /// "Next" and "Close" carry no context of their own and read as the same text wherever they
        /// are used.
        /// </summary>
        public static readonly string GA_NextButton = "Next";
        public static readonly string GA_LetsGetStarted = "Let's get started";
        public static readonly string GA_ParticipantDialed = "Participant Dialed";
        public static readonly string GA_ParticipantSearched = "Participant Searched";
        public static readonly string GA_CloseButton = "Close";
        public static readonly string GA_ViewmoreParticipants = "View more Participants";
        public static readonly string GA_LayoutOptions = "Layout Options";
        public static readonly string GA_NetworkIconClick = "Network Icon Clicked";
        /// <summary>
        /// Green, Orange and Red are sent as plain words and are case-sensitive in reports.
        /// </summary>
        public static readonly string GA_GreenLabel = "Green";
        public static readonly string GA_OrangeLabel = "Orange";
        public static readonly string GA_RedLabel = "Red";
        public static readonly string GA_AudioError = "Audio Error";
        public static readonly string GA_VideoError = "Video Error";
        /// <summary>
        /// "Inside Call Start Screen Share".Contains(GA_ScreenShareStart) is true, so a substring
        /// test also matches the three inside-call share-start values.
        /// </summary>
        public static readonly string GA_ScreenShareStart = "Start Screen Share";
        public static readonly string GA_ScreenShareReceived = "Screen Share Received";
        /// <summary>
        /// GA_JoinLabel, "Join", is a prefix of every "Join ..." value in the class. Only an exact
        /// comparison singles it out.
        /// </summary>
        public static readonly string GA_JoinLabel = "Join";
        public static readonly string GA_CallJoined = "Call joined"; 
        public static readonly string GA_Reaction = "Reactions on video tiles";
        /// <summary>
        /// Reaction names are sent with no spaces, so "HeartEyes" and "Heart Eyes" would count as
        /// different events.
        /// </summary>
        public static readonly string GA_Clap = "Clap"; 
        public static readonly string GA_HeartEyes = "HeartEyes";
        public static readonly string GA_Heart = "Heart";
        public static readonly string GA_HighFive = "HighFive";
        public static readonly string GA_Sad = "Sad";
        public static readonly string GA_Smile = "Smile";
        public static readonly string GA_ThumbsUp = "ThumbsUp";
        public static readonly string GA_Celebration = "Celebration";
        public static readonly string GA_PIPWindow = "PIP window";
        public static readonly string GA_VirtualBackground = "Virtual background";
        /// <summary>
        /// StartsWith("Custom") matches this value, GA_CustomImage, GA_CustomImageAdd,
        /// GA_CustomImageApply and also the joined "CustomRedirectUrl".
        /// </summary>
        public static readonly string GA_CustomLabel = "Custom";
        public static readonly string GA_CustomImage = "Custom Image";
        public static readonly string GA_DefaultImage = "Default Image";
        public static readonly string GA_BlurLabel = "Blur";
        public static readonly string GA_NoneLabel = "None";
        public static readonly string GA_ShareAudio = "Share audio";
        public static readonly string GA_BackToMeeting = "Go back to meeting";
        public static readonly string GA_MinimizeWindow = "Minimize window";
        public static readonly string GA_StopScreenShare = "Stop screen share";
        public static readonly string GA_MoreOptions = "More Options";
        /// <summary>
        /// These lower-case forms differ from GA_RecordingStarted and GA_RecordingStopped in both
        /// case and tense. "Recording start" is a prefix of "Recording Started" only under a
        /// case-insensitive comparison.
        /// </summary>
        public static readonly string GA_StartRecording = "Recording start";
        public static readonly string GA_StopRecording = "Recording stop";
        /// <summary>
        /// This value differs from the start of GA_EndMeeting only in the case of one letter. An
        /// ordinal comparison treats them as unrelated, while with
        /// StringComparison.OrdinalIgnoreCase "End Meeting for Everyone" starts with this text.
        /// </summary>
        public static readonly string GA_MeetingEnd = "End meeting";
        public static readonly string GA_ExtendView = "Extend view";
        public static readonly string GA_ShrinkView = "Shrink view";
        /// <summary>
        /// Both values begin with lower-case "call join", while GA_CallJoined holds "Call joined".
        /// No ordinal prefix test links them.
        /// </summary>
        public static readonly string GA_WaitingJoin = "call join waiting";
        public static readonly string GA_WaitingApproved = "call join approved";
        public static readonly string GA_CodingError = "Coding error";
        /// <summary>
        /// Both values begin with "User left ", so that prefix matches the waiting-room and
        /// call-transfer cases together.
        /// </summary>
        public static readonly string GA_LeftWaitingRoom = "User left waiting room";
        public static readonly string GA_LeftCallTransfer = "User left call transfer page";
    }
}
