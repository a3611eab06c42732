/*
 * Logs in, provisions users and handles file upload, sharing, download, playback and deletion of
 * chat attachments. Several members return bare models, not ServiceResult.
 */
using DorriVo.Entities;
using NORVITRO.Services.Models;
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface ITaltalixCloudService
    {
        Task<ServiceResult<UserProvisioningResponseModel>> UserProvisioning(string eventCategory, string eventAction);

        Task<ServiceResult<string>> EncryptDecryptToken(ConverationEncyDecryResponseModel conversationModel, string eventCategory, string eventAction);

        Task<ServiceResult<TaltalixCloudLoginResponseModel>> TaltalixCloudLogin(TaltalixCloudLoginModel taltalixCloudLogin, string eventCategory, string eventAction);

        /// <summary>
        /// Returns a bare DateTime, so a failure can't be reported through HasError.
        /// </summary>
        Task<System.DateTime> GetUtcDateTime();

        /// <summary>
        /// Upload and download calls take a CancellationToken so they can be stopped partway
        /// through.
        /// </summary>
        Task<FileUploadResponseModel> SingleFileUpload(ChunkedFileRequestModel singleFileShare, bool isMeetingNull, string requestHash, string eventCategory, string eventAction, System.Threading.CancellationToken token);

        /// <summary>
        /// requestHash, timeStamp and dorrivoId go with each share, download and playback request.
        /// </summary>
        Task<FileSharingResponseModel> shareUploadedFile(string objectKey, string requestHash, string dorrivoId, string timeStamp, string eventCategory, string eventAction);

        Task<FileSharingResponseModel> downloadFile(string downloadFileUrl, string requestHash, string timeStamp, string dorrivoId, string eventCategory, string eventAction, System.Threading.CancellationToken token);

        Task<string> PlayVideoAudio(string downloadFileUrl, string requestHash, string timeStamp, string dorrivoId, string eventCategory, string eventAction);

        /// <summary>
        /// Both chunked calls take a ChunkedFileRequestModel; only ChunkedInitiate also takes a
        /// requestHash.
        /// </summary>
        Task<FileUploadResponseModel> ChunkedInitiate(ChunkedFileRequestModel chunkedFileShare, string requestHash, string eventCategory, string eventAction, System.Threading.CancellationToken token);

        Task<FileUploadResponseModel> ChunkedUpload(ChunkedFileRequestModel chunkedFileShare, string eventCategory, string eventAction, System.Threading.CancellationToken token);

        Task<ServiceResult<bool>> DeleteChatAttachment(FileDeleteModel fileDeleteModel, string eventCategory, string eventAction);
    }
}
