/*
 * Searches contacts page by page, optionally only phone contacts, and reads recent call history.
 */
using DorriVo.Entities;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Models;
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface IContactService
    {
        Task<ServiceResult<AvailableActiveUsersListNodeResponse>> GetContactsFromNodeAPI(string searchText = null, int page = 0, bool isPhoneContacts = false, string eventCategory = null, string eventAction = null);

        /// <summary>
        /// Takes offset and limit as strings and returns the model directly, without a
        /// ServiceResult.
        /// </summary>
        Task<RecentCallHistoryDataModel> GetRecentCallHistory(string offset, string limit);
    }
}
