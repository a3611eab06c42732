/*
 * Declares the chat model contract: loading and paging thread lists, fetching and showing message
 * history, marking messages read, deleting chats and messages, and creating one-to-one, group and
 * private threads. Several asynchronous members take an IDialogService from the caller.
 * HistoryCurrentPage exposes the page position that MarkAsRead also receives as an argument.
 * GetChatHistoryByThreadId and ScrollMessageCommandMethod both return ChatHistoryModel, so the
 * first page and scrolled pages share one result type.
 */
namespace DorriVo.ModelLayer.Chat.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using DorriVo.Entities.DTOs.Chat;
    using DorriVo.Entities.RequestModels;
    using DorriVo.Entities.ResponseModels;
    using DorriVo.Entities.Structs;
    using NORVITRO.Services.Interfaces;

    public interface IChatModel
    {
        void LoadChatsInBackground();
        ObservableCollection<ChatMessageDto> DisplayMessagesToChatWindow(DisplayChatMessages displayChatMessages);

        /// <summary>
        /// Despite the Async suffix, this member returns the collection synchronously and not as a
        /// Task. chatSendButton defaults to false.
        /// </summary>
        ObservableCollection<ChatMessageDto> HistoryMessagesToChatWindowAsync(ChatHistoryParameters chatHistoryParameters,
                                                ObservableCollection<ChatMessageDto> chatList, DateTime chatDate, bool chatSendButton = false);

        bool FilePermission(bool previewAndDownloadAccess, ObservableCollection<MemberInfo> memberInfo, Message messageDetail);

        Task<bool> DeleteChat(IDialogService dialogService, DeleteChat deleteChat);

        Task MarkAsRead(IDialogService dialogService, string currentThreadId, List<string> messageIds, int historyCurrentPage, ChatThreadDto selectedChatThread);
        /// <summary>
        /// historyPageCount defaults to 0, isScrolledToTop to false and memberInfo to null, so a
        /// first-page request can pass only the dialog service and the chat details.
        /// </summary>
        Task<ChatHistoryModel> GetChatHistoryByThreadId(IDialogService dialogService, ChatRelatedDetails chatRelatedDetails, int historyPageCount = 0, bool isScrolledToTop = false, ObservableCollection<MemberInfo> memberInfo = null);

        /// <summary>
        /// ChatMessageDelete
        /// </summary>
        /// <param name="chatMsgComponent"></param>
        /// <param name="chatList"></param>
        /// <param name="attachmentList"></param>
        void ChatMessageDelete(Message chatMsgComponent, ObservableCollection<ChatMessageDto> chatList, ObservableCollection<ChatAttachmentDto> attachmentList);

        /// <summary>
        /// Takes an existing list of message ids together with the messages, and returns a
        /// List&lt;string&gt;, the same form that MarkAsRead accepts.
        /// </summary>
        List<string> GetMessageIdsListForMarkRead(List<Message> messages, List<string> messageIds);

        Task<ChatTheadProfileModel> CreateNewThread(IDialogService dialogService, CreateNewChat chat);
        void BindOtherProperties(ChatThreadDto item, int remainMembersCount);

        Task<ChatTheadProfileModel> InstantGroupChat(IDialogService dialogService, InstantGroupChat instant);

        ChatTheadProfileModel PrepareNewChatThread(PrepateNewChat prepateNewChat);

        ChatTheadProfileModel BindSelectedChatProfile(ChatThreadDto chatItem, ObservableCollection<ChatThreadDto> chatThreadCollection, bool isChatAttachmentEnable);

        ToastNotificationModel MessageToast(CharMessageToast model);

        Task<PrivateChatThreadModel> CreatePrivateChatThread(IDialogService dialogService, CreatePvtChat model);
        Task<ParticipantForPrivateChatModel> GetParticipantForPvtChat(string groupThreadId, ObservableCollection<MemberInfo> chatParticipantList, bool isParticipantDropDownOpen);
        ChatThreadDto ConvertChatThreadToChatViewModel(ChatThread chatThread);

        /// <summary>
        /// Every filter is optional: searchString defaults to null, and nextSet and IsHardRefresh
        /// both default to false.
        /// </summary>
        Task<ObservableCollection<ChatThreadDto>> LoadChatsList(IDialogService dialogService, string searchString = null, bool nextSet = false, bool IsHardRefresh = false);
        /// <summary>
        /// Read-only here, so callers can observe the page but cannot set it through this
        /// interface.
        /// </summary>
        int HistoryCurrentPage { get; }

        /// <summary>
        /// Returns the raw service result for thread paging, unlike LoadChatsList, which returns
        /// DTOs. Both event arguments default to null.
        /// </summary>
        Task<NORVITRO.Services.Models.ServiceResult<ChatThreadResponse>> ScrollThreadMethod(string eventCategory = null, string eventAction = null);
        Task<ChatHistoryModel> ScrollMessageCommandMethod(IDialogService dialogService, ScrollMessageCommand scroll);

        void UpdateChatMoreOptions(ChatThreadDto chatThreadDto);
    }
}
