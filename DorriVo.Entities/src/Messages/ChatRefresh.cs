/*
 * Defines three chat update holders. ChatRefresh bundles a type string with an optional thread,
 * message and read data. RefreshChatThread wraps one thread DTO, and RefreshChatCollection wraps
 * one message. Every constructor argument except the type is optional, so omitted ones stay null.
 */
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Socket;

namespace DorriVo.Entities.Messages
{
    public class ChatRefresh
    {
        public string Type { get; set; }
        public ChatThread ChatThread { get; set; }
        public Data ChatMsgReadData { get; set; }
        public Message ChatMsgComponent { get; set; }

        /// <summary>
        /// The message parameter comes before the read data, unlike the property order, so
        /// positional calls must follow this signature.
        /// </summary>
        public ChatRefresh(string type, ChatThread chatThread = null, Message chatMsgComponent = null, Data chatMsgReadData = null)
        {
            Type = type;
            ChatThread = chatThread;
            ChatMsgComponent = chatMsgComponent;
            ChatMsgReadData = chatMsgReadData;
        }
    }

    public class RefreshChatThread
    {
        public DorriVo.Entities.DTOs.Chat.ChatThreadDto ChatThreadDto { get; set; }

        public RefreshChatThread(DorriVo.Entities.DTOs.Chat.ChatThreadDto chatThreadDto = null)
        {
            ChatThreadDto = chatThreadDto;
        }
    }

    public class RefreshChatCollection
    {
        public Message ChatMsgComponent { get; set; }
        public RefreshChatCollection(Message chatMsgComponent = null)
        {
            ChatMsgComponent = chatMsgComponent;
        }
    }
}
