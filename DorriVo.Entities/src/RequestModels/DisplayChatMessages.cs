using System.Collections.ObjectModel;
using System.Windows.Controls;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.ResponseModels;

namespace DorriVo.Entities.RequestModels
{
    /// <summary>
    /// class designed for RequestModels.
    /// </summary>
    public class DisplayChatMessages
    {
        /// <summary>
        /// Gets or sets designed for currentThreadId.
        /// </summary>
        public string currentThreadId { get; set; }
        /// <summary>
        /// Gets or sets designed for chatList.
        /// </summary>
        public ObservableCollection<ChatMessageDto> chatList { get; set; }
        /// <summary>
        /// Gets or sets designed for attachmentList.
        /// </summary>
        public ObservableCollection<ChatAttachmentDto> attachmentList { get; set; }
        /// <summary>
        /// Gets or sets designed for messageDetail.
        /// </summary>
        public Message messageDetail { get; set; }
        /// <summary>
        /// Gets or sets designed for scroll.
        /// </summary>
        public ScrollViewer scroll { get; set; }
        /// <summary>
        /// Gets or sets designed for isChatAttachmentEnable.
        /// </summary>
        public bool isChatAttachmentEnable { get; set; }
        /// <summary>
        /// Gets or sets designed for previewAndDownloadAccess.
        /// </summary>
        public bool previewAndDownloadAccess { get; set; }
        /// <summary>
        /// Gets or sets designed for localFolder.
        /// </summary>
        public string localFolder { get; set; }
        /// <summary>
        /// Gets or sets designed for chatSendButton.
        /// </summary>
        public bool chatSendButton { get; set; }
    }
}
