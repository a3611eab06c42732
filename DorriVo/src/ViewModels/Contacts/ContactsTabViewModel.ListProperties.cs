using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Contacts;
using NORVITRO.Core;

namespace NORVITRO.ViewModels.Contacts
{
    public partial class ContactsTabViewModel : BaseListingViewModel
    {
        #region Search

        public bool IsMultipleButtonVisible
        {
            get => _isMultipleButtonVisible;
            set
            {
                _isMultipleButtonVisible = value;
                RaisePropertyChanged(nameof(IsMultipleButtonVisible));
            }
        }

        /// <summary>
        /// Typing a name searches the people list; clearing it shows the whole list again.
        /// </summary>
        public string UserSearchText
        {
            get => _userSearchText;
            set
            {
                _userSearchText = value;
                RaisePropertyChanged(nameof(UserSearchText));
                if (!string.IsNullOrWhiteSpace(value))
                {
                    _ = SearchUserNodeMethod(false);
                }
            }
        }

        public string VCSearchText
        {
            get => _vcSearchText;
            set
            {
                _vcSearchText = value;
                RaisePropertyChanged(nameof(VCSearchText));
            }
        }

        /// <summary>
        /// Each new text runs the contact search, unless IsContactSearchRequired is off; its
        /// results arrive in GlobalSearchNodeList.
        /// </summary>
        public string ContactSearchText
        {
            get => _contactSearchText;
            set
            {
                _contactSearchText = value;
                RaisePropertyChanged(nameof(ContactSearchText));
                if (IsContactSearchRequired)
                {
                    _ = ContactSearch();
                }
            }
        }

        public ObservableCollection<GlobalSearchDisplayDto> GlobalSearchNodeList
        {
            get => globalSearchNodeList;
            set
            {
                globalSearchNodeList = value;
                RaisePropertyChanged(nameof(GlobalSearchNodeList));
            }
        }

        /// <summary>
        /// True when a contact search found nothing.
        /// </summary>
        public bool SearchListVisibility
        {
            get => _searchListVisibility;
            set
            {
                _searchListVisibility = value;
                RaisePropertyChanged(nameof(SearchListVisibility));
            }
        }

        #endregion

        #region Recents

        public RecentCallDetailsModel SelectedRecentCallHistory
        {
            get => _selectedRecentCallHistory;
            set
            {
                _selectedRecentCallHistory = value;
                RaisePropertyChanged(nameof(SelectedRecentCallHistory));
            }
        }

        public ObservableCollection<RecentCallDetailsModel> RecentCallDetailsList
        {
            get => _recentCallDetailsList;
            set
            {
                _recentCallDetailsList = value;
                RaisePropertyChanged(nameof(RecentCallDetailsList));
            }
        }

        public bool IsRecentHistoryVisible
        {
            get => _isRecentHistoryVisible;
            set
            {
                _isRecentHistoryVisible = value;
                RaisePropertyChanged(nameof(IsRecentHistoryVisible));
            }
        }

        public bool IsRecentCallDetailsEmpty
        {
            get => _isRecentCallDetailsEmpty;
            set
            {
                _isRecentCallDetailsEmpty = value;
                RaisePropertyChanged(nameof(IsRecentCallDetailsEmpty));
            }
        }

        /// <summary>
        /// Offset and size of the page of recents or contacts being read.
        /// </summary>
        protected int SkipValue { get; set; }

        protected int LimitValue { get; set; }

        protected void InitializePaging()
        {
            SkipValue = 0;
            LimitValue = GlobalInstance.PageSize;
        }

        /// <summary>
        /// The role rules allow the current selection in a call; a refusal is shown to the user.
        /// </summary>
        private bool CanProceedWithAddToVideoCall() => RoleBasedCallValidation();

        #endregion

        #region Groups and favourites

        public bool IsAddButtonVisible
        {
            get => _isAddButtonVisible;
            set
            {
                _isAddButtonVisible = value;
                RaisePropertyChanged(nameof(IsAddButtonVisible));
            }
        }

        public bool IsFavouriteListEmpty
        {
            get => _isFavouriteListEmpty;
            set
            {
                _isFavouriteListEmpty = value;
                RaisePropertyChanged(nameof(IsFavouriteListEmpty));
            }
        }

