/*
 * Signs in with login details, signs out, logs in through SAML (email is optional) and switches
 * using a token. Every call returns a ServiceResult<bool> and takes an eventCategory and
 * eventAction.
 */
using System.Threading.Tasks;
using DorriVo.Entities;
using NORVITRO.Services.Models;

namespace NORVITRO.Services.Interfaces
{
    public interface IAuthService
    {
        Task<ServiceResult<bool>> SignInAsync(LoginDto loginModel, string eventCategory, string eventAction);

        Task<ServiceResult<bool>> SignOutAsync(string eventCategory, string eventAction);

        Task<ServiceResult<bool>> SamlLoginAsync(string endPoint, string eventCategory, string eventAction,  string email = null);

        Task<ServiceResult<bool>> Switch(string token, string eventCategory, string eventAction);
    }
}
