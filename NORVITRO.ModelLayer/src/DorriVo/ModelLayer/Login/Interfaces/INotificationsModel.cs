namespace DorriVo.ModelLayer.Login.Interfaces
{
    using DorriVo.Entities;
    using NORVITRO.Services.Models;
    using System.Threading.Tasks;

    /// <summary>
    /// NotificationsModel Instance
    /// </summary>
    public interface INotificationsModel
    {
        /// <summary>
        /// API to enter Whatsapp Number
        /// </summary>
        /// <returns> serviceResult </returns>
        Task<ServiceResult<SubscribeWhatsapp>> SubscribeWhatsapp(string number);

        /// <summary>
        /// API to Subscribe/Unsubscribe to Notifications
        /// </summary>
        /// <returns> serviceResult </returns>
        Task<ServiceResult<bool>> SubscribeToWhatsappNotifications(bool enable);

        /// <summary>
        /// API to verify the whatsapp otp
        /// </summary>
        /// <returns> serviceResult </returns>
        Task<ServiceResult<SubscribeWhatsapp>> VerifyWhatsappOTP(string number,string otp);

        /// <summary>
        /// API to subscribe the notifications and features - Call Cancel.Meeting Cancel,Meeting Update
        /// </summary>
        /// <returns> serviceResult </returns>
        Task<ServiceResult<bool>> EnableNotifications(string type , bool enable);


    }
}
