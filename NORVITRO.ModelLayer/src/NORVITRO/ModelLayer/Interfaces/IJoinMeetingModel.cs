namespace NORVITRO.ModelLayer.Interfaces
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Windows.Media.Imaging;
    using DorriVo.Entities;
    using DorriVo.Entities.Calling;
    using DorriVo.Entities.Meetings;
    using DorriVo.Entities.RequestModels;
    using DorriVo.Entities.ResponseModels;
    using DorriVo.Entities.Ui.Meetings;
    using NORVITRO.Services.Models;

    /// <summary>
    /// JoinMeetingModel Instance
    /// </summary>
    public interface IJoinMeetingModel
    {
        /// <summary>
        /// CaptchaImageSource: a BitmapImage, typed object so the model loads where WPF is absent
        /// </summary>
        object CaptchaImageSource { get; }

        /// <summary>
        /// The last room lookup response, held so later join steps can reuse it without another
        /// request.
        /// </summary>
        ServiceResult<UrlDecodeResponse> RoomDetailsResponse { get; }
        /// <summary>
        /// Settable so the caller can record that the user is barred from a restricted meeting.
        /// </summary>
        bool IsBlockedToRestrictedMeeting { get; set; }

        /// <summary>
        /// Get Room Details
        /// </summary>
        /// <param name="roomDetails"></param>
        /// <returns></returns>
        Task<JoinMeetingResponeDto> GetRoomDetails(RequestRoomDetails roomDetails);
        /// <summary>
        /// Join Scheduled Meeting
        /// </summary>
        /// <param name="meetingParams"></param>
        /// <returns></returns>
        Task<bool> JoinScheduledMeeting(ScheduledMeetingParams meetingParams);

        /// <summary>
        /// New Meeting Method
        /// </summary>
        /// <param name="meeting"></param>
        /// <returns></returns>
        Task NewMeetingMethod(RequestNewMeeting meeting);

        /// <summary>
        /// Join Meeting Method
        /// </summary>
        /// <param name="requestNewJoinMeeting"></param>
        /// <returns></returns>
        Task JoinMeetingMethod(RequestNewJoinMeeting requestNewJoinMeeting);

        /// <summary>
        /// Convert Base64ToImage
        /// </summary>
        /// <param name="captchaString"></param>
        void ConvertBase64ToImage(string captchaString);

        /// <summary>
        /// Join Ongoing Call Method
        /// </summary>
        /// <param name="joinOngoing"></param>
        Task<JoinMeetingResponeDto> JoinOngoingCall(JoinOngoingCall joinOngoing);
        /// <summary>
        /// Turns dashboard meetings into bindable items; isFromHome and isPastMeeting choose the
        /// view the items are shaped for.
        /// </summary>
        ObservableCollection<BindableMeetingDto> PrepareMeetingList(System.Collections.Generic.List<DashboardMeeting> meetingsList, bool isFromHome = true, bool isPastMeeting = false);

        /// <summary>
        /// Checks whether the selected meeting already has a call in progress before joining it.
        /// </summary>
        Task<ServiceResult<CallHistoryDetails>> CheckOngoingCall(BindableMeetingDto selectedMeetingItem);
        /// <summary>
        /// customStream is optional; the first two streams are always passed in.
        /// </summary>
        StreamingOptionsModel FetchStreamingOptions(PortalStream ytStream, PortalStream fblStream, PortalStream customStream = null);

        /// <summary>
        /// displayName defaults to empty, which the caller then has to deal with.
        /// </summary>
        Task<bool> JoinIsWebinar(string dorrivoId, string pin, string displayName = "");
        /// <summary>
        /// reason defaults to empty, for success or when no reason is known.
        /// </summary>
        void TrackGACallTransfer(bool success, string reason = "");
    }
}
