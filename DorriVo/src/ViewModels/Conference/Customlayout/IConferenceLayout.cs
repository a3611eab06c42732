/*
 * Contract for a conference video layout: selecting and reporting the layout type and tile limits,
 * reacting to participants joining, leaving or becoming loudest, to screen sharing and room
 * switches, toggling the big-tile view and debug statistics, and raising LayoutChanged and
 * MaxTilesChanged. Its one property is IsScreenShareInFullScreen.
 */
using DorriVo.Entities.Enums;
using System.Collections.Generic;

namespace NORVITRO.ViewModels.Conference.Customlayout
{
    public interface IConferenceLayout
    {
        bool IsScreenShareInFullScreen { get; set; }
        void SetDefaultLayout();
        /// <summary>
        /// Every parameter is optional, so a bare UpdateView() passes empty ids and
        /// CustomLayoutUpdateType.None.
        /// </summary>
        void UpdateView(string idOfparticpantTobeUpdated = "", CustomLayoutUpdateType customLayoutUpdateType = CustomLayoutUpdateType.None, string oldParticipantId = "");
        void OnRemoteParticipantJoined(string participantId);
        void OnRemoteParticipantLeft(string participantId);
        void OnLoudestParticipantChanged(string participantId);
        void Deinit();
        void OnSharingStateChanged();
        /// <summary>
        /// A call giving only a layout passes maxTiles as 0.
        /// </summary>
        void ChangeLayout(LayoutType layout, uint maxTiles = 0);
        event System.EventHandler LayoutChanged;
        event System.EventHandler MaxTilesChanged;
        void SetMaxTilesPerPage(uint maxTiles);
        uint GetCurrentMaxTiles();
        void TurnOffBitTileMode();
        bool IsBigTileMode();
        void DisplaySpeakingLabel(string participantId, bool left = false, bool featureToggled = false);
        LayoutType GetLayoutType();
        void IsRoomSwitch(bool isRoomSwitch);
        void UpdateDebugStats();
        void EnableDebugStats(bool bEnable);
        bool IsParticipantInRenderList(string participantId);
        int MaxParticipantsList();
        void UpdateConferenceMessage();
        void SetRemoteShareOn(bool isSharing);
        void ClearAssignments();
        void OnUpdateActiveParticipantList(List<string> activeParticipants);
        uint GetLayoutHeight();
        void UpdateBigTileView(string id, bool fullScreenClicked = false);
        void RefreshParticipantsView();
        void ClearVideoAssignments();
    }
}
