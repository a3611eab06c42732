using System.Collections.Generic;
using DorriVo.Entities.ResponseModels;
namespace DorriVo.Entities.RequestModels
{
    /// <summary>
    /// class designed for RequestModels.
    /// </summary>
    public class CharMessageToast
    {
        /// <summary>
        /// Gets or sets designed for chatMsgComponent.
        /// </summary>
        public Message chatMsgComponent { get; set; }
        /// <summary>
        /// Gets or sets designed for selectedPrivateParticipant.
        /// </summary>
        public MemberInfo selectedPrivateParticipant { get; set; }
        /// <summary>
        /// Gets or sets designed for groupThreadId.
        /// </summary>
        public string groupThreadId { get; set; }
        /// <summary>
        /// Gets or sets designed for isChatsVisible.
        /// </summary>
        public bool isChatsVisible { get; set; }
        /// <summary>
        /// Gets or sets designed for currentThreadId.
        /// </summary>
        public string currentThreadId { get; set; }
        /// <summary>
        /// Gets or sets designed for memberList.
        /// </summary>
        public List<MemberInfo> memberList { get; set; }
        /// <summary>
        /// Gets or sets designed for isClassRoomMode.
        /// </summary>
        public bool isClassRoomMode { get; set; }
    }
}
