/*
 * Lists call history, searchable and paged, and reads the room details of one history entry.
 */
using DorriVo.Entities;
using NORVITRO.Services.Models;
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface IHistoryService
    {
        Task<ServiceResult<AvailableCallHistoryResponseModel>> GetCallHistoryDetails(string searchText = null, int page = 0);

        Task<ServiceResult<CallHistoryDetails>> GetHistoryRoomDetails(string historyID);
    }
}
