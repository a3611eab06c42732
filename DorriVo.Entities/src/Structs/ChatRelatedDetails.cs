/*
 * Holds one chat thread's details in a struct: its id, message collection, raw messages, a date,
 * the thread DTO, attachment list and flags, a local folder, and total and unread counts. Copies
 * of the struct share the same collection and list objects.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.ResponseModels;

namespace DorriVo.Entities.Structs
{
    /// <summary>
    /// Store the Chat Reated details
    /// </summary>
    public struct ChatRelatedDetails
    {
        public string ChatThreadId { get; set; }
        public ObservableCollection<ChatMessageDto> ChatList { get; set; }
        public List<Message> Messages { get; set; }
        /// <summary>
        /// A default struct leaves this at DateTime.MinValue.
        /// </summary>
        public System.DateTime ChatDate { get; set; }
        public ChatThreadDto ChatThreadDto { get; set; }
        public bool IsChatAttachmentEnable { get; set; }
        public ObservableCollection<ChatAttachmentDto> AttachmentList { get; set; }
        public bool PreviewAndDownloadAccess { get; set; }
        public string LocalFolder { get; set; }
        public int TotalMessageCount { get; set; }
        public int UnreadMessageCount { get; set; }
    }
}
