/*
 * Loads the user's favourites into a shared global list, creates and removes favourites through
 * the favourite service, and turns groups, contacts and VC rooms into FavouriteDto items. On the
 * background path, LoadFavouriteInBackground starts a worker whose DoWork hands LoadFavouriteList
 * to the UI dispatcher. That handler and the completion handler each send a ContactRefresh
 * message. LoadFavouriteList fills BaseGlobalVariables.Instance.AllFavouriteList only while it is
 * null, so the list works as a cache until something else clears it. The group and contact
 * converters also attach the context menu entries shown for a favourite; VC rooms get none.
 */
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui.Login;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace NORVITRO.ModelLayer
{
    /// <summary>
    /// This class is for Favourite Operations
    /// </summary>
    public class FavouriteModel : IFavouriteModel
    {
        /// <summary>
        /// Shared by all instances and passed to every Logger call here, so log entries name this
        /// model as their source.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = nameof(FavouriteModel)
        };

        private readonly IFavouriteService _favouriteService;
        /// <summary>
        /// Created once per model in the constructor with both handlers wired there; every
        /// LoadFavouriteInBackground call reuses this same worker.
        /// </summary>
        private readonly BackgroundWorker _moreFavouriteLoader;
        /// <summary>
        /// Read on each access, so it always refers to whatever BaseGlobalVariables.Instance
        /// currently returns.
        /// </summary>
        private BaseGlobalVariables _globalInstance => BaseGlobalVariables.Instance;

        public FavouriteModel(IFavouriteService favouriteService)
        {
            _favouriteService = favouriteService;
            if (_moreFavouriteLoader == null)
            {
                _moreFavouriteLoader = new BackgroundWorker();

                _moreFavouriteLoader.WorkerSupportsCancellation = true;
                _moreFavouriteLoader.DoWork += OnFavourite_DoWork;
                _moreFavouriteLoader.RunWorkerCompleted += OnFavourite_RunWorkerCompleted;
            }
        }

        /// <summary>
        /// This Method Load Favourite in a Background thread.
        /// </summary>
        public void LoadFavouriteInBackground()
        {
            // BackgroundWorker throws InvalidOperationException when RunWorkerAsync is called
            // while a previous run is still busy, so callers must not overlap calls.
            _moreFavouriteLoader.RunWorkerAsync();
        }

        /// <summary>
        /// This Method Returns  the Resource Type 
        /// </summary>
        public FavouritesResourceType GetResourceType(FavouriteDto model)
        {
            // SingleCall is checked before IsVCRoom, so a DTO with both flags set counts as a
            // Contact, and one with neither counts as a Group.
            if (model.SingleCall)
            {
                return FavouritesResourceType.Contact;
            }
            else if (model.IsVCRoom)
            {
                return FavouritesResourceType.VC;
            }
            return FavouritesResourceType.Group;
        }

        /// <summary>
        /// Loads the favourite list.
        /// </summary>
        public async Task LoadFavouriteList()
        {
            try
            {
                // With no access token, or during a forced logout, nothing is loaded or logged.
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken) || _globalInstance.ForceLogOut)
                {
                    return;
                }
                Logger.Instance.Info(_entityIdentification, "BaseContactsListVew LoadFavouritesList Started");
                // Fetches only when no list is cached and a connection is available. If the
                // service returns null Data, the list stays null and the next call tries again.
                if (_globalInstance.AllFavouriteList == null && CheckingInternet.IsConnectedToInternet())
                {
                    var result = await _favouriteService.GetAllFavouriteDetails(GAConstants.GA_Favourites, GAConstants.GA_FavouriteData);
                    _globalInstance.AllFavouriteList = result.Data;
                }
                Logger.Instance.Info(_entityIdentification, "BaseContactsListVew LoadFavouritesList Ended");
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; the cached list keeps whatever value it
                // had.
                Logger.Instance.Error(_entityIdentification, "Favourites", GAConstants.GA_FavouriteData, ex);
            }
        }

        /// <summary>
        /// This method to form create favorite request with selected user and returns the response.
        /// </summary>
        /// <param name="selectedFavouriteId">selectedFavouriteId</param>
        /// <param name="resourceType">resourceType</param>
        /// <param name="eventCategory">eventCategory</param>
        /// <param name="eventAction">eventAction</param>
        public async Task<ServiceResult<FavouriteDto>> CreateFavourite(string selectedFavouriteId, string resourceType, string eventCategory, string eventAction)
        {
            // This fallback holds an empty FavouriteDto and is returned, with HasError true and
            // the general error message, only when the service call throws. Otherwise the
            // service's result replaces it unchanged.
            FavouriteDto createdFavoutites = new FavouriteDto();
            var clientResult = new ServiceResult<FavouriteDto>() { Data = createdFavoutites };
            try
            {
                var clientResponse = await _favouriteService.CreateFavouriteAPI(selectedFavouriteId, resourceType,eventCategory,eventAction);
                clientResult = clientResponse;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, ex);
                clientResult.HasError = true;
                clientResult.Message = Resources.GeneralErrorMsg;
            }
            return clientResult;
        }

        /// <summary>
        /// This method to form remove favorite request with selected user and returns the response.
        /// </summary>
        /// <param name="model">model</param>
        public async Task<ServiceResult<bool>> RemoveFavourite(FavouriteDto model, string eventCategory, string eventAction)
        {

            // Data stays false and HasError is set only when the service call throws; on success
            // the service's result is returned as is.
            ServiceResult<bool> result = new ServiceResult<bool>();
            result.Data = false;
            Logger.Instance.Info(_entityIdentification, "FavouriteService DeletingFavouriteContact Start");
            try
            {          
                result = await _favouriteService.RemoveFavourite(model,eventCategory,eventAction);
                return result;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, ex);
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
            }
            return result;
        }

        /// <summary>
        /// This method to convert group to favourite contact.
        /// </summary>
        /// <param name="group">group</param>
        public FavouriteDto ConvertGroupToFavouriteViewModel(UserGroupModel group)
        {
            // NoOfMembers counts the owner on top of the listed members, e.g. 3 members give 4.
            // With no member list it is 0, while Members below still receives the owner.
            var groupDetail = new FavouriteDto
            {
                _Id = group._id,
                Name = group.title,
                IsGroupCall = true,
                FabId = group.fabId,
                NoOfMembers = group.members != null ? group.members.Count + 1 : 0,
                SingleCall = false,
                UserId = group.userId,
            };

            groupDetail.Members = new List<CallUserDto>();
            if (group.members != null)
            {
                foreach (var member in group.members)
                {
                    groupDetail.Members.Add(new CallUserDto
                    {
                        Id = member.userId,
                        Email = member.email,
                        Name = member.FullName,
                        ProfilePicture = ServiceUtility.GetProfilePictureFromImageMeta(member.imageMeta)
                    });
                }
            }
            // The owner is appended last, after every listed member, using the group's own user
            // id, owner email, name and image.
            groupDetail.Members.Add(new CallUserDto
            {
                Id = group.userId,
                Email = group.ownerEmailId,
                Name = group.FullName,
                ProfilePicture = ServiceUtility.GetProfilePictureFromImageMeta(group.imageMeta)
            });

            groupDetail.UpdateProfilePicData(false);
            // isGroup true leaves out the View Profile entry, so a group gets only the two meeting
            // entries.
            UpdateFavouriteContactChatMoreOptions(groupDetail, isGroup: true);
            return groupDetail;
        }

        /// <summary>
        /// This method to convert contact to favourite contact.
        /// </summary>
        /// <param name="contact">contact</param>
        public FavouriteDto ConvertContactToFavouriteViewModel(UserNodeModel contact)
        {
            // _Id and UserId both take _id normally and userId under an OTT login. Name, Email and
            // PhoneNo fall back on each other: a contact with an email but no FullName or phoneNo
            // gets that email as Name, Email and PhoneNo.
            var favourite = new FavouriteDto()
            {
                _Id = !_globalInstance.OTTLogin ? contact._id : contact.userId,
                Name = contact.FullName ?? contact.email,
                Email = contact.email ?? contact.phoneNo,
                SingleCall = true,
                FabId = contact.fabId,
                PhoneNo = contact.phoneNo ?? contact.email,
                UserId = !_globalInstance.OTTLogin ? contact._id : contact.userId,
                ProfilePicture = ServiceUtility.GetProfilePictureFromImageMeta(contact.imageMeta)
            };
            favourite.UpdateProfilePicData(false);
            // Contacts get all three menu entries, including View Profile.
            UpdateFavouriteContactChatMoreOptions(favourite);
            return favourite;
        }

        /// <summary>
        /// Converts the personal vc to favourite.
        /// </summary>
        /// <param name="vc">vc</param>
        public FavouriteDto ConvertVCToFavouriteViewModel(VCRoomNodesModel vc)
        {
            // IsVCRoom is set so that GetResourceType maps this item to VC as long as SingleCall
            // is not set. No context menu is attached, and the chat option is hidden.
            var vcRoom = new FavouriteDto()
            {
                _Id = vc._id,
                Name = vc.name,
                Ipaddress = vc.ipaddress,
                IsVCRoom = true,
                FabId = vc.fabId,
                IsShowChatOption = false,
            };
            vcRoom.UpdateProfilePicData(false);
            return vcRoom;
        }

     
        #region Private Methods

      

        /// <summary>
        /// Replaces any existing menu with a new collection. Meet with Video and Meet without Video
        /// are always added, and View Profile is added unless isGroup is true. A null favourite is
        /// left untouched.
        /// </summary>
        private void UpdateFavouriteContactChatMoreOptions(FavouriteDto favourite, bool isGroup = false)
        {
            if (favourite != null)
            {
                favourite.ContextMenuCollection = new System.Collections.ObjectModel.ObservableCollection<ContextMenuData>();
                favourite.ContextMenuCollection.Add(new ContextMenuData() { Label = Resources.str_MeetwithVideo, Name = Constants.MeetWithVideo });
                favourite.ContextMenuCollection.Add(new ContextMenuData() { Label = Resources.strMeetWithoutVideo, Name = Constants.MeetWithoutVideo });
                if (!isGroup)
                {
                    favourite.ContextMenuCollection.Add(new ContextMenuData() { Label = Resources.strViewProfile, Name = Constants.ViewProfile });
                }
            }
        }

        /// <summary>
        /// Called onfavourite dowork.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OnFavourite_DoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork runs on a worker thread, so the load is marshalled to the UI thread through
            // the dispatcher; without a current Application nothing runs. Invoke waits only until
            // the async lambda first yields, so the worker can finish before the load completes.
            Application.Current?.Dispatcher.Invoke(async () =>
            {
                try
                {
                    //This method load the favourite Contacts of the User
                    await LoadFavouriteList();
                    // Sent after LoadFavouriteList has finished, so listeners see the filled list.
                    // This is separate from the refresh that the completion handler sends.
                    Messenger.Default.Send<ContactRefresh>(new ContactRefresh("fabs", false, false));
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "groups_DoWork", ex);
                }
            });

        }

        /// <summary>
        /// Called onfavourite runworkercompleted.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OnFavourite_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Sent when the worker finishes, which can be before the dispatched load completes.
            // Listeners therefore refresh again when DoWork's own message arrives.
            Messenger.Default.Send<ContactRefresh>(new ContactRefresh("fabs", false, false));
        }

        #endregion
    }
}
