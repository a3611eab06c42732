using System.Collections.ObjectModel;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.ResponseModels;

namespace DorriVo.Entities.RequestModels
{
    /// <summary>
    /// class designed for RequestModels.
    /// </summary>
    public class ScrollMessageCommand
    {
        /// <summary>
        /// Gets or sets designed for currThreadId.
        /// </summary>
        public string currThreadId { get; set; }
        /// <summary>
        /// Gets or sets designed for chatList.
        /// </summary>
        public ObservableCollection<ChatMessageDto> chatList { get; set; }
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
        /// Gets or sets designed for historyCurrentPage.
        /// </summary>
        public int historyCurrentPage { get; set; }
        /// <summary>
        /// Gets or sets designed for isScrolledToTop.
        /// </summary>
        public bool isScrolledToTop { get; set; }
        /// <summary>
        /// Gets or sets the members whose data protection decides each older message's file permission.
        /// </summary>
        public ObservableCollection<MemberInfo> memberInfo { get; set; }
    }
}
