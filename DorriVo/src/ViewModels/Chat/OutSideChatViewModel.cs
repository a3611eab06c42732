/*
 * Drives a WPF chat panel: it loads a selected chat thread's history and profile, sends messages,
 * starts calls, and reacts to live message updates, using messages from the MVVM Light messenger.
 * The constructor registers the messenger handlers and fills the action table. Selecting a thread
 * runs InitializeSelectedChatThread, then ChangeChatThread, then ChatThreadSelectionChange, then
 * GetChatMessage. Incoming ChatRefresh messages either delete a message or update the open thread
 * or the unread counts of other threads. Shared state includes SelectedChatThread, _messageIds and
 * _isSocketMessageReceived, plus global lists on GlobalInstance that both the calling and refresh
 * paths read.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.Structs;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.ModelLayer.Chat.Interfaces;
using DorriVo.ModelLayer.Shared;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using NORVITRO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace NORVITRO.ViewModels.Chat
{
    public class OutSideChatViewModel : ChatBaseViewModel
    {
        /// <summary>
        /// Static tag passed to every Logger call in this class, so log entries from all instances
        /// carry the same entity name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
            { EntityName = nameof(OutSideChatViewModel) };

        /// <summary>
        /// Raw messages of the open thread, filled by BindChatThread from the history result;
        /// GetChatMessage reads it to build the ids to mark as read.
        /// </summary>
        private List<DorriVo.Entities.ResponseModels.Message> _messageList;
        /// <summary>
        /// Set after a live message for the open thread has been processed.
        /// ChatThreadSelectionChange reads it once to decide whether to keep the composer text,
        /// then resets it to false.
        /// </summary>
        private bool _isSocketMessageReceived;
        /// <summary>
        /// Read in ChatThreadSelectionChange; while it is false, every selection becomes the next
        /// PreviousSelectedChatThread.
        /// </summary>
        private readonly bool _chatMessagesButtonPressed;

        /// <summary>
        /// Each command property builds a new RelayCommand on every get, so bindings receive a
        /// fresh instance each time they read it.
        /// </summary>
        public ICommand ViewOpenChatInfoCommand => new RelayCommand(ViewOpenChatInfoPage);
        public ICommand ViewCloseChatInfoCommand => new RelayCommand(ViewCloseChatInfoPage);
        public ICommand ViewCloseChatFilesCommand => new RelayCommand(ViewCloseChatFilesPage);
        public ICommand ViewOpenChatFilesCommand => new RelayCommand(ViewOpenChatFilesPage);

        /// <summary>
        /// Passes true as the command parameter into the same send path the send button uses.
        /// </summary>
        public ICommand SayHiCommand => new RelayCommand(() => { ChatSendButtonMethodAsync(true); });

        /// <summary>
        /// Settable, unlike the other commands; the constructor assigns it, and the Enter key
        /// handler executes it with a null parameter.
        /// </summary>
        public ICommand ChatSendButtonCommand { get; set; }

        public RelayCommand<KeyEventArgs> CheckChatSendButtonCommand =>
            new RelayCommand<KeyEventArgs>(CheckChatSendButtonMethod);

        public ICommand MeetWithVideoCommand => new RelayCommand(async () => { await MeetWithVideoMethod(); });

        /// <summary>
        /// Forwards the scroll event together with the current SelectedChatThread, so the base
        /// paging logic works on whichever thread is open when the scroll happens.
        /// </summary>
        public RelayCommand<System.Windows.Controls.ScrollChangedEventArgs> MessageScrollCommand =>
            new RelayCommand<System.Windows.Controls.ScrollChangedEventArgs>(async args =>
                {
                    await ScrollMessageCommandMethodAsync(args, SelectedChatThread);
                });

        public ICommand MeetWithOutVideoCommand => new RelayCommand(async () => { await MeetWithOutVideoMethod(); });

        public ICommand RemoveFavouriteCommand => new RelayCommand(OnRemoveContactFavourite);
        public ICommand AddToFavouriteCommand => new RelayCommand(OnAddContactToFavourite);

        /// <summary>
        /// The string parameter is accepted but not used; the handler only sends an
        /// InviteOthersToChatMessage.
        /// </summary>
        public ICommand InviteOthersToChatCommand => new RelayCommand<string>(OnInviteOthersToChat);

        public ICommand JoinOngoingChatGroupCallCommand => new RelayCommand(JoinOngoingChatGroupCall);

        /*
         * This dictionary keeps a track of all Portal Methods.
         * Use this when you need to make a call to portal side from ViewModel.
         */
        private readonly Dictionary<ChatActions, System.Action> _portalActionsHandler =
            new Dictionary<ChatActions, System.Action>();

        /// <summary>
        /// Dependencies go straight to the base view model; this constructor only sets up
        /// messaging, the send command and the action table.
        /// </summary>
        public OutSideChatViewModel(IChatModel chatModel, IAttachmentModel attachmentModel,
            IDialogService dialogService,
            IServiceUtility serviceUtility, ITaltalixCloudLoginModel taltalixCloudLoginModel, IChatService chatService,
            IJoinMeetingModel joiMeetingModel, IDirectCallingModel directCallingModel,
            IConferenceService conferenceService) : base(chatModel, attachmentModel, dialogService,
            joiMeetingModel, serviceUtility, directCallingModel, taltalixCloudLoginModel, chatService, conferenceService)
        {
            _isSocketMessageReceived = false;
            // Thread selection arrives through the messenger rather than a bound property, and the
            // handler moves the work onto the UI dispatcher.
            MessengerInstance.Register<SelectedChatThreadMessage>(this, msg => { OnSelectedChatThreadChanged(msg); });
            MessengerInstance.Register<SelectedParticipantDto>(this, InstantGroupChat);
            MessengerInstance.Register<UpdateChatViewModelMessage>(this, OnUpdateChatViewModelMessage);
            // ChatRefresh carries a Type string and a message; only two Type values are acted on
            // in MessageReceivedFromOutSideChat.
            MessengerInstance.Register<ChatRefresh>(this, MessageReceivedFromOutSideChat);
            MessengerInstance.Register<ChatNoInternetInfo>(this, NoInternetInfoReceived);
            MessengerInstance.Register<RefreshChatCollection>(this, UpdateChatThreadCollection);
            ChatSendButtonCommand = new ModelClass(ChatSendButtonMethodAsync);
            // Fills _portalActionsHandler; it must run once per instance, because Dictionary.Add
            // throws on a duplicate key.
            PortalActionsController();
        }


        /// <summary>
        /// Queues the load with BeginInvoke and returns at once. Exceptions from the async lambda
        /// are caught and logged inside it, because nothing awaits the queued delegate.
        /// </summary>
        private void OnSelectedChatThreadChanged(SelectedChatThreadMessage msg)
        {
            Application.Current.Dispatcher.BeginInvoke(new System.Action(async () =>
            {
                try
                {
                    await InitializeSelectedChatThread(msg.SelectedChatThread);
                }
                catch (System.Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(OnSelectedChatThreadChanged));
                }
            }));
        }

        /// <summary>
        /// Entry point for a new selection: switches the thread, loads its history, then builds the
        /// greeting text. Whatever happens, the finally block hides the loader that
        /// ChatThreadSelectionChange turned on.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeSelectedChatThread(ChatThreadDto chatThreadDto)
        {
            try
            {
                if (chatThreadDto == null)
                {
                    return;
                }

                // Text input is enabled first; ChatTextEnableCheck may then turn it off for
                // restricted chats, and non-restricted chats keep this value.
                IsChatTextEnable = true;
                IsFreshChatLoaded = true;
                await ChangeChatThread(chatThreadDto);
                await GetChatMessage(chatThreadDto);
                // Uses the "everyone" text for more than two members, so a 3-member thread greets
                // everyone and a 2-member thread greets ChatName. When Members is null the
                // comparison is false and ChatName is used.
                var chatName = chatThreadDto.Members?.Count > 2 ? DorriVo.Common.Properties.Resources.strEveryone : ChatName;
                HiMessage = string.Format(DorriVo.Common.Properties.Resources.Strsayhi, chatName);
            }
            catch (System.Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(InitializeSelectedChatThread));
            }
            finally
            {
                ChatLoaderVisibility = false;
            }
        }

        /// <summary>
        /// Order matters here. The id check runs before ChatThreadSelectionChange overwrites
        /// SelectedChatThread, so the upload prompt appears only when the user switches to a
        /// different thread.
        /// </summary>
        private async System.Threading.Tasks.Task ChangeChatThread(ChatThreadDto chatThreadDto)
        {
            if (chatThreadDto == null)
            {
                return;
            }

            // The user is an admin when their profile id appears in the thread's Admins list; a
            // null profile gives a null id, which matches no admin id.
            var isAdmin = chatThreadDto.Admins.Any(x => x == GlobalInstance.UserProfile?._id);
            IsDownloadVisiblity = UpdateDownloadVisiblity(chatThreadDto);
            ChatTextEnableCheck(chatThreadDto, isAdmin);
            if (SelectedChatThread?.Id != chatThreadDto.Id)
            {
                await UploadConfirmation();
            }

            _isChatHistoryLoaded = false;
            if (string.IsNullOrEmpty(chatThreadDto.ProfilePicture))
            {
                // Threads without a picture get the default constant, so later profile-picture
                // binding never sees an empty value.
                chatThreadDto.ProfilePicture = Constants.NoProfilePic;
            }

            await ChatThreadSelectionChange(chatThreadDto);
            IsChatInfoVisible = false;
            IsChatFilesVisible = false;
            Logger.Instance.Info(_entityIdentification,
                $"Selected chat thread, id:{chatThreadDto.Id}, name:{chatThreadDto.Name}, email:{chatThreadDto.Email}",
                true, nameof(ChangeChatThread));
            // Resetting to page 0 makes the following GetChatMessage fetch the first page of
            // history for the new thread.
            _historyCurrentPage = 0;
        }

        /// <summary>
        /// Returns true when no member's email contains any configured pattern, or when the current
        /// user's email contains one. It returns false for a null member list, or for an OTT user
        /// in a thread where some member matched.
        /// </summary>
        private bool UpdateDownloadVisiblity(ChatThreadDto chatThreadDto)
        {
            if (chatThreadDto.Members == null)
            {
                return false;
            }

            string[] solleraEmails = GlobalInstance.AppConfig?.rilemails;
            if (IsAllMemberNonEnterpriseDomin(chatThreadDto, solleraEmails))
            {
                return true;
            }

            if (GlobalInstance.UserProfile?.isOTT == true)
            {
                return false;
            }

            // Reached only when at least one member email matched a pattern and the user is not
            // OTT; the user's own email is then checked against the same patterns by substring.
            var isSolleraEmail = solleraEmails.Any(GlobalInstance.UserProfile.email.Contains);
            if (isSolleraEmail)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false as soon as one member email contains any entry of the list as a substring.
        /// Members with a null email are skipped, so a thread whose emails are all null returns
        /// true. With an empty pattern list, Any is always false and the result is true.
        /// </summary>
        private bool IsAllMemberNonEnterpriseDomin(ChatThreadDto chatThreadDto, string[] lstEnterpriseDomin)
        {
            foreach (var callUserDto in chatThreadDto.Members)
            {
                if (callUserDto.Email != null)
                {
                    bool isAnyPatternPresent = lstEnterpriseDomin.Any(callUserDto.Email.Contains);
                    if (isAnyPatternPresent)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Publishes the new thread, refreshes profile pictures on the dispatcher, and marks the
        /// previous thread as read. This runs before GetChatMessage replaces _messageIds, so the
        /// mark-read call still carries the previous thread's ids.
        /// </summary>
        private async System.Threading.Tasks.Task ChatThreadSelectionChange(ChatThreadDto chatThreadDto)
        {
            SelectedChatThread = chatThreadDto;
            await Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                SelectedChatThread?.UpdateProfilePicData();
                SelectedChatThread?.Members?.ToList()
                    .ForEach(x => { x.UpdateProfilePicData(); });
            }));
            // Clears the composer on an ordinary switch, but keeps the text when the selection
            // follows a processed live message for the open thread.
            if (_isSocketMessageReceived == false && DorriVoTextFormatterViewModel != null)
            {
                DorriVoTextFormatterViewModel.MessageText = string.Empty;
            }

            _isSocketMessageReceived = false;
            ChatLoaderVisibility = true;
            // Marks as read only when there was an earlier thread and it collected message ids;
            // with an empty or null id list, no call is made.
            if (PreviousSelectedChatThread != null && _messageIds?.Any() == true)
            {
                await _chatModel.MarkAsRead(DialogService, PreviousSelectedChatThread.Id, _messageIds,
                    _chatModel.HistoryCurrentPage, PreviousSelectedChatThread);
            }

            if (!_chatMessagesButtonPressed)
            {
                PreviousSelectedChatThread = chatThreadDto;
            }
        }

        /// <summary>
        /// Only restricted chats change the flag: admins may type and everyone else may not. For
        /// non-restricted chats the value set earlier is left as it is.
        /// </summary>
        private void ChatTextEnableCheck(ChatThreadDto chatThreadDto, bool isAdmin)
        {
            if (chatThreadDto.IsRestrictedChat && isAdmin)
            {
                IsChatTextEnable = true;
            }
            else if (chatThreadDto.IsRestrictedChat)
            {
                IsChatTextEnable = false;
            }
        }

        /// <summary>
        /// Clears every per-thread list before loading, so messages from the old thread never mix
        /// with the new one. It then fetches page _historyCurrentPage, binds the result, and marks
        /// the loaded messages as read.
        /// </summary>
        private async System.Threading.Tasks.Task GetChatMessage(ChatThreadDto chatThreadDto)
        {
            _messageIds = new List<string>();
            _messageList = new List<DorriVo.Entities.ResponseModels.Message>();
            ChatList = new ObservableCollection<ChatMessageDto>();
            AttachmentList = new ObservableCollection<ChatAttachmentDto>();
            // The request carries a copy of ChatList, which was just emptied, along with the
            // current attachment and access flags and the local folder.
            var chatRelatedDetails = new ChatRelatedDetails
            {
                ChatThreadId = chatThreadDto.Id,
                ChatList = new ObservableCollection<ChatMessageDto>(ChatList),
                IsChatAttachmentEnable = IsChatAttachmentEnable,
                PreviewAndDownloadAccess = PreviewAndDownloadAccess,
                LocalFolder = _localFolder,
                ChatThreadDto = chatThreadDto
            };
            //get messages as per conversation id
            var chatHistoryModel = await _chatModel.GetChatHistoryByThreadId(DialogService, chatRelatedDetails,
                _historyCurrentPage, false);
            BindChatThread(chatThreadDto, chatHistoryModel);
            AttachmentList = chatHistoryModel.AttachmentList ?? new ObservableCollection<ChatAttachmentDto>();
            TotalMessageCount = chatHistoryModel.TotalMessageCount;
            AddMoreCaptionInThreadName(chatThreadDto);
            // The read ids come from the model, built from the freshly bound _messageList and the
            // emptied _messageIds, and are then sent in MarkAsRead.
            _messageIds = _chatModel.GetMessageIdsListForMarkRead(_messageList, _messageIds);
            await _chatModel.MarkAsRead(DialogService, chatThreadDto.Id, _messageIds,
                _chatModel.HistoryCurrentPage, chatThreadDto);

            // The show-window message is sent only when the loaded history has at least one
            // message.
            NoChatHistoryFound = !ChatList.Any();
            IsChatHistoryFound = !NoChatHistoryFound;
            if (IsChatHistoryFound)
            {
                MessengerInstance.Send(new ShowChatWindowMessage());
            }

            IsChatInfoVisible = false;
        }

        /// <summary>
        /// For a Context starting with "g-", the more-participants caption is always hidden.
        /// Otherwise it shows only in group chats with more than one remaining member: MembersCount
        /// 3 in a group shows it, and 1 hides it.
        /// </summary>
        private void AddMoreCaptionInThreadName(ChatThreadDto chatThreadDto)
        {
            MembersCount = chatThreadDto.Members?.Count ?? 0;
            RemainMembersCount = chatThreadDto.MembersCount;
            if (chatThreadDto.Context != null &&
                chatThreadDto.Context.StartsWith("g-"))
            {
                IsMoreParticipantsRemain = false;
            }
            else
            {
                IsMoreParticipantsRemain = RemainMembersCount > 1 && IsGroupChat;
            }
        }

        /// <summary>
        /// Copies the name, the group flag and the default text from the profile model, and the
        /// messages and paging flag from the history result. A null ChatMessages gives an empty
        /// list, so ChatList is never null afterwards.
        /// </summary>
        private void BindChatThread(ChatThreadDto chatThreadDto, ChatHistoryModel chatHistoryModel)
        {
            var chatTheadProfileModel =
                _chatModel.BindSelectedChatProfile(chatThreadDto, GlobalInstance.ChatThreadCollection,
                    IsChatAttachmentEnable);
            ChatList = chatHistoryModel.ChatMessages ?? new ObservableCollection<ChatMessageDto>();
            _messageList = chatHistoryModel.MessageList;
            ChatName = chatTheadProfileModel.ChatName;
            IsGroupChat = chatTheadProfileModel.IsGroupChat;
            IsMoreChatAvailable = chatHistoryModel.IsMoreChatAvailable;
            DefaultChatToOtherText = chatTheadProfileModel.DefaultChatToOtherText;
        }

        /// <summary>
        /// Despite the name this method is synchronous. It does nothing when offline or while an
        /// earlier send is still in progress, and otherwise sends to the selected thread's id.
        /// </summary>
        private void ChatSendButtonMethodAsync(object commandParam)
        {
            try
            {
                if (!IsConnectedToInternet(true) || _isMessageInProgress)
                {
                    return;
                }

                SendChat(commandParam, SelectedChatThread?.Id, false);
            }
            catch (System.Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat,
                    GAConstants.GA_ChatMessage, exception);
            }
        }

        /// <summary>
        /// Goes ahead only when the selected thread is present in the global thread collection, and
        /// then passes the current thread state to the model in one object.
        /// </summary>
        private void InstantGroupChat(SelectedParticipantDto selectedParticipants)
        {
            try
            {
                var isGroupChatThread = GlobalInstance.ChatThreadCollection.FirstOrDefault(x => x.Id == SelectedChatThread?.Id);
                if (isGroupChatThread == null)
                {
                    return;
                }

                var instantGroupChat = new InstantGroupChat
                {
                    selectedParticipants = selectedParticipants,
                    chatThreadCollection = GlobalInstance.ChatThreadCollection,
                    currentThreadId = SelectedChatThread?.Id,
                    currentChatName = CurrentChatName,
                    remainMembersCount = RemainMembersCount,
                    selectedChatThread = SelectedChatThread,
                    isChatAttachmentEnable = IsChatAttachmentEnable,
                };
                _chatModel.InstantGroupChat(DialogService, instantGroupChat);
            }
            catch (System.Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, GAConstants.GA_MemToInstantGroup,
                    exception);
            }
        }

        /// <summary>
        /// Returns early when offline or when a meeting is already running. The finally block
        /// closes any open global popup on every path, including early returns and errors.
        /// </summary>
        private async System.Threading.Tasks.Task MeetWithVideoMethod()
        {
            try
            {
                if (!IsConnectedToInternet(true) || IsMeetingInProgress())
                {
                    return;
                }

                _serviceUtility.TrackGAEvent(GAConstants.GA_Chat, GAConstants.GA_VideoCall);
                if (SelectedChatThread != null)
                {
                    // Passes false, the same value that MeetWithVideoMethod's sibling sends as
                    // true for the call without video.
                    await DirectCallingMethod(false);
                }
            }
            catch (System.Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception);
                return;
            }
            finally
            {
                if (GlobalInstance.CurrentPopup != null)
                {
                    GlobalInstance.CurrentPopup.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Mirrors MeetWithVideoMethod but passes true, and has no null check on the thread here,
        /// because DirectCallingMethod checks SelectedChatThread itself.
        /// </summary>
        private async System.Threading.Tasks.Task MeetWithOutVideoMethod()
        {
            try
            {
                if (!IsConnectedToInternet(true) || IsMeetingInProgress())
                {
                    return;
                }

                _serviceUtility.TrackGAEvent(GAConstants.GA_Chat, GAConstants.GA_MeetwithoutVideo);
                await DirectCallingMethod(true);
            }
            catch (System.Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception);
                return;
            }
            finally
            {
                if (GlobalInstance.CurrentPopup != null)
                {
                    GlobalInstance.CurrentPopup.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the global callee list from thread members, leaving out the current user and
        /// any id containing "gu-", and then validates before starting the call.
        /// </summary>
        private async System.Threading.Tasks.Task DirectCallingMethod(bool meetWithVideo)
        {
            try
            {
                if (!IsConnectedToInternet(true) || SelectedChatThread == null)
                {
                    return;
                }

                // A fresh list replaces the old one, so callees from an earlier call never carry
                // over; ValidateDirectCalling reads its Count next.
                GlobalInstance.UserNodeListSelected = new List<UserNodeDto>();
                foreach (var userDto in SelectedChatThread.Members
                             .Where(x => x.Id != GlobalInstance.UserProfile?._id && !x.Id.Contains("gu-"))
                             .ToList())
                {
                    GlobalInstance.UserNodeListSelected.Add(new UserNodeDto()
                    {
                        Id = userDto.Id,
                        Name = userDto.Name,
                        ProfilePicture = userDto.ProfilePicture
                    });
                }

                if (!ValidateDirectCalling())
                {
                    return;
                }

                await StartDirectCalling(meetWithVideo);
            }
            catch (System.Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception);
            }
        }

        /// <summary>
        /// A group chat with at most one callee shows the group-call dialog. Otherwise, an empty
        /// callee list where another member's id contains "gu-" shows the guest dialog. For
        /// example, a one-to-one chat whose only other member has such an id ends in the second
        /// branch and no call starts.
        /// </summary>
        private bool ValidateDirectCalling()
        {
            if (SelectedChatThread.IsGroupChat && GlobalInstance.UserNodeListSelected.Count <= 1)
            {
                DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.GroupCallingMsg, DorriVo.Common.Properties.Resources.GroupCall);
                return false;
            }
            else if (GlobalInstance.UserNodeListSelected is
                     { Count: 0 } &&
                     SelectedChatThread.Members.Any(x => x.Id != GlobalInstance.UserProfile?._id && x.Id.Contains("gu-")))
            {
                DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.GuestCalling, DorriVo.Common.Properties.Resources.GroupCall);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A Context containing "g-" starts a group call with the matching entry from
        /// AllUsersGroupModelList, which may be null when none matches. Any other thread starts a
        /// conference named after the thread, or with an empty name for a single chat.
        /// </summary>
        private async System.Threading.Tasks.Task StartDirectCalling(bool meetWithVideo)
        {
            if (SelectedChatThread?.Context?.Contains("g-") == true)
            {
                var chatGroup = GlobalInstance.AllUsersGroupModelList?.FirstOrDefault(x => x.Id == SelectedChatThread.Context);
                await _directCallingModel.InitiateGroupCallAsync(DialogService, chatGroup, meetWithVideo,
                    ScreenNames.Recents.ToString());
            }
            else
            {
                var meetingName = SelectedChatThread?.IsSingleChat == true
                    ? string.Empty
                    : (SelectedChatThread as ProfilePicInfo)?.Name;
                await _directCallingModel.StartConferenceMethod(DialogService, meetWithVideo,
                    ScreenNames.Recents.ToString(), meetingName);
            }
        }

        private void OnRemoveContactFavourite()
        {
            if (!IsConnectedToInternet(true))
            {
                return;
            }

            // GlobalInstance.CurrentPage must hold a ScreenNames member name, because Enum.Parse
            // throws otherwise and this method has no catch.
            MessengerInstance.Send(new AddRemoveFaviouriteContactMessage()
            {
                IsAdd = false,
                CallingScreen = (ScreenNames)Enum.Parse(typeof(ScreenNames), GlobalInstance.CurrentPage)
            });
        }

        /// <summary>
        /// Same message as OnRemoveContactFavourite with IsAdd set to true, and it depends on the
        /// same CurrentPage parse.
        /// </summary>
        private void OnAddContactToFavourite()
        {
            if (!IsConnectedToInternet(true))
            {
                return;
            }

            MessengerInstance.Send(new AddRemoveFaviouriteContactMessage()
            {
                IsAdd = true,
                CallingScreen = (ScreenNames)Enum.Parse(typeof(ScreenNames), GlobalInstance.CurrentPage)
            });
        }

        private void OnInviteOthersToChat(string chatType)
        {
            MessengerInstance.Send(new InviteOthersToChatMessage());
        }

        /// <summary>
        /// Return sends unless the modifier state is exactly Shift, so Shift+Return is left to the
        /// text box, while Ctrl+Return still sends. It also sends only when the formatter is not
        /// expanded. Setting Handled stops the key from reaching the input control after the send.
        /// </summary>
        void CheckChatSendButtonMethod(KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    if (Keyboard.Modifiers != ModifierKeys.Shift)
                    {
                        if (this.DorriVoTextFormatterViewModel.IsExpanded == false)
                        {
                            ChatSendButtonCommand.Execute(null);
                            e.Handled = true;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat,
                    nameof(CheckChatSendButtonMethod), ex);
            }
        }

        /// <summary>
        /// Asks only while an upload is running. Yes sends the pending content and clears
        /// IsUploading, and No cancels the upload. Any other result leaves the upload as it is.
        /// </summary>
        private async System.Threading.Tasks.Task UploadConfirmation()
        {
            if (IsUploading == true)
            {
                var dialogResult =
                    await DialogService.ShowDialogYesNo(DorriVo.Common.Properties.Resources.UploadConfirmation,
                        DorriVo.Common.Properties.Resources.FileUploading, DorriVo.Common.Properties.Resources.strNo, DorriVo.Common.Properties.Resources.StrYes);
                if (dialogResult == DorriVo.Entities.Enums.DialogResult.Yes)
                {
                    ChatSendButtonMethodAsync(false);
                    IsUploading = false;
                }
                else if (dialogResult == DorriVo.Entities.Enums.DialogResult.No)
                {
                    CancelUploading();
                }
            }
        }

        /// <summary>
        /// Runs synchronously on the UI dispatcher. Type strings other than the two listed are
        /// ignored without logging.
        /// </summary>
        private void MessageReceivedFromOutSideChat(ChatRefresh model)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(new System.Action(() =>
            {
                try
                {
                    switch (model.Type)
                    {
                        case "OutSideChatMessageUpdate":
                            ChatMessageDelete(model.ChatMsgComponent);
                            break;

                        case "OutSideChatMessageRefresh":
                            // The refresh is queued and not awaited, so
                            // MoveChatThreadTopofListMessage is sent before the message is
                            // displayed. The socket flag is set only after the refresh finishes,
                            // and only when that thread is the open one.
                            Application.Current?.Dispatcher.BeginInvoke(new System.Action(async () =>
                            {
                                await OutSideChatMessageRefresh(model.ChatMsgComponent);
                                if (SelectedChatThread?.Id == model.ChatMsgComponent.threadId)
                                {
                                    _isSocketMessageReceived = true;
                                }
                            }));
                            MessengerInstance.Send(new MoveChatThreadTopofListMessage()
                                { ThreadIdToMoveToTopList = model.ChatMsgComponent.threadId });

                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat,
                        "RefreshMessageReceived", ex);
                }
            }));
        }

        /// <summary>
        /// For the open thread, it updates the name, replaces _messageIds with only the new id, and
        /// displays the message; for any other thread, it only raises the unread count.
        /// </summary>
        private async System.Threading.Tasks.Task OutSideChatMessageRefresh(DorriVo.Entities.ResponseModels.Message chatMsgComponent)
        {
            try
            {
                Logger.Instance.Info(_entityIdentification, "Checking Compilation Time--- New message received",
                    true, nameof(OutSideChatMessageRefresh));
                // The context-menu refresh is sent only while the main window itself has focus.
                if (Application.Current.MainWindow.IsFocused)
                {
                    MessengerInstance.Send(new RefreshContextMenu() { Type = "OutSideFileMoreInfo"});

                }
                var chatThread =
                    GlobalInstance.ChatThreadCollection?.FirstOrDefault(x =>
                        x.Id == chatMsgComponent.threadId);
                if (SelectedChatThread?.Id == chatMsgComponent.threadId)
                {
                    UpdateThreadName(chatMsgComponent, chatThread);
                    _messageIds = new List<string>() { chatMsgComponent._id };
                    await DisplayChatMessage(chatMsgComponent, chatThread);
                    Logger.Instance.Info(_entityIdentification,
                        "Checking Compilation Time --- New message Processed --- Time Take--", true,
                        nameof(OutSideChatMessageRefresh));
                }
                else
                {
                    UpdateThreadUnreadCount(chatMsgComponent, chatThread);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat,
                    $"ChatMessageRefresh", ex);
                return;
            }
        }

        /// <summary>
        /// Messages sent by the current user never raise the unread count. A thread missing from
        /// the collection is left unchanged.
        /// </summary>
        void UpdateThreadUnreadCount(DorriVo.Entities.ResponseModels.Message chatMsgComponent, ChatThreadDto chatThread)
        {
            if (chatThread != null)
            {
                if (chatMsgComponent.createdBy != GlobalInstance.UserProfile?._id)
                {
                    chatThread.UnreadCount++;
                    chatThread.UnreadCountVisible = true;
                }
            }
        }

        /// <summary>
        /// Renames only two-member threads, when the message context contains "u-" and the sender
        /// is not the current user. The thread name, ChatName and the sender's member entry all
        /// become the creator's first and last name joined by a space.
        /// </summary>
        void UpdateThreadName(DorriVo.Entities.ResponseModels.Message chatMsgComponent, ChatThreadDto chatThread)
        {
            if (chatMsgComponent.context != null && chatThread?.Members.Count == 2 &&
                chatMsgComponent.context.Contains("u-") &&
                chatMsgComponent.createdBy != GlobalInstance.UserProfile._id)
            {
                chatThread.Name = $"{chatMsgComponent.creatorsName} {chatMsgComponent.creatorsLName}";
                ChatName = chatThread.Name;
                foreach (var callUser in chatThread.Members.Where(x => x.Id == chatMsgComponent.createdBy))
                {
                    callUser.Name = chatThread.Name;
                }
            }
        }

        /// <summary>
        /// The model removes the message from both lists in place, and the file count is read
        /// afterwards so that it matches the reduced attachment list.
        /// </summary>
        void ChatMessageDelete(DorriVo.Entities.ResponseModels.Message chatMsgComponent)
        {
            _chatModel.ChatMessageDelete(chatMsgComponent, ChatList, AttachmentList);
            TotalFileAttachmentCount = AttachmentList.Count;
            MessengerInstance.Send(new RefreshContextMenu() { Type = "OutSideFileMoreInfo"});
        }

        /// <summary>
        /// Opens the info panel and closes the files panel. Invite is enabled only for a "g-"
        /// context whose group in AllUsersGroupModelList has a UserId equal to the current user's
        /// id; every other case disables it.
        /// </summary>
        private void ViewOpenChatInfoPage()
        {
            try
            {
                IsChatFilesVisible = false;
                IsChatInfoVisible = true;
                IsMemberExpander = true;
                if (SelectedChatThread?.Context?.StartsWith("g-") == true)
                {
                    var chatGroupContext =
                        GlobalInstance.AllUsersGroupModelList?.FirstOrDefault(x => x.Id == SelectedChatThread.Context);
                    IsInviteEnabled = chatGroupContext != null && chatGroupContext.UserId == GlobalInstance.UserProfile?._id;
                }
                else
                {
                    IsInviteEnabled = false;
                }

                // Tells the recents view model which property changed, so it can re-read
                // IsInviteEnabled.
                MessengerInstance.Send(new UpdateRecentsViewModelMessage()
                {
                    PropertyName = nameof(IsInviteEnabled)
                });
            }
            catch (System.Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        /// <summary>
        /// Counts are refreshed only when AttachmentList is not null; otherwise the earlier values
        /// stay.
        /// </summary>
        private void ViewOpenChatFilesPage()
        {
            IsChatFilesVisible = true;
            IsChatInfoVisible = false;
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
        /// Close chat window
        /// </summary>
        private void CloseChatsWindow()
        {
            // Closing is requested through a notification message with a function name; this class
            // keeps no reference to the window.
            MessengerInstance.Send(new ChatNotificationMessage() { FunctionName = "ChatWindowClose" });
        }
        private void ViewCloseChatInfoPage()
        {
            IsChatInfoVisible = false;
        }

        /// <summary>
        /// This handles call to portal side, we need to make changes if any new portal calls are added.
        /// </summary>
        public void PortalActionsController()
        {
            // Each handler only raises PropertyChanged for its property, so bound views re-read
            // values that another view model has changed.
            _portalActionsHandler.Add(ChatActions.IsStarredGridSelected, StarredGridSelected);
            _portalActionsHandler.Add(ChatActions.IsPersonalInfoVisible, PersonalInfoVisible);
            _portalActionsHandler.Add(ChatActions.IsRecentGridSelected, RecentGridSelected);
            _portalActionsHandler.Add(ChatActions.SelectedChatThread, SelectedChat);
            _portalActionsHandler.Add(ChatActions.IsShowContactRequestsVisible, ShowContactRequestsVisible);
            _portalActionsHandler.Add(ChatActions.ExternalContactsRequests, ContactsRequests);
            _portalActionsHandler.Add(ChatActions.IsInviteEnabled, InviteEnabled);
        }

        /// <summary>
        /// Used to make portal actions call from viewmodel.
        /// Add a new call in case of new calls.
        /// </summary>
        /// <param name="msg">A model, involving the type of call that needs to be made.</param>
        private void OnUpdateChatViewModelMessage(UpdateChatViewModelMessage msg)
        {
            try
            {
                // The message's property name is parsed as a ChatActions name; for example,
                // "IsInviteEnabled" runs InviteEnabled. A name that does not parse does nothing,
                // and a parsed value with no registered handler makes the indexer throw, which the
                // catch logs.
                var isChatActions = System.Enum.TryParse(msg.PrpertyName, out ChatActions chatActions);
                if (isChatActions)
                {
                    _portalActionsHandler[chatActions].Invoke();
                }
            }
            catch (System.Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, "Chat Message Update",
                    exception, "OnUpdateChatViewModelMessage");
            }
        }

        void InviteEnabled()
        {
            RaisePropertyChanged(nameof(IsInviteEnabled));
        }

        void ContactsRequests()
        {
            // After notifying, the default collection view is refreshed so that its current
            // sorting and filtering apply again to the changed list.
            RaisePropertyChanged(nameof(ExternalContactsRequests));
            if (ExternalContactsRequests != null)
            {
                System.Windows.Data.CollectionViewSource.GetDefaultView(ExternalContactsRequests)?.Refresh();
            }
        }

        void ShowContactRequestsVisible()
        {
            RaisePropertyChanged(nameof(IsShowContactRequestsVisible));
            // Keeps the two panels exclusive: showing contact requests deselects the starred grid,
            // and hiding them selects it.
            IsStarredGridSelected = !IsShowContactRequestsVisible;
        }

        void SelectedChat()
        {
            RaisePropertyChanged(nameof(SelectedChatThread));
        }

        void RecentGridSelected()
        {
            RaisePropertyChanged(nameof(IsRecentGridSelected));
        }

        void PersonalInfoVisible()
        {
            RaisePropertyChanged(nameof(IsPersonalInfoVisible));
        }

        void StarredGridSelected()
        {
            RaisePropertyChanged(nameof(IsStarredGridSelected));
        }

        /// <summary>
        /// The loader is shown before the try block, and the finally block hides it on every path,
        /// including the early return when there is no thread or no meeting details.
        /// </summary>
        private void JoinOngoingChatGroupCall()
        {
            LoaderVisibility = true;
            try
            {
                if (SelectedChatThread == null || GlobalInstance?.DashBoardMeetingDetails?.Any() != true)
                {
                    return;
                }

                // Takes the last dashboard meeting whose groupId equals the thread's Context, and
                // wraps it in a one-item list for the model to prepare.
                var data = GlobalInstance.DashBoardMeetingDetails.LastOrDefault(x => x.groupId == SelectedChatThread.Context);
                List<DashboardMeeting> lstMeeting = new List<DashboardMeeting>() { data };
                var meetingList = _joinMeetingModel.PrepareMeetingList(lstMeeting);
                if (meetingList != null)
                {
                    // The preparation-room message goes out before the StartMeeting message, so
                    // that receivers get the room setup first.
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new PreparationRoomModel(false, false));
                    // All meeting fields come from the first prepared item, and isParticipant
                    // falls back to false when that item is null.
                    var _meetingBasedOnUrl = new StartMeeting()
                    {
                        isJoinMeeting = false,
                        joinMeetingviaCalendar = true,
                        meetingName = meetingList.First()?.Name,
                        isParticipant = meetingList.First()?.IsParticipant ?? false,
                        _id = meetingList.First()?.Id,
                        SelectedMeetingItem = meetingList.First()
                    };
                    Messenger.Default.Send(_meetingBasedOnUrl);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "JoinOngoingGroupCall", ex);
                CommonUtility.TrackError(ex);
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Only sets the flag; the message's content is not read.
        /// </summary>
        private void NoInternetInfoReceived(ChatNoInternetInfo noInternetInfo)
        {
            IsInternetRequiredCheck = true;
        }

        /// <summary>
        /// Copies the message's mOn value onto the matching thread in the global collection, and
        /// ignores threads that are not found.
        /// </summary>
        private void UpdateChatThreadCollection(RefreshChatCollection refreshChatCollection)
        {
            var chatThread =
                GlobalInstance.ChatThreadCollection?.FirstOrDefault(x =>
                    x.Id == refreshChatCollection.ChatMsgComponent.threadId);
            if (chatThread != null)
            {
                chatThread.MOn = refreshChatCollection.ChatMsgComponent.mOn;
            }
        }

        /// <summary>
        /// Downloads for the thread that is selected when the command runs, not the thread that was
        /// selected when the list was built.
        /// </summary>
        public ICommand DownloadFileCommand => new RelayCommand<ChatAttachmentDto>(async s =>
        {
            await DownloadFileMethodAsync(s, SelectedChatThread?.Id);
        });

        public ICommand CloseChatsCommand => new RelayCommand(CloseChatsWindow);

        public ICommand OpenPreviewCommand => new RelayCommand<object>(s =>
        {
            OpenPreviewMethod(s, SelectedChatThread?.Id);
        });

        public ICommand CloseUploadingCommand => new RelayCommand(CloseUploadingMethod);

        /// <summary>
        /// Hands the main window to the upload preparation together with the selected thread id;
        /// either one may be null.
        /// </summary>
        public ICommand UploadFileCommand =>
            new RelayCommand(async () => await PrepareBodyForUpload(SelectedChatThread?.Id, App.Current?.MainWindow));

        public ICommand PlayRecordingCommand => new RelayCommand<object>(s =>
        {
            PlayRecordingMethod(s);
        });

        public ICommand CopyRecordingCommand => new RelayCommand<object>(s =>
        {
            CopyRecordingMethod(s);
        });

        public ICommand DownloadRecordingCommand => new RelayCommand<object>(async s =>
        {
            await DownloadRecordingMethod(s);
        });
    }
}
