/*
 * Runs the app's global search. Results come from two places: a recent-search history, matched by
 * name prefix, and remote search data, with a second lookup when the first returns nothing for an
 * e-mail or phone string. GlobalSearch turns the raw response into a GlobalSearchDto of contacts,
 * groups and VC rooms. SearchUserNodeMethod merges that dto into one display collection after the
 * history matches. Duplicates are skipped by Id, and the signed-in user is removed. Each contact
 * batch starts a background presence request, serialized by a static semaphore. Chosen results
 * feed a history of up to ten entries, saved to a file and cleared on logout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.Services.SocketLayer;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using Newtonsoft.Json;
using Logger = DorriVo.Common.Logger;

namespace NORVITRO.ModelLayer
{   
    public class GlobalSearchModel : BaseModel,IGlobalSearchModel
    {
        private readonly IGlobalSearchService _globalSearchService;
        /// <summary>
        /// Recent-search history. It is rebuilt from the file by GetCachedSearchNodeList and
        /// trimmed to ten entries by SaveSearchResult. Its prefix matches lead every search result.
        /// </summary>
        private List<GlobalSearchDisplayDto> _listOfSuccessfulSearchNode = new List<GlobalSearchDisplayDto>();

        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = nameof(GlobalSearchModel),
        };
        /// <summary>
        /// Display collection built by the latest SearchUserNodeMethod call; a new instance is
        /// created on each call.
        /// </summary>
        private ObservableCollection<GlobalSearchDisplayDto> _globalSearchNodeList;
        /// <summary>
        /// Scratch buffer that ConvertToUserViewModel clears and refills for every contact batch;
        /// GlobalSearch creates it on first use.
        /// </summary>
        private List<UserNodeDto> _userNodeList;
        private ISocketService _socketService;
        private readonly IServiceUtility _serviceUtility;
        /// <summary>
        /// Static, so presence requests from every instance of this model run one at a time.
        /// </summary>
        private static SemaphoreSlim _globalSearchLock = new SemaphoreSlim(1, 1);

        public GlobalSearchModel(IGlobalSearchService globalSearchService,IDialogService dialogService,ISocketService socketService,IServiceUtility serviceUtility)
        {
            // A reset message swaps in a new socket service, which later presence requests then
            // use.
            Messenger.Default.Register<ResetSocketConnectionModel>(this, ResetSocketConnection);
            _globalSearchService = globalSearchService;
            _socketService = socketService;
            _serviceUtility = serviceUtility;
            _serviceUtility.OnLogout += ClearSearchHistory;
        }
        /// <summary>
        /// History matches go in first, so a remote entry with the same Id is skipped by the Any
        /// checks that follow. Example: for "jo", a cached "John", or a cached entry whose LName is
        /// "Jones", is kept, since both sides are lower-cased before StartsWith.
        /// </summary>
        public async Task<ObservableCollection<GlobalSearchDisplayDto>> SearchUserNodeMethod(string userSearchText, string type = null)
        {
            try
            {
                var updatedDisplayDtos = from C in _listOfSuccessfulSearchNode
                                         where C.Name.ToLower().StartsWith(userSearchText.ToLower()) || (!string.IsNullOrEmpty(C.LName) && C.LName.ToLower().StartsWith(userSearchText.ToLower()))
                                         select C;
                _globalSearchNodeList = new ObservableCollection<GlobalSearchDisplayDto>(updatedDisplayDtos);
                var response = await GlobalSearch(userSearchText, type);
                if (response != null)
                {
                    // Order of these calls decides which kind wins when Ids collide: contacts,
                    // then groups, then VC rooms, then invite contacts.
                    UpdateContactsCollection(response);
                    UpdateGroupsCollection(response);
                    UpdateVcsCollection(response);
                }
                UpdateInviteContactsCollection(response);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SearchUserNodeMethod));
            }

            // Logging only. If an exception came before the collection was built, the previous
            // call's collection is returned instead.
            if (_globalSearchNodeList != null && _globalSearchNodeList.Count == 0)
            {
                Logger.Instance.Info(_entityIdentification, "Global Search - no records found", isLogInRelease:true, methodName: nameof(SearchUserNodeMethod));
            }
            return _globalSearchNodeList;
        }

        private void UpdateInviteContactsCollection(GlobalSearchDto globalSearchResponse)
        {
            if (globalSearchResponse.InviteContacts == null)
            {
                return;
            }
            // An entry is skipped when either UserId or Id of the incoming contact matches an Id
            // already in the list.
            foreach (UserNodeDto contact in globalSearchResponse.InviteContacts)
            {
                if (!_globalSearchNodeList.Any(x => x.Id == contact.UserId || x.Id == contact.Id))
                {
                    _globalSearchNodeList.Add(ConvertContact(contact));
                }
            }
            RemoveCurrentUser();
            UpdateUserNodeListSelectedFlag();
        }

        private void RemoveCurrentUser()
        {
            // Only the first entry whose Id equals the profile _id is removed; when none matches,
            // FirstOrDefault gives null and Remove changes nothing.
            GlobalSearchDisplayDto currentUser = _globalSearchNodeList.FirstOrDefault(x => x.Id == GlobalInstance.UserProfile?._id);
            _globalSearchNodeList.Remove(currentUser);
        }

        private void UpdateVcsCollection(GlobalSearchDto globalSearchResponse)
        {
            if (globalSearchResponse.VCS == null)
            {
                return;
            }
            // VC rooms are added as non-contact, non-group entries and are always marked
            // activated.
            foreach (VcRoomNodesDto contact in globalSearchResponse.VCS)
            {
                if (!_globalSearchNodeList.Any(x => x.Id == contact.UserId || x.Id == contact.Id))
                {
                    GlobalSearchDisplayDto contactData = new GlobalSearchDisplayDto()
                    {
                        Id = contact.Id,
                        Name = contact.Name,
                        IsContact = false,
                        IsGroup = false,
                        IsVCS = true,
                        IpAddress = contact.Ipaddress,
                        IsActivated = true
                    };
                    contactData.UpdateProfilePicData(false);
                    _globalSearchNodeList.Add(contactData);
                }
            }
        }

        private void UpdateGroupsCollection(GlobalSearchDto globalSearchResponse)
        {
            if (globalSearchResponse.Groups == null)
            {
                return;
            }
            // Groups take their Title as the display Name and carry their member list and
            // participant text along.
            foreach (UserGroupDto contact in globalSearchResponse.Groups)
            {
                if (!_globalSearchNodeList.Any(x => x.Id == contact.UserId || x.Id == contact.Id))
                {
                    GlobalSearchDisplayDto contactData = new GlobalSearchDisplayDto
                    {
                        Id = contact.Id,
                        Name = contact.Title,
                        IsContact = false,
                        IsGroup = true,
                        IsVCS = false,
                        NoOfParticipants = contact.NoOfParticipants,
                        IsActivated = true,
                        IsContactInList = true,
                        Members = contact.Members
                    };
                    contactData.UpdateProfilePicData(false);
                    _globalSearchNodeList.Add(contactData);
                }
            }
        }

        private void UpdateContactsCollection(GlobalSearchDto globalSearchResponse)
        {
            if (globalSearchResponse.Contacts == null)
            {
                return;
            }
            foreach (UserNodeDto contact in globalSearchResponse.Contacts)
            {
                // Same duplicate rule as the other merges, so a contact already present from
                // history or an earlier batch is not added twice.
                if (!_globalSearchNodeList.Any(x => x.Id == contact.UserId || x.Id == contact.Id))
                {
                    _globalSearchNodeList.Add(ConvertContact(contact));
                }
            }
            // Runs after every contact merge, so the user is removed and selections are restored
            // even when the invite list is empty.
            RemoveCurrentUser();
            UpdateUserNodeListSelectedFlag();
        }

        private GlobalSearchDisplayDto ConvertContact(UserNodeDto contact)
        {
            GlobalSearchDisplayDto contactData = new GlobalSearchDisplayDto
            {
                Id = contact.UserId ?? contact.Id,
                Name = contact.Name,
                LName = contact.LName,
                Email = contact.Email,
                PhoneNo = contact.Email == contact.PhoneNo ? string.Empty : contact.PhoneNo ?? string.Empty,
                IsContact = true,
                IsGroup = false,
                IsVCS = false,
                ProfilePicture = contact.ProfilePicture,
                IsActivated = contact.IsActivated,
                IsContactInList = true,
                IsDirectoryContact = !string.IsNullOrEmpty(contact.ContactType) && contact.ContactType.Contains("DI"),
                IsExternalContact = !string.IsNullOrEmpty(contact.ContactType) && contact.ContactType.Contains("EX"),
                IsPhoneContact = !string.IsNullOrEmpty(contact.ContactType) && contact.ContactType.Contains("PH"),
            };
            contactData.UpdateProfilePicData(false);
            return contactData;
        }

        private void UpdateUserNodeListSelectedFlag()
        {
            // Re-applies the selection kept in GlobalInstance. For each selected Id, only the
            // first matching display entry is flagged.
            if (GlobalInstance.UserNodeListSelected != null && GlobalInstance.UserNodeListSelected.Any() && _globalSearchNodeList.Any())
            {
                foreach (var item in GlobalInstance.UserNodeListSelected)
                {
                    if (_globalSearchNodeList.Any(x => x.Id == item.Id))
                    {
                        _globalSearchNodeList.FirstOrDefault(x => x.Id == item.Id).IsSelected = true;
                    }
                }
            }
        }

        public async Task<GlobalSearchDto> GlobalSearch(string searchString = null, string type = null, int currentPage = 0)
        {
            // Offline, the caller still gets this empty dto, and it is also stored in
            // GlobalInstance.
            GlobalSearchDto result = new GlobalSearchDto();
            try
            {
                if (CheckingInternet.IsConnectedToInternet())
                {
                    // This return exits before the assignment to
                    // GlobalInstance.GlobalSearchResponse, so an empty search string leaves the
                    // previous response stored there.
                    if (string.IsNullOrEmpty(searchString)) return result;
                    Logger.Instance.Info(_entityIdentification, "GlobalSearch Started", isLogInRelease:false, methodName: nameof(GlobalSearch));
                    _userNodeList = _userNodeList ?? new List<UserNodeDto>();
                    var searchResult = await GetSearchResult(searchString, type, currentPage);

                    // The fallback runs only when the first response has no contacts, external
                    // contacts, groups, VC rooms or users, and the string passes the e-mail or
                    // mobile check. The one-argument overload then replaces the whole first
                    // result.
                    if (!IsValidSearchResultData(searchResult) && IsValidEmailOrPhoneNumber(searchString))
                    {
                        searchResult = await GetSearchResult(searchString);
                    }
                    ProcessSearchResults(searchResult, result);

                    Logger.Instance.Info(_entityIdentification, "GlobalSearch Completed", isLogInRelease:false, methodName: nameof(GlobalSearch));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification,GAConstants.GA_Home, GAConstants.GA_SearchClicked,ex, methodName: nameof(GlobalSearch));
            }
            GlobalInstance.GlobalSearchResponse = result;
            return result;
        }

        private void ProcessSearchResults(GlobalSearchResponseModel searchResult, GlobalSearchDto result)
        {
            // Order matters. The first "DI" call replaces Contacts with phone-only users, and the
            // e-mail batch is appended to it. The "PH" and "EX" lists are then appended to whatever is
            // there. Each call clears and refills _userNodeList, and ToList snapshots it.
            PrepareContactList(searchResult.users?.Where(x => !string.IsNullOrEmpty(x.phoneNo) && string.IsNullOrEmpty(x.email)).ToList(), result, contactType: "DI", isAddRange: false);
            PrepareContactList(searchResult.users?.Where(x => !string.IsNullOrEmpty(x.email)).ToList(), result, contactType: "DI", isAddRange: true);
            PrepareContactList(searchResult.contacts, result, contactType: "PH",isAddRange: true);
            PrepareContactList(searchResult.contacts_ex, result, contactType: "EX", isAddRange: true);
            // Unregistered users are appended without a contact tag and without a presence
            // request.
            PrepareUsersContactList(searchResult, result);
            AddToGroupCollection(searchResult, result);
            AddToVcsCollection(searchResult, result);
        }

        private async Task<GlobalSearchResponseModel> GetSearchResult(string searchString, string type, int currentPage)
        {
            // A negative page is sent as 0.
            var response = await _globalSearchService.GetGlobalSearchDataFromNodeAPI(searchString, type, currentPage < 0 ? 0 : currentPage, GAConstants.GA_Home, GAConstants.GA_SearchClicked);
            // A null response or a null Data both become an empty model, so callers never receive
            // null here.
            return response?.Data ?? new GlobalSearchResponseModel();
        }

        private void AddToVcsCollection(GlobalSearchResponseModel searchResult, GlobalSearchDto result)
        {
            if (searchResult == null) return;
            // VC rooms are added only when the response has some and IsShowVCList allows them; VCS
            // is replaced, not appended.
            if (searchResult.vcs?.Any() == true && BaseGlobalVariables.Instance.IsShowVCList())
            {
                List<VcRoomNodesDto> callVcRooms = new List<VcRoomNodesDto>();
                foreach (var vc in searchResult.vcs)
                {
                    callVcRooms.Add(ConvertVCToVCRoomViewModel(vc));
                }
                result.VCS = callVcRooms.ToList();
            }
        }

        private void AddToGroupCollection(GlobalSearchResponseModel searchResult, GlobalSearchDto result)
        {
            if (searchResult == null) return;
            // Groups are only set when the response has at least one; otherwise Groups keeps
            // whatever the dto already held.
            if (searchResult.groups?.Any() == true)
            {
                ObservableCollection<UserGroupDto> callGroups = new ObservableCollection<UserGroupDto>();
                foreach (var group in searchResult.groups)
                {
                    callGroups.Add(ConvertGroupToGroupViewModel(group));
                }
                result.Groups = callGroups.ToList();
            }
        }


        private void PrepareContactList(List<UserNodeModel> contacts, GlobalSearchDto result, string contactType, bool isAddRange = true)
        {
            // Null or empty batches change nothing and start no presence request.
            if (contacts != null && contacts.Any())
            {
                ConvertToUserViewModel(contacts, _userNodeList, contactType);
                if(isAddRange)
                {
                    result.Contacts = result.Contacts ?? new List<UserNodeDto>();
                    result.Contacts.AddRange(_userNodeList.ToList());
                }
                else
                {
                    result.Contacts = _userNodeList.ToList();
                }
               
                // Each non-empty batch starts its own worker with its own copy of the buffer, so a
                // later batch refilling _userNodeList does not change what this worker sends.
                BackgroundWorker contactsOnline = new BackgroundWorker();
                contactsOnline.DoWork += ContactsOnline_DoWork;
                contactsOnline.RunWorkerAsync(_userNodeList.ToList());
            }
        }

        private void PrepareUsersContactList(GlobalSearchResponseModel searchResult, GlobalSearchDto result)
        {
            // Same conversion as PrepareContactList, but with no contact type, so IsActivated
            // depends on the user's own flag unless the login is OTT.
            if (searchResult.users_un?.Any() == true)
            {
                ConvertToUserViewModel(searchResult.users_un, _userNodeList);
                result.Contacts = result.Contacts ?? new List<UserNodeDto>();
                result.Contacts.AddRange(_userNodeList.ToList());
            }
        }
        public UserGroupDto ConvertGroupToGroupViewModel(UserGroupModel groupModel)
        {
            List<CallUserDto> callUserDetails = new List<CallUserDto>();
            // Members are sorted by name before conversion; a group with no members gets an empty
            // member list.
            if (groupModel?.members?.Any() == true)
            {
                foreach (var member in groupModel.members.OrderBy(x => x.name))
                {
                    var result = new CallUserDto
                    {
                        UserId = member.userId,
                        Email = member.email,
                        Name = member.FullName,
                        PhoneNo = member.phoneNo,
                        TenantId = member.tenantId,
                        ProfilePicture = NORVITRO.Services.ServiceUtility.GetProfilePictureFromImageMeta(member.imageMeta),
                        ImageMeta = member.imageMeta
                    };
                    result.UpdateProfilePicData(false);
                    callUserDetails.Add(result);
                }
            }
        
            UserGroupDto callGroups = new UserGroupDto();
            // A null group still yields an empty UserGroupDto rather than null.
            if (groupModel != null)
            {
                callGroups = UpdateGroupDetails(groupModel,callUserDetails);
            }
            callGroups.UpdateProfilePicData(false);
            return callGroups;
        }

        public async void ContactsOnline_DoWork(object sender, DoWorkEventArgs e)
        {
            bool globalSearchInProgress = false;
            //Method to avoid Contacts Online being trigger among multiple threads
            try
            {
                // The worker argument comes first; a copy of the shared buffer is used only when
                // no list was passed.
                List<UserNodeDto> batch = e.Argument as List<UserNodeDto> ?? _userNodeList?.ToList();
                // No socket connection or nothing to ask about means the lock is never taken.
                if (!_socketService.Connected || batch == null || batch.Count == 0)
                {
                    return;
                }
                // Waits while another instance or batch holds the static semaphore, so presence
                // requests go out one batch at a time.
                await _globalSearchLock.WaitAsync();
                globalSearchInProgress = true;
                // The batch is a copy taken when the worker was started, because a later search
                // clears and refills _userNodeList while this request is in flight.
                List<UserNodeDto> userNodeDtos = batch.Clone();

                if (userNodeDtos.Any())
                {
                    // Presence is requested by UserId, which ConvertContactToContactViewModel
                    // fills from userId or, failing that, _id.
                    await _socketService.GetPresenceState(userNodeDtos.Select(x => x.UserId).ToList());
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(ContactsOnline_DoWork), ex, methodName: nameof(ContactsOnline_DoWork));
            }
            finally
            {
                // Release the lock
                if (globalSearchInProgress)
                {
                    _globalSearchLock.Release();
                    ((BackgroundWorker)sender).Dispose();
                }
            }
        }

        public List<UserNodeDto> ConvertToUserViewModel(List<UserNodeModel> list, List<UserNodeDto> usersList, string contactType = null)
        {
            // A null list is replaced only locally, so the caller's variable is not updated. The
            // callers pass _userNodeList, which GlobalSearch has already created.
            usersList = usersList ?? new List<UserNodeDto>();
            if (usersList.Any()) usersList.Clear();
         
            // An entry is skipped when its _id or userId matches an Id already added, or when its
            // _id is the signed-in user's.
            foreach (var people in list)
            {
                if (!usersList.Any(x => x.Id == people._id || x.Id == people.userId))
                {
                    if(people._id != GlobalInstance.UserProfile?._id)
                    {
                        usersList.Add(ConvertContactToContactViewModel(people, contactType));
                    }
                }
            }
            return usersList;
        }

        public UserNodeDto ConvertContactToContactViewModel(UserNodeModel people, string contactType = null)
        {
            var numberTxt = GetPhoneNumber(people);
            var user = new UserNodeDto
            {
                IsSelected = people.isSelected,
                // if user id null then it contacts
                Id = (GlobalInstance.OTTLogin) ? people.userId ?? people._id : people._id,
                UserId = people.userId ?? people._id,
                Name = people.FullName,
                LName = people.lname,
                PhoneNo = !string.IsNullOrEmpty(people.phoneNo) ? numberTxt : null,
                Email = !string.IsNullOrEmpty(people.email) ? people.email : people.phoneNo,// for external contact email not coming so using phone number
                IsPhoneLabel = !string.IsNullOrEmpty(people.phoneNo),
                IsEmailLabel = !string.IsNullOrEmpty(people.email),
                TenantId = people.tenantId,
                ProfilePicture = NORVITRO.Services.ServiceUtility.GetProfilePictureFromImageMeta(people.imageMeta),
                UserRole = people.userRole,
                RequestStatus = people.status,
                RequestTime = people.cOn != DateTime.MinValue ? $"{CommonUtility.GetFormattedDatesChat(people.cOn.Date)} {CommonUtility.GetCultureShortTimeFormat(people.cOn.ToLocalTime())}" : "",
                IsActivated = contactType != null || people.isActivated || GlobalInstance.OTTLogin,
                ContactType = contactType,
                AcceptedBySelf = people.acceptedBySelf,
            };
            user.UpdateProfilePicData(false);
            return user;
        }

        private string GetPhoneNumber(UserNodeModel people)
        {
            // Numbers longer than 10 characters get a space after the first three. Example:
            // "919876543210" becomes "919 876543210". Ten characters or fewer, and null, pass
            // through unchanged.
            return people?.phoneNo?.Length > 10 ? people?.phoneNo?.Substring(0, 3) + " " + people?.phoneNo?.Substring(3) : people?.phoneNo;
        }

        public VcRoomNodesDto ConvertVCToVCRoomViewModel(VCRoomNodesModel vcRoom)
        {
            return new VcRoomNodesDto()
            {
                Id = vcRoom._id,
                Name = vcRoom.name,
                Type = vcRoom.type,
                Ipaddress = vcRoom.ipaddress,
                TenantId = vcRoom.tenantId,
                IsSelected = vcRoom.isSelected,
                COn = vcRoom.cOn,
                MOn = vcRoom.mOn,
                V = vcRoom.__v,
            };
        }
        #region Changes for unified Socket login

        private void ResetSocketConnection(ResetSocketConnectionModel socketConnectionModel)
        {
            // Replaces the socket used by ContactsOnline_DoWork; a worker already past its
            // connection check keeps the service it read.
            _socketService = socketConnectionModel.NewSocketService;
        }
        #endregion
        public void SaveSearchResult(List<GlobalSearchDisplayDto> selectedNodes)
        {
            // Every selected Id is removed from the history, but only the first three selected
            // nodes are put back, at the front.
            _listOfSuccessfulSearchNode.RemoveAll(node => selectedNodes.Any(selectedNode => selectedNode.Id == node.Id));
            _listOfSuccessfulSearchNode.InsertRange(0, selectedNodes.Take(3));
            // Trim to ten. Example: ten stored, two selected with one already present: removing
            // gives nine, inserting gives eleven, and the oldest one is dropped.
            if(_listOfSuccessfulSearchNode.Count > 10)
            {
                _listOfSuccessfulSearchNode.RemoveRange(10, _listOfSuccessfulSearchNode.Count - 10);
            }
            try
            {
                // Selection flags are reset in what is written, so a reloaded history starts
                // unselected until GetCachedSearchNodeList marks it.
                string data = JsonConvert.SerializeObject(_listOfSuccessfulSearchNode.Select(c =>
                {
                    c.IsSelected = false;
                    c.RowSelected = false;
                    return c;
                }).ToList());
                _serviceUtility.SaveSearchDataToFile(data);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SaveSearchResult));
            }
        }

        public bool IsSearchCachePresent()
        {
            // Reflects the in-memory list only; the file counts once GetCachedSearchNodeList has
            // loaded it.
            return _listOfSuccessfulSearchNode.Count > 0;
        }

        private void ClearSearchHistory()
        {
            // Called on logout, so history is dropped from memory and from the file.
            _listOfSuccessfulSearchNode.Clear();
            _serviceUtility.RemoveSearchHistoryFile();
        }

        public ObservableCollection<GlobalSearchDisplayDto> GetCachedSearchNodeList(List<GlobalSearchDisplayDto> selectedNodes)
        {
            try
            {
                string data = _serviceUtility.ReadSearchData("SearchResults");
                // When the file gives nothing, the current in-memory history is kept and returned.
                if (!string.IsNullOrEmpty(data))
                {
                    _listOfSuccessfulSearchNode = JsonConvert.DeserializeObject<List<GlobalSearchDisplayDto>>(data);
                    // Entries that are already chosen by the caller are marked both selected and
                    // row-selected.
                    foreach(var selectedNode in selectedNodes)
                    {
                        var globalSearchDisplayDto = _listOfSuccessfulSearchNode.FirstOrDefault(node => node.Id == selectedNode.Id);
                        if(globalSearchDisplayDto != null)
                        {
                            globalSearchDisplayDto.IsSelected = true;
                            globalSearchDisplayDto.RowSelected = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetCachedSearchNodeList));
            }
            // Wraps a copy of the history list, so changes to the returned collection do not alter
            // the stored history.
            return new ObservableCollection<GlobalSearchDisplayDto>(_listOfSuccessfulSearchNode);
        }

        private async Task<GlobalSearchResponseModel> GetSearchResult(string searchString)
        {
            var resultData = await _globalSearchService.GetDorriVoContactSearch(searchString);
            return resultData?.Data ?? new GlobalSearchResponseModel();
        }

        private bool IsValidEmailOrPhoneNumber(string searchString)
        {
            return CustomValidation.IsValidEmailFormat(searchString) || CustomValidation.IsValidMobileFormat(searchString);
        }

        private bool IsValidSearchResultData(GlobalSearchResponseModel searchResult)
        {
            // users_un is not counted here, so a response with only unregistered users still
            // triggers the e-mail/phone fallback.
            return searchResult != null &&
                   (searchResult.contacts?.Count > 0 ||
                    searchResult.contacts_ex?.Count > 0 ||
                    searchResult.groups?.Count > 0 ||
                    searchResult.vcs?.Count > 0 ||
                    searchResult.users?.Count > 0);
        }
        private UserGroupDto UpdateGroupDetails(UserGroupModel groupModel, List<CallUserDto> callUserDetails)
        {
            UserGroupDto callGroups = new UserGroupDto
            {
                Id = groupModel._id,
                UserId = groupModel.userId,
                Title = groupModel.title,
                Name = groupModel.title,
                Avatar = groupModel.avatar,
                OwnerName = groupModel.FullName,
                OwnerPhoneNo = groupModel.phoneNo,
                OwnerEmailId = groupModel.ownerEmailId,
                OwnerTenantId = groupModel.ownerTenantId,
                Members = callUserDetails,
                IsEditButtonVisible = true,
                NoOfParticipants = (groupModel.members?.Count + 1).ToString() + (groupModel.members?.Count + 1 <= 1 ? DorriVo.Common.Properties.Resources.strparticipant : DorriVo.Common.Properties.Resources.strParticipantstxt),
                NoOfMembers = groupModel.members != null ? groupModel.members.Count + 1 : 0,
                ImageMeta = groupModel.imageMeta,
            };
            return callGroups;
        }
    }
}
