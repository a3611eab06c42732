/*
 * Loads two contact lists, directory people and phone contacts, from the contact service. Each
 * fetched page is merged into a private collection, and a name-sorted copy is written to the
 * global singleton, which later non-paging calls return as a cache. Background workers run paged
 * loads on the UI dispatcher and raise a completion event. After each merge, a short-lived worker
 * asks the socket service for the presence of the loaded ids. Recent call history is turned into
 * display rows, choosing title, picture, user id and call type by whether the call was a group
 * call and who placed it. Logout cancels the workers and empties both caches.
 */
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Services.SocketLayer;
using ResponseModels = DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Contacts;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using NORVITRO.ModelLayer.Interfaces;
using DorriVo.Constant;
using DorriVo.Common.Properties;
using System.ComponentModel;

namespace NORVITRO.ModelLayer
{
    /// <summary>
    /// Pages returned by the contact service are appended to the private lists, and those lists are
    /// mirrored into the global caches, so the two must be reset together.
    /// </summary>
    public class ContactsModel : IContactsModel
    {
        private readonly IContactService _contactService;
        readonly IGlobalSearchModel _globalSearchModel;
        /// <summary>
        /// Both loaders are created once in the constructor and reused; BackgroundWorker throws
        /// InvalidOperationException if RunWorkerAsync is called while it is still busy.
        /// </summary>
        readonly BackgroundWorker _morePhoneContactLoader;
        readonly BackgroundWorker _moreDirectoryLoader;

        public int AllPeopleCount { get; private set; }
        public int AllPhoneContactsCount { get; private set; }
        /// <summary>
        /// Starts true so a caller may ask for the first page before any response; only
        /// GetMorePeopleFromNodeAPI changes it.
        /// </summary>
        public bool IsMorePeopleAvailable { get; private set; } = true;

        public bool IsPeoplesLoadInprogress { get; private set; }
        public bool IsPhoneContactsLoadInprogress { get; private set; }
        /// <summary>
        /// Accumulates directory pages across paging calls; it is set to null on logout and
        /// recreated lazily by LoadActiveUsersList and OrderByCollection.
        /// </summary>
        private ObservableCollection<UserNodeDto> _userNodeList;
        private ObservableCollection<UserNodeDto> _phoneContactsNodeList;

        public event LoadContactsCompleted ContactsListUpdateEvent;
        public event LoadContactsCompleted DirectoryListUpdateEvent;

        private ISocketService _socketService;

        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(ContactsModel) };
        private BaseGlobalVariables _globalInstance => BaseGlobalVariables.Instance;

