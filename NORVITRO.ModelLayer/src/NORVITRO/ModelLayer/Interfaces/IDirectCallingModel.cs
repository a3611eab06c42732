namespace NORVITRO.ModelLayer.Interfaces
{
    using DorriVo.Entities;
    using DorriVo.Entities.Conference;
    using DorriVo.Entities.DTOs;
    using DorriVo.Entities.Meetings;
    using DorriVo.Entities.RequestModels;
    using DorriVo.Entities.ResponseModels;
    using DorriVo.Entities.Structs;
    using DorriVo.Entities.Ui.Contacts;
    using NORVITRO.Services.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    /// <summary>
    /// DirectCallingModel Instance
    /// </summary>
    public interface IDirectCallingModel
    {
        /// <summary>
        /// A Windows Forms timer, so its Tick handlers run on the UI thread that created it.
        /// </summary>
        Timer CallingTimer { get; }
        /// <summary>
        /// Users taking part in the current conference; read it only after a call has been set up.
        /// </summary>
        List<ConferenceUserDto> ConferenceUsers { get; }

        /// <summary>
        /// StartConferenceMethod
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="audio"></param>
        /// <param name="sourcePage"></param>
        /// <param name="groupName"></param>
        /// <param name="isOnAddTransferScreen"></param>
        /// <param name="meetingDetails"></param>
        /// <returns></returns>
        Task<bool> StartConferenceMethod(IDialogService dialogService, bool audio = false, string sourcePage = "Contacts", string groupName = null, bool isOnAddTransferScreen = false, MeetingDetails meetingDetails = null, bool isCallFromAgoraMeeting = false);

        /// <summary>
        /// Creates the calling timer; call it before anything that relies on CallingTimer.
        /// </summary>
        void InitilizeTimer();

        /// <summary>
        /// InitiateCall
        /// </summary>
        /// <param name="callingParam"></param>
        void InitiateCall(CallingParam callingParam);

        /// <summary>
        /// PrepareSocketMessage
        /// </summary>
        /// <param name="groupModel"></param>
        /// <param name="isGroup"></param>
        /// <param name="sourcePage"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        CallDataModel PrepareSocketMessage(UserGroupDto groupModel = null, bool isGroup = false, string sourcePage = null, string groupName = null);

        /// <summary>
        /// MaxParticipantsCheck
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="selectedCount"></param>
        /// <param name="messageRequired"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        bool MaxParticipantsCheck(IDialogService dialogService, int selectedCount, bool messageRequired = true, string message = null);

        /// <summary>
        /// DirectCalling
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="callData"></param>
        /// <param name="isCallOn"></param>
        /// <returns></returns>
        Task<DirectCallResponseModel> DirectCalling(IDialogService dialogService, CallDataModel callData, bool isCallOn);

        /// <summary>
        /// Builds the list of users to notify from callUsers, starting from conferenceUsers when
        /// that is given; isCaller marks that the local user placed the call.
        /// </summary>
        List<ConferenceUserDto> PrepareNotificationList(List<CallUser> callUsers, List<ConferenceUserDto> conferenceUsers = null, bool isCaller = false);

        /// <summary>
        /// Has the EventHandler signature so it can be attached directly to a timer's Tick event.
        /// </summary>
        void NotificationTimer_Tick(object sender, EventArgs e);

        /// <summary>
        /// InviteVC
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="conferenceService"></param>
        /// <param name="vCInviteDtl"></param>
        /// <returns></returns>
        Task<bool> InviteVC(IDialogService dialogService, IConferenceService conferenceService, VCInviteDtl vCInviteDtl);
        /// <summary>
        /// Clears call state between calls.
        /// </summary>
        void Reset();
        /// <summary>
        /// Stops the calling timer and detaches it, so Tick does not fire after the call has ended.
        /// </summary>
        void DisconnectTimer();

        /// <summary>
        /// InitiateGroupCallAsync
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="userGroupDto"></param>
        /// <param name="isVideo"></param>
        /// <param name="SourcePage"></param>
        /// <returns></returns>
        Task InitiateGroupCallAsync(IDialogService dialogService, UserGroupDto userGroupDto, bool isVideo, string SourcePage = null);
        /// <summary>
        /// Sends the start-call message for a group using callData as prepared by
        /// PrepareSocketMessage.
        /// </summary>
        void SendStartCallGroupMessage(CallDataModel callData);
    }
}
