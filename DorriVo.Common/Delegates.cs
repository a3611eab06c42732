/*
 * Delegate signatures for change events. Most hand the listener one new value, a flag or a name;
 * five carry nothing. ScreenShareInfoDelegate pairs a ScreenShareState with an untyped payload.
 */
using DorriVo.Entities.Enums;

namespace DorriVo.Common
{
    // Change notifications raised by the conference view models and the model layer.
    public delegate void IsCallerChange(bool isCaller);
    public delegate void IsAudienceModeChange(bool isAudienceMode);
    public delegate void IsParticipantsRoomNameChange(string roomName);
    public delegate void IsSelfVideoMuteChange(bool isEnabled);
    public delegate void IsBRSessionStartChange(bool isStarted);
    public delegate void ChannelNameChange(string channelName);
    public delegate void BreakoutTabVisibleChange(bool isVisible);
    public delegate void AddMoreChange(bool addMore);
    public delegate void RoomLockedChange(bool isLocked);
    public delegate void OnFullScreenStateChange(bool isFullScreen);
    public delegate void OnVideoSpanChanged();
    public delegate void OnVideoDisplayStateChange();
    public delegate void SharingInProgressDelegate();
    /// <summary>
    /// data is typed as object, so a handler has to cast it to whatever the sender passes for the
    /// given state.
    /// </summary>
    public delegate void ScreenShareInfoDelegate(ScreenShareState state, object data);
    public delegate void OnMeetingLoaded();
    public delegate void LoadVcsCompleted();
}
