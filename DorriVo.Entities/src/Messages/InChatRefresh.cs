/*
 * Mirrors ChatRefresh but stores the thread under ChatThreadModel: a type plus optional thread,
 * message and read data, each null when omitted. InviteOthersToChatMessage has no members.
 */
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Socket;

namespace DorriVo.Entities.Messages
{
    public class InChatRefresh
    {
        public string Type { get; set; }
        public ChatThread ChatThreadModel { get; set; }
        public Data ChatMsgReadData { get; set; }
        public Message ChatMsgComponent { get; set; }

        public InChatRefresh(string type, ChatThread chatThread = null, Message chatMsgComponent = null, Data chatMsgReadData = null)
        {
            Type = type;
            ChatThreadModel = chatThread;
            ChatMsgComponent = chatMsgComponent;
            ChatMsgReadData = chatMsgReadData;
        }
    }

    public class InviteOthersToChatMessage
    {

    }
}
