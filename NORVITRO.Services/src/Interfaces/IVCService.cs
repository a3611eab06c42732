/*
 * Declares one call that lists available VC rooms, optionally filtered by search text, with page
 * defaulting to zero.
 */
using DorriVo.Entities;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Models;
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface IVCService
    {
        Task<ServiceResult<AvailableVCListResponseModel>> GetVCRoomsFromNodeAPI(string searchText = null, int page = 0, string eventCategory = null, string eventAction = null);
    }
}
