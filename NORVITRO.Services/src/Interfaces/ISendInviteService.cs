/*
 * Declares sending invitations, which returns the sent invites record, and a global-search invite
 * by user id, which returns bool. Both take event labels.
 */
using System.Threading.Tasks;
using DorriVo.Entities;
using NORVITRO.Services.Models;

namespace NORVITRO.Services.Interfaces
{
    public interface ISendInviteService
    {
        Task<ServiceResult<SentInvites>> SendInvite(SentInvites sendInvite, string eventCategory, string eventAction);
        Task<ServiceResult<bool>> GlobalSearchInvite(string userId, string eventCategory, string eventAction);
    }
}
