/*
 * Drives the contacts tab of a WPF view: it holds the current selection, which may be a directory
 * user, phone contact, external contact, virtual room, group or favourite, and exposes commands
 * that act on it. A call clears the shared GlobalInstance selection lists and fills them from
 * whichever tab flag is visible and selection is set. It then hands control to the direct-calling
 * model's StartConferenceMethod. Adding or removing a favourite picks the target from whichever
 * selection is non-null, sets its IsFavourite flag, calls the favourite model and reports success
 * with toasts, analytics and a refresh message. Dial-out builds a one-entry room list from a
 * manually typed IP address.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Ui.Contacts;
using DorriVo.Entities.Ui.Login;
using DorriVo.Entities.Messages;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using System.Windows.Controls.Primitives;
using DorriVo.Entities;
using DorriVo.Entities.Meetings;
using NORVITRO.Services.Models;
using DorriVo.Entities.Ui;
using System.Windows;
using System.Windows.Threading;

namespace NORVITRO.ViewModels.Contacts
{
    public partial class ContactsTabViewModel : BaseListingViewModel
    {
        #region Instance Variables

        /// <summary>
        /// Backing field for SelectedFavouriteModel; its setter does more than store the value.
        /// </summary>
        private FavouriteDto _selectedFavouriteModel;
        /// <summary>
        /// Per-user status list for starred contacts, kept apart from the favourite DTOs
        /// themselves.
        /// </summary>
        private List<UserNodeDto> _starredContactsStatusList;

        /// <summary>
        /// Favourites list that the remove paths search by _Id to find the entry to delete.
        /// </summary>
        private ObservableCollection<FavouriteDto> _favouriteContacts;

        /// <summary>
        /// Has the reference of usergroupmodel.
        /// </summary>
        private ObservableCollection<UserGroupDto> _userGroupsList;

        /// <summary>
        /// To hold count of channels
        /// </summary>
        private int _channelCount;

        /// <summary>
        /// Handles the selected group model.
        /// </summary>
        private UserGroupDto _selectedGroupModel;

        /// <summary>
        /// Selected group model.
        /// </summary>
        private UserGroupDto _displayGroupModel;

        /// <summary>
        /// Defines favourite model.
        /// </summary>
        protected IFavouriteModel _favouriteModel;

        protected IConferenceService _conferenceService;

        /// <summary>
        /// Defines VC Model.
        /// </summary>
        protected IVCModel _vCModel;

        /// <summary>
        /// Defines Join meeting Model.
        /// </summary>
        protected IJoinMeetingModel _joinMeetingModel;

        /// <summary>
        /// Defines direct calling model.
        /// </summary>
        protected IDirectCallingModel _directCallingModel;

        /// <summary>
        /// Defines contacts model.
        /// </summary>
        protected IContactsModel _contactsModel;

        /// <summary>
        /// Defines Global search model.
        /// </summary>
        protected IGlobalSearchModel _globalSearchModel;

        /// <summary>
        /// Defines the service utility.
        /// </summary>
        protected IServiceUtility _serviceUtility;

        /// <summary>
        /// Defines external contacts model.
        /// </summary>
        protected IExternalContactsModel _externalContactsModel;

        /// <summary>
        /// Protected so derived or partial code can guard against overlapping loads.
        /// </summary>
        protected bool _isLoadInProgress;

        /// <summary>
        /// Channel Admin
        /// </summary>
        private bool _channelAdmin;

        /// <summary>
        /// Channel Member
        /// </summary>
        private bool _channelMember;

        /// <summary>
        /// Group item kept separately from _selectedGroupModel and _displayGroupModel.
        /// </summary>
        private UserGroupDto _selectedGroupItem;

        /// <summary>
        /// Handles the directory scroll view control.
        /// </summary>
        private ScrollViewer _scrollLoadPeople;

        /// <summary>
        /// Handles the virtual room scroll view control.
        /// </summary>
        private ScrollViewer _scrollLoadVc;

        /// <summary>
        /// Handles the people page count.
        /// </summary>
        private int _peoplePageCount;

        /// <summary>
        /// Handles the virtual room page count.
        /// </summary>
        private int _vcPageCount;
        /// <summary>
        /// True when the tab is opened to invite people into a meeting rather than to browse
        /// contacts.
        /// </summary>
        private bool _inviteFromMeeting;
        private bool _isFavouriteTabVisible;
        private bool _isGroupsTabVisible;
        private bool _isExternalTabVisible;
        private bool _isChatDisable;
        private bool _isStartConferenceButtonVisible;
        private bool _isAddUsersVisible;
        /// <summary>
        /// Participants picked for a conference started from this tab.
        /// </summary>
        private ObservableCollection<SelectedParticipantDto> _selectedUsers;
        private bool _contactsSvgVisibility;
        private ObservableCollection<UserNodeDto> _usersList;
        private bool _isAutoFillPanelOpen;
        private bool _isVCRoomTextVisible;
        private bool _isVCRoomCreateSelectionVisible;
        private bool _isChannelsVisible;
        private bool _isRecentIndividualItemVisible;
        private bool _isDirectoryVisible;
        private int _inviteTabSelectedIndex;
        /// <summary>
        /// Background worker for loading further pages, used together with the page counters above.
        /// </summary>
        private BackgroundWorker _moreLoader;
        private List<string> _totalParticipantsCount;
        private ObservableCollection<UserNodeDto> _phoneContactsNodeList;
        private UserNodeDto _selectedUserNodeModel;
        private UserNodeDto _selectedPhoneContact;
        private UserNodeDto _selectedExternalContact;
        private bool _isValidMailAddress;
        private bool _isExternalDetailsVisible;
        private string _vcSearchText;
        private bool _isShowUserDetails;
        private bool _isAddButtonVisible;
        /// <summary>
        /// Handles the visibility of search filter.
        /// </summary>
        private bool _searchListVisibility;
        private string _contactSearchText;
        private bool _isRecentHistoryVisible;
        private ObservableCollection<RecentCallDetailsModel> _recentCallDetailsList;
        private RecentCallDetailsModel _selectedRecentCallHistory;
        private bool _isRecentCallDetailsEmpty;
        private bool _isGroupListEmpty;
        private bool _isFavouriteListEmpty;
        /// <summary>
        /// Shows the clear button of the people search box.
        /// </summary>
        private bool isPeopleSearchCloseVisible = false;
        private bool isFromConference = false;
        private string displayName;
        private string participantCountText;
        private bool vcGridVisibility;
        private bool dialOutGridVisibility;
        private bool vcRoomTypeVisibility;
        /// <summary>
        /// Raw text typed for dial-out; InviteVC trims and validates it before use.
        /// </summary>
        private string manulIpAddress;
        /// <summary>
        /// Starts false.
        /// </summary>
        private bool isChanged = false;

        /// <summary>
        /// Set from outside to ask that the favourites and groups tab view be refreshed.
        /// </summary>
        public bool IsRefreshFavouriteGroupTabView { get; set; }

        private ObservableCollection<UserNodeDto> _externalContacts;

        /// <summary>
        /// Status entries for external contacts, kept apart from the contacts themselves.
        /// </summary>
        private ObservableCollection<UserNodeDto> _externalContactsStatusList;

        private bool _isContactSearchResult;

        private string _vcEmptyMessage;

        private bool _isVCClearSearchBtnVisible;

        /// <summary>
        /// Virtual room nodes shown in the rooms list; SelectedVCRoomNode is one of them.
        /// </summary>
        private ObservableCollection<VcRoomNodesDto> _vcRoomNodesList;

        private VcRoomNodesDto _selectedVCRoomNode;

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the selected favorite contact node model
        /// </summary>
        /// <value>
        /// The selected favourite model.
        /// </value>
        public FavouriteDto SelectedFavouriteModel
        {
            // Plain getter; all side effects live in the setter.
            get { return _selectedFavouriteModel; }
            set
            {
                // The field is stored first so GetSelectedResource and the steps below see the new
                // value.
                _selectedFavouriteModel = value;

                // Runs even when the value is null, as it is when ResetAllSelectedModels clears
                // the selection.
                GetSelectedResource();
                RaisePropertyChanged(() => SelectedFavouriteModel);

                // Selecting a favourite always moves the highlight from the recent grid to the
                // starred grid, including when the selection is cleared.
                IsRecentGridSelected = false;
                IsStarredGridSelected = true;
                // Only single-call favourites carry a status for one person; SelectedUserNodeModel
                // is used without a null check, so it must already be set when SingleCall is true.
                if ((SelectedFavouriteModel != null && SelectedFavouriteModel.SingleCall))
                {
                    SelectedUserNodeModel.Status = SelectedFavouriteModel.Status;
                }
                // Tab visibility is recalculated after the selection changes, and the personal
                // info panel is then closed.
                UpdateVisibiltyFlags();
                IsPersonalInfoVisible = false;
            }
        }

        /// <summary>
        /// Gets or sets the favourite contacts.
        /// </summary>
        /// <value>
        /// The favourite contacts.
        /// </value>
        public ObservableCollection<FavouriteDto> FavouriteContacts
        {
            // Replacing the whole collection raises a change notification; edits inside the
            // collection rely on ObservableCollection's own events.
            get { return _favouriteContacts; }
            set { _favouriteContacts = value; RaisePropertyChanged(() => FavouriteContacts); }
        }

        #endregion

        #region ICommand

        /// <summary>
        /// Makes a direct call with video without meeting id.
        /// </summary>
        public ICommand CallWithVideoCommand
        {
            // A new RelayCommand is built on every read of the property. The async lambda runs as
            // fire-and-forget, so DirectCallingMethod catches its own exceptions.
            get
            {
                // Passing false means video on, because the flag means audio only.
                return new RelayCommand(async () =>
                {
                    await DirectCallingMethod(false);
                });
            }
        }

        /// <summary>
        /// Makes a direct call with out video without meeting id.
        /// </summary>
        public ICommand CallWithOutVideoCommand
        {
            get
            {
                // Passing true starts an audio-only call.
                return new RelayCommand(async () =>
                {
                    await DirectCallingMethod(true);
                });
            }
        }

        /// <summary>
        /// Starts the conference via the virtual room dial-out process.
        /// </summary>
        public ICommand DialOutVCRoomCommand
        {
            // Only changes view state; no call starts until InviteRoomCommand runs.
            get { return new RelayCommand(() => DialOutVCRoomExecution()); }
        }

        public ICommand InviteRoomCommand
        {
            // Starts a call to the manually typed IP address.
            get { return new RelayCommand(async () => await InviteVC()); }
        }


        /// <summary>
        /// Gets the selected Ip Type as SIP.
        /// </summary>
        public ICommand SIPTypeCommand
        {
            get
            {
                // Sets the protocol of the manual dial-out to Constants.SIP.
                return new RelayCommand(() =>
                {
                    SelectedIpType = Constants.SIP;
                });
            }
        }

        /// <summary>
        /// Gets the selected Ip Type as H323.
        /// </summary>
        public ICommand H323TypeCommand
        {
            get
            {
                // Sets the protocol to the literal "H.323".
                return new RelayCommand(() =>
                {
                    SelectedIpType = "H.323";
                });
            }
        }

        /// <summary>
        /// Adds the selected contact to favourites.
        /// </summary>
        public ICommand AddContactToFavouriteCommand
        {
            get
            {
                // Favourites every non-null selection; see AddContactToFavouriteExecution.
                return new RelayCommand(async () =>
                {
                    await AddContactToFavouriteExecution();
                });
            }
        }

        /// <summary>
        /// Removes the selected contact from favourites.
        /// </summary>
        public ICommand RemoveContactFromFavouriteCommand
        {
            get
            {
                // The removal path depends on which selection is non-null; see
                // RemoveContactFromFavouriteMethod.
                return new RelayCommand(async () =>
                {
                    await RemoveContactFromFavouriteMethod();
                });
            }
        }

        /// <summary>
        /// Makes a direct call to the selected group member.
        /// </summary>
        public virtual async Task GroupMemberCalling(bool audio)
        {
            // Errors are logged and swallowed, so the command never throws into the UI.
            try
            {
                // Stops with no call when offline or when a meeting is already running; the true
                // argument is passed to the connectivity check.
                if (!IsConnectedToInternet(true) || IsMeetingInProgress())
                {
                    return;
                }
                // Fresh lists are assigned so selections from an earlier call do not carry into
                // this one before the group member is added.
                GlobalInstance.UserNodeListSelected = new List<UserNodeDto>();
                GlobalInstance.VCListSelected = new List<VcRoomNodesDto>();
                GlobalInstance.SelectedFavouritesModel = new List<FavouriteDto>();
                UpdateSelectedGroupMember();
                await _directCallingModel.StartConferenceMethod(DialogService, audio, "Contacts", null);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, "DirectCallingMethod", ex);
            }
        }
        #endregion ICommand

        #region Methods

        #region Public Methods

        /// <summary>
        /// Called by both call commands. A selected group takes priority; otherwise the selection
        /// of the visible tab is called.
        /// </summary>
        public virtual async Task DirectCallingMethod(bool audio)
        {
            try
            {
                // Same guard as GroupMemberCalling: offline or a running meeting ends the call
                // attempt silently.
                if (!IsConnectedToInternet(true) || IsMeetingInProgress())
                {
                    return;
                }
                // When a group is displayed, GroupCalling handles the whole call and the per-tab
                // helpers below are skipped.
                if (DisplayGroupModel != null)
                {
                    await GroupCalling(audio);
                    return;
                }
                // The shared lists are cleared here and the helpers below fill them from the
                // current tab.
                GlobalInstance.UserNodeListSelected = new List<UserNodeDto>();
                GlobalInstance.VCListSelected = new List<VcRoomNodesDto>();
                GlobalInstance.SelectedFavouritesModel = new List<FavouriteDto>();
                // Each helper checks its own tab flag, so in practice only the visible tab's
                // selection is added. The phone contact or room helper adds at most one of the
                // two.
                AddExternalContactForDirectCalling(audio);
                AddDirectoryContactForDirectCalling(audio);
                AddPhoneContactOrVCRoomForDirectCalling(audio);
                // Called even when no helper added anything, for example when no tab flag is set.
                await _directCallingModel.StartConferenceMethod(DialogService, audio, "Contacts", null);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, "DirectCallingMethod", ex);
            }
        }
        /// <summary>
        /// audio false records a video-call event, true records a meet-without-video event, both
        /// under the contacts category.
        /// </summary>
        private void LogVideoCallAnalytics(bool audio)
        {
            if (!audio)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_Contacts, GAConstants.GA_VideoCall);
            }

            else
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_Contacts, GAConstants.GA_MeetwithoutVideo);
            }
        }

        /// <summary>
        /// Role based call validation.
        /// </summary>
        private bool RoleBasedCallValidation(bool remove = false)
        {
            // Returns true when nothing is selected, when the check below passes, or when an
            // exception occurs; only the participant-limit check can return another result.
            try
            {
                if (SelectedUserNodeModel == null && SelectedVCRoomNode == null)
                {
                    return true;
                }
                // Null lists are replaced so the count below cannot fail; existing lists and their
                // contents are kept.
                GlobalInstance.VCListSelected = GlobalInstance.VCListSelected ?? new List<VcRoomNodesDto>();
                GlobalInstance.UserNodeListSelected = GlobalInstance.UserNodeListSelected ?? new List<UserNodeDto>();
                // Example: 3 selected users and 1 room give totalCount 4, which is passed to
                // MaxParticipantsCheck.
                int totalCount = GlobalInstance.UserNodeListSelected.Count + (GlobalInstance.VCListSelected?.Count ?? 0);
                // Removing, or deselecting an already selected user, skips the limit check,
                // because the check only matters when the count grows.
                if (RoleBasedCallValidationCheck(remove))
                {
                    return true;
                }
                return _directCallingModel.MaxParticipantsCheck(DialogService, totalCount, true, Resources.HostUserMessage);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, "RoleBasedCallValidation", ex);
            }
            return true;
        }

        /// <summary>
        /// Opens the dial out view.
        /// </summary>
        private void DialOutVCRoomExecution()
        {
            // The room selection is cleared and all tabs are hidden before the dial-out grid is
            // shown, so only that grid stays visible.
            SelectedVCRoomNode = null;
            ResetVisibiltyFlags();
            DialOutGridVisibility = true;
            IsGroupsEmptyVisible = true;
            VcRoomTypeVisibility = false;
        }

        /// <summary>
        /// Resets all visibility flags.
        /// </summary>
        public void ResetVisibiltyFlags()
        {
            // Hides every tab panel and the empty-contacts image. The groups-empty flag ends up
            // true, not false.
            IsDirectoryTabVisible = false;
            IsPhoneContactTabVisible = false;
            IsVCRoomTabVisible = false;
            IsGroupsTabVisible = false;
            IsFavouriteTabVisible = false;
            DialOutGridVisibility = false;
            IsGroupsTabVisible = false;
            IsExternalTabVisible = false;
            IsNoContactSvgVisible = false;
            IsGroupsEmptyVisible = true;
        }

        public void ResetAllSelectedModels()
        {
            // Each setter has its own side effects; clearing SelectedFavouriteModel, for instance,
            // still selects the starred grid and recalculates visibility.
            SelectedGroupModel = null;
            SelectedUserNodeModel = null;
            SelectedVCRoomNode = null;
            SelectedFavouriteModel = null;
            SelectedExternalContact = null;
            SelectedPhoneContact = null;
        }

        /// <summary>
        /// Starts an audio-flagged call to the typed IP address as a single virtual room entry.
        /// </summary>
        private async Task InviteVC()
        {
            try
            {
                // Unlike the other call paths, this one does not check connectivity before
                // starting.
                if (IsMeetingInProgress())
                {
                    return;
                }
                // Blank or invalid addresses show an error dialog and stop before the loader
                // appears.
                if (string.IsNullOrEmpty(ManulIpAddress.Trim()) ||
                    !CustomValidation.IsValidIP(ManulIpAddress.Trim()))
                {
                    await DialogService.ShowOkDialog(Resources.InvalidIp, Resources.lblDialOutRoom, true, "");
                    return;
                }
                // The loader is hidden in finally on every path after this line, including success
                // and exception.
                LoaderVisibility = true;
                ManulIpAddress = ManulIpAddress ?? string.Empty;
                // The room list is replaced by one entry that holds only the trimmed IP. The user
                // list is not cleared here.
                GlobalInstance.VCListSelected = new List<VcRoomNodesDto>();
                GlobalInstance.VCListSelected.Add(new VcRoomNodesDto() { Ipaddress = ManulIpAddress.Trim() });
                await _directCallingModel.StartConferenceMethod(DialogService, true, "Contacts", null);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, "InviteVC", ex);

                // Any failure is logged and also reported to the user with a generic error dialog.
                await DialogService.ShowOkDialog(Resources.GeneralErrorMsg,
                    Resources.GeneralErrorMessage, true, "");
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        private void UpdateVCMoreOptions(VcRoomNodesDto vcRoomNodesDto)
        {
            // A null node, or one whose menu already has items, returns early; only an empty menu
            // is filled, so repeated calls add no duplicates.
            if (vcRoomNodesDto?.ContextMenuCollection.Count != 0)
                return;

            vcRoomNodesDto.ContextMenuCollection
                .AddRange(AddVCMeetingMenuItems(Constants.MeetWithVideo, Constants.MeetWithoutVideo));
        }

        private void UpdateContactsMoreOptions(ObservableCollection<UserNodeDto> UserNodeList)
        {
            // A null list is a no-op; each node is filled only if its menu is empty.
            if (UserNodeList == null)
            {
                return;
            }
            foreach (var userNode in UserNodeList)
            {
                UpdateContactOptions(userNode);
            }
        }

        private void UpdateContactOptions(UserNodeDto userNodeDto)
        {
            // Same rule as UpdateVCMoreOptions: the menu is filled only when it exists and is
            // empty. Contacts also get a chat entry.
            if (userNodeDto?.ContextMenuCollection.Count != 0)
                return;

            userNodeDto.ContextMenuCollection
                .AddRange(AddGenericMeetingMenuItems(
                Constants.Chat,
                Constants.MeetWithVideo,
                Constants.MeetWithoutVideo));
        }

        /// <summary>
        /// Builds a new collection on each call: group owners get audio call, view profile and
        /// remove member; other members get only the first two.
        /// </summary>
        private ObservableCollection<ContextMenuData> AddMemberMeetingOptions(bool isGroupOwner)
        {

            ObservableCollection<ContextMenuData> contextMenuDataCollection = new ObservableCollection<ContextMenuData>();
            if (isGroupOwner)
            {
                contextMenuDataCollection.Add(
                      new ContextMenuData() { Label = Resources.strAudioCall, Name = Constants.GroupMemberCallWithoutVideo });
                contextMenuDataCollection.Add(
                    new ContextMenuData() { Label = Resources.strViewProfileInfo, Name = Constants.ViewProfile });
                contextMenuDataCollection.Add(
                    new ContextMenuData() { Label = Resources.strRemoveMember, Name = Constants.RemoveMember });
            }
            else
            {
                contextMenuDataCollection.Add(
                     new ContextMenuData() { Label = Resources.strAudioCall, Name = Constants.GroupMemberCallWithoutVideo });
                contextMenuDataCollection.Add(
                    new ContextMenuData() { Label = Resources.strViewProfileInfo, Name = Constants.ViewProfile });
            }
            return contextMenuDataCollection;
        }

        /// <summary>
        /// Contacts the add to favourite execution.
        /// </summary>
        public async Task AddContactToFavouriteExecution()
        {
            // Checks connectivity once for all favourites added below; AddFavouriteContact checks
            // again after its resource is resolved.
            try
            {
                if (!IsConnectedToInternet(true))
                {
                    return;
                }
                LoaderVisibility = true;
                // These checks are not exclusive: every non-null selection is favourited in turn,
                // in this order.
                if (SelectedUserNodeModel != null)
                {
                    await AddFavouriteContact(FavouritesResourceType.STAR);
                }
                if (SelectedPhoneContact != null)
                {
                    await AddFavouriteContact(FavouritesResourceType.PhoneContact);
                }
                if (SelectedVCRoomNode != null)
                {
                    await AddFavouriteContact(FavouritesResourceType.VC);
                }
                if (DisplayGroupModel != null)
                {
                    await AddFavouriteContact(FavouritesResourceType.Group);
                }
                // External contacts use their own path, which sets IsFavourite only after the
                // server call succeeds.
                if (SelectedExternalContact != null)
                {
                    await AddFavourite();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, "AddContactToFavouriteExecution", ex);
            }
            finally
            {
                // AddFavourite also hides the loader in its own finally, before this one runs.
                LoaderVisibility = false;
            }
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// A phone contact has priority over a room. Phone contacts join the user list and rooms
        /// join the room list, each with its own analytics event.
        /// </summary>
        private void AddPhoneContactOrVCRoomForDirectCalling(bool audio)
        {
            if (IsPhoneContactTabVisible && SelectedPhoneContact != null)
            {
                GlobalInstance.UserNodeListSelected.Add(SelectedPhoneContact);
                LogVideoCallAnalytics(audio);
            }
            else if (IsVCRoomTabVisible && SelectedVCRoomNode != null)
            {
                GlobalInstance.VCListSelected.Add(SelectedVCRoomNode);
                _serviceUtility.TrackGAEvent(GAConstants.GA_VCProfile, GAConstants.GA_VCVideoCall);
            }
        }

        private void AddDirectoryContactForDirectCalling(bool audio)
        {
            // A directory contact is added only when the directory tab is visible, so a leftover
            // selection from another tab is ignored.
            if (IsDirectoryTabVisible && SelectedUserNodeModel != null)
            {
                GlobalInstance.UserNodeListSelected.Add(SelectedUserNodeModel);
                LogVideoCallAnalytics(audio);
            }
        }

        private void AddExternalContactForDirectCalling(bool audio)
        {
            if (IsExternalTabVisible && SelectedExternalContact != null)
            {
                // The external contact's Id is overwritten with its UserId before it is added,
                // which changes the selected object itself.
                SelectedExternalContact.Id = SelectedExternalContact.UserId;
                GlobalInstance.UserNodeListSelected.Add(SelectedExternalContact);
                LogVideoCallAnalytics(audio);
            }
        }

        /// <summary>
        /// Role based call validation.
        /// </summary>
        private bool RoleBasedCallValidationCheck(bool remove)
        {
            // && binds tighter than ||, so this is remove || (user selected && IsSelected).
            return remove || SelectedUserNodeModel != null && SelectedUserNodeModel.IsSelected;
        }

        /// <summary>
        /// Contacts the add to favourite method.
        /// </summary>
        private async Task AddFavouriteContact(FavouritesResourceType resourceType)
        {
            // HitStartTime is set here so the analytics timing in TrackGABasedOnResourceType
            // covers the whole request.
            try
            {
                HitStartTime = DateTime.Now;
                string resourceId = string.Empty;
                string resourceName = string.Empty;
                // Fills resourceId and resourceName and may change resourceType. It also marks the
                // item favourite locally before the server call.
                ContactAddFavouriteBasedOnResourceType(ref resourceType, ref resourceId, ref resourceName);
                // Checked after the local flags are set, so going offline at this point leaves
                // IsFavourite true with no server request.
                if (!IsConnectedToInternet(true))
                {
                    return;
                }
                await AddFavouriteInvoke(resourceId, resourceType, resourceName);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, "AddFavouriteContact", ex);
            }
        }
        #region External Contact

        private async Task AddFavourite()
        {
            try
            {
                // Checks connectivity itself because it manages its own loader.
                if (!IsConnectedToInternet(true))
                {
                    return;
                }
                LoaderVisibility = true;
                // IsFavourite is set only when the invoke returns true. The contact's UserId is
                // sent as a STAR resource, the same type used for directory users.
                if (SelectedExternalContact != null && (await AddFavouriteInvoke(
                     SelectedExternalContact.UserId,
                     FavouritesResourceType.STAR,
                     SelectedExternalContact.Name)))
                {
                    SelectedExternalContact.IsFavourite = true;
                    RaisePropertyChanged(() => SelectedExternalContact);
                }

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, "AddFavourite", ex);
            }
            finally
            {
                LoaderVisibility = false;
            }
        }
        #endregion
        private void ContactAddFavouriteBasedOnResourceType(
            ref FavouritesResourceType resourceType, ref string resourceId, ref string resourceName)
        {
            // The selection for the given type must be non-null; AddContactToFavouriteExecution
            // only passes a type when its selection is set.
            switch (resourceType)
            {
                case FavouritesResourceType.STAR:
                    resourceId = SelectedUserNodeModel.UserId;
                    resourceName = SelectedUserNodeModel.Name;
                    SelectedUserNodeModel.IsFavourite = true;
                    RaisePropertyChanged(() => SelectedUserNodeModel);
                    break;
                // Phone contacts are sent to the server as STAR: the ref parameter rewrites the
                // type, so the caller sends STAR and not PhoneContact.
                case FavouritesResourceType.PhoneContact:
                    resourceId = SelectedPhoneContact.UserId;
                    resourceName = SelectedPhoneContact.Name;
                    SelectedPhoneContact.IsFavourite = true;
                    RaisePropertyChanged(() => SelectedPhoneContact);
                    resourceType = FavouritesResourceType.STAR;
                    break;
                case FavouritesResourceType.VC:
                    resourceId = SelectedVCRoomNode.Id;
                    resourceName = SelectedVCRoomNode.Name;
                    SelectedVCRoomNode.IsFavourite = true;
                    RaisePropertyChanged(() => SelectedVCRoomNode);
                    break;
                case FavouritesResourceType.Group:
                    resourceId = DisplayGroupModel.Id;
                    resourceName = DisplayGroupModel.Title;
                    DisplayGroupModel.IsFavourite = true;
                    // Example: three groups in UserGroupsList give AllChannelCount 3; a null or
                    // empty list gives 0.
                    AllChannelCount = UserGroupsList != null
                                      && UserGroupsList.Any()
                                          ? UserGroupsList.Count
                                          : 0;
                    RaisePropertyChanged(() => DisplayGroupModel);
                    break;
            }
        }
        /// <summary>
        /// STAR, VC and Group each record an event plus the time since HitStartTime; any other
        /// value records nothing.
        /// </summary>
        private void TrackGABasedOnResourceType(FavouritesResourceType resourceType)
        {
            switch (resourceType)
            {
                case FavouritesResourceType.STAR:
                    _serviceUtility.TrackGAEvent(GAConstants.GA_ContactProfile, GAConstants.GA_ContactStarred);
                    _serviceUtility.TrackGATiming(GAConstants.GA_ContactProfile, GAConstants.GA_ContactStarred, DateTime.Now - HitStartTime);
                    break;
                case FavouritesResourceType.VC:
                    _serviceUtility.TrackGAEvent(GAConstants.GA_VCProfile, GAConstants.GA_VCFavourites);
                    _serviceUtility.TrackGATiming(GAConstants.GA_VCProfile, GAConstants.GA_VCFavourites, DateTime.Now - HitStartTime);

                    break;
                case FavouritesResourceType.Group:
                    _serviceUtility.TrackGAEvent(GAConstants.GA_GroupProfile, GAConstants.GA_GroupStarred, GAConstants.GA_Contacts);
                    _serviceUtility.TrackGATiming(GAConstants.GA_GroupProfile, GAConstants.GA_GroupStarred, DateTime.Now - HitStartTime);
                    break;
            }
        }

        /// <summary>
        /// Removes contact from favourite.
        /// </summary>
        public async Task RemoveContactFromFavouriteMethod()
        {
            // Errors from any removal step are logged and swallowed, and the loader is always
            // hidden in finally.
            try
            {
                if (!IsConnectedToInternet(true))
                {
                    return;
                }
                // Sets the start time for analytics timing of the removal.
                HitStartTime = DateTime.Now;
                LoaderVisibility = true;
                // Person selections are handled first. The room branch runs only when none of them
                // is set.
                if (SelectedExternalContact != null || SelectedUserNodeModel != null ||
                    SelectedPhoneContact != null)
                {
                    await RemoveFavourite();
                }
                else if (RemoveVCRoomFromFavourite())
                {
                    // The favourite entry is found by matching its _Id to the room Id.
                    await RemoveFavourite(FavouriteContacts.FirstOrDefault(x => x._Id == SelectedVCRoomNode.Id));
                }
                // Checked on its own, so a group removal can follow either branch above.
                if (RemoveGroupFromFavourite())
                {
                    await RemoveFavourite(FavouriteContacts.FirstOrDefault(x => x._Id == DisplayGroupModel.Id));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, "RemoveContactFromFavouriteMethod", ex);
            }
            finally
            {
                LoaderVisibility = false;
            }
        }
        private async Task RemoveFavourite()
        {
            try
            {
                // When several selections are set, the directory user takes priority, then the
                // external contact, then the phone contact.
                string userId = SelectedUserNodeModel?.UserId
                                ?? SelectedExternalContact?.UserId
                                ?? SelectedPhoneContact?.UserId;
                // The favourite entry whose _Id matches the user id supplies the name and the
                // object passed to the server.
                var selectedFavouriteModel = FavouriteContacts.FirstOrDefault(x => x._Id == userId);
                string resourceName = selectedFavouriteModel.Name;
                // Nothing is removed unless the user confirms the unstar dialog with Yes.
                if ((await DialogService.ShowDialogYesNo(Resources.FavouriteRemove,
                            Resources.UnstarContact, Resources.strNo,
                            Resources.StrYes, false, false, Resources[ResourceConstants.STAR])) == DialogResult.Yes)
                {
                    var serviceResult = await _favouriteModel.RemoveFavourite(selectedFavouriteModel, GAConstants.GA_ContactProfile, GAConstants.GA_ContactUnstarred);
                    // ParseResult receives the result and the dialog service before the success
                    // check below, even when the result has an error.
                    await _serviceUtility.ParseResult(serviceResult, DialogService);
                    // A null result or a result with an error skips every follow-up step, so the
                    // list and the toast are unchanged.
                    if (serviceResult != null && !serviceResult.HasError)
                    {
                        // The loader is hidden before the toast appears, instead of waiting for
                        // the caller's finally.
                        LoaderVisibility = false;
                        ToastForAddOrRemoveFromFavourite(resourceName, Resources.FavouriteRemoved, Resources.strRemoveFavourtiesTitle);
                        RemoveSelectedContactFromFavourite();
                        CommonUtility.TrackEvent("Remove Favourite");
                        // The "fabs" ContactRefresh message is sent through the MVVM Light
                        // messenger, and its subscribers then reload.
                        Messenger.Default.Send(new ContactRefresh("fabs"));
                        _serviceUtility.TrackGAEvent(GAConstants.GA_ContactProfile, GAConstants.GA_ContactUnstarred);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, "RemoveFavourite", ex);
            }
        }
        #endregion Private Methods
        #endregion Methods
    }
}
