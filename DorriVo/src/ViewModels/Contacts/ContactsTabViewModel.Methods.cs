/*
 * Handles selecting and deselecting people, video-conference rooms and groups in the contacts tab,
 * and rebuilds the contact lists shown there. Selections are kept in shared GlobalInstance lists
 * (UserNodeListSelected, VCListSelected, GroupsListSelected) and mirrored in SelectedUsers for
 * display. The toggle methods read their target from a Selected... property, so callers set that
 * property before the call and clear it afterwards, as RemoveSelectedUsersExecution does.
 * UserNodeSelectedMethod checks the role and duplicate invites, toggles the user, then recounts
 * participants. After a list is rebuilt, RetainUsersSelected marks entries that are already
 * selected, matching them by id, email or phone number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.Services;

namespace NORVITRO.ViewModels.Contacts
{
    public partial class ContactsTabViewModel
    {
        /// <summary>
        /// Sets MailAddress to a mailto link and IsValidMailAddress to true only when the input is
        /// non-empty, is not made up only of digits after trimming, and passes the format check.
        /// For example, "12345" is rejected before the format check runs. On any rejection
        /// MailAddress keeps its previous value.
        /// </summary>
        private void GetMailAddress(string EmilAddress)
        {
            try
            {
                if (!string.IsNullOrEmpty(EmilAddress)
                    && !EmilAddress.Trim().All(char.IsDigit))
                {
                    if (CustomValidation.IsValidEmailFormat(EmilAddress))
                    {
                        MailAddress = "mailto: " + EmilAddress;
                        IsValidMailAddress = true;
                    }
                    else
                    {
                        IsValidMailAddress = false;
                    }
                }
                else
                {
                    IsValidMailAddress = false;
                }
            }
            catch (Exception e)
            {
                // An exception during validation is logged and treated as an invalid address.
                Logger.Instance.LogError(_entityIdentification, e.ToString(), nameof(GetMailAddress));
                IsValidMailAddress = false;
            }
        }

        /// <summary>
        /// Removes one entry from the selected-participants strip. The entry's flags decide which
        /// global list the node is looked up in. The node is held in the matching Selected...
        /// property while the handler runs and is then cleared. A null parameter or a blank Id does
        /// nothing.
        /// </summary>
        private void RemoveSelectedUsersExecution(SelectedParticipantDto parameter)
        {
            if (string.IsNullOrWhiteSpace(parameter?.Id))
            {
                return;
            }

            if (parameter.IsContact)
            {
                // The node comes from UserNodeListSelected, so once IsSelected is false,
                // AddOrUpdateSelectedUserToList takes its removal branch. The shared participant
                // list is pruned before that call.
                SelectedUserNodeModel = GlobalInstance.UserNodeListSelected.FirstOrDefault(x => x.Id == parameter.Id);
                RemoveSelectedParticipants(parameter);
                SelectedUserNodeModel.IsSelected = false;
                UserNodeSelectedMethod(remove: true);
                SelectedUserNodeModel = null;
                return;
            }

            if (parameter.IsVCRoom)
            {
                // Rooms and groups follow the same order: look up the node, clear IsSelected, call
                // the handler, then reset the property to null.
                SelectedVCRoomNode = GlobalInstance.VCListSelected.FirstOrDefault(x => x.Id == parameter.Id);
                SelectedVCRoomNode.IsSelected = false;
                VCSelectedMethod(remove: true);
                SelectedVCRoomNode = null;
                return;
            }

            if (parameter.IsGroup)
            {
                SelectedGroupModel = GlobalInstance.GroupsListSelected.FirstOrDefault(x => x.Id == parameter.Id);
                SelectedGroupModel.IsSelected = false;
                GroupsSelectedMethod();
                SelectedGroupModel = null;
            }
        }

        /// <summary>
        /// User Search
        /// </summary>
        protected async Task SearchUserNodeMethod(bool searchAll = false, bool isLoaderRequired = true)
        {
            // The people search proper: with no search text the People list is filled from the
            // loaded directory, otherwise from the global search.
            await SearchUserNodeMethod(isLoaderRequired);
        }

        /// <summary>
        /// Replaces the People list with a new collection that holds only the chosen search result,
        /// marked as selected. A null argument leaves the list empty.
        /// </summary>
        public void SelectConatctSearchItem(UserNodeDto userNodeViewModel)
        {
            UserNodeList = new ObservableCollection<UserNodeDto>();
            if (userNodeViewModel != null)
            {
                UserNodeList.Add(userNodeViewModel);
                UserNodeList.FirstOrDefault(x => x.Id == userNodeViewModel.Id).IsSelected = true;
            }
        }

        /// <summary>
        /// Loads all the phone and external contacts
        /// </summary>
        /// <param name="searchAll"></param>
        /// <param name="isLoaderRequired"></param>
        public void LoadAllContactsMethod(bool searchAll = false, bool isLoaderRequired = true)
        {
            try
            {
                // The finally block hides the loader only if this call turned it on.
                LoaderVisibility = isLoaderRequired;

                // With no access token or a forced logout, the method returns early. The finally
                // block still runs and hides the loader.
                if (IsForceLogOut())
                {
                    return;
                }

                #region Load contacts

                // Phone contacts are copied first, external contacts are appended, and the
                // combined list is sorted by Name. For example, phone ["Zoe"] plus external
                // ["Adam"] gives ["Adam", "Zoe"].
                PhoneContactsNodeList = new ObservableCollection<UserNodeDto>();

                if (GlobalInstance.AllPhoneContactList?.Any() == true)
                {
                    PhoneContactsNodeList = new ObservableCollection<UserNodeDto>(GlobalInstance.AllPhoneContactList);
                }

                if (ExternalContacts?.Any() == true)
                {
                    PhoneContactsNodeList.AddRange(ExternalContacts);
                }

                if (PhoneContactsNodeList?.Any() == true)
                {
                    PhoneContactsNodeList = new ObservableCollection<UserNodeDto>(PhoneContactsNodeList.OrderBy(i => i.Name));
                }

                UpdateContactsMoreOptions(PhoneContactsNodeList);

                #endregion
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the list keeps whatever state it reached.
                Logger.Instance.Error(_entityIdentification,
                          GAConstants.GA_MembersToGroup,
                          GAConstants.GA_MembersToGroup,
                          ex);
            }
            finally
            {
                if (isLoaderRequired)
                {
                    LoaderVisibility = false;
                }
            }
        }

        /// <summary>
        /// Works like SelectConatctSearchItem but also records the item in SelectedPhoneContact.
        /// </summary>
        public void SelectPhoneContactsSearchItem(UserNodeDto userNodeViewModel)
        {
            PhoneContactsNodeList = new ObservableCollection<UserNodeDto>();

            if (userNodeViewModel != null)
            {
                PhoneContactsNodeList.Add(userNodeViewModel);
                PhoneContactsNodeList.FirstOrDefault(x => x.Id == userNodeViewModel.Id).IsSelected = true;
                SelectedPhoneContact = userNodeViewModel;
            }
        }

        /// <summary>
        /// User  Node Selected
        /// </summary>
        public void UserNodeSelectedMethod(bool remove = false, bool fromMeetingInvite = false)
        {
            try
            {
                // When the role check fails, nothing is toggled and the count is not refreshed.
                if (!RoleBasedCallValidation(remove))
                {
                    return;
                }

                // With no node set, only the participant count and visibility are recomputed.
                if (SelectedUserNodeModel != null)
                {
                    GlobalInstance.UserNodeListSelected ??= new List<UserNodeDto>();
                    SelectedUsers ??= new ObservableCollection<SelectedParticipantDto>();
                    // For a duplicate invite, a dialog is shown and the search text is cleared.
                    // The method returns without toggling or recounting.
                    if (IsInvitedUserExists(remove, fromMeetingInvite))
                    {
                        DialogService.ShowOkDialog(string.Format(Resources.InvitedUserExists,
                            SelectedUserNodeModel.Name), Resources.strInvite);
                        UserSearchText = string.Empty;
                        return;
                    }

                    AddOrUpdateSelectedUserToList();
                }

                AssignValuesForUserNodeList();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification,
                           GAConstants.GA_MembersToGroup,
                           GAConstants.GA_addmembertogroup,
                           ex);
            }
        }

        private void RetainUsersSelected()
        {
            // AddedUsersVisible reads the current IsStartConferenceButtonVisible. So while the
            // add-users panel is shown, the button stays visible only if it already was and at
            // least one user or room is selected.
            IsStartConferenceButtonVisible = (GlobalInstance.UserNodeListSelected?.Count > 0 ||
                                              GlobalInstance.VCListSelected?.Count > 0) && AddedUsersVisible();

            //For direct chat and channels participants are selected
            if (GlobalInstance.SelectedParticipants?.Count > 0)
            {
                // Participants handed over from direct chat or channels are applied to the list.
                RetainSelectedContacts();
            }

            //for meetings
            List<UserNodeDto> alreadyAddedUsersDetails = GlobalInstance.UserNodeListSelected;
            if (alreadyAddedUsersDetails != null && alreadyAddedUsersDetails.Any())
            {
                RetainSelectedByEmailOrPhone(alreadyAddedUsersDetails);
            }
        }

        /// <summary>
        /// Returns true when the add-users panel is hidden, or when the start button is already
        /// visible.
        /// </summary>
        private bool AddedUsersVisible() => !IsAddUsersVisible ||
                      IsStartConferenceButtonVisible;

        /// <summary>
        /// If AllUserNodeList is null, UserNodeList keeps its old contents. The current user is
        /// then removed, the page counter is reset to 0 and the list scrolls to the top, so paging
        /// starts again.
        /// </summary>
        private void PrepareUserNodeList()
        {
            IsPeopleSearchCloseVisible = false;

            if (GlobalInstance.AllUserNodeList != null)
            {
                UserNodeList = new ObservableCollection<UserNodeDto>(GlobalInstance.AllUserNodeList);
            }
            RemoveCurrentUser();
            UpdateContactsMoreOptions(UserNodeList);
            _peoplePageCount = 0;
            _scrollLoadPeople?.ScrollToTop();
        }

        private void PostUserSearchAction()
        {
            RetainUsersSelected();
            // Opens the autofill panel when the list is null or empty, or when search text is
            // present.
            if (UserNodeList?.Any() != true ||
                !string.IsNullOrWhiteSpace(UserSearchText))
            {
                IsAutoFillPanelOpen = true;
            }

            // A null list gives null == 0, which is false, so the SVG shows only for an existing,
            // empty list.
            ContactsSvgVisibility = UserNodeList?.Count() == 0;
        }

        public string GetSearchType()
        {
            // The users category is included only when the global login flag is true.
            if (!GlobalInstance.NORVITROLogin)
            {
                return "contacts,contacts_ex";
            }

            return "contacts,users,contacts_ex";
        }

        private void AddOrUpdateSelectedUserToList()
        {
            // Adds the user only when the node is not flagged and its Id is not already in the
            // global list. Otherwise it removes the user, so a node already flagged as selected is
            // always treated as a removal.
            if (!SelectedUserNodeModel.IsSelected && !GlobalInstance.UserNodeListSelected.Any(x => x.Id == SelectedUserNodeModel.Id))
            {
                SelectedUserNodeModel.IsSelected = true;
                // Id is replaced by UserId when UserId is present, so the chip Id, the global list
                // and later lookups all use the same key.
                SelectedUserNodeModel.Id = SelectedUserNodeModel.UserId ?? SelectedUserNodeModel.Id;
                GlobalInstance.UserNodeListSelected.Add(SelectedUserNodeModel);

                SelectedUsers.Add(new SelectedParticipantDto
                {
                    Id = SelectedUserNodeModel.Id,
                    Name = SelectedUserNodeModel.Name,
                    IsContact = true,
                    IsGroup = false,
                    IsVCRoom = false,
                    PhoneNo = SelectedUserNodeModel.PhoneNo,
                    TenantId = SelectedUserNodeModel.TenantId,
                    ProfilePicture = SelectedUserNodeModel.ProfilePicture
                });

                SelectedContactsScroll?.ScrollToEnd();
            }
            else
            {
                SelectedUserNodeModel.IsSelected = false;

                // RemoveAll drops every entry with that Id, including duplicates.
                GlobalInstance.UserNodeListSelected.RemoveAll(x => x.Id == SelectedUserNodeModel.Id);

                SelectedParticipantDto existingItem = SelectedUsers.FirstOrDefault(x => x.Id == SelectedUserNodeModel.Id);
                if(existingItem != null)
                {
                    SelectedUsers.Remove(existingItem);
                }

                // Deselecting a user also removes that user from the currently selected group's
                // members.
                UpdateSelectedGroupModel();
            }
        }

        private void UpdateSelectedGroupModel()
        {
            if (SelectedGroupModel != null)
            {
                CallUserDto givenGroupMember = SelectedGroupModel.Members.FirstOrDefault(x => x.UserId == SelectedUserNodeModel.Id);
                if(givenGroupMember != null)
                {
                    SelectedGroupModel.Members.Remove(givenGroupMember);
                }
            }
        }

        private void RetainSelectedContacts()
        {
            GlobalInstance.UserNodeListSelected ??= new List<UserNodeDto>();
            // Skips participants with no userId and the signed-in user. A list entry is only
            // flagged if its id is not already in the selected list.
            foreach (Participant selectedUser in GlobalInstance.SelectedParticipants)
            {
                if (!string.IsNullOrWhiteSpace(selectedUser.userId)
                    && selectedUser.userId != GlobalInstance.UserProfile._id)
                {
                    UserNodeDto userNodeDto = UserNodeList.FirstOrDefault(x => x.Id == selectedUser.userId);
                    if (userNodeDto != null
                        && !GlobalInstance.UserNodeListSelected.Any(x => x.Id == selectedUser.userId))
                    {
                        userNodeDto.IsSelected = true;
                    }
                }
            }

            // SelectedParticipants is emptied so the handed-over participants are applied only
            // once.
            GlobalInstance.SelectedParticipants = new List<Participant>();
        }

        private void RetainSelectedByEmailOrPhone(
            List<UserNodeDto> selectedUserDetails)
        {
            foreach (UserNodeDto selectedUser in selectedUserDetails)
            {
                // An email match takes precedence. The phone number is tried only when the email
                // is empty or matches nothing. Only the first matching entry is flagged.
                if (!string.IsNullOrEmpty(selectedUser.Email) &&
                    UserNodeList.Any(x => x.Email == selectedUser.Email))
                {
                    UserNodeList.FirstOrDefault(x => x.Email == selectedUser.Email).IsSelected = true;
                }
                else if (!string.IsNullOrEmpty(selectedUser.PhoneNo) &&
                         UserNodeList.Any(x => x.PhoneNo == selectedUser.PhoneNo))
                {
                    UserNodeList.FirstOrDefault(x => x.PhoneNo == selectedUser.PhoneNo).IsSelected = true;
                }
            }
        }

        private void ResetContactsSelection()
        {
            if (!GlobalInstance.OTTLogin)
            {
                //Reset Contacs Selection
                if (UserNodeList?.Any() == true
                    && string.IsNullOrWhiteSpace(UserSearchText)
                    && GlobalInstance.UserNodeListSelected?.Any() == false)
                {
                    UserNodeList.ToList().ForEach(x => x.IsSelected = false);
                }
            }
        }

        private void RemoveSelectedParticipants(SelectedParticipantDto parameter)
        {
            if (GlobalInstance.SelectedParticipants != null
                && GlobalInstance.SelectedParticipants.Count > 0)
            {
                GlobalInstance.SelectedParticipants.RemoveAll(x => x._id == parameter.Id);
            }
        }

        private bool IsForceLogOut()
        {
            // Returns true when the access token is null or empty, or when a forced logout is
            // pending.
            if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken) ||
                GlobalInstance.ForceLogOut)
            {
                return true;
            }

            return false;
        }

        private void AssignValuesForUserNodeList()
        {
            // Counts users and rooms together; for example, 2 users and 1 room give "3". A count
            // of 0 gives empty text and hides the start button.
            int userCount = (GlobalInstance.UserNodeListSelected?.Count ?? 0) +
                            (GlobalInstance.VCListSelected?.Count ?? 0);

            ParticipantCountText = userCount > 0 ? userCount.ToString() : string.Empty;

            IsStartConferenceButtonVisible = userCount > 0;

            RaisePropertyChanged(nameof(SelectedUsers));

            // After a pick made from search results, both the list and the search text are
            // cleared. The autofill panel stays open only while nothing is selected.
            if (!string.IsNullOrEmpty(UserSearchText))
            {
                UserNodeList = null;
                UserSearchText = string.Empty;
                IsAutoFillPanelOpen = SelectedUsers.Count <= 0;
            }
        }

        private bool IsInvitedUserExists(bool remove, bool fromMeetingInvite)
        {
            if (fromMeetingInvite)
            {
                // The meeting is found by matching the id of GlobalInstance.SelectedMeeting.
                DashboardMeeting meeting =
                    GlobalInstance?.CalendarDashBoardMeetingDetails?.FirstOrDefault(x => x._id == GlobalInstance
                        ?.SelectedMeeting._id);

                // The general invited-user check runs first. When adding, a user already among the
                // meeting's participants, matched by UserId, also counts as existing.
                if (InvitedUserExistsCheck(remove))
                {
                    return true;
                }

                if (!remove &&
                    meeting?.participants?.Any(x => x.userId == SelectedUserNodeModel.UserId) == true)
                {
                    return true;
                }

                return false;
            }
            // Outside meeting invites, only the general check applies.
            return InvitedUserExistsCheck(remove);
        }
    }
}
