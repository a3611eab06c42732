/*
 * Loads and pages the chat thread list, turns server messages into view models grouped by day, and
 * handles thread creation, instant group chats, private chats, deletes, read marks and chat
 * toasts. LoadChatsList fetches page 0 into the shared GlobalInstance.AllChatMessagesModelList
 * cache. A BackgroundWorker then runs a loop on the UI dispatcher that raises _chatsCurrentPage
 * and calls LoadChatsList with nextSet until the server's moreAvailable flag turns false. History
 * loading sets HistoryCurrentPage, orders a page of messages and folds each local day into
 * ChatMessageDto groups through HistoryMessagesToChatWindowAsync, UpdateChatList and
 * ConvertChatDetailsToViewModel. Live messages take the same conversion path through
 * DisplayMessagesToChatWindow. _attachmentList is shared by these paths, and ResetValues, wired to
 * logout in the constructor, clears the paging state.
 */
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Structs;
using DorriVo.Entities.Ui;
using DorriVo.ModelLayer.Chat.Interfaces;
using DorriVo.ModelLayer.Shared;
using NORVITRO.ModelLayer;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using AutoMapper;

namespace DorriVo.ModelLayer.Chat
{
    /// <summary>
    /// Each instance keeps its own paging counters and attachment list, but thread data lives in
    /// GlobalInstance.AllChatMessagesModelList, which this class itself replaces in several places.
    /// Most public methods catch and log exceptions and return an empty or partial result instead
    /// of throwing.
    /// </summary>
    public class ChatModel : BaseModel, IChatModel
    {
        #region Private Fields

        private readonly IChatService _chatService;
        private readonly IDialogService _dialogService;
        private readonly ITaltalixCloudService _taltalixCloudService;
        private readonly ITaltalixCloudLoginModel _taltalixCloudLoginModel;
        private readonly IServiceUtility _serviceUtility;
        private readonly IAttachmentModel _attachmentModel;
        private readonly IGroupsService _groupsService;
        /// <summary>
        /// Attachment list shared by history loading, live message display and
        /// PrepareChatDetailsViewModel. GetChatHistoryByThreadId replaces it with a new empty
        /// collection, and UpdateChatDetails replaces it with the attachment model's full list on
        /// page 0. PrepareChatDetailsViewModel takes back whatever DisplayAttachedMedia left in
        /// ChatRelatedDetails.
        /// </summary>
        private ObservableCollection<ChatAttachmentDto> _attachmentList;
        /// <summary>
        /// Maps a thread id to the id of the last message shown for it by
        /// DisplayMessagesToChatWindow. LastReadMessage creates it on first use, so it stays null
        /// until a live message has been shown.
        /// </summary>
        private IDictionary<string, string> _lastReadMessage;
        /// <summary>
        /// True from the moment a paging run is requested until the dispatcher loop finishes or
        /// ResetValues runs. StartChatMessagesLoader checks it, so no second RunWorkerAsync is
        /// issued while the worker or its loop is still active.
        /// </summary>
        private bool _chatsBackgroundStarted;
        /// <summary>
        /// Worker that drives thread paging. Its DoWork hands the loop to the UI dispatcher, and
        /// its completion handler only sends a contact refresh message.
        /// </summary>
        private readonly BackgroundWorker _moreChatMessagesLoader;
        /// <summary>
        /// Threads built by the current LoadChatsList call only, so at most one page; the full set
        /// builds up in GlobalInstance.AllChatMessagesModelList. UpdateGlobalChatList checks for
        /// duplicates against this list.
        /// </summary>
        private ObservableCollection<ChatThreadDto> _chatList;

        #endregion

        #region Public Properties

        /// <summary>
        /// Page of message history last requested. GetChatHistoryByThreadId sets it before anything
        /// else, UpdateChatDetails fetches the full attachment list only when it is 0, and the
        /// unread-count refetch after MarkAsRead reuses it.
        /// </summary>
        public int HistoryCurrentPage { get; private set; }

        #endregion

        #region Private Fields

        /// <summary>
        /// Thread list page. It is -1 before any load and after ResetValues, and GetChatThreadList
        /// sends -1 as 0. InitializeGlobalChatList sets it to 0 when the cache is rebuilt, and the
        /// paging loop adds one before each further request, so a session requests pages 0, 1, 2
        /// and so on.
        /// </summary>
        private int _chatsCurrentPage = -1;
        /// <summary>
        /// Copies the server's moreAvailable flag after each page fetch. An exception while loading
        /// sets it to false, which ends the paging loop and also keeps StartChatMessagesLoader from
        /// starting the worker.
        /// </summary>
        private bool _chatsMoreRecords = true;
        /// <summary>
        /// Counter used only by ScrollThreadMethod and reset to 0 by ResetValues; it moves
        /// separately from _chatsCurrentPage.
        /// </summary>
        private int _threadScrollPage;


        /// <summary>
        /// Logging identity passed to every Logger call in this class. It is static, so all
        /// instances log under the same entity name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "ChatModel"
        };

        #endregion

        #region Constructor

        /// <summary>
        /// Stores the injected services and wires up logout handling and the paging worker. It
        /// loads nothing itself; paging begins with LoadChatsInBackground or with the first
        /// LoadChatsList that finds more pages.
        /// </summary>
        public ChatModel(IChatService chatService, IDialogService dialogService, ITaltalixCloudService taltalixCloudService, ITaltalixCloudLoginModel taltalixCloudLoginModel, IServiceUtility serviceUtility, IAttachmentModel attachmentModel, IGroupsService groupsService)
        {
            _chatService = chatService;
            _dialogService = dialogService;
            _taltalixCloudService = taltalixCloudService;
            _taltalixCloudLoginModel = taltalixCloudLoginModel;
            _serviceUtility = serviceUtility;
            _attachmentModel = attachmentModel;
            _groupsService = groupsService;

            // ResetValues runs whenever _serviceUtility raises OnLogout, so paging state does not
            // carry across sessions. _serviceUtility must be non-null when the model is built. The
            // handler is not removed anywhere in this class.
            _serviceUtility.OnLogout += ResetValues;

            // The readonly field has no initializer, so it is always null here and the worker is
            // created and wired once per instance.
            if (_moreChatMessagesLoader == null)
            {
                // Cancellation support is needed because ResetValues calls CancelAsync, and
                // BackgroundWorker throws InvalidOperationException from CancelAsync when
                // WorkerSupportsCancellation is false.
                _moreChatMessagesLoader = new BackgroundWorker { WorkerSupportsCancellation = true };
                _moreChatMessagesLoader.DoWork += OnChats_DoWork;
                _moreChatMessagesLoader.RunWorkerCompleted += OnChats_RunWorkerCompleted;
            }
        }

        /// <summary>
        /// Starts the paging worker directly. _chatsBackgroundStarted is set first, so a
        /// LoadChatsList running meanwhile does not try to start it again. Callers must not invoke
        /// this while the worker is busy: RunWorkerAsync throws InvalidOperationException in that
        /// case.
        /// </summary>
        public void LoadChatsInBackground()
        {
            _chatsBackgroundStarted = true;
            _moreChatMessagesLoader.RunWorkerAsync();
        }

        #endregion

        #region Chat List

        /// <summary>
        /// Load ChatList By GroupID
        /// </summary>
        /// <param name="searchString"></param>
        public async Task<ObservableCollection<ChatThreadDto>> LoadChatsList(IDialogService dialogService, string searchString = null, bool nextSet = false, bool IsHardRefresh = false)
        {
            // Works in two modes. With nextSet false it is a first load: the cached thread list is
            // returned at once when it has entries, otherwise page _chatsCurrentPage is fetched
            // through ParseResult. With nextSet true, as the paging loop calls it, the cache
            // shortcut is skipped and the result holds only the page just fetched, while every
            // page is appended to GlobalInstance.AllChatMessagesModelList.
            try
            {
                // No access token or a forced logout returns null before any state changes, so
                // callers must handle null as well as an empty list.
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken) || GlobalInstance.ForceLogOut)
                {
                    return null;
                }

                // Cleared first so that, offline or when the server returns no threads, the final
                // return gives an empty collection rather than the previous call's page.
                _chatList = [];
                InitializeGlobalChatList(IsHardRefresh);

                // This return skips StartChatMessagesLoader, so a cache hit never starts paging.
                if (!nextSet && GlobalInstance.AllChatMessagesModelList is { Count: > 0 })
                {
                        return new ObservableCollection<ChatThreadDto>((GlobalInstance.AllChatMessagesModelList.
                        OrderBy(x => x.Name).ToList()).Clone());

                }

                // Offline, nothing is fetched and _chatsMoreRecords keeps its current value.
                if (CheckingInternet.IsConnectedToInternet())
                {
                    Logger.Instance.Info(_entityIdentification, "BaseContactsListVew LoadChatsList Started",
                                     methodName: "LoadChatsList");

                    _chatList = await LoadChatListFromServer(dialogService, nextSet).ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "Chats Loading", ex, methodName: nameof(LoadChatsList));

