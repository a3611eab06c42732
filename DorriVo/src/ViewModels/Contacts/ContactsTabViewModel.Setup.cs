/*
 * Drives the contacts tab: the constructor stores the injected models, subscribes to their
 * list-update events and registers messenger handlers for user status and favourite changes, and
 * the rest of the code keeps the bound collections in step with shared lists on GlobalInstance.
 * Contact and directory updates are marshalled onto the UI dispatcher and append only the entries
 * not yet shown. Participant counting merges group owners, group members and selected users by
 * email, drops the current user and checks the result against GlobalInstance.MaxParticipants. Room
 * selection, room search and external contact search replace or refresh their collections and
 * toggle LoaderVisibility around the work.
 */
using AutoMapper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Conference;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Messages;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Constants = DorriVo.Constant.Constants;

namespace NORVITRO.ViewModels.Contacts
{
    public partial class ContactsTabViewModel : BaseListingViewModel
    {
        #region Fields

        private bool _isVCRoomTabVisible = true;
        private bool _isDirectoryTabVisible = true;
        private bool _isPhoneContactTabVisible = true;
        private bool _isNoContactSvgVisible = true;
        private bool _isGroupsEmptyVisible = true;
        /// <summary>
        /// The directory label starts as the localized resource text.
        /// </summary>
        private string _directoryText = DorriVo.Common.Properties.Resources.Directory;
        private string _mailAddress = string.Empty;
        private string _userSearchText = string.Empty;
        private bool _isMultipleButtonVisible = true;
        /// <summary>
        /// Created empty at construction, so the global search results collection starts as an
        /// empty list.
        /// </summary>
        private ObservableCollection<GlobalSearchDisplayDto> globalSearchNodeList = new ObservableCollection<GlobalSearchDisplayDto>();
        /// <summary>
        /// The IP type defaults to Constants.SIP and is exposed through SelectedIpType.
        /// </summary>
        private string selectedIpType = Constants.SIP;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Create a new instance of contacts.
        /// </summary>
        /// <param name="conferenceService">Injected conference Service</param>
        /// <param name="globalSearchModel">Injected global search model</param>
        /// <param name="externalContactsModel">Injected external contact models model</param>
        /// <param name="favouriteModel">Injected favorites model</param>
        /// <param name="vCModel">Injected vc model</param>
        /// <param name="contactsModel">Injected contacts model</param>
        /// <param name="socketService">Injected socket service</param>
        /// <param name="dialogService">Injected dialog service</param>
        /// <param name="directCallingModel">Injected direct call model</param>
        /// <param name="serviceUtility">Injected service utility</param>
        /// <param name="joinMeetingModel">Injected join meeting model</param>
        [PreferredConstructor]
        public ContactsTabViewModel(IConferenceService conferenceService, IGlobalSearchModel globalSearchModel, IFavouriteModel favouriteModel, IExternalContactsModel externalContactsModel, IVCModel vCModel, IContactsModel contactsModel, IDialogService dialogService, ISocketService socketService, IDirectCallingModel directCallingModel, IServiceUtility serviceUtility, IJoinMeetingModel joinMeetingModel) : base(dialogService, socketService)
        {
            _vCModel = vCModel;
            _contactsModel = contactsModel;
            _favouriteModel = favouriteModel;
            _serviceUtility = serviceUtility;
            _joinMeetingModel = joinMeetingModel;
            _directCallingModel = directCallingModel;
            _conferenceService = conferenceService;
            _globalSearchModel = globalSearchModel;
            _externalContactsModel = externalContactsModel;
            // These subscriptions route later list updates from the models to the handlers below;
            // the contacts and directory handlers dispatch to the UI thread themselves.
            _vCModel.VcsListUpdateEvent += OnLoadVcsCompleted;
            _contactsModel.ContactsListUpdateEvent += OnLoadContactsCompleted;
            _contactsModel.DirectoryListUpdateEvent += OnLoadDirectoryCompleted;
            IsVCRoomTextVisible = true;
            IsVCRoomCreateSelectionVisible = false;
            // Each status message updates online state in the directory list, in group members and
            // in starred participants, in that order.
            MessengerInstance.Register<ResponseUserStatusDetail>(this, OnlineMessageReceived);
            // Stays null when no user profile is loaded yet, because of the null-conditional
            // access.
            DisplayName = GlobalInstance.UserProfile?.FullName;
            // The worker accepts cancellation requests, and its DoWork handler is attached after
            // the favourite message registration.
            _moreLoader = new BackgroundWorker() { WorkerSupportsCancellation = true };
            // The async lambda runs as a void delegate, so the messenger returns before
            // OnAddOrRemoveFavouriteContact completes.
            MessengerInstance.Register<AddRemoveFaviouriteContactMessage>(this, async o => { await OnAddOrRemoveFavouriteContact(o); });
            _moreLoader.DoWork += Loader_DoWorkAsync;
        }

