/*
 * Drives the chat screen's recent and starred lists: it loads chat threads through the chat model,
 * keeps the displayed ChatThreadCollection (held on the global instance) ordered by MOn with the
 * newest first, and tracks which thread is selected. Commands from the view and messenger messages
 * from other view models enter through handlers that update
 * GlobalInstance.AllChatMessagesModelList first and then rebuild or reorder the view collection
 * from it. Selection flows through chained setters: choosing a recent chat sets
 * SelectedChatThread, which updates visibility flags and ongoing-call state, and the new selection
 * is broadcast as a SelectedChatThreadMessage. Favourite, participant-search, profile and call
 * actions read the selected thread and the shared global user profile. Several message handlers
 * run their list changes through the application dispatcher, and logout resets selections and the
 * list.
 */
using AutoMapper;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.ModelLayer.Chat.Interfaces;
using DorriVo.ModelLayer.Shared;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using NORVITRO.Utilities;
using NORVITRO.ViewModels.Contacts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace NORVITRO.ViewModels.Chat
{
    public partial class RecentDetailsViewModel : ContactsTabViewModel
    {
        /// <summary>
        /// One identification is shared by all log entries from this view model.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(RecentDetailsViewModel) };
        /// <summary>
        /// Chat model used for the thread list load, thread creation, preparing a searched thread,
        /// building more-options menus and binding derived properties on threads.
        /// </summary>
        private readonly IChatModel _chatModel;
        /// <summary>
        /// Used only by AutoFillSearchParticipants to look up matching users.
        /// </summary>
        private readonly IGlobalSearchService _globalSearchService;

        /// <summary>
        /// Stores the two dependencies this class uses itself, hands the rest to
        /// ContactsTabViewModel, seeds LoggedUserName and subscribes to messenger traffic and the
        /// logout event; the handlers registered here can fire as soon as construction ends, before
        /// any grid has loaded.
        /// </summary>
        public RecentDetailsViewModel(IConferenceService conferenceService, IGlobalSearchModel globalSearchModel,
           IFavouriteModel favouriteModel, IExternalContactsModel externalContactsModel,
           IVCModel vCModel, IContactsModel contactsModel, IDialogService dialogService,
           ISocketService socketService, IDirectCallingModel directCallingModel,
           IServiceUtility serviceUtility, IJoinMeetingModel joinMeetingModel, IGlobalSearchService globalSearchService,
           IChatModel chatModel) : base(conferenceService, globalSearchModel, favouriteModel, externalContactsModel, vCModel, contactsModel,
               dialogService, socketService, directCallingModel, serviceUtility, joinMeetingModel)
        {
            _chatModel = chatModel;
            _globalSearchService = globalSearchService;
            // The display name gets a "you" suffix from resources; it is empty when there is no
            // global instance.
            LoggedUserName = GlobalInstance != null ? GlobalInstance.UserProfile?.FullName + DorriVo.Common.Properties.Resources.str_You : string.Empty;
            // HistoryRefresh and ChatRefresh both go to a method named RefreshMessageReceived; the
            // two are overloads, and the message type chooses which one runs.
            MessengerInstance.Register<HistoryRefresh>(this, RefreshMessageReceived);
            // Presence updates fan out to the recent threads, the search results, the selected
            // group and the starred list.
            MessengerInstance.Register<ResponseUserStatusDetail>(this, OnlineMessageReceived);
            // New-thread requests arrive as a bare ChatThreadDto message. The handler is async, so
            // the messenger does not wait for it.
            MessengerInstance.Register<ChatThreadDto>(this, async o => await CreateNewThreadAPI(o));
            MessengerInstance.Register<ChatRefresh>(this, RefreshMessageReceived);
            // This reload passes false to LoadChatThreadsMethod, so the thread list refreshes
            // without showing the loader.
            MessengerInstance.Register<RefreshChatThreadsMessage>(this, async o => await OnChatThreadsRefresh());
            // Other view models use this message to switch the right pane to the open chat window;
            // no payload is read.
            MessengerInstance.Register<ShowChatWindowMessage>(this, OnShowChatWindowMessage);
            // The handler ignores requests whose CallingScreen is not Recents.
            MessengerInstance.Register<AddRemoveFaviouriteContactMessage>(this, async o => await OnAddOrRemoveFavouriteContact(o));
            // An invite request arriving this way invites into the selected thread, because the
            // handler passes no chat type.
            MessengerInstance.Register<InviteOthersToChatMessage>(this, OnInviteOthersToChat);
            // Only the IsInviteEnabled property name is acted on; it is re-raised so bindings pick
            // up the global flag.
            MessengerInstance.Register<UpdateRecentsViewModelMessage>(this, OnUpdateRecentsViewModelMessage);
            // The handler keeps the current selection while the named thread moves to the top of
            // the list.
            MessengerInstance.Register<MoveChatThreadTopofListMessage>(this, OnMoveChatThreadTopofListMessage);
            // A refreshed DTO updates the global list and replaces the selection only when its id
            // matches.
            MessengerInstance.Register<RefreshChatThread>(this, RefreshChatThreadDto);
            // When the user logs out, selections and the thread list are reset.
            _serviceUtility.OnLogout += ResetValues;
        }

        #region public properties

        private bool _noChatThreadsFound;
        /// <summary>
        /// Drives the empty-state view; it is recomputed after a full load and after each
        /// single-thread refresh, but not when a thread is removed.
        /// </summary>
        public bool NoChatThreadsFound
        {
            get
            {
                return _noChatThreadsFound;
            }
            set
            {
                _noChatThreadsFound = value;
                RaisePropertyChanged(nameof(NoChatThreadsFound));
            }
        }

        private ChatThreadDto _previousSelectedChatThread;
        public ChatThreadDto PreviousSelectedChatThread
        {
            get { return _previousSelectedChatThread; }
            set
            {
                _previousSelectedChatThread = value;
                RaisePropertyChanged(nameof(PreviousSelectedChatThread));
            }
        }

        private ChatThreadDto _selectedChatThread;
        public ChatThreadDto SelectedChatThread
        {
            // The setter logs the choice, decides whether a call is ongoing, and syncs the
            // grid-selected and personal-info flags; with null it may ask the chat view to refresh
            // the external-contact requests.
            get { return _selectedChatThread; }
            set
            {
                _selectedChatThread = value;
                if (value != null)
                {
                    Logger.Instance.Info(_entityIdentification, $"Selected chat thread, id:{value.Id}, name:{value.Name},{GAConstants.GA_Email}:{value.Email}", isLogInRelease: true, methodName: nameof(SelectedChatThread));
                    SelectedChatItemMethod();
                    // The first member other than the current user is used only in the log line
                    // below; it is null when every member is the current user.
                    var user = value.Members.FirstOrDefault(x => x.Id != GlobalInstance.UserProfile._id);
                    Logger.Instance.Info(_entityIdentification, $"Selected chat thread, id:{value.Id}, user id:{user?.Id}, name:{value.Name},{GAConstants.GA_Email}:{value.Email}", isLogInRelease: true, methodName: nameof(SelectedChatThread));
                    if (GlobalInstance.AppConfig != null && GlobalInstance.AppConfig.multiDeviceCallSupport)
                    {
                        // A meeting for this group counts as ongoing when its start and end times
                        // have the same long time text; this check applies only with multi-device
                        // call support.
                        value.IsOngoingCall = GlobalInstance.DashBoardMeetingDetails != null && GlobalInstance.DashBoardMeetingDetails.Any(x => x.groupId == value.Context && x.startTime.ToLongTimeString() == x.endTime.ToLongTimeString());
                    }
                    else
                    {
                        // Without multi-device support the flag is reset on every selection, so an
                        // earlier true value does not carry over.
                        value.IsOngoingCall = false;
                    }
                }
                else
                {
                    if (IsRecentGridSelected)
                    {
                        // IsRecentGridSelected still holds its old value here, because this setter
                        // updates it only below; the message goes out only when a recent row had
                        // been selected before the clear.
                        MessengerInstance.Send(new UpdateChatViewModelMessage { PrpertyName = nameof(ExternalContactsRequests) });
                    }
                }
                // Both flags follow whether a thread is now selected, so clearing the selection
                // also hides personal info.
                IsPersonalInfoVisible = IsRecentGridSelected = SelectedChatThread != null;
                // Raised after the flags change, so a binding reacting to the new selection
                // already sees the updated visibility.
                RaisePropertyChanged(nameof(SelectedChatThread));
            }
        }



        private ChatThreadDto _searchItemChatThread;
        /// <summary>
        /// Picking a hit acts only while the jump-search grid is showing; otherwise the value is
        /// stored and nothing else happens.
        /// </summary>
        public ChatThreadDto SearchItemChatThread
        {
            get { return _searchItemChatThread; }
            set
            {
                _searchItemChatThread = value;
                RaisePropertyChanged(nameof(SearchItemChatThread));
                // Picking a search hit leaves jump-search mode, clears every row highlight, moves
                // the hit to the top and selects it.
                if (_searchItemChatThread != null && IsJumpToSearchGridVisible)
                {
                    IsJumpToSearchGridVisible = false;
                    IsLeftPanelVisible = true;
                    // ToList gives a List so ForEach can be used; the flag changes land on the
                    // shared thread objects themselves.
                    GlobalInstance.AllChatMessagesModelList?.ToList().ForEach(x => x.IsRowSelected = false);
                    // Passing true makes the moved thread the recent selection, which through
                    // SeletedRecentChat also sets SelectedChatThread and broadcasts it.
                    UpdateChatThreadCollection(_searchItemChatThread.Id, true);
                    // Clearing the text runs its setter, which hides the close button and calls
                    // SearchInChat with an empty string.
                    JumpToSearchText = string.Empty;
                }
            }
        }

        private bool _noSearchResults;
        public bool NoSearchResults
        {
            get { return _noSearchResults; }
            set
            {
                _noSearchResults = value;
                RaisePropertyChanged(nameof(NoSearchResults));
            }
        }
        private bool _isJumpToSearchGridVisible;
        public bool IsJumpToSearchGridVisible
        {
            get { return _isJumpToSearchGridVisible; }
            set
            {
                _isJumpToSearchGridVisible = value;
                RaisePropertyChanged(nameof(IsJumpToSearchGridVisible));
            }
        }

        /// <summary>
        /// Backed by _isLeftPanelVisible, declared with the private fields further down and
        /// starting as true.
        /// </summary>
        public bool IsLeftPanelVisible
        {
            get { return _isLeftPanelVisible; }
            set
            {
                _isLeftPanelVisible = value;
                RaisePropertyChanged(nameof(IsLeftPanelVisible));
            }
        }

        private bool _isChatWindowVisible;
        public bool IsChatWindowVisible
        {
            get { return _isChatWindowVisible; }
            set
            {
                _isChatWindowVisible = value;
                RaisePropertyChanged(nameof(IsChatWindowVisible));
            }
        }

        public ObservableCollection<ChatThreadDto> ChatThreadCollection
        {
            // The collection is shared through GlobalInstance, so replacing it affects every view
            // bound to the same global.
            get => GlobalInstance.ChatThreadCollection;
            set
            {
                // Replacing the instance raises one change notification for the whole list; the
                // Insert and Remove calls elsewhere rely on the collection's own change events
                // instead.
                GlobalInstance.ChatThreadCollection = value;
                RaisePropertyChanged(nameof(ChatThreadCollection));
            }
        }

        private DorriVo.Entities.ResponseModels.ChatThread _searchedchatThread;
        /// <summary>
        /// When it is set, every later LoadChatThreadsMethod run prepares this thread through the
        /// chat model and selects the matching entry after the reload.
        /// </summary>
        public DorriVo.Entities.ResponseModels.ChatThread SearchedchatThread
        {
            get { return _searchedchatThread; }
            set
            {
                _searchedchatThread = value;
                RaisePropertyChanged(nameof(SearchedchatThread));
            }
        }

        private ObservableCollection<ChatThreadDto> _searchThreadCollection;
        /// <summary>
        /// Online status changes are copied onto the single chats in this list as well as onto the
        /// main thread list.
        /// </summary>
        public ObservableCollection<ChatThreadDto> SearchThreadCollection
        {
            get { return _searchThreadCollection; }
            set
            {
                _searchThreadCollection = value;
                RaisePropertyChanged(nameof(SearchThreadCollection));
            }
        }

        private bool _isFromCallWindow;

        /// <summary>
        /// Reset to false on each grid load, together with the matching flag on the text formatter.
        /// </summary>
        public bool IsFromCallWindow
        {
            get { return _isFromCallWindow; }
            set
            {
                _isFromCallWindow = value;
                RaisePropertyChanged(nameof(IsFromCallWindow));
            }
        }

        private string _participantSearch;
        /// <summary>
        /// User search
        /// </summary>
        public string ParticipantSearch
        {
            get { return _participantSearch; }
            set
            {
                _participantSearch = value;
                RaisePropertyChanged(nameof(ParticipantSearch));
                // The returned task is not awaited, so the setter returns at once and the search
                // handles its own errors inside its try block.
                AutoFillSearchParticipants();
            }
        }

        private GlobalSearchDisplayDto _selectedGlobalSearchNodeModel;
        /// <summary>
        /// Getting input from user and assigning the details after autocomplete event
        /// </summary>
        public GlobalSearchDisplayDto SelectedGlobalSearchNodeModel
        {
            get
            {
                return _selectedGlobalSearchNodeModel;
            }
            set
            {
                _selectedGlobalSearchNodeModel = value;
                RaisePropertyChanged(nameof(SelectedGlobalSearchNodeModel));
                // The method returns at once for null, so clearing the selection after an add does
                // not add anything.
                AutoFillContactSelectionMethod();
            }
        }

        private ObservableCollection<SelectedParticipantDto> _participantList;
        /// <summary>
        /// Keeping track of participants in the filter
        /// </summary>
        public ObservableCollection<SelectedParticipantDto> ParticipantList
        {
            get
            {
                return _participantList;
            }
            set
            {
                _participantList = value;
                RaisePropertyChanged(nameof(ParticipantList));
            }
        }

        private FavouriteDto _selectedFavouriteModel;
        public FavouriteDto SelectedFavouriteModel
        {
            get { return _selectedFavouriteModel; }
            set
            {
                // Starred and recent selections exclude each other: setting one clears the other.
                if (SeletedRecentChat != null)
                {
                    SeletedRecentChat = null;
                }
                // Assigning null, as ResetValues and the recent-chat setter do, still reaches
                // CreateNewChatMethod below, which returns at once when no favourite is set.
                _selectedFavouriteModel = value;
                RaisePropertyChanged(nameof(SelectedFavouriteModel));
                // Selecting a favourite starts a chat at once. The call is not awaited, so any
                // failures there go unobserved.
                CreateNewChatMethod();
            }
        }

        private ChatThreadDto _seletedRecentChat;
        public ChatThreadDto SeletedRecentChat
        {
            get { return _seletedRecentChat; }
            set
            {
                if (SelectedFavouriteModel != null)
                {
                    // This runs the favourite setter with null; its chat creation call then
                    // returns without doing anything.
                    SelectedFavouriteModel = null;
                }
                _seletedRecentChat = value;
                // More-options are built lazily, only when the menu collection exists and is
                // empty.
                if (_seletedRecentChat?.ContextMenuCollection?.Count == 0)
                {
                    _chatModel.UpdateChatMoreOptions(_seletedRecentChat);
                }
                RaisePropertyChanged(nameof(SeletedRecentChat));
                // Choosing a recent chat also sets the selected thread and broadcasts it to other
                // view models.
                SelectedChatThread = _seletedRecentChat;
                // The broadcast carries SelectedChatThread as its setter left it, which is the
                // recent chat just stored.
                MessengerInstance.Send(new SelectedChatThreadMessage() { SelectedChatThread = SelectedChatThread });
            }
        }

        private ObservableCollection<FavouriteDto> _starredRecentList;
        /// <summary>
        /// Rebuilt as a new collection by BindRecentStarredGrid each time favourites are bound;
        /// presence updates change its items in place.
        /// </summary>
        public ObservableCollection<FavouriteDto> StarredRecentList
        {
            get { return _starredRecentList; }
            set
            {
                _starredRecentList = value;
                RaisePropertyChanged(nameof(StarredRecentList));
            }
        }

        /// <summary>
        /// Stored on the global instance, so every view model reading
        /// GlobalInstance.IsInviteEnabled sees the same value.
        /// </summary>
        public bool IsInviteEnabled
        {
            get { return GlobalInstance.IsInviteEnabled; }
            set
            {
                GlobalInstance.IsInviteEnabled = value;
                RaisePropertyChanged(nameof(IsInviteEnabled));
            }
        }
        public bool IsRecentsSearchCloseBtnVisible
        {
            // Derived from the search text alone; JumpToSearchText raises its change so the close
            // button follows the text.
            get { return !string.IsNullOrEmpty(JumpToSearchText); }
        }
        private string _jumpToSearchText;
        public string JumpToSearchText
        {
            get { return _jumpToSearchText; }
            set
            {
                _jumpToSearchText = value;
                RaisePropertyChanged(nameof(JumpToSearchText));
                RaisePropertyChanged(nameof(IsRecentsSearchCloseBtnVisible));
                // Every change, including clearing to empty, reruns SearchInChat at once, with no
                // delay between keystrokes.
                SearchInChat();
            }
        }
        private bool _isStarredGridVisible;
        /// <summary>
        /// Starts hidden and is flipped by ShowHideStarredCommand.
        /// </summary>
        public bool IsStarredGridVisible
        {
            get { return _isStarredGridVisible; }
            set
            {
                _isStarredGridVisible = value;
                RaisePropertyChanged(nameof(IsStarredGridVisible));
            }
        }

        private bool _isRecentGridVisible = true;
        /// <summary>
        /// Starts visible and is flipped by ShowHideRecentCommand.
        /// </summary>
        public bool IsRecentGridVisible
        {
            get { return _isRecentGridVisible; }
            set
            {
                _isRecentGridVisible = value;
                RaisePropertyChanged(nameof(IsRecentGridVisible));
            }
        }

        private string _defaultChatToOtherText = string.Empty;
        public string DefaultChatToOtherText
        {
            get { return _defaultChatToOtherText; }
            set
            {
                _defaultChatToOtherText = value;
                RaisePropertyChanged(nameof(DefaultChatToOtherText));
            }
        }

        private string _loggedUserName = string.Empty;
        public string LoggedUserName
        {
            get { return _loggedUserName; }
            set
            {
                _loggedUserName = value;
                RaisePropertyChanged(nameof(LoggedUserName));
            }
        }

        private bool _isEmptyGridItemInfoVisible = true;
        public bool IsEmptyGridItemInfoVisible
        {
            get { return _isEmptyGridItemInfoVisible; }
            set
            {
                _isEmptyGridItemInfoVisible = value;
                RaisePropertyChanged(nameof(IsEmptyGridItemInfoVisible));
            }
        }



        private int _remainMembersCount;
        /// <summary>
        /// Passed as is to the chat model whenever thread properties are bound or a thread is
        /// prepared or created.
        /// </summary>
        public int RemainMembersCount
        {
            get { return _remainMembersCount; }
            set
            {
                _remainMembersCount = value;
                RaisePropertyChanged(nameof(RemainMembersCount));
            }
        }

        private DorriVoTextFormatterViewModel _dorriVoTextFormatterViewModel;

        /// <summary>
        /// Only its IsFromCallWindow flag is touched here, and only when an instance is present.
        /// </summary>
        public DorriVoTextFormatterViewModel DorriVoTextFormatterViewModel
        {
            get { return _dorriVoTextFormatterViewModel; }
            set
            {
                _dorriVoTextFormatterViewModel = value;
                RaisePropertyChanged(nameof(DorriVoTextFormatterViewModel));
            }
        }

        /// <summary>
        /// Defaults to true when the app config or the flag is missing; it is read again on each
        /// load.
        /// </summary>
        private bool isChatStarredRequired = BaseGlobalVariables.Instance.AppConfig?.isChatStarredRequired ?? true;
        /// <summary>
        /// Refreshed from the app config near the end of each LoadMethod run, so a config change
        /// shows on the next grid load.
        /// </summary>
        public bool IsChatStarredRequired
        {
            get => isChatStarredRequired;
            set
            {
                isChatStarredRequired = value;
                RaisePropertyChanged(nameof(IsChatStarredRequired));
            }
        }
        #endregion

        #region property

        /// <summary>
        /// Cleared to empty before each thread list load and set to null on logout;
        /// CreateChannelMethod and ChatThreadRemoved compare against it.
        /// </summary>
        private string _currentThreadId = string.Empty;
        private bool _isLeftPanelVisible = true;

        #endregion

        #region commands

        /// <summary>
        /// Each get builds a new RelayCommand around the method; none of the commands below has a
        /// can-execute condition, so they are always enabled.
        /// </summary>
        public ICommand RecentProfileCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    RecentProfileMethod();
                });
            }
        }
        public ICommand ShowHideStarredCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ShowHideStarredMethod();
                });
            }
        }

        public ICommand ShowHideRecentCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ShowHideRecentMethod();
                });
            }
        }

        public ICommand GridLoadedCommand
        {
            get
            {
                // The lambda is async void, so the command returns when LoadMethod first yields,
                // and exceptions are handled inside LoadMethod.
                return new RelayCommand(async () =>
                {
                    await LoadMethod();
                });
            }
        }

        public ICommand RecentGridLoadedCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await RecentGridLoadedMethod();
                });
            }
        }

        public ICommand ClearSearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ClearSearchMethod();
                });
            }
        }

        public ICommand RecentGridChatShowPopupCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    RecentGridChatShowPopupMethod();
                });
            }
        }

        public ICommand CreateChannelCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CreateChannelMethod();
                });
            }
        }

        public ICommand InviteOthersToChatCommand
        {
            get
            {
                // The command parameter becomes chatType: "newChat" starts a new chat, and
                // anything else, including null, invites into the selected thread.
                return new RelayCommand<string>(InviteOthersToChat);
            }

        }

        public ICommand RecentViewProfileCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    RecentViewProfileMethod();
                });
            }
        }

        public ICommand ViewProfileCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ViewProfileMethod();
                });
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Switches the right pane to the signed-in user's own profile: personal info on, recent
        /// selection and item panes off, and no default chat text.
        /// </summary>
        private void RecentProfileMethod()
        {
            IsPersonalInfoVisible = true;
            IsRecentGridSelected = false;
            IsRecentIndividualItemVisible = false;
            IsEmptyGridItemInfoVisible = false;
            DefaultChatToOtherText = string.Empty;
            // Recomputed here rather than reused from the constructor, so a profile name change
            // since construction is shown.
            LoggedUserName = GlobalInstance != null ? GlobalInstance.UserProfile?.FullName + DorriVo.Common.Properties.Resources.str_You : string.Empty;
        }


        /// <summary>
        /// Each keystroke clears the suggestions first, so an empty search leaves an empty list.
        /// Responses that finish out of order can still append stale results.
        /// </summary>
        public async Task AutoFillSearchParticipants()
        {
            try
            {
                // The loader comes on even for empty input; the finally block turns it off again
                // after the early return.
                LoaderVisibility = true;
                GlobalSearchNodeList = new ObservableCollection<GlobalSearchDisplayDto>();
                if (string.IsNullOrEmpty(ParticipantSearch))
                    return;

                //Service call to get the matching users
                var response = await _globalSearchService.GetGlobalSearchDataFromNodeAPI(ParticipantSearch, null, 0, GAConstants.GA_Chat, GAConstants.GA_SearchClicked);
                if (!response.HasError)
                {
                    // The parsed model may be null; the binder then adds nothing and the list
                    // stays empty.
                    var res = await _serviceUtility.ParseResult<GlobalSearchResponseModel>(response, DialogService, false);
                    BindAutoFillSearchParticipants(res);
                }

                // On an error no dialog appears: an info line and the service message are logged
                // and the list stays empty.
                if (response.HasError)
                {
                    Logger.Instance.Info(_entityIdentification, "Get all file error", isLogInRelease: false, nameof(AutoFillSearchParticipants));
                    Logger.Instance.Error(_entityIdentification, response.Message, string.Empty, string.Empty, string.Empty, string.Empty, nameof(AutoFillSearchParticipants));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, GAConstants.GA_SearchClicked, ex, methodName: nameof(AutoFillSearchParticipants));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Adds one display entry per contact to the list created at the start of the search; a
        /// null response or missing contacts leaves it as it is.
        /// </summary>
        private void BindAutoFillSearchParticipants(GlobalSearchResponseModel globalSearchResponse)
        {
            if (globalSearchResponse != null)
            {
                
                // The nullable comparison is true only when contacts is non-null and non-empty.
                if (globalSearchResponse.contacts?.Any() == true)
                {
                    foreach (var items in globalSearchResponse.contacts)
                    {
                        GlobalSearchNodeList.Add(new GlobalSearchDisplayDto()
                        {
                            Name = items.name,
                            Email = items.email,
                            Id = items._id
                        });
                    }
                }
            }
        }

        /// <summary>
        /// A person already in the list is refused with a dialog; otherwise they are added, and the
        /// suggestions and search text are cleared.
        /// </summary>
        private void AutoFillContactSelectionMethod()
        {
            try
            {
                if (SelectedGlobalSearchNodeModel == null)
                    return;
                // The list is created on first use, so it can be null until a participant is
                // picked.
                ParticipantList = ParticipantList == null ? new ObservableCollection<SelectedParticipantDto>() : ParticipantList;
                if (ParticipantList.Any(x => x.Id == SelectedGlobalSearchNodeModel.Id))
                {
                    // The duplicate check compares ids only; the dialog shows the picked name, and
                    // the list itself is left unchanged.
                    DialogService.ShowOkDialog(string.Format(DorriVo.Common.Properties.Resources.contactExistMeesage, SelectedGlobalSearchNodeModel.Name), "Chat");
                    // Resetting the search text re-runs the participant search with empty input,
                    // which just clears the suggestions.
                    ParticipantSearch = string.Empty;
                    return;
                }

                ParticipantList.Add(new SelectedParticipantDto()
                {
                    Id = SelectedGlobalSearchNodeModel.Id,
                    Name = SelectedGlobalSearchNodeModel.Name,
                    Email = SelectedGlobalSearchNodeModel.Email
                });
                // The suggestion list is replaced here, and the ParticipantSearch reset below
                // starts another search that replaces it again and returns at once on the empty
                // text.
                GlobalSearchNodeList = new ObservableCollection<GlobalSearchDisplayDto>();
                ParticipantSearch = string.Empty;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(AutoFillContactSelectionMethod), ex, methodName: nameof(AutoFillContactSelectionMethod));
            }
        }

        /// <summary>
        /// Loading stops when the user is being logged out or has no access token. The current
        /// thread id is reset and the chat window hidden before the list is fetched.
        /// </summary>
        private async Task LoadChatThreadsMethod(bool isLoaderVisibility = true)
        {
            try
            {
                if (GlobalInstance.ForceLogOut || string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                    return;

                IsChatWindowVisible = false;
                _currentThreadId = string.Empty;
                LoaderVisibility = isLoaderVisibility;
                // The view collection is built from the global thread list only after this await
                // has finished.
                await _chatModel.LoadChatsList(DialogService);
                InitializeChatThreadCollection();

                // A thread that was searched for earlier is prepared and reselected after the
                // reload.
                if (SearchedchatThread != null)
                {
                    PrepateNewChat info = new PrepateNewChat()
                    {
                        result = SearchedchatThread,
                        chatThreadCollection = ChatThreadCollection,
                        currentThreadId = SearchedchatThread._id,
                        remainMembersCount = RemainMembersCount,
                        selectedChatThread = SelectedChatThread,
                        isChatAttachmentEnable = GlobalInstance.IsChatAttachmentEnable,
                    };
                    _chatModel.PrepareNewChatThread(info);
                    // When no entry has the searched id, the selection becomes null, which also
                    // clears the grid-selected and personal-info flags.
                    SelectedChatThread = ChatThreadCollection?.FirstOrDefault(x => x.Id == SearchedchatThread._id);
                }
                // Row highlights are cleared and derived properties rebound for every thread after
                // the load.
                foreach (var chatThread in ChatThreadCollection)
                {
                    chatThread.IsRowSelected = false;
                    _chatModel.BindOtherProperties(chatThread, RemainMembersCount);
                }

                if (SelectedChatThread != null)
                {
                    // The broadcast uses the selection as it stands after the reload, whether set
                    // just above or kept from before.
                    MessengerInstance.Send(new SelectedChatThreadMessage() { SelectedChatThread = SelectedChatThread });
                }

                // Runs after the list and selection are settled, followed by two
                // NotificationMessageForChat broadcasts with fixed keys.
                RunBackGroundWork();
                MessengerInstance.Send(new NotificationMessageForChat("ChatNotification"));
                MessengerInstance.Send(new NotificationMessageForChat("RefreshAttachmentVisible"));
                // The empty-state flag is true for both a null and an empty collection.
                NoChatThreadsFound = ChatThreadCollection == null || !ChatThreadCollection.Any();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(LoadChatThreadsMethod), ex, methodName: nameof(LoadChatThreadsMethod));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        private void InitializeChatThreadCollection()
        {
            // The list is de-duplicated by reference equality, then ordered newest first by MOn.
            var list = GlobalInstance.AllChatMessagesModelList.Distinct().OrderByDescending(x => x.MOn)?.ToList();
            if (list == null)
                list = new List<ChatThreadDto>();
            // The result is wrapped in a new collection, which replaces the global
            // ChatThreadCollection through the property setter.
            ChatThreadCollection = new ObservableCollection<ChatThreadDto>(list);
        }

        private async Task MeetWithVideoMethod()
        {
            try
            {
                // Both meeting entry points stop when offline, after CheckInternet has broadcast
                // ChatNoInternetInfo, or when a meeting is already in progress; the audio flag
                // passed on is false for video.
                if (!CheckInternet() || IsMeetingInProgress())
                    return;
                _serviceUtility.TrackGAEvent(GAConstants.GA_Chat, GAConstants.GA_MeetWithVideo);
                await DirectCallingMethod(false);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(MeetWithVideoMethod));
            }
        }

        private async Task MeetWithOutVideoMethod()
        {
            try
            {
                if (!CheckInternet() || IsMeetingInProgress())
                    return;
                _serviceUtility.TrackGAEvent(GAConstants.GA_Chat, GAConstants.GA_MeetwithoutVideo);
                // Passing true asks DirectCallingMethod for an audio-only call.
                await DirectCallingMethod(true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(MeetWithOutVideoMethod));
            }
        }

        public void ViewProfileMethod()
        {
            try
            {
                RecentProfileModel recentProfileModel = new RecentProfileModel();
                recentProfileModel.UserNodeModel = new UserNodeModel();
                // The empty model assigned just above is replaced by the one AutoMapper builds
                // from the selected favourite.
                recentProfileModel.UserNodeModel = Mapper.Map<UserNodeModel>(SelectedFavouriteModel);
                recentProfileModel.IsSingleCall = true;
                recentProfileModel.IsFromRecentProfile = true;
                MessengerInstance.Send(recentProfileModel);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(ViewProfileMethod), ex, methodName: nameof(ViewProfileMethod));
            }
        }

        public void RecentViewProfileMethod()
        {
            try
            {
                // Group threads are ignored; only a selected one-to-one chat opens a profile.
                if (SelectedChatThread != null && SelectedChatThread.IsSingleChat)
                {
                    _serviceUtility.TrackGAScreenView(GAConstants.GA_ViewProfile);
                    RecentProfileModel recentProfileModel = new RecentProfileModel();
                    recentProfileModel.UserNodeModel = new UserNodeModel();

                    var user = BindUserModelFromChatThread(SelectedChatThread);
                    if (user != null)
                    {
                        recentProfileModel.UserNodeModel = user;
                        Logger.Instance.Info(_entityIdentification, $"Viewing profile of, id:{user._id}, name:{user.name},{GAConstants.GA_Email}:{user.email}", isLogInRelease: true, methodName: nameof(RecentViewProfileMethod));
                    }
                    else
                    {
                        Logger.Instance.Info(_entityIdentification, $"No user to view profile!", isLogInRelease: true, methodName: nameof(RecentViewProfileMethod));
                    }
                   
                    recentProfileModel.IsSingleCall = true;
                    recentProfileModel.IsFromRecentProfile = true;
                    // The favourite flag, thread id and Recents screen name are sent along with
                    // the profile request.
                    recentProfileModel.IsFavourite = SelectedChatThread.IsFavourite;
                    recentProfileModel.ChatThreadId = SelectedChatThread.Id;
                    recentProfileModel.ScreenName = ScreenNames.Recents;
                    MessengerInstance.Send(recentProfileModel);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(RecentViewProfileMethod), ex, methodName: nameof(RecentViewProfileMethod));
            }
        }

        private void CreateChannelMethod()
        {
            try
            {
                _serviceUtility.TrackGAScreenView(GAConstants.GA_CreateGroup);

                var model = new ChannelCreateOrEditRecentModel
                {
                    IsChannelCreate = true,
                    IsShowUserDetails = true,
                    IsFromRecentsPage = true,
                    IsChannelCreateAndChat = true
                };
                // The create request goes out before the selection check below, whatever that
                // check finds.
                MessengerInstance.Send(model);

                // With no remembered thread id, the single-item pane is hidden.
                if (string.IsNullOrEmpty(_currentThreadId))
                    IsRecentIndividualItemVisible = false;

                else if (SelectedChatThread == null)
                {
                    // With no selection but a remembered thread id, the thread is looked up again
                    // in the global list.
                    var chatThread = GlobalInstance.AllChatMessagesModelList.FirstOrDefault(x => x.Id == _currentThreadId);
                    // If no entry has the id, this assigns null and clears the selection flags.
                    SelectedChatThread = chatThread;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "Click Create Group", ex, methodName: nameof(CreateChannelMethod));
            }
        }

        private void InviteOthersToChat(string chatType = null)
        {
            try
            {
                var model = new ChannelCreateOrEditRecentModel
                {
                    IsChannelCreate = false,
                    IsShowUserDetails = true,
                    IsFromRecentsPage = true,
                    IsChatInviteOthers = true,
                };

                // "newChat" starts a new chat; any other value invites people into the selected
                // thread, whose id is stored globally for the receiving screen.
                if (chatType == "newChat")
                {
                    model.IsNewChat = true;
                    model.IsChatInviteOthers = false;
                }
                else
                    GlobalInstance.GlobalThreadId = SelectedChatThread?.Id ?? string.Empty;

                // The model is sent in both cases; only the new-chat flags and the stored thread
                // id differ.
                MessengerInstance.Send(model);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, GAConstants.GA_MembersToGroup, ex, methodName: nameof(InviteOthersToChat));
            }
        }

        private void ShowHideStarredMethod()
        {
            IsStarredGridVisible = !IsStarredGridVisible;
        }

        private void ShowHideRecentMethod()
        {
            IsRecentGridVisible = !IsRecentGridVisible;
        }

        private void ClearSearchMethod()
        {
            // Clearing runs the JumpToSearchText setter, which hides the close button and searches
            // with empty text.
            JumpToSearchText = string.Empty;
        }

        /// <summary>
        /// The loading work is queued on the UI dispatcher. The awaited operation finishes when the
        /// async lambda yields, not when it completes.
        /// </summary>
        private async Task LoadMethod()
        {
            await App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    if (!IsConnectedToInternet())
                        return;

                    // The start time is kept so that the chat window open timing can be tracked.
                    HitStartTime = DateTime.Now;
                    // The loader is shown here and again by LoadGridDetailsMethod, and each hides
                    // it in its own finally block, so it disappears before the steps below run.
                    LoaderVisibility = true;

                    await LoadGridDetailsMethod();
                    
                    IsFromCallWindow = false;
                    if(DorriVoTextFormatterViewModel != null)
                        DorriVoTextFormatterViewModel.IsFromCallWindow = false;
                    IsChatStarredRequired = BaseGlobalVariables.Instance.AppConfig?.isChatStarredRequired ?? true;
                    _serviceUtility.TrackGAScreenView(GAConstants.GA_Chat);
                    // The timing spans from HitStartTime to now, so it includes the favourites
                    // load; for example, a start and an end 1.25 seconds apart record 1.25
                    // seconds.
                    _serviceUtility.TrackGATiming(GAConstants.GA_Chat, GAConstants.GA_OpenWindow, DateTime.Now - HitStartTime);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(LoadMethod), ex, methodName: nameof(LoadMethod));
                }
                finally
                {
                    LoaderVisibility = false;
                }
            }));
        }

        private async Task RecentGridLoadedMethod()
        {
            await App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    // Offline loads return before the loader is shown or the global list is
                    // pruned.
                    if (!IsConnectedToInternet())
                        return;

                    Logger.Instance.Info(_entityIdentification, "Chat - RecentGridLoadedMethod Started", isLogInRelease: true, methodName: nameof(RecentGridLoadedMethod));

                    LoaderVisibility = true;

                    // Threads with no last message are dropped before reloading, so only threads
                    // with messages come back from the list load.
                    RefreshAllChatMessagesModelList();
                    // LoadChatThreadsMethod shows and hides the loader itself, so the loader turns
                    // off when it ends, before this block's finally sets it off again.
                    await LoadChatThreadsMethod();
                    Logger.Instance.Info(_entityIdentification, "Chat - RecentGridLoadedMethod Completed", isLogInRelease: true, methodName: nameof(RecentGridLoadedMethod));
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(RecentGridLoadedMethod), ex, methodName: nameof(RecentGridLoadedMethod));
                }
                finally
                {
                    LoaderVisibility = false;
                }
            }));
        }

        private async Task LoadGridDetailsMethod()
        {
            try
            {
                // Unlike the token check below, the internet check comes before the loader is
                // shown.
                if (!IsConnectedToInternet())
                    return;

                LoaderVisibility = true;

                // Logout and token checks come after the loader is shown; the finally block hides
                // it again.
                if (GlobalInstance.ForceLogOut || string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                    return;

                // StarredRecentList is rebuilt from FavouriteContacts only after this favourites
                // bind has finished.
                await BindFavouriteDataToLists();
                BindRecentStarredGrid();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(LoadGridDetailsMethod), ex, methodName: nameof(LoadGridDetailsMethod));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// The starred grid is rebuilt from FavouriteContacts as a fresh collection, and it stays
        /// empty when there are none.
        /// </summary>
        private void BindRecentStarredGrid()
        {
            StarredRecentList = new ObservableCollection<FavouriteDto>();
            // A null FavouriteContacts is treated like an empty one.
            if (FavouriteContacts?.Any() ?? false)
            {
                StarredRecentList.AddRange(FavouriteContacts);
            }
        }

        #endregion

        #region messages

        private void RefreshMessageReceived(HistoryRefresh model)
        {
            // Invoke starts the async lambda on the UI thread but returns at its first await, so
            // the sender does not wait for the favourites reload.
            App.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    // "chatMessages" only re-sorts the cached threads. "groups" and any other type
                    // reload favourites only when Load is set.
                    switch (model.Type)
                    {
                        case "groups":
                            if (model.Load)
                            {
                                await LoadGridDetailsMethod();
                            }
                            break;

                        case "chatMessages":
                            // A missing global list gives an empty view collection instead of a
                            // null one.
                            if (GlobalInstance.AllChatMessagesModelList != null)
                            {
                                ChatThreadCollection = new ObservableCollection<ChatThreadDto>(GlobalInstance.AllChatMessagesModelList.OrderByDescending(x => x.MOn).ToList());
                            }
                            else
                            {
                                ChatThreadCollection = new ObservableCollection<ChatThreadDto>();
                            }
                            break;

                        default:
                            if (model.Load)
                            {
                                await LoadGridDetailsMethod();
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(RefreshMessageReceived));
                }
            }));
        }

        private void OnlineMessageReceived(ResponseUserStatusDetail usersList)
        {
            // A message without data is ignored before any dispatching.
            if (usersList?.data == null)
                return;

            // Status updates are applied on the UI thread because they change bound objects.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    // For each user the four updates run in this order; the single catch sits
                    // outside the loop, so an exception stops the updates for all remaining users.
                    foreach (var user in usersList.data)
                    {
                        UpdateChatThreadStatus(user);
                        UpdateOneToOneUserStatus(user);
                        UpdateGroupsUserStatus(user);
                        UpdateStarredUserStatus(user);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(OnlineMessageReceived), ex, methodName: nameof(OnlineMessageReceived));
                }
            });
        }

        private void UpdateChatThreadStatus(ResponseUserStatus user)
        {
            try
            {
                // ToList copies the one-to-one threads, so the loop is not affected if the
                // collection changes while it runs.
                foreach (var item in ChatThreadCollection?.Where(x => x.IsSingleChat).ToList())
                {
                    // The current user's own status is never copied onto a one-to-one thread.
                    if (GlobalInstance.UserProfile?._id != user?.userId)
                    {
                        if (item.Members.Any(y => y.Id == user?.userId))
                        {
                            // Both status fields on the thread get the same value, and the
                            // matching member object is updated too.
                            item.OnlineStatus = item.Status = user?.status;
                            var member = item.Members.FirstOrDefault(x => x.Id == user?.userId);
                            if (member != null) member.Status = user?.status;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(UpdateChatThreadStatus));
            }
        }

        private void UpdateGroupsUserStatus(ResponseUserStatus user)
        {
            // In group chats, only the selected thread's members are updated.
            if (SelectedChatThread?.IsGroupChat ?? false)
            {
                // Only the selected group is touched; other group threads keep their old member
                // status.
                var mem = SelectedChatThread.Members.FirstOrDefault(x => x.Id == user.userId);
                if (mem != null)
                {
                    mem.Status = user.status;
                }
            }
        }

        private void UpdateOneToOneUserStatus(ResponseUserStatus user)
        {
            if (SearchThreadCollection?.Any() ?? false)
            {
                foreach (var item in SearchThreadCollection.Where(x => x.IsSingleChat))
                {
                    // Only the thread status fields change here; member objects in search results
                    // keep their old status.
                    if (item.Members.Any(y => y.Id == user.userId && y.Id != GlobalInstance.UserProfile?._id))
                    {
                        item.OnlineStatus = item.Status = user?.status;
                    }
                }
            }
        }

        private void UpdateStarredUserStatus(ResponseUserStatus user)
        {
            if (StarredRecentList?.Any() ?? false)
            {
                foreach (var item in StarredRecentList)
                {
                    // A starred entry matches when its _Id equals the user id; favourites whose id
                    // is not that user's id are left alone.
                    if (item._Id == user.userId)
                    {
                        item.Status = user.status;
                    }
                }
            }
        }


        private async Task CreateNewThreadAPI(ChatThreadDto model, bool isFromFavourite = false)
        {
            try
            {
                if (!CheckInternet())
                    return;

                // The half-second wait comes before any work and applies to every caller,
                // including messenger-driven creates.
                await Task.Delay(500);

                // Requests that come from the recent profile only record the chat name and never
                // create a thread.
                if (model.IsFromRecentProfile)
                {
                    GlobalInstance.ChatName = SelectedChatThread?.Name;
                    return;
                }
                // The request bundles the model with the current selection, the view collection,
                // RemainMembersCount and the attachment flag.
                CreateNewChat createNewChat = new CreateNewChat() {
                    model = model,
                    selectedChatThread = SelectedChatThread,
                    chatThreadCollection = ChatThreadCollection,
                    remainMembersCount = RemainMembersCount,
                    isChatAttachmentEnable = GlobalInstance.IsChatAttachmentEnable,
                };
                // Every row is cleared first, so that only the thread picked below ends up
                // highlighted.
                GlobalInstance.AllChatMessagesModelList?.ToList().ForEach(x => x.IsRowSelected = false);
                // The response's SearchedchatThread decides whether a thread is selected and
                // shown; a null one skips straight to the reselect step.
                ChatTheadProfileModel responseResult = await _chatModel.CreateNewThread(DialogService, createNewChat);
                if (responseResult.SearchedchatThread != null)
                {
                    Logger.Instance.Info(_entityIdentification, $"SearchedchatThread Id :{responseResult.SearchedchatThread._id}", isLogInRelease: true, methodName: nameof(CreateNewThreadAPI));

                    // The mapped thread replaces the selection; group or single is taken from the
                    // request, not from the response.
                    SelectedChatThread = Mapper.Map<ChatThreadDto>(responseResult.SearchedchatThread);
                    // Member pictures are rebuilt from image metadata on the new selection before
                    // it is added to any list.
                    UpdateMemberProfile();
                    SelectedChatThread.IsGroupChat = model.IsGroupChat;
                    SelectedChatThread.IsSingleChat = !model.IsGroupChat;
                    SelectedChatThread.ProfilePicture = responseResult.ProfilePicture;
                    // The thread picture comes from the response, not from the mapped thread.
                    SelectedChatThread.UpdateProfilePicData();
                    // For a favourite-driven call this may also remove the thread again when it
                    // has no messages yet.
                    AddNewThreadIntoThreadCollection(isFromFavourite);
                    MessengerInstance.Send(new SelectedChatThreadMessage() { SelectedChatThread = SelectedChatThread });
                    ShowChatWindow();
                }
                // This runs even when no thread came back, so SelectedChatThread may still hold
                // the previous value here.
                if (!isFromFavourite)
                {
                    // Setting the recent chat reruns the selection setters and, on the success
                    // path, broadcasts the selection again.
                    SeletedRecentChat = SelectedChatThread;
                    UpdateIsRowSeleted();
                    // This re-sorts by MOn, moves the thread to the top and selects it again as
                    // the recent chat.
                    UpdateChatThreadCollection(SelectedChatThread.Id, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "CreateNewThread", ex, methodName: nameof(CreateNewThreadAPI));
            }
        }

        private void UpdateMemberProfile()
        {
            foreach (var member in SelectedChatThread.Members)
            {
                // Each member picture is derived from its ImageMeta, replacing whatever the
                // mapping produced.
                member.ProfilePicture = ServiceUtility.GetProfilePictureFromImageMeta(member.ImageMeta);
                member.UpdateProfilePicData();
            }
        }

        private void AddNewThreadIntoThreadCollection(bool isFromFavourite)
        {
            // Both lists are created when missing, so the inserts below never target null.
            ChatThreadCollection = ChatThreadCollection ?? new ObservableCollection<ChatThreadDto>();
            GlobalInstance.AllChatMessagesModelList = GlobalInstance.AllChatMessagesModelList ?? new List<ChatThreadDto>();
            // Inserting only when the id is absent keeps each thread id unique in both the view
            // collection and the global list.
            if (ChatThreadCollection.All(x => x.Id != SelectedChatThread.Id))
            {
                // An absent thread goes to index 0, ahead of any MOn ordering, until the next
                // rebuild re-sorts the list.
                ChatThreadCollection.Insert(0, SelectedChatThread);
                UpdateProfilePictureInChatCollection(SelectedChatThread);
            }

            if (GlobalInstance.AllChatMessagesModelList.All(x => x.Id != SelectedChatThread.Id))
            {
                GlobalInstance.AllChatMessagesModelList.Insert(0, SelectedChatThread);
            }
            // A thread opened from a starred contact with no messages yet is removed from both
            // lists again after it is shown, so empty chats stay out of recents.
            if (isFromFavourite && SelectedChatThread.LastMessageId == null)
            {
                RemoveChatFrmCollection(SelectedChatThread.Id);
            }
        }

        private void RefreshMessageReceived(ChatRefresh model)
        {
            // Message types other than the two below are ignored.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    switch (model.Type)
                    {
                        case "ChatThreadsRefresh":
                            // Thread refreshes are ignored while a call is in progress.
                            if (BaseGlobalVariables.Instance.CallIsOn)
                                break;
                            ChatThreadRefresh(model.ChatThread);
                            break;
                        case "ChatThreadRemoved":
                            ChatThreadRemoved(model.ChatThread);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(RefreshMessageReceived), ex, methodName: nameof(RefreshMessageReceived));
                }
            });
        }

        private void ChatThreadRefresh(DorriVo.Entities.ResponseModels.ChatThread chatThreadData)
        {
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    // Threads with a null Name are dropped from the global list on every refresh,
                    // and a new list instance replaces the old one.
                    GlobalInstance.AllChatMessagesModelList = GlobalInstance.AllChatMessagesModelList?.Where(x => x.Name != null)?.ToList() ?? new List<ChatThreadDto>();
                    // The mapped thread starts unhighlighted; GetChatMessage can restore the old
                    // highlight and cached messages.
                    ChatThreadDto model = Mapper.Map<ChatThreadDto>(chatThreadData);
                    model.IsRowSelected = false;
                    // A thread without a member list skips the membership check and is kept.
                    if (chatThreadData.members != null)
                    {
                        // If the current user is no longer among the members, the thread is
                        // removed locally and no further refresh happens for it.
                        if (!chatThreadData.members.Any(x => x._id == GlobalInstance.UserProfile?._id))
                        {
                            RemoveChatThread(model.Id);
                            return;
                        }
                    }
                    foreach (var member in model.Members)
                    {
                        // Members without a picture get the default no-profile image.
                        member.ProfilePicture = member.ProfilePicture ?? Constants.NoProfilePic;
                    }
                    GetChatMessage(ref model, chatThreadData);
                    // Derived properties are bound before the model enters the global list. Later
                    // steps move a known thread from its old index, say 3, to index 0, yet the
                    // view rebuild sorts by MOn, so the row it lands on depends on MOn.
                    _chatModel.BindOtherProperties(model, RemainMembersCount);
                    // The index is taken before the collection is rebuilt, so it reflects whether
                    // the thread was already known before this refresh.
                    var index = GlobalInstance.AllChatMessagesModelList.FindIndex(x => x.Id.Equals(chatThreadData._id));
                    // The view collection is rebuilt from the global list first, because
                    // UpdateChatMessagesModelList looks the item up in
                    // GlobalInstance.ChatThreadCollection by id.
                    ChatThreadCollection = new ObservableCollection<ChatThreadDto>(GlobalInstance.AllChatMessagesModelList.OrderByDescending(x => x.MOn).ToList());
                    UpdateChatMessagesModelList(model, chatThreadData, index);
                    // The collection is rebuilt again after the list is reordered, ordered by MOn
                    // descending, so the newest activity shows first.
                    ChatThreadCollection = new ObservableCollection<ChatThreadDto>(GlobalInstance.AllChatMessagesModelList.OrderByDescending(x => x.MOn).ToList());
                    // The lifted not gives null for a null collection, so ?? true yields true; an
                    // empty collection gives true and a non-empty one false.
                    NoChatThreadsFound = !ChatThreadCollection?.Any() ?? true;
                    // The refreshed thread is passed so the highlight and recent selection are set
                    // again after the rebuild.
                    UpdateIsRowSeleted(model);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(ChatThreadRefresh), ex, methodName: nameof(ChatThreadRefresh));
                }
            });
        }

        /// <summary>
        /// The cached messages and row highlight are carried over from the existing entry with the
        /// same id, and a new thread starts with an empty message list.
        /// </summary>
        private void GetChatMessage(ref ChatThreadDto model, DorriVo.Entities.ResponseModels.ChatThread chatThreadData)
        {
            if (GlobalInstance.AllChatMessagesModelList.FirstOrDefault(x => x.Id == chatThreadData._id) == null)
            {
                model.ChatMessages = new List<ChatMessageDto>();
            }
            else
            {
                model.ChatMessages = GlobalInstance.AllChatMessagesModelList.FirstOrDefault(x => x.Id == chatThreadData._id)?.ChatMessages;
                var isRowSelected = GlobalInstance.AllChatMessagesModelList.FirstOrDefault(x => x.Id == chatThreadData._id)?.IsRowSelected;
                if (isRowSelected != null)
                    model.IsRowSelected = (bool)isRowSelected;
            }
        }

        private void UpdateChatMessagesModelList(ChatThreadDto model, DorriVo.Entities.ResponseModels.ChatThread chatThreadData, int index)
        {
            // A negative index means the thread was new before this refresh, so it is appended,
            // and the MOn rebuild positions it afterwards.
            if (index >= 0)
            {
                // For a known thread, the existing instance is replaced at the front by the freshly
                // mapped model, which already carries over its messages and selection state.
                var item = GlobalInstance.ChatThreadCollection.FirstOrDefault(x => x.Id == chatThreadData._id);
                GlobalInstance.AllChatMessagesModelList.Remove(item);
                GlobalInstance.AllChatMessagesModelList.Insert(0, model);
            }
            else
            {
                GlobalInstance.AllChatMessagesModelList.Add(model);
            }
        }

        private void ChatThreadRemoved(DorriVo.Entities.ResponseModels.ChatThread chatThreadData)
        {
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    // The same null-Name pruning as a refresh runs before removal, replacing the
                    // global list instance.
                    GlobalInstance.AllChatMessagesModelList = GlobalInstance.AllChatMessagesModelList?.Where(x => x.Name != null)?.ToList() ?? new List<ChatThreadDto>();
                    var model = Mapper.Map<ChatThreadDto>(chatThreadData);
                    model.IsRowSelected = false;
                    // Only the mapped id is used; removal also reselects the first remaining
                    // thread when the removed one was selected.
                    RemoveChatThread(model.Id);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(ChatThreadRemoved), ex, methodName: nameof(ChatThreadRemoved));
                }
            });
            // This check runs on the caller's thread after the dispatched removal, because Invoke
            // blocks until that delegate has finished.
            if (_currentThreadId == chatThreadData._id)
            { IsRecentIndividualItemVisible = false; }
        }

        /// <summary>
        /// Nothing changes when the id is not in the global list.
        /// </summary>
        private void RemoveChatThread(string Id)
        {
            var index = GlobalInstance.AllChatMessagesModelList.FindIndex(x => x.Id.Equals(Id));

            if (index >= 0)
            {
                // RemoveAll drops every entry with the id, so duplicates of that id go too.
                GlobalInstance.AllChatMessagesModelList.RemoveAll(x => x.Id == Id);
                ChatThreadCollection = new ObservableCollection<ChatThreadDto>(GlobalInstance.AllChatMessagesModelList.OrderByDescending(x => x.MOn).ToList());
                // When the removed thread was selected, the first remaining thread is selected,
                // or none when the list becomes empty.
                if (SelectedChatThread?.Id == Id)
                    SelectedChatThread = ChatThreadCollection.FirstOrDefault();
            }
        }

        private void ShowChatWindow()
        {
            // Opens the chat pane: recent grid marked selected, individual item and window shown,
            // starred selection and personal info cleared.
            IsRecentGridSelected = true;
            IsRecentIndividualItemVisible = true;
            IsChatWindowVisible = true;
            IsStarredGridSelected = false;
            IsPersonalInfoVisible = false;
        }

        /// <summary>
        /// The favourite's id is used as the thread id. A group needs more than one member; a
        /// single-contact favourite starts with no members.
        /// </summary>
        private async Task CreateNewChatMethod()
        {
            if (SelectedFavouriteModel == null)
                return;
            // The members are copied into a new collection, so later edits to the thread's list do
            // not change the favourite's list.
            var favouriteModel = new ChatThreadDto()
            {
                Id = SelectedFavouriteModel._Id,
                Name = SelectedFavouriteModel.Name,
                IsGroupChat = SelectedFavouriteModel.IsGroupCall,
                ProfilePicture = SelectedFavouriteModel.ProfilePicture,
                Members = SelectedFavouriteModel.IsGroupCall ? new ObservableCollection<CallUserDto>(SelectedFavouriteModel.Members) : new ObservableCollection<CallUserDto>(),
            };

            favouriteModel.Members = favouriteModel.Members ?? new ObservableCollection<CallUserDto>();
            // For example, a group favourite with one member shows the minimum-members dialog,
            // while one with two goes on; non-group favourites always pass.
            if (favouriteModel.Members?.Count <= 1 && favouriteModel.IsGroupChat)
            {
                await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.MinMembersForChat, DorriVo.Common.Properties.Resources.MembersForChat, true, string.Empty);
                return;
            }
            // The true flag tells CreateNewThreadAPI to skip the recent reselect and to drop the
            // thread again if it has no messages.
            await CreateNewThreadAPI(favouriteModel, true);
        }

        private void OnInviteOthersToChat(InviteOthersToChatMessage msg)
        {
            // No chat type is passed, so this invites into the currently selected thread.
            InviteOthersToChat();
        }

        private void OnUpdateRecentsViewModelMessage(UpdateRecentsViewModelMessage msg)
        {
            if (msg.PropertyName == nameof(IsInviteEnabled))
            {
                RaisePropertyChanged(nameof(IsInviteEnabled));
            }
        }

        private void OnMoveChatThreadTopofListMessage(MoveChatThreadTopofListMessage msg)
        {
            try
            {
                // An id not in the view collection leaves the list and selection as they are.
                var chat = ChatThreadCollection?.FirstOrDefault(x => x.Id == msg.ThreadIdToMoveToTopList);
                if (chat != null)
                {
                    // The selection is saved and restored around the move, so moving a thread does
                    // not change what is selected.
                    var tempSelectedChat = SelectedChatThread;
                    SetChatOnTop(chat);
                    // Reassigning runs the selection setter again, so logging, ongoing-call state
                    // and flags are recomputed for the same thread.
                    SelectedChatThread = tempSelectedChat;
                }
            }
            catch (InvalidOperationException ioEx)
            {
                Logger.Instance.Error(_entityIdentification, ioEx, nameof(OnMoveChatThreadTopofListMessage));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(OnMoveChatThreadTopofListMessage));
            }
        }

        private async Task OnAddOrRemoveFavouriteContact(AddRemoveFaviouriteContactMessage msg)
        {
            // Only requests from the chat screen are handled here, so other screens' star actions
            // are not handled twice.
            if (msg.CallingScreen != ScreenNames.Recents)
                return;

            if (msg.IsAdd)
            {
                await AddContactToFavourite();
            }
            else
            {
                await RemoveContactFavourite();
            }
        }

        private async Task AddContactToFavourite()
        {
            try
            {
                // Nothing is starred when no thread is selected.
                if (SelectedChatThread == null)
                    return;

                // In a self-context thread, the other member's name is shown. A context starting
                // with "u-" is starred as a user, anything else as a group.
                var resourceName = SelectedChatThread.Context == GlobalInstance.UserProfile._id ? SelectedChatThread.Members.FirstOrDefault(x => x.Id != GlobalInstance.UserProfile._id)?.Name : SelectedChatThread.Name;
                var ownerType = SelectedChatThread.Context.StartsWith("u-") ? FavouritesResourceType.USER : FavouritesResourceType.Group;
                // GetResourceId applies the same self-context rule as the name above, so the
                // starred resource matches the name shown.
                var response = await _favouriteModel.CreateFavourite(GetResourceId(), ownerType.ToString().ToLower(), GAConstants.GA_ContactProfile, GAConstants.GA_ContactStarred);
                if (response != null && !response.HasError)
                {
                    if (SelectedChatThread != null)
                        SelectedChatThread.IsFavourite = true;
                    await DialogService.ShowOkWithSuccessImgDialog(string.Format(DorriVo.Common.Properties.Resources.FavouriteAdded, resourceName), DorriVo.Common.Properties.Resources.strAddToFavourites, true, Resources[ResourceConstants.STAR]);
                    // The favourites cache is cleared so the rebind fetches fresh data.
                    GlobalInstance.AllFavouriteList = null;
                    await BindFavouriteDataToLists();
                    BindRecentStarredGrid();
                    // The flag is set on the global list entry; view collections built from that
                    // list hold the same object.
                    UpdateFavouriteFlag(SelectedChatThread.Id, true);
                    MessengerInstance.Send(new ContactRefresh("fabs", false, false));
                    // An UpdateChatViewModelMessage naming SelectedChatThread is broadcast after
                    // the flag change.
                    MessengerInstance.Send(new UpdateChatViewModelMessage() { PrpertyName = nameof(SelectedChatThread) });
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(AddContactToFavourite));
            }
        }

        private async Task RemoveContactFavourite()
        {
            try
            {
                // The favourite is found by resource id. Setting SelectedFavouriteModel clears the
                // recent selection and starts a chat as a side effect.
                var chatThread = SelectedChatThread;
                SelectedFavouriteModel = StarredRecentList.FirstOrDefault(x => x._Id == GetResourceId());
                if (SelectedFavouriteModel == null)
                    return;

                var resourceName = SelectedFavouriteModel.Name;
                var response = await _favouriteModel.RemoveFavourite(SelectedFavouriteModel, GAConstants.GA_ContactProfile, GAConstants.GA_ContactUnstarred);
                // A null response counts as failure, since a null HasError does not equal false.
                if (response?.HasError == false)
                {
                    await DialogService.ShowOkWithSuccessImgDialog(string.Format(DorriVo.Common.Properties.Resources.FavouriteRemoved, resourceName), DorriVo.Common.Properties.Resources.DoneMsg);
                    GlobalInstance.AllFavouriteList = null;
                    await BindFavouriteDataToLists();
                    BindRecentStarredGrid();
                    // The thread captured before the favourite selection is used here.
                    UpdateFavouriteFlag(chatThread?.Id, false);
                    MessengerInstance.Send(new ContactRefresh("fabs", false, false));
                    if (chatThread != null)
                    {
                        chatThread.IsFavourite = false;
                        // Clearing the selection after an unstar runs the setter, which hides
                        // personal info and may refresh external-contact requests.
                        SelectedChatThread = null;
                    }
                    MessengerInstance.Send(new UpdateChatViewModelMessage() { PrpertyName = nameof(SelectedChatThread) });
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(RemoveContactFavourite));
            }
        }

        /// <summary>
        /// Only the global list entry is changed; a thread id with no match leaves everything as it
        /// is.
        /// </summary>
        private void UpdateFavouriteFlag(string threadId, bool isFavourite)
        {
            var chat = GlobalInstance.AllChatMessagesModelList?.FirstOrDefault(x => x.Id == threadId);
            if (chat != null)
            {
                chat.IsFavourite = isFavourite;
            }
        }

        private bool CheckInternet()
        {
            // On failure ChatNoInternetInfo is broadcast before false is returned, so callers only
            // need to stop.
            if (CheckingInternet.IsConnectedToInternet())
                return true;
            MessengerInstance.Send(new ChatNoInternetInfo());
            return false;
        }

        protected override void NoInternetInfoMethod(NoInternetInfo noInternetInfo)
        {
            // The base class's offline notice is replaced by the chat-specific one.
            MessengerInstance.Send(new ChatNoInternetInfo());
        }

        public override async Task DirectCallingMethod(bool audio)
        {
            try
            {
                // ValidateDirectCall runs last and only when online with a selection; as a side
                // effect it rebuilds GlobalInstance.UserNodeListSelected before any call starts.
                if (!CheckInternet() || SelectedChatThread == null || !ValidateDirectCall())
                    return;

                // A context containing "g-" starts a group call with the cached group info;
                // everything else is a one-to-one conference.
                if (SelectedChatThread.Context != null && SelectedChatThread.Context.Contains("g-"))
                {
                    // groupInfo is null when the group is not in the cache and is passed on
                    // unchanged.
                    var groupInfo = GlobalInstance.AllUsersGroupModelList?.FirstOrDefault(x => x.Id == SelectedChatThread.Context);
                    await _directCallingModel.InitiateGroupCallAsync(DialogService, groupInfo, audio, GAConstants.GA_Contacts);
                    return;
                }
                // Everything else goes to StartConferenceMethod with the Recents label.
                await _directCallingModel.StartConferenceMethod(DialogService, audio, "Recents");
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(DirectCallingMethod));
            }
        }

        private bool ValidateDirectCall()
        {
            try
            {
                // The call target list is rebuilt from every member except the current user.
                GlobalInstance.UserNodeListSelected = new List<UserNodeDto>();
                foreach (var x in SelectedChatThread.Members.Where(x => x.Id != GlobalInstance.UserProfile?._id).ToList())
                {
                    GlobalInstance.UserNodeListSelected.Add(new UserNodeDto() { Id = x.Id, Name = x.Name });
                }
                // A group with at most one other member cannot be called. A single "gu-" member is
                // refused with the guest-calling message.
                if (SelectedChatThread.IsGroupChat && GlobalInstance.UserNodeListSelected.Count <= 1)
                {
                    // For example, a group of the current user plus one other leaves a count of 1
                    // and is refused, while three members give 2 and pass.
                    DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.strGroupCallMsg, DorriVo.Common.Properties.Resources.GroupCall);
                    return false;
                }
                if (GlobalInstance.UserNodeListSelected != null && GlobalInstance.UserNodeListSelected.Count == 1 && GlobalInstance.UserNodeListSelected.First().Id.Contains("gu-"))
                {
                    // For example, a one-to-one chat whose other member id contains gu- is
                    // refused; any other single member passes.
                    DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.GuestCalling, DorriVo.Common.Properties.Resources.GroupCall);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ValidateDirectCall));
            }
            // Errors in validation are logged and still return true, so the call goes ahead.
            return true;
        }

        public void RecentGridChatShowPopupMethod()
        {
            try
            {
                // Only a context starting with g- is handled here, while DirectCallingMethod
                // accepts g- anywhere in the context; non-group threads leave IsInviteEnabled
                // unchanged.
                if (SelectedChatThread != null && SelectedChatThread.Context != null && SelectedChatThread.Context.StartsWith("g-"))
                {
                    var groupInfo = GlobalInstance.AllUsersGroupModelList?.FirstOrDefault(x => x.Id == SelectedChatThread.Context);

                    // Invites are enabled only for the group's owner, and only when the group is
                    // found in the cache.
                    IsInviteEnabled = groupInfo != null && groupInfo.UserId == GlobalInstance.UserProfile?._id;

                    // The chat view is told that IsInviteEnabled changed.
                    MessengerInstance.Send(new UpdateChatViewModelMessage() { PrpertyName = nameof(IsInviteEnabled) });
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(RecentGridChatShowPopupMethod), ex, methodName: nameof(RecentGridChatShowPopupMethod));
            }
        }
        private string GetResourceId()
        {
            string resourceId = string.Empty;
            try
            {
                // For example, with user id A, a thread whose context is A and whose members are A
                // and B yields B, while a thread whose context is g-X yields g-X.
                if (SelectedChatThread == null)
                    return resourceId;

                // For a self-context thread, the resource is the other member's id; otherwise it
                // is the thread context. This is empty when nothing is selected.
                resourceId = SelectedChatThread.Context == GlobalInstance.UserProfile._id ? SelectedChatThread.Members.FirstOrDefault(x => x.Id != GlobalInstance.UserProfile._id)?.Id : SelectedChatThread.Context;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetResourceId));
            }
            return resourceId;
        }
        #endregion

        #region messages

        private async Task OnChatThreadsRefresh()
        {
            // The loader stays hidden for this reload.
            await LoadChatThreadsMethod(false);
            await Task.CompletedTask;
        }

        private void OnShowChatWindowMessage(ShowChatWindowMessage msg)
        {
            ShowChatWindow();
        }

        private void RefreshChatThreadDto(RefreshChatThread chatThreadRefresh)
        {
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    // A message without a DTO is ignored.
                    if (chatThreadRefresh?.ChatThreadDto == null)
                        return;
                    // Derived properties are bound on the incoming DTO before it is placed or
                    // selected.
                    _chatModel?.BindOtherProperties(chatThreadRefresh.ChatThreadDto, RemainMembersCount);
                    var index = GlobalInstance.AllChatMessagesModelList.FindIndex(x => !string.IsNullOrEmpty(x?.Id) && x.Id.Equals(chatThreadRefresh.ChatThreadDto.Id));
                    if (index >= 0)
                    {
                        // Same reordering rule as in UpdateChatMessagesModelList: a known thread
                        // keeps its existing instance, and an unknown one is appended.
                        var item = GlobalInstance.ChatThreadCollection.FirstOrDefault(x => x.Id == chatThreadRefresh.ChatThreadDto.Id);
                        GlobalInstance.AllChatMessagesModelList.Remove(item);
                        GlobalInstance.AllChatMessagesModelList.Insert(0, item);
                    }
                    else
                    {
                        GlobalInstance.AllChatMessagesModelList.Add(chatThreadRefresh.ChatThreadDto);
                    }
                    // The selected thread is replaced by the new DTO only when the ids match, so
                    // any other selection stays where it is.
                    if (SelectedChatThread?.Id == chatThreadRefresh?.ChatThreadDto.Id)
                    {
                        // The selection becomes the new DTO instance even when the global list
                        // kept the old object for that id.
                        SelectedChatThread = chatThreadRefresh.ChatThreadDto;
                        // Raised again explicitly, then the new DTO is broadcast to other view
                        // models.
                        RaisePropertyChanged(nameof(SelectedChatThread));
                        MessengerInstance.Send(new SelectedChatThreadMessage() { SelectedChatThread = chatThreadRefresh.ChatThreadDto });
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(ChatThreadRefresh), ex, methodName: nameof(RefreshChatThreadDto));
                }
            });
        }

        #endregion

        public override async Task ContextMenuMethod(string name)
        {
            // Names other than these three do nothing.
            switch (name)
            {
                case "MeetWithVideo":
                    await MeetWithVideoMethod();
                    break;
                case "MeetWithoutVideo":
                    await MeetWithOutVideoMethod();
                    break;
                case "ViewProfile":
                    RecentViewProfileMethod();
                    break;
            }
        }

        private void ResetValues()
        {
            // IsRecentGridSelected is cleared before SelectedChatThread, so the null assignment
            // below sends no external-contacts refresh.
            ResetVisibiltyFlags();
            IsPersonalInfoVisible = false;
            IsRecentGridSelected = false;
            IsStarredGridSelected = false;
            IsRecentIndividualItemVisible = false;
            // Clearing the favourite first also clears any recent chat through that setter.
            SelectedFavouriteModel = null;
            SelectedChatThread = null;
            // The thread id is set to null here, not empty. CreateChannelMethod's IsNullOrEmpty
            // check treats both the same way.
            _currentThreadId = null;
            // The global ChatThreadCollection is replaced, not just this view's copy of the
            // reference.
            ChatThreadCollection = new ObservableCollection<ChatThreadDto>();
        }

        private void UpdateIsRowSeleted(ChatThreadDto chatThreadDto = null)
        {
            // A call with no thread returns at once without touching any selection.
            if (chatThreadDto == null)
                return;

            // With no favourite selected, the selection falls back to the current thread or the
            // given one, and that row is highlighted.
            if (SelectedFavouriteModel == null)
            {
                // An existing selection wins over the given thread; the given thread is used only
                // when nothing is selected.
                SeletedRecentChat = SelectedChatThread == null ? chatThreadDto : SelectedChatThread;
            }

            // The highlight is set in the global list, on the entry with the recent chat's id.
            var item = GlobalInstance.AllChatMessagesModelList?.FirstOrDefault(x => SeletedRecentChat?.Id != null && x.Id == SeletedRecentChat?.Id);
            if (item != null)
                item.IsRowSelected = true;

            var chat = ChatThreadCollection?.FirstOrDefault(x => x.Id == chatThreadDto?.Id);
            // A starred contact's thread that has no messages and is not a favourite is removed
            // from both lists.
            if (chat?.LastMessageId == null)
            {
                if (SelectedFavouriteModel != null)
                {
                    if (chatThreadDto?.IsFavourite == false)
                    {
                        RemoveChatFrmCollection(chatThreadDto.Id);
                    }
                }
            }
        }

        private void UpdateChatThreadCollection(string chatThreadId, bool isSetSelectedRecent = false)
        {
            try
            {
                // The list is re-sorted by MOn, then the target thread is forced to the top
                // regardless of its time.
                ChatThreadCollection = new ObservableCollection<ChatThreadDto>(ChatThreadCollection.OrderByDescending(x => x.MOn).ToList());
                // For example, with MOn ordering A, B, C and target C, the result is C, A, B; an
                // unknown id leaves the sorted order.
                var latestChatThread = ChatThreadCollection?.FirstOrDefault(x => x.Id == chatThreadId);
                if (latestChatThread != null)
                {
                    SetChatOnTop(latestChatThread);
                    if (isSetSelectedRecent)
                    {
                        SeletedRecentChat = latestChatThread;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, nameof(UpdateChatThreadCollection), ex, nameof(UpdateChatThreadCollection));
            }
        }

        private void RefreshAllChatMessagesModelList()
        {
            if (GlobalInstance.AllChatMessagesModelList?.Any() ?? false)
            {
                // The loop iterates over a copy, so removing items does not break it.
                foreach (var item in GlobalInstance.AllChatMessagesModelList.ToList())
                {
                    // For example, threads with LastMessageId values m1, empty and null keep only
                    // the first.
                    if (string.IsNullOrEmpty(item.LastMessageId))
                    {
                        GlobalInstance.AllChatMessagesModelList.Remove(item);
                    }
                }
            }
        }

        private void SetChatOnTop(ChatThreadDto latestChatThread)
        {
            // Remove then Insert raises two change events and moves the same instance to index 0.
            ChatThreadCollection.Remove(latestChatThread);
            ChatThreadCollection.Insert(0, latestChatThread);
            UpdateProfilePictureInChatCollection(latestChatThread);
        }

        private void UpdateProfilePictureInChatCollection(ChatThreadDto latestChatThread)
        {
            var chat = ChatThreadCollection.FirstOrDefault(x => x.Id == latestChatThread.Id);
            // The picture is refreshed on the instance found by id in the view collection.
            chat?.UpdateProfilePicData();
        }

        private void RemoveChatFrmCollection(string chatId)
        {
            // If no thread matches, null is passed to Remove, which leaves both collections
            // unchanged.
            var chat = ChatThreadCollection.FirstOrDefault(x => x.Id == chatId);
            GlobalInstance.AllChatMessagesModelList?.Remove(chat);
            ChatThreadCollection?.Remove(chat);
        }

        private bool IsSelfUser()
        {
            // Nothing selected counts as not the self thread.
            if (SelectedChatThread == null)
                return false;

            // Counts as the self thread only when the current user is the sole member.
            if (SelectedChatThread.Members.Count == 1 && SelectedChatThread.Members.Any(x => x.Id == GlobalInstance.UserProfile?._id))
            {
                // For example, members [current user] give true, while [current user, another]
                // give false.
                return true;
            }
            return false;
        }
    }
}
