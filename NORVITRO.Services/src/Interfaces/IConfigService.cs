/*
 * Loads app, tenant, static API and per-email profile configuration as ServiceResults.
 */
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Models;
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface IConfigService
    {
        /// <summary>
        /// latest defaults to false.
        /// </summary>
        Task<ServiceResult<AppConfig>> GetAppConfig(bool latest = false);

        Task<ServiceResult<TenantConfig>> GetTenantConfig();

        Task<ServiceResult<StaticApiConfig>> GetStaticApiConfig();

        /// <summary>
        /// Returns the profile configuration as a string.
        /// </summary>
        Task<ServiceResult<string>> GetProfileConfig(string email);
    }
}
