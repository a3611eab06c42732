/*
 * Holds the bindable state and command handlers for the contacts tab: notifying properties for tab
 * and panel visibility, the three contact selections, group call and profile actions, joining a
 * group's ongoing meeting, member online status and context menus. The directory, phone and
 * external selection setters keep a single selection active. They reset the visibility flags, work
 * out the favourite state from GlobalInstance.AllFavouriteList and then call UpdateContactOptions.
 * Several flags are stored in GlobalInstance rather than in this class, and changes to them are
 * broadcast with UpdateChatViewModelMessage. Group calls go through _directCallingModel, and each
 * call path ends in a finally block that clears the overlay.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Login;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.ModelLayer.Meetings;
using NORVITRO.Core;
using NORVITRO.Services;
using NORVITRO.Utilities;
using NORVITRO.Views.Contacts;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DorriVo.Entities.ResponseModels;
using DorriVo.Common.Properties;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using DorriVo.Entities.Meetings;
using System.Windows.Documents;
using Microsoft.AppCenter.Crashes;

namespace NORVITRO.ViewModels.Contacts
{
    public partial class ContactsTabViewModel : BaseListingViewModel
    {
        #region members
        public bool RTCCheck { get; set; }
        /// <summary>
        /// The page counter starts at 1, so the first page is numbered 1, not 0.
        /// </summary>
        public int ContactsCurrentPage { get; set; } = 1;
        public ScrollViewer SelectedContactsScroll { get; set; }
        #endregion

        #region Property

        /// <summary>
        /// Like the other plain properties here, the setter has no equality check, so it raises
        /// PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public bool InviteFromMeeting
        {
            get => _inviteFromMeeting;

            set
            {
                _inviteFromMeeting = value;
                RaisePropertyChanged(nameof(InviteFromMeeting));
            }
        }

        public bool IsVCRoomTabVisible
        {
            get => _isVCRoomTabVisible;

            set
            {
                _isVCRoomTabVisible = value;
                RaisePropertyChanged(nameof(IsVCRoomTabVisible));
            }
        }

        public bool IsDirectoryTabVisible
        {
            get => _isDirectoryTabVisible;

            set
            {
                _isDirectoryTabVisible = value;
                RaisePropertyChanged(nameof(IsDirectoryTabVisible));
            }
        }

        public bool IsPhoneContactTabVisible
        {
            get => _isPhoneContactTabVisible;

            set
            {
                _isPhoneContactTabVisible = value;
                RaisePropertyChanged(nameof(IsPhoneContactTabVisible));
            }
        }

        public bool IsNoContactSvgVisible
        {
            get => _isNoContactSvgVisible;

            set
            {
                _isNoContactSvgVisible = value;
                RaisePropertyChanged(nameof(IsNoContactSvgVisible));
            }
        }

        public bool IsFavouriteTabVisible
        {
            get => _isFavouriteTabVisible;

            set
            {
                _isFavouriteTabVisible = value;
                RaisePropertyChanged(nameof(IsFavouriteTabVisible));
            }
        }

        public bool IsGroupsTabVisible
        {
            get => _isGroupsTabVisible;

            set
            {
                _isGroupsTabVisible = value;
                RaisePropertyChanged(nameof(IsGroupsTabVisible));
            }
        }

        public bool IsGroupsEmptyVisible
        {
            get => _isGroupsEmptyVisible;

            set
            {
                _isGroupsEmptyVisible = value;
                RaisePropertyChanged(nameof(IsGroupsEmptyVisible));
            }
        }

        public bool IsExternalTabVisible
        {
            get => _isExternalTabVisible;

            set
            {
                _isExternalTabVisible = value;
                RaisePropertyChanged(nameof(IsExternalTabVisible));
            }
        }

        public bool IsChatDisable
        {
            get => _isChatDisable;

            set
            {
                _isChatDisable = value;
                RaisePropertyChanged(nameof(IsChatDisable));
            }
        }

        public bool IsStartConferenceButtonVisible
        {
            get => _isStartConferenceButtonVisible;

            set
            {
                _isStartConferenceButtonVisible = value;
                RaisePropertyChanged(nameof(IsStartConferenceButtonVisible));
            }
        }

        public bool IsAddUsersVisible
        {
            get => _isAddUsersVisible;

            set
            {
                _isAddUsersVisible = value;
                RaisePropertyChanged(nameof(IsAddUsersVisible));
            }
        }

        /// <summary>
        /// Assigning a new collection raises a change for SelectedUsers itself; items added to or
        /// removed from the current collection are reported by ObservableCollection's own events
        /// instead.
        /// </summary>
        public ObservableCollection<SelectedParticipantDto> SelectedUsers
        {
            get => _selectedUsers;

            set
            {
                _selectedUsers = value;
                RaisePropertyChanged(nameof(SelectedUsers));
            }
        }

        public bool ContactsSvgVisibility
        {
            get => _contactsSvgVisibility;

            set
            {
                _contactsSvgVisibility = value;
                RaisePropertyChanged(nameof(ContactsSvgVisibility));
            }
        }

        /// <summary>
        /// The backing field is _usersList, whose name does not match the property name.
        /// </summary>
        public ObservableCollection<UserNodeDto> UserNodeList
        {
            get => _usersList;

            set
            {
                _usersList = value;
                RaisePropertyChanged(nameof(UserNodeList));
            }
        }

        public bool IsAutoFillPanelOpen
        {
            get => _isAutoFillPanelOpen;

            set
            {
                _isAutoFillPanelOpen = value;
                RaisePropertyChanged(nameof(IsAutoFillPanelOpen));
            }
        }

        public bool IsVCRoomTextVisible
        {
            get => _isVCRoomTextVisible;

            set
            {
                _isVCRoomTextVisible = value;
                RaisePropertyChanged(nameof(IsVCRoomTextVisible));
            }
        }

        public bool IsVCRoomCreateSelectionVisible
        {
            get => _isVCRoomCreateSelectionVisible;

            set
            {
                _isVCRoomCreateSelectionVisible = value;
                RaisePropertyChanged(nameof(IsVCRoomCreateSelectionVisible));
            }
        }

        public bool IsChannelsVisible
        {
            get => _isChannelsVisible;

            set
            {
                _isChannelsVisible = value;
                RaisePropertyChanged(nameof(IsChannelsVisible));
            }
        }

        /// <summary>
        /// The value lives in GlobalInstance, so every holder of that instance sees the same flag.
        /// After notifying its own bindings, the setter sends an UpdateChatViewModelMessage naming
        /// the property, so listeners know which shared value changed.
        /// </summary>
        public bool IsRecentGridSelected
        {
            get => GlobalInstance.IsRecentGridSelected;
            set
            {
                GlobalInstance.IsRecentGridSelected = value;
                RaisePropertyChanged(nameof(IsRecentGridSelected));
                MessengerInstance.Send(new UpdateChatViewModelMessage() { PrpertyName = nameof(IsRecentGridSelected) });
            }
        }

        public bool IsRecentIndividualItemVisible
        {
            get => _isRecentIndividualItemVisible;

            set
            {
                _isRecentIndividualItemVisible = value;
                RaisePropertyChanged(nameof(IsRecentIndividualItemVisible));
            }
        }

        /// <summary>
        /// Same shared-state pattern as IsRecentGridSelected: the value is stored in
        /// GlobalInstance, followed by a local notification and then a message naming the property.
        /// </summary>
        public bool IsStarredGridSelected
        {
            get => GlobalInstance.IsStarredGridSelected;
            set
            {
                GlobalInstance.IsStarredGridSelected = value;
                RaisePropertyChanged(nameof(IsStarredGridSelected));
                MessengerInstance.Send(new UpdateChatViewModelMessage() { PrpertyName = nameof(IsStarredGridSelected) });
            }
        }

        /// <summary>
        /// Same pattern again; the blank line before the closing brace has no effect on the order
        /// of steps.
        /// </summary>
        public bool IsPersonalInfoVisible
        {
            get => GlobalInstance.IsPersonalInfoVisible;
            set
            {
                GlobalInstance.IsPersonalInfoVisible = value;
                RaisePropertyChanged(nameof(IsPersonalInfoVisible));
                MessengerInstance.Send(new UpdateChatViewModelMessage() { PrpertyName = nameof(IsPersonalInfoVisible) });

            }
        }

        public bool IsDirectoryVisible
        {
            get => _isDirectoryVisible;

            set
            {
                _isDirectoryVisible = value;
                RaisePropertyChanged(nameof(IsDirectoryVisible));
            }
        }

        public int InviteTabSelectedIndex
        {
            get => _inviteTabSelectedIndex;

            set
            {
                _inviteTabSelectedIndex = value;
                RaisePropertyChanged(nameof(InviteTabSelectedIndex));
                // Only index 1 does extra work: it starts a VC room search when VCRoomNodesList is
                // null or empty. Returning to that tab after rooms have loaded reuses them, and
                // any other index only notifies.
                switch (_inviteTabSelectedIndex)
                {
                    case 1:
                        if (VCRoomNodesList is null || VCRoomNodesList.Count is 0)
                        {
                            SearchVCRoomsMethod(true);
                        }

                        break;
                    default:
                        break;
                }

            }
        }

        /// <summary>
        /// Holds a List&lt;string&gt;, not a number. Replacing the list notifies bindings, but
        /// adding to it in place does not, because List&lt;T&gt; raises no change events.
        /// </summary>
        public List<string> TotalParticipantsCount
        {
            get => _totalParticipantsCount;

            set
            {
                _totalParticipantsCount = value;
                RaisePropertyChanged(nameof(TotalParticipantsCount));
            }
        }

        public ObservableCollection<UserNodeDto> PhoneContactsNodeList
        {
            get => _phoneContactsNodeList;

            set
            {
                _phoneContactsNodeList = value;
                RaisePropertyChanged(nameof(PhoneContactsNodeList));
            }
        }

        public UserNodeDto SelectedUserNodeModel
        {
            get => _selectedUserNodeModel;

            // Steps run in this order: store the value, clear the other selections, replace the
            // name from the OTT lookup, reset flags and show the directory panel, set IsFavourite,
            // look up the mail address, rebuild the options, and finally notify, so bindings see
            // the completed state.
            set
            {
                _selectedUserNodeModel = value;
                // Selecting a directory user clears the VC room, phone and external contact
                // selections by field, not by property, so only one kind of selection is active and
                // no change notification goes out for the cleared ones.
                _selectedVCRoomNode = null;
                _selectedPhoneContact = null;
                _selectedExternalContact = null;
                if (_selectedUserNodeModel is not null)
                {
                    // The lookup key is UserId when OTTLogin is set and Id otherwise. For example,
                    // with Id "a", UserId "b" and OTT login on, GetOttUserName("b") is called. A
                    // null or empty result keeps the existing Name.
                    string str = !GlobalInstance.OTTLogin ? _selectedUserNodeModel.Id : _selectedUserNodeModel.UserId;
                    string ottUserName = _serviceUtility.GetOttUserName(str);
                    _selectedUserNodeModel.Name = !string.IsNullOrEmpty(ottUserName) ? ottUserName : _selectedUserNodeModel.Name;
                }

                // The reset runs first, and then only the directory flag is set; a null selection
                // leaves that flag false.
                ResetVisibiltyFlags();
                IsDirectoryTabVisible = _selectedUserNodeModel is not null;



                // A favourite matches on userId under OTT login and on _id otherwise, compared
                // with the node's Id. If no favourites list is loaded, IsFavourite keeps its
                // previous value.
                if (_selectedUserNodeModel is not null && GlobalInstance.AllFavouriteList is not null && GlobalInstance.AllFavouriteList.contacts is not null)
                {
                    _selectedUserNodeModel.IsFavourite = GlobalInstance.AllFavouriteList.contacts.Any(x => (GlobalInstance.OTTLogin ? x.userId : x._id) == _selectedUserNodeModel.Id);
                }

                // GetMailAddress runs only for a non-null selection with a non-blank Email; in
                // every other case it is not called and whatever it sets stays as it was.
                if (value is not null)
                {
                    if (!string.IsNullOrWhiteSpace(_selectedUserNodeModel?.Email))
                    {
                        GetMailAddress(_selectedUserNodeModel?.Email);
                    }
                }
                // UpdateContactOptions reads the property, which already returns the new selection
                // because the field was assigned at the top of the setter.
                UpdateContactOptions(SelectedUserNodeModel);
                RaisePropertyChanged(nameof(SelectedUserNodeModel));
            }
        }

        public UserNodeDto SelectedPhoneContact
        {
            get => _selectedPhoneContact;

            set
            {
                // Same exclusivity rule as SelectedUserNodeModel: the other selections are
                // cleared through their backing fields without notification.
                _selectedPhoneContact = value;
                _selectedVCRoomNode = null;
                _selectedUserNodeModel = null;
                _selectedExternalContact = null;
                // Reset first, then the phone panel flag follows the selection; a null value
                // leaves it false.
                ResetVisibiltyFlags();
                IsPhoneContactTabVisible = SelectedPhoneContact is not null;
                // Unlike the directory setter, this one does no OTT name lookup and no mail
                // lookup. The favourite match uses the same OTT-dependent key against Id.
                if (SelectedPhoneContact is not null && GlobalInstance.AllFavouriteList is not null && GlobalInstance.AllFavouriteList.contacts is not null)
                {
                    SelectedPhoneContact.IsFavourite = GlobalInstance.AllFavouriteList.contacts.Any(x => (GlobalInstance.OTTLogin ? x.userId : x._id) == SelectedPhoneContact.Id);
                }
                UpdateContactOptions(SelectedPhoneContact);
                RaisePropertyChanged(nameof(SelectedPhoneContact));
            }
        }

        public UserNodeDto SelectedExternalContact
        {
            get => _selectedExternalContact;

            set
            {
                _selectedExternalContact = value;
                // Same exclusivity rule as SelectedUserNodeModel, so chat, star and unstar act on
                // this contact and not on one picked before it.
                _selectedUserNodeModel = null;
                _selectedPhoneContact = null;
                _selectedVCRoomNode = null;
                if (_selectedExternalContact is not null)
                {
                    // Marks the row of the newly selected item; when the value is null, no row is
                    // marked.
                    SelectedExternalContact.RowSelected = true;
                }

                ResetVisibiltyFlags();
                IsExternalTabVisible = _selectedExternalContact is not null;
                // For a name such as "Name (R)", where R is the StrPedingRequest resource text,
                // the details are hidden; any other non-empty name shows them. A null or empty
                // name leaves IsExternalDetailsVisible unchanged.
                if (_selectedExternalContact is not null && !string.IsNullOrEmpty(_selectedExternalContact.Name))
                {
                    IsExternalDetailsVisible = !_selectedExternalContact.Name.EndsWith("(" + DorriVo.Common.Properties.Resources.StrPedingRequest + ")");
                }


                if (_selectedExternalContact is not null)
                {
                    // Here the match always compares _id with the contact's UserId, whatever
                    // OTTLogin is; with no favourites list, IsFavourite is left as it was.
                    if (GlobalInstance.AllFavouriteList?.contacts is not null)
                    {
                        _selectedExternalContact.IsFavourite = GlobalInstance.AllFavouriteList.contacts.Any(x => x._id == _selectedExternalContact.UserId);
                    }
                }
                // Same rule as for directory users: the mail lookup runs only for a non-null
                // contact with a non-blank Email.
                if (value is not null && !string.IsNullOrWhiteSpace(SelectedExternalContact.Email))
                {
                    GetMailAddress(SelectedExternalContact.Email);
                }
                UpdateContactOptions(SelectedExternalContact);
                RaisePropertyChanged(nameof(SelectedExternalContact));
            }
        }

        public string MailAddress
        {
            get => _mailAddress;

            set
            {
                _mailAddress = value;
                RaisePropertyChanged(nameof(MailAddress));
            }
        }

        public bool IsValidMailAddress
        {
            get => _isValidMailAddress;

            set
            {
                _isValidMailAddress = value;
                RaisePropertyChanged(nameof(IsValidMailAddress));
            }
        }

        public bool IsExternalDetailsVisible
        {
            get => _isExternalDetailsVisible;

            set
            {
                _isExternalDetailsVisible = value;
                RaisePropertyChanged(nameof(IsExternalDetailsVisible));
            }
        }

        public string DirectoryText
        {
            get => _directoryText;

            set
            {
                _directoryText = value;
                RaisePropertyChanged(nameof(DirectoryText));
            }
        }

        #endregion
        #region Commands
        /// <summary>
        /// Builds a UserNodeModel from the group's selected member and broadcasts it as a
        /// RecentProfileModel through the default Messenger. With no group or no selected member it
        /// does nothing; any exception is logged and not rethrown.
        /// </summary>
        public void ProfileCommand()
        {
            try
            {
                if (DisplayGroupModel?.SelectedMember != null)
                {
                    _serviceUtility.TrackGAScreenView(GAConstants.GA_ViewProfile);
                    UserNodeModel selectedUser = new UserNodeModel()
                    {
                        _id = DisplayGroupModel.SelectedMember.UserId,
                        name = DisplayGroupModel.SelectedMember.Name,
                        email = DisplayGroupModel.SelectedMember.Email,
                        phoneNo = DisplayGroupModel.SelectedMember.PhoneNo,
                        status = DisplayGroupModel.SelectedMember.Status,
                        profilePic = DisplayGroupModel.SelectedMember.ProfilePicture,
                    };
                    Logger.Instance.Info(_entityIdentification, $"View Profile Command, id:{selectedUser._id}, name:{selectedUser.name}, email:{selectedUser.email}", false, nameof(ProfileCommand));
                    // The favourite lookup matches on userId only, not on the OTT-dependent key.
                    // When no favourites are loaded, the null-conditional chain yields null, so
                    // IsFavourite becomes false.
                    UserNodeModel? favoriteUserMatchedItem = GlobalInstance?.AllFavouriteList?.contacts?.FirstOrDefault(x => x.userId == DisplayGroupModel.SelectedMember.UserId);

                    RecentProfileModel recentProfileModel = new RecentProfileModel();
                    recentProfileModel.UserNodeModel = new UserNodeModel();
                    recentProfileModel.UserNodeModel = selectedUser;
                    recentProfileModel.IsSingleCall = true;
                    recentProfileModel.IsFavourite = favoriteUserMatchedItem != null;
                    recentProfileModel.IsFromRecentProfile = false;
                    Messenger.Default.Send(recentProfileModel);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_GroupProfile, GAConstants.GA_ViewProfileClick, ex);
            }
        }

        /// <summary>
        /// Returns early when a meeting is in progress, when IsConnectedToInternet(true) fails,
        /// when the add button is showing, or when no group is displayed. The finally block still
        /// runs after these returns.
        /// </summary>
        public async Task GroupCalling(bool audio)
        {
            try
            {
                bool isMeetingInProgress = IsMeetingInProgress();
                if (isMeetingInProgress || !IsConnectedToInternet(true)) return;
                if (IsAddButtonVisible || DisplayGroupModel == null) return;

                // A group call needs more than one member: with 2 members the call starts, and
                // with 1 member an OK dialog explains the rule instead.
                if (DisplayGroupModel.Members.Count > 1)
                {
                    await _directCallingModel.InitiateGroupCallAsync(DialogService, DisplayGroupModel, audio, GAConstants.GA_Contacts);
                    // Analytics are logged only after the awaited call returns without throwing; a
                    // failure goes to the catch block and nothing is tracked.
                    LogGoogleAnalytics(audio);
                }
                else
                {
                    await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.strGroupCallMsg, DorriVo.Common.Properties.Resources.GroupCall);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_GroupsTab, "VideoCallingGroup", ex);
            }
            finally
            {
                // The overlay is closed only when the user's media engine preference is not in
                // webSupportedMediaEngines. A null UserProfile gives a null preference, which
                // matches nothing unless the list holds null, so the overlay is closed in that
                // case too.
                bool isFound = GlobalInstance.AppConfig.webSupportedMediaEngines.Any(x => (x == GlobalInstance.UserProfile?.mediaEnginePreference));
                if (!isFound)
                {
                    //This below conditional flag is added to stop web view button loader when call fails and not to close dynamic window.           
                    GlobalInstance.CloseOverlayView(shouldCloseDynamicWindow: false, skipWebViewCheck: true);
                }
            }
        }

        /// <summary>
        /// Calls a single group member. UpdateSelectedGroupMember puts just that member into
        /// GlobalInstance.UserNodeListSelected, and the conference starts afterwards. Unlike
        /// GroupCalling, the finally block closes the overlay in every case.
        /// </summary>
        public async Task VideoCallingGroupMembers(bool audio)
        {
            try
            {
                bool isMeetingInProgress = IsMeetingInProgress();
                if (isMeetingInProgress || !IsConnectedToInternet(true)) return;
                if (IsAddButtonVisible || DisplayGroupModel == null) return;
                // With no selected member nothing is called, but the overlay is still closed by
                // the finally block.
                if (DisplayGroupModel?.SelectedMember != null)
                {
                    UpdateSelectedGroupMember();
                    await _directCallingModel.StartConferenceMethod(DialogService, audio, "Contacts");
                    _serviceUtility.TrackGAEvent(GAConstants.GA_GroupProfile, GAConstants.GA_VideoCall, null);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_GroupsTab, "VideoCallingGroupMembers", ex);
            }
            finally
            {
                GlobalInstance.CloseOverlayView(shouldCloseDynamicWindow: false, skipWebViewCheck: true);
            }
        }

        /// <summary>
        /// The two branches log under different categories: audio-only calls go under the groups
        /// tab, video calls under the group profile.
        /// </summary>
        private void LogGoogleAnalytics(bool audio)
        {
            if (audio)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_GroupsTab, GAConstants.GA_MeetwithoutVideo, null);
            }
            else
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_GroupProfile, GAConstants.GA_GroupVideoCall, null);
            }
        }

        /// <summary>
        /// The auto-fill panel is closed before switching to the VC room tab.
        /// </summary>
        public void VCRoomCreateCommand()
        {
            IsAutoFillPanelOpen = false;
            GotoMyVcRoomTab();
        }

        public void SendGroupChatMessageCommand()
        {
            SendGroupChatMessage();
        }
        #endregion

        #region Meeting
        /// <summary>
        /// The loader is shown before the try block, so the finally block hides it on every path,
        /// including the early return and failures.
        /// </summary>
        private void JoinOngoingGroupCall()
        {
            LoaderVisibility = true;
            try
            {
                if (DisplayGroupModel is null || GlobalInstance.DashBoardMeetingDetails is null || !GlobalInstance.DashBoardMeetingDetails.Any())
                {
                    return;
                }
                //Get the recently joined grp meeting
                DashboardMeeting lastJoinedMeeting = GlobalInstance.DashBoardMeetingDetails.LastOrDefault(x => x.groupId == DisplayGroupModel.Id);
                List<DashboardMeeting> dashboardSelectedItem = new List<DashboardMeeting>();
                dashboardSelectedItem.Add(lastJoinedMeeting);
                ObservableCollection<BindableMeetingDto> meetingList = _joinMeetingModel.PrepareMeetingList(dashboardSelectedItem, false);
                // An empty list makes First() throw; the catch block logs and tracks that error,
                // and the loader is still hidden.
                if (meetingList is not null)
                {
                    //Close the preparation room window
                    Messenger.Default.Send(new PreparationRoomModel(false, false));

                    StartMeeting startMeetingObj = new StartMeeting
                    {
                        isJoinMeeting = false,
                        joinMeetingviaCalendar = true,
                        meetingName = meetingList.First()?.Name,
                        isParticipant = meetingList.First()?.IsParticipant ?? false,
                        _id = meetingList.First()?.Id,
                        SelectedMeetingItem = meetingList.First(),
                    };
                    Messenger.Default.Send(startMeetingObj);
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "JoinOngoingGroupCall", exc);
                CommonUtility.TrackError(exc);
            }
            finally
            {
                LoaderVisibility = false;
            }
        }
        #endregion

        #region Group members online status Update 
        /// <summary>
        /// This below method will update group members online status .
        /// </summary>
        /// <param name="usersList"></param>
        private void GroupMembersOnlineMessageReceived(ResponseUserStatusDetail usersList)
        {
            // Nothing happens without members or payload data. The update is then marshalled to
            // the UI thread, and Invoke blocks the caller until it has run; if App.Current is
            // null, the update is skipped.
            if (DisplayGroupModel?.Members is null || usersList?.data is null) return;
            App.Current?.Dispatcher.Invoke(() =>
            {
                foreach (var user in DisplayGroupModel.Members)
                {
                    // Each member is looked up by UserId, and a found status is lowercased, so
                    // "Online" becomes "online". Members missing from the payload, or with an
                    // empty status, are set to Constants.Offline, so a payload listing only some
                    // users marks all the others offline.
                    var matchedItem = usersList?.data?.FirstOrDefault(x => x.userId == user.UserId);
                    if (matchedItem != null && !string.IsNullOrEmpty(matchedItem.status))
                    {
                        user.Status = matchedItem.status.ToLower();
                    }
                    else
                    {
                        user.Status = Constants.Offline;
                    }
                }
            });
        }
        #endregion

        /// <summary>
        /// The group menu is filled only when it is empty, so repeated calls do not add duplicate
        /// entries. Member menus are then built from DisplayGroupModel, with ownership decided by
        /// comparing the group's UserId with the logged-in profile.
        /// </summary>
        private void UpdateGroupsMoreOptions(UserGroupDto? userGroupDto)
        {
            if (userGroupDto == null) return;
            if (userGroupDto.ContextMenuCollection.Count == 0)
            {
                userGroupDto.ContextMenuCollection.AddRange(AddGenericMeetingMenuItems(Constants.Chat, Constants.MeetGroupWithVideo, Constants.MeetGroupWithoutVideo));
            }
            AddMemberInfo(DisplayGroupModel.Members, IsGroupOwner(userGroupDto.UserId));
        }
        /// <summary>
        /// This below method will add the meeting options to the members' context menus .
        /// </summary>
        /// <param name="callUserDtos"></param>
        /// <param name="isGroupOwner"></param>
        private void AddMemberInfo(List<CallUserDto>? callUserDtos, bool isGroupOwner)
        {
            // Each member's menu is built only once. A member that already has entries keeps them,
            // even if a later call passes a different isGroupOwner.
            if (callUserDtos == null) return;
            foreach (var item in callUserDtos)
            {
                if (item.ContextMenuCollection.Count == 0)
                {
                    item.ContextMenuCollection.AddRange(AddMemberMeetingOptions(isGroupOwner));
                }
            }
        }

        /// <summary>
        /// Unlike the group menus, each favourite's menu is replaced with a fresh list on every
        /// call, so repeated calls do not pile up entries. The loop runs over a ToList snapshot of
        /// the collection.
        /// </summary>
        public void UpdateFavouriteMoreOptions(ObservableCollection<FavouriteDto> favouriteNodeList, string videoCallName, string audioCallName)
        {
            if (favouriteNodeList == null) return;
            var favouriteList = favouriteNodeList.ToList();
            foreach (var item in favouriteList)
            {
                item.ContextMenuCollection = new();
                item.ContextMenuCollection.AddRange(AddGenericMeetingMenuItems(Constants.Chat, videoCallName, audioCallName));
            }
        }
        /// <summary>
        /// A null UserProfile makes the comparison value null, so the result is false.
        /// </summary>
        private bool IsGroupOwner(string? userId)
        {
            return userId.Equals(GlobalInstance.UserProfile?._id);
        }
        /// <summary>
        /// Replaces any earlier selection with a new list holding one entry that has only Id and
        /// Name set; with no selected member, the existing list is left as it was.
        /// </summary>
        private void UpdateSelectedGroupMember()
        {
            if (DisplayGroupModel?.SelectedMember != null)
            {
                GlobalInstance.UserNodeListSelected = new List<UserNodeDto>();
                GlobalInstance.UserNodeListSelected.Add(new UserNodeDto()
                {
                    Id = DisplayGroupModel.SelectedMember.UserId,
                    Name = DisplayGroupModel.SelectedMember.Name
                });
            }
        }
        /// <summary>
        /// Adds an owner entry only when the admin is not already among the members. When
        /// isCreatedUser is true, the entry shows "You", initials "Y" and a picture from ImageMeta.
        /// When it is false or null, the entry shows the owner's name, initials derived from it,
        /// and ProfilePicture, falling back to NoProfilePic.
        /// </summary>
        private void AddMembersToDisplayGroupModel(bool? isCreatedUser, bool isAdminAdded)
        {
            if (!isAdminAdded)
            {
                var callUser = new CallUserDto()
                {
                    Email = DisplayGroupModel.OwnerEmailId,
                    Initials = isCreatedUser.HasValue && isCreatedUser.Value ? "Y" : EntityUtility.GetInitialsFromName(DisplayGroupModel.OwnerName),
                    IsCloseVisible = false,
                    Name = $"{(isCreatedUser.HasValue && isCreatedUser.Value ? "You" : DisplayGroupModel.OwnerName)}",
                    IsAdminVisible = true,
                    ProfilePicture = isCreatedUser.HasValue && isCreatedUser.Value ?
                        ServiceUtility.GetProfilePictureFromImageMeta(DisplayGroupModel.ImageMeta) : DisplayGroupModel.ProfilePicture ?? Constants.NoProfilePic,
                    PhoneNo = DisplayGroupModel.OwnerPhoneNo,
                    TenantId = DisplayGroupModel.OwnerTenantId,
                    UserId = DisplayGroupModel.UserId,
                    IsLoginUser = isCreatedUser.HasValue && isCreatedUser.Value,
                };
                // Picture data is prepared before the entry is added, so the member enters the
                // list with it already set.
                callUser.UpdateProfilePicData();
                DisplayGroupModel.Members.Add(callUser);
            }
        }

        /// <summary>
        /// For the logged-in user, the picture comes from the current profile's imageMeta rather
        /// than from the member's own ImageMeta.
        /// </summary>
        private string GetProfilePicture(CallUserDto user) =>
            user.IsLoginUser ?
                        ServiceUtility.GetProfilePictureFromImageMeta(GlobalInstance.UserProfile?.imageMeta) :
                        ServiceUtility.GetProfilePictureFromImageMeta(user.ImageMeta);
    }
}
