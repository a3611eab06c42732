/*
 * Declares the global search and contact search operations that GlobalSearchService implements,
 * both returning GlobalSearchResponseModel results.
 */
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
