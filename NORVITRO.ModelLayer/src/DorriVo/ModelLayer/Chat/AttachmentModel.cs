/*
 * Turns the file attachments of chat messages into list entries and view-model fields, fetches
 * thumbnails, previews and downloads from the cloud file service, and uploads new files either in
 * one request or as a chunked transfer. Incoming messages pass through AddAttachmentIntoList or
 * DisplayAttachedMedia, which store each preview and download link as a "Kind#url" string.
 * OpenPreviewMethod later splits that string to choose image, video or document handling.
 * Downloads, streams and upload starts are signed with a SHA-256 hash of the JcId, the thread id
 * and the server's epoch milliseconds, keyed by the session token. Thumbnails and previews are
 * cached under the local folder and reused when present, and the public methods catch and log
 * exceptions instead of throwing.
 */
using NORVITRO.ModelLayer;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Enums;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Structs;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Login;
using DorriVo.ModelLayer.Chat.Interfaces;
using DorriVo.ModelLayer.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Documents.Fixed;

namespace DorriVo.ModelLayer.Chat
{
    /// <summary>
    /// Works as a stateless helper over its injected services: every list, view model and path it
    /// touches is passed in by the caller, and the only process-wide state it reads is
    /// GlobalInstance and BaseGlobalVariables.
    /// </summary>
    public class AttachmentModel : BaseModel, IAttachmentModel
    {
        #region Dependency Injection

        private readonly IChatService _chatService;
        private readonly IDialogService _dialogService;
        private readonly IServiceUtility _serviceUtility;
        private readonly ITaltalixCloudService _taltalixCloudService;
        private readonly ITaltalixCloudLoginModel _taltalixCloudLogin;
        /// <summary>
        /// Static tag shared by every instance, so that all log entries from this class carry the
        /// same entity name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(AttachmentModel) };

        #endregion Dependency Injection

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="chatService">Chat services</param>
        /// <param name="dialogService">Dialog Services</param>
        /// <param name="serviceUtility">Service Utility Services</param>
        /// <param name="taltalixCloudService">Taltalix Cloud Services</param>
        /// <param name="taltalixCloudLogin">Taltalix Cloud Login Services</param>
        public AttachmentModel(IChatService chatService, IDialogService dialogService, IServiceUtility serviceUtility, ITaltalixCloudService taltalixCloudService, ITaltalixCloudLoginModel taltalixCloudLogin)
        {
            _chatService = chatService;
            _dialogService = dialogService;
            _serviceUtility = serviceUtility;
            _taltalixCloudService = taltalixCloudService;
            _taltalixCloudLogin = taltalixCloudLogin;
        }

        #region Attachment Methods

        /// <summary>
        /// Add attachment into ableservablecollection
        /// </summary>
        /// <param name="messageAttachments"></param>
        /// <param name="attachmentList"></param>
        /// <param name="isChatAttachmentEnable"></param>
        /// <param name="isNewFile"></param>
        /// <returns>returns ObservableCollection<ChatAttachmentDto></returns>
        public ObservableCollection<ChatAttachmentDto> AddAttachmentIntoList(IEnumerable<Message> messageAttachments, ObservableCollection<ChatAttachmentDto> attachmentList, bool isChatAttachmentEnable, bool isNewFile = false)
        {
            try
            {
                // When attachments are switched off, the caller gets a fresh empty collection and
                // the list it passed in is left untouched.
                if (!isChatAttachmentEnable)
                {
                    return new ObservableCollection<ChatAttachmentDto>();
                }

                // A null input list is replaced, so callers may pass null. The returned collection
                // is then a different instance from the argument.
                attachmentList = attachmentList ?? new ObservableCollection<ChatAttachmentDto>();
                // Unlike the ChatRelatedDetails overload, this path does no duplicate check by
                // MessageId, so passing the same message twice adds its files twice.
                foreach (Message attachment in messageAttachments)
                {
                    if (attachment.messageComponent?.attachments != null)
                    {
                        // One message can carry several files; each non-null file becomes its own
                        // entry sharing the message's sender, time and id.
                        foreach (Attachments file in attachment.messageComponent.attachments.Where(file => file != null))
                        {
                            // Display name joins first and last name with a space, e.g. "Ana" and
                            // "Ruiz" give "Ana Ruiz"; a missing part leaves a leading or trailing
                            // space.
                            string memberName = $"{attachment.creatorsName} {attachment.creatorsLName}";
                            ChatAttachmentDto chatAttachment = new ChatAttachmentDto
                            {
                                FileName = file.fileName,
                                DocumentURL = file.documentURL,
                                DownloadURL = file.downloadURL,
                                ImageTrancodedURL = file.imageTrancodedURL,
                                StreamingURL = file.streamingURL,
                                MessageDateTime = attachment.cOn,
                                SenderName = memberName,
                                ObjectKey = file.fileID,
                                MessageId = attachment._id,
                                CreatedBy = attachment.createdBy,
                                CanDelete = attachment.createdBy == GlobalInstance.UserProfile?._id,
                                ToolTipFilename = string.Format(Common.Properties.Resources.strSharedBy, memberName, attachment.cOn.ToString(@"dd/MM/yyyy"))
                            };
                            // Must run after the DTO is built, because it fills the "Kind#url"
                            // preview and download links that OpenPreviewMethod later splits on
                            // '#'.
                            GetFileLinksForAttachmentDto(file, chatAttachment);
                            // With isNewFile each file goes to index 0, so the files of one
                            // message end up reversed: files A then B give [B, A, older…].
                            InsertAttachmentIntoList(attachmentList, isNewFile, chatAttachment);
                        }
                    }
                }
                return attachmentList;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(AddAttachmentIntoList));
                // Any exception yields an empty collection rather than a partly filled one, though
                // items already inserted into a caller-supplied list stay there.
                return new ObservableCollection<ChatAttachmentDto>();
            }
        }

        /// <summary>
        /// Prepends when the file is new so the latest attachment shows first, otherwise appends to
        /// keep history order. A null list is ignored by the null-conditional calls.
        /// </summary>
        private static void InsertAttachmentIntoList(ObservableCollection<ChatAttachmentDto> attachmentList, bool isNewFile, ChatAttachmentDto chatAttachment)
        {
            if (isNewFile)
            {
                attachmentList?.Insert(0, chatAttachment);
            }
            else
            {
                attachmentList?.Add(chatAttachment);
            }
        }

