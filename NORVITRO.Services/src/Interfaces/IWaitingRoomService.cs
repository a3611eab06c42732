/*
 * Declares one call that accepts or rejects waiting members given as id arrays, with isAccept
 * choosing which.
 */
using System.Threading.Tasks;
using NORVITRO.Services.Models;

namespace NORVITRO.Services.Interfaces
{
    public interface IWaitingRoomService
    {
        Task<ServiceResult<bool>> AcceptOrRejectRequest(string dorriVoId, string[] memberIds, bool isAccept, string eventCategory, string eventAction, string[] waitingRoomIds);
    }
}
