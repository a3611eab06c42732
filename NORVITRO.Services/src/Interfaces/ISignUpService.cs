/*
 * Declares sign-up flows. Mobile sign-up returns a login response, while email sign-up, email
 * resend and invite-code validation return only a bool ServiceResult.
 */
using System.Threading.Tasks;
using DorriVo.Entities;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Models;

namespace NORVITRO.Services.Interfaces
{
    public interface ISignUpService
    {
        Task<ServiceResult<LoginResponseNodeModel>> MobileSignup(OttSignUpModel model, string eventCategory, string eventAction);
        Task<ServiceResult<bool>> EmailSignup(SignupModel signupModel, string eventCategory, string eventAction);
        Task<ServiceResult<bool>> ReSendEmail(string email, string eventCategory, string eventAction);
        Task<ServiceResult<bool>> IsValidInviteCode(string inviteCode);
    }
}
