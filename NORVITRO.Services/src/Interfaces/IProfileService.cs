/*
 * Declares account and profile operations, each returning a ServiceResult. They cover password
 * change, reset link, profile fetch, meeting and room preferences, profile picture upload and
 * delete, profile update, and voucher details and metrics. Advanced meeting options and room
 * preferences each pair a getter with a saver.
 */
using System.Threading.Tasks;
using DorriVo.Entities;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Login;
using NORVITRO.Services.Models;

namespace NORVITRO.Services.Interfaces
{
    public interface IProfileService
    {
        Task<ServiceResult<bool>> ChangePassword(ChangePasswordModel changePasswordModel);
        Task<ServiceResult<UserProfileResponseNodeModel>> GetUserProfileFromNodeAPI(bool setLanguageHeader = false);
        Task<ServiceResult<bool>> SendPasswordResetLinkAsync(string emailAddress);
        /// <summary>
        /// The nullable bool parameters and dorrivoId default to null, so callers may pass only the
        /// options model and leave the participant audio settings out.
        /// </summary>
        Task<ServiceResult<bool>> SaveAdvancedMeetingsOptions(AdvancedMeetingOptions advancedMeetingOptions, string dorrivoId = null, bool? participantHardAudioMute = null, bool? participantAudio = null);

        Task<ServiceResult<AdvancedMeetingOptions>> GetAdvancedMeetingOptions();
        Task<ServiceResult<bool>> SaveRoomPreferences(bool isPinEnabled, string roomPin = null);
        Task<ServiceResult<RoomPreferencesModel>> GetRoomPreferences();
        Task<ServiceResult<bool>> DeleteProfilePic();
        Task<ServiceResult<bool>> UploadProfilePic(string filePath, string fileName);
        Task<ServiceResult<bool>> UpdateProfile(UpdateProfileModel model);
        Task<ServiceResult<VoucherResponseModel>> GetVoucherDetails();
        Task<ServiceResult<bool>> UpdateShowVoucherCongrts(bool isVoucherCongrts);
        Task<ServiceResult<bool>> UpdateVoucherMetrics(VouchersMetricsModel vouchersMetricsModel);
       
    }
}
