using System.Collections.ObjectModel;
using DorriVo.Entities.DTOs.Chat;

namespace DorriVo.Entities.RequestModels
{
    /// <summary>
    /// class designed for RequestModels.
    /// </summary>
    public class CreateNewChat
    {
        /// <summary>
        /// Gets or sets designed for model.
        /// </summary>
        public ChatThreadDto model { get; set; }
        /// <summary>
        /// Gets or sets designed for selectedChatThread.
        /// </summary>
        public ChatThreadDto selectedChatThread { get; set; }
        /// <summary>
        /// Gets or sets designed for chatThreadCollection.
        /// </summary>
        public ObservableCollection<ChatThreadDto> chatThreadCollection { get; set; }
        /// <summary>
        /// Gets or sets designed for remainMembersCount.
        /// </summary>
        public int remainMembersCount { get; set; }
        /// <summary>
        /// Gets or sets designed for isChatAttachmentEnable.
        /// </summary>
        public bool isChatAttachmentEnable { get; set; }
    }
}
