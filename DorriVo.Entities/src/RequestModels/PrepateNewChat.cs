using System.Collections.ObjectModel;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.ResponseModels;

namespace DorriVo.Entities.RequestModels
{
    /// <summary>
    /// class designed for RequestModels.
    /// </summary>
    public class PrepateNewChat
    {
        /// <summary>
        /// Gets or sets designed for result.
        /// </summary>
        public ChatThread result { get; set; }
        /// <summary>
        /// Gets or sets designed for chatThreadCollection.
        /// </summary>
        public ObservableCollection<ChatThreadDto> chatThreadCollection { get; set; }
        /// <summary>
        /// Gets or sets designed for currentThreadId.
        /// </summary>
        public string currentThreadId { get; set; }
        /// <summary>
        /// Gets or sets designed for remainMembersCount.
        /// </summary>
        public int remainMembersCount { get; set; }
        /// <summary>
        /// Gets or sets designed for selectedChatThread.
        /// </summary>
        public ChatThreadDto selectedChatThread { get; set; }
        /// <summary>
        /// Gets or sets designed for isChatAttachmentEnable.
        /// </summary>
        public bool isChatAttachmentEnable { get; set; }
    }
}
