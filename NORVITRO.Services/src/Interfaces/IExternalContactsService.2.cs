/*
 * Invites people by email, accepts or rejects invites by user id, and searches external contacts.
 * Each call returns a ServiceResult.
 */
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Models;
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface IExternalContactsService
    {
        Task<ServiceResult<bool>> InviteViaEmail(InviteByEmailRequest request, string eventCategory, string eventAction);

        Task<ServiceResult<bool>> RejectInvite(string userId, string eventCategory, string eventAction);

        Task<ServiceResult<bool>> AcceptInvite(string userId, string eventCategory, string eventAction);
        /// <summary>
        /// Searches by optional text, one zero-based page at a time.
        /// </summary>
        Task<ServiceResult<ExternalContactsResponse>> ExternalContacts(string searchText = null, int page = 0, string eventCategory = null, string eventAction = null);

        /// <summary>
        /// Looks up a single external user by email address.
        /// </summary>
        Task<ServiceResult<ExternalEmailSearchResponseModel>> GetSearchByEmail(string email, string eventCategory, string eventAction);
    }
}
