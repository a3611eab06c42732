namespace NORVITRO.ModelLayer.Interfaces
{
    using DorriVo.Entities.ResponseModels;
    using NORVITRO.Services.Models;
    using System.Threading.Tasks;
    /// <summary>
    /// ExternalContactsModel Instance
    /// </summary>
    public interface IExternalContactsModel
    {
        /// <summary>
        /// InviteViaEmailContact
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        Task<ServiceResult<bool>> InviteViaEmailContact(string email);

        /// <summary>
        /// ExternalContacts
        /// </summary>
        /// <param name="searchText"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        Task<ServiceResult<ExternalContactsResponse>> ExternalContacts(string searchText = null, int page = 0);

        /// <summary>
        /// AcceptInvite
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<ServiceResult<bool>> AcceptInvite(string userId);

        /// <summary>
        /// RejectInvite
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<ServiceResult<bool>> RejectInvite(string userId);
    }
}
