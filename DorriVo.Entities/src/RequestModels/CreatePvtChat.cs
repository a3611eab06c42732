using System.Collections.ObjectModel;
using DorriVo.Entities.ResponseModels;
namespace DorriVo.Entities.RequestModels
{
    /// <summary>
    /// class designed for RequestModels.
    /// </summary>
    public class CreatePvtChat
    {
        /// <summary>
        /// Gets or sets designed for selectedPrivateParticipant.
        /// </summary>
        public MemberInfo selectedPrivateParticipant { get; set; }
        /// <summary>
        /// Gets or sets designed for groupChatName.
        /// </summary>
        public string groupChatName { get; set; }
        /// <summary>
        /// Gets or sets designed for currentThreadId.
        /// </summary>
        public string currentThreadId { get; set; }
        /// <summary>
        /// Gets or sets designed for chatParticipantList.
        /// </summary>
        public ObservableCollection<MemberInfo> chatParticipantList { get; set; }
        /// <summary>
        /// Gets or sets designed for groupThreadId.
        /// </summary>
        public string groupThreadId { get; set; }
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
        /// Gets or sets designed for chatsCurrentPage.
        /// </summary>
        public int chatsCurrentPage { get; set; }
    }
}
