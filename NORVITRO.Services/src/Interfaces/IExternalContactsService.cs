/*
 * Declares the contact-invitation and external-contact operations that ExternalContactsService
 * carries out, each returning a ServiceResult and taking the event category and action used in its
 * requests and logs.
 */
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Models;
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface IExternalContactsService
    {
        Task<ServiceResult<bool>>  InviteViaEmail(InviteByEmailRequest request, string eventCategory, string eventAction);

        Task<ServiceResult<bool>> RejectInvite(string userId, string eventCategory, string eventAction);

        Task<ServiceResult<bool>> AcceptInvite(string userId, string eventCategory, string eventAction);

        /// <summary>
        /// page is zero-based; the implementation multiplies it by the page size to get the offset.
        /// </summary>
        Task<ServiceResult<ExternalContactsResponse>> ExternalContacts(string searchText = null, int page = 0, string eventCategory = null, string eventAction = null);

        Task<ServiceResult<ExternalEmailSearchResponseModel>> GetSearchByEmail(string email, string eventCategory, string eventAction);
    }
}