        /// <summary>
        /// To Get attachment's information
        /// </summary>
        /// <param name="chatList"></param>
        /// <param name="chatName"></param>
        /// <param name="selectedMessageId"></param>
        /// <returns>returns FilePreviewModel</returns>
        public FilePreviewModel GetFileInfo(ObservableCollection<ChatMessageDto> chatList, string chatName, string selectedMessageId)
        {
            FilePreviewModel filePreviewModel = null;
            try
            {
                // Scans each chat message's detail list for the first entry with the selected id
                // and keeps the first match found across all messages; no match returns null.
                ChatDetailsViewModel model = chatList.Select(x => x.MessageInDetailList.FirstOrDefault(y => y.MessageId == selectedMessageId)).FirstOrDefault(x => x != null);
                if (model == null)
                {
                    return filePreviewModel;
                }
                // Builds the information panel: the extension is lower-cased, e.g. "Report.PDF"
                // gives ".pdf", and the "shared by" text joins the sender, date and formatted time
                // from resources.
                filePreviewModel = new FilePreviewModel
                {
                    IsRecording = false,
                    FileSize = model.FileSize,
                    FileName = model.FileName,
                    FileExtension = Path.GetExtension(model.FileName)?.ToLowerInvariant(),
                    FileSharedBy = model.SenderName + Common.Properties.Resources.strON + model.Date + string.Format(Common.Properties.Resources.strAt, model.Time),
                    RecordedBy = model.SenderName,
                    MeetingDetails = chatName,
                    PreviewType = nameof(PreviewType.ShowAttachmentFileInfoDetails)
                };
            }
            catch (Exception ex)
            {
                // On failure the method still returns whatever filePreviewModel holds, which is
                // null unless the exception came after construction.
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "ViewProfileMethod", ex, null, nameof(GetFileInfo));
            }