        public bool IsGroupListEmpty
        {
            get => _isGroupListEmpty;
            set
            {
                _isGroupListEmpty = value;
                RaisePropertyChanged(nameof(IsGroupListEmpty));
            }
        }

        /// <summary>
        /// The channel screen shows the members' details panel.
        /// </summary>
        public bool IsShowUserDetails
        {
            get => _isShowUserDetails;
            set
            {
                _isShowUserDetails = value;
                RaisePropertyChanged(nameof(IsShowUserDetails));
            }
        }

        /// <summary>
        /// Marks the groups picked for the call in the groups list.
        /// </summary>
        private void PrePareGroupModel()
        {
            if (UserGroupsList == null)
            {
                return;
            }

            foreach (var group in UserGroupsList)
            {
                group.IsSelected = GlobalInstance.GroupsListSelected?.Any(x => x.Id == group.Id) == true;
            }
        }

        /// <summary>
        /// Stars a contact from another screen; the name, when known, is only for the toast.
        /// </summary>
        private async Task AddContactToFavouriteAsync(string userId)
        {
            string name = UserNodeList?.FirstOrDefault(x => x.Id == userId || x.UserId == userId)?.Name
                ?? DisplayGroupModel?.Members?.FirstOrDefault(x => x.UserId == userId)?.Name;
            await AddFavouriteInvoke(userId, FavouritesResourceType.Contact, name);
        }

        /// <summary>
        /// Rebuilds the starred list from the favourites the server keeps and marks starred
        /// groups; with isReloadRequired the favourites are fetched first when none are loaded.
        /// </summary>
        protected async Task BindFavouriteDataToLists(bool isReloadRequired = true)
        {
            if (isReloadRequired && GlobalInstance.AllFavouriteList == null)
            {
                await _favouriteModel.LoadFavouriteList();
            }

            var favourites = GlobalInstance.AllFavouriteList;
            var favouriteList = new ObservableCollection<FavouriteDto>();
            favourites?.contacts?.ForEach(x => favouriteList.Add(_favouriteModel.ConvertContactToFavouriteViewModel(x)));
            favourites?.groups?.ForEach(x => favouriteList.Add(_favouriteModel.ConvertGroupToFavouriteViewModel(x)));
            favourites?.vcs?.ForEach(x => favouriteList.Add(_favouriteModel.ConvertVCToFavouriteViewModel(x)));
            UpdateFavouriteMoreOptions(favouriteList, Constants.MeetWithVideo, Constants.MeetWithoutVideo);
            FavouriteContacts = favouriteList;

            if (UserGroupsList != null)
            {
                foreach (var group in UserGroupsList)
                {
                    group.IsFavourite = favourites?.groups?.Any(x => x._id == group.Id) == true;
                }
            }
        }

        /// <summary>
        /// Opens a chat with the displayed group.
        /// </summary>
        private void SendGroupChatMessage()
        {
            if (DisplayGroupModel == null)
            {
                return;
            }

            var chatThread = new ChatThreadDto
            {
                Id = DisplayGroupModel.Id,
                UserId = DisplayGroupModel.Id,
                Name = DisplayGroupModel.Title,
                IsGroupChat = true,
                ProfilePicture = DisplayGroupModel.ProfilePicture,
                Members = new ObservableCollection<CallUserDto>(DisplayGroupModel.Members ?? new List<CallUserDto>())
            };
            Messenger.Default.Send(new RecentsModel(false, false));
            Messenger.Default.Send(chatThread);
        }

        #endregion

        #region VC rooms and external contacts

        /// <summary>
        /// Shows the VC rooms tab with its create choice.
        /// </summary>
        private void GotoMyVcRoomTab()
        {
            IsVCRoomTabVisible = true;
            IsVCRoomTextVisible = false;
            IsVCRoomCreateSelectionVisible = true;
        }

        /// <summary>
        /// Adds the server's external contacts to the external list and to the list whose presence
        /// is followed.
        /// </summary>
        private void ConvertContactsToExternalViewModel(ExternalContactsResponse externalContacts)
        {
            if (externalContacts?.contacts == null)
            {
                return;
            }

            foreach (var contact in externalContacts.contacts)
            {
                var user = _globalSearchModel.ConvertContactToContactViewModel(contact, "EX");
                ExternalContacts.Add(user);
                _externalContactsStatusList.Add(user);
            }
        }

        #endregion
    }
}
