/*
 * Handles the favourites and groups parts of the contacts tab: removing starred contacts, VC rooms
 * and groups, refreshing the statuses of starred contacts, and showing or selecting a group. A
 * removal goes from RemoveFavourite (after a yes/no dialog) or RemoveContactFavouriteAsync (no
 * dialog) into RemoveFavouriteInvoke, which calls the favourite model, updates local state per
 * resource type, shows a toast and broadcasts ContactRefresh("fabs"). These paths share the cached
 * GlobalInstance.AllFavouriteList, FavouriteContacts and SelectedFavouriteModel, so clearing the
 * cache changes what later lookups and reload checks see. Setting DisplayGroupModel, directly or
 * through SelectedGroupItem, recomputes visibility, favourite, admin and ongoing-call flags and
 * the member list in a fixed order.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;


using DorriVo.Common;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Meetings;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using NORVITRO.Services.Models;

#endregion

namespace NORVITRO.ViewModels.Contacts
{
    public partial class ContactsTabViewModel : BaseListingViewModel
    {
#region Methods
 
     /// <summary>
     /// Shows the loader for the whole operation and clears it in finally, so it is also cleared
     /// after the early return or an exception.
     /// </summary>
     private async Task RemoveFavourite(FavouriteDto selectedModel)
        {
            LoaderVisibility = true;
            try
            {
                // An already selected favourite wins over the argument; the parameter is used only
                // when nothing is selected yet.
                SelectedFavouriteModel = SelectedFavouriteModel ?? selectedModel;
                if (SelectedFavouriteModel == null || FavouriteContacts == null)
                {
                    return;
                }
                var resourceType = _favouriteModel.GetResourceType(SelectedFavouriteModel);
                var displayresourceName = ResourceName(resourceType);
                var resourceName = SelectedFavouriteModel?.Name;
                // The removal prompt is built by replacing the lowercase contact word in the
                // resource text with the lowercase display name. For types other than VC and
                // Group, ResourceName returns an empty string, so the word is simply removed.
                var function = await DialogService.ShowDialogYesNo(Resources.FavouriteRemove.Replace(Resources.strContact.ToLower(), displayresourceName.ToLower()), Resources.Unstar + " " + displayresourceName, Resources.strNo, Resources.StrYes);
                if (function == DialogResult.Yes)
                {
                    await RemoveFavouriteInvoke(resourceType, resourceName, SelectedFavouriteModel);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the caller sees a normal completion.
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, "RemoveFavourite", ex);
            }
            finally
            {
                LoaderVisibility = false;
            }
        }


        /// <summary>
        /// Applies the local side effects of a successful removal. Only VC and Group have cases;
        /// any other type changes no local state here, although the caller still shows the toast
        /// and sends the refresh.
        /// </summary>
        private async Task RemoveFavouriteBasedOnResourceType(FavouritesResourceType resourceType, TimeSpan diff)
        {
            switch (resourceType)
            {
                case FavouritesResourceType.VC:
                    SelectedVCRoomNode.IsFavourite = false;
                    _serviceUtility.TrackGAEvent(GAConstants.GA_VCProfile, GAConstants.GA_RemoveVCFavourites);
                    _serviceUtility.TrackGATiming(GAConstants.GA_VCProfile, GAConstants.GA_RemoveVCFavourites, diff);
                    break;
                case FavouritesResourceType.Group:
                    // Clearing the cache before reloading makes LoadFavouritesMethodIsValid stop
                    // treating the favourites as already loaded on non-OTT logins.
                    GlobalInstance.AllFavouriteList = null;
                    await LoadFavouritesMethod();
                    ResetVisibiltyFlags();
                    IsNoContactSvgVisible = true;
                    Messenger.Default.Send(new ContactRefresh("groups"));
                    _serviceUtility.TrackGAEvent(GAConstants.GA_GroupProfile, GAConstants.GA_GroupUnStarred);
                    _serviceUtility.TrackGATiming(GAConstants.GA_GroupProfile, GAConstants.GA_GroupUnStarred, diff);
                    break;
            }
        }


        /// <summary>
        /// Maps the enum name to a localized label. An unmatched type yields an empty string, not
        /// null.
        /// </summary>
        private string ResourceName(FavouritesResourceType resourceType)
        {
            var displayresourceName = string.Empty;
            switch (resourceType.ToString())
            {
                case "VC":
                    displayresourceName = Resources.strVC;
                    break;
                case "Group":
                    displayresourceName = Resources.strgroup;
                    break;
                default:
                    break;
            }
            return displayresourceName;
        }

        /// <summary>
        /// Reports whether a group removal has both the displayed group and the favourites list to
        /// work with.
        /// </summary>
        private bool RemoveGroupFromFavourite()
        {
            return DisplayGroupModel != null && FavouriteContacts != null;
        }

        /// <summary>
        /// Same check as for groups, but for the selected VC room.
        /// </summary>
        private bool RemoveVCRoomFromFavourite()
        {
            return SelectedVCRoomNode != null && FavouriteContacts != null;
        }

        /// <summary>
        /// Clears the flag on the first non-null selection only, checked in order: external
        /// contact, user node, phone contact. Only the external contact raises a change
        /// notification here.
        /// </summary>
        private void RemoveSelectedContactFromFavourite()
        {
            if (SelectedExternalContact != null)
            {
                SelectedExternalContact.IsFavourite = false;
                RaisePropertyChanged("SelectedExternalContact");
            }
            else if (SelectedUserNodeModel != null)
            {
                SelectedUserNodeModel.IsFavourite = false;
            }
            else if (SelectedPhoneContact != null)
            {
                SelectedPhoneContact.IsFavourite = false;
            }
        }

        /// <summary>
        /// Resolves SelectedFavouriteModel to the full contact, VC or group record in the cached
        /// favourites and converts it to the matching view model. The three flags are tested
        /// independently, so each flag that is set triggers its own branch.
        /// </summary>
        private void GetSelectedResource()
        {
            try
            {
                if (GlobalInstance.AllFavouriteList == null || SelectedFavouriteModel == null)
                {
                    return;
                }

                if (SelectedFavouriteModel.SingleCall)
                {
                    // OTT logins match contacts by userId, other logins by _id. If nothing
                    // matches, null is passed to the converter.
                    var tempUser = (!GlobalInstance.OTTLogin)
                        ? GlobalInstance.AllFavouriteList.contacts?.FirstOrDefault(x => x._id == SelectedFavouriteModel._Id)
                        : GlobalInstance.AllFavouriteList.contacts
                            .FirstOrDefault(x => x.userId == SelectedFavouriteModel._Id);
                    SelectedUserNodeModel = _globalSearchModel.ConvertContactToContactViewModel(tempUser);
                }

                if (SelectedFavouriteModel.IsVCRoom)
                {
                    var temp = GlobalInstance.AllFavouriteList.vcs.FirstOrDefault(x => x._id == SelectedFavouriteModel._Id);
                    SelectedVCRoomNode = _globalSearchModel.ConvertVCToVCRoomViewModel(temp);
                }

                if (SelectedFavouriteModel.IsGroupCall)
                {
                    var tempGroup = GlobalInstance.AllFavouriteList.groups.FirstOrDefault(x => x._id == SelectedFavouriteModel._Id);
                    DisplayGroupModel = _globalSearchModel.ConvertGroupToGroupViewModel(tempGroup);
                    // Runs group selection handling after DisplayGroupModel is set, so member
                    // details are computed for the newly resolved group.
                    GroupsSelectedMethod();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, "GetSelectedResource", ex);
            }
        }

        /// <summary>
        /// Copies presence statuses from a status response onto matching starred contacts. Users
        /// who are not favourites are ignored, and only the first favourite with a given id is
        /// updated.
        /// </summary>
        private void StarredParticipantsStatus(ResponseUserStatusDetail userList)
        {
            if (userList?.data == null)
            {
                return;
            }

            // Dispatcher.Invoke runs the update synchronously on the UI thread, where the bound
            // favourites items are updated.
            App.Current?.Dispatcher.Invoke(delegate
            {
                try
                {
                    if (FavouriteContacts == null || !FavouriteContacts.Any())
                    {
                        return;
                    }

                    foreach (var user in userList.data)
                    {
                        var favouriteContact = FavouriteContacts.FirstOrDefault(x => x._Id == user.userId);
                        if (favouriteContact != null)
                        {
                            favouriteContact.Status = user.status;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, "StarredParticipantsStatus", ex);
                }
            });
        }

        /// <summary>
        /// Returns false when a forced logout is under way or there is no access token. It also
        /// returns false on non-OTT logins when both the cache and FavouriteContacts already exist.
        /// OTT logins that pass the first check always return true.
        /// </summary>
        private bool LoadFavouritesMethodIsValid()
        {
            if (GlobalInstance.ForceLogOut || string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
            {
                return false;
            }

            if (!GlobalInstance.OTTLogin && GlobalInstance.AllFavouriteList != null && FavouriteContacts != null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Only turns the favourites tab on and never hides it; a null selection leaves the flag as
        /// it was.
        /// </summary>
        private void UpdateVisibiltyFlags()
        {
            if (_selectedFavouriteModel == null)
            {
                return;
            }

            IsFavouriteTabVisible = true;
        }

        private void ToastForAddOrRemoveFromFavourite(string resourceName, string message, string title)
        {
            var model = new ToastDisplayModel()
            {
                Name = resourceName,
                Mesage = message,
                Title = title,
            };
            // Broadcasts the toast model through the view model's messenger; showing it is up to
            // its subscribers.
            MessengerInstance.Send(model);
        }

        /// <summary>
        /// Reacts to add or remove requests from other screens. Messages from Recents or Meetings
        /// are ignored here.
        /// </summary>
        private async Task OnAddOrRemoveFavouriteContact(AddRemoveFaviouriteContactMessage msg)
        {
            if (msg.CallingScreen == ScreenNames.Recents || msg.CallingScreen == ScreenNames.Meetings)
            {
                return;
            }
            if (msg.IsAdd)
            {
                await AddContactToFavouriteAsync(msg.UserId);
            }
            else
            {
                await RemoveContactFavouriteAsync(msg.UserId);
            }
        }

        /// <summary>
        /// Removes without a confirmation dialog, and only when the user id is found in
        /// FavouriteContacts by _Id.
        /// </summary>
        private async Task RemoveContactFavouriteAsync(string userId)
        {
            var favouriteModel = FavouriteContacts?.FirstOrDefault(x => x._Id == userId);
            if (favouriteModel == null)
            {
                return;
            }

            var resourceType = _favouriteModel.GetResourceType(favouriteModel);
            var resourceName = favouriteModel.Name;
            await RemoveFavouriteInvoke(resourceType, resourceName, favouriteModel);
        }

        /// <summary>
        /// The resource type goes to the service as the lowercased enum name, e.g.
        /// FavouritesResourceType.Group becomes "group". ParseResult and the GA tracking run
        /// whatever the outcome. On failure the method returns false and leaves LoaderVisibility as
        /// it was.
        /// </summary>
        private async Task<bool> AddFavouriteInvoke(string selectedUserId, FavouritesResourceType resourceType, string resourceName)
        {
            var result = await _favouriteModel.CreateFavourite(selectedUserId, resourceType.ToString().ToLower(),
                GAConstants.GA_ContactProfile, GAConstants.GA_ContactStarred);
            await _serviceUtility.ParseResult(result, DialogService);

            this.TrackGABasedOnResourceType(resourceType);

            if (result != null && !result.HasError)
            {
                LoaderVisibility = false;
                ToastForAddOrRemoveFromFavourite(resourceName, Resources.FavouriteAdded,
                    Resources.strAddToFavourites);
                CommonUtility.TrackEvent("Create Favourite");
                Messenger.Default.Send(new ContactRefresh("fabs"));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shared by the dialog path and the message path. Local state is updated before the loader
        /// is hidden and the toast is shown.
        /// </summary>
        private async Task RemoveFavouriteInvoke(FavouritesResourceType resourceType, string resourceName, FavouriteDto selectedFavouriteModel)
        {
            var result = await _favouriteModel.RemoveFavourite(selectedFavouriteModel,
                GAConstants.GA_ContactProfile, GAConstants.GA_ContactUnstarred);
            await _serviceUtility.ParseResult(result, DialogService);
    
            if (result != null && !result.HasError)
            {
                // Elapsed time since HitStartTime is reported as GA timing, e.g. a start at
                // 10:00:00 and success at 10:00:02.5 gives 2.5 seconds.
                var diff = DateTime.Now - HitStartTime;
                await RemoveFavouriteBasedOnResourceType(resourceType, diff);
                LoaderVisibility = false;
                ToastForAddOrRemoveFromFavourite(resourceName, Resources.FavouriteRemoved, Resources.strRemoveFavourtiesTitle);
                Messenger.Default.Send(new ContactRefresh("fabs"));
            }
        }

   #endregion
        public ObservableCollection<UserGroupDto> UserGroupsList
        {
            get => _userGroupsList;
            set
            {
                _userGroupsList = value;
                RaisePropertyChanged("UserGroupsList");
            }
        }
        public int AllChannelCount
        {
            get => _channelCount;
            set
            {
                _channelCount = value;
                RaisePropertyChanged("AllChannelCount");
            }
        }
        public UserGroupDto SelectedGroupModel
        {
            get => _selectedGroupModel;
            set
            {
                _selectedGroupModel = value;
                RaisePropertyChanged("SelectedGroupModel");
            }
        }

        /// <summary>
        /// Setting this value resets the visibility flags and shows either the group tab (non-null)
        /// or the empty view (null). It then recomputes the favourite, admin and ongoing flags, the
        /// members and the more-options menu before notifying. With null, those helpers return
        /// early.
        /// </summary>
        public UserGroupDto DisplayGroupModel
        {
            get => _displayGroupModel;
            set
            {
                _displayGroupModel = value;
                ResetVisibiltyFlags();
                IsGroupsTabVisible = _displayGroupModel != null;
                IsGroupsEmptyVisible = !IsGroupsTabVisible;
                UpdateDisplayGroupFlags();
                UpdateDisplayMembers();
                UpdateGroupsMoreOptions(DisplayGroupModel);
                RaisePropertyChanged("DisplayGroupModel");
            }
        }

        public bool ChannelAdmin
        {
            get => _channelAdmin;
            set
            {
                _channelAdmin = value;
                RaisePropertyChanged("ChannelAdmin");
            }
        }

        public bool ChannelMember
        {
            get => _channelMember;
            set
            {
                _channelMember = value;
                RaisePropertyChanged("ChannelMember");
            }
        }

        /// <summary>
        /// Forwards to DisplayGroupModel, so picking a list item triggers all of the display group
        /// side effects.
        /// </summary>
        public UserGroupDto SelectedGroupItem
        {
            get => _selectedGroupItem;
            set
            {
                _selectedGroupItem = value;
                DisplayGroupModel = _selectedGroupItem;
                RaisePropertyChanged("SelectedGroupItem");
            }
        }

        #region Commands

        /// <summary>
        /// Each getter returns a new RelayCommand with no CanExecute. GroupCalling(true) backs the
        /// call without video, and GroupCalling(false) backs the video call.
        /// </summary>
        public ICommand GroupMembersCallWithVideoCommand =>
            new RelayCommand(async () => await VideoCallingGroupMembers(false));
        public ICommand GroupCallWithOutVideoCommand => new RelayCommand(async () => await GroupCalling(true));
        public ICommand GroupCallVideoCommand => new RelayCommand(async () => await GroupCalling(false));
        public ICommand JoinOngoingGroupCallCommand => new RelayCommand(() => JoinOngoingGroupCall());
        public ICommand ProfileViewCommand => new RelayCommand(() => ProfileCommand());

        #endregion

        #region Functions

        /// <summary>
        /// Does nothing unless the add-users panel is visible. Otherwise it toggles
        /// SelectedGroupModel in the selection and refreshes the participant count, then the
        /// display group's members.
        /// </summary>
        public void GroupsSelectedMethod()
        {
            try
            {
                if (!IsAddUsersVisible)
                {
                    return;
                }
                if (SelectedGroupModel != null)
                {
                    UpdateSelectedUsersDetails();
                }

                var params_values = GetSelectedUserCount(GlobalInstance.UserNodeListSelected,
                    GlobalInstance.GroupsListSelected);
                // A positive count is shown as text (3 becomes "3"); zero or less shows an empty
                // string instead of "0".
                ParticipantCountText = params_values > 0 ? params_values.ToString() : string.Empty;
                if (DisplayGroupModel != null)
                {
                    UpdateDisplayMembersInfo();
                }
                UpdateDisplayMembers();
                PrePareGroupModel();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_GroupsTab, "GroupsSelectedMethod", ex);
            }
        }

        /// <summary>
        /// Toggles a group in the selection. It is added only when not flagged as selected and its
        /// id is absent from GroupsListSelected. In every other case, all entries with that id and
        /// its chip are removed, so a stale list entry is cleared, not duplicated.
        /// </summary>
        private void UpdateSelectedUsersDetails()
        {
            GlobalInstance.GroupsListSelected = GlobalInstance.GroupsListSelected ?? new List<UserGroupDto>();
            SelectedUsers = SelectedUsers ?? new ObservableCollection<SelectedParticipantDto>();
            if (!SelectedGroupModel.IsSelected && !GlobalInstance.GroupsListSelected.Any(x => x.Id == SelectedGroupModel.Id))
            {
                SelectedGroupModel.IsSelected = true;
                GlobalInstance.GroupsListSelected.Add(SelectedGroupModel);
                SelectedUsers.Add(new SelectedParticipantDto() { Id = SelectedGroupModel.Id, Name = SelectedGroupModel.Title, IsContact = false, IsGroup = true ,IsVCRoom=false});
            }
            else
            {
                SelectedGroupModel.IsSelected = false;
                GlobalInstance.GroupsListSelected.RemoveAll(x => x.Id == SelectedGroupModel.Id);
                var temp = SelectedUsers.FirstOrDefault(x => x.Id == SelectedGroupModel.Id);
                if (temp != null)
                {
                    SelectedUsers.Remove(temp);
                }
            }
        }

        private void UpdateDisplayMembersInfo()
        {
            DisplayGroupModel.Members = DisplayGroupModel.Members ?? new List<CallUserDto>();
            if (DisplayGroupModel.Members == null)
            {
                return;
            }
            // Duplicates are removed with CallUserViewModelComparer before the members are
            // enriched, so each member is processed once.
            DisplayGroupModel.Members = DisplayGroupModel.Members.Distinct(new CallUserViewModelComparer()).ToList();
            foreach (var members in DisplayGroupModel.Members)
            {
                members.Initials = EntityUtility.GetInitialsFromName(members?.Name);
                members.FillBrush = EntityUtility.GetRandomColourForEllipse(members?.Name);
                members.IsLoginUser = members.UserId.Equals(GlobalInstance.UserProfile?._id);
                // OTT logins look up names by UserId; otherwise by Id, falling back to UserId when
                // Id is null.
                var memberInfo = GlobalInstance.OTTLogin ? members.UserId : (members.Id ?? members.UserId);
                var nameInfo = _serviceUtility.GetOttUserName(memberInfo);
                // The existing name is kept when the lookup returns null or empty.
                members.Name = !string.IsNullOrEmpty(nameInfo) ? nameInfo : members.Name;
                members.ProfilePicture = GetProfilePicture(members);
                members.UpdateProfilePicData(false);
            }
        }

        /// <summary>
        /// Adds the owner entry when the group has an owner name and no member is already displayed
        /// as "You". The name check keeps repeated calls from adding the owner twice.
        /// </summary>
        private void UpdateDisplayMembers()
        {
            if (DisplayGroupModel == null)
            {
                return;
            }
            var isAuthor = DisplayGroupModel?.UserId.Equals(GlobalInstance.UserProfile?._id);
            var isAuthorVisible = DisplayGroupModel?.Members?.Any(x => x.Name == "You") == true;
            if (!string.IsNullOrWhiteSpace(DisplayGroupModel?.OwnerName) && !isAuthorVisible == true)
            {
                // Passes whether the current user authored the group and whether any member
                // already has IsAdminVisible set.
                AddMembersToDisplayGroupModel(isAuthor, DisplayGroupModel?.Members?.Where(x=>x.IsAdminVisible)?.Any() == true);
            }
        }

        /// <summary>
        /// Updates flags on the backing field, so the DisplayGroupModel setter is not re-entered.
        /// </summary>
        private void UpdateDisplayGroupFlags()
        {
            if (_displayGroupModel == null)
            {
                return;
            }

            // Favourite, admin and member flags change only when cached favourite groups exist;
            // otherwise they keep their previous values. Admin and member are always opposites
            // when set here.
            if (GlobalInstance.AllFavouriteList?.groups != null)
            {
                _displayGroupModel.IsFavourite = GlobalInstance.AllFavouriteList.groups.Any(x => x._id == _displayGroupModel.Id);
                ChannelAdmin = _displayGroupModel.UserId == GlobalInstance.UserProfile._id;
                ChannelMember = _displayGroupModel.UserId != GlobalInstance.UserProfile._id;
            }

            // Ongoing calls count only with multi-device support. A dashboard meeting for this
            // group counts as ongoing when its start and end time-of-day strings are equal (e.g.
            // both "10:15:00"). ToLongTimeString drops the date and uses the current culture's
            // format.
            if (GlobalInstance.AppConfig != null && GlobalInstance.AppConfig.multiDeviceCallSupport)
            {
                _displayGroupModel.IsOngoingCall = GlobalInstance.DashBoardMeetingDetails != null &&
                                                   GlobalInstance.DashBoardMeetingDetails.Any(x =>
                                                       x.groupId == _displayGroupModel.Id &&
                                                       x.startTime.ToLongTimeString() ==
                                                       x.endTime.ToLongTimeString());
            }
            else
            {
                _displayGroupModel.IsOngoingCall = false;
            }
        }
        #endregion
    }
}
