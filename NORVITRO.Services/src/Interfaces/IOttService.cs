/*
 * Declares phone-number OTP calls. GetOTP reports success as a bool, VerifyOTP turns a number and
 * OTP into a LoginResponseNodeModel, and IsOTTValidUser checks a user validation model.
 */
using DorriVo.Entities;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Models;
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface IOttService
    {
        Task<ServiceResult<bool>> GetOTP(string phoneNo, string code = null, string eventCategory = null, string eventAction = null);
        Task<ServiceResult<LoginResponseNodeModel>> VerifyOTP(string phoneNo, string otp,bool dualLogin = false, string token = null, string eventCategory = null, string eventAction = null);
        Task<ServiceResult<OttUserCheckResponseModel>> IsOTTValidUser(UserValidationModel UserValidation);
    }
}
