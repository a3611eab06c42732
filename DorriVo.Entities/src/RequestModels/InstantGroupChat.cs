using System.Collections.ObjectModel;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;

namespace DorriVo.Entities.RequestModels
{
    /// <summary>
    /// class designed for RequestModels.
    /// </summary>
    public class InstantGroupChat
    {
        /// <summary>
        /// Gets or sets designed for selectedParticipants.
        /// </summary>
        public SelectedParticipantDto selectedParticipants { get; set; }
        /// <summary>
        /// Gets or sets designed for chatThreadCollection.
        /// </summary>
        public ObservableCollection<ChatThreadDto> chatThreadCollection { get; set; }
        /// <summary>
        /// Gets or sets designed for currentThreadId.
        /// </summary>
        public string currentThreadId { get; set; }
        /// <summary>
        /// Gets or sets designed for currentChatName.
        /// </summary>
        public string currentChatName { get; set; }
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
