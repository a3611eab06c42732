/*
 * Manages the breakout rooms of one call, identified by historyId: create, list, rename, delete,
 * assign or move participants, and start, end or unassign all. Calls that target a single room
 * also take breakroomID.
 */
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Socket;
using NORVITRO.Services.Models;
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface IBreakoutRoomService
    {
        /// <summary>
        /// Creating and listing rooms both return the same BreakOurRoomResponse type.
        /// </summary>
        Task<ServiceResult<BreakOurRoomResponse>> CreateBreakoutRooms(BreakOutRoomModel breakoutroom,string historyId);
        Task<ServiceResult<BreakOurRoomResponse>> GetBreakoutRooms(string historyId);
        Task<ServiceResult<BreakoutRooms>> EditSingleBreakoutRoom(string historyId,string breakroomID,string roomName);
        Task<ServiceResult<bool>> DeleteSingleBreakoutRoom(string historyId, string breakroomID);
        Task<ServiceResult<BreakoutRooms>> AssignParticipantsRoom(Participants participants, string historyId, string breakroomID);
        /// <summary>
        /// Unlike the other room calls, this one returns RoomDetails rather than a bool or
        /// BreakoutRooms.
        /// </summary>
        Task<ServiceResult<RoomDetails>> LeaveBreakOutRoom(RoomParticipant participant, string historyId, string breakroomID);
        /// <summary>
        /// Takes only historyId, because the ParticipantMove model carries the rest.
        /// </summary>
        Task<ServiceResult<bool>> MoveParticipant(ParticipantMove participantMove, string historyId);
        Task<ServiceResult<bool>> StartBreakout(string historyId);
        Task<ServiceResult<bool>> EndBreakout(string historyId);
        Task<ServiceResult<bool>> UnassignAll(string historyId);
        /// <summary>
        /// Keyed by dorrivoId rather than a history id.
        /// </summary>
        Task<ServiceResult<Root>> GetParticipants(string dorrivoId);

    }
}
