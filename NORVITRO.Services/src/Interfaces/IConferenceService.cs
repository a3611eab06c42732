/*
 * Handles in-call conference actions: leaving, locking a room, invites, feedback, recording,
 * waiting rooms and room lookup by extension and pin. Most results come wrapped in a
 * ServiceResult, but LeaveConference returns a bare bool.
 */
using DorriVo.Entities;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Models;
using System.Net.Http;
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface IConferenceService
    {
        Task<bool> LeaveConference(string content);

        /// <summary>
        /// The caller supplies both the request body and the endpoint url.
        /// </summary>
        Task<ServiceResult<bool>> LockUnlockRoom(string content, string url, string eventCategory = null, string eventAction = null);

        Task<ServiceResult<CallRoomDetailsModel>> GetCallRoomDetails(bool isPersonal = false);

        /// <summary>
        /// Hands back the raw HttpResponseMessage inside the result, so the caller reads the body
        /// itself.
        /// </summary>
        Task<ServiceResult<HttpResponseMessage>> InviteVC(string content);

        Task<ServiceResult<string>> GetShareRoomDetailsAPI(string eventCategory, string eventAction);

        Task<ServiceResult<bool>> PostFeedback(Feedback feedBack, string eventCategory, string eventAction);

        Task<ServiceResult<FeedbackResponse>> GetFeedbackReasons(string eventCategory, string eventAction);

        Task<ServiceResult<bool>> Recording(string historyId, bool isRecorded, string eventCategory, string eventAction);

        /// <summary>
        /// Only extension and pin are required. Every optional argument has a default: captcha
        /// fields and userId are null, blockWaitingRoomSocket is true, and the remaining flags are
        /// false.
        /// </summary>
        Task<ServiceResult<UrlDecodeResponse>> GetRoomDetails(string extension, string pin, string hash = null, string captchaid = null, string captchatext = null, bool isHost = false, string userId = null, bool blockWaitingRoomSocket = true, bool transferCall = false,bool breakoutpoll=false,string roomId =null);

        /// <summary>
        /// IsVerify defaults to false, and both captcha arguments may be left null.
        /// </summary>
        Task<ServiceResult<Captcha>> CaptchaVerifyOrRefresh(string captchaId = null, string captchaText = null, bool IsVerify = false);
         
        Task<ServiceResult<HttpResponseMessage>> InsideCallInviteVC(string confId);
        
        Task<ServiceResult<bool>> StopWaitingRoom(string waitingRoomId, string eventCategory, string eventAction);
    }
}
