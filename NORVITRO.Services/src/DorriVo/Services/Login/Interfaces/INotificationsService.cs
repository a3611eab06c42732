/*
 * Declares the notification calls. Toggling WhatsApp or typed notifications returns a bool result,
 * while setting a number and checking its OTP return the SubscribeWhatsapp record.
 */
using NORVITRO.Services.Models;
using System.Threading.Tasks;
using DorriVo.Entities;

namespace DorriVo.Services.Login.Interfaces
{
    public interface INotificationsService
    {
        Task<ServiceResult<bool>> SubscribeToWhatsappNotifications(bool enable);
        Task<ServiceResult<SubscribeWhatsapp>> AddOrUpdateWhatsappNumber(string number);
        Task<ServiceResult<SubscribeWhatsapp>> VerifyWhatsappOTP(string number, string otp);
        Task<ServiceResult<bool>> EnableNotifications(string type, bool enable);
    }
}
