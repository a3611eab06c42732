/*
 * Searches globally, page by page, with an optional type filter, and separately searches DorriVo
 * contacts by text alone.
 */
using DorriVo.Entities;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Models;
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface IGlobalSearchService
    {
        Task<ServiceResult<GlobalSearchResponseModel>> GetGlobalSearchDataFromNodeAPI(string searchText, string type = null, int page = 0, string eventCategory = null, string eventAction = null);

        Task<ServiceResult<GlobalSearchResponseModel>> GetDorriVoContactSearch(string searchText);
    }
}