        /// <summary>
        ///     BackToHome Commands
        /// </summary>
        public ICommand BackToHomeCommand
        {
            get
            {
                // A new RelayCommand is created on every read of the property.
                return new RelayCommand(() =>
                {
                    BackToHome();
                });
            }
        }

        /// <summary>
        ///    Remove user from selected user list while clicking on the close button
        /// </summary>
        public ICommand RemoveSelectedUsersCommand
        {
            get
            {
                // The SelectedParticipantDto bound as the command parameter is passed straight to
                // RemoveSelectedUsersExecution.
                return new RelayCommand<SelectedParticipantDto>(RemoveSelectedUsersExecution);
            }
        }

        /// <summary>
        /// Load More Contacts
        /// </summary>
        public RelayCommand<ScrollChangedEventArgs> LoadPeopleScrollCommand
        {
            // The async lambda becomes an async void delegate, so the command returns before
            // LoadPeopleScrollMethod finishes with the scroll arguments.
            get => new RelayCommand<ScrollChangedEventArgs>(async (args) =>
            {
                await LoadPeopleScrollMethod(args);
            });
        }

        /// <summary>
        ///  Load More VC's
        /// </summary>
        public RelayCommand<ScrollChangedEventArgs> LoadVcScrollCommand
        {
            get => new RelayCommand<ScrollChangedEventArgs>(async (args) =>
            {
                await LoadVcScrollMethod(args);
            });
        }

        /// <summary>
        ///  Starts a audio call
        /// </summary>
        public ICommand RecentHistoyAudioCallCommand
        {
            get => new RelayCommand(async () =>
            {
                // false selects an audio call; the video command passes true.
                await CallFromRecents(false);
            });
        }

        /// <summary>
        ///  Starts a video call
        /// </summary>
        public ICommand RecentHistoyVideoCallCommand
        {
            get => new RelayCommand(async () =>
            {
                await CallFromRecents(true);
            });
        }

        /// <summary>
        ///  Creates a new chat
        /// </summary>
        public ICommand RecentHistoyCreateChatCommand
        {
            get => new RelayCommand(async () =>
            {
                await RecentHistoyCreateChatMethodAsync();
            });
        }

        #endregion Methods

        #region Properties
        public bool IsPeopleSearchCloseVisible
        {
            get { return isPeopleSearchCloseVisible; }
            set
            {
                isPeopleSearchCloseVisible = value;
                RaisePropertyChanged(nameof(IsPeopleSearchCloseVisible));
            }
        }

        public bool IsFromConference
        {
            get { return isFromConference; }
            set
            {
                isFromConference = value;
                RaisePropertyChanged(nameof(IsFromConference));
            }
        }

        public string DisplayName
        {
            get => displayName;
            set
            {
                displayName = value;
                RaisePropertyChanged(nameof(DisplayName));
            }
        }

        public string ParticipantCountText
        {
            get { return participantCountText; }
            set { participantCountText = value; RaisePropertyChanged(nameof(ParticipantCountText)); }
        }

