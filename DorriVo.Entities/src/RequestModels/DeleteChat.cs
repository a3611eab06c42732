using System.Collections.ObjectModel;
using DorriVo.Entities.DTOs.Chat;

namespace DorriVo.Entities.RequestModels
{
    /// <summary>
    /// class designed for RequestModels.
    /// </summary>
    public class DeleteChat
    {
        /// <summary>
        /// Gets or sets designed for currentThreadId.
        /// </summary>
        public string currentThreadId { get; set; }
        /// <summary>
        /// Gets or sets designed for selectedMessageId.
        /// </summary>
        public string selectedMessageId { get; set; }
        /// <summary>
        /// Gets or sets designed for chatList.
        /// </summary>
        public ObservableCollection<ChatMessageDto> chatList { get; set; }
        /// <summary>
        /// Gets or sets designed for attachmentList.
        /// </summary>
        public ObservableCollection<ChatAttachmentDto> attachmentList { get; set; }
        /// <summary>
        /// Gets or sets designed for totalFileAttachmentCount.
        /// </summary>
        public int totalFileAttachmentCount { get; set; }
        /// <summary>
        /// Gets or sets designed for isDocumentDownloaded.
        /// </summary>
        public bool isDocumentDownloaded { get; set; }
        /// <summary>
        /// Gets or sets designed for documentSavedMessage.
        /// </summary>
        public string documentSavedMessage { get; set; }
        /// <summary>
        /// Gets or sets designed for selectedObjectKey.
        /// </summary>
        public string selectedObjectKey { get; set; }
        /// <summary>
        /// Gets or sets designed for commandParam.
        /// </summary>
        public object commandParam { get; set; }
    }
}