        public ContactsModel(IDialogService dialogService, IContactService contactService, IGlobalSearchModel globalSearchModel, ISocketService socketService, IServiceUtility serviceUtility)
        {
            // When a ResetSocketConnectionModel message arrives, the socket service is replaced,
            // so later presence lookups go to the new connection.
            Messenger.Default.Register<ResetSocketConnectionModel>(this, ResetSocketConnection);
            _contactService = contactService;
            _globalSearchModel = globalSearchModel;
            _socketService = socketService;
            serviceUtility.OnLogout += ResetValues;

            // Constructing the model replaces both global caches with empty collections,
            // discarding any list cached earlier.
            _globalInstance.AllUserNodeList = new ObservableCollection<UserNodeDto>();
            _globalInstance.AllPhoneContactList = new ObservableCollection<UserNodeDto>();
            if (_morePhoneContactLoader == null)
            {
                _morePhoneContactLoader = new BackgroundWorker();
                _morePhoneContactLoader.WorkerSupportsCancellation = true;
                _morePhoneContactLoader.DoWork += OnPhoneContacts_DoWork;
            }
            if (_moreDirectoryLoader == null)
            {
                _moreDirectoryLoader = new BackgroundWorker();
                _moreDirectoryLoader.WorkerSupportsCancellation = true;
                _moreDirectoryLoader.DoWork += OnDirectoryDoWork;
            }

        }
        /// <summary>
        /// On background thread worker
        /// </summary>
        private void OnPhoneContacts_DoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork runs on a worker thread, so the load is marshalled to the UI thread; the
            // completion event and flag reset run inside the lambda after the awaited load
            // finishes.
            if (Application.Current != null)
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    int contactsNextPageID = -1;
                    try
                    {
                        IsPhoneContactsLoadInprogress = true;
                        contactsNextPageID = 0;
                        // NORVITROLogin is passed as the isPhoneContacts argument, so this loads
                        // phone contacts when that flag is set and the directory list otherwise.
                        var login = _globalInstance.NORVITROLogin;
                        // nextSet is true, so the cache check is bypassed and page 0 is always
                        // fetched and appended.
                        await LoadActiveUsersList(null, true, contactsNextPageID, login);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "directory_DoWork", ex);
                    }
                    finally
                    {
                        ContactsListUpdateEvent?.Invoke();
                        IsPhoneContactsLoadInprogress = false;
                    }
                });
        }

        /// <summary>
        /// Returns null on an invalid token. With nextSet false and a non-empty global cache, it
        /// returns a copy of that cache without any request. Otherwise it fetches one page if
        /// online, merges it, and returns a name-sorted copy of the private list.
        /// </summary>
        public async Task<ObservableCollection<UserNodeDto>> LoadActiveUsersList(string searchString = null, bool nextSet = false, int currentPage = 0, bool isPhoneContacts = false)
        {
            try
            {
                if (CommonUtility.IsInvalidToken())
                {
                    return null;
                }

                // The lists are null after ResetValues, so they are recreated here before any
                // merge.
                _userNodeList = _userNodeList ?? new ObservableCollection<UserNodeDto>();
                _phoneContactsNodeList = _phoneContactsNodeList ?? new ObservableCollection<UserNodeDto>();

                if (!nextSet)
                {
                    ObservableCollection<UserNodeDto> userList = GetUserList(isPhoneContacts, out var evaluated);
                    // GetUserList returns an empty collection with evaluated false when the cache
                    // is empty, and control falls through to the fetch.
                    if (userList != null && evaluated)
                    {
                        return userList;
                    }
                }

                // When offline, nothing is fetched and the current private list is returned
                // sorted, which may be empty.
                if (CheckingInternet.IsConnectedToInternet())
                {
                    Logger.Instance.Info(_entityIdentification, "UserNodeView LoadPeoples Started");
                    // A negative page is clamped; for example -1 requests page 0.
                    var peopleList = await _contactService.GetContactsFromNodeAPI(searchString, currentPage < 0 ? 0 : currentPage,
                         isPhoneContacts, GAConstants.GA_Home, GAConstants.GA_CData);
                    if (peopleList != null)
                        UpdateCollectionWithResponse(peopleList, isPhoneContacts);
                }

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "Contacts Data Loading", ex);
            }
            // Reached after success and after a logged exception alike, so callers get the merged
            // list even when a step failed.
            return OrderByCollection(isPhoneContacts);
        }

        /// <summary>
        /// Also reseeds the private list from the global cache, so a later paging call appends to
        /// the cached contents. The second copy returned keeps caller edits from touching the
        /// private list.
        /// </summary>
        private ObservableCollection<UserNodeDto> GetUserList(bool isPhoneContacts, out bool evaluated)
        {
            evaluated = false;
            if (!isPhoneContacts && _globalInstance.AllUserNodeList != null && _globalInstance.AllUserNodeList.Count > 0)
            {
                evaluated = true;
                _userNodeList = new ObservableCollection<UserNodeDto>(_globalInstance.AllUserNodeList.ToList());
                return new ObservableCollection<UserNodeDto>(_userNodeList);
            }
            if (isPhoneContacts && _globalInstance.AllPhoneContactList != null && _globalInstance.AllPhoneContactList.Count > 0)
            {
                evaluated = true;
                _phoneContactsNodeList = new ObservableCollection<UserNodeDto>(_globalInstance.AllPhoneContactList.ToList());
                return new ObservableCollection<UserNodeDto>(_phoneContactsNodeList);
            }
            return new ObservableCollection<UserNodeDto>();
        }

        /// <summary>
        /// A null result or null data becomes an empty response with no contacts, so only the log
        /// lines run. Counts are updated before the merge.
        /// </summary>
        private void UpdateCollectionWithResponse(ServiceResult<AvailableActiveUsersListNodeResponse> serviceResult, bool isPhoneContacts)
        {
            AvailableActiveUsersListNodeResponse peopleList = serviceResult?.Data;
            peopleList = peopleList ?? new AvailableActiveUsersListNodeResponse();

            Logger.Instance.Info(_entityIdentification, "UserNodeView LoadPeoples Ended");

            Logger.Instance.Info(_entityIdentification, "UserNodeView LoadPeoples Response Processing Started");

            if (peopleList.contacts != null && peopleList.contacts.Any())
            {
                if (!_globalInstance.OTTLogin)
                {
                    UpdateNonOTTLoginCollection(peopleList, isPhoneContacts);
                }
                else
                {
                    // The OTT path ignores isPhoneContacts and always updates AllPeopleCount.
                    UpdateOTTLoginCollection(peopleList);
                }

                UpdateCollection(peopleList, isPhoneContacts);
                Logger.Instance.Info(_entityIdentification, $"ConvertToUserViewModel Ended");

                // A new worker is made for each response and disposes itself when its handler
                // finishes. The ids always come from the directory list, preferring UserId and
                // falling back to Id.
                BackgroundWorker contactsOnline = new BackgroundWorker();
                contactsOnline.DoWork += OnContactsOnline_DoWork;
                contactsOnline.RunWorkerAsync(_userNodeList?.Select(x => x.UserId ?? x.Id).ToList());
                Logger.Instance.Info(_entityIdentification, $"SendOnlineSocket Ended", false);
            }

            Logger.Instance.Info(_entityIdentification, "UserNodeView LoadPeoples Response Processing Ended");
        }

        /// <summary>
        /// Never returns null: a missing list is recreated empty, and the result is a new
        /// collection sorted by Name.
        /// </summary>
        private ObservableCollection<UserNodeDto> OrderByCollection(bool isPhoneContacts)
        {
            if (isPhoneContacts)
            {
                _phoneContactsNodeList = _phoneContactsNodeList ?? new ObservableCollection<UserNodeDto>();
                return new ObservableCollection<UserNodeDto>(_phoneContactsNodeList.OrderBy(x => x.Name).ToList());
            }
            _userNodeList = _userNodeList ?? new ObservableCollection<UserNodeDto>();
            return new ObservableCollection<UserNodeDto>(_userNodeList.OrderBy(x => x.Name).ToList());
        }

        /// <summary>
        /// Directory counts leave out the signed-in user when that user's id appears in the
        /// returned page. For example, totalCount 50 with self present gives 49. With totalCount 0,
        /// a page of 20 that includes self gives 19.
        /// </summary>
        private void UpdateNonOTTLoginCollection(AvailableActiveUsersListNodeResponse peopleList, bool isPhoneContacts)
        {
            if (!isPhoneContacts)
            {
                if (peopleList.totalCount > 0)
                {
                    AllPeopleCount = peopleList.contacts.Any(x => x._id == _globalInstance.UserProfile?._id)
                       ? peopleList.totalCount - 1 : peopleList.totalCount;
                }
                else
                {
                    AllPeopleCount = peopleList.contacts.Any(x => x._id == _globalInstance.UserProfile?._id)
                        ? peopleList.contacts.Count - 1 : peopleList.contacts.Count;
                }
            }
            else
            {
                // Phone contact counts use total instead of totalCount, fall back to the page
                // size, and do not exclude the signed-in user.
                AllPhoneContactsCount = peopleList.total > 0 ? peopleList.total : peopleList.contacts.Count;
            }
        }

        private void UpdateCollection(AvailableActiveUsersListNodeResponse peopleList, bool isPhoneContacts)
        {
            List<UserNodeDto> newContacts;
            if (isPhoneContacts)
            {
                // The current list is passed alongside the new contacts, and only the returned
                // items are appended.
                newContacts = _globalSearchModel.ConvertToUserViewModel(peopleList.contacts, _phoneContactsNodeList.ToList(), null);
                _phoneContactsNodeList.AddRange(newContacts);
            }
            else
            {
                newContacts = _globalSearchModel.ConvertToUserViewModel(peopleList.contacts, _userNodeList.ToList(), null);
                _userNodeList.AddRange(newContacts);
            }

            if (isPhoneContacts)
            {
                _globalInstance.AllPhoneContactList = new ObservableCollection<UserNodeDto>(_phoneContactsNodeList.OrderBy(x => x.Name).ToList());
            }
            else
            {
                _globalInstance.AllUserNodeList = new ObservableCollection<UserNodeDto>(_userNodeList.OrderBy(x => x.Name).ToList());
            }

            // Under OTT login this runs after the branch above, so the phone contact cache always
            // ends up holding the sorted directory list.
            if (_globalInstance.OTTLogin)
            {
                _globalInstance.AllPhoneContactList = new ObservableCollection<UserNodeDto>(_userNodeList.OrderBy(x => x.Name).ToList());
            }
        }

        /// <summary>
        /// OTT counts use total. The signed-in user, matched on _id or userId, is excluded only
        /// when the profile has no email; for example, total 30 with self found gives 29.
        /// </summary>
        private void UpdateOTTLoginCollection(AvailableActiveUsersListNodeResponse peopleList)
        {
            if (_globalInstance.UserProfile.email == null)
            {
                var devUserName = peopleList.contacts.FirstOrDefault(x => x._id == _globalInstance.UserProfile?._id || x.userId == _globalInstance.UserProfile?._id);
                if (peopleList.total > 0)
                {
                    AllPeopleCount = devUserName != null ? peopleList.total - 1 : peopleList.total;
                }
                else
                {
                    AllPeopleCount = devUserName != null ? peopleList.contacts.Count - 1 : peopleList.contacts.Count;
                }
            }
            else
            {
                AllPeopleCount = peopleList.total > 0 ? peopleList.total : peopleList.contacts.Count;
            }
        }

        /// <summary>
        /// On background worker thread
        /// </summary>
        public async void OnContactsOnline_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (!_socketService.Connected)
                {
                    return;
                }

                // Yields null if the argument is not a List<string>, for example when the
                // directory list was null, and then no request is sent.
                var peopleIds = e.Argument as List<string>;
                if (peopleIds != null && peopleIds.Any())
                {
                    // Ids with the "gu-" prefix are dropped before the presence request; null ids
                    // are kept.
                    peopleIds.RemoveAll(x => x != null && x.StartsWith("gu-"));
                    await _socketService.GetPresenceState(peopleIds);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "ContactsOnline_DoWork", ex);
            }
            finally
            {
                ((BackgroundWorker)sender).Dispose();
            }
        }

        public void LoadContactsInBackground()
        {
            // Throws if the worker is still running from a previous call.
            _morePhoneContactLoader.RunWorkerAsync();
        }

        /// <summary>
        /// Called on logout. CancelAsync only requests cancellation on each worker.
        /// </summary>
        public void ResetValues()
        {
            if (_morePhoneContactLoader != null)
            {
                _morePhoneContactLoader.CancelAsync();
            }

            if (_moreDirectoryLoader != null)
            {
                _moreDirectoryLoader.CancelAsync();
            }
            // The global caches are emptied with the private lists, so the next user to sign in
            // loads their own contacts instead of the signed-out user's.
            _userNodeList = null;
            // The private lists are recreated lazily on the next load.
            _phoneContactsNodeList = null;
            _globalInstance.AllUserNodeList = new ObservableCollection<UserNodeDto>();
            _globalInstance.AllPhoneContactList = new ObservableCollection<UserNodeDto>();
        }

        private void ResetSocketConnection(ResetSocketConnectionModel socketConnectionModel)
        {
            _socketService = socketConnectionModel.NewSocketService;
        }

        public void LoadDirectoryInBackground()
        {
            _moreDirectoryLoader.RunWorkerAsync();
        }
        /// <summary>
        /// On background thread worker
        /// </summary>
        private void OnDirectoryDoWork(object sender, DoWorkEventArgs e)
        {
            Application.Current?.Dispatcher.Invoke(async () =>
            {
                int peopleNextPageId = -1;
                try
                {
                    IsPeoplesLoadInprogress = true;
                    // The counter goes from -1 to 0, so this always requests the first page.
                    peopleNextPageId++;
                    await LoadActiveUsersList(null, true, peopleNextPageId);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, nameof(OnDirectoryDoWork), ex);
                }
                finally
                {
                    DirectoryListUpdateEvent?.Invoke();
                    IsPeoplesLoadInprogress = false;
                }
            });

        }

        /// <summary>
        /// Forwards offset and limit unchanged to the contact service.
        /// </summary>
        public async Task<ResponseModels.RecentCallHistoryDataModel> GetRecentCallHistoryAsync(string offset, string limit)
        {
            return await _contactService.GetRecentCallHistory(offset, limit);
        }
        /// <summary>
        /// Rows are ordered newest first by cOn. A null model or history gives an empty collection,
        /// and null entries are skipped. On an exception, the rows built so far are returned.
        /// </summary>
        public ObservableCollection<RecentCallDetailsModel> UpdateRecentCallDetailsModel(ResponseModels.RecentCallHistoryDataModel recentCallHistoryDataModel)
        {
            ObservableCollection<RecentCallDetailsModel> observableCollection = new ObservableCollection<RecentCallDetailsModel>();

            try
            {
                var groupedCallHistory = recentCallHistoryDataModel?.callHistory?.OrderByDescending(x => x.cOn).ToList();
                if (groupedCallHistory == null)
                {
                    return observableCollection;
                }

                foreach (var callHistory in groupedCallHistory)
                {
                    if (callHistory != null)
                    {
                        var recentCallDetailsModel = new RecentCallDetailsModel()
                        {
                            CallType = GetHistoryCallerType(callHistory),
                            GroupID = callHistory.groupId,
                            CallTime = GetCallTime(callHistory.cOn),
                            Name = GetCallHistoryTitle(callHistory),
                            UserId = GetCallHistoryUserId(callHistory),
                            ProfilePicture = GetProfilePicture(callHistory),
                            CallMembers = callHistory.members,
                            IsMissedCall = callHistory.isMissedCall
                        };
                        // A one-to-one call whose other member cannot be found gets the title null
                        // + " " + null, which is a single space, and is dropped here.
                        if (!string.IsNullOrWhiteSpace(recentCallDetailsModel.Name) && recentCallDetailsModel.Name.Trim().Length > 0)
                        {
                            recentCallDetailsModel.UpdateProfilePicData(false);
                            observableCollection.Add(recentCallDetailsModel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(UpdateRecentCallDetailsModel));
            }


            return observableCollection;
        }

        /// <summary>
        /// A call counts as a group call when groupId is neither null nor "0". Otherwise the id is
        /// taken from the first member who is not the signed-in user, or null if there is none.
        /// </summary>
        private string GetCallHistoryUserId(ResponseModels.CallHistory callHistory)
        {
            if (callHistory.groupId != null && callHistory.groupId != "0")
            {
                return callHistory.userId;
            }

            ResponseModels.CallMembers callMembers = callHistory.members?.FirstOrDefault(x => x.userId != _globalInstance.UserProfile._id);

            if (callMembers == null)
            {
                return null;
            }

            return callMembers.userId;
        }

        /// <summary>
        /// Group calls get the placeholder picture. For a call placed by someone else, the picture
        /// URL is baseurl followed by path when imageMeta has a filePath. For the user's own call,
        /// the other member's imageMeta is used.
        /// </summary>
        private string GetProfilePicture(ResponseModels.CallHistory callHistory)
        {
            if (callHistory.groupId != null && callHistory.groupId != "0")
            {
                return Constants.NoProfilePic;
            }

            if (_globalInstance.UserProfile._id != callHistory.userId)
            {
                if (string.IsNullOrEmpty(callHistory.imageMeta?.filePath))
                {
                    return Constants.NoProfilePic;
                }
                else
                {
                    return string.Concat(callHistory.imageMeta.baseurl, callHistory.imageMeta.path);
                }
            }
            else
            {
                var callMembers = callHistory.members?.FirstOrDefault(x => x.userId != _globalInstance.UserProfile._id);
                return ServiceUtility.GetProfilePictureFromImageMeta(callMembers?.imageMeta);
            }
        }

        /// <summary>
        /// Group calls use the call title, and calls placed by someone else use ownerName. Calls
        /// the user placed use the other member's first and last name joined by a space.
        /// </summary>
        private string GetCallHistoryTitle(ResponseModels.CallHistory callHistory)
        {
            if (callHistory.groupId != null && callHistory.groupId != "0")
            {
                return callHistory.title;
            }

            if (_globalInstance.UserProfile._id != callHistory.userId)
            {
                return callHistory.ownerName;
            }

            var callMembers = callHistory.members?.FirstOrDefault(x => x.userId != _globalInstance.UserProfile._id);

            return callMembers?.name + " " + callMembers?.lname;
        }

        /// <summary>
        /// Calls the signed-in user placed are outgoing; all others are missed or incoming
        /// depending on isMissedCall.
        /// </summary>
        private string GetHistoryCallerType(ResponseModels.CallHistory callHistory)
        {
            if (_globalInstance.UserProfile._id != callHistory.userId)
            {
                return GetCallType(callHistory);
            }

            return Resources.strOutgoingCall;
        }

        private static string GetCallType(ResponseModels.CallHistory callHistory)
        {
            if (!callHistory.isMissedCall)
            {
                return Resources.strIncomingCall;
            }

            return Resources.strMissedCall;
        }

        /// <summary>
        /// Gives the local short time, followed by ", " and the formatted date text when
        /// GetFormattedDateTimeToLocal returns any. DateTime.ToLocalTime treats an Unspecified kind
        /// as UTC.
        /// </summary>
        private string GetCallTime(DateTime cOn)
        {
            string time = CommonUtility.GetFormattedDateTimeToLocal(cOn);
            if (string.IsNullOrEmpty(time))
            {
                return cOn.ToLocalTime().ToString(CommonUtility.GetCurrentShortTimeFormat());
            }
            return cOn.ToLocalTime().ToString(CommonUtility.GetCurrentShortTimeFormat()) + ", " + time;
        }

        /// <summary>
        /// Independent of the cached lists: it neither reads nor updates the private lists or
        /// global caches. It only sets IsMorePeopleAvailable and converts the page, passing null in
        /// place of an existing list.
        /// </summary>
        public async Task<List<UserNodeDto>> GetMorePeopleFromNodeAPI(int page = 0)
        {
            var peopleList = (await _contactService.GetContactsFromNodeAPI(null, page, false, null, null))?.Data;
            peopleList = peopleList ?? new AvailableActiveUsersListNodeResponse();
            IsMorePeopleAvailable = peopleList.moreAvailable;
            if (peopleList.contacts != null && peopleList.contacts.Any())
            {
                return _globalSearchModel.ConvertToUserViewModel(peopleList.contacts, null, null);
            }
            // Returns null rather than an empty list when the page has no contacts, so callers
            // must check for null.
            return null;
        }
    }
}