        public bool VCGridVisibility
        {
            get { return vcGridVisibility; }
            set { vcGridVisibility = value; RaisePropertyChanged(nameof(VCGridVisibility)); }
        }

        public bool DialOutGridVisibility
        {
            get { return dialOutGridVisibility; }
            set { dialOutGridVisibility = value; RaisePropertyChanged(nameof(DialOutGridVisibility)); }
        }
        public bool VcRoomTypeVisibility
        {
            get { return vcRoomTypeVisibility; }
            set { vcRoomTypeVisibility = value; RaisePropertyChanged(nameof(VcRoomTypeVisibility)); }
        }
        public string SelectedIpType
        {
            get { return selectedIpType; }
            set { selectedIpType = value; RaisePropertyChanged(nameof(SelectedIpType)); }
        }
        public string ManulIpAddress
        {
            get { return manulIpAddress; }
            set { manulIpAddress = value; RaisePropertyChanged(nameof(ManulIpAddress)); IsChanged = !string.IsNullOrEmpty(ManulIpAddress); }
        }
        public bool IsChanged
        {
            get { return isChanged; }
            set { isChanged = value; RaisePropertyChanged(nameof(IsChanged)); }
        }
        /// <summary>
        /// Auto-property without change notification, so bindings do not see later changes.
        /// </summary>
        public bool IsContactSearchRequired { get; set; } = true;

        #endregion Properties

        #region Methods

        /// <summary>
        ///     Gets the selected user count.
        /// </summary>
        /// <param name="selectedUsers">The selected users.</param>
        /// <returns>
        ///     <int></int>
        /// </returns>
        private int GetSelectedUserCount(List<UserNodeDto> selectedUsers,
            List<UserGroupDto> selectedGroups)
        {
            // Reset on every call, so a previous count is cleared even when the method returns 0.
            TotalParticipantsCount = new List<string>();
            var totalMembers = new List<string>();
            // The early exit reads the global selection lists, not the parameters, and only fires
            // when both are non-null and empty; if either is null the comparison is false and
            // counting continues.
            if ((GlobalInstance.UserNodeListSelected?.Count == 0 && GlobalInstance.GroupsListSelected?.Count == 0))
                return 0;
            // Group owners and members are collected first, with the current user's email
            // excluded.
            totalMembers = AddToMembersFromSelectedGroup(selectedGroups, totalMembers);
            // With selectedUsers null the method falls through to return 0 even when groups added
            // members.
            if (selectedUsers != null)
            {
                foreach (var selectedUser in selectedUsers)
                    if (!IsMatchedWithCurrentUserEmail(selectedUser.Email)) totalMembers.Add(selectedUser.Email);
                // Distinct uses default string equality. Example: owner o@x, members o@x and m@x,
                // selected users m@x and the current user: the list is [o, o, m, m], which has 2
                // distinct entries, and with MaxParticipants 1 the dialog is shown and 0 is
                // returned.
                if (totalMembers.Distinct().Count() > GlobalInstance.MaxParticipants)
                {
                    DialogService.ShowOkDialog(string.Format(Resources.HostUserMessage, GlobalInstance.MaxParticipants),
                        Resources.GeneralErrorMessage, true);
                    return 0;
                }

                // Only the distinct emails are stored, so the returned count never includes
                // duplicates.
                TotalParticipantsCount.AddRange(totalMembers.Distinct());
                return TotalParticipantsCount.Count;
            }

            return 0;
        }

        private void OnlineMessageReceived(ResponseUserStatusDetail usersList)
        {
            // Updates IsOnline and Status on matching entries of the directory list, then on group
            // members and starred participants.
            OnlineMessageReceived(usersList, UserNodeList);
            GroupMembersOnlineMessageReceived(usersList);
            StarredParticipantsStatus(usersList);
        }

