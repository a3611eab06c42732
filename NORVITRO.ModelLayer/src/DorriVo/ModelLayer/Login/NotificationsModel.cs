/*
 * Forwards WhatsApp number registration, OTP checks and notification switches to the notifications
 * service, and copies accepted switches into the shared user profile in BaseGlobalVariables. Only
 * SubscribeToWhatsappNotifications and EnableNotifications write that profile, and only the
 * WhatsApp switch shows an OK dialog when the server reports an error. The other methods hand the
 * service result back for the caller to inspect.
 */
using DorriVo.Common;
using DorriVo.Entities;
using DorriVo.ModelLayer.Login.Interfaces;
using DorriVo.Services.Login.Interfaces;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using System;
using System.Threading.Tasks;
using DorriVo.Common.Properties;

namespace DorriVo.ModelLayer.Login
{
    /// <summary>
    /// Wraps notification service calls; failures are logged and an empty result is returned, never
    /// null unless the service returns null.
    /// </summary>
    public class NotificationsModel : INotificationsModel
    {
        #region Private Fields
        private static readonly IEntityIdentification _entityIdentification =
            new EntityIdentification { EntityName = nameof(NotificationsModel) };
        private readonly NORVITRO.Services.Interfaces.IDialogService _dialogService;
        private readonly DorriVo.Services.Login.Interfaces.INotificationsService _notificationsService;
        #endregion

        #region Constructors
        public NotificationsModel(NORVITRO.Services.Interfaces.IDialogService dialogService,
            DorriVo.Services.Login.Interfaces.INotificationsService notificationsService)
        {
            _dialogService = dialogService;
            _notificationsService = notificationsService;
        }
        #endregion

        public async Task<ServiceResult<SubscribeWhatsapp>> SubscribeWhatsapp(string number)
        {
            // If the service call throws, this empty instance is what the caller receives.
            ServiceResult<SubscribeWhatsapp> result = new ServiceResult<SubscribeWhatsapp>();
            try
            {
                result = await _notificationsService.AddOrUpdateWhatsappNumber(number);

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }

            return result;
        }

        public async Task<ServiceResult<bool>> SubscribeToWhatsappNotifications(bool enable)
        {
            // A null UserProfile makes the next check throw; that is caught below, so the service
            // is never called and this default is returned.
            ServiceResult<bool> result = new ServiceResult<bool>();
            try
            {
                // Created before the call so the enabled flag can be stored after success without
                // a null check.
                if (BaseGlobalVariables.Instance.UserProfile.whatsappNotification == null)
                {
                    BaseGlobalVariables.Instance.UserProfile.whatsappNotification = new WhatsappNotification();
                }

                // A null result skips the error branch below, so the local flag is still set to
                // the requested value.
                result = await _notificationsService.SubscribeToWhatsappNotifications(enable);

                //check for result has error
                if (result?.HasError == true)
                {
                    // Returning before the profile write keeps the previous flag; the caller gets
                    // the failed result once the dialog task completes.
                    await _dialogService.ShowOkDialog(result.Message, Resources.strWhatsappNotifications);
                    return result;
                }

                // The local profile is only updated after the server accepted the change.
                BaseGlobalVariables.Instance.UserProfile.whatsappNotification.enabled = enable;
            }
            catch (Exception ex)
            {
                // An exception raised after the service call, such as from the dialog, still
                // returns the service result already assigned.
                Logger.Instance.Error(_entityIdentification, ex);
            }

            return result;
        }

        /// <summary>
        /// Like SubscribeWhatsapp, this passes the service result straight back and leaves the
        /// profile untouched.
        /// </summary>
        public async Task<ServiceResult<SubscribeWhatsapp>> VerifyWhatsappOTP(string number, string otp)
        {
            ServiceResult<SubscribeWhatsapp> result = new ServiceResult<SubscribeWhatsapp>();
            try
            {
                result = await _notificationsService.VerifyWhatsappOTP(number, otp);

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }

            return result;
        }

        public async Task<ServiceResult<bool>> EnableNotifications(string type, bool enable)
        {
            ServiceResult<bool> result = new ServiceResult<bool>();
            try
            {
                result = await _notificationsService.EnableNotifications(type, enable);

                // As for WhatsApp, the profile the settings read their boxes from keeps the choice
                // once the server has taken it.
                var profile = BaseGlobalVariables.Instance.UserProfile;
                // Only a true Data counts as success; false, null Data or a null result leave the
                // profile as it was.
                if (result?.Data == true && profile != null)
                {
                    profile.notifications = profile.notifications ?? new Notifications();
                    // Any type other than "sms" lands on email, so "email" or an unrecognised
                    // string both set enabledOnEmail.
                    if (type == "sms")
                    {
                        profile.notifications.enabledOnSMS = enable;
                    }
                    else
                    {
                        profile.notifications.enabledOnEmail = enable;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }

            return result;
        }
    }
}
