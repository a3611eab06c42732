/*
 * Runs one popup that collects selected users and then creates or edits a group, starts a new
 * chat, or invites users into the open chat thread. The save command enters ChannelPopUPExecution,
 * which checks its inputs and then picks a path from the mode flags in this order: IsNewChat, then
 * IsChatInviteOthers, then IsChannelCreate. The chat paths build DTOs and publish them through
 * Messenger.Default. The group paths fill UserGroupViewModel and call the overridden
 * CreateUpdateGroupDetails, which on success resets the popup and either opens a chat for the
 * group or broadcasts a ContactRefresh. State is shared with the base class (SelectedUsers,
 * SelectedGroupModel) and with GlobalInstance, so the mode flags must be set before the command
 * runs.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Entities.DTOs;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using log4net;
using DorriVo.Constant;
using System;
using System.Collections.Generic;
using DorriVo.Common;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Entities.DTOs.Chat;
using System.Text;
using DorriVo.Common.Properties;
using DorriVo.Entities.Messages;
using NORVITRO.ViewModels.Contacts;


namespace NORVITRO.ViewModels.Contacts
{
    public class ChannelCreateOrEditViewModel : DirectoryAndChannelViewModel
    {
        /// <summary>
        /// Holds the same groups model that is passed to the base constructor.
        /// </summary>
        private readonly IGroupsModel _groupsModel;
        private string channelHeaderText;
        public string ChannelHeaderText { get { return channelHeaderText; } set { channelHeaderText = value; RaisePropertyChanged(nameof(ChannelHeaderText)); } }

        private bool _isAutoFillStayOpen;

        public bool IsAutoFillStayOpen
        {
            get { return _isAutoFillStayOpen; }
            set { _isAutoFillStayOpen = value; RaisePropertyChanged(nameof(IsAutoFillStayOpen)); }
        }

        private string saveBtnText;             
        public string SaveBtnText { get { return saveBtnText; } set { saveBtnText = value; RaisePropertyChanged(nameof(SaveBtnText)); } }

        private string channelText;             
        /// <summary>
        /// Besides raising its own change, the setter keeps IsChannelPropChanged equal to whether
        /// the name is non-empty, so clearing the text also sets it to false.
        /// </summary>
        public string ChannelText { get { return channelText; } set { channelText = value; RaisePropertyChanged(nameof(ChannelText)); IsChannelPropChanged = !string.IsNullOrEmpty(ChannelText); } }
        public UserGroupDto UserGroupViewModel { get; set; }
    
        /// <summary>
        /// One static identity shared by every instance and passed to each Logger.Instance.Error
        /// call here.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(ChannelCreateOrEditViewModel) };
        

        private bool isChannelCreate;             
        /// <summary>
        /// The setter also raises IsInviteHeaderVisible, so bindings re-read that property even
        /// though its value lives in its own field.
        /// </summary>
        public bool IsChannelCreate { get { return isChannelCreate; } set 
                { 
                    isChannelCreate = value;
                    RaisePropertyChanged(nameof(IsChannelCreate));
                    RaisePropertyChanged(nameof(IsInviteHeaderVisible));
                }
            }

        private bool _isChannelCreateAndChat;
        public bool IsChannelCreateAndChat { get { return _isChannelCreateAndChat; } set { _isChannelCreateAndChat = value; RaisePropertyChanged(nameof(IsChannelCreateAndChat)); } }

        private bool isInviteHeaderVisible;             
        public bool IsInviteHeaderVisible { get { return isInviteHeaderVisible; } set { isInviteHeaderVisible = value; RaisePropertyChanged(nameof(IsInviteHeaderVisible)); } }
        
        private bool isAddMemberVisible;             
        public bool IsAddMemberVisible { get { return isAddMemberVisible; } set { isAddMemberVisible = value; RaisePropertyChanged(nameof(IsAddMemberVisible)); } }
        
        private string inviteHeader;             
        public string InviteHeader { get { return inviteHeader; } set { inviteHeader = value; RaisePropertyChanged(nameof(InviteHeader)); } }
        /// <summary>
        /// Starts as "*", the string form of a star-sized WPF grid length.
        /// </summary>
        private string usersSelectionGridHeight= "*";
        public string UsersSelectionGridHeight { get { return usersSelectionGridHeight; } set { usersSelectionGridHeight = value; RaisePropertyChanged(nameof(UsersSelectionGridHeight)); } }             

        /// <summary>
        /// A new RelayCommand is built on every read. The async lambda is fire-and-forget, so
        /// failures are handled only by the try/catch inside ChannelPopUPExecution.
        /// </summary>
        public ICommand CreateChannelPopUPCommand => new RelayCommand(async () => await ChannelPopUPExecution());
        public ICommand CancelChannelPopUPCommand => new RelayCommand(() => CancelPopUPExecution());

        private bool _isChatInviteOthers;   
        public bool IsChatInviteOthers 
        { 
            get { return _isChatInviteOthers; }
            set { _isChatInviteOthers = value; RaisePropertyChanged(nameof(IsChatInviteOthers)); }
        }

        private bool _isNewChat;
        public bool IsNewChat
        {
            get { return _isNewChat; }
            set { _isNewChat = value; RaisePropertyChanged(nameof(IsNewChat)); }
        }

        private bool isShowCreateDetails;
        public bool IsShowCreateDetails
        {
            get { return isShowCreateDetails; }
            set { isShowCreateDetails = value; RaisePropertyChanged(nameof(IsShowCreateDetails)); }
        }

        private bool isChannelPropChanged;

        public bool IsChannelPropChanged
        {
            get { return isChannelPropChanged; }
            set { isChannelPropChanged = value; RaisePropertyChanged(nameof(IsChannelPropChanged)); }
        }

        private bool isFromRecentsPage;
        public bool IsFromRecentsPage
        {
            get { return isFromRecentsPage; }
            set { isFromRecentsPage = value; RaisePropertyChanged(nameof(IsFromRecentsPage)); }
        }

        public ChannelCreateOrEditViewModel(IConferenceService conferenceService, IGlobalSearchModel globalSearchModel,
            IFavouriteModel favouriteModel, IExternalContactsModel externalContactsModel, IVCModel vCModel,
            IContactsModel contactsModel, IDialogService dialogService, ISocketService socketService,
            IDirectCallingModel directCallingModel, IServiceUtility serviceUtility, IJoinMeetingModel joinMeetingModel,
            IGroupsModel groupsModel)
            : base(conferenceService, globalSearchModel, favouriteModel, externalContactsModel, vCModel,
                  contactsModel, dialogService, socketService, directCallingModel, serviceUtility, joinMeetingModel,
                  groupsModel)
        {
            _groupsModel = groupsModel;
        }

        /// <summary>
        /// Clears the selection, the name and header texts, the global selection and
        /// ChannelCreationOn, then closes the overlay. The successful chat and group paths call
        /// this too, so anything added here also runs after a save. It does not reset IsNewChat or
        /// IsChatInviteOthers, so callers clear those themselves.
        /// </summary>
        private void CancelPopUPExecution()
        {
            UserNodeList = null;
            ChannelText = string.Empty;
            ChannelHeaderText= string.Empty;
            SaveBtnText = string.Empty;
            SelectedGroupModel = null;
            SelectedUsers = new ObservableCollection<SelectedParticipantDto>();
            GlobalInstance.UserNodeListSelected = null;
            IsAutoFillStayOpen = false;
            GlobalInstance.ChannelCreationOn = false;
            CloseOverlayViews(false);
        }

        /// <summary>
        /// Returns true for a null or empty selection after starting an OK dialog. The dialog is
        /// not awaited, so callers return at once.
        /// </summary>
        private bool IsEmptySelectedUsers()
        {
            if (SelectedUsers == null || !SelectedUsers.Any())
            {
                DialogService.ShowOkDialog(string.Format(Resources.NoUsersSelected), Resources.strChat, true);
                return true;
            }
            return false;
        }

        private async Task ChannelPopUPExecution()
        {
            try
            {
                // Text still in the search box means a typed name was never turned into a selected
                // user, so the save is refused before any other check.
                if (!string.IsNullOrEmpty(UserSearchText))
                {
                    IsAutoFillPanelOpen = false;
                    await DialogService.ShowOkDialog(Resources.CreateGroupFailedUserNotExists, Resources.UpdateGroupLabel, false);
                    return;
                }
                if (!IsConnectedToInternet(true))
                    return;
                HitStartTime = DateTime.Now;
                // The chat modes take priority over the group modes; each one returns without
                // touching UserGroupViewModel.
                if (IsNewChat)
                {
                    CreateNewChat();
                    return;
                }
                else if (IsChatInviteOthers)
                {
                    InviteOthers();
                    return;
                }
                // Set back to true either by the CreateUpdateGroupDetails override or by the catch
                // block, so it stays false only while the save is in progress.
                IsChannelPropChanged = false;
                // Stays empty on create. On edit it collects the names of members added to the
                // group, which are passed on to the base save.
                List<string> newAddedMember = new List<string>();
                if (IsChannelCreate)
                {
                    PrepareGroupModelForCreate();
                }
                else
                {
                    PrepareGroupModelForEdit(newAddedMember);
                }
                // A null name becomes empty and is then trimmed, e.g. "  Sales  " becomes "Sales".
                UserGroupViewModel.Title = ChannelText ?? string.Empty;
                UserGroupViewModel.Title = UserGroupViewModel.Title.Trim();
                UserGroupViewModel.UpdateProfilePicData(false);
                await CreateUpdateGroupDetails(UserGroupViewModel, false, newAddedMember);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_GroupsTab, GAConstants.GA_MembersToGroup, e, null, nameof(ChannelPopUPExecution));
                await DialogService.ShowOkDialog(Resources.GeneralErrorMsg, Resources.GeneralErrorMessage, true);
                // Restores the flag cleared before the save, because the override that would set
                // it did not finish.
                IsChannelPropChanged = true;
            }
        }

        /// <summary>
        /// UserGroupViewModel ends up as the same object as SelectedGroupModel, so new members are
        /// added straight into the selected group's list. selMember is that same list, so the Any
        /// check also sees members added earlier in the loop and a duplicated selection is added
        /// once. Example: a group has A and B and the selection is A, B, C; only C is added and
        /// newAddedMember becomes ["C"]. A null SelectedGroupModel throws, which the caller catches
        /// and reports with the general error dialog.
        /// </summary>
        private void PrepareGroupModelForEdit( List<string> newAddedMember)
        {
            UserGroupViewModel ??= new UserGroupDto { Members = new List<CallUserDto>() };
            UserGroupViewModel = SelectedGroupModel;
            var selMember = SelectedGroupModel.Members ??= new List<CallUserDto>();
            foreach (var selectedUser in SelectedUsers)
            {
                if (!selMember.Any(x => x.UserId == selectedUser.Id))
                {
                    UserGroupViewModel.Members.Add(new CallUserDto()
                    {
                        UserId = selectedUser.Id,
                        Name = selectedUser.Name,
                        Email = selectedUser.Email,
                        PhoneNo = selectedUser.PhoneNo,
                        TenantId = selectedUser.TenantId,
                    });
                    newAddedMember.Add(selectedUser.Name);
                }
            }
        }

        /// <summary>
        /// Builds a fresh group from every selected user without a duplicate check. Unlike the edit
        /// path, it also copies ProfilePicture.
        /// </summary>
        private void PrepareGroupModelForCreate()
        {
            UserGroupViewModel = new UserGroupDto { Members = new List<CallUserDto>() };
            foreach (var selectedUser in SelectedUsers)
            {
                UserGroupViewModel.Members.Add(new CallUserDto()
                {
                    UserId = selectedUser.Id,
                    Name = selectedUser.Name,
                    Email = selectedUser.Email,
                    PhoneNo = selectedUser.PhoneNo,
                    TenantId = selectedUser.TenantId,
                    ProfilePicture = selectedUser.ProfilePicture
                });
            }
        }

        private void InviteOthers()
        {
            // Finds the open thread by matching its Id against GlobalInstance.GlobalThreadId.
            var chatModel = GlobalInstance.AllChatMessagesModelList.FirstOrDefault(x => x.Id == GlobalInstance.GlobalThreadId);
            if (chatModel != null)
            {
                // The empty-selection and already-a-member checks run only when that thread is
                // found. The first selected user who is already a member stops the whole invite
                // after a dialog.
                if (IsEmptySelectedUsers()) return;
                foreach (var user in SelectedUsers)
                {
                    var isUserPresent = chatModel.Members.Any(x => x.Id == user.Id);
                    if (isUserPresent)
                    {
                        DialogService.ShowOkDialog(string.Format(Resources.ChatUserExists, user.Name), Resources.strChat, true);
                        return;
                    }
                }
            }

            // Null email or phone values become empty strings. The DTO is published to whichever
            // Messenger recipients are registered for SelectedParticipantDto.
            SelectedParticipantDto participantDto = new SelectedParticipantDto()
            {
                Members = new List<CallUserDto>()
            };
            foreach (var selectedUser in SelectedUsers)
            {
                participantDto.Members.Add(new CallUserDto
                {
                    UserId = selectedUser.Id,
                    Name = selectedUser.Name,
                    Email = selectedUser.Email ?? string.Empty,
                    PhoneNo = selectedUser.PhoneNo ?? string.Empty
                });
            }
            Messenger.Default.Send(participantDto);
            CancelPopUPExecution();
            // Cleared after the reset because CancelPopUPExecution does not touch this mode flag.
            IsChatInviteOthers = false;
        }

        /// <summary>
        /// One selected user gives a single chat whose Id is that user's Id. Two or more give a
        /// group chat with a null Id and a generated name.
        /// </summary>
        private void CreateNewChat()
        {
            if (IsEmptySelectedUsers()) return;
            ChatThreadDto chatModel = new ChatThreadDto();
            if (SelectedUsers.Count == 1)
            {
                chatModel.Id = SelectedUsers.FirstOrDefault()?.Id;
                chatModel.Name = SelectedUsers.FirstOrDefault()?.Name;
                chatModel.IsSingleChat = true;
                chatModel.IsGroupChat = false;
            }
            else
            {
                chatModel.Id = null;
                chatModel.IsSingleChat = false;
                chatModel.IsGroupChat = true;
                // chatModel.Name is still null here, so the name is built only from the selected
                // users.
                chatModel.Name = PrePareChatName(SelectedUsers, chatModel.Name);
            }
            // The member list starts with the current user's profile id and then gets each
            // selected user.
            chatModel.Members = new ObservableCollection<CallUserDto> { new() { Id = GlobalInstance.UserProfile?._id } };
            foreach (var selectedUser in SelectedUsers)
            {
                chatModel.Members.Add(new CallUserDto 
                { 
                    Id = selectedUser.Id,
                    Email =selectedUser.Email,
                    Name = selectedUser.Name,
                });
            }
            Messenger.Default.Send(chatModel);
            CancelPopUPExecution();
            IsNewChat = false;
        }

        /// <summary>
        /// Builds a short name from the users. The first name is appended as is, the second after
        /// ", ", and on the third " &amp; " plus Resources.strOthers is appended and the loop
        /// stops. A null name adds nothing. Example with Ann, Bob, Cid and Dan: "Ann", then "Ann,
        /// Bob", then "Ann, Bob &amp; " followed by the strOthers text. With two users the result
        /// is "Ann, Bob".
        /// </summary>
        private string PrePareChatName(ObservableCollection<SelectedParticipantDto> selectedUsers, string name)
        {
            StringBuilder stringBuilder = new StringBuilder(name);
            foreach (var user in selectedUsers)
            {
                if (string.IsNullOrEmpty(stringBuilder.ToString()))
                    stringBuilder.Append(user.Name);
                else if(!stringBuilder.ToString().Contains(","))
                    stringBuilder.Append(name + ", " + user.Name);
                else if (!stringBuilder.ToString().Contains("&"))
                {
                    stringBuilder.Append(name + " & " + Resources.strOthers);
                    break;
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// The chat thread takes the group's Id and Title. Its members are the current user
        /// followed by each group member.
        /// </summary>
        private void CreateChannelAndChat(UserGroupDto newGroup)
        {
            ChatThreadDto chatModel = new ChatThreadDto();
            if (newGroup != null)
            {
                chatModel.Id = newGroup.Id;
                chatModel.Name = newGroup.Title;
                chatModel.IsGroupChat = true;
                chatModel.Members = new ObservableCollection<CallUserDto> { new() { Id = GlobalInstance.UserProfile?._id } };
                foreach (var groupUser in newGroup?.Members)
                {
                    chatModel.Members.Add(new CallUserDto 
                    { 
                        Id = groupUser.UserId,
                        Email = groupUser.Email,
                        Name = groupUser.Name,
                    });
                }
                // Fewer than two members means only the current user was added, so a dialog is
                // shown and no chat is published.
                if (chatModel.Members.Count < 2)
                {
                    DialogService.ShowOkDialog(Resources.MinMembersForChat, Resources.MembersForChat, true);
                    return;
                }
            }
            Messenger.Default.Send(chatModel);
        }

        /// <summary>
        /// Always passes isRemove as false to the base, whatever the caller supplied. A non-empty
        /// Id in the response counts as success. IsChannelPropChanged is set back to true whether
        /// or not the save succeeded.
        /// </summary>
        internal override async Task<UserGroupDto> CreateUpdateGroupDetails(UserGroupDto userGroupViewModel, bool isRemove = false, List<string> newMemberAdded = null)
        {
            var responseViewModel = await base.CreateUpdateGroupDetails(userGroupViewModel,false,newMemberAdded);
            if (!string.IsNullOrEmpty(responseViewModel.Id))
            {
                RefreshNewGroup(responseViewModel);
            }
            IsChannelPropChanged = true;
            return responseViewModel;
        }

        /// <summary>
        /// Resets the popup first. When opened from the recents page, it only opens a chat when
        /// IsChannelCreateAndChat is set and otherwise does nothing more. From anywhere else it
        /// publishes a "groups" ContactRefresh carrying the new Id and the base IsNewGroupCreate
        /// flag.
        /// </summary>
        private void RefreshNewGroup(UserGroupDto responseViewModel)
        {
            SelectedGroupModel = null;
            CancelPopUPExecution();
            if (IsFromRecentsPage)
            {
                if (IsChannelCreateAndChat)
                {
                    CreateChannelAndChat(responseViewModel);
                    return;
                }
            }
            else
            {
                Messenger.Default.Send(new ContactRefresh("groups", false, false)
                {
                    ID = responseViewModel.Id,
                    IsNewGroup = IsNewGroupCreate,
                });
            }
        }

        #region Common methods
        /// <summary>
        /// Retains the selection earlier from list to selectedlist
        /// </summary>
        public void RetainSelection()
        {
            // The group must still be in GlobalInstance.AllUsersGroupModelList, but its members
            // are copied from SelectedGroupModel. Both GlobalInstance.UserNodeListSelected and
            // SelectedUsers must already exist: a null one throws here, and the error is only
            // logged. RemoveParticipants is false only for the current user's own entry.
            try
            {
                var membersInSelectedGroup = GlobalInstance.AllUsersGroupModelList?.FirstOrDefault(x => x.Id == SelectedGroupModel?.Id);
                if (membersInSelectedGroup == null || SelectedGroupModel.Members == null)
                    return;
                foreach (var selectedMember in SelectedGroupModel.Members)
                {
                    GlobalInstance.UserNodeListSelected.Add(new UserNodeDto
                    {
                        Id = selectedMember.UserId,
                        Name = selectedMember.Name,
                        PhoneNo = selectedMember.PhoneNo,
                        TenantId = selectedMember.TenantId
                    });
                    SelectedUsers.Add(new SelectedParticipantDto
                    {
                        Id = selectedMember.UserId,
                        Name = selectedMember.Name,
                        IsContact = true,
                        PhoneNo = selectedMember.PhoneNo,
                        TenantId = selectedMember.TenantId,
                        RemoveParticipants = selectedMember.UserId != GlobalInstance.UserProfile?._id
                    });
                }
                // Raised by hand so bindings on the SelectedUsers property itself re-read it after
                // the additions.
                RaisePropertyChanged(nameof(SelectedUsers));
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_GroupsTab, GAConstants.GA_MembersToGroup, e, null, nameof(RetainSelection));
            }
        }
        #endregion
    }
}