                // Stops paging: with the flag false, StartChatMessagesLoader below does nothing
                // and the loop in OnChats_DoWork ends.
                _chatsMoreRecords = false;
            }

            // The loader starts only if more pages exist and it is not already running.
            // _chatsBackgroundStarted is cleared when a run's paging ends and by ResetValues.
            StartChatMessagesLoader();

            // The page is sorted by Name and passed through Clone before being wrapped in a new
            // collection. Example: a page of threads named C, A and B comes back as A, B, C.
            return new ObservableCollection<ChatThreadDto>((_chatList.
                    OrderBy(x => x.Name).ToList()).Clone());
        }

        /// <summary>
        /// Decides whether the global cache is rebuilt. Example: a cached thread whose Members is
        /// an empty collection forces a rebuild even when IsHardRefresh was false. A thread whose
        /// Members is null does not, because Members?.Count == 0 is false for null.
        /// </summary>
        private void InitializeGlobalChatList(bool IsHardRefresh)
        {
            if (GlobalInstance.AllChatMessagesModelList?.FirstOrDefault(x => x.Members?.Count == 0) is not null)
            {
                IsHardRefresh=true;
            }

            // Either a missing cache or a requested rebuild empties the cache and restarts paging
            // at page 0.
            if (GlobalInstance.AllChatMessagesModelList == null | IsHardRefresh)
            {
                GlobalInstance.AllChatMessagesModelList = [];

                _chatsCurrentPage = 0;
            }
        }

        /// <summary>
        /// If more chats are available then load it in the background
        /// </summary>
        private void StartChatMessagesLoader()
        {
            // Starts the worker only when the last fetch reported more pages and no run is active.
            // A LoadChatsList call made from inside the paging loop sees _chatsBackgroundStarted
            // as true, so it never starts a second run.
            if (_chatsMoreRecords && !_chatsBackgroundStarted)
            {
                _moreChatMessagesLoader.RunWorkerAsync();
            }
        }


        /// <summary>
        /// Fetches one page, converts its threads into both _chatList and the global cache,
        /// recomputes the total unread count and announces the load. The ChatThreadDto objects in
        /// _chatList and in the cache are separate instances built from the same ChatThread.
        /// </summary>
        private async Task<ObservableCollection<ChatThreadDto>> LoadChatListFromServer(IDialogService dialogService, bool nextSet = false)
        {
            _chatList = [];

            ChatThreadResponse chatDetails = await GetChatThreadList(dialogService, nextSet).ConfigureAwait(true);

            // ValidateChatThreadList returns true when there is nothing to add. The empty
            // _chatList is then returned, and neither the unread total nor the notification is
            // touched.
            if (ValidateChatThreadList(chatDetails, out ObservableCollection<ChatThreadDto> chatThreadDtos))
            {
                return chatThreadDtos;
            }

            // Threads without members are skipped. threads is non-null here because the check
            // above returned for null or empty lists.
            foreach (ChatThread chatThread in chatDetails.threads?.Where(x => x.members.Count >= 1))
            {
                AppendChatThreadToGlobalChatList(chatThread);
            }

            // The total covers the whole cache, not just this page. Example: cached counts of 2
            // and 0 plus a new page with a count of 3 give 5.
            GlobalInstance.TotalUnreadCount = GlobalInstance.AllChatMessagesModelList.Sum(x => x.UnreadCount);
            Messenger.Default.Send(new NotificationMessageForChat("ChatNotificationCounterOnLoad"));
            Logger.Instance.Info(_entityIdentification, "BaseContactsListVew LoadChatsList Ended",
                                methodName: "LoadChatListFromServer");
            return _chatList;
        }

        /// <summary>
        /// Returns true to mean stop. For a non-empty page 0 it also empties the global cache, so
        /// the first page replaces whatever was cached and later pages append to it.
        /// </summary>
        private bool ValidateChatThreadList(ChatThreadResponse chatDetails, out ObservableCollection<ChatThreadDto> chatThreadDtos)
        {
            if (chatDetails == null || chatDetails.threads?.Any() != true)
            {
                chatThreadDtos = _chatList;
                return true;
            }

            if (_chatsCurrentPage == 0)
            {
                GlobalInstance.AllChatMessagesModelList = [];
            }

            chatThreadDtos = null;
            return false;
        }

        private async Task<ChatThreadResponse> GetChatThreadList(IDialogService dialogService, bool nextSet)
        {
            // The initial page value of -1 is sent as page 0.
            ServiceResult<ChatThreadResponse> getChatThreads = await _chatService.GetChatThreads(_chatsCurrentPage < 0 ? 0 : _chatsCurrentPage, GAConstants.GA_Home, GAConstants.GA_ChatData).ConfigureAwait(true);

            // A first load goes through _serviceUtility.ParseResult with the dialog service.
            // Background pages read Data from the raw result instead.
            ChatThreadResponse chatDetails = !nextSet ? await _serviceUtility.ParseResult(getChatThreads, dialogService).ConfigureAwait(true)
                                                      : getChatThreads.Data;

            // A null result becomes an empty response, so the moreAvailable read below and the
            // caller's threads check need no null tests.
            chatDetails ??= new ChatThreadResponse();

            // Paging continues only while the server reports moreAvailable for the page just read.
            _chatsMoreRecords = chatDetails.moreAvailable;

            return chatDetails;
        }

        /// <summary>
        /// Names threads before they are cached. A thread with exactly two members whose context
        /// contains "u-" takes the name and status of the member whose id differs from the current
        /// user's. Example: members with ids me and X give the thread X's FullName. A thread with
        /// one member is named by formatting DorriVoMeetingTitle with that member's name. members
        /// is non-null here because only threads with at least one member are passed in.
        /// </summary>
        private void AppendChatThreadToGlobalChatList(ChatThread chatThread)
        {
            if (chatThread.members != null && chatThread.members.Count == 2 && chatThread.context != null && chatThread.context.Contains("u-"))
            {
                Member oppMember = chatThread.members.FirstOrDefault(x => x._id != GlobalInstance.UserProfile?._id);
                chatThread.name = oppMember?.FullName;
                chatThread.status = oppMember?.status;
            }

            if(chatThread.members.Count == 1)
            {
                chatThread.name = string.Format(Resources.DorriVoMeetingTitle, chatThread.members[0].name);
            }

            UpdateGlobalChatList(chatThread);
        }

        /// <summary>
        /// Adds the thread only when this page's list has no entry with the same id. The global
        /// cache is not searched, so the check prevents duplicates within one page. A null
        /// _chatList makes the test false and adds nothing. Two conversions are made, so the page
        /// and the cache hold different objects.
        /// </summary>
        private void UpdateGlobalChatList(ChatThread chatThread)
        {
            if (_chatList?.All(x => x.Id != chatThread?._id) == true)
            {
                _chatList.Add(ConvertChatThreadToChatViewModel(chatThread));
                GlobalInstance.AllChatMessagesModelList.Add(ConvertChatThreadToChatViewModel(chatThread));
            }
        }

        #endregion

        #region Chat Normal Message

        /// <summary>
        /// True only for a message that has a message component but nothing to show: blank or
        /// whitespace text, no system message and no attachments. A null display, detail or
        /// component gives false, so such messages go on to conversion.
        /// </summary>
        private bool IsMessageComponentEmpty(DisplayChatMessages display)
        {
            return (display?.messageDetail?.messageComponent != null
                && string.IsNullOrEmpty(display.messageDetail.messageComponent?.text?.Trim())
                && string.IsNullOrEmpty(display.messageDetail.systemComponent?.message)
                && display.messageDetail.messageComponent?.attachments?.Any() != true);
        }

        /// <summary>
        /// Adds one live message to the caller's list of day groups, scrolls to the end and records
        /// the message as the thread's last. The caller's chatList is changed in place, or created
        /// when it is null, and also returned. On any exception the list is returned as it stands.
        /// </summary>
        public ObservableCollection<ChatMessageDto> DisplayMessagesToChatWindow(DisplayChatMessages displayChatMessages)
        {
            try
            {
                Logger.Instance.Info(_entityIdentification, "Checking compilation Time --- New message Model Creation ", true, nameof(DisplayMessagesToChatWindow));
                if (IsMessageComponentEmpty(displayChatMessages))
                    return displayChatMessages.chatList;

                // A fresh day group is prepared up front, but it is used only if no existing group
                // has the message's local date.
                ChatMessageDto messageModel = new()
                {
                    MessageInDetailList = []
                };

                // cOn is a DateTime, so through ?. this is false only when messageDetail is null;
                // the group then keeps its default date values.
                if (displayChatMessages.messageDetail?.cOn != null)
                {
                    messageModel.MessageDateString = FormatDateInCall(displayChatMessages.messageDetail.cOn);
                    messageModel.MessageDateTime = displayChatMessages.messageDetail.cOn.ToLocalTime();
                }

                // The shared _attachmentList goes in, so DisplayAttachedMedia works on the same
                // list the history load filled.
                ChatDetails details = new()
                {
                    currentThreadId = displayChatMessages.currentThreadId,
                    attachmentList = _attachmentList,
                    messageDetail = displayChatMessages.messageDetail,
                    isChatAttachmentEnable = displayChatMessages.isChatAttachmentEnable,
                    previewAndDownloadAccess = displayChatMessages.previewAndDownloadAccess,
                    localFolder = displayChatMessages.localFolder,
                    chatSendButton = displayChatMessages.chatSendButton
                };

                ChatDetailsViewModel model = ConvertChatDetailsToViewModel(details);
                // Set after the conversion because PrepareChatDetailsViewModel may replace
                // _attachmentList, so the caller sees the current list.
                displayChatMessages.attachmentList = _attachmentList;
                UpdateChatMessageList(displayChatMessages, model, messageModel);

                // The scroll is optional; without a scroll viewer the list is still updated.
                displayChatMessages.scroll?.ScrollToEnd();

                // Runs after insertion, so the last-read entry names the message just added.
                LastReadMessage(displayChatMessages, model);
                Logger.Instance.Info(_entityIdentification, "Checking compilation Time --- New message Model For ChatList Creation End", true, nameof(DisplayMessagesToChatWindow));
                return displayChatMessages.chatList;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "AddMessagesToChatWindow", ex, methodName: nameof(DisplayMessagesToChatWindow));
                return displayChatMessages.chatList;
            }
        }

        /// <summary>
        /// An empty or missing list starts with the new day group at index 0. Otherwise the message
        /// joins the group for its local date, or a new group is placed by date.
        /// </summary>
        private void UpdateChatMessageList(DisplayChatMessages display, ChatDetailsViewModel model, ChatMessageDto messageModel)
        {
            display.chatList ??= [];
            if (display.chatList.Any())
            {
                InsertChatMessageInChatList(display, model, messageModel);
            }
            else
            {
                messageModel.MessageInDetailList.Add(model);
                display.chatList.Insert(0, messageModel);
            }
        }

        /// <summary>
        /// Inserts or updates the thread's entry. Nothing is stored when the thread id or the model
        /// is null. The stored value is whatever MessageId the model carries, which
        /// ConvertChatDetailsToViewModel sets only on its full path.
        /// </summary>
        private void LastReadMessage(DisplayChatMessages display, ChatDetailsViewModel model)
        {
            if (display?.currentThreadId == null || model == null)
            {
                return;
            }

            _lastReadMessage ??= new Dictionary<string, string>();
            if (_lastReadMessage.ContainsKey(display.currentThreadId))
            {
                _lastReadMessage[display.currentThreadId] = model.MessageId;
            }
            else
            {
                _lastReadMessage.Add(display.currentThreadId, model.MessageId);
            }
        }

        /// <summary>
        /// Matches on the local calendar day, so two messages at different hours of the same local
        /// day share one group. Live messages are appended to the end of their day.
        /// </summary>
        private void InsertChatMessageInChatList(DisplayChatMessages display, ChatDetailsViewModel model, ChatMessageDto messageModel)
        {
            ChatMessageDto isExisting = display.chatList.FirstOrDefault(x => x.MessageDateTime.Date == display.messageDetail.cOn.ToLocalTime().Date);
            if (isExisting != null)
            {
                AddMessageToExistingDate(isScrolledToTop: false, isExisting, model);
            }
            else
            {
                AddMessageToFreshDate(display.chatList, messageModel, model);
            }
        }

        #endregion

        #region Chat History

        /// <summary>
        /// Builds one local day of history into chatList. It picks that day's messages, drops those
        /// without a component or with nothing to show, works out file permission for each message,
        /// converts each one and folds them into the list, sharing one day group, messageModel. The
        /// first message of the day creates that group, and later ones find it by date. If the list
        /// already holds a group for that day from an earlier page, every message joins it and
        /// messageModel stays unused.
        /// </summary>
        public ObservableCollection<ChatMessageDto> HistoryMessagesToChatWindowAsync(ChatHistoryParameters chatHistoryParameters, ObservableCollection<ChatMessageDto> chatList, DateTime chatDate,
                                                                                     bool chatSendButton = false)
        {
            try
            {
                // A history call made without a prior load still gets a list to collect
                // attachments into.
                _attachmentList ??= new ObservableCollection<ChatAttachmentDto>();
                // Days are compared after ToLocalTime, matching how UpdateChatHistoryByThreadId
                // built chatDate. A null messages list leaves chatList unchanged.
                var messages = chatHistoryParameters.Result.messages?.FindAll(x => x.cOn.ToLocalTime().Date.Equals(chatDate));

                ChatMessageDto messageModel = new()
                {
                    MessageInDetailList = [],
                    MessageDateString = FormatDateInCall(chatDate),
                    MessageDateTime = chatDate
                };

                if (messages != null && messages.Any())
                {
                    chatList = messages
                        .Where(x => x.messageComponent != null)
                        .Where(messageDetail => !IsSystemMessage(messageDetail, chatHistoryParameters.IsChatAttachmentEnable))
                        .Select(messageDetail => new { messageDetail, filePermission = FilePermission(chatHistoryParameters.IsPreviewAndDownloadAccess, chatHistoryParameters.MemberInfo, messageDetail) })
                        .Select(c => CreateChatDetailsModel(chatHistoryParameters.CurrentThreadId, chatHistoryParameters.IsChatAttachmentEnable, chatHistoryParameters.LocalFolder, chatSendButton, c.messageDetail, c.filePermission))
                        .Aggregate(chatList, (current, chatDetails) => UpdateChatList(current, chatDate, chatHistoryParameters.IsScrolledToTop, chatDetails, messageModel));
                    // Orders day groups oldest first, because AddMessageToFreshDate may have
                    // placed new groups at either end. The result is a new collection, so callers
                    // must use the return value.
                    chatList = new ObservableCollection<ChatMessageDto>(chatList.OrderBy(x => x.MessageDateTime));

                    // Refreshes the default view of the new collection; the caller still has to
                    // bind to the returned instance.
                    CollectionViewSource.GetDefaultView(chatList).Refresh();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "AddMessagesToChatWindow", ex, methodName: nameof(HistoryMessagesToChatWindowAsync));
            }

            return chatList;
        }

        /// <summary>
        /// previewAndDownloadAccess here is the result of FilePermission for this message, not the
        /// caller's raw flag.
        /// </summary>
        private ChatDetails CreateChatDetailsModel(string currentThreadId, bool isChatAttachmentEnable, string localFolder, bool chatSendButton, Message messageDetail, bool filePermission) =>
            new()
            {
                currentThreadId = currentThreadId,
                attachmentList = _attachmentList,
                messageDetail = messageDetail,
                isChatAttachmentEnable = isChatAttachmentEnable,
                previewAndDownloadAccess = filePermission,
                localFolder = localFolder,
                chatSendButton = chatSendButton
            };

        /// <summary>
        /// Converts first, then places the model. A null or empty list is replaced by a new one
        /// holding messageModel with this model, so the first message always creates the first day
        /// group.
        /// </summary>
        private ObservableCollection<ChatMessageDto> UpdateChatList(ObservableCollection<ChatMessageDto> newChatList, DateTime chatDate, bool isScrolledToTop, ChatDetails chatDetails, ChatMessageDto messageModel)
        {
            var model = ConvertChatDetailsToViewModel(chatDetails);
            if (newChatList != null && newChatList.Any())
            {
                AddMessagesToChatThread(newChatList, chatDate, isScrolledToTop, messageModel, model);
            }
            else
            {
                newChatList = [];
                messageModel.MessageInDetailList.Add(model);
                newChatList.Insert(0, messageModel);
            }

            return newChatList;
        }

        /// <summary>
        /// Looks the day up by calendar date; isScrolledToTop matters only when the group already
        /// exists.
        /// </summary>
        private static void AddMessagesToChatThread(ObservableCollection<ChatMessageDto> newChatList, DateTime chatDate, bool isScrolledToTop, ChatMessageDto messageModel, ChatDetailsViewModel model)
        {
            ChatMessageDto isExisting = newChatList.FirstOrDefault(x => x.MessageDateTime.Date == chatDate.Date);

            if (isExisting != null)
            {
                AddMessageToExistingDate(isScrolledToTop, isExisting, model);
            }
            else
            {
                AddMessageToFreshDate(newChatList, messageModel, model);
            }
        }

        /// <summary>
        /// Adds the model to the new group, then places the group by comparing its date with the
        /// first group in the list. Example: with a first group on day 3, a new group on day 5 is
        /// appended and a new group on day 1 is inserted at index 0. On an empty list the lifted
        /// comparison with null is false, so the group goes to index 0.
        /// </summary>
        private static void AddMessageToFreshDate(ObservableCollection<ChatMessageDto> newChatList, ChatMessageDto messageModel, ChatDetailsViewModel model)
        {
            newChatList ??= [];
            messageModel.MessageInDetailList.Add(model);
            DateTime newChatWindowDate = messageModel.MessageDateTime.Date;
            DateTime? lastMessageDate = newChatList.FirstOrDefault()?.MessageDateTime.Date;
            if (newChatWindowDate > lastMessageDate)
            {
                newChatList.Add(messageModel);
            }
            else
            {
                newChatList.Insert(0, messageModel);
            }
        }

        /// <summary>
        /// Example for an older page with isScrolledToTop: messages arrive newest first from
        /// ReOrderMessagesByDate, so 12:00, 11:00 and 10:00, each inserted at index 0, leave the
        /// group ordered 10:00, 11:00, 12:00 ahead of what was already there. Otherwise messages
        /// arrive oldest first and are appended.
        /// </summary>
        private static void AddMessageToExistingDate(bool isScrolledToTop, ChatMessageDto isExisting, ChatDetailsViewModel model)
        {
            isExisting.MessageInDetailList ??= [];

            if (isScrolledToTop)
            {
                isExisting.MessageInDetailList.Insert(0, model);
            }
            else
            {
                isExisting.MessageInDetailList.Add(model);
            }
        }

        /// <summary>
        /// Returns true for a message that has a component but nothing to display, as decided by
        /// IsChatAttachmentEnable. A null component returns false; the history pipeline has already
        /// removed those.
        /// </summary>
        private bool IsSystemMessage(Message messageDetail, bool isChatAttachmentEnable)
        {
            if (messageDetail.messageComponent == null)
            {
                return false;
            }

            if (IsChatAttachmentEnable(messageDetail, isChatAttachmentEnable))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when there is no system message, no text, no recording, and either attachments are
        /// off or none are attached. Example: empty text with one attachment and attachments on
        /// gives false, so the message is shown; the same message with attachments off gives true,
        /// so it is hidden. Text made only of spaces counts as text here, unlike in
        /// IsMessageComponentEmpty, which trims.
        /// </summary>
        private bool IsChatAttachmentEnable(Message messageDetail, bool isChatAttachmentEnable)
        {
            return string.IsNullOrEmpty(messageDetail.systemComponent?.message) && string.IsNullOrEmpty(messageDetail.messageComponent?.text) &&
                                       (messageDetail.systemComponent?.recordingUrl?.Count ?? 0) <= 0 && (!isChatAttachmentEnable ||
                                        !messageDetail.messageComponent.attachments.Any());
        }

        /// <summary>
        /// Narrows the caller's preview and download flag for one message. When data protection is
        /// off in AppConfig, or AppConfig is null, the flag passes through unchanged. Otherwise a
        /// message from another member found in memberInfo is checked by CheckDownloadAccess, while
        /// the user's own messages and senders not in the list keep permission. The result is the
        /// caller's flag AND that check, so it can only remove access.
        /// </summary>
        public bool FilePermission(bool previewAndDownloadAccess, ObservableCollection<MemberInfo> memberInfo, Message messageDetail)
        {
            if (!(GlobalInstance.AppConfig?.isFileDataProtectionEnabled ?? false))
            {
                return previewAndDownloadAccess;
            }

            // With protection on, memberInfo is serialized into the log and must be non-null,
            // since FirstOrDefault below is called on it directly.
            string memberInformation = JsonConvert.SerializeObject(memberInfo);
            Logger.Instance.Info(_entityIdentification, $"MemberInformation: {memberInformation}", methodName: nameof(FilePermission));
            bool isFilePermissionGranted = true;

            // Check if the message sender exists in memberInfo
            var messageSender = memberInfo.FirstOrDefault(x => x._id == messageDetail.createdBy && messageDetail.createdBy != GlobalInstance.UserProfile?._id);

            // If the message sender is found, check download access
            if (messageSender != null)
            {
                isFilePermissionGranted = CheckDownloadAccess(messageSender);
            }

            return previewAndDownloadAccess && isFilePermissionGranted;
        }

        /// <summary>
        /// Outcomes: a sender without data protection is allowed, and a protected sender from
        /// another tenant is refused. A protected sender from the user's own tenant is refused
        /// unless CommonUtility.IsDomain is true. With no user profile, tenantId is compared with
        /// null, so a protected sender that has a tenant id falls under the first refusal.
        /// </summary>
        private bool CheckDownloadAccess(MemberInfo senderDetails)
        {
            // If sender is not in domain and has data protection then do not download it
            if (senderDetails.tenantId != GlobalInstance.UserProfile?.tenantId && senderDetails.isDataProtection)
            {
                return false;
            }

            // If sender is from domain if he is not the member of that domain then do not download it
            if (senderDetails.tenantId == GlobalInstance.UserProfile?.tenantId && senderDetails.isDataProtection && !CommonUtility.IsDomain)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The order of checks matters. A null details gives an empty model. A recording system
        /// message is hidden when AppConfig sets recording playback to false. Any system-type
        /// message with text becomes a notice card and returns before text or attachment handling.
        /// Next the text flags are set, a message without a component returns there, and otherwise
        /// the full view model is built. Exceptions are logged and the model built so far is
        /// returned.
        /// </summary>
        private ChatDetailsViewModel ConvertChatDetailsToViewModel(ChatDetails details)
        {
            ChatDetailsViewModel model = new();
            try
            {
                if (details == null)
                {
                    return model;
                }

                if (details.messageDetail?.systemComponent?.action == "recording")
                {
                    // Compared with == false, so a null AppConfig does not hide recordings.
                    if (BaseGlobalVariables.Instance.AppConfig?.isEnableRecordingPlay == false)
                    {
                        model.IsChatCardVisible = false;
                        return model;
                    }
                }

                // The type comparison ignores case, so "System" and "system" both match. A system
                // component with empty text falls through to normal handling.
                if (!string.IsNullOrEmpty(details.messageDetail?.systemComponent?.message) &&
                    details.messageDetail.type.Equals("system", StringComparison.InvariantCultureIgnoreCase))
                {
                    model.ParticipantJoinMessage = GetParticipantJoinMessage(details, model);
                    model.IsNewParticipantJoined = true;
                    return model;
                }

                ChatDetails(details, model);

                if (details.messageDetail?.messageComponent == null)
                {
                    return model;
                }

                model = PrepareChatDetailsViewModel(model, details);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }

            return model;
        }

        /// <summary>
        /// Sets the text flags. Non-blank text marks the model as including text and leaves
        /// splitting links from plain text to ModelUtility.FilterMessagesByLinkAndPlainText. Blank
        /// text or a null component marks the model as media only, with no message.
        /// </summary>
        private static void ChatDetails(ChatDetails details, ChatDetailsViewModel model)
        {
            if (details.messageDetail.messageComponent != null && !string.IsNullOrEmpty(details.messageDetail.messageComponent.text?.Trim()))
            {
                model.IsChatIncludeText = true;
                ModelUtility.FilterMessagesByLinkAndPlainText(model, details.messageDetail.messageComponent.text);
            }
            else
            {
                model.ChatMessage = null;
                model.IsOnlyMedia = true;
                model.IsChatIncludeText = false;
            }
        }

        /// <summary>
        /// Fills date, time, ownership, receipt flags, sender identity and picture. It then hands
        /// the first attachment to _attachmentModel.DisplayAttachedMedia, whose returned model
        /// replaces the local one before recording details and picture data are applied.
        /// </summary>
        private ChatDetailsViewModel PrepareChatDetailsViewModel(ChatDetailsViewModel model, ChatDetails details)
        {
            if (model == null)
            {
                return new ChatDetailsViewModel();
            }

            model.IsNewParticipantJoined = false;
            string messageDate = FormatDateInCall(details.messageDetail.cOn);
            // Date and StringDate get the same text from FormatDateInCall: the Yesterday or Today
            // label, or a full date with suffix.
            model.Date = model.StringDate = messageDate;

            model.Time = CommonUtility.GetCultureShortTimeFormat(details.messageDetail.cOn.ToLocalTime());
            model.IsOrigin = details.messageDetail.createdBy == GlobalInstance.UserProfile?._id;
            // White text on the user's own messages, black on others'.
            model.TextColor = model.IsOrigin ? "#FFFFFF" : "#000000";
            model.MessageId = details.messageDetail._id;
            model.Recipients = details.messageDetail.recipients;
            model.IsMessageSentVisible = IsMessageSentVisible(model, details);
            model.IsMessageReadVisible = IsMessageReadVisible(model, details);

            // Takes the thread id from the message when the caller gave none. This must come
            // before GetProfilePicture and the ChatRelatedDetails below, because both read
            // details.currentThreadId.
            if (string.IsNullOrEmpty(details.currentThreadId))
            {
                details.currentThreadId = details.messageDetail.threadId;
            }

            // Example: first name X with an empty last name gives "X " here; Name is trimmed to
            // "X", while SenderName keeps the trailing space.
            string sendersname = details.messageDetail.creatorsName + " " + details.messageDetail.creatorsLName;
            model.Name = sendersname.TrimEnd();
            model.SenderName = sendersname;
            // IsSender here means the message came from someone else; UpdateRecordingDetails may
            // later force it to true.
            model.IsSender = IsSender(details);
            model.ProfilePicture = GetProfilePicture(details);
            model.UserId = details.messageDetail.createdBy;

            // Only the first attachment is passed on, so a message with several attachments is
            // displayed through the first one.
            var attachments = details.messageDetail.messageComponent.attachments.FirstOrDefault();

            _attachmentList ??= [];
            ChatRelatedDetails chatRelatedDetails = new()
            {
                ChatThreadId = details.currentThreadId,
                AttachmentList = _attachmentList,
                IsChatAttachmentEnable = details.isChatAttachmentEnable,
                LocalFolder = details.localFolder,
                PreviewAndDownloadAccess = details.previewAndDownloadAccess
            };

            model = _attachmentModel.DisplayAttachedMedia(chatRelatedDetails, details.messageDetail, attachments, model);


            UpdateRecordingDetails(details.messageDetail, model);
            model.UpdateProfilePicData(false);
            // Reads the list back from chatRelatedDetails, so a list replaced inside
            // DisplayAttachedMedia becomes the shared one for later messages.
            _attachmentList = chatRelatedDetails.AttachmentList;
            return model;
        }

        private void UpdateRecordingDetails(Message messageDetail, ChatDetailsViewModel model)
        {
            // A message without recordings (no system component, or an empty or missing list)
            // skips this. The first recording's details mark the card as a recording and set
            // IsSender.
            if ((messageDetail.systemComponent?.recordingUrl?.Count ?? 0) == 0)
            {
                return;
            }

            ChatRecordingUrl recordings = messageDetail.systemComponent.recordingUrl.FirstOrDefault();

            string recordingFileSize = CommonUtility.FormatSize(recordings.fileSize);
            model.IsSender = true;
            model.IsRecordingDetail = true;
            model.RecordingTitle = recordings.fileName;
            model.RecordingStreamingURL = recordings.streamingURL;
            model.RecordingDownloadURL = recordings.downloadURL;
            // Example: a duration of 125000 ms shows as "02Min".
            model.RecordingDuration = FormateRecordingDuration(recordings.duration);
            model.RecordingFileSize = recordingFileSize;
        }

        /// <summary>
        /// Converts milliseconds to a TimeSpan and joins the parts from FormatRecordDuration with a
        /// space. Example: 3725000 ms is 1 h 2 min 5 s, which gives "01Hr:02Min", splits into two
        /// parts and is joined as "01Hr 02Min".
        /// </summary>
        private string FormateRecordingDuration(int duration)
        {
            TimeSpan timeSpan = TimeSpan.FromMilliseconds(duration);
            string[] formattedDuration = FormatRecordDuration(timeSpan);

            return string.Join(" ", formattedDuration);
        }

        /// <summary>
        /// Picks the largest non-zero unit: hours with minutes, otherwise minutes, otherwise
        /// seconds. Hours, Minutes and Seconds are TimeSpan components (0 to 23 and 0 to 59), not
        /// totals. Examples: 45000 ms gives "45Sec", and under one second gives an empty string,
        /// which splits into one empty part and joins back to empty. The split on ':' then drops
        /// leading parts that contain "00" followed by a word character.
        /// </summary>
        private string[] FormatRecordDuration(TimeSpan totalDuration)
        {
            string formattedDuration = string.Empty;

            if (totalDuration.Hours > 0)
            {
                formattedDuration = $"{totalDuration.Hours:D2}Hr:{totalDuration.Minutes:D2}Min";
            }
            else if (totalDuration.Minutes > 0)
            {
                formattedDuration = $"{totalDuration.Minutes:D2}Min";
            }
            else if (totalDuration.Seconds > 0)
            {
                formattedDuration = $"{totalDuration.Seconds:D2}Sec";
            }

            return formattedDuration.Split(':').SkipWhile(s => Regex.Match(s, @"00\w").Success).ToArray();
        }

        /// <summary>
        /// Sent indicator, for the user's own messages only. It is true for messages marked as just
        /// sent (chatSendButton); otherwise it is true while any recipient still has the message
        /// unread. Example: two recipients with one unread gives true, while both read gives false,
        /// as does a null recipients list.
        /// </summary>
        private bool IsMessageSentVisible(ChatDetailsViewModel model, ChatDetails details)
        {
            if (!model.IsOrigin)
            {
                return false;
            }

            bool msgSentVisible = false;
            if (!details.chatSendButton && details.messageDetail.recipients != null)
            {
                msgSentVisible = details.messageDetail.recipients.Any(x => x.unread);
            }
            else if (details.chatSendButton)
            {
                msgSentVisible = true;
            }

            return msgSentVisible;
        }

        /// <summary>
        /// Read indicator, for other people's messages only and never for chatSendButton messages.
        /// It is true when there are no recipients or none of them has the message unread.
        /// </summary>
        private bool IsMessageReadVisible(ChatDetailsViewModel model, ChatDetails details)
        {
            bool msgReadVisible = false;
            if (model.IsOrigin)
            {
                return msgReadVisible;
            }

            if (!details.chatSendButton)
            {
                msgReadVisible = (details.messageDetail.recipients == null || (!details.messageDetail.recipients.Any(x => x.unread)));
            }

            return msgReadVisible;
        }

        /// <summary>
        /// True when someone other than the current user wrote the message. A guest session (no
        /// profile, guest id set) sees its own messages as false. With no profile and no guest id,
        /// any message with a non-null creator counts as someone else's.
        /// </summary>
        private bool IsSender(ChatDetails details)
        {
            if (GlobalInstance.UserProfile == null &&
                DorriVoConstant.GuestUserId != null &&
                details.messageDetail.createdBy == DorriVoConstant.GuestUserId)
            {
                return false;
            }

            return details.messageDetail.createdBy != GlobalInstance.UserProfile?._id;
        }

        #endregion

        #region Chat Delete/Edit/MarkAsRead

        /// <summary>
        /// Returns only the result of the cloud attachment delete. A declined dialog, an empty hash
        /// or an exception gives false.
        /// </summary>
        public async Task<bool> DeleteChat(IDialogService dialogService, DeleteChat deleteChat)
        {
            var deleteResult = false;

            try
            {
                DialogResult ishow = await dialogService.ShowDialogYesNo(Resources.FileDeleteConfirmation, Resources.DorriVoTitle, Resources.strCancelLabel, Resources.strDelete, false, false, string.Empty).ConfigureAwait(true);

                // Anything other than Yes, including a dismissed dialog, ends here before any
                // service call.
                if (ishow != DialogResult.Yes)
                {
                    return false;
                }

                // The message delete and the cloud attachment delete are separate calls. The local
                // lists are updated only when the message delete returns true, back on the caller's
                // (UI) thread that the bound lists belong to. The attachment delete below is still
                // requested whatever that call returned.
                ServiceResult<bool> markAsRead = await _chatService.DeleteMessage([deleteChat.selectedMessageId], deleteChat.currentThreadId, GAConstants.GA_Chat, GAConstants.GA_MarkAsMessage).ConfigureAwait(true);

                if (markAsRead.Data)
                {
                    CreateDeleteChatModel(deleteChat);
                }

                // Milliseconds since the Unix epoch, taken from
                // _taltalixCloudService.GetUtcDateTime() rather than the local clock. Example: a
                // time one second after the epoch gives 1000.
                long milliseconds = Convert.ToInt64((await _taltalixCloudService.GetUtcDateTime() - new DateTime(1970, 1, 1))!
                                 .TotalMilliseconds);

                // The hash input is JcId, the thread id and the milliseconds joined by '#'. The
                // same milliseconds go into the request, so both carry one timestamp.
                string temp = $"{GlobalInstance.JcId}" + "#" + $"{deleteChat.currentThreadId}" + "#" + milliseconds + "";
                string requestHash = ServiceUtility.GetStringSha256Hash(temp, GlobalInstance.SessoinToken) ?? string.Empty;

                // An empty hash, whether null or empty came back, skips the cloud delete and
                // returns false, even though the message delete above has already been sent.
                if (string.IsNullOrEmpty(requestHash))
                {
                    return false;
                }

                // The authorization token in GlobalInstance is refreshed before the cloud call
                // that follows.
                GlobalInstance.AuthorizationToken = await _taltalixCloudLoginModel.GetAuthorizationToken();
                // A null service result counts as false.
                deleteResult = (await CallDeleteChatService(deleteChat, requestHash, milliseconds))?.Data ?? false;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }

            return deleteResult;
        }

        /// <summary>
        /// Packs the object key, thread id, hash and timestamp into one FileDeleteModel for the
        /// cloud attachment delete.
        /// </summary>
        private async Task<ServiceResult<bool>> CallDeleteChatService(DeleteChat deleteChat, string requestHash, long milliseconds)
        {
            FileDeleteModel fileDelete = new()
            {
                ObjectKey = deleteChat.selectedObjectKey,
                DorriVoId = deleteChat.currentThreadId,
                RequestHash = requestHash,
                CurrentTime = milliseconds
            };

            return await _taltalixCloudService.DeleteChatAttachment(fileDelete, GAConstants.GA_SignUp, GAConstants.GA_SignupEmail).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the first detail with the selected message id across the day groups and stops
        /// there; day groups left empty stay in the list. It then refreshes the view and removes
        /// the matching attachment. With no match, Remove gets null and returns false, leaving the
        /// list unchanged. The count is recomputed from the list.
        /// </summary>
        private static void CreateDeleteChatModel(DeleteChat deleteChat)
        {
            foreach (var item in deleteChat.chatList)
            {
                var result = item.MessageInDetailList.FirstOrDefault(x => x.MessageId == deleteChat.selectedMessageId);
                if (result != null)
                {
                    item.MessageInDetailList.Remove(result);
                    break;
                }
            }

            CollectionViewSource.GetDefaultView(deleteChat.chatList).Refresh();
            ChatAttachmentDto fileToDelete = deleteChat.attachmentList.FirstOrDefault(x => x.MessageId == deleteChat.selectedMessageId);
            deleteChat.attachmentList.Remove(fileToDelete);
            deleteChat.totalFileAttachmentCount = deleteChat.attachmentList.Count();
        }

        /// <summary>
        /// Marks the given message ids read on the server, then refreshes the thread's unread
        /// count. Nothing is sent without a thread id, at least one message id and a user profile,
        /// so sessions without a profile never mark messages read.
        /// </summary>
        public async Task MarkAsRead(IDialogService dialogService, string currentThreadId, List<string> messageIds, int historyCurrentPage, ChatThreadDto selectedChatThread)
        {
            try
            {
                if (!string.IsNullOrEmpty(currentThreadId)
                    && messageIds != null
                    && messageIds.Any()
                    && BaseGlobalVariables.Instance.UserProfile != null)
                {
                    ServiceResult<bool> markAsread = await _chatService.MarkAsRead(messageIds, currentThreadId, GAConstants.GA_Chat, GAConstants.GA_MarkAsMessage).ConfigureAwait(true);

                    await GetAndParseUnreadCountMessageAsync(dialogService, markAsread, currentThreadId, selectedChatThread);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(MarkAsRead), ex, methodName: nameof(MarkAsRead));
            }
        }

        private async Task GetAndParseUnreadCountMessageAsync(IDialogService dialogService, ServiceResult<bool> serviceResult, string currentThreadId, ChatThreadDto selectedChatThread)
        {
            // Only a successful mark, with Data true and no error, triggers the refetch and the
            // notification.
            if ((serviceResult?.Data ?? false) && !serviceResult.HasError)
            {
                // The refetch uses HistoryCurrentPage, which the history and message scroll
                // methods also move.
                ServiceResult<ChatThreadMessageResponse> resultByThreadId = await _chatService.GetChatMessagesByThreadId(currentThreadId, HistoryCurrentPage, GAConstants.GA_Chat, GAConstants.GA_ChatHistory).ConfigureAwait(false);
                ChatThreadMessageResponse result = await _serviceUtility.ParseResult(resultByThreadId, dialogService, false).ConfigureAwait(false);
                // A null parsed result leaves the thread and the cache untouched.
                MarkSelectedChatThreadAsRead(currentThreadId, selectedChatThread, result);

                // Sent after the counts change, so listeners read the updated values.
                Messenger.Default.Send(new NotificationMessageForChat("ChatNotification"));
            }
        }

        /// <summary>
        /// Copies the server's unread count onto the selected thread, and the badge's visibility
        /// follows count &gt; 0. Example: an unreadCount of 0 hides the badge.
        /// </summary>
        private void MarkSelectedChatThreadAsRead(string currentThreadId, ChatThreadDto selectedChatThread, ChatThreadMessageResponse result)
        {
            if (selectedChatThread != null && result != null)
            {
                selectedChatThread.UnreadCount = result.unreadCount;
                selectedChatThread.UnreadCountVisible = selectedChatThread.UnreadCount > 0;
                UpdateMarkAsRead(currentThreadId, selectedChatThread);
            }
        }

        /// <summary>
        /// Mirrors the count onto the cached entry with the same id and clears its highlight. With
        /// no cached entry nothing changes.
        /// </summary>
        private void UpdateMarkAsRead(string currentThreadId, ChatThreadDto selectedChatThread)
        {
            if (selectedChatThread == null)
            {
                return;
            }

            if (GlobalInstance?.AllChatMessagesModelList?.FirstOrDefault(x => x.Id == currentThreadId) is not null)
            {
                GlobalInstance.AllChatMessagesModelList.FirstOrDefault(x => x.Id == currentThreadId).UnreadCount = selectedChatThread.UnreadCount;
                GlobalInstance.AllChatMessagesModelList.FirstOrDefault(x => x.Id == currentThreadId).UnreadCountVisible = selectedChatThread.UnreadCount > 0;
                GlobalInstance.AllChatMessagesModelList.FirstOrDefault(x => x.Id == currentThreadId).IsRowHighlighted = false;
            }
        }


        #endregion

        #region Chat History

        /// <summary>
        /// Loads an older history page when scrolling up. The chat list is copied into a new
        /// ObservableCollection, so the merge works on the copy and the merged list comes back in
        /// ChatHistoryModel. isScrolledToTop is true, so older messages go in front within each
        /// day.
        /// </summary>
        public async Task<ChatHistoryModel> ScrollMessageCommandMethod(IDialogService dialogService, ScrollMessageCommand scroll)
        {
            var chatRelatedDetails = new ChatRelatedDetails()
            {
                ChatThreadId = scroll.currThreadId,
                ChatList = new ObservableCollection<ChatMessageDto>(scroll.chatList),
                IsChatAttachmentEnable = scroll.isChatAttachmentEnable,
                PreviewAndDownloadAccess = scroll.previewAndDownloadAccess,
                LocalFolder = scroll.localFolder
            };
            return await GetChatHistoryByThreadId(dialogService, chatRelatedDetails, scroll.historyCurrentPage, true, scroll.memberInfo);
        }

        /// <summary>
        /// Sets HistoryCurrentPage, resets the shared attachment list, fetches one page of messages
        /// and, when any came back, merges them into the list. An empty thread id, a service error,
        /// no messages or an exception return an empty ChatHistoryModel. After an empty thread id,
        /// HistoryCurrentPage has already been updated.
        /// </summary>
        public async Task<ChatHistoryModel> GetChatHistoryByThreadId(IDialogService dialogService, ChatRelatedDetails chatRelatedDetails,
            int historyPageCount = 0, bool isScrolledToTop = false, ObservableCollection<MemberInfo> memberInfo = null)
        {
            HistoryCurrentPage = historyPageCount;
            var chatMessageHistory = new ChatHistoryModel();
            try
            {

                if (string.IsNullOrEmpty(chatRelatedDetails.ChatThreadId))
                {
                    return chatMessageHistory;
                }

                // A new empty list for each load; UpdateChatDetails replaces it with the full list
                // on page 0.
                _attachmentList = new ObservableCollection<ChatAttachmentDto>();

                ServiceResult<ChatThreadMessageResponse> chatMessages = await _chatService.GetChatMessagesByThreadId(chatRelatedDetails.ChatThreadId,
                    HistoryCurrentPage, GAConstants.GA_Chat, GAConstants.GA_ChatHistory).ConfigureAwait(true);

                if (chatMessages.HasError)
                {
                    Logger.Instance.Info(_entityIdentification, "Chat history loading error", methodName: nameof(GetChatHistoryByThreadId));
                    Logger.Instance.Error(_entityIdentification, chatMessages.Message, string.Empty, string.Empty, string.Empty, string.Empty, nameof(GetChatHistoryByThreadId));
                    return chatMessageHistory;
                }

                ChatThreadMessageResponse result = await _serviceUtility.ParseResult(chatMessages, dialogService, false).ConfigureAwait(true);

                // A null list becomes empty so the merge has a starting collection; this is the
                // same object handed to ChatHistoryParameters below.
                chatRelatedDetails.ChatList ??= new ObservableCollection<ChatMessageDto>();

                if (result != null && result.messages.Count > 0)
                {
                    ChatHistoryParameters chatHistoryParameters = new()
                    {
                        CurrentThreadId = chatRelatedDetails.ChatThreadId,
                        ChatList = chatRelatedDetails.ChatList,
                        Result = result,
                        IsChatAttachmentEnable = chatRelatedDetails.IsChatAttachmentEnable,
                        IsPreviewAndDownloadAccess = chatRelatedDetails.PreviewAndDownloadAccess,
                        LocalFolder = chatRelatedDetails.LocalFolder,
                        IsScrolledToTop = isScrolledToTop,
                        MemberInfo = memberInfo,
                        ChatThreadDto = chatRelatedDetails.ChatThreadDto
                    };

                    chatMessageHistory = await UpdateChatHistoryByThreadId(chatHistoryParameters).ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "Chat History", ex, methodName: nameof(GetChatHistoryByThreadId));
            }

            return chatMessageHistory;
        }

        /// <summary>
        /// Counts are read before the message list is replaced. Day dates are built newest first,
        /// and messages are sorted oldest first, or newest first when scrolling up. Member info is
        /// filled in and each day is merged into ChatList in turn, then the attachment list and
        /// result fields are copied into the returned model.
        /// </summary>
        private async Task<ChatHistoryModel> UpdateChatHistoryByThreadId(ChatHistoryParameters chatHistoryParameters)
        {
            var chatMessageHistory = new ChatHistoryModel();
            int totalMessageCount = chatHistoryParameters.Result.totalCount;
            int unreadMessageCount = chatHistoryParameters.Result.unreadCount;

            var query = chatHistoryParameters.Result.messages.AsQueryable();
            if (!chatHistoryParameters.IsChatAttachmentEnable)
            {
                // With attachments disabled, only messages with a message component and non-empty
                // text contribute day groups.
                query = query.Where(x => x.messageComponent != null && x.messageComponent.text != string.Empty);
            }

            // Distinct local days, newest first. Example: messages on local days 2, 2 and 3 give
            // [3, 2], so day 3 is merged first. With attachments off, a day whose messages all
            // lack a component or have empty text gets no entry, so its messages are not shown.
            var msgDates = query
                .Select(x => x.cOn.ToLocalTime().Date)
                .Distinct()
                .OrderByDescending(x => x.Date)
                .ToList();

            // Oldest first by local time, so appending within a day keeps time order.
            chatHistoryParameters.Result.messages = chatHistoryParameters.Result.messages.OrderBy(x => x.cOn.ToLocalTime()).ToList();
            ReOrderMessagesByDate(chatHistoryParameters.Result, chatHistoryParameters.IsScrolledToTop);
            chatHistoryParameters.MemberInfo = MemberInfo(chatHistoryParameters.MemberInfo, chatHistoryParameters.ChatThreadDto);
            // Each step passes on the list returned by the previous one, because
            // HistoryMessagesToChatWindowAsync returns a new collection when it changes anything.
            chatHistoryParameters.ChatList = msgDates.Aggregate(
                chatHistoryParameters.ChatList, (current, chatDate) => HistoryMessagesToChatWindowAsync(chatHistoryParameters, current, chatDate, false));

            await UpdateChatDetails(chatHistoryParameters.CurrentThreadId, chatHistoryParameters.ChatList, chatHistoryParameters.Result,
                chatHistoryParameters.IsChatAttachmentEnable, chatMessageHistory, totalMessageCount, unreadMessageCount).ConfigureAwait(true);

            return chatMessageHistory;
        }

        /// <summary>
        /// Uses the caller's members when given; otherwise it maps the thread's Members with
        /// AutoMapper's static Mapper. With neither, null is returned.
        /// </summary>
        private static ObservableCollection<MemberInfo> MemberInfo(ObservableCollection<MemberInfo> memberInfo, ChatThreadDto chatThreadDto)
        {
            if (chatThreadDto != null && memberInfo == null)
            {
                memberInfo =
                    new ObservableCollection<MemberInfo>(chatThreadDto.Members.Select(memberResult => Mapper.Map<MemberInfo>(memberResult)).ToList());
            }

            return memberInfo;
        }

        /// <summary>
        /// Newest first when scrolling up, so each message inserted at index 0 of its day ends up
        /// in oldest-first order. This sort uses cOn as stored, not local time.
        /// </summary>
        private static void ReOrderMessagesByDate(ChatThreadMessageResponse result, bool isScrolledToTop)
        {
            if (isScrolledToTop)
            {
                result.messages = result.messages.OrderByDescending(x => x.cOn).ToList();
            }
        }

        /// <summary>
        /// On page 0 with a non-empty list, fetches every attachment of the thread and stores it in
        /// both _attachmentList and the result. Later pages leave AttachmentList at the
        /// ChatHistoryModel default.
        /// </summary>
        private async Task UpdateChatDetails(string currThreadId, ObservableCollection<ChatMessageDto> chatList, ChatThreadMessageResponse result, bool isChatAttachmentEnable,
                                            ChatHistoryModel chatMessageHistory, int totalMessageCount, int unreadMessageCount)
        {
            if (HistoryCurrentPage == 0 && chatList.Any())
            {
                _attachmentList = await _attachmentModel.GetAllFilesOfChat(currThreadId, isChatAttachmentEnable).ConfigureAwait(true);
                chatMessageHistory.AttachmentList = _attachmentList;
            }

            chatMessageHistory.ChatMessages = chatList;
            chatMessageHistory.MessageList = result.messages;
            chatMessageHistory.TotalMessageCount = totalMessageCount;
            chatMessageHistory.UnreadMessageCount = unreadMessageCount;
            chatMessageHistory.IsMoreChatAvailable = result.moreAvailable;
        }


        /// <summary>
        /// Removes every detail and attachment whose message id is in messageIdsToBeUpdated. The
        /// attachment match is recomputed on each pass, so the first day group's pass removes all
        /// matching attachments and later passes find none. With no day groups the loop body never
        /// runs and attachments stay.
        /// </summary>
        public void ChatMessageDelete(Message chatMsgComponent, ObservableCollection<ChatMessageDto> chatList, ObservableCollection<ChatAttachmentDto> attachmentList)
        {
            try
            {
                foreach (var chatItem in chatList)
                {
                    // Both matches are copied with ToList before anything is removed, so the
                    // collections are not changed while they are being enumerated.
                    List<ChatDetailsViewModel> detailList = chatItem.MessageInDetailList.Where(x => chatMsgComponent.messageIdsToBeUpdated.Contains(x.MessageId)).ToList();
                    List<ChatAttachmentDto> attachedFileList = attachmentList.Where(x => chatMsgComponent.messageIdsToBeUpdated.Contains(x.MessageId)).ToList();

                    RemoveAttachmentFromChatList(detailList, chatItem);
                    RemoveAttachmentFromAttachmentList(attachmentList, attachedFileList);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        /// <summary>
        /// Removes each listed attachment from the shared collection, which raises a change
        /// notification per item.
        /// </summary>
        private static void RemoveAttachmentFromAttachmentList(ObservableCollection<ChatAttachmentDto> attachments, List<ChatAttachmentDto> attachedFileList)
        {
            if (attachedFileList.Any())
            {
                foreach (var detItem in attachedFileList)
                {
                    attachments.Remove(detItem);
                }
            }
        }

        private static void RemoveAttachmentFromChatList(List<ChatDetailsViewModel> detailList, ChatMessageDto chatItem)
        {
            if (detailList.Any())
            {
                foreach (var detItem in detailList)
                {
                    chatItem.MessageInDetailList.Remove(detItem);
                }
            }
        }

        /// <summary>
        /// Returns a single-id list holding the first message the current user has not read,
        /// replacing whatever messageIds held. Example: m1 read and m2 and m3 unread gives [m2].
        /// When nothing is unread, or messages is null, messageIds comes back unchanged.
        /// </summary>
        public List<string> GetMessageIdsListForMarkRead(List<Message> messages, List<string> messageIds)
        {
            try
            {
                if (messages != null)
                {
                    // A message counts only when its recipients include the current user with
                    // unread set to true.
                    var filtered = messages.Where(m => m.recipients?.FirstOrDefault(x => x.userId == GlobalInstance.UserProfile?._id)?.unread == true && m.recipients != null).ToList();
                    if (filtered.Count > 0)
                    {
                        GetMessageIds(filtered, ref messageIds);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(GetMessageIds), ex, methodName: nameof(GetMessageIdsListForMarkRead));
            }

            return messageIds;
        }

        /// <summary>
        /// Assigns a new list through ref, so the caller's original list object is not modified.
        /// </summary>
        private void GetMessageIds(List<Message> filtered, ref List<string> messageIds)
        {
            var message = filtered.FirstOrDefault();
            if (message != null)
            {
                messageIds = [message._id];
            }
        }

        #endregion

        #region Chat Thread Creation

        /// <summary>
        /// Creates a thread on the chat service for a contact or a group and merges it into the
        /// caller's collection and the cache. Before the call it drops cached threads without a
        /// name and clears row selection in both the collection and the cache. A service error or
        /// an exception returns an empty profile model.
        /// </summary>
        public async Task<ChatTheadProfileModel> CreateNewThread(IDialogService dialogService, CreateNewChat chat)
        {
            ChatTheadProfileModel chatThreadDetails = new();
            try
            {
                // Replaces the cache with a filtered list; a null cache becomes empty, so later
                // lookups do not hit null.
                GlobalInstance.AllChatMessagesModelList = GlobalInstance.AllChatMessagesModelList?.Where(x => x.Name != null).ToList() ?? [];
                chat.chatThreadCollection = FilterChatThreadCollection(chat.chatThreadCollection);

                GlobalInstance.AllChatMessagesModelList?.ForEach(x => x.IsRowSelected = false);
                CreateChatThreadRequestModel createChatModel = PrepareCreateChatModel(chat.model);
                ServiceResult<ChatThread> createChatThread = await _chatService.CreateChatThread(createChatModel, GAConstants.GA_Chat, GAConstants.GA_Chat).ConfigureAwait(true);

                if (createChatThread.HasError)
                {
                    Logger.Instance.Info(_entityIdentification, "Create chat error", methodName: nameof(CreateNewThread));
                    Logger.Instance.Error(_entityIdentification, createChatThread.Message, string.Empty, string.Empty, string.Empty, string.Empty, nameof(CreateNewThread));

                    return chatThreadDetails;
                }

                ChatThread result = await _serviceUtility.ParseResult(createChatThread, dialogService).ConfigureAwait(true);
                if (result != null)
                {
                    // The returned id decides the path: a thread already in the cache is reused
                    // and reselected, otherwise it is built as new.
                    ChatThreadDto existingChatThread = GetExistingChatThread(result._id);
                    chatThreadDetails = UpdateCreatedChatThread(existingChatThread, result, chat);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "CreateNewThreadAPI", ex, methodName: nameof(CreateNewThread));
            }

            return chatThreadDetails;
        }

        /// <summary>
        /// For a cached thread, the participant text is the member count followed by
        /// Resources.ParticipantsTab, so three members give "3" plus that text, and the collection
        /// gets the cached instance. For a new thread, PrepareNewChatThread does the building and
        /// the picture comes from chat.model. Both paths fill in the id, name and searched thread.
        /// </summary>
        private ChatTheadProfileModel UpdateCreatedChatThread(ChatThreadDto existingChatThread, ChatThread result, CreateNewChat chat)
        {
            ChatTheadProfileModel chatThreadDetails = new();
            try
            {
                // GetExistingChatThread gives null when the id is not cached and a placeholder
                // with a null Id when the cache is empty; both go to the new-thread path.
                if (existingChatThread != null && !string.IsNullOrEmpty(existingChatThread.Id))
                {
                    existingChatThread.NoOfParticipants = result.members.Count + Resources.ParticipantsTab;
                    chat.chatThreadCollection = UpdateChatThreadCollection(chat.chatThreadCollection, existingChatThread);
                    ChangeThreadSelection(existingChatThread, result, chat, chatThreadDetails);
                    chatThreadDetails.SearchedchatThread = result;
                    chatThreadDetails.CurrentThreadId = result._id;
                    chatThreadDetails.CurrentChatName = result.name;
                    chatThreadDetails.ProfilePicture = existingChatThread.ProfilePicture;
                    chatThreadDetails.UpdateProfilePicData(false);
                }
                else
                {
                    PrepateNewChat prepateNewChat = new()
                    {
                        result = result,
                        chatThreadCollection = chat.chatThreadCollection,
                        currentThreadId = result._id,
                        remainMembersCount = chat.remainMembersCount,
                        selectedChatThread = chat.selectedChatThread,
                        isChatAttachmentEnable = chat.isChatAttachmentEnable
                    };

                    chatThreadDetails = PrepareNewChatThread(prepateNewChat);
                    chatThreadDetails.SearchedchatThread = result;
                    chatThreadDetails.CurrentThreadId = result._id;
                    chatThreadDetails.CurrentChatName = result.name;
                    chatThreadDetails.ProfilePicture = chat.model.ProfilePicture;
                    chatThreadDetails.UpdateProfilePicData(false);
                    Logger.Instance.Info(_entityIdentification, $"New Chat Thread Created: {chatThreadDetails.CurrentChatName}", methodName: nameof(UpdateCreatedChatThread));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "CreateNewThreadAPI", ex, methodName: nameof(UpdateCreatedChatThread));
            }

            return chatThreadDetails;
        }

        /// <summary>
        /// Clears selection on the collection's entry first, then SelectChartThread may set it
        /// again on the cached entry. After UpdateChatThreadCollection put the cached instance into
        /// the collection, these are the same object, so the final state comes from
        /// SelectChartThread.
        /// </summary>
        private void ChangeThreadSelection(ChatThreadDto existingChatThread, ChatThread result, CreateNewChat chat, ChatTheadProfileModel chatThreadDetails)
        {
            var selectchatThreadDto = chat.chatThreadCollection.FirstOrDefault(x => x.Id == existingChatThread.Id);
            if (selectchatThreadDto != null)
            {
                selectchatThreadDto.IsRowSelected = false;
            }
            else
            {
                chatThreadDetails.SearchedchatThread = result;
            }

            SelectChartThread(existingChatThread.Id);
        }

        /// <summary>
        /// Replaces the entry with the same id by the cached instance, or appends the cached
        /// instance when the collection lacks it.
        /// </summary>
        private ObservableCollection<ChatThreadDto> UpdateChatThreadCollection(ObservableCollection<ChatThreadDto> chatThreadCollection, ChatThreadDto existingChatThread)
        {
            int getIndex = chatThreadCollection.ToList().FindIndex(x => x.Id == existingChatThread.Id);

            if (getIndex > -1)
            {
                chatThreadCollection[getIndex] = GlobalInstance.AllChatMessagesModelList.FirstOrDefault(x => x.Id == existingChatThread.Id);
            }
            else
            {
                chatThreadCollection.Add(GlobalInstance.AllChatMessagesModelList.FirstOrDefault(x => x.Id == existingChatThread.Id));
            }

            return chatThreadCollection;
        }

        /// <summary>
        /// Selects the cached thread only when IsRowSelect passes; a null id matches nothing.
        /// </summary>
        private void SelectChartThread(string id)
        {
            ChatThreadDto currChatThreadDto = GlobalInstance?.AllChatMessagesModelList?.FirstOrDefault(x => id != null && x.Id == id);
            if (IsRowSelect(currChatThreadDto))
            {
                currChatThreadDto.IsRowSelected = true;
            }
        }

        /// <summary>
        /// Returns a placeholder with a null Id for an empty or missing cache, otherwise the
        /// matching cached thread or null.
        /// </summary>
        private ChatThreadDto GetExistingChatThread(string id)
        {
            ChatThreadDto existingChatthread = new() { Id = null };

            if (GlobalInstance.AllChatMessagesModelList != null && GlobalInstance.AllChatMessagesModelList.Any())
            {
                existingChatthread = GlobalInstance.AllChatMessagesModelList.FirstOrDefault(x => x.Id == id);
            }

            return existingChatthread;
        }

        /// <summary>
        /// A null or empty collection is rebuilt from the cache, most recently modified first.
        /// Every thread then has IsRowSelected cleared; ToList only supplies ForEach, and the items
        /// are the same objects.
        /// </summary>
        private ObservableCollection<ChatThreadDto> FilterChatThreadCollection(ObservableCollection<ChatThreadDto> chatThreadCollection)
        {
            chatThreadCollection = chatThreadCollection == null || !chatThreadCollection.Any()
                ? new ObservableCollection<ChatThreadDto>(GlobalInstance.AllChatMessagesModelList.OrderByDescending(x => x.MOn).ToList())
                : chatThreadCollection;
            chatThreadCollection.ToList().ForEach(x => x.IsRowSelected = false);

            return chatThreadCollection;
        }

        /// <summary>
        /// Request for a new thread whose context is the target's Id, with the current user always
        /// an admin. A non-group target gives exactly two members, the current user and the target.
        /// A group target adds its admins and member ids instead, so the current user is a member
        /// only if the group lists them.
        /// </summary>
        private CreateChatThreadRequestModel PrepareCreateChatModel(ChatThreadDto model)
        {
            CreateChatThreadRequestModel createChatModel = new()
            {
                context = model.Id,
                name = model.Name,
                admins = [],
                members = []
            };

            createChatModel.admins.Add(GlobalInstance.UserProfile?._id);

            if (!model.IsGroupChat)
            {
                createChatModel.members.AddRange([GlobalInstance.UserProfile?._id, model.Id]);
            }
            else
            {
                AddAdminAndMember(model, createChatModel);
            }

            return createChatModel;
        }

        private static void AddAdminAndMember(ChatThreadDto model, CreateChatThreadRequestModel createChatModel)
        {
            if (model?.Admins?.Any() == true)
            {
                createChatModel.admins.AddRange(model.Admins);
            }

            if (model?.Members?.Any() == true)
            {
                createChatModel.members.AddRange(model.Members.Select(x => x.Id).ToList());
            }
        }

        /// <summary>
        /// Prepare new chat thread
        /// </summary>
        public ChatTheadProfileModel PrepareNewChatThread(PrepateNewChat prepateNewChat)
        {
            ChatTheadProfileModel chatThreadDetails = new();
            try
            {
                if (prepateNewChat.result == null)
                {
                    return chatThreadDetails;
                }

                prepateNewChat.currentThreadId = prepateNewChat.result._id;
                ChatThreadDto chatThread = PrepareChatThread(prepateNewChat.result);
                UpdateMemberBasicInfo(chatThread);
                prepateNewChat?.chatThreadCollection?.ToList().ForEach(x => x.IsRowSelected = false);
                if (IsRowSelect(chatThread))
                {
                    chatThread.IsRowSelected = true;
                }

                // remainMembersCount is passed on to MembersCount.
                BindOtherProperties(chatThread, prepateNewChat.remainMembersCount);

                if (prepateNewChat.chatThreadCollection != null)
                {
                    chatThread = UpdateChatMessages(prepateNewChat.chatThreadCollection, prepateNewChat.currentThreadId, chatThread);
                }

                chatThreadDetails = BindSelectedChatProfile(chatThread, prepateNewChat.chatThreadCollection, prepateNewChat.isChatAttachmentEnable);
                chatThreadDetails.IsSingleChat = chatThread.IsSingleChat;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(PrepareNewChatThread), ex, methodName: nameof(PrepareNewChatThread));
            }

            return chatThreadDetails;
        }

        /// <summary>
        /// Members without a picture get Constants.NoProfilePic, and the admin mark is shown only
        /// in threads of more than two members.
        /// </summary>
        private void UpdateMemberBasicInfo(ChatThreadDto chatThread)
        {
            foreach (CallUserDto member in chatThread.Members)
            {
                member.ProfilePicture = string.IsNullOrEmpty(member.ProfilePicture) ? Constants.NoProfilePic : member.ProfilePicture;
                member.IsAdminVisible = IsAdminVisible(chatThread, member.Id);
            }
        }

        private bool IsAdminVisible(ChatThreadDto chatThread, string Id)
        {
            return chatThread.Members.Count > 2 && chatThread.Admins.Contains(Id);
        }

        /// <summary>
        /// GroupMembersCount here is the bare member count, such as "3", unlike
        /// ConvertChatThreadToChatViewModel's count plus one with a word. IsSingleChat starts as
        /// true and is recomputed by BindOtherProperties.
        /// </summary>
        private ChatThreadDto PrepareChatThread(ChatThread result)
        {
            var membersList = result.members.Select(member => new CallUserDto
            {
                Id = member._id,
                Name = member.FullName,
                PhoneNo = member.phoneNo,
                Email = member.email,
                ProfilePicture = ServiceUtility.GetProfilePictureFromImageMeta(member.imageMeta)
            }).ToList();

            return new ChatThreadDto
            {
                IsSingleChat = true,
                Admins = result.admins,
                COn = result.cOn,
                ChatMessages = [],
                Context = result.context,
                CreatedBy = result.createdBy,
                Email = string.Empty,
                GroupMembersCount = result.members.Count.ToString(),
                Id = result._id,
                Members = new ObservableCollection<CallUserDto>(membersList),
                Status = result.status,
                Name = result.name,
                TenantId = result.tenantId,
                MOn = result.mOn,
                UnreadCount = result.unreadCount
            };
        }

        /// <summary>
        /// A thread already in the collection keeps the cached messages and replaces the collection
        /// entry, leaving the cache entry as it is. A new thread starts with no messages and goes
        /// first in both the collection and the cache, as one shared object.
        /// </summary>
        private ChatThreadDto UpdateChatMessages(ObservableCollection<ChatThreadDto> chatThreadCollection, string currentThreadId, ChatThreadDto chatThread)
        {
            int getIndex = chatThreadCollection.ToList().FindIndex(x => x.Id == currentThreadId);
            if (getIndex > -1)
            {
                chatThread.ChatMessages = GlobalInstance.AllChatMessagesModelList.FirstOrDefault(x => x.Id == currentThreadId)?.ChatMessages;

                chatThreadCollection[getIndex] = chatThread;
            }
            else
            {
                chatThread.ChatMessages = [];

                chatThreadCollection.Insert(0, chatThread);

                GlobalInstance.AllChatMessagesModelList.Insert(0, chatThread);
            }

            return chatThread;
        }

        /// <summary>
        /// Builds the header model for the opened thread. HitStartTime is set inside
        /// UpdateChatThreadProfileModel and the timing is taken after UpdateThreadName, so the
        /// tracked interval covers the rest of the profile fill and the name update.
        /// </summary>
        public ChatTheadProfileModel BindSelectedChatProfile(ChatThreadDto chatItem, ObservableCollection<ChatThreadDto> chatThreadCollection, bool isChatAttachmentEnable)
        {
            ChatTheadProfileModel chatTheadProfileModel = new();
            try
            {
                if (chatItem == null)
                {
                    return chatTheadProfileModel;
                }

                chatItem.IsRowHighlighted = false;

                UpdateChatThreadProfileModel(chatItem, chatTheadProfileModel);

                UpdateThreadName(chatItem);
                _serviceUtility.TrackGATiming(GAConstants.GA_Chat, GAConstants.GA_ChatOpend, DateTime.Now - chatTheadProfileModel.HitStartTime);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, GAConstants.GA_Chat, ex, methodName: nameof(BindSelectedChatProfile));
            }

            return chatTheadProfileModel;
        }

        /// <summary>
        /// Replaces each member's name with the OTT user name when one exists, looked up by UserId
        /// or, failing that, Id. Admin marks come from the cached thread's Admins, and only when
        /// the cache has the thread.
        /// </summary>
        private void UpdateThreadName(ChatThreadDto chatItem)
        {
            ChatThreadDto chatFilter = GlobalInstance.AllChatMessagesModelList?.FirstOrDefault(x => x.Id == chatItem.Id);

            if (chatItem?.Members?.Any() != true)
            {
                return;
            }

            foreach (CallUserDto member in chatItem.Members)
            {
                string ottUserName = _serviceUtility.GetOttUserName(member.UserId ?? member.Id);
                member.Name = !string.IsNullOrEmpty(ottUserName) ? ottUserName : member.Name;

                if (chatFilter != null)
                {
                    member.IsAdminVisible = chatItem.Members.Count > 2 && chatFilter.Admins.Contains(member.Id);
                }
            }
        }

        /// <summary>
        /// Example: a thread named Team gives DefaultChatToOtherText "Message Team". For a group
        /// thread ("g-" context), invites are allowed only when the cached group's UserId is the
        /// current user; if the group is not cached, they are not. Every other context allows
        /// invites.
        /// </summary>
        private void UpdateChatThreadProfileModel(ChatThreadDto chatItem, ChatTheadProfileModel _chatTheadProfileModel)
        {
            _chatTheadProfileModel.HitStartTime = DateTime.Now;
            _chatTheadProfileModel.ChatName = _chatTheadProfileModel.Name = chatItem.Name;
            _chatTheadProfileModel.IsGroupChat = chatItem.IsGroupChat;
            _chatTheadProfileModel.DefaultChatToOtherText = "Message " + chatItem.Name;
            _chatTheadProfileModel.IsChatButtonsend = true;
            _chatTheadProfileModel.ChatsCurrentPage = 0;
            if (chatItem?.Context?.StartsWith("g-") == true && chatItem != null)
            {
                var selectedGroup = GlobalInstance.AllUsersGroupModelList?.FirstOrDefault(x => x.Id == chatItem.Context);
                _chatTheadProfileModel.IsInviteEnabled = selectedGroup != null && selectedGroup.UserId == GlobalInstance.UserProfile?._id;
            }
            else
            {
                _chatTheadProfileModel.IsInviteEnabled = true;
            }
        }

        /// <summary>
        /// The order matters. IsGroupChat feeds IsSingleChat, and IsSingleChat is read by
        /// UpdateMemberInfo, UpdateChatName, AppendMoreInChatName and the picture step.
        /// MembersCount must be set before IsOnetoOneChat. UpdateMemberInfo and UpdateChatName set
        /// IsNameUpdated, which makes AppendMoreInChatName leave the name alone.
        /// </summary>
        public void BindOtherProperties(ChatThreadDto item, int remainMembersCount)
        {
            if (item == null) return;

            try
            {
                item.IsGroupChat = IsGroupChat(item);
                item.IsNoScheduleMeeting = IsNoScheduleMeeting(item);
                item.IsSingleChat = IsSingleChat(item);
                item.UnreadCountVisible = item.UnreadCount > 0;
                item.IsGuestUserChat = IsGuestUserChat(item);

                UpdateMemberInfo(item);
                item.MembersCount = MembersCount(item, remainMembersCount);
                item.IsOnetoOneChat = IsOnetoOneChat(item);
                UpdateChatName(item);
                AppendMoreInChatName(item);

                UpdateChatColloectionProfile(item);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(BindOtherProperties), ex, methodName: nameof(BindOtherProperties));
            }
        }

        /// <summary>
        /// Only single chats keep their picture; every other thread gets Constants.NoProfilePic
        /// before the picture data is refreshed.
        /// </summary>
        private void UpdateChatColloectionProfile(ChatThreadDto item)
        {
            try
            {
                var type = item.IsSingleChat;
                item.ProfilePicture = type ? item.ProfilePicture : Constants.NoProfilePic;
                item.UpdateProfilePicData(false);
                return;
            }
            catch( Exception ex) 
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "UpdateProfileData", ex, methodName: nameof(UpdateChatColloectionProfile));
            }
        }

        /// <summary>
        /// False for a null context and for "r-" contexts.
        /// </summary>
        private bool IsNoScheduleMeeting(ChatThreadDto item)
        {
            return item.Context != null && !item.Context.StartsWith("r-");
        }

        /// <summary>
        /// A guest thread has a "gu-" context, or exactly two members and a creator id starting
        /// with "gu-".
        /// </summary>
        private bool IsGuestUserChat(ChatThreadDto item)
        {
            // 1:1 guest user
            if (item?.Context?.StartsWith("gu-") == true)
            {
                return true;
            }

            // whether it is 1:1 guest user list or not
            if (item?.Members?.Count == 2)
            {
                return item.CreatedBy?.StartsWith("gu-") ?? false;
            }

            return false;
        }

        /// <summary>
        /// Example: a "u-" context with two members, where the creator is not a guest and the
        /// thread is not the current user alone, gives true. A "g-" context gives false through
        /// IsGroupChat.
        /// </summary>
        private bool IsSingleChat(ChatThreadDto item)
        {
            return !item.IsGroupChat && item.Context != null && !item.Context.StartsWith("r-") && !IsGuestUserChat(item) && !IsStatusVisible(item);
        }

        /// <summary>
        /// Runs once per thread. One member gives the formatted single-member title and clears a
        /// placeholder picture. Otherwise the name is kept when DisplayChatName passes, or becomes
        /// "first name +N more". Example: a thread with a null context, no name and three members
        /// fails DisplayChatName and gives "&lt;first member&gt; +2 more".
        /// </summary>
        private void AppendMoreInChatName(ChatThreadDto item)
        {
            if (!item.IsNameUpdated)
            {
                if (item.Members.Count == 1)
                {
                    item.Name = GetSingleMemberChatName(item.Members);
                    item.ProfilePicture = UpdateProfilePicture(item);
                }
                else
                {
                    item.Name = DisplayChatName(item) ? item.Name : UpdateGroupChat(item);
                }

                item.IsNameUpdated = true;
            }
        }
        /// <summary>
        /// Returns an empty string in place of the placeholder picture.
        /// </summary>
        private string UpdateProfilePicture(ChatThreadDto item)
        {
            return item.ProfilePicture == Constants.NoProfilePic ? string.Empty : item.ProfilePicture;
        }
        /// <summary>
        /// Formats DorriVoMeetingTitle with the first member's name.
        /// </summary>
        private string GetSingleMemberChatName(ObservableCollection<CallUserDto> members)
        {
            return string.Format(Resources.DorriVoMeetingTitle, members[0].Name);
        }

        /// <summary>
        /// Keeps the stored name for threads that have a context and are group calls, single chats
        /// or "r-" threads.
        /// </summary>
        private bool DisplayChatName(ChatThreadDto item)
        {
            return item.Context != null && (IsGroupCallChat(item) || item.IsSingleChat || !item.IsNoScheduleMeeting);
        }

        /// <summary>
        /// A single chat without a name takes the first non-null name from ChatMemberNames; the
        /// break stops after that first match.
        /// </summary>
        private void UpdateChatName(ChatThreadDto item)
        {
            if (item.Members == null || !item.Members.Any() || !item.IsSingleChat)
            {
                return;
            }

            foreach (string name in ChatMemberNames(item))
            {
                if (item.Name == null)
                {
                    item.Name = name;
                    item.IsNameUpdated = true;
                    break;
                }
            }
        }

        /// <summary>
        /// A single chat with more than one member copies the other party's email, name, user id
        /// and picture onto the thread. Other named threads use the thread id as UserId. Both paths
        /// mark the name as set.
        /// </summary>
        private void UpdateMemberInfo(ChatThreadDto item)
        {
            if (item.Members != null && item.Members.Any() && item.IsSingleChat && item.Members.Count > 1)
            {
                CallUserDto member = GetCallMember(item);
                if (member == null)
                {
                    return;
                }

                item.Email = member.Email;
                item.Name = GetChatMemberName(member);
                item.IsNameUpdated = true;
                item.UserId = member?.UserId;
                item.ProfilePicture = member?.ProfilePicture;
            }
            else if (item.Name != null && !item.IsSingleChat)
            {
                item.UserId = item.Id;
                item.IsNameUpdated = true;
            }
        }

        /// <summary>
        /// Leaves out only members whose UserId and Id both equal the current user's id.
        /// Enumeration is lazy, so with UpdateChatName's break, GetOttUserName is called only up to
        /// the first usable name.
        /// </summary>
        private IEnumerable<string> ChatMemberNames(ChatThreadDto item)
        {
            return item.Members.Where(x => x.UserId != GlobalInstance.UserProfile?._id || x.Id != GlobalInstance.UserProfile?._id)
                              .Select(member => new
                              {
                                  member,
                                  ottUserName = _serviceUtility.GetOttUserName(member.UserId ?? member.Id)
                              })
                              .Select(t => string.IsNullOrEmpty(t.ottUserName) ? t.member?.Name : t.ottUserName)
                              .Where(ottUserName => ottUserName != null);
        }

        /// <summary>
        /// The OTT user name when available, otherwise the member's own name; a null member gives
        /// an empty string.
        /// </summary>
        private string GetChatMemberName(CallUserDto member)
        {
            string name = string.Empty;
            if (member != null)
            {
                string ottUserName = _serviceUtility.GetOttUserName(member.UserId ?? member.Id);
                name = !string.IsNullOrEmpty(ottUserName) ? ottUserName : member.Name;
            }
            return name;
        }

        /// <summary>
        /// If someone else created the thread, the other party is the creator. If the current user
        /// did, it is the first member whose id differs from the creator's. Example: a thread
        /// created by the current user with members [current user, B] gives B.
        /// </summary>
        private CallUserDto GetCallMember(ChatThreadDto item)
        {
            return item.CreatedBy != GlobalInstance.UserProfile?._id ? item.Members?.FirstOrDefault(x => x.Id == item.CreatedBy) :
                    item.Members.FirstOrDefault(x => x.Id != item.CreatedBy);
        }

        /// <summary>
        /// Example: a null context is a group, and so is "g-". "u-" with three members is a group,
        /// while "r-" with five members is not.
        /// </summary>
        private bool IsGroupChat(ChatThreadDto item)
        {
            return item.Context == null || item.Context.StartsWith("g-") || (item.Members.Count > 2 && !item.Context.StartsWith("r-"));
        }

        /// <summary>
        /// True for "g-" contexts or for more than two members; a null item gives false.
        /// </summary>
        private bool IsGroupCallChat(ChatThreadDto item)
        {
            return item != null && ((item.Context != null && item.Context.StartsWith("g-") && !item.Context.StartsWith("r-")) || item.Members.Count > 2);
        }

        /// <summary>
        /// A null context gives Count - 1 and any other context gives Count; null Members gives 0.
        /// Example: four members with a null context give 3.
        /// </summary>
        private int MembersCount(ChatThreadDto item, int remainMembersCount)
        {
            if (item?.Members != null)
            {
                int memberCount = item.Members.Count;
                int defaultCount = item.Members.Count - 1;
                int displayCount = item.Context == null ? defaultCount : remainMembersCount;
                return item.Context == null ? displayCount : memberCount;
            }

            return 0;
        }

        /// <summary>
        /// Example: a thread with a null context and three members has MembersCount 2 and is a
        /// group, so it gives true.
        /// </summary>
        private bool IsOnetoOneChat(ChatThreadDto item)
        {
            return item != null && item.MembersCount > 1 && item.Context == null && item.IsGroupChat;
        }

        #endregion

        #region Instant Group Chat

        /// <summary>
        /// Turns the open thread into a group with the selected participants. The thread must be in
        /// the caller's collection, otherwise an empty profile model comes back. On a successful
        /// chat service result, the new thread is built by PrepareNewChatThread and returned.
        /// Otherwise the analytics event is tracked and null is returned, as it also is after an
        /// exception.
        /// </summary>
        public async Task<ChatTheadProfileModel> InstantGroupChat(IDialogService dialogService, InstantGroupChat instant)
        {
            try
            {
                ChatThreadDto existingThread = instant.chatThreadCollection.FirstOrDefault(x => x.Id == instant.currentThreadId);
                if (existingThread == null)
                {
                    return new ChatTheadProfileModel();
                }

                instant.chatThreadCollection.ToList().ForEach(x => x.IsRowSelected = false);

                CreateChatThreadRequestModel createChatModel = new()
                {
                    context = existingThread.Context,
                    name = instant.currentChatName,
                    admins = [GlobalInstance.UserProfile?._id],
                    members = existingThread.Members.Select(x => x.Id).ToList()
                };

                // Selected participants are added by UserId after the existing member ids.
                createChatModel.members.AddRange(instant.selectedParticipants.Members.Select(x => x.UserId).ToList());
                // The name is extended only for "u-" threads; see GetChatThreadName.
                createChatModel.name = GetChatThreadName(existingThread, instant.selectedParticipants, createChatModel, createChatModel.name);
                instant.currentChatName = createChatModel.name;

                ChatThread result = null;
                var createInstantChat = await CreateInstantGroupChat(createChatModel, existingThread, instant.currentThreadId);
                if (createInstantChat != null && !createInstantChat.HasError)
                {

                    result = await _serviceUtility.ParseResult(createInstantChat, dialogService).ConfigureAwait(true);
                    PrepateNewChat prepateNewChat = new()
                    {
                        result = result,
                        chatThreadCollection = instant.chatThreadCollection,
                        currentThreadId = instant.currentThreadId,
                        remainMembersCount = instant.remainMembersCount,
                        selectedChatThread = instant.selectedChatThread,
                        isChatAttachmentEnable = instant.isChatAttachmentEnable
                    };
                    return PrepareNewChatThread(prepateNewChat);
                }

                TrackGoogleAnalyticsForGroupChat(existingThread);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, GAConstants.GA_MemToInstantGroup, ex, methodName: nameof(InstantGroupChat));
            }

            return null;
        }

        /// <summary>
        /// A two-member "u-" thread becomes a new thread with a null context, which IsGroupChat
        /// treats as a group. Other "u-" threads are edited in place, and any other context sends
        /// no chat request and returns null. UpdateGroupInfo then runs in every case but acts only
        /// on "g-" threads.
        /// </summary>
        private async Task<ServiceResult<ChatThread>> CreateInstantGroupChat(CreateChatThreadRequestModel createChatModel,
                                                                      ChatThreadDto existingThread, string currentThreadId)
        {
            ServiceResult<ChatThread> serviceResult = null;
            if (existingThread?.Context?.StartsWith("u-") == true && existingThread.Members.Count == 2)
            {
                createChatModel.context = null;
                serviceResult = await _chatService.CreateChatThread(createChatModel, GAConstants.GA_Chat, GAConstants.GA_MemToInstantGroup).ConfigureAwait(true);
            }
            else if (existingThread?.Context?.StartsWith("u-") == true)
            {
                serviceResult = await _chatService.EditChatThread(createChatModel, currentThreadId, GAConstants.GA_Chat, GAConstants.GA_MemToInstantGroup).ConfigureAwait(true);
            }

            await UpdateGroupInfo(createChatModel, existingThread, currentThreadId).ConfigureAwait(true);

            return serviceResult;
        }

        /// <summary>
        /// For a "g-" thread, sends the new member list to the groups service and, on success, asks
        /// the chat service to refresh the thread. groupPostModel.members is the same list object
        /// as createChatModel.members, so removing the creator changes both; the chat request has
        /// already been sent by then. Null fields are left out of the JSON body.
        /// </summary>
        private async Task UpdateGroupInfo(CreateChatThreadRequestModel createChatModel, ChatThreadDto existingThread, string currentThreadId)
        {
            if (existingThread.Context != null && existingThread.Context.StartsWith("g-"))
            {
                GroupPostModel groupPostModel = new()
                {
                    title = existingThread.Name,
                    avatar = string.Empty,
                    members = [],
                    group_id = existingThread.Context
                };

                groupPostModel.members = createChatModel.members;
                groupPostModel.members.Remove(existingThread.CreatedBy);
                JObject jBody = JObject.FromObject(groupPostModel,
                            new JsonSerializer { NullValueHandling = NullValueHandling.Ignore });
                string eventAction = EventActionForGroupChat(existingThread);
                ServiceResult<UserGroupModel> res = await _groupsService.CreateGroupNodeAPI($"{jBody}", existingThread.Context, GAConstants.GA_Chat, eventAction).ConfigureAwait(true);
                if (!res.HasError)
                {
                    await _chatService.RefreshThreadById(currentThreadId, GAConstants.GA_Chat, eventAction).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Single chats map to the instant-group event; everything else, including null, maps to
        /// the members-to-group event.
        /// </summary>
        private string EventActionForGroupChat(ChatThreadDto existingThread)
        {
            return existingThread == null || !existingThread.IsSingleChat ? GAConstants.GA_MembersToGroup : GAConstants.GA_MemToInstantGroup;
        }

        private void TrackGoogleAnalyticsForGroupChat(ChatThreadDto existingThread)
        {
            if (existingThread is not null && existingThread.IsSingleChat)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_Chat, GAConstants.GA_MemToInstantGroup);
            }
            else
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_Chat, GAConstants.GA_MembersToGroup);
            }
        }

        /// <summary>
        /// Only "u-" threads get a new name. A name without a comma gets ", " and a participant's
        /// name. A name with a comma but no "&amp;" gets " &amp; " and Resources.strOthers, and the
        /// loop stops. A name with both is returned as it is. Example: "A, B" becomes "A, B &amp; "
        /// followed by strOthers.
        /// </summary>
        private string GetChatThreadName(ChatThreadDto existingThread, SelectedParticipantDto selectedParticipants,
                                        CreateChatThreadRequestModel createChatModel, string chatName)
        {
            string name = chatName;
            if (existingThread?.Context?.StartsWith("u-") != true)
            {
                return name;
            }

            foreach (CallUserDto participant in selectedParticipants.Members)
            {
                if (!createChatModel.name.Contains(","))
                {
                    name = createChatModel.name + ", " + participant.Name;
                }
                else if (!createChatModel.name.Contains("&"))
                {
                    name = createChatModel.name + " & " + Resources.strOthers;
                    break;
                }
            }

            return name;
        }
        #endregion

        #region Chat Create Message Toast

        /// <summary>
        /// Create ToastMessage
        /// </summary>
        /// <param name="model"></param>
        public ToastNotificationModel MessageToast(CharMessageToast model)
        {
            ToastNotificationModel toastNotificationModel = new();
            try
            {
                if (model.chatMsgComponent.creatorsName?.ToLower() == "system" || model.chatMsgComponent?.dorrivoId != GlobalInstance.DorrivoId)
                {
                    return null;
                }

                if (ValidateToastNotificationDisplay(model, toastNotificationModel))
                {
                    return toastNotificationModel;
                }

                toastNotificationModel.IsNewMessage = true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "ToastMessage", ex, methodName: nameof(MessageToast));
            }

            return toastNotificationModel;
        }

        /// <summary>
        /// Senders qualify when they are in memberList, or always in classroom mode; the current
        /// user's own messages get no toast fields. Returns true only for a guest's own message,
        /// which makes MessageToast stop early.
        /// </summary>
        private bool ValidateToastNotificationDisplay(CharMessageToast model, ToastNotificationModel toastNotificationModel)
        {
            if (IsShowToastNotification(model) || model.isClassRoomMode)
            {
                if (model.chatMsgComponent?.createdBy != BaseGlobalVariables.Instance.UserProfile?._id)
                {
                    if (BaseGlobalVariables.Instance.UserProfile == null && DorriVoConstant.GuestUserId != null)
                    {
                        if (model.chatMsgComponent?.createdBy == DorriVoConstant.GuestUserId)
                        {
                            return true;
                        }
                    }
                    PrivateToastMessage(model, toastNotificationModel);
                }
            }

            return false;
        }

        private bool IsShowToastNotification(CharMessageToast model)
        {
            return model.memberList != null && model.memberList.Any(x => x._id == model.chatMsgComponent.createdBy);
        }

        /// <summary>
        /// The message text is always set. The chat notification is turned off when the group
        /// thread is the visible one and either classroom mode is on or All is the selected
        /// participant; otherwise IsShowChatNotifyValidation decides.
        /// </summary>
        private static void PrivateToastMessage(CharMessageToast model, ToastNotificationModel toastNotificationModel)
        {
            var msg = GetToastMessage(model);
            if (ValidateClassModeToast(model) || ValidateSelectedParticipantAll(model))
            {
                toastNotificationModel.ShowChatNotification = false;
                toastNotificationModel.IsDocumentDownloaded = false;
            }
            else
            {
                toastNotificationModel.ShowChatNotification = IsShowChatNotifyValidation(model);
            }

            toastNotificationModel.DocumentSavedMessage = msg;
        }

        /// <summary>
        /// All is selected, the message is in the group thread and chats are visible.
        /// </summary>
        private static bool ValidateSelectedParticipantAll(CharMessageToast model)
        {
            return model.selectedPrivateParticipant?.participantName == Resources.StrAll && model.chatMsgComponent?.threadId == model.groupThreadId
                && model.isChatsVisible;
        }

        private static bool ValidateClassModeToast(CharMessageToast model)
        {
            return model.isClassRoomMode && model.chatMsgComponent?.threadId == model.groupThreadId
                && model.isChatsVisible;
        }

        /// <summary>
        /// Shows the notification when All is selected and the message is not in the group thread,
        /// when the selected participant is not the sender, or when the message is not in the
        /// current thread. Example: a private chat with sender S selected and the message in the
        /// current thread gives false.
        /// </summary>
        private static bool IsShowChatNotifyValidation(CharMessageToast model)
        {
            return (model.selectedPrivateParticipant?.participantName == Resources.StrAll && model.chatMsgComponent?.threadId != model.groupThreadId)
                        || (model.selectedPrivateParticipant?._id != model.chatMsgComponent.createdBy || model.chatMsgComponent?.threadId != model.currentThreadId);
        }

        /// <summary>
        /// Messages in the group thread use GroupMessageNotification and others use
        /// PrivateMessageNotification, both formatted with the sender's first and last name.
        /// </summary>
        private static string GetToastMessage(CharMessageToast model)
        {
            return string.Format(model.chatMsgComponent?.threadId == model.groupThreadId
                                ? Resources.GroupMessageNotification
                                : Resources.PrivateMessageNotification, model.chatMsgComponent?.creatorsName, model.chatMsgComponent?.creatorsLName);

        }
        #endregion

        #region Chat Private Chat
        /// <summary>
        /// Create and get if Chat Window Exit
        /// </summary>
        /// <param name="model"></param>
        public async Task<PrivateChatThreadModel> CreatePrivateChatThread(IDialogService dialogService, CreatePvtChat model)
        {
            PrivateChatThreadModel privateChatThreadModel = new();
            try
            {
                if (!string.Equals(model.selectedPrivateParticipant?.participantName, Resources.StrAll, StringComparison.Ordinal))
                {
                    await CreateChatThread(model, privateChatThreadModel).ConfigureAwait(true);
                }
                else
                {
                    UpdateChatThreadForGroup(model, privateChatThreadModel);
                }

                await GetChatForPrivateChat(dialogService, model, privateChatThreadModel).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }

            return privateChatThreadModel;
        }

        /// <summary>
        /// Loads history only when a thread id is known or All is selected. The page is
        /// model.chatsCurrentPage, which also becomes HistoryCurrentPage through
        /// GetChatHistoryByThreadId. The copied list starts empty, so the result holds only the
        /// page loaded.
        /// </summary>
        private async Task GetChatForPrivateChat(IDialogService dialogService, CreatePvtChat model, PrivateChatThreadModel privateChatThreadModel)
        {
            if (!string.IsNullOrEmpty(model.currentThreadId) || model.selectedPrivateParticipant?.participantName == Resources.StrAll)
            {
                var privateChatList = new ObservableCollection<ChatMessageDto>();

                var chatRelatedDetails = new ChatRelatedDetails()
                {
                    ChatThreadId = model.currentThreadId,
                    ChatList = new ObservableCollection<ChatMessageDto>(privateChatList),
                    IsChatAttachmentEnable = model.isChatAttachmentEnable,
                    PreviewAndDownloadAccess = model.previewAndDownloadAccess,
                    LocalFolder = model.localFolder
                };

                ChatHistoryModel getChatHistory = await GetChatHistoryByThreadId(dialogService, chatRelatedDetails, model.chatsCurrentPage, false, model.chatParticipantList).ConfigureAwait(true);
                Logger.Instance.Info(_entityIdentification, $"Group ChatThread with Name: {model.selectedPrivateParticipant?.participantName} created.", true, nameof(GetChatForPrivateChat));

                if (getChatHistory.ChatMessages == null)
                {
                    privateChatList = new ObservableCollection<ChatMessageDto>();
                }
                else
                {
                    privateChatList.AddRange(getChatHistory.ChatMessages);
                }

                privateChatThreadModel.AttachmentList = getChatHistory?.AttachmentList ?? [];
                privateChatThreadModel.chatList = privateChatList;
                privateChatThreadModel.CurrentThreadId = model.currentThreadId;
                privateChatThreadModel.IsMoreChatAvailable = getChatHistory.IsMoreChatAvailable;
            }
        }

        /// <summary>
        /// The All entry's _id in the participant list is used as the thread id; when that is
        /// absent or empty, groupThreadId is used.
        /// </summary>
        private static void UpdateChatThreadForGroup(CreatePvtChat model, PrivateChatThreadModel privateChatThreadModel)
        {
            privateChatThreadModel.IsGroupChat = true;
            model.currentThreadId = model.chatParticipantList?.FirstOrDefault(x => x.participantName == Resources.StrAll)?._id;
            if (string.IsNullOrEmpty(model.currentThreadId))
            {
                model.currentThreadId = model.groupThreadId;
                Logger.Instance.Info(_entityIdentification, $"Current ChatThread set to GroupThread Id on selection of All where Chat Thread Name is: {privateChatThreadModel.CurrentChatName} .", true, nameof(UpdateChatThreadForGroup));
            }

            privateChatThreadModel.CurrentChatName = model.groupChatName;
        }

        /// <summary>
        /// Members are the current user, or the guest id when there is no profile, and the
        /// participant, whose id is also the context. A result with null Data sets nothing, so the
        /// model keeps its previous currentThreadId.
        /// </summary>
        private async Task CreateChatThread(CreatePvtChat model, PrivateChatThreadModel privateChatThreadModel)
        {
            CreateChatThreadRequestModel createChatModel = new()
            {
                context = model.selectedPrivateParticipant?._id,
                name = model.selectedPrivateParticipant?.participantName,
                admins = [],
                members = []
            };

            string currentUserId = GlobalInstance.UserProfile != null ? GlobalInstance.UserProfile._id : DorriVoConstant.GuestUserId;
            createChatModel.admins.Add(currentUserId);
            createChatModel.members.AddRange([currentUserId, createChatModel.context]);

            ServiceResult<ChatThread> serviceResult = await _chatService
                        .CreateChatThread(createChatModel, GAConstants.GA_Chat, GAConstants.GA_Chat).ConfigureAwait(true);

            if (serviceResult.Data != null)
            {
                UpdatePrivateChatThead(model, privateChatThreadModel, serviceResult);
                Logger.Instance.Info(_entityIdentification, $"Private ChatThread with Name: {createChatModel.name} created.", true, nameof(CreateChatThread));
            }
        }

        /// <summary>
        /// Stores the thread and its id on both the result and the request model. The name is the
        /// participant's name, or the group chat name when the participant is All.
        /// </summary>
        private static void UpdatePrivateChatThead(CreatePvtChat model, PrivateChatThreadModel privateChatThreadModel, ServiceResult<ChatThread> serviceResult)
        {
            privateChatThreadModel.ChatThread = serviceResult.Data;
            privateChatThreadModel.CurrentThreadId = serviceResult.Data._id;
            model.currentThreadId = serviceResult.Data._id;
            privateChatThreadModel.CurrentChatName = model.selectedPrivateParticipant?.participantName != Resources.StrAll ?
                model.selectedPrivateParticipant?.participantName : model.groupChatName;
            privateChatThreadModel.IsGroupChat = false;
        }

        /// <summary>
        /// A null AppConfig counts as disabled.
        /// </summary>
        private bool IsPrivateChatEnabled()
        {
            return BaseGlobalVariables.Instance.AppConfig?.isPrivateChatEnabled ?? false;
        }

        /// <summary>
        /// Reconciles the caller's participant list with the server's participant threads. It
        /// removes members no longer present, adds new ones, renames changed ones and makes sure an
        /// All entry exists. A null caller list is built from the server data first. The returned
        /// dropdown state is the opposite of the one passed in.
        /// </summary>
        public async Task<ParticipantForPrivateChatModel> GetParticipantForPvtChat(string groupThreadId, ObservableCollection<MemberInfo> chatParticipantList, bool isParticipantDropDownOpen)
        {
            ParticipantForPrivateChatModel multipleParticipantDetails = new();
            MemberInfo selectedPrivateParticipant = null;
            string selectedParticipantName = string.Empty;
            try
            {
                multipleParticipantDetails = await GetParticipantForPrivateChat(groupThreadId).ConfigureAwait(true);

                // No participant threads (private chat off or the request refused) gives no result,
                // so the caller keeps its participant list.
                if (multipleParticipantDetails?.ParticipantsChatThreads == null) { return null; }

                chatParticipantList ??= GetChatParticipantList(multipleParticipantDetails);

                var participantMembers = multipleParticipantDetails.ParticipantsChatThreads?.Select(x => x.memberInfo)?.ToList();

                // New members are server entries whose id matches nothing in the list. Example: a
                // list [All, A] with server entries [A, B] gives [B].
                var newMembers = participantMembers?.
                    Where(p => chatParticipantList.All(p2 => p2?._id != p._id && p.participantName != Resources.StrAll))?.ToList();

                // Changed members are server entries whose id is in the list with a different
                // first or last name.
                var modifyMembers = participantMembers.Where(newMem => chatParticipantList?.Any(x => x._id == newMem?._id && (x.name != newMem?.name
                || x.lname != newMem?.lname)) == true).ToList();
                // Removal runs before the additions, so only entries that were already listed can
                // be removed.
                selectedParticipantName = RemoveMemberFromPrivateList(chatParticipantList, participantMembers, selectedParticipantName, ref selectedPrivateParticipant);
                AddNewMembersToChat(newMembers, groupThreadId, chatParticipantList);
                UpdateModifyMember(chatParticipantList, modifyMembers);

                multipleParticipantDetails.FilteredChatParticipantList = chatParticipantList;
                multipleParticipantDetails.SearchText = string.Empty;
                multipleParticipantDetails.IsParticipantFound = chatParticipantList.Any();
                multipleParticipantDetails.ChatParticipantList = chatParticipantList;
                // Without a ticked member being removed, the first entry in the list is selected.
                multipleParticipantDetails.SelectedPrivateParticipant = selectedPrivateParticipant ?? chatParticipantList.FirstOrDefault();
                multipleParticipantDetails.SelectedParticipantName = selectedParticipantName;
                multipleParticipantDetails.IsParticipantDropDownOpen = !isParticipantDropDownOpen;
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(_entityIdentification, "Chat thread not found", nameof(GetChatParticipantList), exc, methodName: nameof(GetParticipantForPvtChat));
            }

            return multipleParticipantDetails;
        }

        /// <summary>
        /// Removes listed members that the server no longer returns. The All entry is kept whenever
        /// the server returns at least one participant. When a removed member was ticked, selection
        /// moves to the new first entry. Example: a list [All, A ticked, B] with server entries [B]
        /// removes A and selects All.
        /// </summary>
        private static string RemoveMemberFromPrivateList(ObservableCollection<MemberInfo> chatParticipantList,
                                                        List<MemberInfo> newMemberList,
                                                        string selectedParticipantName,
                                                        ref MemberInfo selectedPrivateParticipant)
        {
            var singleRemove = chatParticipantList != null ? chatParticipantList.Where(p => newMemberList.All(p2 => p2._id != p._id && p.participantName != Resources.StrAll))?.ToList() : null;
            if (singleRemove != null && singleRemove.Any())
            {
                foreach (var member in singleRemove)
                {
                    chatParticipantList?.Remove(member);
                    if (member.IsTick)
                    {
                        selectedParticipantName = chatParticipantList?.FirstOrDefault()?.participantName;
                        selectedPrivateParticipant = chatParticipantList?.FirstOrDefault();
                    }
                }
            }

            return selectedParticipantName;
        }

        /// <summary>
        /// Returns a model with null ParticipantsChatThreads when private chat is off or the
        /// request fails. IsMultipleParticipant is true for more than two entries.
        /// </summary>
        private async Task<ParticipantForPrivateChatModel> GetParticipantForPrivateChat(string groupThreadId)
        {
            ParticipantForPrivateChatModel multipleParticipantDetails = new();
            if (!IsPrivateChatEnabled()) { return multipleParticipantDetails; }

            var getChatParticipant = await _chatService.GetAllChatParticipant(groupThreadId, GAConstants.GA_Chat, GAConstants.GA_ChatData).ConfigureAwait(true);

            if (getChatParticipant?.Data == null || getChatParticipant.HasError) { return multipleParticipantDetails; }

            multipleParticipantDetails.IsMultipleParticipant = getChatParticipant.Data.Count > 2;
            multipleParticipantDetails.ParticipantsChatThreads = new ObservableCollection<MemberThreadInfo>(getChatParticipant.Data);
            return multipleParticipantDetails;
        }

        /// <summary>
        /// After adding the new members, inserts an All entry with groupThreadId as its id at index
        /// 0 if none exists.
        /// </summary>
        private void AddNewMembersToChat(List<MemberInfo> newMembers, string groupThreadId, ObservableCollection<MemberInfo> chatParticipantList)
        {
            AddMemberToParticipantList(newMembers, chatParticipantList);
            MemberInfo allParticipant = new()
            {
                name = Resources.StrAll,
                _id = groupThreadId,
                lname = string.Empty,
                phoneNo = string.Empty,
                participantName = Resources.StrAll
            };

            if (chatParticipantList.All(x => x.participantName != Resources.StrAll))
            {
                chatParticipantList.Insert(0, allParticipant);
            }
        }

        /// <summary>
        /// participantName is built as "name lname"; for example, name X with an empty lname gives
        /// "X ".
        /// </summary>
        private static void AddMemberToParticipantList(List<MemberInfo> newMembers, ObservableCollection<MemberInfo> chatParticipantList)
        {
            if (newMembers.Any())
            {
                foreach (var newMember in newMembers)
                {
                    newMember.participantName = newMember.name + " " + newMember.lname;
                }

                chatParticipantList.AddRange(new ObservableCollection<MemberInfo>(newMembers));
            }
        }

        /// <summary>
        /// Maps each thread's memberInfo with AutoMapper; a null details object gives an empty
        /// list.
        /// </summary>
        private ObservableCollection<MemberInfo> GetChatParticipantList(ParticipantForPrivateChatModel multipleParticipantDetails)
        {
            if (multipleParticipantDetails?.ParticipantsChatThreads != null)
            {
                return new ObservableCollection<MemberInfo>(multipleParticipantDetails.ParticipantsChatThreads.Select(memberResult => Mapper.Map<MemberInfo>(memberResult?.memberInfo)).ToList());
            }

            return [];
        }
        #endregion

        #region Chat Create Chat Thread

        /// <summary>
        /// Convert Chat Thread to Chat View model
        /// </summary>
        /// <param name="chatThread"></param>
        public ChatThreadDto ConvertChatThreadToChatViewModel(ChatThread chatThread)
        {
            try
            {
                if (chatThread == null)
                {
                    return new ChatThreadDto();
                }

                var callUserDetails = new ObservableCollection<CallUserDto>();

                AddMemberInfo(chatThread, callUserDetails);
                var totalCount = chatThread.members?.Count + 1;
                string members = totalCount + (chatThread.members?.Count + 1 <= 1 ? " member" : " members");
                ChatThreadDto chatThreadDto = new()
                {
                    Id = chatThread._id,
                    ChatMessages = null,
                    Admins = chatThread.admins,
                    Status = chatThread.status,
                    Name = chatThread.FullName,
                    Context = chatThread.context,
                    CreatedBy = chatThread.createdBy,
                    TenantId = chatThread.tenantId,
                    COn = chatThread.cOn,
                    MOn = chatThread.mOn,
                    Members = callUserDetails,
                    UnreadCount = chatThread.unreadCount,
                    GroupMembersCount = members,
                    IsRestrictedChat = chatThread.isRestrictedChat,
                    LastMessageId = chatThread.lastMessageId
                };

                UpdateChatMoreOptions(chatThreadDto);
                return chatThreadDto;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
                return null;
            }
        }

        /// <summary>
        /// Appends entries to meet with and without video, plus View profile for "u-" threads. Each
        /// call appends its entries again.
        /// </summary>
        public void UpdateChatMoreOptions(ChatThreadDto chatThreadDto)
        {
            if (chatThreadDto != null)
            {
                chatThreadDto.ContextMenuCollection ??= [];

                chatThreadDto.ContextMenuCollection.Add(new Entities.Ui.Login.ContextMenuData
                {
                    Label = Resources.str_MeetwithVideo,
                    Name = Constants.MeetWithVideo
                });

                chatThreadDto.ContextMenuCollection.Add(new Entities.Ui.Login.ContextMenuData
                {
                    Label = Resources.strMeetWithoutVideo,
                    Name = Constants.MeetWithoutVideo
                });

                if (chatThreadDto?.Context?.StartsWith("u-") == true)
                {
                    chatThreadDto.ContextMenuCollection.Add(new Entities.Ui.Login.ContextMenuData
                    {
                        Label = Resources.strViewProfile,
                        Name = Constants.ViewProfile
                    });
                }
            }
        }

        /// <summary>
        /// Id and UserId both take member._id. Admin marks appear only in threads of more than two
        /// members, and a null isDataProtection counts as false.
        /// </summary>
        private static void AddMemberInfo(ChatThread chatThread, ObservableCollection<CallUserDto> callUserDetails)
        {
            if (chatThread.members != null && chatThread.members.Any())
            {
                var membersDetails = chatThread.members.Select(
                    member => new CallUserDto
                    {
                        Id = member._id,
                        UserId = member._id,
                        Email = member.email,
                        Name = member.FullName,
                        PhoneNo = member.phoneNo,
                        IsAdminVisible = chatThread.members.Count > 2 && chatThread.admins.Contains(member._id),
                        Status = member.status,
                        TenantId = member.tenantId,
                        IsDataProtection = member.isDataProtection ?? false,
                        IsOTT = member.isOTT,
                        ProfilePicture = GetProfilePictureFromId(member)
                    });

                callUserDetails.AddRange(membersDetails);
            }
        }

        /// <summary>
        /// The picture URL is baseurl plus path; a missing imageMeta or a blank path gives the
        /// placeholder.
        /// </summary>
        private static string GetProfilePictureFromId(Member member)
        {
            return member.imageMeta == null || string.IsNullOrWhiteSpace(member.imageMeta.path)
                ? Constants.NoProfilePic : member.imageMeta.baseurl + member.imageMeta.path;
        }
        #endregion

        #region Scroll Thread

        /// <summary>
        /// Requests the next thread page for list scrolling and returns the raw service result, or
        /// null after an exception. The first call asks for page 1.
        /// </summary>
        public async Task<ServiceResult<ChatThreadResponse>> ScrollThreadMethod(string eventCategory = null, string eventAction = null)
        {
            try
            {
                // Thread scrolling keeps its own page, apart from message history's
                // HistoryCurrentPage.
                _threadScrollPage++;
                return await _chatService.GetChatThreads(_threadScrollPage, GAConstants.GA_Chat, GAConstants.GA_ChatData);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
                return null;
            }
        }

        #endregion

        #region Values Reset
        /// <summary>
        /// Runs on logout. CancelAsync only sets the worker's cancellation request; the paging loop
        /// ends on _chatsMoreRecords or an empty access token. Page counters return to their start
        /// values and paging is allowed again, but the global cache is not cleared here.
        /// </summary>
        public void ResetValues()
        {
            try
            {
                if (_moreChatMessagesLoader != null)
                {
                    _moreChatMessagesLoader.CancelAsync();
                }

                _chatList = null;

                _chatsCurrentPage = -1;
                _threadScrollPage = 0;
                _chatsBackgroundStarted = false;
                _chatsMoreRecords = true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        #endregion

        #region Background Worker for load more chats While on chat tab

        private void OnChats_DoWork(object sender, DoWorkEventArgs e)
        {
            _chatsBackgroundStarted = true;
            // Dispatcher.Invoke runs this async lambda on the UI thread and returns at the
            // lambda's first await. DoWork therefore ends early, and RunWorkerCompleted can fire
            // while later pages are still being fetched on the UI thread, so the lambda sends the
            // chat list's refresh itself once paging ends.
            Application.Current.Dispatcher.Invoke(async () =>
            {
                // Each pass raises the page and fetches it. The loop stops when the server reports
                // no more pages, when a fetch fails or when the access token is cleared. Example:
                // after page 0 reports moreAvailable, it requests pages 1, 2 and so on until a
                // page reports false.
                while (_chatsMoreRecords && !string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    try
                    {
                        _chatsCurrentPage++;
                        // nextSet true skips the cache shortcut and the dialog-based parsing.
                        // Because _chatsBackgroundStarted is true, this call does not start
                        // another run.
                        await LoadChatsList(_dialogService, nextSet: true).ConfigureAwait(true);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "chats_DoWork", ex,
                            methodName: nameof(OnChats_DoWork));

                        _chatsMoreRecords = false;
                    }
                }

                // Cleared only here, after the loop, so a later LoadChatsList can start a new run.
                _chatsBackgroundStarted = false;
                Messenger.Default.Send(new HistoryRefresh(false, "chatMessages"));
            });
        }

        /// <summary>
        /// Can run before the dispatcher loop finishes, as explained in OnChats_DoWork; the list
        /// refresh at the end of paging is sent by the loop itself.
        /// </summary>
        private void OnChats_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Messenger.Default.Send(new ContactRefresh("chatMessages"));
        }
        #endregion
        /// <summary>
        /// Copies first and last name onto listed members with the same id; ids not in the list are
        /// skipped.
        /// </summary>
        private void UpdateModifyMember(ObservableCollection<MemberInfo> chatParticipantList, List<MemberInfo> modifyMembers)
        {
            if (modifyMembers == null || !modifyMembers.Any())
            {
                return;
            }

            foreach (var member in modifyMembers)
            {
                var existinglist = chatParticipantList.FirstOrDefault(x => x._id == member._id);
                if (existinglist is not null)
                {
                    existinglist.name = member.name;
                    existinglist.lname = member.lname;
                }
            }
        }

        #region Extra Model valilidations

        /// <summary>
        /// Fills the model's date and time for a system message: Date uses ToShortDateString on cOn
        /// as stored, while Time uses local time. Recording messages get the start or end text, and
        /// others return the message as sent.
        /// </summary>
        private string GetParticipantJoinMessage(ChatDetails details, ChatDetailsViewModel model)
        {
            model.Date = details.messageDetail.cOn.ToShortDateString();
            model.StringDate = FormatDateInCall(details.messageDetail.cOn);
            model.Time = CommonUtility.GetCultureShortTimeFormat(details.messageDetail.cOn.ToLocalTime());
            if (details.messageDetail.systemComponent.action == "recording")
            {
                return GetSystemComponentMessage(details, model);
            }

            return details.messageDetail.systemComponent?.message;
        }

        /// <summary>
        /// An empty name takes the first member's name and is written back to the thread, and the
        /// result adds the count of the other members. Example: four members and an empty name give
        /// "&lt;first member&gt; +3 more".
        /// </summary>
        private string UpdateGroupChat(ChatThreadDto item)
        {
            item.Name = string.IsNullOrEmpty(item.Name) ? item.Members[0].Name : item.Name;
            return $"{item.Name} +{item.Members.Count - 1} more";
        }

        /// <summary>
        /// The known start and end messages become the resource text followed by the date and time,
        /// separated by two spaces; any other recording message is returned unchanged.
        /// </summary>
        private string GetSystemComponentMessage(ChatDetails details, ChatDetailsViewModel model)
        {
            if (details.messageDetail.systemComponent?.message == Constants.MeetingRecordingStarted)
            {
                return Resources.RecordingStaredMsg + "  " + model.StringDate + "  " + model.Time;
            }
            else if (details.messageDetail.systemComponent?.message == Constants.MeetingRecordingEnded)
            {
                return Resources.RecordingEndMsg + "  " + model.StringDate + "  " + model.Time;
            }
            else
            {
                return details.messageDetail.systemComponent?.message;
            }
        }

        /// <summary>
        /// True only for single chats whose other member is not in
        /// GlobalInstance.AllFavouriteList.contacts. A null favourites list or no other member
        /// gives false.
        /// </summary>
        private bool IsRowSelect(ChatThreadDto chatThreadModel)
        {
            if (chatThreadModel == null || !chatThreadModel.IsSingleChat)
            {
                return false;
            }
            var memberId = chatThreadModel.Members?.FirstOrDefault(x => x.Id != GlobalInstance.UserProfile?._id);
            if (memberId != null)
            {
                if (GlobalInstance.AllFavouriteList?.contacts != null &&
                    !GlobalInstance.AllFavouriteList.contacts.Any(x => x._id == memberId.Id))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Order of sources: a missing creator or thread id gives the placeholder, then the
        /// message's imageMeta, then the sender's picture in the cached thread, then a URL built
        /// from the endpoint constants and the creator id, ending in "/profile.png".
        /// </summary>
        private string GetProfilePicture(ChatDetails details)
        {
            if (details?.messageDetail?.createdBy == null || details.currentThreadId == null)
            {
                return Constants.NoProfilePic;
            }

            if (details.messageDetail.imageMeta != null)
            {
                return ServiceUtility.GetProfilePictureFromImageMeta(details.messageDetail.imageMeta);
            }

            var memberModel = GlobalInstance.AllChatMessagesModelList?.FirstOrDefault(x => x.Id == details.currentThreadId)?.Members?.
                                              FirstOrDefault(x => x.UserId == details.messageDetail.createdBy);

            return !string.IsNullOrEmpty(memberModel?.ProfilePicture) ? memberModel.ProfilePicture : string.IsNullOrWhiteSpace(details.messageDetail.createdBy) ? Constants.NoProfilePic : Constants.BaseEndPoint + Constants.GetProfilePicturesEndPoint + details.messageDetail.createdBy + "/profile.png";
        }

        /// <summary>
        /// Keeps the Yesterday or Today label from GetFormattedDates; any other day is shown as a
        /// full date with suffix.
        /// </summary>
        private string FormatDateInCall(DateTime DateToFormat)
        {
            string duration = CommonUtility.GetFormattedDates(DateToFormat);

            return duration.Equals(Resources.StrYesterday) || duration.Equals(Resources.lblMeetingTodayText) ? duration : CommonUtility.GetFullDateFormatWithSuffix(DateToFormat, true);
        }

        /// <summary>
        /// True for a thread whose only member is the current user; IsSingleChat treats such
        /// threads as not single.
        /// </summary>
        private bool IsStatusVisible(ChatThreadDto item)
        {
            if (item.Members.Count == 1 && item.Members.Any(x => x.Id == GlobalInstance.UserProfile?._id))
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
