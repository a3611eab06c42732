/*
 * Runs the chat panel shown during a call, reacting to app-wide messenger messages rather than
 * direct calls. The constructor registers handlers for connectivity, panel toggling, chat-box
 * refresh, notifications, member removal, thread/message refreshes and private-chat requests, and
 * every later action starts from one of these or from a bound command. GetChatThread or
 * ChatThreadRefresh fixes the group thread in _currentThreadId and GroupThreadId;
 * CreatePrivateChat switches to a one-to-one thread. Incoming messages are routed through
 * ChatMessageRefresh, which reorders the participant list, raises a toast or red dot, and shows
 * the message only if it belongs to the open thread. ResetControl and FreshCallReset clear this
 * shared state between rooms and calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using AutoMapper;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.ModelLayer.Chat.Interfaces;
using DorriVo.Entities.DTOs;
using NORVITRO.Utilities;
using NORVITRO.Services.Interfaces;
using NORVITRO.ModelLayer.Interfaces;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Messages;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Structs;
using DorriVo.Entities.Ui;
using DorriVo.ModelLayer.Shared;
using NORVITRO.Services.Models;
using NORVITRO.Views.Webinar;
using NORVITRO.ViewModels.Webinar;

namespace NORVITRO.ViewModels.Chat
{
    /// <summary>
    /// View model for the in-call chat panel. It keeps the current thread, the participant "To"
    /// list with its "All" entry, and the attachment list, on top of the state and helpers of
    /// ChatBaseViewModel.
    /// </summary>
    public class InCallChatViewModel : ChatBaseViewModel
    {
        /// <summary>
        /// Shared logging identity passed to every Logger call in this class, so its log lines
        /// carry this view model's name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        { EntityName = nameof(InCallChatViewModel) };

        /// <summary>
        /// Readonly and not set in the constructor, so it holds 0; GetChatHistory passes it as the
        /// page index to GetChatHistoryByThreadId.
        /// </summary>
        private readonly int _chatsCurrentPage;
        /// <summary>
        /// Id of the thread that sends, downloads, uploads and history loads target. It stays empty
        /// until GetChatThread, ChatThreadRefresh or CreatePrivateChat sets it. While it is empty,
        /// GetChatThread skips the history load and ShowSayHiOption does nothing.
        /// </summary>
        private string _currentThreadId = string.Empty;
        /// <summary>
        /// Fallback thread name for breakout rooms, taken from a "RoomSwitch" notification and
        /// cleared by ResetControl. UpdateChatNameForBreakoutRoom uses it only when a thread has no
        /// name.
        /// </summary>
        private string _breakOutChatName = string.Empty;
        /// <summary>
        /// Participant list the view shows. It is often the same instance as ChatParticipantList
        /// (SortToPanelList, CheckCurrentParticipantChat, an empty search), and becomes a separate
        /// filtered copy only while search text is set.
        /// </summary>
        private ObservableCollection<MemberInfo> _filtedChatParticipantList;

        public ObservableCollection<MemberInfo> FiltedChatParticipantList
        {
            get => _filtedChatParticipantList;
            set
            {
                _filtedChatParticipantList = value;
                RaisePropertyChanged(nameof(FiltedChatParticipantList));
            }
        }

        /// <summary>
        /// Expression-bodied commands like this build a new RelayCommand on every read of the
        /// property.
        /// </summary>
        public ICommand ViewOpenChatInfoCommand => new RelayCommand(ViewOpenChatInfoPage);

        public ICommand ViewCloseChatInfoCommand => new RelayCommand(ViewCloseChatInfoPage);

        public ICommand ViewCloseChatFilesCommand => new RelayCommand(ViewCloseChatFilesPage);

        public ICommand ViewOpenChatFilesCommand => new RelayCommand(ViewOpenChatFilesPage);

        /// <summary>
        /// Passes true as the command parameter, so SendChat receives it in place of whatever the
        /// send button would pass.
        /// </summary>
        public ICommand SayHiCommand => new RelayCommand(() => ChatSendButtonMethodAsync(true));

        /// <summary>
        /// Settable, unlike the other commands, because the constructor assigns it once;
        /// CheckChatSendButtonMethod executes it for the Enter key.
        /// </summary>
        public ICommand ChatSendButtonCommand { get; set; }

        public RelayCommand<System.Windows.Input.KeyEventArgs> CheckChatSendButtonCommand =>
            new RelayCommand<System.Windows.Input.KeyEventArgs>(CheckChatSendButtonMethod);

        /// <summary>
        /// _currentChatThread is read when the scroll event fires, not when the command is created,
        /// so paging follows whichever thread is open at that moment.
        /// </summary>
        public RelayCommand<ScrollChangedEventArgs> MessageScrollCommand => new RelayCommand<ScrollChangedEventArgs>(async (args) =>
        {
            await ScrollMessageCommandMethodAsync(args, _currentChatThread);
        });

        /// <summary>
        /// All handlers below are reached through these messenger registrations. Each message type
        /// maps to exactly one handler here. RefreshAttachmentVisible runs once at the end, after
        /// the send command exists.
        /// </summary>
        public InCallChatViewModel(IChatModel chatModel, IAttachmentModel attachmentModel,
            IMeetingDialogService dialogService, IJoinMeetingModel joiMeetingModel, IServiceUtility serviceUtility,
            IDirectCallingModel directCallingModel, ITaltalixCloudLoginModel taltalixCloudLoginModel,
            IChatService chatService, IConferenceService conferenceService) : base(chatModel, attachmentModel, dialogService, joiMeetingModel, serviceUtility, directCallingModel, taltalixCloudLoginModel, chatService, conferenceService)
        {
            MessengerInstance.Register<ChatNoInternetInfo>(this, NoInternetInfoReceived);
            MessengerInstance.Register<InChatMessage>(this, ShowChatsMethod);
            MessengerInstance.Register<RefreshChatBox>(this, RefreshChatBoxMethod);
            MessengerInstance.Register<ChatNotificationMessage>(this, InCallNotifications);
            MessengerInstance.Register<MemberInfo>(this, CheckCurrentParticipantChat);
            MessengerInstance.Register<ChatRefresh>(this, RefreshMessageReceived);
            MessengerInstance.Register<PrivateChat>(this, PrivateChatToPanel);

            // ModelClass wraps ChatSendButtonMethodAsync as the command the send button and the
            // Enter key both execute.
            ChatSendButtonCommand = new ModelClass(ChatSendButtonMethodAsync);
            RefreshAttachmentVisible();
        }

        /// <summary>
        /// Runs synchronously despite its name. It sends only when connected (IsConnectedToInternet
        /// is asked to notify on failure) and no earlier send is still in progress. The message
        /// goes to _currentThreadId, which CreatePrivateChat may have pointed at a private thread.
        /// </summary>
        private void ChatSendButtonMethodAsync(object commandParam)
        {
            try
            {
                if (IsConnectedToInternet(true) && !_isMessageInProgress)
                {
                    var dorrivoId = GlobalVariables.Instance.RoomDetails.dorrivoId;
                    // Group mode is chosen when no private participant is selected, the
                    // participant has no name, or its name equals the "All" resource. For example,
                    // a selected participant named "All" gives true, and one named "Ana" gives
                    // false.
                    var isGroupChat = SelectedPrivateParticipant?.name == null
                                      || SelectedPrivateParticipant?.name == Resources.StrAll;
                    SendChat(commandParam, _currentThreadId, isGroupChat, dorrivoId);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, GAConstants.GA_ChatMessage, ex);
            }
        }

        /// <summary>
        /// Enter sends the message only when Shift is not held and the text formatter is collapsed.
        /// Shift+Enter, or Enter while the formatter is expanded, is left unhandled and passes on
        /// to the text box.
        /// </summary>
        private void CheckChatSendButtonMethod(System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return && Keyboard.Modifiers != ModifierKeys.Shift &&
                    DorriVoTextFormatterViewModel.IsExpanded == false)
                {
                    ChatSendButtonCommand.Execute(null);
                    // Marking the key handled stops the text box from also treating this Enter as
                    // input after the send.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(CheckChatSendButtonMethod), ex);
            }
        }

        /// <summary>
        /// Work is queued on the UI dispatcher with BeginInvoke because the message may arrive on
        /// another thread. If Application.Current is null, nothing runs. Type strings other than
        /// the three below are ignored.
        /// </summary>
        private void RefreshMessageReceived(ChatRefresh model)
        {
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    switch (model.Type)
                    {
                        case "InCallChatThreadsRefresh":
                            // ChatThreadRefresh is not awaited, so it returns at its first
                            // incomplete await and AddNewChatThread may run before the thread
                            // switch below it has finished.
                            ChatThreadRefresh(model.ChatThread);
                            AddNewChatThread(model.ChatThread);
                            break;
                        case "InCallChatMessageUpdate":
                            ChatMessageDelete(model.ChatMsgComponent);
                            break;
                        case "InCallChatMessageRefresh":
                            ChatMessageRefresh(model.ChatMsgComponent);
                            break;
                    }
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(RefreshMessageReceived), exception);
                }
            }));
        }

        /// <summary>
        /// Adds the thread to the global thread list only when that list exists and holds no entry
        /// with the same id. A null list makes the check false through ?? false, so nothing is
        /// added.
        /// </summary>
        private void AddNewChatThread(DorriVo.Entities.ResponseModels.ChatThread chatThread, string meetingName = null)
        {
            if (GlobalInstance.AllChatMessagesModelList?.All(x => x.Id != chatThread?._id) ?? false)
            {
                var chatThreadDto = _chatModel.ConvertChatThreadToChatViewModel(chatThread);
                // The null check follows the conversion, so a null thread reaches
                // ConvertChatThreadToChatViewModel before this line rejects it.
                if (chatThreadDto == null || chatThread == null) return;
                AddNewUpdateChatThread(chatThreadDto, chatThread, meetingName);
            }
        }

        /// <summary>
        /// Names the new thread entry and then, through SetGroupCallandCustomChatThreadName,
        /// inserts it at the top of the global list.
        /// </summary>
        private void AddNewUpdateChatThread(ChatThreadDto chatThreadDto, DorriVo.Entities.ResponseModels.ChatThread chatThread, string meetingName = null)
        {
            if (chatThreadDto == null)
            {
                return;
            }

            // Only for meeting ids starting with "sm": the name comes from SetchatThreadName, and
            // if it is still empty the breakout-room name is used.
            if (BaseGlobalVariables.Instance.MeetingId != null && BaseGlobalVariables.Instance.MeetingId.StartsWith("sm"))
            {
                chatThreadDto.Name = SetchatThreadName(chatThread);
                UpdateChatNameForBreakoutRoom(chatThreadDto);
            }

            SetGroupCallandCustomChatThreadName(chatThread, chatThreadDto, meetingName);
        }

        /// <summary>
        /// Returns the thread's own name only when a group thread is known and this thread is a
        /// different one. When GroupThreadId is null or equals this thread's id, the meeting topic
        /// is returned instead.
        /// </summary>
        private string SetchatThreadName(DorriVo.Entities.ResponseModels.ChatThread chatThread)
        {
            return GroupThreadId != null && GroupThreadId != chatThread?._id ? chatThread?.name : chatThread?.meetingTopic;
        }

        /// <summary>
        /// A group-call thread (context "g-...") takes the caller's meeting name when one is given.
        /// Otherwise, a thread still named "Chat" gets a name built from its participants. The
        /// insert at index 0 runs in every case, so the newest thread appears first.
        /// </summary>
        private void SetGroupCallandCustomChatThreadName(DorriVo.Entities.ResponseModels.ChatThread chatThread, ChatThreadDto chatThreadDto, string meetingName)
        {
            if (IsGroupCall(chatThread) && !string.IsNullOrEmpty(meetingName))
            {
                chatThreadDto.Name = meetingName;
            }
            else if (chatThreadDto.Name == "Chat")
            {
                CustomChatThreadName(chatThreadDto);
            }

            GlobalInstance.AllChatMessagesModelList.Insert(0, chatThreadDto);
        }

        /// <summary>
        /// Formats the first member's name into the meeting-title resource. The only caller uses it
        /// when the thread has exactly one member, so index 0 exists.
        /// </summary>
        private string GetChatNameSingleMember(ObservableCollection<CallUserDto> members)
        {
            return string.Format(Resources.DorriVoMeetingTitle, members[0].Name);
        }

        /// <summary>
        /// chatThread is dereferenced without a null check. The path through AddNewChatThread has
        /// already returned on a null thread.
        /// </summary>
        private static bool IsGroupCall(DorriVo.Entities.ResponseModels.ChatThread chatThread)
        {
            return chatThread.context != null && chatThread.context.StartsWith("g-");
        }

        private void UpdateChatNameForBreakoutRoom(ChatThreadDto chatThreadDto)
        {
            if (chatThreadDto != null && string.IsNullOrEmpty(chatThreadDto.Name) && !string.IsNullOrEmpty(_breakOutChatName))
            {
                chatThreadDto.Name = _breakOutChatName;
            }
        }

        /// <summary>
        /// Builds a display name from the "To" list, skipping the current user and the "All" entry.
        /// The first such participant gives the base name, and the next one appends the summary
        /// suffix and ends the loop. If ChatParticipantList is null, the method returns before the
        /// final assignment, so the name stays "Chat" even when a single-member title was already
        /// built.
        /// </summary>
        private void CustomChatThreadName(ChatThreadDto chatThreadDto)
        {
            // For a one-member thread the builder starts with the meeting title, so the first
            // participant in the loop goes straight to the suffix branch instead of giving a base
            // name.
            var chatName = new StringBuilder();
            chatName.Append(chatThreadDto.Members.Count == 1 ? GetChatNameSingleMember(chatThreadDto.Members) : string.Empty);

            if (ChatParticipantList == null)
            {
                return;
            }

            foreach (var participant in ChatParticipantList.Where(x => x._id != GlobalInstance.UserProfile?._id && x.participantName != Resources.StrAll))
            {
                if (string.IsNullOrEmpty(chatName.ToString()))
                {
                    chatName.Append(participant.name);
                }
                else if (!(chatName.ToString().Contains("+")))
                {
                    // Only one summary suffix is ever added. The Contains("+") check and the break
                    // stop a second one. The count excludes one person from
                    // DorriVoConstant.ParticipantCount. For example, a ParticipantCount of 5
                    // gives " +4 more" after the existing thread name.
                    chatName.Append(chatThreadDto.Name + " +" + (DorriVoConstant.ParticipantCount - 1) + " more");
                    break;
                }
            }

            // If there are no other participants and the thread does not have exactly one member,
            // the builder is empty and the thread name becomes an empty string.
            chatThreadDto.Name = chatName.ToString();
        }

        /// <summary>
        /// Switches the panel to a new group thread for the current room. UpdateChatNameAsync runs
        /// first, while _currentThreadId still holds the old id, so it updates the thread being
        /// left. The switch then runs only when the thread belongs to this room (same dorrivoId)
        /// and differs from the current thread, so a repeated refresh for the same thread does
        /// nothing.
        /// </summary>
        private async Task ChatThreadRefresh(DorriVo.Entities.ResponseModels.ChatThread chatThreadData)
        {
            try
            {
                await UpdateChatNameAsync(chatThreadData);

                if (chatThreadData == null) return;
                if (chatThreadData.dorrivoId == GlobalInstance.RoomDetails?.dorrivoId &&
                    _currentThreadId != chatThreadData._id)
                {
                    // The id is stored before RefreshChatHistoryBasedOnThread because
                    // GetChatHistory reads _currentThreadId to choose which history to load.
                    _currentThreadId = chatThreadData._id;
                    GroupThreadId = chatThreadData._id;
                    UpdateChatName(chatThreadData);
                    UpdateCurrentChatThread(chatThreadData);
                    IsThreadForChatCalled = true;
                    // The history page goes back to 0 so that scroll paging starts again from the
                    // newest messages of the new thread.
                    _historyCurrentPage = 0;
                    Logger.Instance.Info(_entityIdentification, $"Checking Compilation Time --- NewThreadId Received : {chatThreadData._id}");
                    await RefreshChatHistoryBasedOnThread(chatThreadData);
                    SetChatName(chatThreadData.name);
                    SetGroupChatName(chatThreadData.name);
                    RefreshFileInfoContextMenu();
                    Logger.Instance.Info(_entityIdentification, $" Checking Compilation Time --- NewThreadId End {chatThreadData._id}");
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(ChatThreadRefresh), ex);
            }
        }

        /// <summary>
        /// An empty name shows the generic members label. The placeholder Constants.Chat is swapped
        /// for its localized text by ValidateChatName.
        /// </summary>
        private void SetChatName(string name)
        {
            CurrentChatName = !string.IsNullOrEmpty(name)
                ? ValidateChatName(name) : Resources.MembersForChat;
        }

        private void SetGroupChatName(string name)
        {
            GroupChatName = !string.IsNullOrEmpty(name)
                ? ValidateChatName(name) : Resources.MembersForChat;
        }

        /// <summary>
        /// Only an exact, case-sensitive match with Constants.Chat is replaced by the localized
        /// "chat" string; any other name passes through unchanged.
        /// </summary>
        private string ValidateChatName(string name)
        {
            return string.Equals(name, Constants.Chat) ? Resources.strChat : name;
        }

        /// <summary>
        /// Runs only when the thread exists and the visible participant list is not empty. The work
        /// is queued on the dispatcher, so it finishes after ChatThreadRefresh has moved on.
        /// </summary>
        private void UpdateChatName(DorriVo.Entities.ResponseModels.ChatThread chatThreadData)
        {
            if (chatThreadData != null && FiltedChatParticipantList != null && FiltedChatParticipantList.Any())
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
               {
                   try
                   {
                       // Passes false so this background refresh of participants never opens the
                       // participant dropdown.
                       await GetParticipantForPvtChat(false);
                       if (chatThreadData.members == null)
                       {
                           chatThreadData.members = new List<DorriVo.Entities.ResponseModels.Member>();
                       }
                       // Each participant other than the "All" entry and the current user is
                       // mapped with AutoMapper and appended to the thread's members.
                       // AddNewChatThread then inserts the thread into the global list only if it
                       // is not already there.
                       foreach (var participant in FiltedChatParticipantList.Where(x => x?.participantName != Resources.StrAll && x?._id != GlobalInstance.UserProfile?._id))
                       {
                           var member = Mapper.Map<DorriVo.Entities.ResponseModels.Member>(participant);
                           chatThreadData.members.Add(member);
                       }

                       AddNewChatThread(chatThreadData);
                   }
                   catch (Exception ex)
                   {
                       Logger.Instance.Error(_entityIdentification, ex, nameof(UpdateChatName));
                   }
               }));
            }
        }

        /// <summary>
        /// While a specific private participant is selected, it returns at once, so a group-thread
        /// change does not replace the private conversation on screen.
        /// </summary>
        private Task RefreshChatHistoryBasedOnThread(DorriVo.Entities.ResponseModels.ChatThread chatThreadData)
        {
            if (SelectedPrivateParticipant != null && SelectedPrivateParticipant.name != Resources.StrAll) return Task.CompletedTask;
            var chatcurrentIthreadId = ChatParticipantList?.FirstOrDefault(x => x.participantName == Resources.StrAll);
            if (chatcurrentIthreadId != null)
            {
                // Points the "All" entry at the new group thread, so choosing "All" later targets
                // the thread just switched to.
                chatcurrentIthreadId._id = chatThreadData._id;
            }

            // The list is cleared first so that GetChatHistory's snapshot, and the screen, do not
            // carry messages from the old thread.
            ChatList = new ObservableCollection<ChatMessageDto>();
            GetChatHistory();

            // The history load started by GetChatHistory is not awaited here; this task completes
            // as soon as the load has been started.
            return Task.CompletedTask;
        }
        /// <summary>
        /// Loads the first page of history for _currentThreadId. Dispatcher.Invoke with an async
        /// lambda returns at the first await, so the caller does not wait for the result.
        /// </summary>
        protected virtual void GetChatHistory()
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    var chatRelatedDetails = new ChatRelatedDetails
                    {
                        ChatThreadId = _currentThreadId,
                        ChatList = new ObservableCollection<ChatMessageDto>(ChatList),
                        IsChatAttachmentEnable = IsChatAttachmentEnable,
                        LocalFolder = _localFolder,
                        PreviewAndDownloadAccess = PreviewAndDownloadAccess,
                    };
                    var chatsHistoryModel = await _chatModel.GetChatHistoryByThreadId(DialogService, chatRelatedDetails,
                        _chatsCurrentPage, false, ChatParticipantList);
                    // The lists and counts are replaced only when the model returns messages. A
                    // null result keeps the current list, and the empty-history flags below are
                    // still recomputed from it.
                    if (chatsHistoryModel?.ChatMessages != null)
                    {
                        ChatList = chatsHistoryModel.ChatMessages;
                        AttachmentList = chatsHistoryModel.AttachmentList;
                        IsMoreChatAvailable = chatsHistoryModel.IsMoreChatAvailable;
                        TotalFileAttachmentCount = chatsHistoryModel.AttachmentList?.Count ?? 0;
                        IsThereNoFileAttachments = !(chatsHistoryModel.AttachmentList?.Count > 0);
                    }

                    // A null ChatList makes this false, so NoChatHistoryFound is false and
                    // IsChatHistoryFound is true.
                    NoChatHistoryFound = !(ChatList?.Any()) ?? false;
                    IsChatHistoryFound = !NoChatHistoryFound;
                }
                catch (Exception e)
                {
                    Logger.Instance.Error(_entityIdentification, e, nameof(GetChatHistory));
                }
            }));
        }
        /// <summary>
        /// The model updates ChatList and AttachmentList. AttachmentList.Count is then read
        /// directly, so AttachmentList must not be null here.
        /// </summary>
        private void ChatMessageDelete(DorriVo.Entities.ResponseModels.Message chatMsgComponent)
        {
            _chatModel.ChatMessageDelete(chatMsgComponent, ChatList, AttachmentList);
            TotalFileAttachmentCount = AttachmentList.Count;
            RefreshFileInfoContextMenu();
        }

        /// <summary>
        /// Opening the info page closes the files page, so only one side panel shows at a time.
        /// </summary>
        private void ViewOpenChatInfoPage()
        {
            try
            {
                IsChatFilesVisible = false;
                IsChatInfoVisible = true;
                IsMemberExpander = true;
                // Invite is enabled only for group contexts ("g-...") whose group in
                // AllUsersGroupModelList has the current user as UserId. An unknown group id or a
                // non-group thread disables it.
                if (_currentChatThread?.Context != null && (_currentChatThread?.Context).StartsWith("g-"))
                {
                    var groupInfo = GlobalInstance.AllUsersGroupModelList.FirstOrDefault
                        (x => x.Id == _currentChatThread.Context);
                    IsInviteEnabled = groupInfo != null && groupInfo.UserId == GlobalInstance.UserProfile?._id;
                }
                else
                {
                    IsInviteEnabled = false;
                }
                // Tells other view models which property changed, so they can refresh
                // IsInviteEnabled.
                MessengerInstance.Send(new UpdateRecentsViewModelMessage
                { PropertyName = nameof(IsInviteEnabled) });
            }
            catch (Exception ex1)
            {
                Logger.Instance.Error(_entityIdentification, ex1, nameof(ViewOpenChatInfoPage));
            }
        }

        /// <summary>
        /// Opening the files page closes the info page and the participant dropdown. The counts are
        /// recomputed only when an attachment list exists; otherwise they keep their previous
        /// values.
        /// </summary>
        private void ViewOpenChatFilesPage()
        {
            IsChatFilesVisible = true;
            IsChatInfoVisible = false;
            IsParticipantDropDownOpen = false;
            if (AttachmentList != null)
            {
                TotalFileAttachmentCount = AttachmentList.Count;
                IsThereNoFileAttachments = !AttachmentList.Any();
            }
        }

        private void ViewCloseChatFilesPage()
        {
            IsChatFilesVisible = false;
        }

        /// <summary>
        /// Sends "ChatWindowClose". InCallNotifications in this class also receives it, passes it
        /// on to OtherInCallNotifications, and ignores it there because it matches no case.
        /// </summary>
        private void CloseChatsWindow()
        {
            MessengerInstance.Send(new ChatNotificationMessage
            { FunctionName = "ChatWindowClose" });
        }

        private void ViewCloseChatInfoPage()
        {
            IsChatInfoVisible = false;
        }

        /// <summary>
        /// Only sets the flag; nothing here clears it.
        /// </summary>
        private void NoInternetInfoReceived(ChatNoInternetInfo noInternetInfo)
        {
            IsInternetRequiredCheck = true;
        }

        /// <summary>
        /// Handles one incoming message. A null message is ignored. If no group thread has been
        /// loaded yet, the thread is fetched first so that the thread comparisons below have ids to
        /// compare. The order is: participant reordering and red dots, then toast or red dot, then
        /// display, then last-message bookkeeping.
        /// </summary>
        private async Task ChatMessageRefresh(DorriVo.Entities.ResponseModels.Message chatMsgComponent)
        {
            if (chatMsgComponent == null)
            {
                return;
            }

            try
            {
                Logger.Instance.Info(_entityIdentification, $"Checking Compilation Time--- New message received");
                if (!IsThreadForChatCalled || string.IsNullOrEmpty(GroupThreadId) || string.IsNullOrEmpty(_currentThreadId))
                {
                    await GetChatThread();
                }

                SortToPanelList(chatMsgComponent);

                ValidateToastDisplay(chatMsgComponent);

                // The message is added to the visible conversation only if IsValidChatThread
                // accepts it. Messages for other threads only raise notifications.
                if (IsValidChatThread(chatMsgComponent)) await DisplayChatMessage(chatMsgComponent, _currentChatThread);

                UpdateLastMessageId(chatMsgComponent, _currentThreadId);
                // Reset after each processed message, so the participant popup closes after an
                // update.
                _isPopupStaysOpen = false;
                RefreshFileInfoContextMenu();
                Logger.Instance.Info(_entityIdentification, $"Checking Compilation Time --- New message Processed --- Time Take--");
            }
            catch (InvalidOperationException iex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(ChatMessageRefresh), iex);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(ChatMessageRefresh), e);
            }
        }

        /// <summary>
        /// Requires the message's thread id to equal _currentThreadId and the chat panel to be
        /// visible. The current thread must then either have the message's context or be named
        /// "all" or "chat" in any case. For example, with the panel open, a message on thread T
        /// with context "g-1" is shown when the current thread is T named "All", even if the
        /// current context is null.
        /// </summary>
        private bool IsValidChatThread(DorriVo.Entities.ResponseModels.Message chatMsgComponent)
        {
            return chatMsgComponent?.threadId == _currentThreadId &&
                   ((IsChatsVisible &&
                   _currentChatThread?.Context == chatMsgComponent?.context) ||
                   ((IsChatsVisible) &&
                   (_currentChatThread?.Name?.ToLower() == "all" ||
                   _currentChatThread?.Name?.ToLower() == "chat")));
        }

        private void ValidateToastDisplay(DorriVo.Entities.ResponseModels.Message chatMsgComponent)
        {
            try
            {
                // A message with no dorrivoId is ignored unless it belongs to the group thread.
                if (chatMsgComponent.dorrivoId == null && chatMsgComponent.threadId != GroupThreadId)
                {
                    return;
                }

                // Non-system messages in classroom mode, or when private chat is enabled, go
                // through the toast-or-red-dot choice. All others go to ValidateToShowRedDot,
                // which also rejects system messages, so a system message never raises any
                // notification.
                if (chatMsgComponent.type != "system" && (IsClassRoomMode || IsPrivateChatEnabled()))
                {
                    DisplayNewMessageNotification(chatMsgComponent);
                }
                else
                {
                    ValidateToShowRedDot(chatMsgComponent);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(ValidateToastDisplay), ex);
            }
        }

        /// <summary>
        /// A red dot appears only for a non-system message from this room (matching dorrivoId)
        /// while the chat panel is hidden.
        /// </summary>
        private void ValidateToShowRedDot(DorriVo.Entities.ResponseModels.Message chatMsgComponent)
        {
            if (chatMsgComponent.type != "system" && !IsChatsVisible
                                                  && chatMsgComponent.dorrivoId == GlobalInstance.DorrivoId)
            {
                ShowRedDot();
            }
        }

        /// <summary>
        /// The toast is the fuller notice. Messages that fail IsDisplayToastMessage, such as the
        /// user's own, only get a red dot.
        /// </summary>
        private void DisplayNewMessageNotification(DorriVo.Entities.ResponseModels.Message chatMsgComponent)
        {
            if (IsDisplayToastMessage(chatMsgComponent))
            {
                DisplayToastMessage(chatMsgComponent);
            }
            else
            {
                ShowRedDot();
            }
        }

        /// <summary>
        /// True when the sender is not the signed-in user, or, with no profile, when the sender is
        /// not the guest id. For example, a signed-in user "u1" with createdBy "u1" fails both
        /// tests and gets only a red dot. With no profile, the first test compares createdBy with
        /// null.
        /// </summary>
        private bool IsDisplayToastMessage(DorriVo.Entities.ResponseModels.Message chatMsgComponent)
        {
            return chatMsgComponent.createdBy != GlobalVariables.Instance.UserProfile?._id || IsChatMsgeNotGuestUser(chatMsgComponent);
        }

        private bool IsChatMsgeNotGuestUser(DorriVo.Entities.ResponseModels.Message chatMsgComponent)
        {
            return (GlobalVariables.Instance.UserProfile == null &&
                              chatMsgComponent.createdBy != DorriVoConstant.GuestUserId);
        }

        /// <summary>
        /// Hands the current selection, thread ids, visibility and participant snapshot to the
        /// model, which decides what to show. A null result means no toast, and this view model's
        /// flags are left unchanged.
        /// </summary>
        private void DisplayToastMessage(DorriVo.Entities.ResponseModels.Message chatMsgComponent)
        {
            var charMessageToast = new CharMessageToast
            {
                chatMsgComponent = chatMsgComponent,
                selectedPrivateParticipant = SelectedPrivateParticipant,
                groupThreadId = GroupThreadId,
                isChatsVisible = IsChatsVisible,
                currentThreadId = _currentThreadId,
                memberList = ChatParticipantList?.ToList(),
                isClassRoomMode = IsClassRoomMode
            };

            var toastNotification = _chatModel.MessageToast(charMessageToast);
            if (toastNotification == null)
            {
                return;
            }

            IsDocumentDownloaded = toastNotification.IsDocumentDownloaded;
            IsNewMessage = toastNotification.IsNewMessage;
            DocumentSavedMessage = toastNotification.DocumentSavedMessage;
            // IsNewMessage is true only while the panel is hidden, so an open panel shows the
            // toast without flagging the message as unread.
            MessengerInstance.Send(new ChatNotificationMessage
            {
                FunctionName = "ShowNotification",
                IsNewMessage = !IsChatsVisible,
                ShowChatNotification = toastNotification.ShowChatNotification,
                DocumentSavedMessage = DocumentSavedMessage,
                IsOnlyRedDot = false,
                IsToastDisplay = true
            });
        }

        /// <summary>
        /// Notice with only the red dot and no toast text, unread only while the panel is hidden.
        /// </summary>
        private void ShowRedDot()
        {
            MessengerInstance.Send(new ChatNotificationMessage
            {
                FunctionName = "ShowNotification",
                IsNewMessage = !IsChatsVisible,
                IsOnlyRedDot = true
            });
        }

        /// <summary>
        /// Skipped in classroom mode and while the dropdown is open, so the list is not reordered
        /// under an open popup. The sender is moved to index 1, just after "All" when "All" is at
        /// index 0. For example, [All, A, B, C] with a message from C becomes [All, C, A, B]. A
        /// list holding only the sender gets it back at index 0, because Math.Min(1, 0) is 0.
        /// </summary>
        private void SortToPanelList(DorriVo.Entities.ResponseModels.Message chatMsgComponent)
        {
            if (!IsClassRoomMode && !IsParticipantDropDownOpen)
            {
                ShowRedDotForPrivateChat(chatMsgComponent);
                ShowRedDotForGroupChat(chatMsgComponent);
                var result = ChatParticipantList?.FirstOrDefault(x => x._id == chatMsgComponent.createdBy);
                if (result != null)
                {
                    ChatParticipantList.Remove(result);
                    ChatParticipantList.Insert(Math.Min(1, ChatParticipantList.Count), result);
                }

                _isPopupStaysOpen = IsParticipantDropDownOpen;
                // The filtered list is pointed at the same collection, so any active search filter
                // is dropped by this update.
                FiltedChatParticipantList = ChatParticipantList;
            }
        }

        /// <summary>
        /// Public handler for ChatNotificationMessage. A null message is ignored, and any exception
        /// from a handler is logged rather than thrown back to the messenger.
        /// </summary>
        public void InCallNotifications(ChatNotificationMessage msg)
        {
            if (msg == null)
            {
                return;
            }

            try
            {
                switch (msg.FunctionName)
                {
                    case "PrivateDropdown":
                        EnableMultipleChat();
                        break;
                    case "ShowPrivateParticipantDropdown":
                        ShowPrivateChatDropDown(true);
                        break;
                    case "FreshCallReset":
                        FreshCallReset();
                        break;
                    case "ChatBreakoutRoom":
                        // Clearing the flag makes the next message or panel open fetch the thread
                        // again, for the breakout room.
                        IsThreadForChatCalled = false;
                        break;
                    // Codes not handled here are passed to OtherInCallNotifications. Codes unknown to
                    // both are ignored.
                    default: OtherInCallNotifications(msg); break;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(InCallNotifications));
            }
        }

        private void OtherInCallNotifications(ChatNotificationMessage msg)
        {
            switch (msg.FunctionName)
            {
                case "GetChatThread":
                    // Fetches the group thread only if none is loaded yet (see
                    // RefreshGroupChatThread).
                    RefreshGroupChatThread();
                    break;
                case "RoomSwitch":
                    // ResetControl clears _breakOutChatName, so the new room's name must be
                    // assigned after the reset. The thread is fetched last, with the cleared state
                    // and the new name.
                    ResetControl();
                    _breakOutChatName = msg.BreakOutChatName;
                    ShowPrivateChatDropDown(false);
                    RefreshChatThread();
                    break;
                case "ShowAttachmentList":
                    ViewOpenChatFilesPage();
                    break;
                case "ResetControl":
                    ResetControl();
                    break;
            }
        }

        /// <summary>
        /// Clears per-call chat state at the start of a call. IsGuest is derived from whether a
        /// user profile exists, and the domain and attachment-button settings are applied only for
        /// a signed-in user.
        /// </summary>
        private void FreshCallReset()
        {
            IsThreadForChatCalled = false;
            CurrentChatName = string.Empty;
            TotalFileAttachmentCount = 0;
            _attachments = new List<Attachments>();
            IsUploading = false;
            SelectedPrivateParticipant = null;
            ChatList = new ObservableCollection<ChatMessageDto>();
            IsGuest = GlobalInstance.UserProfile == null;
            PreviewAndDownloadAccess = CommonUtility.CanDownloadAndPreview();
            AttachmentList = new ObservableCollection<ChatAttachmentDto>();
            ChatParticipantList = new ObservableCollection<MemberInfo>();
            MemberList = new List<DorriVo.Entities.ResponseModels.Member>();
            IsChatAttachmentEnable = BaseGlobalVariables.Instance.AppConfig.isfileAttachmentEnabled;
            if( GlobalInstance.UserProfile != null)
            {
                GlobalVariables.Instance.UserProfile.isDomainSystem = CommonUtility.IsDomain;
                IsAttachmentButtonVisible = CommonUtility.IsTaltalixCloudEnabled();
            }
        }

        /// <summary>
        /// Returns the panel to its empty state for a room change or reset. GroupThreadId null and
        /// IsThreadForChatCalled false make the next message or panel open fetch the thread again.
        /// The "To" selection returns to "All", and the formatter is collapsed.
        /// </summary>
        public void ResetControl()
        {
            IsConnectedToInternet(notifyNoInternet: false);
            MessageText = string.Empty;
            ChatList = new ObservableCollection<ChatMessageDto>();
            _attachments = new List<Attachments>();
            ChatParticipantList = new ObservableCollection<MemberInfo>();
            IsMultipleParticipant = false;
            IsFileUploading = false;
            IsUploading = false;
            IsChatFilesVisible = false;
            IsStarredGridSelected = false;
            IsPersonalInfoVisible = false;
            IsRecentGridSelected = false;
            GroupThreadId = null;
            IsThreadForChatCalled = false;
            IsChatsVisible = false;
            IsChatPanelVisible = false;
            SelectedPrivateParticipant = null;
            IsParticipantDropDownOpen = false;
            IsGuest = GlobalInstance.UserProfile == null;
            _breakOutChatName = string.Empty;
            AttachmentList = new ObservableCollection<ChatAttachmentDto>();
            TotalFileAttachmentCount = 0;
            IsThereNoFileAttachments = true;
            SelectedParticipantName = Resources.StrAll;
            DorriVoTextFormatterViewModel.IsExpanded = false;
            ResetMessageText();
        }

        /// <summary>
        /// Reloads the participant list and per-participant threads from the model. A null result
        /// leaves all state unchanged. The selected participant is replaced only when the model
        /// returns both the member and a name.
        /// </summary>
        public async Task GetParticipantForPvtChat(bool isDropDownClicked = true)
        {
            try
            {
                IsChatFilesVisible = false;
                var participantDetails = await _chatModel.GetParticipantForPvtChat(GroupThreadId,
                    ChatParticipantList, IsParticipantDropDownOpen);
                if (participantDetails == null)
                {
                    return;
                }

                ParticipantsChatThreads = participantDetails.ParticipantsChatThreads;
                ChatParticipantList = participantDetails.ChatParticipantList;
                FiltedChatParticipantList = participantDetails.FilteredChatParticipantList;
                SearchText = participantDetails.SearchText;
                IsParticipantFound = participantDetails.IsParticipantFound;

                if (participantDetails.SelectedPrivateParticipant != null &&
                    !string.IsNullOrEmpty(participantDetails.SelectedParticipantName))
                {
                    SelectedParticipantName = participantDetails.SelectedParticipantName;
                    SelectedPrivateParticipant = participantDetails.SelectedPrivateParticipant;
                }

                // The dropdown opens only if the caller asked for it (true by default, false from
                // UpdateChatName) and the model also reports it open.
                IsParticipantDropDownOpen = isDropDownClicked && participantDetails.IsParticipantDropDownOpen;
                Logger.Instance.Info(_entityIdentification, $"Open pvt chat popup {IsParticipantDropDownOpen}");
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetParticipantForPvtChat));
            }
        }

        /// <summary>
        /// With search text, it matches participants whose participantName contains the trimmed
        /// text, ignoring case. For example, " an " matches "Anna" and "Dan". Without search text,
        /// the full list instance is shown.
        /// </summary>
        public void GetFilteredParticipant()
        {
            try
            {
                if (ChatParticipantList == null)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(SearchText?.Trim()))
                {
                    // Empty participantName values are filled in first because the query calls
                    // ToLowerInvariant on each one.
                    UpdateParticipantName();
                    var query = from x in ChatParticipantList
                                where x.participantName.ToLowerInvariant()
                                    .Contains(SearchText.Trim().ToLowerInvariant())
                                orderby x.participantName, x.IsNewMessage ? 1 : 0
                                select x;
                    FiltedChatParticipantList = new ObservableCollection<MemberInfo>(query.ToList());
                }
                else
                {
                    FiltedChatParticipantList = ChatParticipantList;
                }

                IsParticipantFound = ChatParticipantList != null && FiltedChatParticipantList.Any();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetFilteredParticipant));
            }
        }

        /// <summary>
        /// With the "To" dropdown turned off, the panel is forced into single-participant mode.
        /// Otherwise private chat must be enabled, and if it is, the "All" entry is ensured in the
        /// list.
        /// </summary>
        public void ShowPrivateChatDropDown(bool isParticipantAdded = false)
        {
            if (IsToPanelDropDown == false)
            {
                IsMultipleParticipant = false;
                return;
            }

            IsMultipleParticipant = IsPrivateChatEnabled(isParticipantAdded);

            if (IsMultipleParticipant)
                GetChatParticipantsListAll();
        }

        /// <summary>
        /// Fetches or creates the in-call group thread. Thread state is cleared first, so a failed
        /// or empty result leaves no stale id. History, the say-hi text and the global thread entry
        /// are set up only when an id came back. If any step throws, the catch only logs, so
        /// ChatLoaderVisibility keeps the true set above.
        /// </summary>
        public async Task GetChatThread(string meetingName = null)
        {
            try
            {
                Logger.Instance.Info(_entityIdentification, "Checking Compilation Time --- Chat thread started: ");
                _currentChatThread = new ChatThreadDto();
                _currentThreadId = string.Empty;
                _historyCurrentPage = 0;
                ChatLoaderVisibility = true;
                var chatThreadDetails =
                            await
                            _chatService.CreateInCallChatThread(_historyCurrentPage, IsGuest, GAConstants.GA_Chat, GAConstants.GA_ChatData);
                GetChatTreadDetails(chatThreadDetails);
                // Runs after GetChatTreadDetails has filled MemberList from the new thread.
                BindPrivateChatMembers();
                ChatList = new ObservableCollection<ChatMessageDto>();
                if (!string.IsNullOrEmpty(_currentThreadId))
                {
                    GetChatHistory();
                    IsThreadForChatCalled = true;
                    ShowSayHiOption();
                    UpdateThreadCollection(meetingName, chatThreadDetails);
                }
                // The names come from the returned thread data, with the placeholder "Chat"
                // localized. Null data leaves both names null.
                CurrentChatName = string.Equals(chatThreadDetails.Data?.name, Constants.Chat) ? Resources.strChat : chatThreadDetails.Data?.name;
                GroupChatName = string.Equals(chatThreadDetails.Data?.name, Constants.Chat) ? Resources.strChat : chatThreadDetails.Data?.name;
                ChatLoaderVisibility = false;
                Logger.Instance.Info(_entityIdentification, " Checking Compilation Time --- Chat thread End : ");
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, "Chat thread not found", nameof(GetChatThread), ex);
            }
        }

        private void UpdateThreadCollection(string meetingName, ServiceResult<DorriVo.Entities.ResponseModels.ChatThread> chatThreadDetails)
        {
            if (chatThreadDetails.Data != null)
            {
                AddNewChatThread(chatThreadDetails.Data, meetingName);
            }
        }

        /// <summary>
        /// Data == null leaves the id empty, as set at the start of GetChatThread, so GetChatThread
        /// skips the history load.
        /// </summary>
        private void GetChatTreadDetails(ServiceResult<DorriVo.Entities.ResponseModels.ChatThread> chatThreadDetails)
        {
            if (chatThreadDetails.Data != null)
            {
                _currentChatThread = _chatModel.ConvertChatThreadToChatViewModel(chatThreadDetails.Data);
                _currentThreadId = chatThreadDetails.Data._id;
                GroupThreadId = chatThreadDetails.Data._id;
                MemberList = chatThreadDetails.Data.members;
                IsChatPanelEnable = true;
            }
        }

        /// <summary>
        /// Adds every thread member except the current user to the "To" list. Members already
        /// present are skipped by id in AddMemberIntoChatParticipantList.
        /// </summary>
        private void BindPrivateChatMembers()
        {
            if (MemberList == null)
            {
                return;
            }

            var memberDetails = MemberList.Where(x => x._id != GlobalInstance.UserProfile?._id).ToList();
            foreach (var member in memberDetails)
            {
                AddMemberIntoChatParticipantList(member);
            }
        }

        /// <summary>
        /// Maps the member with AutoMapper and creates the list if it is null. A member whose _id
        /// is already listed is not added a second time.
        /// </summary>
        private void AddMemberIntoChatParticipantList(DorriVo.Entities.ResponseModels.Member member)
        {
            var memberDetail = Mapper.Map<DorriVo.Entities.ResponseModels.MemberInfo>(member);

            if (ChatParticipantList == null)
            {
                ChatParticipantList = new ObservableCollection<MemberInfo>();
            }

            if (ChatParticipantList.All(x => x._id != memberDetail._id))
            {
                ChatParticipantList.Add(memberDetail);
            }
        }

        /// <summary>
        /// Dropping the list before ShowPrivateChatDropDown means that, when private chat is
        /// enabled, GetChatParticipantsListAll starts a new list holding only "All" and selects it.
        /// </summary>
        private void RefreshChatBoxMethod(RefreshChatBox refreshChatBox)
        {
            IsChatTextEnable = refreshChatBox.IsChatTextEnable;
            SelectedPrivateParticipant = null;
            ChatParticipantList = null;
            ShowPrivateChatDropDown();
        }

        /// <summary>
        /// Each InChatMessage toggles the panel. IsFreshChatLoaded is read before the list is
        /// cleared, so it reflects whether any messages were loaded earlier. ChatList must not be
        /// null here, because Any() is called on it directly.
        /// </summary>
        private void ShowChatsMethod(InChatMessage msg)
        {
            try
            {
                ChatLoaderVisibility = false;
                IsChatsVisible = !IsChatsVisible;
                IsChatFilesVisible = false;
                IsParticipantDropDownOpen = false;
                IsFreshChatLoaded = !ChatList.Any();
                IsChatPanelVisible = true;
                RaisePropertyChanged("IsInCall");

                // On opening, the settings from the message are applied and the history is
                // reloaded through a queued dispatcher call. On closing, only the shared flags
                // above change.
                if (IsChatsVisible)
                {
                    NoChatHistoryFound = !ChatList.Any();
                    IsChatHistoryFound = !NoChatHistoryFound;
                    IsChatTextEnable = msg.IsChatTextEnable;
                    IsToPanelDropDown = msg.IsToPanel;
                    IsClassRoomMode = msg.IsClassRoom;
                    ChatList = new ObservableCollection<ChatMessageDto>();
                    System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() => { GetChatHistory(); }));
                }

                // Runs whether the panel opened or closed: if no group thread is loaded, one is
                // fetched on the dispatcher, using the message's meeting name for group-call
                // threads.
                if (!IsThreadForChatCalled || string.IsNullOrEmpty(GroupThreadId))
                {
                    System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(async () =>
                    {
                        await GetChatThread(msg.MeetingName);
                    }));
                }

                ShowPrivateChatDropDown(false);
                RefreshAttachmentVisible();
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, nameof(ShowChatsMethod), e);
            }
        }

        /// <summary>
        /// With no thread id, nothing changes. Otherwise the greeting addresses everyone in
        /// multi-participant mode, and the empty-history flags are recomputed from ChatList.
        /// </summary>
        public void ShowSayHiOption()
        {
            if (!string.IsNullOrEmpty(_currentThreadId))
            {
                var group = Resources.strEveryone;
                HiMessage = IsMultipleParticipant
                    ? string.Format(Resources.Strsayhi, group)
                    : Resources.SayhiText;
                NoChatHistoryFound = !ChatList.Any();
                IsChatHistoryFound = !NoChatHistoryFound;
            }
        }

        /// <summary>
        /// "ParticipantList" opens a private thread for the selected participant, and "Filter"
        /// reapplies the search. Other types are ignored.
        /// </summary>
        private void PrivateChatToPanel(PrivateChat model)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(async () =>
            {
                try
                {
                    switch (model.Type)
                    {
                        case "ParticipantList":
                            await CreatePrivateChat();
                            break;
                        case "Filter":
                            GetFilteredParticipant();
                            break;
                    }
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(RefreshMessageReceived), exception);
                }
            });
        }

        /// <summary>
        /// Switches the panel to the thread for SelectedPrivateParticipant.
        /// SelectedPrivateParticipant must be non-null, because its participantName is read at the
        /// end. The attachments are cleared before the request, so the files page shows nothing
        /// while it runs.
        /// </summary>
        public async Task CreatePrivateChat()
        {
            var request = new CreatePvtChat
            {
                selectedPrivateParticipant = SelectedPrivateParticipant,
                groupChatName = GroupChatName,
                currentThreadId = _currentThreadId,
                chatParticipantList = ChatParticipantList,
                groupThreadId = GroupThreadId,
                isChatAttachmentEnable = IsChatAttachmentEnable,
                previewAndDownloadAccess = PreviewAndDownloadAccess,
                localFolder = _localFolder,
                chatsCurrentPage = 0
            };
            AttachmentList = new ObservableCollection<ChatAttachmentDto>();
            TotalFileAttachmentCount = 0;
            var pvtChat = await _chatModel.CreatePrivateChatThread(DialogService, request);
            _currentThreadId = pvtChat.CurrentThreadId;
            _currentChatThread = _chatModel.ConvertChatThreadToChatViewModel(pvtChat.ChatThread);

            // The thread DTO takes the id returned by the model, so later comparisons with
            // _currentThreadId match.
            _currentChatThread.Id = _currentThreadId;
            CurrentChatName = pvtChat.CurrentChatName;
            _currentChatThread.IsGroupChat = IsGroupChat = pvtChat.IsGroupChat;
            if (IsGroupChat)
            {
                // A group result is renamed "All", which lets IsValidChatThread accept group
                // messages by name.
                _currentChatThread.Name = "All";
            }
            HiMessage = pvtChat.IsGroupChat ? string.Format(Resources.Strsayhi, Resources.strEveryone) : Resources.SayhiText;

            _historyCurrentPage = 0;
            IsMoreChatAvailable = pvtChat.IsMoreChatAvailable;
            AttachmentList = pvtChat.AttachmentList;
            // A null message list from the model becomes an empty list, so the Any() calls below
            // stay valid.
            ChatList = pvtChat.chatList ?? new ObservableCollection<ChatMessageDto>();

            NoChatHistoryFound = !ChatList.Any();
            IsChatHistoryFound = !NoChatHistoryFound;
            var currentParticipant = SelectedPrivateParticipant.participantName == "All"
              ? Resources.strEveryone
              : SelectedPrivateParticipant.participantName;
            // Replaces the greeting set above: it addresses "everyone" when the selected
            // participant is "All", and otherwise that participant by name.
            HiMessage = string.Format(Resources.Strsayhi, currentParticipant);
        }
        /// <summary>
        /// Removes the participant whose participantName equals the message's name. If there is no
        /// match, Remove gets null and returns false. If the selected name is no longer in the
        /// list, the selection moves back to "All".
        /// </summary>
        public void CheckCurrentParticipantChat(MemberInfo model)
        {
            if (ChatParticipantList == null)
            {
                return;
            }

            Logger.Instance.Info(_entityIdentification, "Refreshing the private chat list");
            FiltedChatParticipantList = ChatParticipantList;
            var result = ChatParticipantList.FirstOrDefault(x => x.participantName == model.name);
            ChatParticipantList.Remove(result);
            FiltedChatParticipantList = ChatParticipantList;
            var checkCurrentParticipant = ChatParticipantList.Any(x => x.participantName == SelectedParticipantName);
            SelectAllOptionForToPanel(checkCurrentParticipant);
        }

        /// <summary>
        /// Selects a new "All" member bound to the group thread. It is not added to the list, which
        /// is expected to hold its own "All" entry already.
        /// </summary>
        private void SelectAllOptionForToPanel(bool checkCurrentParticipant)
        {
            if (!checkCurrentParticipant)
            {
                var memberInfo = new MemberInfo
                {
                    name = Resources.StrAll,
                    _id = GroupThreadId,
                    lname = string.Empty,
                    phoneNo = string.Empty,
                    participantName = Resources.StrAll,
                };
                SelectedPrivateParticipant = memberInfo;
            }
        }

        /// <summary>
        /// Both tests apply only while the "To" dropdown is on. For example, a participant count of
        /// 3 turns multiple mode on and a count of 2 turns it off. With the dropdown off, the mode
        /// is left unchanged.
        /// </summary>
        private void EnableMultipleChat()
        {
            if (DorriVoConstant.ParticipantCount > 2 && IsToPanelDropDown && !IsMultipleParticipant)
            {
                IsMultipleParticipant = true;
            }
            if (DorriVoConstant.ParticipantCount <= 2 && IsToPanelDropDown)
            {
                IsMultipleParticipant = false;
            }
        }

        /// <summary>
        /// Does nothing once a group thread is loaded and flagged.
        /// </summary>
        private void RefreshGroupChatThread()
        {
            if (!IsThreadForChatCalled || string.IsNullOrEmpty(GroupThreadId))
            {
                RefreshChatThread();
            }
        }

        /// <summary>
        /// Queued on the dispatcher. The thread is fetched only when
        /// DorriVoConstant.ParticipantCount is above 2, so with two participants nothing is
        /// requested.
        /// </summary>
        private void RefreshChatThread()
        {
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    if (DorriVoConstant.ParticipantCount > 2)
                    {
                        await GetChatThread();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(RefreshChatThread));
                }
            }));
        }

        /// <summary>
        /// Adds the "All" entry at index 0 and selects it when the list is null, empty, or has no
        /// entry named "All". Its _id is GroupThreadId at this moment and may still be null;
        /// RefreshChatHistoryBasedOnThread updates it when a thread arrives.
        /// </summary>
        private void GetChatParticipantsListAll()
        {
            if (ChatParticipantList == null || !ChatParticipantList.Any() || ChatParticipantList.All(x => x.name != Resources.StrAll))
            {
                var memberInfo = new MemberInfo
                {
                    name = Resources.StrAll,
                    _id = GroupThreadId,
                    lname = string.Empty,
                    phoneNo = string.Empty,
                    participantName = Resources.StrAll,
                };
                ChatParticipantList = ChatParticipantList ?? new ObservableCollection<MemberInfo>();
                ChatParticipantList.Insert(0, memberInfo);
                SelectedPrivateParticipant = memberInfo;
            }
        }

        /// <summary>
        /// Needs more than two participants, or a participant just added, and the private-chat flag
        /// in the app config. A missing config counts as disabled.
        /// </summary>
        private bool IsPrivateChatEnabled(bool isParticipantAdded = false)
        {
            return (DorriVoConstant.ParticipantCount > 2 || isParticipantAdded) && (GlobalVariables.Instance.AppConfig?.isPrivateChatEnabled ?? false);
        }

        /// <summary>
        /// Marks the sender's entry as unread when the message is not a system message, not from
        /// the selected participant, and not on the group thread. For example, a private message
        /// from B while A is selected marks B; the same message while B is selected marks nothing.
        /// </summary>
        private void ShowRedDotForPrivateChat(DorriVo.Entities.ResponseModels.Message chatMsgComponent)
        {
            if (ChatParticipantList == null)
            {
                return;
            }

            foreach (var item in ChatParticipantList.Where(x => x._id == chatMsgComponent.createdBy && chatMsgComponent.type != "system" && chatMsgComponent.createdBy != $"{SelectedPrivateParticipant?._id}"))
            {
                if (item.participantName != SelectedPrivateParticipant?.participantName && chatMsgComponent.threadId != GroupThreadId)
                {
                    item.IsNewMessage = true;
                }
            }
        }

        /// <summary>
        /// A group-thread message marks the "All" entry as unread unless "All" is the current
        /// selection. A null selection also counts as not "All" and marks it.
        /// </summary>
        private void ShowRedDotForGroupChat(DorriVo.Entities.ResponseModels.Message chatMsgComponent)
        {
            if (chatMsgComponent.threadId == GroupThreadId)
            {
                if (SelectedPrivateParticipant?.participantName != Resources.StrAll)
                {
                    if (ChatParticipantList?.Any(x => x.participantName == Resources.StrAll) ?? false)
                    {
                        ChatParticipantList.First(x => x.participantName == Resources.StrAll).IsNewMessage = true;
                    }

                }
            }
        }

        /// <summary>
        /// Acts only when the refreshed thread is the current one. For a thread with a context,
        /// participant details are loaded and any missing members are merged in. The
        /// RefreshChatThread message is sent even when no matching DTO is found, carrying null.
        /// </summary>
        private async Task UpdateChatNameAsync(DorriVo.Entities.ResponseModels.ChatThread chatThreadData)
        {
            if (_currentThreadId != chatThreadData?._id)
            {
                return;
            }

            var chatThreadDto = GlobalInstance.ChatThreadCollection.FirstOrDefault(c => c.Id == chatThreadData._id);

            if (chatThreadDto?.Context != null)
            {
                var participantDetails = await _chatModel.GetParticipantForPvtChat(GroupThreadId,
               ChatParticipantList, IsParticipantDropDownOpen);
                GetMemberInfo(chatThreadDto, participantDetails);
                if (chatThreadDto.Context == null)
                {
                    chatThreadDto.Name = null;
                    chatThreadDto.IsNameUpdated = false;
                }

            }

            Messenger.Default.Send(new RefreshChatThread(chatThreadDto));
        }

        /// <summary>
        /// Adds each participant whose id is not among the thread's members, unless a member with
        /// the same name already exists. Both checks are needed because an id mismatch alone would
        /// still add a second entry for the same person under another id.
        /// </summary>
        private void GetMemberInfo(ChatThreadDto chatThreadDto, ParticipantForPrivateChatModel participantDetails)
        {
            if (participantDetails?.ParticipantsChatThreads == null || chatThreadDto?.Members == null)
                return;
            foreach (MemberThreadInfo participant in participantDetails?.ParticipantsChatThreads)
            {
                var chatMemberData = chatThreadDto.Members.FirstOrDefault(x => x.Id == participant?.memberInfo?._id);
                if (chatMemberData == null)
                {
                    CallUserDto member = Mapper.Map<CallUserDto>(participant.memberInfo);
                    if (!chatThreadDto.Members.Any(c => c.Name == member.Name))
                        chatThreadDto.Members.Add(member);
                }
            }
        }
        /// <summary>
        /// Sizes the preview 20 pixels smaller than the conference window in each direction, using
        /// the actual height and the set width, and opens it as an overlay through this view
        /// model's dialog service.
        /// </summary>
        protected override void OpenPlayVideoPreview(VideoPreview videoPreView,
            VideoPreViewModel latestViewModel)
        {
            videoPreView.Height = GlobalInstance.ConferenceWindow.ActualHeight - 20;
            videoPreView.Width = GlobalInstance.ConferenceWindow.Width - 20;
            latestViewModel.DialogService = this.DialogService;
            latestViewModel.OpenOverlayViews(videoPreView, false);
        }
        /// <summary>
        /// Sends a context-menu refresh for the in-call file "more info" menu, so it follows
        /// attachment and thread changes.
        /// </summary>
        private void RefreshFileInfoContextMenu()
        {
            MessengerInstance.Send(new RefreshContextMenu(false, "", false)
            { Type = "InCallFileMoreInfo" });
        }
        /// <summary>
        /// Fills each empty participantName from first and last name. For example, "Ana" and "Lee"
        /// give "Ana Lee", and a missing last name leaves a trailing space.
        /// </summary>
        private void UpdateParticipantName()
        {
            foreach (var memberInfo in ChatParticipantList)
            {
                if (string.IsNullOrEmpty(memberInfo.participantName))
                {
                    memberInfo.participantName = $"{memberInfo.name} {memberInfo.lname}";
                }
            }
        }

        /// <summary>
        /// Builds a DTO holding only the id, context and name, which is enough for
        /// IsValidChatThread to match incoming messages.
        /// </summary>
        private void UpdateCurrentChatThread(DorriVo.Entities.ResponseModels.ChatThread chatThreadData)
        {
            _currentChatThread = new ChatThreadDto
            {
                Id = chatThreadData._id,
                Context = chatThreadData.context,
                Name = chatThreadData.name
            };
        }

        #region ICommands
        /// <summary>
        /// Each file command reads _currentThreadId when it runs, so it acts on whichever thread is
        /// open at that moment.
        /// </summary>
        public ICommand DownloadFileCommand => new RelayCommand<ChatAttachmentDto>(async (s) =>
        {
            await DownloadFileMethodAsync(s, _currentThreadId);
        });

        public ICommand CloseChatsCommand => new RelayCommand(CloseChatsWindow);

        public ICommand OpenPreviewCommand => new RelayCommand<object>((s) =>
            OpenPreviewMethod(s, _currentThreadId));

        public ICommand CloseUploadingCommand => new RelayCommand(CloseUploadingMethod);

        /// <summary>
        /// Uploads into the current thread and passes the conference window to the upload
        /// preparation.
        /// </summary>
        public ICommand UploadFileCommand => new RelayCommand(async () =>
            await PrepareBodyForUpload(_currentThreadId, GlobalInstance.ConferenceWindow));

        /// <summary>
        /// Calls with the default isDropDownClicked true, so a user request may open the
        /// participant dropdown.
        /// </summary>
        public ICommand GetPrivateParticipantCommand => new RelayCommand(async () =>
            await GetParticipantForPvtChat());
        #endregion
    }
}
