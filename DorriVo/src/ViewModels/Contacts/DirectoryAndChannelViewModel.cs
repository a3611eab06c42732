/*
 * Backs the contacts tab, which lists directory people, phone and external contacts, VC rooms,
 * starred items and channels (groups), plus a paged recent call history. Expander toggles and two
 * side menus (MyContactCollectionList and MyOrganisationCollection) decide which list is shown:
 * turning one toggle on calls ExpandersReset to turn conflicting ones off, and turning one off
 * clears its selected item. Refresh, status and search messages arrive through the MVVM Light
 * messenger handlers registered in the constructor and are marshalled onto the WPF dispatcher
 * before they touch bound state. Channel edit, invite, leave, delete and chat starts are not
 * carried out here but sent as messages. Group create, update and member removal go through
 * IGroupsModel, then update GlobalInstance.AllUsersGroupModelList and broadcast a ContactRefresh.
 */
using AutoMapper;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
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
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Contacts;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace NORVITRO.ViewModels.Contacts
{
    public partial class DirectoryAndChannelViewModel : ContactsTabViewModel
    {
        #region Properties
        /// <summary>
        /// Shared by every instance and passed to each Logger call in this class, so log entries
        /// carry this class's name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(DirectoryAndChannelViewModel) };
        /// <summary>
        /// Used only by CreateUpdateGroupDetails to send group create and edit requests.
        /// </summary>
        private readonly IGroupsModel _groupsModel;

        #region Icon
        /// <summary>
        /// Backing fields for the icon pop-up and VC accordion flags; both start closed.
        /// </summary>
        private bool isAddIconPopUpOpened = false;
        private bool isVCAccordionVisible = false;

        /// <summary>
        /// Backing field for the interoperability expander; the other expander flags follow in the
        /// Expanders region.
        /// </summary>
        private bool isInteroperabilitySupportToggleClicked = false;

        public bool IsAddIconPopUpOpened
        {
            get { return isAddIconPopUpOpened; }
            set
            {
                isAddIconPopUpOpened = value;
                RaisePropertyChanged(nameof(IsAddIconPopUpOpened));
            }
        }

        public bool IsVCAccordionVisible
        {
            get { return isVCAccordionVisible; }
            set
            {
                isVCAccordionVisible = value;
                RaisePropertyChanged(nameof(IsVCAccordionVisible));
            }
        }
        #endregion

        #region Expanders
        /// <summary>
        /// Turning this on calls ExpandersReset with a name that matches no case, so it reaches the
        /// default branch and leaves the other expanders as they are; turning it off only raises
        /// the notification.
        /// </summary>
        public bool IsInteroperabilitySupportToggleClicked
        {
            get { return isInteroperabilitySupportToggleClicked; }
            set
            {
                isInteroperabilitySupportToggleClicked = value;
                RaisePropertyChanged(nameof(IsInteroperabilitySupportToggleClicked));

                if (IsInteroperabilitySupportToggleClicked)
                {
                    ExpandersReset("Interoperability Support");
                }
            }
        }

        #region Contacts Extend Pop Up Properties
        /// <summary>
        /// Each star/unstar pair below is filled by EditIconPopUpMethod for the kind of item
        /// selected; once set, the two values of a pair are opposite, so only one of Star or Unstar
        /// is offered for that item.
        /// </summary>
        private bool _isStarChannelEnabled;

        public bool IsStarChannelEnabled
        {
            get { return _isStarChannelEnabled; }
            set
            {
                _isStarChannelEnabled = value;
                RaisePropertyChanged(nameof(IsStarChannelEnabled));
            }
        }

        private string _translateMarginPoint;

        public string TranslateMarginPoint
        {
            get { return _translateMarginPoint; }
            set
            {
                _translateMarginPoint = value;
                RaisePropertyChanged(nameof(TranslateMarginPoint));
            }
        }

        private bool _isStarContactEnabled;

        public bool IsStarContactEnabled
        {
            get { return _isStarContactEnabled; }
            set
            {
                _isStarContactEnabled = value;
                RaisePropertyChanged(nameof(IsStarContactEnabled));
            }
        }

        private bool _isUnStarChannelEnabled;

        public bool IsUnStarChannelEnabled
        {
            get { return _isUnStarChannelEnabled; }
            set
            {
                _isUnStarChannelEnabled = value;
                RaisePropertyChanged(nameof(IsUnStarChannelEnabled));
            }
        }

        private bool _isUnStarContactEnabled;

        public bool IsUnStarContactEnabled
        {
            get { return _isUnStarContactEnabled; }
            set
            {
                _isUnStarContactEnabled = value;
                RaisePropertyChanged(nameof(IsUnStarContactEnabled));
            }
        }

        private bool _isStarVCEnabled;

        public bool IsStarVCEnabled
        {
            get { return _isStarVCEnabled; }
            set
            {
                _isStarVCEnabled = value;
                RaisePropertyChanged(nameof(IsStarVCEnabled));
            }
        }

        private bool _isUnStarVCEnabled;

        public bool IsUnStarVCEnabled
        {
            get { return _isUnStarVCEnabled; }
            set
            {
                _isUnStarVCEnabled = value;
                RaisePropertyChanged(nameof(IsUnStarVCEnabled));
            }
        }

        private bool _isStarExternalEnabled;

        public bool IsStarExternalEnabled
        {
            get { return _isStarExternalEnabled; }
            set
            {
                _isStarExternalEnabled = value;
                RaisePropertyChanged(nameof(IsStarExternalEnabled));
            }
        }

        private bool _isUnStarExternalEnabled;

        public bool IsUnStarExternalEnabled
        {
            get { return _isUnStarExternalEnabled; }
            set
            {
                _isUnStarExternalEnabled = value;
                RaisePropertyChanged(nameof(IsUnStarExternalEnabled));
            }
        }

        private bool _isStarPhoneEnabled;

        public bool IsStarPhoneEnabled
        {
            get { return _isStarPhoneEnabled; }
            set
            {
                _isStarPhoneEnabled = value;
                RaisePropertyChanged(nameof(IsStarPhoneEnabled));
            }
        }

        private bool _isUnStarPhoneEnabled;

        public bool IsUnStarPhoneEnabled
        {
            get { return _isUnStarPhoneEnabled; }
            set
            {
                _isUnStarPhoneEnabled = value;
                RaisePropertyChanged(nameof(IsUnStarPhoneEnabled));
            }
        }
        #endregion

        /// <summary>
        /// Directory (people) expander. Switching it on closes the starred, VC room and phone
        /// expanders and clears DisplayGroupModel through ExpandersReset; switching it off clears
        /// SelectedUserNodeModel so no stale person stays selected.
        /// </summary>
        private bool isDirectoryToggleClicked = false;
        //SEARCH OPTIONS IN ONTACTS
        public bool IsDirectoryToggleClicked
        {
            get { return isDirectoryToggleClicked; }
            set
            {
                isDirectoryToggleClicked = value;
                RaisePropertyChanged(nameof(IsDirectoryToggleClicked));

                if (IsDirectoryToggleClicked)
                {
                    ExpandersReset("Directory");
                }
                else
                {
                    SelectedUserNodeModel = null;
                }
            }
        }
        /// <summary>
        /// Phone contacts expander: on closes the directory, starred and VC expanders and clears
        /// DisplayGroupModel, off clears SelectedPhoneContact.
        /// </summary>
        private bool _isPhoneContactToggleClicked = false;

        public bool IsPhoneContactToggleClicked
        {
            get { return _isPhoneContactToggleClicked; }
            set
            {
                _isPhoneContactToggleClicked = value;
                RaisePropertyChanged(nameof(IsPhoneContactToggleClicked));

                if (IsPhoneContactToggleClicked)
                {
                    ExpandersReset("PhoneContacts");
                }
                else
                {
                    SelectedPhoneContact = null;
                }
            }
        }

        /// <summary>
        /// VC room expander: on closes the directory, starred and phone expanders and clears
        /// DisplayGroupModel, off clears SelectedVCRoomNode.
        /// </summary>
        private bool isVCRoomsToggleClicked = false;

        public bool IsVCRoomsToggleClicked
        {
            get { return isVCRoomsToggleClicked; }
            set
            {
                isVCRoomsToggleClicked = value;
                RaisePropertyChanged(nameof(IsVCRoomsToggleClicked));

                if (IsVCRoomsToggleClicked)
                {
                    ExpandersReset("VCRooms");
                }
                else
                {
                    SelectedVCRoomNode = null;
                }
            }
        }

        /// <summary>
        /// Starred expander. On closes every other expander, channels included; the Channel case of
        /// ExpandersReset in turn closes only this one. Off clears SelectedFavouriteModel between a
        /// false and a true write of IsRefreshFavouriteGroupTabView.
        /// </summary>
        private bool isStarredToggleClicked = false;
        public bool IsStarredToggleClicked
        {
            get
            {
                return isStarredToggleClicked;
            }
            set
            {
                isStarredToggleClicked = value;
                RaisePropertyChanged(nameof(IsStarredToggleClicked));

                if (IsStarredToggleClicked)
                {
                    ExpandersReset("Starred");
                }
                else
                {
                    // instance is not cleared for Select start item
                    IsRefreshFavouriteGroupTabView = false;
                    SelectedFavouriteModel = null;
                    IsRefreshFavouriteGroupTabView = true;
                }
            }
        }
        /// <summary>
        /// Channel expander. On closes only the starred expander and shows the empty-groups state
        /// when no DisplayGroupModel is set; off clears SelectedGroupItem.
        /// </summary>
        private bool _isChannelToggleClicked = false;
        public bool IsChannelToggleClicked
        {
            get { return _isChannelToggleClicked; }
            set
            {
                _isChannelToggleClicked = value;
                RaisePropertyChanged(nameof(IsChannelToggleClicked));

                if (IsChannelToggleClicked)
                {
                    ExpandersReset("Channel");
                    IsGroupsEmptyVisible = DisplayGroupModel is null;
                }
                else
                {
                    SelectedGroupItem = null;
                }
            }
        }
        #endregion

        #region Contact and Special Group Members List
        /// <summary>
        /// The phone contacts tab shows by default; each connected run of LoadContactsList sets it
        /// from GlobalInstance.NORVITROLogin.
        /// </summary>
        private bool _isPhoneContactsTabVisible = true;

        public bool IsPhoneContactsTabVisible
        {
            get { return _isPhoneContactsTabVisible; }
            set
            {
                _isPhoneContactsTabVisible = value;
                RaisePropertyChanged(nameof(IsPhoneContactsTabVisible));
            }
        }

        /// <summary>
        /// Any assignment, including the null written by ResetDisplayDetails, runs
        /// SelectedItemMethod after the change notification.
        /// </summary>
        private GlobalSearchDisplayDto globalSearchSelectedNode;
        public GlobalSearchDisplayDto GlobalSearchSelectedNode
        {
            get { return globalSearchSelectedNode; }
            set
            {
                globalSearchSelectedNode = value;
                RaisePropertyChanged(nameof(GlobalSearchSelectedNode));
                SelectedItemMethod();
            }
        }

        private bool _isContactSecondTabVisible;

        public bool IsContactSecondTabVisible
        {
            get { return _isContactSecondTabVisible; }
            set
            {
                _isContactSecondTabVisible = value;
                RaisePropertyChanged(nameof(IsContactSecondTabVisible));

            }
        }

        /// <summary>
        /// Side menu built by UpdateContactDetails with Favourites, Groups and AllContacts entries.
        /// </summary>
        private ObservableCollection<MyContactModel> _myContactCollectionList;

        public ObservableCollection<MyContactModel> MyContactCollectionList
        {
            get { return _myContactCollectionList; }
            set
            {
                _myContactCollectionList = value;
                RaisePropertyChanged(nameof(MyContactCollectionList));
            }
        }

        /// <summary>
        /// Second side menu with People and VcRooms entries, also built by UpdateContactDetails.
        /// </summary>
        private ObservableCollection<MyContactModel> _myOrganisationCollection;

        public ObservableCollection<MyContactModel> MyOrganisationCollection
        {
            get { return _myOrganisationCollection; }
            set
            {
                _myOrganisationCollection = value;
                RaisePropertyChanged(nameof(MyOrganisationCollection));
            }
        }

        private MyContactModel _selectedMyContactModel;

        /// <summary>
        /// The two side-menu selections are kept so at most one is non-null: each setter first
        /// nulls the other one. A non-null value then opens the matching list through
        /// UpdateMyContact.
        /// </summary>
        public MyContactModel SelectedMyContactModel
        {
            get { return _selectedMyContactModel; }
            set
            {
                if (SelectedMyOrganisationModel != null)
                {
                    SelectedMyOrganisationModel = null;
                }

                _selectedMyContactModel = value;
                RaisePropertyChanged(nameof(SelectedMyContactModel));

                if (_selectedMyContactModel != null)
                {
                    UpdateMyContact();
                }
            }
        }

        private MyContactModel _selectedMyOrganisationModel;

        /// <summary>
        /// Same pattern as SelectedMyContactModel: the contact-menu selection is cleared first,
        /// then a non-null value opens People or VC rooms through UpdateMyOrganisation.
        /// </summary>
        public MyContactModel SelectedMyOrganisationModel
        {
            get { return _selectedMyOrganisationModel; }
            set
            {
                if (SelectedMyContactModel != null)
                {
                    SelectedMyContactModel = null;
                }

                _selectedMyOrganisationModel = value;
                RaisePropertyChanged(nameof(SelectedMyOrganisationModel));

                if (_selectedMyOrganisationModel != null)
                {
                    UpdateMyOrganisation();
                }
            }
        }

        /// <summary>
        /// Title of the second tab, taken from the chosen menu entry's Label or from the
        /// search-results text.
        /// </summary>
        private string _subContactTabHeader = string.Empty;

        public string SubContactTabHeader
        {
            get { return _subContactTabHeader; }
            set
            {
                _subContactTabHeader = value;
                RaisePropertyChanged(nameof(SubContactTabHeader));
            }
        }

        /// <summary>
        /// Set by ResetDisplayDetails: shown while the channel list is displayed, hidden for the
        /// directory view.
        /// </summary>
        private bool _isAddGroupButtonVisible = false;

        public bool IsAddGroupButtonVisible
        {
            get { return _isAddGroupButtonVisible; }
            set
            {
                _isAddGroupButtonVisible = value;
                RaisePropertyChanged(nameof(IsAddGroupButtonVisible));
            }
        }

        // RECENT HISOTRY
        private bool _isMoreRecentHistoryAvailable = true;

        /// <summary>
        /// Starts true and becomes false when a scroll-triggered page comes back empty;
        /// ResetDisplayDetails sets it true again so paging can resume.
        /// </summary>
        public bool IsMoreRecentHistoryAvailable
        {
            get { return _isMoreRecentHistoryAvailable; }
            set
            {
                _isMoreRecentHistoryAvailable = value;
                RaisePropertyChanged(nameof(IsMoreRecentHistoryAvailable));
            }
        }
        #endregion

        #region CommonProperties
        /// <summary>
        /// Set false at the start of CreateUpdateGroupDetails and true only after a new group has
        /// been created without a service error.
        /// </summary>
        public bool IsNewGroupCreate { get; set; }
        /// <summary>
        /// Maps context-menu item names to actions; the constructor replaces this empty dictionary
        /// with the full table from ContextMenuMethodHandlerActions.
        /// </summary>
        private Dictionary<string, Action> _contextMenuMethodHandler = new Dictionary<string, Action>();
        #endregion

        #region RecentHistory
        /// <summary>
        /// Paging window for recent call history, passed to GetRecentCallHistoryAsync as strings.
        /// ResetDisplayDetails and each non-empty first-page load put it back to 0 and 20;
        /// LoadMoreRecentHistory advances it.
        /// </summary>
        private int _recentHistoryOffset = 0;
        private int _recentHistoryLimit = 20;
        /// <summary>
        /// Captured from a recent-history scroll event so ResetDisplayDetails can scroll that
        /// viewer back to the top; it stays null until the user scrolls, hence the null-conditional
        /// call there.
        /// </summary>
        private ScrollViewer _scrollRecentHistory;
        #endregion

        #endregion

        #region Commands

        /// <summary>
        /// Each command property builds a new RelayCommand on every read because of the expression
        /// body, so the view uses whichever instance it read; none of them passes a CanExecute
        /// check.
        /// </summary>
        public ICommand CreateChannelCommand => new RelayCommand(() => CreateChannelExecution());

        public ICommand EditChannelCommand => new RelayCommand(() => EditChannelExecution());

        public ICommand InviteOthersCommand => new RelayCommand(() => InviteOthersExecution());

        public ICommand LeaveChannelCommand => new RelayCommand(() => LeaveChannelExecution());

        public ICommand DeleteChannelCommand => new RelayCommand(() => DeleteChannelExecution());

        /// <summary>
        /// Runs when the grid loads, with isRefreshContact left false, so the contacts screen view
        /// is tracked.
        /// </summary>
        public ICommand GridLoadedCommand => new RelayCommand(() => LoadContactsList());

        public ICommand CreateNewChatCommand => new RelayCommand(() => CreateNewChatMethod());

        public ICommand EditIconPopUpCommand => new RelayCommand(() => EditIconPopUpMethod());

        public ICommand ClearSearchCommand => new RelayCommand(() => ClearSearchMethod());

        /// <summary>
        /// The async lambda is passed where RelayCommand takes an Action, so the command returns at
        /// the first await and the history load finishes later.
        /// </summary>
        public ICommand RecentHistoryCommand => new RelayCommand(async () => await RecentHistoryMethod());

        public ICommand SearchResultCommand => new RelayCommand(() => SearchResultMethod());

        #endregion

        #region Constructor
        /// <summary>
        /// Registers messenger handlers before building the context-menu table and the side menus.
        /// Two handlers take ResponseUserStatusDetail, so one status message updates both the
        /// ExternalContacts statuses and the selected contact's online state.
        /// </summary>
        public DirectoryAndChannelViewModel(IConferenceService conferenceService, IGlobalSearchModel globalSearchModel, IFavouriteModel favouriteModel, IExternalContactsModel externalContactsModel, IVCModel vCModel, IContactsModel contactsModel, IDialogService dialogService, ISocketService socketService, IDirectCallingModel directCallingModel, IServiceUtility serviceUtility, IJoinMeetingModel joinMeetingModel, IGroupsModel groupsModel) :
            base(conferenceService, globalSearchModel, favouriteModel, externalContactsModel, vCModel, contactsModel, dialogService, socketService, directCallingModel, serviceUtility, joinMeetingModel)
        {
            IsAddUsersVisible = true;
            MessengerInstance.Register<ContactRefresh>(this, RefreshMessageReceived);
            MessengerInstance.Register<ResponseUserStatusDetail>(this, ExternalContactsStatus);
            MessengerInstance.Register<ResponseUserStatusDetail>(this, OnlineMessageReceived);
            // A ContactSearchRefesh message carries nothing used here; it only re-evaluates the
            // current search text.
            MessengerInstance.Register<ContactSearchRefesh>(this, (_) => SearchResultMethod());
            _groupsModel = groupsModel;
            ContextMenuMethodHandlerActions();
            UpdateContactDetails();
        }

        #endregion

        #region NewChatThread

        private void CreateNewChatMethod()
        {
            // Without a connection the method returns before building anything.
            if (!IsConnectedToInternet())
            {
                return;
            }

            try
            {
                // The DTO is filled from the selections in order, so a later source overwrites an
                // earlier one: directory user, phone contact, group data from AddNewChatThread,
                // external contact, then a selected group member. With nothing selected an empty
                // DTO is still sent.
                ChatThreadDto chatUser = new ChatThreadDto();

                if (SelectedUserNodeModel is not null)
                {
                    chatUser.UserId = chatUser.Id = SelectedUserNodeModel.Id;
                    chatUser.Name = SelectedUserNodeModel.Name;
                    chatUser.ProfilePicture = SelectedUserNodeModel.ProfilePicture;
                }

                if (SelectedPhoneContact is not null)
                {
                    chatUser.UserId = chatUser.Id = SelectedPhoneContact.UserId;
                    chatUser.Name = SelectedPhoneContact.Name;
                    chatUser.ProfilePicture = SelectedPhoneContact.ProfilePicture;
                }

                // Stops here when the displayed group has too few members; the external-contact
                // and group-member values below are then never applied and no message is sent.
                if (!AddNewChatThread(chatUser))
                {
                    return;
                }

                if (SelectedExternalContact is not null)
                {
                    chatUser.UserId = chatUser.Id = SelectedExternalContact.UserId;
                    chatUser.Name = SelectedExternalContact.Name;
                    chatUser.ProfilePicture = SelectedExternalContact.ProfilePicture;
                }

                if (DisplayGroupModel is not null && DisplayGroupModel.SelectedMember is not null)
                {
                    chatUser.UserId = chatUser.Id = DisplayGroupModel.SelectedMember.UserId;
                    chatUser.Name = DisplayGroupModel.SelectedMember.Name;
                    chatUser.ProfilePicture = DisplayGroupModel.ProfilePicture;
                }

                // The recents refresh goes out before the chat DTO; both use the default
                // messenger.
                Messenger.Default.Send(new RecentsModel(refresh: false, rtcCheck: false));
                Messenger.Default.Send(chatUser);

                // IsGroupChat is true only when AddNewChatThread filled in group data.
                LogGoogleAnalytics(chatUser.IsGroupChat);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_GroupProfile, GAConstants.GA_Chat, ex);
            }
        }

        /// <summary>
        /// Fills the DTO as a group chat when a group is displayed with no member picked: the group
        /// Id is used as both Id and UserId, and every member becomes a CallUserDto. Returns false
        /// only for such a group with fewer than two members, after showing a dialog; in every
        /// other case, including no group, it returns true and leaves the DTO unchanged.
        /// </summary>
        private bool AddNewChatThread(ChatThreadDto model)
        {
            if (DisplayGroupModel is not null && DisplayGroupModel.SelectedMember is null)
            {
                model.Id = model.UserId = DisplayGroupModel.Id;
                model.Name = DisplayGroupModel.Title;
                model.IsGroupChat = true;
                model.Members = new ObservableCollection<CallUserDto>();

                foreach (var user in DisplayGroupModel.Members)
                {
                    model.Members.Add(new CallUserDto { Id = user.UserId, Email = user.Email, Name = user.Name });
                }

                model.ProfilePicture = DisplayGroupModel.ProfilePicture;
                // A group chat needs at least two members besides the owner. With fewer, the
                // dialog is shown and no chat is started.
                if (model.Members.Count < 2)
                {
                    // The dialog task is discarded, so false is returned without waiting for the
                    // user to close it.
                    _ = DialogService.ShowOkDialog(Resources.MinMembersForChat, Resources.MembersForChat);
                    return false;
                }
                model.ProfilePicture = DisplayGroupModel.ProfilePicture;
            }
            return true;
        }

        /// <summary>
        /// Group chats and one-to-one chats are tracked under different analytics categories.
        /// </summary>
        private void LogGoogleAnalytics(bool isGroupChat)
        {
            if (isGroupChat)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_GroupProfile, GAConstants.GA_ChatWithGroup);
            }
            else
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_ContactProfile, GAConstants.GA_Chat);
            }
        }

        #endregion

        #region LoadContactList

        //load basic data
        private void LoadContactsList(bool isRefreshContact = false)
        {
            // The whole load is queued on the dispatcher with BeginInvoke, so callers return at
            // once and the body runs later on the UI thread. A return for a lost connection still
            // passes through the finally block, which keeps the loader and _isLoadInProgress on
            // only while the contacts model reports a people load still running.
            App.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (!IsConnectedToInternet(notifyNoInternet: false))
                    {
                        return;
                    }

                    _isLoadInProgress = true;
                    Logger.Instance.Info(_entityIdentification, "Contacts - LoadContactsList Started", true, nameof(LoadContactsList));
                    HitStartTime = DateTime.Now;
                    LoaderVisibility = true;

                    // A load started from global search keeps its selections so SelectedItemMethod
                    // below can highlight the searched item; the flag is then cleared so the next
                    // load resets selections again.
                    if (!GlobalInstance.IsFromGlobalSearch)
                    {
                        ResetAllSelectedModels();
                    }

                    // Without a NORVITRO login the first list is labelled as phone contacts and
                    // the separate phone tab is hidden; the full contact load below also runs only
                    // with that login.
                    DirectoryText = GlobalInstance.NORVITROLogin ? Resources.Directory : Resources.PhoneContaccts;
                    IsPhoneContactsTabVisible = GlobalInstance.NORVITROLogin;
                    LoaderStartInBackground();
                    SearchVCRoomsMethod(isLoaderRequired: false);

                    if (GlobalInstance.NORVITROLogin)
                    {
                        LoadAllContactsMethod();
                    }

                    // isRefreshContact true, as sent for a "contacts" refresh, skips the
                    // screen-view tracking in UpdateUserGroupsList.
                    UpdateUserGroupsList(isRefreshContact);

                    if (GlobalInstance.IsFromGlobalSearch)
                    {
                        SelectedItemMethod();
                        GlobalInstance.IsFromGlobalSearch = false;
                    }

                    // Chat stays enabled when the profile or its feature flags are absent.
                    IsChatDisable = GlobalInstance.UserProfile?.clientFeatureFlags?.disableChat ?? false;

                    // The duration is measured from HitStartTime, which was set at the start of
                    // this load.
                    _serviceUtility.TrackGATiming(GAConstants.GA_Contacts, GAConstants.GA_OpenWindow, DateTime.Now - HitStartTime);
                    Logger.Instance.Info(_entityIdentification, "Contacts - LoadContactsList Completed", true, nameof(LoadContactsList));
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, "Contacts Tab Clicked", ex);
                }
                finally
                {
                    _isLoadInProgress = _contactsModel.IsPeoplesLoadInprogress;
                    LoaderVisibility = _contactsModel.IsPeoplesLoadInprogress;
                }
            }));
        }

        //when there is a change we refresh the contacts
        private void RefreshMessageReceived(ContactRefresh model)
        {
            // Invoke runs the async lambda on the UI thread; because the lambda is an Action,
            // Invoke returns at its first await and the rest continues later, with failures caught
            // by the inner try.
            App.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    await ContactRefreshMessageReceived(model);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, nameof(RefreshMessageReceived), ex);
                }
            }));
        }

        /// <summary>
        /// Chooses what to reload from model.Type. Cached lists are set to null first so the reload
        /// fetches fresh data instead of reusing them. A type that matches no case does nothing.
        /// </summary>
        private async Task ContactRefreshMessageReceived(ContactRefresh model)
        {
            //we need to refresh the corresponding change 
            switch (model.Type)
            {
                case "contacts":
                    GlobalInstance.AllFavouriteList = null;
                    UserNodeList = null;
                    VCRoomNodesList = null;
                    // Passing true marks this as a refresh, so LoadContactsList skips the
                    // screen-view tracking.
                    LoadContactsList(true);
                    break;

                case "fabs":
                    GlobalInstance.AllFavouriteList = null;
                    await LoadFavouritesMethod();
                    if (IsStarredToggleClicked)
                    {
                        //This is beacause favorites loses the check icon
                        IsDirectoryTabVisible = false;
                        IsVCRoomTabVisible = false;
                    }
                    break;

                // Directory and group-contact changes both rebuild only the user node list.
                case "directory":
                case "groupcontacts":
                    UserNodeList = null;
                    await SearchUserNodeMethod();
                    break;

                case "vcroom":
                    VCRoomNodesList = null;
                    SearchVCRoomsMethod(true);
                    break;

                case "external":
                    await SearchExternalContactsMethod(loader: true);
                    break;

                case "groups":

                    RefreshGroups(model);

                    // After a group change while the starred list is open, the directory view is
                    // kept and the channel list hidden.
                    if (IsStarredToggleClicked)
                    {
                        IsChannelsVisible = false;
                        IsDirectoryVisible = true;
                    }

                    break;
            }
        }

        /// <summary>
        /// Rebuilds UserGroupsList from the global group list ordered by Title, then looks the
        /// previous selection up by Id in the new list, so the selection points at the new object,
        /// or is null if that group is gone. Favourite data is bound through BeginInvoke, so it
        /// runs after the current dispatcher work, including the selection below.
        /// </summary>
        private void RefreshGroups(ContactRefresh model)
        {
            var prevSelectedGroupItem = SelectedGroupItem;

            if (GlobalInstance.AllUsersGroupModelList != null)
            {
                //AllUsersGroupModelList has the updated list , which we need to update in the existing class
                UserGroupsList = new ObservableCollection<UserGroupDto>(GlobalInstance.AllUsersGroupModelList.OrderBy(x => x.Title).ToList().Clone());
            }
            else
            {
                UserGroupsList = new ObservableCollection<UserGroupDto>();
            }

            // A null global list leaves an empty collection and marks the group list empty.
            IsGroupListEmpty = UserGroupsList.Count == 0;

            if (prevSelectedGroupItem is not null)
            {
                prevSelectedGroupItem = UserGroupsList.FirstOrDefault(x => x.Id == prevSelectedGroupItem.Id);
            }

            UserGroupsList?.ToList().ForEach(x => x.UpdateProfilePicData(false));

            App.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                BindFavouriteDataToLists();
            }));

            AllChannelCount = GetGroupsCount();
            RefreshGroupItemAndModel(model, prevSelectedGroupItem);
        }

        /// <summary>
        /// Returns 0 for both a null and an empty list, so callers need no null check.
        /// </summary>
        private int GetGroupsCount()
        {
            if (UserGroupsList is null || !UserGroupsList.Any())
            {
                return 0;
            }
            return UserGroupsList.Count;
        }

        #endregion

        #region MoreContextMenu

        // EDIT ICON POPUP CLICk
        public void EditIconPopUpMethod()
        {
            // Sets which star and unstar menu entries are enabled for the current selection. Each
            // block sets its own pair from IsFavourite; for example, a favourite VC room gives
            // IsStarVCEnabled false and IsUnStarVCEnabled true. The user, VC, external and phone
            // blocks also turn the other kinds' pairs off, and they run in order, so with several
            // selections the last matching one decides those shared flags. The channel block sets
            // only the channel pair.
            if (DisplayGroupModel is not null && DisplayGroupModel.SelectedMember is null)
            {
                IsStarChannelEnabled = !DisplayGroupModel.IsFavourite;
                IsUnStarChannelEnabled = !IsStarChannelEnabled;
            }

            if (SelectedUserNodeModel is not null)
            {
                IsStarVCEnabled = false;
                IsUnStarVCEnabled = false;
                IsStarExternalEnabled = false;
                IsUnStarExternalEnabled = false;
                IsStarPhoneEnabled = false;
                IsUnStarPhoneEnabled = false;
                IsStarContactEnabled = !SelectedUserNodeModel.IsFavourite;
                IsUnStarContactEnabled = !IsStarContactEnabled;
            }

            if (SelectedVCRoomNode is not null)
            {
                IsStarContactEnabled = false;
                IsUnStarContactEnabled = false;
                IsStarExternalEnabled = false;
                IsUnStarExternalEnabled = false;
                IsStarPhoneEnabled = false;
                IsUnStarPhoneEnabled = false;
                IsStarVCEnabled = !SelectedVCRoomNode.IsFavourite;
                IsUnStarVCEnabled = !IsStarVCEnabled;
            }

            if (SelectedExternalContact is not null)
            {

                IsStarContactEnabled = false;
                IsUnStarContactEnabled = false;
                IsStarVCEnabled = false;
                IsUnStarVCEnabled = false;
                IsStarPhoneEnabled = false;
                IsUnStarPhoneEnabled = false;
                IsStarExternalEnabled = !SelectedExternalContact.IsFavourite;
                IsUnStarExternalEnabled = !IsStarExternalEnabled;
            }
            if (SelectedPhoneContact is not null)
            {
                IsStarContactEnabled = false;
                IsUnStarContactEnabled = false;
                IsStarVCEnabled = false;
                IsUnStarVCEnabled = false;
                IsStarExternalEnabled = false;
                IsUnStarExternalEnabled = false;
                IsStarPhoneEnabled = !SelectedPhoneContact.IsFavourite;
                IsUnStarPhoneEnabled = !IsStarPhoneEnabled;
            }
        }

        /// <summary>
        /// Asks for the channel editor through a ChannelCreateOrEditModel message, in edit mode
        /// without the member-details view, carrying a UserGroupModel mapped from
        /// DisplayGroupModel. The empty UserGroupModel assigned first is replaced by the mapping
        /// result.
        /// </summary>
        private void EditChannelExecution()
        {
            try
            {
                ChannelCreateOrEditModel messageModel = new ChannelCreateOrEditModel();
                messageModel.IsChannelCreate = false;
                messageModel.IsShowUserDetails = false;
                messageModel.IsChannelEdit = true;
                messageModel.GroupDetails = new UserGroupModel();
                messageModel.GroupDetails = Mapper.Map<UserGroupModel>(DisplayGroupModel);
                Messenger.Default.Send(messageModel);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_GroupProfile, GAConstants.GA_EditGroup, ex);
            }
        }

        /// <summary>
        /// Same message as edit, but with IsShowUserDetails true and IsChannelEdit false, the flag
        /// combination for the member-details view.
        /// </summary>
        private void InviteOthersExecution()
        {
            try
            {
                ChannelCreateOrEditModel messageModel = new ChannelCreateOrEditModel
                {
                    IsChannelCreate = false,
                    IsShowUserDetails = true,
                    IsChannelEdit = false,
                    GroupDetails = new UserGroupModel()
                };
                messageModel.GroupDetails = Mapper.Map<UserGroupModel>(DisplayGroupModel);
                Messenger.Default.Send(messageModel);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InviteOther, GAConstants.GA_MembersToGroup, ex);
            }
        }

        /// <summary>
        /// Sends a DeleteChannelModel for the displayed group. IsChannelForDelete is true when the
        /// group's UserId equals the signed-in profile's _id and false otherwise.
        /// </summary>
        private void LeaveChannelExecution()
        {
            try
            {
                DeleteChannelModel model = new DeleteChannelModel()
                {
                    IsChannelForDelete = DisplayGroupModel.UserId.Equals(GlobalInstance.UserProfile._id),
                    GroupDetails = new UserGroupModel()
                };

                model.GroupDetails = Mapper.Map<UserGroupModel>(DisplayGroupModel);
                Messenger.Default.Send(model);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_LeaveGroup, GAConstants.GA_LeaveGroup, ex);
            }
        }

        /// <summary>
        /// Like leave, except that IsChannelForDelete is always true.
        /// </summary>
        private void DeleteChannelExecution()
        {
            try
            {
                DeleteChannelModel model = new DeleteChannelModel()
                {
                    IsChannelForDelete = true,
                    GroupDetails = new UserGroupModel()
                };
                model.GroupDetails = Mapper.Map<UserGroupModel>(DisplayGroupModel);
                Messenger.Default.Send(model);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, "Group Delete", ex);
            }
        }

        /// <summary>
        /// Records the create-group screen view, then sends a create-mode ChannelCreateOrEditModel
        /// with no group details.
        /// </summary>
        private void CreateChannelExecution()
        {
            try
            {
                _serviceUtility.TrackGAScreenView(GAConstants.GA_CreateGroup);
                ChannelCreateOrEditModel messageModel = new ChannelCreateOrEditModel();
                messageModel.IsChannelCreate = true;
                messageModel.IsShowUserDetails = true;
                messageModel.IsChannelEdit = false;
                Messenger.Default.Send(messageModel);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, "Add a Contact", "Create a Group Clicked", ex);
            }
        }

        // WHEN EXPANDER IS CLICKED TO CLEAR OTHER EXPANDERS 
        public void ExpandersReset(string expander)
        {
            // Closes the expanders that conflict with the one just opened. In this class only true
            // assignments in the toggle setters call this, and it writes only false, so it does
            // not call itself again. Each false write still runs that setter's clearing branch;
            // for example, closing Directory nulls SelectedUserNodeModel. Channel closes only
            // Starred, so the channel list can stay open beside directory, VC rooms or phone
            // contacts. A name that matches no case changes nothing.
            switch (expander)
            {
                case "Directory":
                    IsStarredToggleClicked = false;
                    IsVCRoomsToggleClicked = false;
                    IsPhoneContactToggleClicked = false;
                    DisplayGroupModel = null;
                    break;
                case "Channel":
                    IsStarredToggleClicked = false;
                    break;
                case "Starred":
                    IsDirectoryToggleClicked = false;
                    IsVCRoomsToggleClicked = false;
                    IsChannelToggleClicked = false;
                    IsPhoneContactToggleClicked = false;
                    DisplayGroupModel = null;
                    break;
                case "External":
                    IsDirectoryToggleClicked = false;
                    IsStarredToggleClicked = false;
                    IsVCRoomsToggleClicked = false;
                    IsPhoneContactToggleClicked = false;
                    DisplayGroupModel = null;
                    break;
                case "VCRooms":
                    IsDirectoryToggleClicked = false;
                    IsStarredToggleClicked = false;
                    IsPhoneContactToggleClicked = false;
                    DisplayGroupModel = null;
                    break;
                case "PhoneContacts":
                    IsDirectoryToggleClicked = false;
                    IsStarredToggleClicked = false;
                    IsVCRoomsToggleClicked = false;
                    DisplayGroupModel = null;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region ExternalContactProperties      
        /// <summary>
        /// Copies each reported status onto the external contact with the same UserId; statuses for
        /// users not in ExternalContacts are ignored. Nothing runs when the list is null or empty
        /// or when there is no application.
        /// </summary>
        private void ExternalContactsStatus(ResponseUserStatusDetail userList)
        {
            if (App.Current == null) { return; }

            App.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (ExternalContacts == null || (ExternalContacts != null && !ExternalContacts.Any()))
                    {
                        return;
                    }

                    foreach (var user in userList.data)
                    {
                        var userNode = ExternalContacts.FirstOrDefault(x => x.UserId == user.userId);
                        if (userNode != null)
                        {
                            userNode.Status = user.status;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(ExternalContactsStatus));
                }
            });
        }

        #endregion

        #region GlobalSearch

        //Used for getting selected node model when search selection is highlighted and selection node is set
        private void GlobalSearchSelectedNodeFromContact(string id)
        {
            // Picks which selection to set from the flags on GlobalSearchSelectedNode, which must
            // be set before the call, and looks the item up in the global search contacts.
            // Directory contacts, and phone contacts under an OTT login, are matched by Id into
            // SelectedUserNodeModel; other phone contacts and external contacts are matched by
            // UserId. No match sets that selection to null.
            if (GlobalSearchSelectedNode.IsDirectoryContact || (GlobalInstance.OTTLogin && GlobalSearchSelectedNode.IsPhoneContact))
            {
                SelectedUserNodeModel = GlobalInstance.GlobalSearchResponse.Contacts.FirstOrDefault(x => x.Id == id);
            }
            else if (GlobalSearchSelectedNode.IsPhoneContact)
            {
                SelectedPhoneContact = GlobalInstance.GlobalSearchResponse.Contacts.FirstOrDefault(x => x.UserId == id);
            }
            else if (GlobalSearchSelectedNode.IsExternalContact)
            {
                SelectedExternalContact = GlobalInstance.GlobalSearchResponse.Contacts.FirstOrDefault(x => x.UserId == id);
            }
        }
        #endregion

        #region OTTOnline
        /// <summary>
        /// Applies online status updates to the currently selected contact only; the lists
        /// themselves are not touched here. Nothing runs for a null message or null data.
        /// </summary>
        private void OnlineMessageReceived(ResponseUserStatusDetail usersList)
        {
            if (usersList == null || usersList.data == null) return;

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    foreach (var listContact in usersList.data)
                    {
                        UpdateContactOnlineMethod(listContact);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(OnlineMessageReceived), ex);
                }
            });
        }

        /// <summary>
        /// Checks the external contact, then the user node, then the phone contact, all by Id, and
        /// stops at the first match, so one status entry updates at most one selection.
        /// </summary>
        private void UpdateContactOnlineMethod(ResponseUserStatus user)
        {
            if (SelectedExternalContact != null && SelectedExternalContact.Id == user.userId)
            {
                SelectedExternalContact.IsOnline = user.isonline;
                SelectedExternalContact.Status = user.status;
                return;
            }

            if (SelectedUserNodeModel != null && SelectedUserNodeModel.Id == user.userId)
            {
                SelectedUserNodeModel.IsOnline = user.isonline;
                SelectedUserNodeModel.Status = user.status;
                return;
            }

            if (SelectedPhoneContact?.Id == user.userId)
            {
                SelectedPhoneContact.IsOnline = user.isonline;
                SelectedPhoneContact.Status = user.status;
            }
        }

        #endregion

        #region SearchOperations
        /// <summary>
        /// Puts the search back in its starting state and shows recent history again. The history
        /// task is discarded, so this returns before the history has loaded.
        /// </summary>
        private void ClearSearchMethod()
        {
            ContactSearchText = string.Empty;
            SelectedExternalContact = null;
            DisplayGroupModel = null;
            GlobalSearchNodeList = new ObservableCollection<GlobalSearchDisplayDto>();
            IsContactSecondTabVisible = false;
            ClearVCSearchMethod();
            _ = RecentHistoryMethod();
        }

        /// <summary>
        /// Fills UserGroupsList from the global list only when it is null or empty, so a populated
        /// list survives a reload; RefreshGroups is the path that replaces it.
        /// </summary>
        private void UpdateUserGroupsList(bool isRefreshContact)
        {
            if (UserGroupsList is null || UserGroupsList.Count == 0)
            {
                UserGroupsList = GlobalInstance.AllUsersGroupModelList is not null ? new ObservableCollection<UserGroupDto>(GlobalInstance.AllUsersGroupModelList.Clone()) : new ObservableCollection<UserGroupDto>();
            }

            AllChannelCount = GetGroupsCount();

            // A refresh does not count as a new visit to the contacts screen.
            if (!isRefreshContact)
            {
                _serviceUtility.TrackGAScreenView(GAConstants.GA_Contacts);
            }
        }

        #endregion


        #region Contacts Extended Popup
        /// <summary>
        /// Keys are the menu item names that ContextMenuMethod receives. The async lambdas become
        /// async void Actions, so their work runs unawaited. DirectCallingMethod gets false for
        /// video and true for no video, the same polarity as GroupCalling's audio argument.
        /// </summary>
        private void ContextMenuMethodHandlerActions()
        {
            _contextMenuMethodHandler = new Dictionary<string, Action>
            {
                { Constants.Chat, () => CreateNewChatMethod() },
                { Constants.MeetWithVideo, async () => await DirectCallingMethod(false) },
                { Constants.MeetWithoutVideo, async () => await DirectCallingMethod(true) },
                { Constants.RemoveMember, async () => await RemoveUserFromGroup() },
                { Constants.ViewProfile, () =>  ProfileCommand() },
                { Constants.MeetGroupWithoutVideo, async () => await GroupCalling(audio: true) },
                { Constants.MeetGroupWithVideo ,async () => await GroupCalling(audio: false) },
                { Constants.GroupMemberCallWithoutVideo ,async () => await GroupMemberCalling(audio: true) }
            };
        }

        /// <summary>
        /// Task.Delay(0) completes at once, so the lookup runs without yielding. An unknown name is
        /// ignored, and an async handler keeps running after this method returns.
        /// </summary>
        public override async Task ContextMenuMethod(string name)
        {
            await Task.Delay(0);

            if (_contextMenuMethodHandler.ContainsKey(name))
            {
                _contextMenuMethodHandler[name].Invoke();
            }
        }

        /// <summary>
        /// Removes DisplayGroupModel's selected member from a group. The group is found in
        /// UserGroupsList by SelectedGroupModel's Id, falling back to DisplayGroupModel. With
        /// exactly three members a dialog is shown, its result ignored, and nothing changes.
        /// Otherwise, after confirmation, the member is removed and the group saved; a toast and a
        /// "groups" refresh follow only when it had more than three. For example, four members
        /// means remove, save, toast and refresh; two members means remove and save only.
        /// </summary>
        private async Task RemoveUserFromGroup()
        {
            try
            {
                CallUserDto selectedParticipant = DisplayGroupModel?.SelectedMember;
                UserGroupDto currentGroup = UserGroupsList?.FirstOrDefault(x => x.Id == SelectedGroupModel?.Id);

                currentGroup ??= DisplayGroupModel;

                if (currentGroup is null)
                {
                    return;
                }

                int currentGroupmember = currentGroup.Members.Count;

                if (currentGroupmember == 3)
                {
                    await DialogService.ShowConfirmDialog
                        (Resources.RemoveGroupsSelectedMembersMsg, Resources.strRemoveMemberGroupHeader, Resources.strPopUpOkLabel,
                        Resources.strCancelLabel, false, false, false);
                    return;
                }

                DialogResult result = await DialogService.ShowConfirmDialog
                        (string.Format(Resources.strRemoveMemberGroupMessage, selectedParticipant?.Name, currentGroup.Name),
                        Resources.strRemoveMemberGroupHeader, Resources.strCancelLabel, Resources.strRemove, false, false, false);

                // Any answer other than No goes on to the removal.
                if (result == DialogResult.No)
                {
                    return;
                }

                // The member is taken out of the local list before saving, so the save request
                // carries the reduced member list.
                currentGroup.Members.Remove(selectedParticipant);
                UserGroupDto response = await CreateUpdateGroupDetails(currentGroup, isRemove: true);

                if (currentGroupmember > 3)
                {
                    ToastDisplayModel toastDisplayModel = new ToastDisplayModel
                    {
                        Name = selectedParticipant?.Name,
                        Mesage = Resources.strRemovedfromGroupMessage,
                        Title = Resources.strGroupUpdateTitle
                    };
                    MessengerInstance.Send(toastDisplayModel);
                    // The refresh carries the saved group's Id so RefreshGroupItemAndModel can
                    // reselect and reload that group.
                    Messenger.Default.Send(new ContactRefresh("groups") { ID = response?.Id });
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(RemoveUserFromGroup));
            }
        }

        /// <summary>
        /// Saves a group through IGroupsModel and updates the global group list. An Id already in
        /// GlobalInstance.AllUsersGroupModelList means update: the entry is replaced, a "fabs"
        /// refresh is sent and, unless removing, an added-members toast is shown. Any other Id
        /// means create: the group is appended, the list is re-sorted by Title and a success dialog
        /// is shown. A service error shows its message and returns an empty UserGroupDto; an
        /// exception shows a general error. The finally block hides the loader on every path.
        /// </summary>
        internal virtual async Task<UserGroupDto> CreateUpdateGroupDetails(UserGroupDto userGroupViewModel, bool isRemove = false, List<string> newMemberAdded = null)
        {
            UserGroupDto responseViewModel = new UserGroupDto();
            IsNewGroupCreate = false;

            try
            {
                LoaderVisibility = true;
                //Update Group Changes
                var selectedGroupId = userGroupViewModel is not null ? userGroupViewModel.Id : string.Empty;
                var response = await _groupsModel.CreateOrEditGroupDetails(userGroupViewModel, IsShowUserDetails);
                // HitStartTime is set elsewhere, for example at the start of LoadContactsList, so
                // the duration runs from whenever it was last set.
                TimeSpan groupCreateDuration = DateTime.Now - HitStartTime;

                if (response is not null && response.HasError == true)
                {
                    await DialogService.ShowOkDialog(response.Message, Resources.CreateGroupLabel);
                    return responseViewModel;
                }

                // Created when null so the Any and Add calls below have a list to work on.
                GlobalInstance.AllUsersGroupModelList ??= new List<UserGroupDto>();
                bool isUpdateGroup = GlobalInstance.AllUsersGroupModelList.Any(x => x.Id == selectedGroupId);
                responseViewModel = ConvertResponseToUserGroupDto(response);
                if (isUpdateGroup) // UPDATE GROUP DETAILS
                {
                    CommonUtility.TrackEvent("Update Group");
                    CreateOrUpdateGroupMember(responseViewModel, selectedGroupId, "fabs");
                    ResetVisibiltyFlags();
                    IsNoContactSvgVisible = true;
                    LoaderVisibility = false;
                    if (!isRemove)
                    {
                        AddedGroupMemberToast(newMemberAdded);
                    }
                    GAEventsUpadateGroup(groupCreateDuration);
                }
                else // CREATE NEW GROUP
                {
                    CloseOverlayViews(false);
                    CommonUtility.TrackEvent(Resources.CreateGroupLabel);
                    GlobalInstance.AllUsersGroupModelList?.Add(responseViewModel);

                    // The Add above went into the old list; OrderBy then builds a new list ordered
                    // by Title, and that new list replaces it.
                    GlobalInstance.AllUsersGroupModelList = GlobalInstance.AllUsersGroupModelList.OrderBy(x => x.Title).ToList();
                    ResetVisibiltyFlags();
                    IsNoContactSvgVisible = true;
                    // CreatedOrUpdatedGroupModel ends up holding the new group; the empty DTO
                    // assigned first is overwritten straight away.
                    GlobalInstance.CreatedOrUpdatedGroupModel = new UserGroupDto();
                    GlobalInstance.CreatedOrUpdatedGroupModel = responseViewModel;
                    LoaderVisibility = false;
                    IsNewGroupCreate = true;
                    await DialogService.ShowOkWithSuccessImgDialog(Resources.CreateGroupSuccessMsg, Resources.CreateGroupLabel);
                    _serviceUtility.TrackGAEvent(GAConstants.GA_CreateGroup, GAConstants.GA_CreateGroup);
                    _serviceUtility.TrackGATiming(GAConstants.GA_CreateGroup, GAConstants.GA_CreateGroup, groupCreateDuration);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_CreateGroup, GAConstants.GA_CreateGroup, ex);
                await DialogService.ShowOkDialog(Resources.GeneralErrorMsg, Resources.GeneralErrorMessage);
            }
            finally
            {
                LoaderVisibility = false;
            }
            return responseViewModel;
        }

        /// <summary>
        /// IsShowUserDetails true is tracked as adding members to a group and false as editing the
        /// group profile; the same flag went to CreateOrEditGroupDetails.
        /// </summary>
        private void GAEventsUpadateGroup(TimeSpan duration)
        {
            if (IsShowUserDetails)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_GroupsTab, GAConstants.GA_MembersToGroup);
                _serviceUtility.TrackGATiming(GAConstants.GA_GroupsTab, GAConstants.GA_MembersToGroup, duration);
            }
            else
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_GroupProfile, GAConstants.GA_EditGroup);
                _serviceUtility.TrackGATiming(GAConstants.GA_GroupProfile, GAConstants.GA_EditGroup, duration);
            }
        }

        /// <summary>
        /// Maps the service result to a UserGroupDto and fills the display fields. Counts include
        /// one extra: with two members NoOfMembers is 3 and NoOfParticipants is "3" followed by the
        /// plural label, while an empty member list gives "1" with the singular label. IsFavourite
        /// is true when the response has a fabId. The owner name and image meta come from the
        /// signed-in profile, and each member's picture is rebuilt from its ImageMeta.
        /// </summary>
        public UserGroupDto ConvertResponseToUserGroupDto(ServiceResult<UserGroupModel> response)
        {
            UserGroupDto responseViewModel = Mapper.Map<UserGroupDto>(response?.Data);
            responseViewModel.NoOfParticipants = ((responseViewModel?.Members?.Count + 1) ?? 1).ToString() + ((responseViewModel?.Members?.Count ?? 0) + 1 > 1 ? Resources.strParticipantstxt : Resources.strparticipant);
            responseViewModel.NoOfMembers = (responseViewModel.Members?.Count ?? 0) + 1;
            responseViewModel.OwnerName = GlobalInstance.UserProfile.FullName;
            responseViewModel.Name = response?.Data?.title;
            responseViewModel.ImageMeta = GlobalInstance.UserProfile.imageMeta;
            responseViewModel.IsFavourite = response?.Data?.fabId != null ? true : false;

            foreach (CallUserDto cu in responseViewModel.Members)
            {
                cu.ProfilePicture = ServiceUtility.GetProfilePictureFromImageMeta(cu.ImageMeta);
            }

            responseViewModel.UpdateProfilePicData();
            return responseViewModel;
        }
        /// <summary>
        /// Replaces the global entry whose Id equals selectedGroupId and broadcasts a
        /// ContactRefresh of the given type. The Id must already be in the list, as
        /// CreateUpdateGroupDetails checks before calling; otherwise FindIndex returns -1 and the
        /// indexer throws.
        /// </summary>
        public void CreateOrUpdateGroupMember(UserGroupDto responseModel, string selectedGroupId, string name)
        {
            CloseOverlayViews(false);
            GlobalInstance.AllUsersGroupModelList[GlobalInstance.AllUsersGroupModelList.FindIndex(x => x.Id.Equals(selectedGroupId))] = responseModel;
            Messenger.Default.Send(new ContactRefresh(name));
        }
        #endregion

        #region MyContact

        /// <summary>
        /// Builds the two side menus. UpdateMyContact and UpdateMyOrganisation switch on literal
        /// strings such as "Favourites" and "VcRooms", so each Constants value used for Name must
        /// equal its case text; otherwise selecting the entry only clears the search and shows the
        /// empty second tab.
        /// </summary>
        private void UpdateContactDetails()
        {
            MyContactCollectionList = new ObservableCollection<MyContactModel>();
            MyContactCollectionList.Add(new MyContactModel()
            {
                Name = Constants.Favourites,
                Label = Resources.strFavourites
            });

            MyContactCollectionList.Add(new MyContactModel()
            {
                Name = Constants.Groups,
                Label = Resources.strGroups
            });

            MyContactCollectionList.Add(new MyContactModel()
            {
                Name = Constants.AllContacts,
                Label = Resources.strAllContacts
            });

            MyOrganisationCollection = new ObservableCollection<MyContactModel>();
            MyOrganisationCollection.Add(new MyContactModel()
            {
                Name = Constants.People,
                Label = Resources.strPeople
            });

            MyOrganisationCollection.Add(new MyContactModel()
            {
                Name = Constants.VcRooms,
                Label = Resources.strVCRooms
            });
        }

        /// <summary>
        /// Clears the search, shows the second tab and opens the list for the chosen entry.
        /// ResetDisplayDetails first turns every toggle off, then setting one toggle true runs
        /// ExpandersReset. Groups passes true, so the channel list and the add-group button show
        /// instead of the directory view.
        /// </summary>
        private void UpdateMyContact()
        {
            ClearSearchOnOtherContactTypeSelection();
            IsContactSecondTabVisible = true;
            switch (SelectedMyContactModel.Name)
            {
                case "Favourites":
                    ResetDisplayDetails();
                    IsStarredToggleClicked = true;
                    IsFavouriteListEmpty = FavouriteContacts.Count == 0;
                    SubContactTabHeader = SelectedMyContactModel.Label;
                    break;

                case "Groups":
                    ResetDisplayDetails(true);
                    IsChannelToggleClicked = true;
                    IsGroupListEmpty = UserGroupsList.Count == 0;
                    SubContactTabHeader = SelectedMyContactModel.Label;
                    break;

                case "AllContacts":
                    ResetDisplayDetails();
                    IsFavouriteListEmpty = false;
                    IsPhoneContactToggleClicked = true;
                    SubContactTabHeader = SelectedMyContactModel.Label;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Same flow for the organisation menu: People opens the directory expander and VcRooms the
        /// VC room expander, both with the directory view and the empty-favourites flag set to
        /// false.
        /// </summary>
        private void UpdateMyOrganisation()
        {
            ClearSearchOnOtherContactTypeSelection();

            IsContactSecondTabVisible = true;
            switch (SelectedMyOrganisationModel.Name)
            {
                case "People":
                    ResetDisplayDetails();
                    IsFavouriteListEmpty = false;
                    IsDirectoryToggleClicked = true;
                    SubContactTabHeader = SelectedMyOrganisationModel.Label;
                    break;

                case "VcRooms":
                    ResetDisplayDetails();
                    IsFavouriteListEmpty = false;
                    IsVCRoomsToggleClicked = true;
                    SubContactTabHeader = SelectedMyOrganisationModel.Label;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the tab to a neutral state: either the directory or the channel view, no
        /// expander open, no search or empty-state flags, and recent-history paging back at offset
        /// 0 and limit 20. The toggle setters do not compare old and new values, so each false
        /// write runs its clearing branch and drops the selected user, VC room, phone contact,
        /// group item and favourite. Clearing GlobalSearchSelectedNode also runs SelectedItemMethod
        /// through its setter.
        /// </summary>
        private void ResetDisplayDetails(bool isGroup = false)
        {
            //reset types of display
            IsDirectoryVisible = !isGroup;
            IsChannelsVisible = isGroup;
            IsRecentHistoryVisible = false;

            //reset values based on toggle button
            IsStarredToggleClicked = false;
            IsVCRoomsToggleClicked = false;
            IsDirectoryToggleClicked = false;
            IsPhoneContactToggleClicked = false;
            IsChannelToggleClicked = false;

            //reset other search variables
            IsRecentCallDetailsEmpty = false;
            IsContactSearchResult = false;
            IsGroupsEmptyVisible = false;

            //recent history
            IsMoreRecentHistoryAvailable = true;
            _recentHistoryOffset = 0;
            _recentHistoryLimit = 20;
            _scrollRecentHistory?.ScrollToTop();

            GlobalSearchSelectedNode = null;

            if (IsDirectoryVisible)
            {
                IsChannelToggleClicked = false;
                IsAddGroupButtonVisible = false;
            }

            if (IsChannelsVisible)
            {
                IsAddGroupButtonVisible = true;
            }
        }
        #endregion

        #region RecentHistory
        /// <summary>
        /// Shows the recent call list in place of any contact list. ResetDisplayDetails has just
        /// turned every toggle off, so a toggle that is on after the await was switched on while
        /// history loaded; the visibility flags are then left alone so that list stays shown.
        /// Otherwise an empty result shows the empty state and a non-empty one shows the history.
        /// </summary>
        public async Task RecentHistoryMethod()
        {
            ResetDisplayDetails();
            ClearSearchOnOtherContactTypeSelection();
            SelectedMyContactModel = null;
            SelectedMyOrganisationModel = null;
            IsContactSecondTabVisible = false;
            // Emptied before loading so a failed or empty load leaves no old entries;
            // LoadRecentCallHistoryAsync replaces it only when calls come back.
            RecentCallDetailsList = new ObservableCollection<RecentCallDetailsModel>();
            await LoadRecentCallHistoryAsync();

            if (IsStarredToggleClicked || IsVCRoomsToggleClicked || IsDirectoryToggleClicked || IsPhoneContactToggleClicked || IsChannelToggleClicked)
            {
                return;
            }
            else if (RecentCallDetailsList == null || RecentCallDetailsList.Count == 0)
            {
                IsRecentCallDetailsEmpty = true;
                IsRecentHistoryVisible = false;
            }
            else
            {
                IsRecentHistoryVisible = true;
                IsRecentCallDetailsEmpty = false;
            }
        }

        /// <summary>
        /// Fetches the first page with the current offset and limit and replaces the list only when
        /// at least one call returns, then resets paging to 0 and 20. Errors are logged, and the
        /// catch swallows the exception, so the loader is hidden afterwards either way.
        /// </summary>
        private async Task LoadRecentCallHistoryAsync()
        {
            try
            {
                LoaderVisibility = true;
                IsDirectoryVisible = false;
                var response = await _contactsModel.GetRecentCallHistoryAsync(_recentHistoryOffset.ToString(), _recentHistoryLimit.ToString());
                if (response is not null && response.callHistory.Count > 0)
                {
                    RecentCallDetailsList = new ObservableCollection<RecentCallDetailsModel>();
                    RecentCallDetailsList.AddRange(_contactsModel.UpdateRecentCallDetailsModel(response));
                    _recentHistoryOffset = 0;
                    _recentHistoryLimit = 20;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(LoadRecentCallHistoryAsync));
            }

            LoaderVisibility = false;
        }

        #endregion

        #region GroupList
        /// <summary>
        /// Chooses SelectedGroupItem after a groups refresh: the group named by model.ID when it is
        /// new, otherwise the previous selection if its Id is still listed, otherwise null. Only
        /// while the current page is "Contacts" and the selection matches model.ID are
        /// DisplayGroupModel reloaded from the list and GroupsSelectedMethod run.
        /// </summary>
        private void RefreshGroupItemAndModel(ContactRefresh model, UserGroupDto prevSelectedGroupItem)
        {
            if (model.IsNewGroup)
            {
                SelectedGroupItem = UserGroupsList.FirstOrDefault(x => x.Id == model?.ID);
            }
            else if (UserGroupsList.FirstOrDefault(x => x.Id == prevSelectedGroupItem?.Id) is not null)
            {
                SelectedGroupItem = prevSelectedGroupItem;
                IsGroupsEmptyVisible = false;
            }
            else
            {
                SelectedGroupItem = null;
            }

            if (GlobalInstance.CurrentPage == "Contacts")
            {
                if (SelectedGroupItem is not null)
                {
                    if (!string.IsNullOrEmpty(model?.ID) && SelectedGroupItem.Id == model.ID)
                    {
                        DisplayGroupModel = UserGroupsList.FirstOrDefault(x => x.Id == model.ID);
                        GroupsSelectedMethod();
                    }
                }
            }
        }

        #endregion

        #region ScrollPages
        /// <summary>
        /// Turns downward scrolling into the percent still left to scroll. For example,
        /// VerticalOffset 450, ExtentHeight 1000 and ViewportHeight 500 give 100*450/500 = 90, so
        /// 10 percent remains and the next page loads. Events with VerticalChange 0 or less load
        /// nothing.
        /// </summary>
        public async Task RecentHistoryScrollCommandMethod(ScrollChangedEventArgs args)
        {
            try
            {
                _scrollRecentHistory = (ScrollViewer)args.OriginalSource;

                if (args.VerticalChange > 0)
                {
                    // Math.Min caps the scrolled share at 100, so the remaining percent computed
                    // next never goes below 0.
                    int percentVal = (int)Math.Min(100 * args.VerticalOffset / (args.ExtentHeight - args.ViewportHeight), 100);
                    percentVal = 100 - percentVal;
                    await LoadMoreRecentHistory(percentVal);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(RecentHistoryScrollCommandMethod));
            }
        }

        /// <summary>
        /// Loads the next history page once 10 percent or less remains, more pages are expected and
        /// the loader is not showing; the loader check keeps overlapping scroll events from
        /// starting a second request. The window grows by 20 each time: after the first page (0,
        /// 20) the calls use offset 21 with limit 40, then offset 41 with limit 60. New entries are
        /// appended; an empty or null page stops paging until ResetDisplayDetails.
        /// </summary>
        private async Task LoadMoreRecentHistory(int percent)
        {
            if (percent <= 10 && IsMoreRecentHistoryAvailable && !LoaderVisibility)
            {
                LoaderVisibility = true;
                _recentHistoryOffset = _recentHistoryLimit + 1;
                _recentHistoryLimit = _recentHistoryLimit + 20;
                var response = await _contactsModel.GetRecentCallHistoryAsync(_recentHistoryOffset.ToString(), _recentHistoryLimit.ToString());

                if (response is not null && response.callHistory.Count > 0)
                {
                    RecentCallDetailsList.AddRange(_contactsModel.UpdateRecentCallDetailsModel(response));
                }
                else
                {
                    //api does not return pagination
                    IsMoreRecentHistoryAvailable = false;
                }
                LoaderVisibility = false;
            }
        }

        #endregion

        #region Search

        /// <summary>
        /// Switches the tab into search-results mode for the current ContactSearchText. During a
        /// global-search load it does nothing. Empty text goes back to recent history instead,
        /// while null text is not treated as empty and still enters search mode.
        /// </summary>
        public void SearchResultMethod()
        {
            if (GlobalInstance.IsFromGlobalSearch) return;

            if (ContactSearchText?.Length == 0)
            {
                _ = RecentHistoryMethod();
                return;
            }

            ResetDisplayDetails();
            SelectedMyContactModel = null;
            SelectedMyOrganisationModel = null;
            IsContactSearchResult = true;
            IsContactSecondTabVisible = true;
            SubContactTabHeader = Resources.strSearchResults;
        }

        /// <summary>
        /// Chooses the toast for a group update. An empty list gives a plain update toast and one
        /// name shows that name with the single-member text. With more, the first name is followed
        /// by " +" and the count of the rest, so three names give the first name and " +2" with the
        /// multiple-member text.
        /// </summary>
        private void AddedGroupMemberToast(List<string> newMemberAdded)
        {
            if (newMemberAdded.Count == 0)
            {
                ToastDisplayModel model = new ToastDisplayModel
                {
                    Mesage = Resources.strGroupUpdateMesge,
                    Title = Resources.strGroupUpdateTitle
                };
                MessengerInstance.Send(model);
            }
            else
            {
                string name = newMemberAdded.Count == 1 ? newMemberAdded[0].ToString() : $"{newMemberAdded[0].ToString()} +{newMemberAdded.Count - 1}";
                string mesage = newMemberAdded.Count == 1 ? Resources.StrSingleMemberAddedToGrp : Resources.StrMultipleMemberAddedToGrp;

                ToastDisplayModel model = new ToastDisplayModel
                {
                    Name = name,
                    Mesage = mesage,
                    Title = Resources.StrAddedToGrpTitle
                };
                MessengerInstance.Send(model);
            }
        }

        /// <summary>
        /// Empties the search box while IsContactSearchRequired is false, then sets the flag to
        /// true, whatever it was before.
        /// </summary>
        private void ClearSearchOnOtherContactTypeSelection()
        {
            IsContactSearchRequired = false;
            ContactSearchText = string.Empty;
            IsContactSearchRequired = true;
        }
        #endregion
    }
}
