/*
 * Places, joins, accepts and disconnects calls. These members return bare models or bools rather
 * than ServiceResult, so callers see no HasError or Message.
 */
using System.Threading.Tasks;
using DorriVo.Entities;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Socket;

namespace NORVITRO.Services.Interfaces
{
    public interface ICallingService
    {
        /// <summary>
        /// DirectCall and JoinCall take the same CallDataModel and return the same
        /// DirectCallResponseModel.
        /// </summary>
        Task<DirectCallResponseModel> DirectCall(CallDataModel callData, bool isCallOn = false);

        Task<DirectCallResponseModel> JoinCall(CallDataModel callData, string eventCategory, string eventAction, bool transferCall = false);

        Task<bool> CallAccept(CallAcceptData callAccept, string eventCategory, string eventAction);
        Task<bool> DisconnectActiveCall(DisconnectData disconnectData);
        Task<bool> UserEngagedInCall(UserEngagedData userEngagedData);
        /// <summary>
        /// Takes the event payload as a raw string instead of a typed model.
        /// </summary>
        Task<bool> GenericDisconnectEvent(string payLoad);

        Task<InvitedParticipantList> GetJoinInvitedParticipants(string historyid);
    }
}
