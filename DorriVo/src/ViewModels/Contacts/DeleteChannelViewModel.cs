/*
 * Backs the dialog that deletes a group or leaves it. Reading ChannelDeleteCommand runs
 * ChannelDeleteExecution, which checks connectivity, disables the button, starts a timer, copies
 * the inherited SelectedGroupModel into UserGroupViewModel and then calls DeleteGroup. DeleteGroup
 * calls the delete endpoint only when the current user owns the group and IsChannelForDelete is
 * set; otherwise it calls the leave endpoint. On success it prunes the shared GlobalInstance
 * caches of chats, groups and favourites. Its finally block always clears the selection,
 * re-enables the button, closes overlays and broadcasts a ContactRefresh message for "groups".
 */
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.ViewModels.Contacts;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Windows.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonConstants = DorriVo.Constant.Constants;

namespace NORVITRO.ViewModels.Contacts
{
    public class DeleteChannelViewModel : ContactsTabViewModel
    {
        /// <summary>
        /// Supplies DeleteGroupNodeAPI, which serves both the delete request and the leave request;
        /// only the endpoint and analytics labels differ.
        /// </summary>
        private readonly IGroupsModel _groupsModel;
        private string _channelText;
        private string _actionDescription;
        private bool _isChannelForDelete;
        private bool _isChannelForAssign;
        private string _deleteBtnContent;
        private string _subDescription;

        public string ChannelText
        {
            get { return _channelText; }
            set
            {
                _channelText = value;
                RaisePropertyChanged("ChannelText");
            }
        }

        public string ActionDescription
        {
            get { return _actionDescription; }
            set
            {
                _actionDescription = value;
                RaisePropertyChanged("ActionDescription");
            }
        }

        /// <summary>
        /// Read once at the start of ChannelDeleteExecution as the isAdmin flag. It only leads to a
        /// real delete when the current user also owns the group.
        /// </summary>
        public bool IsChannelForDelete
        {
            get { return _isChannelForDelete; }
            set
            {
                _isChannelForDelete = value;
                RaisePropertyChanged("IsChannelForDelete");
            }
        }

        /// <summary>
        /// Starts true. It is set false for the whole request and restored in DeleteGroup's finally
        /// block, so it stays false while a request is in flight.
        /// </summary>
        private bool _isDeleteEnable = true;
        public bool IsDeleteEnable
        {
            get
            {
                return _isDeleteEnable;
            }
            set
            {
                _isDeleteEnable = value;
                RaisePropertyChanged("IsDeleteEnable");
            }
        }

        public bool IsChannelForAssign
        {
            get { return _isChannelForAssign; }
            set
            {
                _isChannelForAssign = value;
                RaisePropertyChanged("IsChannelForAssign");
            }
        }

        public string DeleteBtnContent
        {
            get { return _deleteBtnContent; }
            set
            {
                _deleteBtnContent = value;
                RaisePropertyChanged("DeleteBtnContent");
            }
        }

        public string SubDescription
        {
            get { return _subDescription; }
            set
            {
                _subDescription = value;
                RaisePropertyChanged("SubDescription");
            }
        }

        /// <summary>
        /// The group being acted on. It is taken from SelectedGroupModel when the command runs and
        /// reset to null in the finally block.
        /// </summary>
        public UserGroupDto UserGroupViewModel { get; set; }
        /// <summary>
        /// Static logging identity shared by every instance. It tags errors from DeleteGroup and
        /// RemoveChatThread.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "DeleteChannelViewModel"
        };

        public DeleteChannelViewModel(IConferenceService conferenceService, IGlobalSearchModel globalSearchModel,
                                      IFavouriteModel favouriteModel, IExternalContactsModel externalContactsModel,
                                      IVCModel vCModel, IContactsModel contactsModel, IDialogService dialogService, ISocketService socketService,
                                      IDirectCallingModel directCallingModel, IServiceUtility serviceUtility, IJoinMeetingModel joinMeetingModel, IGroupsModel groupsModel) :
                                      base(conferenceService, globalSearchModel, favouriteModel, externalContactsModel, vCModel, contactsModel, dialogService,
                                          socketService, directCallingModel, serviceUtility, joinMeetingModel)
        {
            _groupsModel = groupsModel;
        }

