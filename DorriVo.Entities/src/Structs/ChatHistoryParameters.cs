/*
 * Groups the inputs for a chat-history load into one struct: thread id, message collection,
 * fetched response, attachment and access flags, local folder, scroll state, members and thread
 * DTO. Assigning the struct copies its fields, but the collections inside remain shared
 * references.
 */
using System.Collections.ObjectModel;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.ResponseModels;

namespace DorriVo.Entities.Structs
{
    /// <summary>
    /// Store chat paraments which is used for LoadChatHistoryAsync
    /// </summary>
    public struct ChatHistoryParameters
    {
        public string CurrentThreadId { get; set; }
        public ObservableCollection<ChatMessageDto> ChatList { get; set; }
        public ChatThreadMessageResponse Result { get; set; }
        public bool IsChatAttachmentEnable { get; set; }
        public bool IsPreviewAndDownloadAccess { get; set; }
        public string LocalFolder { get; set; }
        public bool IsScrolledToTop { get; set; }
        public ObservableCollection<MemberInfo> MemberInfo { get; set; }
        public ChatThreadDto ChatThreadDto { get; set; }
    }
}
