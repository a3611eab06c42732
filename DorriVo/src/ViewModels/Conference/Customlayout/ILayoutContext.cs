/*
 * Collects, as one interface, the conference state and commands that custom-layout code reaches.
 * These include assigning views to local cameras, remote cameras and window shares;
 * per-participant lookups by id; mute, hand and reaction state; sharing and panel flags; breakout
 * and waiting-room actions; and a set of change events. ILayoutCalculator.GenerateAssignments
 * receives it as a parameter, so a calculator can reach only what is declared here. Most flags
 * have public setters, so any code holding the reference may change them, not only the
 * implementer.
 */
using DorriVo.Entities;
using DorriVo.Entities.DTOs.Conference;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.MediaEngine.Conference;
using NORVITRO.ModelLayer.Conference.DTOs;
using NORVITRO.Services.Models;
using NORVITRO.Views.Conference;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NORVITRO.ViewModels.Conference.Customlayout
{
   public interface ILayoutContext
   {
        /// <summary>
        /// The three AssignViewTo methods share this shape, an AssignCamerasModel plus the list of
        /// views allocated before the call. Only the remote-camera variant adds a prime flag.
        /// </summary>
        void AssignViewToLocalCamera(AssignCamerasModel camerasWindowGenricModel, List<Views.Conference.ParticipantView> previouslyAllocatedViews);

        void AssignViewToRemoteCamera(AssignCamerasModel camerasWindowGenricModel, List<Views.Conference.ParticipantView> previouslyAllocatedViews, bool prime);

        void AssignViewToRemoteWindowShare(AssignCamerasModel camerasWindowGenricModel, List<Views.Conference.ParticipantView> previouslyAllocatedViews);

        void HideViews(List<ParticipantView> views);

        /// <summary>
        /// The camera parameter is typed object, so any use beyond object members needs a run-time
        /// cast. Omitting prime passes false, and that default is compiled into each call site that
        /// leaves it out.
        /// </summary>
        void ResizeView(ParticipantView view, object camera, List<uint> lstPanel, bool prime = false);

        string GetParticipantName(string id);

        Connector.Model.LocalCameraModel GetSelfViewLocalCamera();

        void SetSelectedLocalCamera(Connector.Model.LocalCameraModel camera);

        /// <summary>
        /// Both arguments are ref, so callers must initialize the two variables before calling, and
        /// the implementation can overwrite either one. The bool is returned apart from them.
        /// </summary>
        bool GetRemoteWindowShare(ref string shareParticipantId, ref IDorriVoRemoteWindowShare remoteWindowShare);

        /// <summary>
        /// Returns an IRemoteCameraProvider, which maps a participant id to an
        /// ITaltalixRemoteCamera.
        /// </summary>
        IRemoteCameraProvider CreateRemoteCameraProvider();

        string GetLocalUserName();

        bool HasLocalUser();

        bool SelfViewActive();

        bool IsMuted(string id);

        string GetProfilePicture(string id);

        bool IsMuteable(string id);

        bool IsManualAudioOnlyMode();

        /// <summary>
        /// Returns a Task. A caller that does not await it continues before the operation completes
        /// and does not observe any exception it throws.
        /// </summary>
        Task SetMuted(string id, bool micStatus);

        void FullScreenMethod();

        bool HandRaised(string id);

        bool IsWhiteBoardViewVisible();

        void TrackGAForLayoutPagination();

        bool IsRemoteSharingOn();

        bool IsParticipantPanelOpen();

        bool IsVideoOn(string id);

        bool HideNonVideoParticipants();

        string ParticipantSpeakingLabel();

        string ParticipantSpeakingId();

        bool IsLayoutUpdateRequired();

        string ParticipantSpeaking { get; set; }

        bool IsSpeakerLabelVisible { get; set; }

        bool IsDirectCall();

        int GetParticipantCount();

        void SetConfWindowsFocus();

        string GetUserId(string id);

        string GetLocalUserProfilePicture();

        bool IsRecordingOn();

        bool IsPIPOn();

        bool GetParticipant(string participantId);

        bool IsBreakoutRoomSwitch();

        int TotalParticipantInCall();

        bool IsMaximizeIconChange { get; set; }

        bool IsRestricedMeeting { get; set; }

        void BigTileViewStageChange(bool fullScreenClicked);

        IConferenceLayout GetLayoutContext();

        Reactions GetReaction(string idOfparticpantTobeUpdated);

        string GetReactionImagePath(Reactions reaction);

        string GetCurrentParticipantURI();

        void TrackGAForFullScreen(bool isFullScreen);

        bool IsUserInBreakout { get; set; }

        bool IsWhiteBoardShared { get; set; }

        bool IsSharing { get; set; }

        /// <summary>
        /// Unlike the neighbouring sharing flags, this property has only a getter, so it cannot be
        /// assigned through this interface.
        /// </summary>
        bool IsAnySharingGoingOn { get; }

        bool IsScreenShared { get; set; }

        bool IsOverride { get; set; }

        bool IsShowParticipants { get; set; }

        bool IsInPIPMode { get; set; }

        int MaxParticipantsList();

        string SpeakingParticipantId { get; set; }

        void UpdateLayoutBigTileMode();

        int CamerasCount { get; set; }

        bool IsCaller { get; set; }

        bool IsCoHost { get; set; }

        string CurrentParticipantURI { get; set; }

        bool AddMore { get; set; }

        bool IsForcedMuteActionDone { get; set; }

        Task LowerHandForCurrentParticipant();

        void LowerAllHands();

        Task MuteMic();

        bool IsSoftMuteAll { get; set; }

        Task MicMethod();

        /// <summary>
        /// Calling it with only a message passes null for targetId and participantName and
        /// Reactions.None for reaction. Because optional defaults are baked into callers at compile
        /// time, changing them requires rebuilding the callers.
        /// </summary>
        void SendGroupChatMessage(string message, string targetId = null, string participantName = null, Reactions reaction = Reactions.None);

        /// <summary>
        /// Only title and message are required. Omitted arguments become ToastType.Failure and
        /// ToastAction.None for both actions.
        /// </summary>
        void DisplayToastMessage(string title, string message, ToastType toastType = ToastType.Failure, ToastAction toastAction1 = ToastAction.None, ToastAction toastAction2 = ToastAction.None);

        /// <summary>
        /// UpdateLayout() with no arguments passes an empty id string and
        /// CustomLayoutUpdateType.None.
        /// </summary>
        void UpdateLayout(string idOfparticpantTobeUpdated = "", CustomLayoutUpdateType customLayoutUpdateType = CustomLayoutUpdateType.None);

        void UpdatePootNetworkFlag();

        bool SelfMuteVideo { get; set; }

        bool CameraStatus { get; set; }

        Task VideoMethod();

        string RemoteShareScreenId { get; set; }

        void ManualAudioOnlyModeInvoke();

        bool IsSelfVideoMuteButtonEnabled { get; set; }

        void HandleRightSideView(BottomPanleViews viewName);

        bool IsParticipantsVisible { get; set; }
        bool IsChatsVisible { get; set; }
        bool IsHostControlsVisible { get; set; }

        void HidePreviewOnSettings();
        void EnablePreviewInSettings();

        Task VideoSettingsClosedMethod();

        Task VideoSettingsOpenedMethod();

        bool IsMoreOptionsVisible { get; set; }

        void CloseMeetingRightSideView();

        void MoreOptionsMethod();

        void BackMoreOptionsMethod();

        void HostControlsMethod();
        void CloseMoreOptionsMethod();

        void CheckShareLabelsForCoHost();

        bool IsSharingOnAudioOnlySwitch();

        void SetVideoSizeParams();

        string ShareParticipantId { get; set; }

        Task CheckForWhiteBoardSharing(bool whiteboardshared);

        void UpdateShareLabelForAudioOnly();

        LegacyConnect MainRoomLegacyConnect { get; set; }

        string MainRoomMeetingID { get; set; }

        ConferenceModel ConfModel { get; set; }

        bool IsShowEndOption { get; set; }

        void GetCallDuration();

        void UpdateParticipantCount();
        void UpdateAudienceMode();

        bool IsDirectOutCall { get; set; }

        bool IsBRSessionStart { get; set; }

        void LoadBreakoutRoom(bool isBreakRoomRefresh=false);

        Task EndCallIfNotAnswered();

        bool IsRoomSwitch { get; set; }

        ParticipantsModel AddParticpants(DorriVoGetParticipant participant);

        Task ShowParticipants();

        void SetCurrentParticipantsHash(ServiceResult<DorriVoParticipants> serviceResult);

        /// <summary>
        /// Takes the same ServiceResult&lt;DorriVoParticipants&gt; as SetCurrentParticipantsHash,
        /// but it is asynchronous and adds an isReconnect flag that defaults to false.
        /// </summary>
        Task CurrentParticpantStateSync(ServiceResult<DorriVoParticipants> serviceResult, bool isReconnect = false);

        bool CheckBreakoutRoomCallback(bool isCurrentlyActive);

        Task RefreshCurrentParticipant(DorriVoGetParticipant dorriVoParticipant);

        string EndType { get; set; }
        bool AutoDisconnect { get; set; }

        void ShowWaitingPopUp();
      
        string WaitingParticipantId { get; set; }

        bool IsAdmitAllbtnVisible { get; set; }
        bool SmallPipBottomBar { get; set; }
        string RoomTitle { get; set; }

        string WaitingParticipantNames { get; set; }

        Task BreakoutMethod();

        Task ParticipantAudioMethod();

        Task ShowParticipantsMethod(string clickedFromSeeMore = null);

        string CurrentParticipantsHash { get; set; }

        DorriVoGetParticipant CurrentParticipant { get; set; }

        bool IsAudienceMode { get; set; }

        void UpdatePipActiveSpeaker();

        void RoomConnectionStatusSync(DorriVoParticipants data);

        HostControlsViewModel HostControlsVM { get; set; }

        void RefreshLayout(bool updateLayout);

        string CurrentParticipantId { get; set; }

        Task ParticipantLowerHandMethod(ParticipantsModel selectedParticipant);

        /// <summary>
        /// Every parameter is optional, so UpdateCurrentParticipant() alone passes null, false,
        /// true, false and false in that order. updateRequired is the only one that defaults to
        /// true.
        /// </summary>
        Task UpdateCurrentParticipant(DorriVoGetParticipant dorriVoParticipant = null, bool disconnect = false, bool updateRequired = true, bool isRefresh = false, bool reConnect = false);

        /// <summary>
        /// The source is a string-keyed Dictionary and the targets are ObservableCollections, which
        /// raise change notifications as items are added or removed. scroll defaults to false and
        /// the second target to null.
        /// </summary>
        void ConvertParticipantToViewModel(System.Collections.ObjectModel.ObservableCollection<ParticipantsModel> targetList, Dictionary<string, DorriVoGetParticipant> sourceList, bool scroll = false, System.Collections.ObjectModel.ObservableCollection<ParticipantsModel> targetList2 = null);

        Task DowngradeParticipantToAudience(ParticipantsModel selectedParticipant);

        void UpgradeAudienceToParticipant();

        void ContextMenuItemsUpdate(string type, ParticipantsModel participantsModel);

        Task ParticipantVideoMethod();

        /// <summary>
        /// The property has a setter, so a holder can replace the whole string-to-Action map as
        /// well as mutate its entries.
        /// </summary>
        Dictionary<string, Action> _contextMenuMethodHandler { get; set; }

        /// <summary>
        /// Each event uses a delegate type from DorriVo.Common. A handler added through this
        /// interface stays referenced by the implementer until it is removed.
        /// </summary>
        event DorriVo.Common.IsCallerChange IsCallerChange;

        event DorriVo.Common.IsAudienceModeChange IsAudienceModeChange;

        event DorriVo.Common.IsParticipantsRoomNameChange IsParticipantsRoomNameChange;

        event DorriVo.Common.IsSelfVideoMuteChange IsSelfVideoMuteChange;

        event DorriVo.Common.IsBRSessionStartChange IsBRSessionStartChange;

        event DorriVo.Common.ChannelNameChange ChannelNameChange;

        event DorriVo.Common.BreakoutTabVisibleChange BreakoutTabVisibleChange;

        event DorriVo.Common.AddMoreChange AddMoreChange;

        bool IsHost { get; set; }

        Task RemoveWaitingParticipantMethod(bool multipleWaiting = true);

        Task AdmitWaitingParticipantsMethod(bool multipleWaiting = true);

        Task StartRecordingMethod(bool autoStart = false);

        Task NextDiscoverabilityPopUpMethod();

        void CloseDiscoverabilityMethod();

        void RefreshParticipants();

        /// <summary>
        /// Only message is required. isForAll, isHardMute and fromMeetingControls default to false,
        /// actionRequired defaults to true, and targetUserId and hostName default to empty strings.
        /// </summary>
        void ParticipantServerAudioStatusReceived(string message, bool isForAll = false, bool isHardMute = false, bool actionRequired = true, string targetUserId = "", string hostName = "", bool fromMeetingControls = false);

        string HostName { get; set; }

        bool IsRoomForceMuted { get; set; }

        void FullScreenChange(bool _isFullScreen);

        /// <summary>
        /// RoomDetails is get-only here, so callers can read the CallRoomDetailsModel but cannot
        /// replace it.
        /// </summary>
        CallRoomDetailsModel RoomDetails { get; }

        bool MicStatus { get; set; }
        bool IsPageAudioSelected { get; set; }

        void Preview();

        void EnableOrDisableComputerAudio();

        string ShareParticipantName { get; set; }

        VirtualBackgroundViewModel VirtualBackgroundVM { get; set; }
    }
}