        /// <summary>
        /// Each read builds a new RelayCommand whose async lambda awaits the full delete or leave
        /// flow.
        /// </summary>
        public ICommand ChannelDeleteCommand
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand(async () =>
                {
                    await ChannelDeleteExecution();
                });
            }
        }
        private async Task ChannelDeleteExecution()
        {
            // Returns while offline before any state changes, so IsDeleteEnable stays true and
            // nothing needs resetting.
            if (!IsConnectedToInternet(true))
            {
                return;
            }
            IsDeleteEnable = false;
            // Start point for the timing that TrackGATiming reports once the API call returns.
            HitStartTime = DateTime.Now;
            bool isAdmin = IsChannelForDelete;

            if (UserGroupViewModel == null)
            {
                UserGroupViewModel = new UserGroupDto();
            }

            UserGroupViewModel = SelectedGroupModel;
            await DeleteGroup(isAdmin);
        }

        private async Task DeleteGroup(bool isAdmin)
        {
            try
            {
                LoaderVisibility = true;
                // Both endpoints receive the same body, {"group_id": <group id>}.
                var jsonBody = new JObject { new JProperty("group_id", UserGroupViewModel.Id) };
                // Example: the owner with IsChannelForDelete false, or a non-owner with it true,
                // takes the leave branch.
                if (UserGroupViewModel.UserId.Equals(GlobalInstance.UserProfile._id) & isAdmin)
                {
                    var result = await _groupsModel.DeleteGroupNodeAPI(jsonBody.ToString(), CommonConstants.DeleteGroupEndPoint,
                                                             GAConstants.GA_Group, GAConstants.GA_DeleteGroup);
                    // Recorded right after the response arrives, before the outcome is checked, so
                    // failed calls are timed too.
                    _serviceUtility.TrackGATiming(GAConstants.GA_Group, GAConstants.GA_DeleteGroup, DateTime.Now - HitStartTime);
                    // Matches only a non-null result whose Data is true. A null result matches
                    // neither branch, so no dialog is shown.
                    if (result is { Data: true })
                    {
                        // Drops every cached chat thread, group entry and favourite keyed by this
                        // group id. The null-conditionals skip caches that are not loaded.
                        GlobalInstance.AllChatMessagesModelList?.RemoveAll(x => x.Context == UserGroupViewModel.Id);
                        GlobalInstance.AllUsersGroupModelList?.RemoveAll(x => x.Id == UserGroupViewModel.Id);
                        GlobalInstance.AllFavouriteList?.groups?.RemoveAll(x => x._id == UserGroupViewModel.Id);
                        // Resets the view flags and then shows the empty-contacts illustration.
                        ResetVisibiltyFlags();
                        IsNoContactSvgVisible = true;
                        await DialogService.ShowOkWithSuccessImgDialog(Resources.DeleteGroupSuccessMsg, Resources.DeleteGroupLabel);
                        _serviceUtility.TrackGAEvent(GAConstants.GA_Group, GAConstants.GA_DeleteGroup);
                    }
                    else if (result is { HasError: true })
                    {
                        await DialogService.ShowOkDialog(result.Message, Resources.GeneralErrorMessage);
                    }
                }
                else
                {
                    var result = await _groupsModel.DeleteGroupNodeAPI(jsonBody.ToString(), CommonConstants.LeaveGroupEndPoint,
                                                             GAConstants.GA_Group, GAConstants.GA_LeaveGroup);
                    _serviceUtility.TrackGATiming(GAConstants.GA_Group, GAConstants.GA_LeaveGroup, DateTime.Now - HitStartTime);
                    if (result is { Data: true })
                    {
                        // Leave path: strips the owner's entry (matched by email) and the current
                        // user's entry from the group's member list.
                        UserGroupViewModel.Members.RemoveAll(x => x.Email == UserGroupViewModel.OwnerEmailId);
                        UserGroupViewModel.Members.RemoveAll(x => x.UserId == GlobalInstance.UserProfile._id);
                        GlobalInstance.AllUsersGroupModelList.RemoveAll(x => x.Id == UserGroupViewModel.Id);
                        GlobalInstance.AllFavouriteList.groups?.RemoveAll(x => x._id == UserGroupViewModel.Id);
                        // Hides the loader before the success dialog is awaited, not only in
                        // finally.
                        LoaderVisibility = false;
                        await DialogService.ShowOkWithSuccessImgDialog(Resources.LeaveGroupSuccessMsg, Resources.strLeaveGroup);
                        // Runs after the dialog is dismissed, while UserGroupViewModel still holds
                        // the group id it matches on.
                        RemoveChatThread();
                        _serviceUtility.TrackGAEvent(GAConstants.GA_Group, GAConstants.GA_LeaveGroup);
                    }
                    else if (result is { HasError: true })
                    {
                        await DialogService.ShowOkDialog(result.Message, Resources.GeneralErrorMessage);
                    }
                }

                // An empty group list is replaced with null.
                if (!GlobalInstance.AllUsersGroupModelList.Any())
                {
                    GlobalInstance.AllUsersGroupModelList = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_DeleteGroup, GAConstants.GA_DeleteGroup, ex);
                await DialogService.ShowOkDialog(Resources.GeneralErrorMsg, Resources.GeneralErrorMessage);
            }
            finally
            {
                // Runs on success, failure and exception alike. Listeners of the ContactRefresh
                // message reload groups after the selection has been cleared.
                LoaderVisibility = false;
                UserGroupViewModel = null;
                SelectedGroupModel = null;
                DisplayGroupModel = null;
                IsDeleteEnable = true;
                CloseOverlayViews(false);
                ContactRefresh contactRefresh = new ContactRefresh("groups", false, false);
                Messenger.Default.Send(contactRefresh);
            }
        }

        private void RemoveChatThread()
        {
            try
            {
                // Finds only the first thread whose Context equals the group id, and removes that
                // one.
                ChatThreadDto res = GlobalInstance.AllChatMessagesModelList.FirstOrDefault(x => x.Context == UserGroupViewModel.Id);
                GlobalInstance.AllChatMessagesModelList.Remove(res);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, "RemoveChatThread", ex, methodName: "RemoveChatThread");
            }
        }
    }
}
