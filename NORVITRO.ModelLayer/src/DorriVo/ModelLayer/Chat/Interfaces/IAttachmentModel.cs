/*
 * Declares the chat attachment contract: merging message attachments into an observable attachment
 * list, fetching all files of a chat thread, building preview data, downloading files either to a
 * local folder or as bytes, and uploading files. Many members take the current thread id. The byte
 * download, the preview and the upload accept a cancellation token.
 */
namespace DorriVo.ModelLayer.Chat.Interfaces
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading;
    using System.Threading.Tasks;
    using DorriVo.Entities.DTOs.Chat;
    using DorriVo.Entities.RequestModels;
    using DorriVo.Entities.ResponseModels;
    using DorriVo.Entities.Structs;

    /// <summary>
    /// AttachmentModel
    /// </summary>
    public interface IAttachmentModel
    {
        /// <summary>
        /// Takes the messages and an existing ObservableCollection of attachment DTOs, and returns
        /// an ObservableCollection of the same type. isNewFile defaults to false, and the caller
        /// supplies the isChatAttachmentEnable flag.
        /// </summary>
        ObservableCollection<ChatAttachmentDto> AddAttachmentIntoList(IEnumerable<Message> messageAttachments
            , ObservableCollection<ChatAttachmentDto> attachmentList, bool isChatAttachmentEnable, bool isNewFile = false);

        FilePreviewModel GetFileInfo(ObservableCollection<ChatMessageDto> chatList, string chatName, string selectedMessageId);

        /// <summary>
        /// Asynchronous variant that yields the attachment collection for one thread id. It takes
        /// the same isChatAttachmentEnable flag as AddAttachmentIntoList.
        /// </summary>
        Task<ObservableCollection<ChatAttachmentDto>> GetAllFilesOfChat(string chatThreadId, bool isChatAttachmentEnable);

        /// <summary>
        /// DisplayAttachedMedia
        /// </summary>
        /// <param name="chatRelatedDetails"></param>
        /// <param name="messageDetail"></param>
        /// <param name="attachments"></param>
        /// <param name="model"></param>
        ChatDetailsViewModel DisplayAttachedMedia(ChatRelatedDetails chatRelatedDetails, Message messageDetail,
                                 Attachments attachments, ChatDetailsViewModel model);

        Task<string> GetPreviewImage(string fileName, string transCodeUrl, string localFolder, string currentThreadId, string messageId);

        /// <summary>
        /// download file async
        /// </summary>
        /// <param name="localFolder"></param>
        /// <param name="fileName"></param>
        /// <param name="fileUrl"></param>
        /// <param name="currentThreadId"></param>
        /// <returns></returns>
        Task<bool> DownloadFile(string localFolder, string fileName, string fileUrl, string currentThreadId);

        /// <summary>
        /// Returns the file content as a byte array instead of writing it into a local folder. The
        /// token defaults to CancellationToken.None, which can never be cancelled, so a caller that
        /// omits it cannot stop the download.
        /// </summary>
        Task<byte[]> DownloadFileByteMethod(string currentThreadId, string transCodeUrl, CancellationToken token = default);

        Task<FilePreviewModel> OpenPreviewMethod(ChatAttachmentDto selectedChatAttachment,
                                                 string localFolder, string currentThreadId, CancellationToken token);

        /// <summary>
        /// Takes both fileName and safeName, and reports the outcome through
        /// AttachmentUploadStatusModel rather than the plain bool that DownloadFile returns.
        /// </summary>
        Task<AttachmentUploadStatusModel> UploadAttachedFiles(string currentThreadId, string fileName, string safeName, CancellationToken token);
    }
}
