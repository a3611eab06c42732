/*
 * Declares in-meeting room control: guest login, status and audio-level updates, and participant
 * listing. It also covers co-host and hand-raise changes, screen-share checks, removal, and
 * per-participant or room-wide audio and video muting. Every call returns a ServiceResult, mostly
 * of bool.
 */
using System.Threading.Tasks;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.RequestModels.Conference;
using DorriVo.Entities.Ui;
using NORVITRO.Services.Models;
using RestSharp;

namespace NORVITRO.Services.Interfaces
{
	public interface IRoomConnectStatus
    {
        Task<ServiceResult<bool>> Guestlogin(GuestLogin guestLogin);
        Task<ServiceResult<bool>> UpdateMyStatus(DorriVoUpdateParticipant participant, bool isGuest = false, bool isRefresh = false,bool reConnect = false);
        /// <summary>
        /// When callers omit them, sortkey defaults to "atoz" and participantId to null.
        /// </summary>
        Task<ServiceResult<DorriVoParticipants>> GetParticipantsList(string dorrivoId, string roomId, string roomPin, string sortkey = "atoz", string participantId = null);
        /// <summary>
        /// Both id arrays default to null, and hostAdd and allHandsDown default to false, so
        /// callers pass only the lists and flags they change.
        /// </summary>
        Task<ServiceResult<bool>> UpdateCoHostOrHandRaise(string dorrivoId, string roomID, string roomPin, string[] coHosts = null, string[] handsDownParticipantIds = null, bool hostAdd = false, bool allHandsDown = false);
        Task<ServiceResult<ScreenShareInfo>> ShareScreenCheck(string dorrivoId, string participantUri, ScreenShareCheckAction action, bool isForWhiteboard = false);
        Task<ServiceResult<bool>> RemoveParticipant(string dorrivoId, string participantId);
        /// <summary>
        /// The room-wide calls take a hard flag next to mute, while the single-participant
        /// VideoMute and AudioMute take only mute.
        /// </summary>
        Task<ServiceResult<bool>> VideoAll(string dorrivoId, string roomId, bool mute, bool hard);
        Task<ServiceResult<bool>> AudioAll(string dorrivoId, string roomId, bool mute, bool hard);
        Task<ServiceResult<bool>> VideoMute(string dorrivoId, string roomId, string participantId, bool mute);
        Task<ServiceResult<bool>> AudioMute(string dorrivoId, string roomId, string participantId, bool mute);
        Task<ServiceResult<bool>> UpdateParticipantType(ParticipantType participantType);
        Task<ServiceResult<bool>> UpdateUserAudioLevel(DorriVoUpdateParticipant participantInfo);
    }
}
