/*
 * Keeps the WPF client's session state in one lazily made object that extends BaseGlobalVariables
 * with call, meeting, contact, chat and application fields, which other code reads and writes
 * directly. Reset clears the user-bound subset after sign-out, after first calling the inherited
 * ResetSelections. CloseCurrentPopup, CreateWebinar, IsMainWindowActive and OpenOverlayDialog are
 * small helpers that work from this state, the profile, the WPF application and the MvvmLight
 * messenger.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using DorriVo.Common;
using DorriVo.Entities;
using DorriVo.Entities.Calling;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Meetings;
using GalaSoft.MvvmLight.Messaging;

namespace NORVITRO.Utilities
{
    /// <summary>
    /// The client's session state: the shared BaseGlobalVariables plus what only the WPF client
    /// keeps. Its Instance must be made before BaseGlobalVariables.Instance is first read, so both
    /// name the same object.
    /// </summary>
    public class GlobalVariables : BaseGlobalVariables
    {
        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static GlobalVariables _instance;

        /// <summary>
        /// The new modifier hides the base Instance. The ?? creates the object on the first read
        /// and returns that same object on every later read.
        /// </summary>
        public static new GlobalVariables Instance => _instance ?? (_instance = new GlobalVariables());

        #region Call
        /// <summary>
        /// Cleared by Reset. Most other flags in this region, such as CallIsClosing and
        /// InWaitingRoom, are not touched there, so they keep their values from one signed-in user
        /// to the next.
        /// </summary>
        public InCallDataModel ActiveCallDetails { get; set; }
        public bool CallIsClosing { get; set; }
        public bool CallNotAnswered { get; set; }
        public bool OnCallInAnotherDevice { get; set; }
        public bool RefreshUserInMeeting { get; set; }
        public bool RemoteSharingOn { get; set; }
        public bool InWaitingRoom { get; set; }
        public bool IsWaitingRoomInProgress { get; set; }
        public string CurrentParticipantURI { get; set; }
        public WindowState ConfWindowPreviousState { get; set; }
        /// <summary>
        /// Reset sets this back to 0. FeedbackResponse and FeedbackReasons are left as they are.
        /// </summary>
        public int FeedbackCount { get; set; }
        public FeedbackResponse FeedbackResponse { get; set; }
        public List<string> FeedbackReasons { get; set; }
        #endregion

        #region Meetings and events
        public List<DashboardMeeting> CalendarDashBoardMeetingDetails { get; set; }
        public List<DashboardMeeting> CalendarEventDetails { get; set; }
        public string CalendarMeetingDate { get; set; }
        public string DashboardDate { get; set; }

        /// <summary>
        /// The meetings screen opens the meeting asked for instead of the next upcoming one.
        /// </summary>
        public bool IgnoreUpcomingMeetingId { get; set; }
        public MeetingDetailDto MeetingDetails { get; set; }
        public string MailContent { get; set; }
        public string InviteEmail { get; set; }
        /// <summary>
        /// Reset nulls both participant lists, so readers must handle null rather than an empty
        /// list.
        /// </summary>
        public List<Participant> SelectedParticipants { get; set; }
        public List<Participant> ScheduledSelectedParticipants { get; set; }
        public List<EventType> EventCategoryTypes { get; set; }
        public List<EventTag> EventTags { get; set; }
        public List<ExpectedAttendeeCount> ExpectedAttendeeCounts { get; set; }
        #endregion

        #region Contacts and chat
        public bool IsFromGlobalSearch { get; set; }
        public List<UserGroupDto> GroupsListSelected { get; set; }
        public List<FavouriteDto> SelectedFavouritesModel { get; set; }
        public UserGroupDto CreatedOrUpdatedGroupModel { get; set; }
        public ObservableCollection<UserNodeDto> ExternalContactsRequests { get; set; }
        public bool ChannelCreationOn { get; set; }
        public bool IsMiniMizedScheduleMeetingScreen { get; set; }
        public ObservableCollection<ChatThreadDto> ChatThreadCollection { get; set; }
        /// <summary>
        /// Reset puts this to 0 together with nulling ChatThreadCollection, which keeps the count
        /// and the collection in step after sign-out.
        /// </summary>
        public int TotalChatThreadCount { get; set; }
        public string ChatName { get; set; }
        public string CurrentChatName { get; set; }
        public string GlobalThreadId { get; set; }
        public string GroupThreadId { get; set; }
        public bool IsChatClicked { get; set; }
        public bool IsChatAttachmentEnable { get; set; }
        public bool IsAttachmentButtonVisible { get; set; }
        public bool PreviewAndDownloadAccess { get; set; }
        public bool IsInviteEnabled { get; set; }
        public bool IsPersonalInfoVisible { get; set; }
        public bool IsRecentGridSelected { get; set; }
        public bool IsStarredGridSelected { get; set; }
        public bool IsShowContactRequestsVisible { get; set; }
        #endregion

        #region Application
        public bool AppKilled { get; set; }
        public bool EdgeBetaAvailable { get; set; }
        public string InstallType { get; set; }
        public string JcKey { get; set; }
        public bool IsProfilePicSet { get; set; }

        /// <summary>
        /// The popup open on screen now, closed by CloseCurrentPopup.
        /// </summary>
        public Popup CurrentPopup { get; set; }
        #endregion

        /// <summary>
        /// Forgets what the client kept for the user who signed out.
        /// </summary>
        public static void Reset()
        {
            // Reading Instance creates the object if no one has yet, so Reset works even before
            // any other access.
            var instance = Instance;
            ResetSelections();
            instance.GroupsListSelected = null;
            instance.SelectedFavouritesModel = null;
            instance.SelectedParticipants = null;
            instance.ScheduledSelectedParticipants = null;
            instance.CalendarDashBoardMeetingDetails = null;
            // DashBoardMeetingDetails, UpcomingMeetingDetails and AllFavouriteList are inherited
            // members, not declared in this class, but they are user-bound and cleared along with
            // the rest.
            instance.DashBoardMeetingDetails = null;
            instance.UpcomingMeetingDetails = null;
            instance.AllFavouriteList = null;
            instance.CalendarEventDetails = null;
            instance.MeetingDetails = null;
            instance.ChatThreadCollection = null;
            instance.TotalChatThreadCount = 0;
            instance.ExternalContactsRequests = null;
            instance.CreatedOrUpdatedGroupModel = null;
            instance.ActiveCallDetails = null;
            instance.FeedbackCount = 0;
            // Only the fields listed here are cleared. Fields such as InstallType,
            // EdgeBetaAvailable and the chat visibility flags survive a sign-out.
            instance.JcKey = null;
            instance.IsProfilePicSet = false;
        }

        public void CloseCurrentPopup()
        {
            // Does nothing when no popup is recorded. CurrentPopup is not set to null afterwards,
            // so it still points at the closed popup until it is replaced.
            if (CurrentPopup != null)
            {
                CurrentPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// If no profile is loaded, the ?. yields null, and null == true is false, so there is no
        /// exception.
        /// </summary>
        public bool CreateWebinar() => UserProfile?.canCreateWebinar == true;

        /// <summary>
        /// The main window's own windows (the overlay that hosts settings, scheduling and other
        /// views) count as the main window.
        /// </summary>
        public bool IsMainWindowActive() => Application.Current?.MainWindow is Window mainWindow
            && (mainWindow.IsActive || mainWindow.OwnedWindows.OfType<Window>().Any(w => w.IsActive));

        /// <summary>
        /// Sends the message on the MvvmLight default messenger, and the recipients registered for
        /// OpenOverlayDialog act on it. If none are registered, the send has no effect.
        /// </summary>
        public void OpenOverlayDialog(OpenOverlayDialog openOverlayDialog) => Messenger.Default.Send(openOverlayDialog);
    }
}