        private void BackToHome()
        {
            // A forced-logout login request with an empty password and no refresh is built here.
            LoginDto loginDetail = new LoginDto
            {
                UserName = GlobalInstance.UserProfile?.FullName,
                Password = "",
                ForceLogout = true,
                LoginFlow = false,
                RefreshRequired = false
            };
            // The request is converted by ServiceUtility and broadcast through the messenger; this
            // method does nothing more after sending it.
            var loginDTO = ServiceUtility.CreateLoginDTOModel(loginDetail);
            MessengerInstance.Send(loginDTO);
        }

        private void OnLoadContactsCompleted()
        {
            // BeginInvoke queues the update on the UI thread without waiting, because the bound
            // collection must change on the dispatcher thread. When App.Current is null nothing is
            // queued.
            App.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    PhoneContactsNodeList = PhoneContactsNodeList ?? new ObservableCollection<UserNodeDto>();
                    GlobalInstance.AllPhoneContactList = GlobalInstance.AllPhoneContactList ?? new ObservableCollection<UserNodeDto>();

                    // Skip treats the bound list as a prefix of the global list and only looks at
                    // newer entries. For example, with 50 global and 20 shown contacts, items 21
                    // to 50 are checked, and the Id test keeps duplicates out.
                    foreach (var contact in GlobalInstance.AllPhoneContactList.Skip(PhoneContactsNodeList.Count))
                    {
                        if (!PhoneContactsNodeList.Any(x => x.Id == contact.Id))
                        {
                            PhoneContactsNodeList.Add(contact);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, nameof(OnLoadContactsCompleted), ex);
                }
            }));
        }

        private void OnLoadDirectoryCompleted()
        {
            // Runs on the UI thread like the contacts handler, and also clears the paging flag.
            App.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    LoaderVisibility = true;
                    UserNodeList = UserNodeList ?? new ObservableCollection<UserNodeDto>();
                    GlobalInstance.AllUserNodeList = GlobalInstance.AllUserNodeList ?? new ObservableCollection<UserNodeDto>();

                    // Like the contacts case, entries past the current count are appended unless
                    // their Id is already shown.
                    foreach (var user in GlobalInstance.AllUserNodeList.Skip(UserNodeList.Count))
                    {
                        if (!UserNodeList.Any(x => x.Id == user.Id))
                        {
                            UserNodeList.Add(user);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, nameof(OnLoadDirectoryCompleted), ex);
                }
                finally
                {
                    // Cleared in finally so a failed append still allows the next load to start.
                    _isLoadInProgress = false;
                    LoaderVisibility = false;
                }
            }));
        }

        /// <summary>
        /// Returns true only when not removing and the selected user's Id is in both SelectedUsers
        /// and GlobalInstance.UserNodeListSelected; the remove case always returns false.
        /// </summary>
        private bool InvitedUserExistsCheck(bool remove)
        {
            if (!remove)
            {
                if (SelectedUsers?.Any(x => x.Id == SelectedUserNodeModel.UserId) == true)
                    return GlobalInstance.UserNodeListSelected?.Any(x => x.Id == SelectedUserNodeModel.UserId) == true;
            }

            return false;
        }

        private bool IsMatchedWithCurrentUserEmail(string data)
        {
            // The comparison ignores case and gives false when the profile email is null.
            // UserProfile itself is dereferenced directly, so it must be set.
            return GlobalInstance.UserProfile.email?.Equals(data, StringComparison.OrdinalIgnoreCase) ?? false;
        }

        /// <summary>
        ///     Adds to members from selected group.
        /// </summary>
        /// <param name="selectedGroups">The selected groups.</param>
        /// <param name="totalMembers">Selected users from conference</param>
        /// <returns>
        ///     <List<string></string></returns>
        private List<string> AddToMembersFromSelectedGroup(List<UserGroupDto> selectedGroups, List<string> totalMembers)
        {
            // Mutates and returns the same list it receives; null groups leave it unchanged.
            if (selectedGroups != null)
            {
                // SelectMany flattens every group's Members into one list, so a user in two groups
                // is added twice and removed later by Distinct.
                var members = selectedGroups.Select(x => x.Members).SelectMany(x => x).ToList();
                var owners = selectedGroups.Select(x => x.OwnerEmailId).ToList();
                foreach (var user in owners)
                    if (!IsMatchedWithCurrentUserEmail(user))
                        totalMembers.Add(user);
                foreach (var user in members)
                    if (!IsMatchedWithCurrentUserEmail(user.Email))
                        totalMembers.Add(user.Email);
            }

            return totalMembers;
        }

        #endregion

        #region UI Properties

        #region External Contacts

        /// <summary>
        /// Gets or sets the external contacts.
        /// </summary>
        /// <value>
        /// The external contacts.
        /// </value>
        public ObservableCollection<UserNodeDto> ExternalContacts
        {
            get => _externalContacts;
            set
            {
                _externalContacts = value;
                RaisePropertyChanged(nameof(ExternalContacts));
            }
        }

        /// <summary>
        /// Gets or sets the external contacts requests.
        /// </summary>
        /// <value>
        /// The external contacts requests.
        /// </value>
        public ObservableCollection<UserNodeDto> ExternalContactsRequests
        {
            // Backed by GlobalInstance, so the value is shared across the app, while the change
            // notification is raised only by this view model.
            get => GlobalInstance.ExternalContactsRequests;
            set
            {
                GlobalInstance.ExternalContactsRequests = value;
                RaisePropertyChanged(nameof(ExternalContactsRequests));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a contact search result is shown.
        /// </summary>
        /// <value><c>true</c> if a contact search result is shown; otherwise, <c>false</c>.</value>
        public bool IsContactSearchResult
        {
            get => _isContactSearchResult;
            set
            {
                _isContactSearchResult = value;
                RaisePropertyChanged(nameof(IsContactSearchResult));
            }
        }
        #endregion

        #region VC's Tab Properties

        /// <summary>
        /// Loads the external contacts asynchronous.
        /// </summary>
        /// <param name="isLoaderRequired">if set to <c>true</c> [is loader required].</param>
        /// <returns></returns>
        protected async Task SearchExternalContactsMethod(bool loader = true, bool isLoaderRequired = true)
        {
            try
            {
                var externalContactList = default(ExternalContactsResponse);
                try
                {
                    LoaderVisibility = isLoaderRequired;
                    // Returning here still runs the outer finally, so the loader is hidden when
                    // isLoaderRequired is true.
                    if (IsForceLogOut()) return;

                    // The list is emptied before the request, so the view shows no contacts while
                    // waiting.
                    ExternalContacts = new ObservableCollection<UserNodeDto>();

                    var result = await _externalContactsModel.ExternalContacts(null, 0);

                    if (result.Data != null)
                    {
                        externalContactList = result.Data;
                        // Invoke runs synchronously on the dispatcher, so ExternalContacts is
                        // filled before the more-options update below.
                        Application.Current?.Dispatcher.Invoke(() =>
                        {
                            ConvertToExternalViewModel(externalContactList);
                        });
                    }

                    // Runs even when the response has no data, passing the empty collection.
                    UpdateContactsMoreOptions(ExternalContacts);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_ExtrernalContact, GAConstants.GA_LoadExtrernalContact, ex);
                }
            }
            finally
            {
                if (isLoaderRequired)
                    LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Selects the search item.
        /// </summary>
        /// <param name="userNodeViewModel">The user node view model.</param>
        public void SelectExternalSearchItem(UserNodeDto userNodeViewModel)
        {
            if (userNodeViewModel != null)
            {
                // The request status is cleared and the list is replaced by this single contact,
                // which is then marked selected.
                userNodeViewModel.RequestStatus = string.Empty;
                ExternalContacts = new ObservableCollection<UserNodeDto>() { userNodeViewModel };
                ExternalContacts.FirstOrDefault(x => x.Id == userNodeViewModel.Id).IsSelected = true;
            }
        }
        private void ConvertToExternalViewModel(ExternalContactsResponse externalContacts)
        {
            // An existing collection is kept, so contacts are converted into the list set by the
            // caller.
            ExternalContacts = ExternalContacts ?? new ObservableCollection<UserNodeDto>();
            _externalContactsStatusList = new ObservableCollection<UserNodeDto>();
            ConvertContactsToExternalViewModel(externalContacts);
            // Requests are reset to an empty collection after each conversion.
            ExternalContactsRequests = new ObservableCollection<UserNodeDto>();
        }

        public void OnlineMessageReceived(ResponseUserStatusDetail usersList, ObservableCollection<UserNodeDto> userNodeViewModel)
        {
            // Nothing happens when the list, the message or its data is null.
            if (userNodeViewModel is null || usersList is null || usersList.data is null) return;
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    foreach (var user in usersList.data)
                    {
                        // Users are matched by Id against userId; status entries with no shown
                        // user are ignored. For example, a status for user 7 updates only the
                        // entry with Id 7.
                        var item = userNodeViewModel.FirstOrDefault(x => x.Id == user.userId);
                        if (item != null)
                        {
                            item.IsOnline = user.isonline;
                            item.Status = user.status;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home,
                        nameof(OnlineMessageReceived), ex);
                }
            });
        }

        #endregion

        #region VC's Tab Properties

        /// <summary>
        /// Gets or sets the vc empty Message.
        /// </summary>
        /// <value>
        /// The vc empty Message.
        /// </value>
        public string VCEmptyMessage
        {
            get => _vcEmptyMessage;
            set
            {
                _vcEmptyMessage = value;
                RaisePropertyChanged(nameof(VCEmptyMessage));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this [is vc clear search button visible].
        /// </summary>
        /// <value><c>true</c> if this [is vc clear search button visible]; otherwise, <c>false</c>.</value>
        public bool IsVCClearSearchBtnVisible
        {
            get => _isVCClearSearchBtnVisible;
            set
            {
                _isVCClearSearchBtnVisible = value;
                RaisePropertyChanged(nameof(IsVCClearSearchBtnVisible));
            }
        }

        /// <summary>
        /// Gets or sets the vc room nodes list.
        /// </summary>
        /// <value>
        /// The vc room nodes list.
        /// </value>
        public ObservableCollection<VcRoomNodesDto> VCRoomNodesList
        {
            get => _vcRoomNodesList;
            set
            {
                _vcRoomNodesList = value;
                RaisePropertyChanged(nameof(VCRoomNodesList));
            }
        }

        /// <summary>
        /// Gets or sets the selected vc room node
        /// </summary>
        /// <value>The selected vc room node.</value>
        public VcRoomNodesDto SelectedVCRoomNode
        {
            get => _selectedVCRoomNode;
            set
            {
                _selectedVCRoomNode = value;
                // Choosing a room clears the selected user, phone and external contact, because
                // only one of them can be selected at a time. Setting null hides the room tab.
                _selectedUserNodeModel = null;
                _selectedPhoneContact = null;
                _selectedExternalContact = null;
                ResetVisibiltyFlags();
                IsVCRoomTabVisible = _selectedVCRoomNode != null;
                // The favourite flag is recomputed on every selection by matching the room Id
                // against the favourite VC list's _id values, but only when that list exists.
                if (_selectedVCRoomNode != null && GlobalInstance.AllFavouriteList != null && GlobalInstance.AllFavouriteList.vcs != null)
                    _selectedVCRoomNode.IsFavourite = GlobalInstance.AllFavouriteList.vcs.Any(x => x._id == _selectedVCRoomNode.Id);
                // Called even when the selection is null.
                UpdateVCMoreOptions(SelectedVCRoomNode);
                // The other selection fields are cleared through their backing fields, so only
                // this property raises a change notification here.
                RaisePropertyChanged(nameof(SelectedVCRoomNode));
            }
        }

        /// <summary>
        /// Gets the clear vc search command.
        /// </summary>
        /// <value>
        /// The clear vc search command.
        /// </value>
        public ICommand ClearVCSearchCommand => new RelayCommand(() =>
        {
            ClearVCSearchMethod();
        });

        /// <summary>
        /// Clears the vc search text.
        /// </summary>
        public void ClearVCSearchMethod()
        {
            IsVCClearSearchBtnVisible = false;
            // The list is rebuilt from the global VC list ordered by Name; when that list is null
            // or empty, the current list is kept.
            if (GlobalInstance.AllVCsList?.Count > 0)
                VCRoomNodesList = new ObservableCollection<VcRoomNodesDto>(GlobalInstance.AllVCsList.OrderBy(x => x.Name).ToList().Clone());
        }

        /// <summary>
        /// Loads the VC rooms asynchronous.
        /// </summary>
        /// <param name="isLoaderRequired">if set to <c>true</c> [is loader required].</param>
        /// <returns></returns>
        protected void SearchVCRoomsMethod(bool isLoaderRequired = true)
        {
            try
            {
                // The whole search is skipped while a global search result is being shown.
                if (!GlobalInstance.IsFromGlobalSearch)
                {
                    LoaderVisibility = isLoaderRequired;
                    ContactsSvgVisibility = false;
                    VCEmptyMessage = string.Empty;
                    // Returning here still runs finally, which hides the loader.
                    if (GlobalInstance.ForceLogOut || string.IsNullOrEmpty(DorriVoConstant.Accesstoken)) return;
                    // An existing list only has its selection refreshed; a null or empty list is
                    // rebuilt and its empty-state message set.
                    if (VCRoomNodesList?.Any() == true)
                        UpdateVCRoomNodesListIsSelected();
                    else
                    {
                        SetVCRoomNodesList();
                        SetVCEmptyMessage();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, nameof(SearchVCRoomsMethod), ex);
            }
            finally
            {
                if (isLoaderRequired)
                    LoaderVisibility = false;
            }
        }

        public void SelectGlobalSearchItem(VcRoomNodesDto globalSearchResult)
        {
            // The list is always replaced, so a null argument leaves it empty.
            VCRoomNodesList = new ObservableCollection<VcRoomNodesDto>();

            if (globalSearchResult != null)
            {
                VCRoomNodesList.Add(globalSearchResult);
                // The new room is the only entry, so both lookups find it and mark it as selected
                // and row-selected.
                VCRoomNodesList.FirstOrDefault(x => x.Id == globalSearchResult.Id).IsSelected = true;
                VCRoomNodesList.FirstOrDefault(x => x.Id == globalSearchResult.Id).IsRowSelected = true;
            }
        }

        #endregion VC's Tab Properties

        #endregion UI Properties
        private void VCSelectedMethod(bool remove = false)
        {
            try
            {
                // Nothing is changed when the role-based validation rejects the call.
                if (!RoleBasedCallValidation(remove))
                    return;
                if (SelectedVCRoomNode != null)
                {
                    // Both selection lists are created when missing, before UpdateSelectedUsers
                    // uses them.
                    GlobalInstance.VCListSelected = GlobalInstance.VCListSelected ?? new List<VcRoomNodesDto>();
                    SelectedUsers = SelectedUsers ?? new ObservableCollection<SelectedParticipantDto>();
                    UpdateSelectedUsers();
                }
                // The count text is refreshed even when no room is selected.
                UpdateParticipantCountText();
                if (!string.IsNullOrEmpty(VCSearchText))
                {
                    // Setting the list to null makes the next SearchVCRoomsMethod take its rebuild
                    // branch instead of only refreshing selection.
                    VCRoomNodesList = null;
                    VCSearchText = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, GAConstants.GA_InvitedParticipant, ex);
            }
        }
    }
}