            return filePreviewModel;
        }

        /// <summary>
        /// Get list of all files attached in chat as per thread id
        /// </summary>
        /// <param name="chatThreadId">chat thread id</param>
        /// <param name="isChatAttachmentEnable">Whether Chat attachment has toggle or not</param>
        /// <returns>Observable Collection of ChatAttachmentDtos</returns>
        public async Task<ObservableCollection<ChatAttachmentDto>> GetAllFilesOfChat(string chatThreadId, bool isChatAttachmentEnable)
        {
            try
            {
                // An empty or null thread id returns null, not an empty list, so callers must tell
                // null apart from "no files".
                if (string.IsNullOrEmpty(chatThreadId))
                {
                    return null;
                }

                ObservableCollection<ChatAttachmentDto> attachmentList = new ObservableCollection<ChatAttachmentDto>();

                ServiceResult<ChatThreadMessageResponse> getAllAttachments = await _chatService.GetAllAttachments(chatThreadId, GAConstants.GA_Chat, GAConstants.GA_ChatHistory);

                // A service error is logged and yields an empty collection, unlike the null
                // returned for a bad id or an exception.
                if (getAllAttachments.HasError)
                {
                    Logger.Instance.Info(_entityIdentification, "Get all file error", false, nameof(GetAllFilesOfChat));
                    Logger.Instance.Error(_entityIdentification, getAllAttachments.Message, string.Empty, string.Empty, string.Empty, string.Empty, nameof(GetAllFilesOfChat));
                    return attachmentList;
                }

                return await AttachmentList(isChatAttachmentEnable, getAllAttachments);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetAllFilesOfChat));
                return null;
            }
        }

        /// <summary>
        /// Parses the service result and fills a new collection by passing it to the IEnumerable
        /// overload of AddAttachmentIntoList. Because that list is non-null, the overload fills
        /// this same instance, so its return value can be ignored.
        /// </summary>
        private async Task<ObservableCollection<ChatAttachmentDto>> AttachmentList(bool isChatAttachmentEnable, ServiceResult<ChatThreadMessageResponse> serviceResult)
        {
            ObservableCollection<ChatAttachmentDto> attachmentList = new ObservableCollection<ChatAttachmentDto>();

            // ParseResult receives the dialog service and false; the null and empty checks below
            // cover a result that fails to parse.
            ChatThreadMessageResponse getAllAttachmentsResult =
                await _serviceUtility.ParseResult<ChatThreadMessageResponse>(serviceResult, _dialogService, false);

            if (getAllAttachmentsResult != null && getAllAttachmentsResult.messages != null &&
                getAllAttachmentsResult.messages.Any())
            {
                // Only messages with a message component are passed on, since only they can hold
                // attachments.
                IEnumerable<Message> messageAttachments = getAllAttachmentsResult.messages.Where(x => x.messageComponent != null);
                AddAttachmentIntoList(messageAttachments, attachmentList, isChatAttachmentEnable);
            }

            return attachmentList;
        }

        /// <summary>
        /// Get File Path of Attachments
        /// </summary>
        /// <param name="chatRelatedDetails">Chat Related Details</param>
        /// <param name="messageDetail">Message Details</param>
        /// <param name="attachments">Attachment</param>
        /// <param name="model">ChatDetailsViewModel</param>
        /// <returns>ChatDetailsViewModel</returns>
        public ChatDetailsViewModel DisplayAttachedMedia(ChatRelatedDetails chatRelatedDetails, Message messageDetail,
            Attachments attachments, ChatDetailsViewModel model)
        {
            try
            {
                // Returns the model unchanged when there is no attachment or the feature is off,
                // so nothing is added to the shared attachment list.
                if (attachments == null || !chatRelatedDetails.IsChatAttachmentEnable)
                {
                    return model;
                }

                // Uses the ChatRelatedDetails overload with isNewFile true: the message is
                // prepended to the existing list and skipped if its id is already present, so
                // repeated rendering does not duplicate it.
                ObservableCollection<ChatAttachmentDto> observableCollection = AddAttachmentIntoList(chatRelatedDetails, new List<Message> { messageDetail }, chatRelatedDetails.IsChatAttachmentEnable, true);

                chatRelatedDetails.AttachmentList = observableCollection;

                // The "?size=s" suffix asks for the small transcoded image used as the inline
                // thumbnail, while GetFileLinks uses "?size=h" for the preview link.
                string tranCodedUrl = attachments?.imageTrancodedURL + "?size=s";

                // Without a running application dispatcher, only the attachment list is updated
                // and the model's media fields stay as they were.
                if (Application.Current?.Dispatcher != null)
                    Application.Current?.Dispatcher.Invoke(new Action(async () =>
                    {
                        try
                        {
                            // Marks the item as busy and hides media while the thumbnail path is
                            // being resolved; both flags are reversed after GetFilePath.
                            model.IsDownloading = true;
                            model.IsAnyMedia = false;

                            // Must precede GetFilePath because CheckImagePreviewEligibility reads
                            // IsDownloadDisable: documents get IsDownloadDisable true and so
                            // receive the default icon instead of a thumbnail download.
                            DisableDocumentDownloading(attachments, model);

                            await GetFilePath(chatRelatedDetails.ChatThreadId, chatRelatedDetails.PreviewAndDownloadAccess, chatRelatedDetails.LocalFolder, attachments, model, tranCodedUrl, messageDetail);

                            model.IsPreviewAndDownloadAccess = chatRelatedDetails.PreviewAndDownloadAccess;
                            model.IsDownloading = false;
                            model.IsAnyMedia = true;
                            // Converts the byte count in the string fileSize to kilobytes with one
                            // decimal, e.g. "1536" gives "1.5 KB". A non-numeric value throws and
                            // is caught by the inner handler, leaving the later fields unset.
                            model.FileSize = $@"{Convert.ToInt64(attachments.fileSize) / 1024f:0.0}" + " KB";
                            // A streaming URL means a video, so the video element is shown and the
                            // thumbnail hidden; the two flags are always opposite.
                            model.IsVideoVisible = !string.IsNullOrEmpty(attachments.streamingURL);
                            model.IsThumbImageVisible = string.IsNullOrEmpty(attachments.streamingURL);
                            model.FileName = attachments?.fileName;
                            model.ObjectKey = attachments?.fileID;

                            GetFileLinks(attachments, model);
                            // Deletion and the delete menu entry are offered only when the message
                            // creator matches the logged-in user's id.
                            model.CanDelete = messageDetail.createdBy == GlobalInstance.UserProfile?._id;
                            model.ContextMenuCollection = GetAttachmentContextMenuCollection(messageDetail.createdBy == GlobalInstance.UserProfile?._id, messageDetail._id);
                        }
                        catch (Exception ex)
                        {
                            Logger.Instance.Error(_entityIdentification, ex, nameof(DisplayAttachedMedia));
                        }
                    }));

                Logger.Instance.Info(_entityIdentification, $"Checking compilation Time --- Start Loading Attachment For ChatList End ", true, nameof(DisplayAttachedMedia));
                return model;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(DisplayAttachedMedia));
                return null;
            }
        }

        /// <summary>
        /// Chooses one link pair by precedence: a document URL wins over a streaming URL, which
        /// wins over an image. Each link gets a "Document#", "Video#" or "Image#" prefix that
        /// OpenPreviewMethod and FilePreviewModel read back.
        /// </summary>
        private static void GetFileLinks(Attachments attachments, ChatDetailsViewModel model)
        {
            // for document
            if (!string.IsNullOrEmpty(attachments?.documentURL))
            {
                // Documents also set IsDownloadDisable, matching DisableDocumentDownloading.
                model.IsDownloadDisable = true;
                model.ImagePreviewLink = $"Document#{attachments?.documentURL}";
                model.ImageDownloadLink = $"Document#{attachments?.downloadURL}";
            }
            else if (!string.IsNullOrEmpty(attachments?.streamingURL))
            {
                model.ImagePreviewLink = $"Video#{attachments?.streamingURL}";
                model.ImageDownloadLink = $"Video#{attachments?.downloadURL}";
            }
            else
            {
                // Images preview at "?size=h", the larger variant of the transcoded URL, while the
                // download link points at the original file.
                model.ImagePreviewLink = $"Image#{attachments?.imageTrancodedURL}?size=h";
                model.ImageDownloadLink = $"Image#{attachments?.downloadURL}";
            }
        }

        /// <summary>
        /// Resolves the thumbnail: a downloaded or cached preview when eligible, otherwise an icon
        /// picked by the file's extension. With no file name and no eligibility, ImagePath keeps
        /// its old value.
        /// </summary>
        private async Task GetFilePath(string currentThreadId, bool previewAndDownloadAccess, string localFolder, Attachments attachments, ChatDetailsViewModel model, string tranCodedUrl, Message messageDetail)
        {
            // Check eligibility for preview image
            if (CheckImagePreviewEligibility(attachments, model, previewAndDownloadAccess))
            {
                model.ImagePath = await GetPreviewImage(attachments.fileName, tranCodedUrl, localFolder, currentThreadId, messageDetail._id);
            }

            // get the default icon in case of Document file, based on extension
            else if (!string.IsNullOrEmpty(attachments.fileName))
            {
                model.ImagePath = ModelUtility.GetDefaultIcon(attachments.fileName);
            }
        }

        /// <summary>
        /// Requires all of: a transcoded image URL, a file name, downloading not disabled (so not a
        /// document), a loaded user profile, and the thread's preview-and-download permission.
        /// </summary>
        private bool CheckImagePreviewEligibility(Attachments attachments, ChatDetailsViewModel model, bool previewAndDownloadAccess)
        {
            return attachments.imageTrancodedURL != null
                    && !string.IsNullOrEmpty(attachments.fileName)
                    && !model.IsDownloadDisable
                    && GlobalInstance.UserProfile != null && previewAndDownloadAccess;
        }

        /// <summary>
        /// Only runs with a file name present; then downloading is disabled exactly when a document
        /// URL exists, and enabled otherwise.
        /// </summary>
        private static void DisableDocumentDownloading(Attachments attachments, ChatDetailsViewModel model)
        {
            if (!string.IsNullOrEmpty(attachments.fileName))
            {
                model.IsDownloadDisable = !string.IsNullOrEmpty(attachments.documentURL);
            }
        }

        /// <summary>
        /// Add attachment into ableservablecollection
        /// </summary>
        /// <param name="chatRelatedDetails"></param>
        /// <param name="messageAttachments"></param>
        /// <param name="isChatAttachmentEnable"></param>
        /// <param name="isNewFile"></param>
        /// <returns>returns ObservableCollection<ChatAttachmentDto></returns>
        public ObservableCollection<ChatAttachmentDto> AddAttachmentIntoList(ChatRelatedDetails chatRelatedDetails, IEnumerable<Message> messageAttachments, bool isChatAttachmentEnable, bool isNewFile = false)
        {
            // Unlike the other overload, this one returns null, not an empty collection, when
            // attachments are off or nothing was built before an exception.
            ObservableCollection<ChatAttachmentDto> attachmentList = null;

            try
            {
                if (!isChatAttachmentEnable)
                {
                    return attachmentList;
                }

                // Reuses the thread's current list so new files join it in place;
                // DisplayAttachedMedia then writes the result back to
                // chatRelatedDetails.AttachmentList.
                attachmentList = chatRelatedDetails.AttachmentList
                                              ?? new ObservableCollection<ChatAttachmentDto>();

                foreach (Message attachment in messageAttachments)
                {
                    GetAttachmentFiles(attachmentList, isNewFile, attachment);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(AddAttachmentIntoList));
            }

            return attachmentList;
        }

        private void GetAttachmentFiles(ObservableCollection<ChatAttachmentDto> attachmentlist, bool isNewFile, Message attachment)
        {
            // Skips the whole message when any entry already carries its id, so a message's files
            // are added once even if it is rendered again.
            if (attachmentlist.FirstOrDefault(x => x.MessageId == attachment._id) != null)
            {
                return;
            }

            if (attachment.messageComponent?.attachments != null)
            {
                // Each non-null file becomes one DTO. With isNewFile the files are inserted one by
                // one at index 0, so A then B end up as [B, A].
                foreach (Attachments file in attachment.messageComponent.attachments.Where(particularFile => particularFile != null))
                {
                    string memberName = $"{attachment.creatorsName} {attachment.creatorsLName}";

                    ChatAttachmentDto chatAttachment = BindChatAttachmentDto(file, attachment, memberName);
                    if (isNewFile)
                    {
                        attachmentlist.Insert(0, chatAttachment);
                    }
                    else
                    {
                        attachmentlist.Add(chatAttachment);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one list entry from a file and its parent message; the tooltip uses the message
        /// time as dd/MM/yyyy with the sender's name.
        /// </summary>
        private ChatAttachmentDto BindChatAttachmentDto(Attachments file, Message attachment, string memberName)
        {
            ChatAttachmentDto chatAttachment = new ChatAttachmentDto
            {
                FileName = file.fileName,
                DocumentURL = file.documentURL,
                DownloadURL = file.downloadURL,
                ImageTrancodedURL = file.imageTrancodedURL,
                StreamingURL = file.streamingURL,
                MessageDateTime = attachment.cOn,
                SenderName = memberName,
                ObjectKey = file.fileID,
                MessageId = attachment._id,
                CreatedBy = attachment.createdBy,
                CanDelete = attachment.createdBy == GlobalInstance.UserProfile?._id,
                ToolTipFilename = string.Format(Common.Properties.Resources.strSharedBy, memberName, attachment.cOn.ToString(@"dd/MM/yyyy")),
            };

            GetFileLinksForAttachmentDto(file, chatAttachment);
            return chatAttachment;
        }

        /// <summary>
        /// Same precedence as GetFileLinks (document, then video, then image), but for list
        /// entries; documents turn IsDownloadEnable off instead of setting IsDownloadDisable.
        /// </summary>
        private static void GetFileLinksForAttachmentDto(Attachments file, ChatAttachmentDto chatAttachment)
        {
            // for document
            if (!string.IsNullOrEmpty(file.documentURL))
            {
                chatAttachment.IsDownloadEnable = false;
                chatAttachment.ImagePreviewLink = $"Document#{file?.documentURL}";
                chatAttachment.ImageDownloadLink = $"Document#{file?.downloadURL}";
            }
            else if (!string.IsNullOrEmpty(file.streamingURL))
            {
                chatAttachment.ImagePreviewLink = $"Video#{file?.streamingURL}";
                chatAttachment.ImageDownloadLink = $"Video#{file?.downloadURL}";
            }
            else
            {
                chatAttachment.ImagePreviewLink = $"Image#{file?.imageTrancodedURL}?size=h";
                chatAttachment.ImageDownloadLink = $"Image#{file?.downloadURL}";
            }
        }

        /// <summary>
        /// Get Image Path
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="transCodeUrl"></param>
        /// <param name="localFolder"></param>
        /// <param name="currentThreadId"></param>
        /// <param name="messageId"></param>
        /// <returns></returns>
        public async Task<string> GetPreviewImage(string fileName, string transCodeUrl, string localFolder, string currentThreadId, string messageId)
        {
            try
            {
                // Appends the message id before the extension so equal names from different
                // messages do not collide in the cache, e.g. "photo.png" with id "m1" gives
                // "photo_m1.png".
                fileName = $@"{Path.GetFileNameWithoutExtension(fileName)}_{messageId}{Path.GetExtension(fileName)}";

                // Thumbnails are cached under localFolder, then the chat-media folder, then the
                // small-images folder, with the name cut to 150 characters by
                // GetFormattedFileName.
                string filePath = Path.Combine(localFolder, GAConstants.GA_ChatMedia, GAConstants.GA_SmallImages,
                    GetFormattedFileName(fileName));

                // Without a cloud login nothing is downloaded and an extension-based default icon
                // is returned instead.
                if (GlobalInstance.IsTaltalixCloudLoggedIn)
                {
                    // The folder must exist before the cache check and before the download writes
                    // its file.
                    CreateNewFolder(Path.Combine(localFolder, GAConstants.GA_ChatMedia,
                        GAConstants.GA_SmallImages));
                    // A cached thumbnail is returned directly, so each file is fetched at most
                    // once per local folder.
                    if (File.Exists(filePath))
                    {
                        return filePath;
                    }

                    filePath = await DownloadFileThumbnailPreview(fileName, transCodeUrl, currentThreadId, filePath);
                }
                else
                {
                    Logger.Instance.Info(_entityIdentification, "file byte not downloaded", false, nameof(GetPreviewImage));
                    filePath = ModelUtility.GetDefaultIcon(fileName);
                }

                // Task.FromResult just wraps the path that is already known; awaiting it returns
                // filePath unchanged.
                return await Task.FromResult(filePath);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetPreviewImage));
                return null;
            }
        }

        /// <summary>
        /// Saves the downloaded bytes to filePath and returns that path, or returns a default icon
        /// path when the download gave nothing.
        /// </summary>
        private async Task<string> DownloadFileThumbnailPreview(string fileName, string transCodeUrl,
            string currentThreadId, string filePath)
        {
            byte[] fileBytes = await DownloadFileByteMethod(currentThreadId, transCodeUrl);
            if (fileBytes != null)
            {
                await ModelUtility.SaveToLocalPath(fileBytes, filePath);
            }
            else
            {
                Logger.Instance.Info(_entityIdentification, "file byte not downloaded", false, nameof(DownloadFileThumbnailPreview));
                filePath = ModelUtility.GetDefaultIcon(fileName);
            }

            return filePath;
        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders, so nested cache paths
        /// need only this one call.
        /// </summary>
        private static void CreateNewFolder(string folderLocation)
        {
            if (!Directory.Exists(folderLocation))
            {
                Directory.CreateDirectory(folderLocation);
            }
        }

        /// <summary>
        /// Download file thumbnail
        /// </summary>
        /// <param name="currentThreadId">Current chat thread id</param>
        /// <param name="transCodeUrl">File URL</param>
        /// <param name="token">Cancellation Token</param>
        /// <returns>File Bytes in Array</returns>
        public async Task<byte[]> DownloadFileByteMethod(string currentThreadId, string transCodeUrl, CancellationToken token = default)
        {
            try
            {
                // Uses the cloud service's UTC time, not the local clock, so the timestamp matches
                // the server's. The span since the Unix epoch becomes whole milliseconds, e.g. 1.5
                // seconds gives 1500.
                TimeSpan span = await _taltalixCloudService.GetUtcDateTime() - new DateTime(1970, 1, 1);
                long milliseconds = Convert.ToInt64(span.TotalMilliseconds);
                // The signed text is "JcId#threadId#milliseconds"; the same milliseconds value is
                // sent alongside the hash so the server can rebuild the text.
                string e = $@"{GlobalInstance.JcId}#{currentThreadId}#{milliseconds}";
                string strRequestHash = ServiceUtility.GetStringSha256Hash(e, GlobalInstance.SessoinToken);

                FileSharingResponseModel downloadFile = await _taltalixCloudService.downloadFile(transCodeUrl, strRequestHash, milliseconds.ToString(), currentThreadId, GAConstants.GA_SignUp, GAConstants.GA_SignupEmail, token);

                // A null response, an error response or an exception all give null, which every
                // caller treats as "not downloaded".
                return downloadFile == null || (downloadFile.HasError) ? null : downloadFile.downloadedFile;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, "Attachment loading failed", "RecentViewProfileMethod", ex, null, nameof(DownloadFileByteMethod));
                return null;
            }
        }

        /// <summary>
        /// Downloads the Document
        /// </summary>
        /// <param name="localFolder">Download Location</param>
        /// <param name="fileName">File Name</param>
        /// <param name="fileUrl">File Url to Save</param>
        /// <param name="currentThreadId">Current chat thread id</param>
        /// <returns>File Download Status</returns>
        public async Task<bool> DownloadFile(string localFolder, string fileName, string fileUrl, string currentThreadId)
        {
            try
            {
                // Path.GetFileName strips any directory part from the supplied name, so the file
                // always lands directly in localFolder.
                string filePath = Path.Combine(localFolder, Path.GetFileName(fileName));
                CreateNewFolder(localFolder);

                // The bytes are fetched before the existence check, so a download happens even
                // when the target name is taken.
                byte[] fileBytes = await DownloadFileByteMethod(currentThreadId, fileUrl);

                // A free name is written directly; a failed download then returns false without
                // writing anything.
                if (!File.Exists(filePath))
                {
                    if (fileBytes != null)
                    {
                        await ModelUtility.SaveToLocalPath(fileBytes, filePath);
                        return true;
                    }

                    return false;
                }

                // An existing file is kept and the bytes go to a numbered copy instead.
                return await DownloadAlreadyExistingFile(localFolder, filePath, fileBytes);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(DownloadFile));
                return false;
            }
        }

        /// <summary>
        /// Tries "name(1).ext", "name(2).ext" and so on until a free name is found, e.g. with
        /// "report.pdf" and "report(1).pdf" present it writes "report(2).pdf". Always returns true
        /// once the save completes.
        /// </summary>
        private static async Task<bool> DownloadAlreadyExistingFile(string localFolder, string filePath, byte[] fileBytes)
        {
            int count = 1;
            while (true)
            {
                string newFilePath = Path.Combine(localFolder, Path.GetFileNameWithoutExtension(filePath) + "(" + count + ")" + Path.GetExtension(filePath));
                if (File.Exists(newFilePath))
                {
                    count++;
                    continue;
                }
                filePath = newFilePath;
                await ModelUtility.SaveToLocalPath(fileBytes, filePath);
                return true;
            }
        }

        /// <summary>
        /// Open Preview method
        /// </summary>
        /// <param name="selectedChatAttachment">selected attachment</param>
        /// <param name="localFolder">Download Location</param>
        /// <param name="currentThreadId">Current chat thread id</param>
        /// <param name="token">Cancellation Token</param>
        /// <returns>FilePreviewModel</returns>
        public async Task<FilePreviewModel> OpenPreviewMethod(ChatAttachmentDto selectedChatAttachment, string localFolder, string currentThreadId, CancellationToken token)
        {
            try
            {
                // ImageDownloadLink has the form "Kind#url"; index 1 is the URL. Only the text
                // between the first and second '#' is taken, and a link without '#' throws and is
                // caught below.
                string fileUrl = selectedChatAttachment.ImageDownloadLink.Split('#')[1]; // document / image path to download
                string fileName = selectedChatAttachment.FileName;
                // The kind part at index 0 is kept to tell video from document in
                // FilePreviewModel.
                string[] previewDetail = selectedChatAttachment.ImagePreviewLink.Split('#');
                string previewUrl = previewDetail[1]; // document or image path to preview
                // Same "name_messageId.ext" scheme as thumbnails, so each message's preview is
                // cached separately.
                fileName = $@"{Path.GetFileNameWithoutExtension(fileName)}_{selectedChatAttachment.MessageId}{Path.GetExtension(fileName)}";

                // Full previews go to a "preview" subfolder of chat media, apart from the
                // small-image thumbnails.
                string filePath = Path.Combine(localFolder, GAConstants.GA_ChatMedia, "preview",
                          GetFormattedFileName(fileName));

                CreateNewFolder(Path.Combine(localFolder, GAConstants.GA_ChatMedia, "preview"));

                return await FilePreviewModel(currentThreadId, token, fileName, previewUrl, filePath, fileUrl, previewDetail);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, Common.Properties.Resources.FileUpload, ex, null, nameof(OpenPreviewMethod));
            }

            return null;
        }

        private async Task<FilePreviewModel> FilePreviewModel(string currentThreadId, CancellationToken token, string fileName, string previewURL, string filePath, string fileUrl, string[] previewDetail)
        {
            // The extension is checked first, so an image is handled as an image whatever prefix
            // its preview link carries.
            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            //in case of image
            if (ConfigurationManager.AppSettings["ImageFileExtensions"].Split(',').ToList().Contains(extension))
            {
                return await ImageFilePreviewModel(currentThreadId, token, fileName, previewURL, filePath, fileUrl);
            }

            //in case of video
            if (string.Equals(previewDetail[0], FileType.Video.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                // Video previews carry only the stream URL returned by the service and the file
                // name; the GIF, preview and large flags are all false.
                return FilePreviewModel(
                    await GetVideoAudioStreamMethod(currentThreadId, previewURL),
                    false,
                    false,
                    false,
                    nameof(PreviewType.OpenVideoPreview),
                    FileType.Video, fileName);
            }

            // in case of document
            if (string.Equals(previewDetail[0], FileType.Document.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                return await OpenDocumentPreview(currentThreadId, token, previewURL);
            }

            // A file that is neither a listed image nor a video or document link gets no preview,
            // and null is returned.
            return null;
        }

        private async Task<FilePreviewModel> OpenDocumentPreview(string currentThreadId, CancellationToken token, string previewURL)
        {
            // A failed download still returns this empty, non-null model, so callers cannot rely
            // on a null check alone.
            FilePreviewModel filePreviewModel = new FilePreviewModel();

            byte[] fileBytes = await DownloadFileByteMethod(currentThreadId, previewURL, token);

            if (fileBytes != null)
            {
                // The PDF is read from an in-memory stream over the downloaded bytes, so nothing
                // is written to disk for documents.
                PdfDocumentSource pdfDocument = new PdfDocumentSource(new MemoryStream(fileBytes));
                filePreviewModel = new FilePreviewModel
                {
                    PdfDocument = pdfDocument,
                    PreviewType = nameof(PreviewType.OpenDocumentPreview),
                    FileType = FileType.Document,
                    IsDocument = true
                };
            }

            return filePreviewModel;
        }

        private async Task<FilePreviewModel> ImageFilePreviewModel(string currentThreadId, CancellationToken token, string fileName, string previewUrl, string filePath, string fileUrl)
        {
            FilePreviewModel filePreviewModel = new FilePreviewModel();

            // GIFs are flagged apart from other images and marked as not a preview image, so the
            // two flags are always opposite.
            bool isImageGif = Path.GetExtension(fileName).ToLower() == ".gif";
            bool isPreviewImage = !isImageGif;

            // A missing cache file triggers a download; otherwise the cached file is opened. The
            // download uses the download link (fileUrl), not previewUrl, so the full file is
            // cached.
            if ((previewUrl != null) && !File.Exists(filePath))
            {
                return await ImagePreview(currentThreadId, token, filePath, fileUrl, isImageGif, isPreviewImage);
            }

            // Opening the bitmap only to read its size; the using block releases the file handle
            // before the path is handed to the viewer.
            using (Bitmap bitmap = new Bitmap(filePath))
            {
                if (string.IsNullOrEmpty(filePath)) return filePreviewModel;
                filePreviewModel = new FilePreviewModel
                {
                    Url = filePath,
                    PreviewType = nameof(PreviewType.OpenImagePreview),
                    FileType = FileType.Image,
                    IsGiff = isImageGif,
                    IsPreviewImage = isPreviewImage,
                    IsLargeImage = bitmap.Height > 450 || bitmap.Width > 650
                };
                return filePreviewModel;
            }
        }

        private async Task<FilePreviewModel> ImagePreview(string currentThreadId, CancellationToken token,
            string filePath, string fileUrl, bool isImageGif, bool isPreviewImage)
        {
            try
            {
                // The bytes are saved to the cache path before the bitmap is opened, because
                // Bitmap reads from that path.
                byte[] fileBytes = await DownloadFileByteMethod(currentThreadId, fileUrl, token);
                if (fileBytes != null)
                {
                    await ModelUtility.SaveToLocalPath(fileBytes, filePath);

                    using (Bitmap bitmap = new Bitmap(filePath))
                    {
                        bool isLargeImage = bitmap.Height > 450 || bitmap.Width > 650;

                        return FilePreviewModel(filePath, isImageGif, isPreviewImage,
                            isLargeImage, nameof(PreviewType.OpenImagePreview), FileType.Image);
                    }
                }

                // When the download gives nothing, a model is still returned with the expected
                // path and IsLargeImage false; the file at that path may not exist.
                return FilePreviewModel(filePath, isImageGif, isPreviewImage, false, nameof(PreviewType.OpenImagePreview), FileType.Image);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ImagePreview));
                return null;
            }
        }

        /// <summary>
        /// Static overload that shares the name of the async instance method but differs in its
        /// parameters; it builds the model, with IsDocument true only for the Document file type.
        /// </summary>
        private static FilePreviewModel FilePreviewModel(string filePath, bool isImageGif, bool isPreviewImage,
            bool isLargeImage, string previewType, FileType fileType, string fileName = null)
        {
            return new FilePreviewModel
            {
                Url = filePath,
                PreviewType = previewType,
                FileType = fileType,
                IsGiff = isImageGif,
                IsPreviewImage = isPreviewImage,
                IsLargeImage = isLargeImage,
                IsDocument = fileType == FileType.Document,
                FileName = fileName
            };
        }

        /// <summary>
        /// Signs the request like DownloadFileByteMethod, but reads JcId and the session token from
        /// BaseGlobalVariables.Instance. It returns the stream URL from the service, or null on
        /// exception.
        /// </summary>
        private async Task<string> GetVideoAudioStreamMethod(string currentThreadId, string transcodeUrl)
        {
            try
            {
                TimeSpan span = await _taltalixCloudService.GetUtcDateTime() - new DateTime(1970, 1, 1);
                long milliseconds = Convert.ToInt64(span.TotalMilliseconds);
                string strRequestHash = ServiceUtility.GetStringSha256Hash($@"{BaseGlobalVariables.Instance.JcId}#{currentThreadId}#{milliseconds}", BaseGlobalVariables.Instance.SessoinToken);

                return await _taltalixCloudService.PlayVideoAudio(transcodeUrl, strRequestHash, milliseconds.ToString(), currentThreadId, GAConstants.GA_SignUp, GAConstants.GA_SignupEmail);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, "Attachment loading failed", "RecentViewProfileMethod", ex, null, nameof(GetVideoAudioStreamMethod));
                return null;
            }
        }

        /// <summary>
        /// Uploading files in method
        /// </summary>
        /// <param name="currentThreadId">Current chat thread id</param>
        /// <param name="fileName">New file name</param>
        /// <param name="safeName">Safe file name</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>Task with AttachmentUploadStatusModel</returns>
        public async Task<AttachmentUploadStatusModel> UploadAttachedFiles(string currentThreadId, string fileName, string safeName, CancellationToken token)
        {
            try
            {
                // FileInfo.Length throws when the file does not exist; that exception is caught
                // below and null is returned.
                long fileLength = new FileInfo(fileName).Length;
                // The MD5 of the whole file goes in the request body; chunked uploads later
                // replace it with the hash of the chunk being sent.
                string hash = _taltalixCloudLogin.CalculateMD5(fileName);
                TimeSpan span = await _taltalixCloudService.GetUtcDateTime() - new DateTime(1970, 1, 1);
                long milliseconds = Convert.ToInt64(span.TotalMilliseconds);

                string requestHashString =
                    $@"{BaseGlobalVariables.Instance.JcId}#{currentThreadId}#{milliseconds}";
                string requestHash = ServiceUtility.GetStringSha256Hash(requestHashString,
                    BaseGlobalVariables.Instance.SessoinToken);

                // An empty hash ends the upload early with a failed status instead of sending an
                // unsigned request.
                if (string.IsNullOrEmpty(requestHash))
                {
                    return new AttachmentUploadStatusModel() { IsFileUploadSucceed = false };
                }

                // Refreshes the shared authorization token before any upload call, since the
                // upload methods do not receive it as an argument.
                BaseGlobalVariables.Instance.AuthorizationToken = await _taltalixCloudLogin.GetAuthorizationToken();

                // fileCreatedDate holds the same epoch milliseconds used in the request hash, not
                // the file's own creation time.
                ChunkedFileRequestModel body =
                    new ChunkedFileRequestModel
                    {
                        name = safeName,
                        filePath = fileName,
                        size = fileLength,
                        description = "Uploading chat file",
                        hash = hash,
                        fileCreatedDate = milliseconds,
                        ChatThreadId = currentThreadId,
                    };

                return await AttachmentUploading(fileName, token, body, requestHash, fileLength);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(UploadAttachedFiles));
                return null;
            }
        }

        private async Task<AttachmentUploadStatusModel> AttachmentUploading(string fileName, CancellationToken token, ChunkedFileRequestModel body, string requestHash, long fileLength)
        {
            // Converts bytes to megabytes, e.g. 15728640 bytes gives 15.0, and the chunk size from
            // MB to bytes for ChunkUploading.
            float fileLengthInMb = fileLength / 1024f / 1024f;
            float chunkedSizeInByte = Convert.ToInt32(Constants.ChunkSizeInMB) * 1024f * 1024f;
            FileUploadResponseModel fileUploadResult;
            // Files over the single-file limit go through a chunked initiate and upload, and
            // smaller ones through one SingleFileUpload call.
            if (fileLengthInMb > Convert.ToInt64(GAConstants.GA_SingleFileSizeLimitInMB))
            {
                FileUploadResponseModel chunkedInitiateResult = await _taltalixCloudService.ChunkedInitiate(body, requestHash, GAConstants.GA_SignUp, GAConstants.GA_SignupEmail, token);
                string transactionId = chunkedInitiateResult.transactionId;
                // The initiate step may already settle the upload: a share result or a failure is
                // returned at once, and only a transaction id leads on to chunk uploading.
                if (ShareChunkFile(transactionId, chunkedInitiateResult, fileLength, out AttachmentUploadStatusModel uploadAttachedFilesChunk))
                {
                    return uploadAttachedFilesChunk;
                }

                fileUploadResult = await ChunkUploading(fileName, token, fileLength, chunkedSizeInByte, body, chunkedInitiateResult, transactionId);
            }
            else
            {
                fileUploadResult = await _taltalixCloudService.SingleFileUpload(body, true, requestHash, GAConstants.GA_Chat, DorriVo.Common.Properties.Resources.FileUpload, token);
            }
            // A successful response is turned into an attachment by ShareFile; a null or error
            // response returns the failure status set by ValidateUploadResponse.
            return ValidateUploadResponse(fileUploadResult, out AttachmentUploadStatusModel uploadStatus) ? uploadStatus : ShareFile(fileUploadResult, fileLength);
        }

        /// <summary>
        /// Returns false for a non-null response without an error, meaning "carry on". Otherwise it
        /// returns true with a status whose IsFileUploadSucceed is false.
        /// </summary>
        private static bool ValidateUploadResponse(FileUploadResponseModel fileUploadResult, out AttachmentUploadStatusModel uploadStatus)
        {
            uploadStatus = null;
            AttachmentUploadStatusModel attachmentUploadStatusModel = new AttachmentUploadStatusModel();

            if (fileUploadResult != null && !fileUploadResult.HasError) return false;
            attachmentUploadStatusModel.IsFileUploadSucceed = false;
            if (fileUploadResult != null && fileUploadResult.ErrorCode == 0)
            {
                attachmentUploadStatusModel.ErrorCode = fileUploadResult.ErrorCode;
            }

            uploadStatus = attachmentUploadStatusModel;
            return true;
        }

        /// <summary>
        /// Sends one chunk starting at the offset given by the initiate response. The chunk is the
        /// configured size, or the whole file when smaller, e.g. a 3 MB file with 5 MB chunks sends
        /// 3 MB.
        /// </summary>
        private async Task<FileUploadResponseModel> ChunkUploading(string fileName, CancellationToken token, long fileLength, float chunkedSizeInByte, ChunkedFileRequestModel body, FileUploadResponseModel chunkedInitiateResult, string transactionId)
        {
            body.chunkSize = fileLength > chunkedSizeInByte
             ? (int)chunkedSizeInByte
             : (int)fileLength;

            body.offSet = chunkedInitiateResult.offset;

            // Hashes only the bytes from offSet for chunkSize, so the server can check this chunk
            // on its own.
            body.hash = _taltalixCloudLogin.CalculateMD5FromByte(fileName, body.offSet, body.chunkSize);
            body.transactionId = transactionId;
            // Time and request hash come from the initiate response, so the chunk request is
            // signed with the server-issued values rather than the ones computed locally.
            body.fileCreatedDate = chunkedInitiateResult.NewTime;
            body.requestHash = chunkedInitiateResult.NewRequestHash;

            return await _taltalixCloudService.ChunkedUpload(body, GAConstants.GA_Chat, DorriVo.Common.Properties.Resources.FileUpload, token);
        }

        /// <summary>
        /// Three cases: no transaction id but a transcode or file URL returns the shared file
        /// (true); a transaction id returns false so chunking proceeds; no transaction id and no
        /// URL returns a failed status (true).
        /// </summary>
        private bool ShareChunkFile(string transactionId, FileUploadResponseModel chunkedInitiateResult, long fileLength, out AttachmentUploadStatusModel uploadAttachedFiles)
        {
            if (transactionId == null)
            {
                if (chunkedInitiateResult.imageTranscodeUrl != null || chunkedInitiateResult.meetingFileUrl != null)
                {
                    uploadAttachedFiles = ShareFile(chunkedInitiateResult, fileLength);
                    return true;
                }
            }

            if (transactionId != null)
            {
                uploadAttachedFiles = null; return false;
            }
            AttachmentUploadStatusModel attachmentUploadStatusModel = new AttachmentUploadStatusModel { IsFileUploadSucceed = false };
            uploadAttachedFiles = attachmentUploadStatusModel;

            return true;
        }

        /// <summary>
        /// Maps the upload response's meeting URLs, object name and key onto a new Attachments
        /// value, with the size held as a string of the byte count. A null response gives an
        /// attachment with empty fields but still reports success.
        /// </summary>
        private AttachmentUploadStatusModel ShareFile(FileUploadResponseModel shareingUrl, long fileLength)
        {
            try
            {
                Attachments attachment = new Attachments
                {
                    documentURL = shareingUrl?.meetingDocumentUrl,
                    fileName = shareingUrl?.objectName,
                    downloadURL = shareingUrl?.meetingFileUrl,
                    imageTrancodedURL = shareingUrl?.meetingImageTranscodeUrl,
                    streamingURL = shareingUrl?.meetingPlaybackUrl,
                    fileID = shareingUrl?.objectKey,
                    fileSize = fileLength.ToString()
                };

                return new AttachmentUploadStatusModel
                {
                    Attachments = attachment,
                    IsFileUploadSucceed = true
                };
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ShareFile));

                return null;
            }
        }

        /// <summary>
        /// Strips any directory part and keeps at most the first 150 characters of the name,
        /// counting the extension, so a very long name can lose its extension.
        /// </summary>
        private string GetFormattedFileName(string fileName)
        {
            const int len = 150;
            string returnString = Path.GetFileName(fileName);

            if (returnString.Length > len)
            {
                returnString = returnString.Substring(0, len);
            }

            return returnString;
        }

        /// <summary>
        /// Menu entries are named "constant:messageId" so the handler can recover both the action
        /// and the message; the order is file info, then delete (only for the creator), then
        /// download.
        /// </summary>
        private ObservableCollection<ContextMenuData> GetAttachmentContextMenuCollection(bool isCanDelete, string messageID)
        {
            ObservableCollection<ContextMenuData> collection = new ObservableCollection<ContextMenuData>();

            collection.Add(new ContextMenuData
            {
                Label = DorriVo.Common.Properties.Resources.strFileInfo,
                Name = $"{Constants.ChatFileInfo}:{messageID}",
                Icon = DorriVoResourceLoader.Instance[ResourceConstants.FILEINFO]
            });

            if (isCanDelete)
            {
                collection.Add(new ContextMenuData
                {
                    Label = DorriVo.Common.Properties.Resources.strDelete,
                    Name = $"{Constants.ChatFileDelete}:{messageID}",
                    Icon = DorriVoResourceLoader.Instance[ResourceConstants.CHATDELETE]
                });
            }

            collection.Add(new ContextMenuData
            {
                Label = DorriVo.Common.Properties.Resources.strDownload,
                Name = $"{Constants.ChatFileDownload}:{messageID}",
                Icon = DorriVoResourceLoader.Instance[ResourceConstants.DOWNLOADFILE]
            });
            return collection;
        }

        #endregion Attachment Methods
    }
}
