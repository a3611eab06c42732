/*
 * Keeps the signed-in user's group list in a private collection and a shared cache in
 * BaseGlobalVariables. LoadGroupsList serves a sorted copy from that cache when it has entries;
 * otherwise it fetches one page, merges it by Id and writes the sorted result back. A
 * BackgroundWorker fetches further pages by raising the page counter and calling LoadGroupsList
 * with nextSet on the UI dispatcher, then sends a ContactRefresh message. CreateOrEditGroupDetails
 * validates a group, builds a post body and sends it, and logout runs ResetValues so the next load
 * starts again from page 0.
 */
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Messages;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalaSoft.MvvmLight.Messaging;

namespace NORVITRO.ModelLayer
{

    public class GroupsModel : IGroupsModel
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(GroupsModel) };
        private static BaseGlobalVariables _globalInstance { get { return BaseGlobalVariables.Instance; } }
        /// <summary>
        /// Page index for the next fetch, where -1 means nothing has loaded since construction or
        /// reset. LoadGroupsList sets it to 0 when it creates the cache, and each background run
        /// adds 1 first, so the first background run after a first load asks for page 1.
        /// </summary>
        private int _groupsCurrentPage = -1;

        private readonly IDialogService _dialogService;
        private readonly IGroupsService _groupsService;
        private readonly BackgroundWorker _moreGroupsLoader;
        private ObservableCollection<UserGroupDto> _groupList;
        private readonly IGlobalSearchModel _globalSearchModel;

        public GroupsModel(IDialogService dialogService, IGroupsService groupsService, IGlobalSearchModel globalSearchModel, IServiceUtility serviceUtility)
        {
            _dialogService = dialogService;
            _groupsService = groupsService;
            _globalSearchModel = globalSearchModel;
            serviceUtility.OnLogout += new OnLogout(ResetValues);
            // The readonly field is unset here, so this branch always runs and the worker is
            // created once per instance.
            if (_moreGroupsLoader == null)
            {
                _moreGroupsLoader = new BackgroundWorker();
                _moreGroupsLoader.WorkerSupportsCancellation = true;
                _moreGroupsLoader.DoWork += OnGroups_DoWork;
                _moreGroupsLoader.RunWorkerCompleted += OnGroups_RunWorkerCompleted;
            }
        }

        public void LoadGroupsInBackground()
        {
            // BackgroundWorker throws InvalidOperationException if this is called while the worker
            // is still busy.
            _moreGroupsLoader.RunWorkerAsync();
        }

        public async Task<ObservableCollection<UserGroupDto>> LoadGroupsList(string searchString = null, bool nextSet = false)
        {
            try
            {
                // Returns null rather than an empty collection, so callers must handle null.
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken) || _globalInstance.ForceLogOut)
                {
                    return null;
                }

                // A null cache means first use or a reset, so both collections are created and
                // paging starts at page 0.
                if (_globalInstance.AllUsersGroupModelList == null)
                {
                    _globalInstance.AllUsersGroupModelList = new List<UserGroupDto>();
                    _groupList = new ObservableCollection<UserGroupDto>();
                    _groupsCurrentPage = 0;
                }

                // Plain calls are answered from the cache without any network call. Only nextSet
                // calls, or calls with an empty cache, reach the fetch below.
                if (!nextSet && _globalInstance.AllUsersGroupModelList != null && _globalInstance.AllUsersGroupModelList.Count > 0)
                {
                    _groupList = new ObservableCollection<UserGroupDto>((_globalInstance.AllUsersGroupModelList.OrderBy(x => x.Title).ToList()).Clone());
                    return _groupList;
                }

                if (CheckingInternet.IsConnectedToInternet())
                {
                    Logger.Instance.Info(_entityIdentification, "BaseContactsListVew LoadGroupsList Started", false, "LoadGroupsList");
                    // A negative page counter is sent as 0. A null response becomes an empty
                    // model, so the merge adds nothing instead of failing.
                    var groupsList = (await _groupsService.GetGroupsDetailsFromNodeAPI(searchString, _groupsCurrentPage < 0 ? 0 : _groupsCurrentPage, GAConstants.GA_Home, GAConstants.GA_GData))?.Data;
                    groupsList = groupsList ?? new AvailableGroupsResponseModel();
                    _groupList = _groupList ?? new ObservableCollection<UserGroupDto>();
                    AddToGroupCollection(groupsList);
                    _globalInstance.AllUsersGroupModelList = _groupList.OrderBy(x => x.Title).ToList();
                    Logger.Instance.Info(_entityIdentification, "BaseContactsListVew LoadGroupsList Ended", false, "LoadGroupsList");
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, GAConstants.GA_GData, ex, methodName: nameof(LoadGroupsList));
            }

            // Reached after a fetch, when offline with nothing fetched, or after a logged failure;
            // each case returns a sorted copy of _groupList.
            return GetGroups();
        }

        public ObservableCollection<UserGroupDto> GetGroups()
        {
            _groupList = _groupList ?? new ObservableCollection<UserGroupDto>();
            // Returns a new title-ordered collection built with Clone(), never _groupList itself,
            // so callers cannot reorder or resize the stored list.
            return new ObservableCollection<UserGroupDto>((_groupList.OrderBy(x => x.Title).ToList()).Clone());
        }
        private void AddToGroupCollection(AvailableGroupsResponseModel vcGroupsDetails)
        {
            // Requires _groupList to be non-null. A group is added only when no entry has the same
            // Id as its _id, so refetching a page adds no duplicates.
            if (vcGroupsDetails.groups != null && vcGroupsDetails.groups.Any())
            {
                foreach (var group in vcGroupsDetails.groups)
                {
                    if (!_groupList.Any(x => x.Id == group._id))
                    {
                        _groupList.Add(_globalSearchModel.ConvertGroupToGroupViewModel(group));
                    }
                }
            }
        }

        /// <summary>
        /// Invalid input returns HasError with a resource message and no service call. Valid input
        /// returns the service's own result.
        /// </summary>
        public async Task<ServiceResult<UserGroupModel>> CreateOrEditGroupDetails(UserGroupDto userGroupViewModel, bool isShowUserDetails)
        {
            var userGroupModel = new UserGroupModel();
            var returnResult = new ServiceResult<UserGroupModel>
            {
                Data = userGroupModel,
                HasError = true
            };
            var selectedGroupId = userGroupViewModel != null ? userGroupViewModel.Id : string.Empty;
            try
            {
                if (string.IsNullOrWhiteSpace(userGroupViewModel?.Title))
                {
                    returnResult.Message = Resources.CreateGroupEmptyTitleMsg;
                    return returnResult;
                }

                if (!string.IsNullOrWhiteSpace(userGroupViewModel.Title) &&
                    userGroupViewModel.Title.Length > 50)
                {
                    returnResult.Message = Resources.CreateGroupTitleMaxLengthMsg;
                    return returnResult;
                }

                // A null Id means a new group, which needs at least 2 members. Any other id, even
                // an empty one, needs 3. The check runs before GetGroupPostModel removes the
                // current user. A null Members list gives a null count, which compares false, so
                // it does not fail here.
                if ((selectedGroupId == null && userGroupViewModel.Members?.Count < 2) ||
                    (selectedGroupId != null && userGroupViewModel.Members?.Count < 3))
                {
                    returnResult.Message = Resources.CreateGroupsSelectedMembersMsg;
                    return returnResult;
                }

                returnResult.HasError = false;
                var groupModel = GetGroupPostModel(userGroupViewModel, selectedGroupId);
                // Null properties are left out, so a new group's unset group_id is not sent.
                JObject jsonData = JObject.FromObject(groupModel,
                new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

                GetEventParams(selectedGroupId, isShowUserDetails, out string eventCategory, out string eventAction);
                return await _groupsService.CreateGroupNodeAPI(jsonData.ToString(), selectedGroupId, eventCategory, eventAction);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_CreateGroup, GAConstants.GA_CreateGroup, ex, methodName: nameof(CreateOrEditGroupDetails));
                // The caller shows the message for a failed result, so no dialog is shown here.
                returnResult.HasError = true;
                returnResult.Message = Resources.GeneralErrorMsg;
            }
            return returnResult;
        }

        /// <summary>
        /// When the cached group with this id has an owner other than the signed-in profile, its
        /// cached member ids are sent and the DTO's members are ignored. Otherwise the member
        /// matching DorriVoConstant.Uid is removed from the caller's Members list, which changes
        /// the caller's object. The rest are sent, so members me, A and B send A and B.
        /// </summary>
        private GroupPostModel GetGroupPostModel(UserGroupDto userGroupViewModel, string selectedGroupId)
        {
            var menuOwnerInfo = userGroupViewModel.Members?.FirstOrDefault(x => x.UserId == DorriVoConstant.Uid);
            GroupPostModel groupModel = new GroupPostModel() { title = userGroupViewModel.Title, avatar = string.Empty };
            groupModel.members = new List<string>();

            if (!string.IsNullOrWhiteSpace(selectedGroupId))
            {
                groupModel.group_id = selectedGroupId;
            }

            var selectedGroup = _globalInstance.AllUsersGroupModelList?.FirstOrDefault(x => x.Id == selectedGroupId);
            if (selectedGroup != null && selectedGroup.UserId != _globalInstance.UserProfile._id)
            {
                groupModel.members = selectedGroup.Members.Select(x => x.UserId).ToList();
            }
            else
            {
                if (menuOwnerInfo != null && !string.IsNullOrWhiteSpace(menuOwnerInfo.UserId))
                {
                    userGroupViewModel.Members.Remove(menuOwnerInfo);
                }

                if (userGroupViewModel.Members != null)
                {
                    groupModel.members.AddRange(userGroupViewModel.Members?.Where(x => !string.IsNullOrWhiteSpace(x.UserId))?.Select(x => x.UserId));
                }

            }

            return groupModel;
        }

        private void GetEventParams(string selectedGroupId, bool isShowUserDetails, out string eventCategory, out string eventAction)
        {
            // There are three cases. A null or empty id gives create-group labels; an edit with
            // isShowUserDetails gives members-to-group labels; any other edit keeps these
            // defaults.
            eventCategory = GAConstants.GA_GroupProfile;
            eventAction = GAConstants.GA_EditGroup;

            if (string.IsNullOrEmpty(selectedGroupId))
            {
                eventCategory = GAConstants.GA_CreateGroup;
                eventAction = GAConstants.GA_CreateGroup;
            }
            else if (isShowUserDetails)
            {
                eventCategory = GAConstants.GA_Group;
                eventAction = GAConstants.GA_MembersToGroup;
            }
        }

        /// <summary>
        /// Unlike CreateOrEditGroupDetails, this shows the error dialog itself when the call
        /// throws, then returns Data false.
        /// </summary>
        public async Task<ServiceResult<bool>> DeleteGroupNodeAPI(string content, string url, string eventCategory, string eventAction)
        {
            var result = new ServiceResult<bool>();
            result.Data = false;
            try
            {
                return await _groupsService.DeleteGroupNodeAPI(content, url, eventCategory, eventAction);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_CreateGroup, GAConstants.GA_CreateGroup, ex, methodName: nameof(DeleteGroupNodeAPI));
                await _dialogService.ShowOkDialog(Resources.GeneralErrorMsg, Resources.GeneralErrorMessage);
            }
            return result;
        }

        public void ResetValues()
        {
            if (_moreGroupsLoader != null)
            {
                _moreGroupsLoader.CancelAsync();
            }
            // Clearing the cache to null and the counter to -1 makes the next LoadGroupsList
            // recreate both collections and fetch page 0.
            _groupList = null;
            _groupsCurrentPage = -1;
            _globalInstance.AllUsersGroupModelList = null;
        }

        #region BackGroud Groups
        private void OnGroups_DoWork(object sender, DoWorkEventArgs e)
        {
            // The work runs on the UI dispatcher, so the collections and counter change on the UI
            // thread. Invoke returns once the async lambda reaches its first pending await, so
            // RunWorkerCompleted can fire before the page arrives; the second message follows the
            // finished load. Nothing runs when Application.Current is null.
            Application.Current?.Dispatcher.Invoke(async () =>
            {
                try
                {
                    _groupsCurrentPage++;
                    await LoadGroupsList(nextSet: true);
                    Messenger.Default.Send(new ContactRefresh("groups"));
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "groups_DoWork", ex, methodName: nameof(OnGroups_DoWork));
                }

            });
        }
        private void OnGroups_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Also fires after a cancellation or a failure in DoWork.
            Messenger.Default.Send(new ContactRefresh("groups"));
        }
        #endregion
    }
}
