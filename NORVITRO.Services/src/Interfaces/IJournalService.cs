/*
 * Declares one async call that fetches socket events after a given last journal id, wrapped in
 * ServiceResult.
 */
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Models;
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface IJournalService
    {
        Task<ServiceResult<JournalResponceModel>> GetSocketEvents(string lastJId);
    }
}
