/*
 * Creates, edits and lists chat threads, and reads, posts, marks and deletes messages. Each member
 * returns a ServiceResult. Read calls page by a zero-based page number and make eventCategory and
 * eventAction optional, while most write calls require them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Models;

namespace NORVITRO.Services.Interfaces
{
    public interface IChatService
    {
        Task<ServiceResult<ChatThread>> CreateChatThread(CreateChatThreadRequestModel createChatThreadRequestModel, string eventCategory, string eventAction);

        Task<ServiceResult<ChatThreadResponse>> GetChatThreads(int page = 0, string eventCategory = null, string eventAction = null);

        /// <summary>
        /// Editing reuses the create request model and names the thread with chatThreadId.
        /// </summary>
        Task<ServiceResult<ChatThread>> EditChatThread(CreateChatThreadRequestModel editChatThreadRequestModel, string chatThreadId, string eventCategory, string eventAction);

        Task<ServiceResult<ChatThreadMessageResponse>> GetChatMessagesByThreadId(string chatThreadId, int page = 0, string eventCategory = null, string eventAction = null);

        Task<ServiceResult<ChatThreadMessageResponse>> GetAllAttachments(string chatThreadId, string eventCategory = null, string eventAction = null);

        /// <summary>
        /// isIncall and isGroup both default to false, so callers have to set them for in-call or
        /// group messages.
        /// </summary>
        Task<ServiceResult<Message>> PostMessage(ChatMessagePostModel chatPostModel, string chatThreadId, string eventCategory = null, string eventAction = null, bool isIncall = false, bool isGroup = false);

        /// <summary>
        /// MarkAsRead and DeleteMessage act on several message ids of one thread in a single call.
        /// </summary>
        Task<ServiceResult<bool>> MarkAsRead(List<string> messageIds, string chatThreadId, string eventCategory, string eventAction);

        Task<ServiceResult<ChatThread>> RefreshThreadById(string threadId, string eventCategory, string eventAction);

        /// <summary>
        /// Takes no thread id; IsGuest defaults to false.
        /// </summary>
        Task<ServiceResult<ChatThread>> CreateInCallChatThread(int page = 0, bool IsGuest = false, string eventCategory = null, string eventAction = null);

        Task<ServiceResult<bool>> DeleteMessage(List<string> messageIds, string chatThreadId, string eventCategory, string eventAction);

        Task<ServiceResult<List<MemberThreadInfo>>> GetAllChatParticipant(string chatThreadId, string eventCategory = null, string eventAction = null);
    }
}
