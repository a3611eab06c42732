/*
 * Searches and lists contacts for the contacts tab, opens a chat from a selected recent call, and
 * starts a call from recents. Network and search calls are awaited off the UI thread, and their
 * results are written into the bound collections inside Dispatcher callbacks. UserNodeList is
 * shared by the user search and the paged contact load: the search replaces it, while the contact
 * load appends to it. Chat creation and search refreshes reach other view models only through
 * Messenger.Default messages. Failures are logged and swallowed, so callers never see exceptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Messaging;
using NORVITRO.Core;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Contacts;
using Microsoft.AppCenter.Analytics;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Polly;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace NORVITRO.ViewModels.Contacts
{
    public partial class ContactsTabViewModel : BaseListingViewModel
    {
        /// <summary>
        /// Finds the member whose UserId matches among DisplayGroupModel's members and passes it to
        /// AddFavouriteInvoke as a contact favourite, discarding the result. If the model, its
        /// members or the match is null, nothing is called.
        /// </summary>
        private async Task UpdateUserStatus(string userId)
        {
            if (DisplayGroupModel?.Members?.FirstOrDefault(x => x.UserId == userId) is { } user)
            {
                _ = await AddFavouriteInvoke(user.UserId, FavouritesResourceType.Contact, user.Name).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Clears the old selection and list, then fills UserNodeList locally when the search text
        /// is blank or through the global search otherwise. PostUserSearchAction then runs on the
        /// UI thread in both cases.
        /// </summary>
        private async Task SearchUserNodeMethod(bool isLoaderRequired)
        {
            try
            {
                this.LoaderVisibility = isLoaderRequired;
                this.ContactsSvgVisibility = false;
                this.IsAutoFillPanelOpen = false;
                // Returning here still runs the finally block, so a loader switched on above is
                // switched off again.
                if (this.IsForceLogOut())
                {
                    return;
                }

                this.ResetContactsSelection();
                // A new collection is created before branching, so a failed or empty global search
                // leaves an empty list rather than stale results.
                this.UserNodeList = new ObservableCollection<UserNodeDto>();
                if (string.IsNullOrWhiteSpace(this.UserSearchText))
                {
                    Application.Current?.Dispatcher.Invoke(() =>
                    {
                        this.PrepareUserNodeList();
                    });
                }
                else
                {
                    await this.GlobalSearchAction().ConfigureAwait(true);
                }

                Application.Current?.Dispatcher.Invoke(this.PostUserSearchAction);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_MembersToGroup, GAConstants.GA_MembersToGroup, ex, methodName: nameof(SearchUserNodeMethod));
            }
            finally
            {
                // When no loader was requested, LoaderVisibility was already set false at the
                // start, so only the true case needs resetting.
                if (isLoaderRequired)
                {
                    this.LoaderVisibility = false;
                }
            }
        }

        /// <summary>
        /// Awaits the search using the current text and GetSearchType, then rebuilds UserNodeList
        /// on the UI thread. When the search returns no contacts, the list is left as the caller
        /// prepared it.
        /// </summary>
        private async Task GlobalSearchAction()
        {
            try
            {
                var searchDetails = await this._globalSearchModel.GlobalSearch(this.UserSearchText, this.GetSearchType()).ConfigureAwait(true);
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    // The close button is shown only when the text has become blank by the time
                    // results arrive.
                    this.IsPeopleSearchCloseVisible = string.IsNullOrWhiteSpace(this.UserSearchText);
                    if (searchDetails?.Contacts?.Any() == true)
                    {
                        this.UserNodeList = new ObservableCollection<UserNodeDto>();
                        foreach (var contact in searchDetails.Contacts!)
                        {
                            // A contact is skipped when an existing item's Id equals either its
                            // UserId or its Id. For example, with an item of Id "a" already
                            // present, a contact with UserId "a" is dropped.
                            if (this.UserNodeList.Any(x => x.Id == contact.UserId || x.Id == contact.Id))
                            {
                                continue; // ignore already added users
                            }

                            this.UserNodeList.Add(contact);
                        }

                        // remove the current user from list
                        var contactUserDetail = this.UserNodeList.FirstOrDefault(x => x.Id == this.GlobalInstance.UserProfile?._id || x.UserId == this.GlobalInstance.UserProfile?._id);
                        // When no entry matches the profile id, Remove gets null, returns false
                        // and the list stays unchanged.
                        _ = this.UserNodeList.Remove(contactUserDetail);
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, methodName: nameof(GlobalSearchAction));
            }
        }

        /// <summary>
        /// Builds a ChatThreadDto from SelectedRecentCallHistory and announces it through
        /// Messenger. Nothing happens when offline.
        /// </summary>
        private async Task RecentHistoyCreateChatMethodAsync()
        {
            try
            {
                if (!this.IsConnectedToInternet(true))
                {
                    return;
                }

                ChatThreadDto chatThreadDto = new ChatThreadDto();
                // A GroupID containing "g-" marks a group call. Any other entry is treated as a
                // one-to-one chat with the history's user.
                if (SelectedRecentCallHistory?.GroupID?.Contains("g-") == true)
                {
                    var currentUserDetail = this.SelectedRecentCallHistory.CallMembers.FirstOrDefault(x => x.userId == this.GlobalInstance.UserProfile._id);
                    var group = this.GlobalInstance.AllUsersGroupModelList
                        .FirstOrDefault(x => x.Id == this.SelectedRecentCallHistory.GroupID);

                    // Both Id and UserId carry the group id for group threads, just as both carry
                    // the user id for direct chats.
                    chatThreadDto.UserId = chatThreadDto.Id = group.Id;
                    chatThreadDto.Name = group.Name;
                    chatThreadDto.IsGroupChat = true;
                    chatThreadDto.Members = new ObservableCollection<CallUserDto>();
                    UpdateMembers(chatThreadDto, currentUserDetail, group);
                    chatThreadDto.ProfilePicture = group.ProfilePicture;
                    // If UpdateMembers leaves, for example, one member, the dialog is shown and no
                    // message is sent.
                    if (chatThreadDto.Members.Count < 2)
                    {
                        _ = await this.DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.MinMembersForChat,
                            DorriVo.Common.Properties.Resources.MembersForChat, true);
                        return;
                    }
                }
                else
                {
                    chatThreadDto.UserId = chatThreadDto.Id = this.SelectedRecentCallHistory.UserId;
                    chatThreadDto.Name = this.SelectedRecentCallHistory.Name;
                    chatThreadDto.ProfilePicture = this.SelectedRecentCallHistory.ProfilePicture;
                }

                // RecentsModel is sent before the thread itself, and the analytics event is logged
                // only after both messages.
                Messenger.Default.Send(new RecentsModel(false, false));
                Messenger.Default.Send<ChatThreadDto>(chatThreadDto);
                LogGoogleAnalytics(chatThreadDto.IsGroupChat);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_GroupProfile, GAConstants.GA_Chat, ex, methodName: nameof(RecentHistoyCreateChatMethodAsync));
            }
        }
        /// <summary>
        /// Runs the contact search box query and publishes the results to GlobalSearchNodeList. A
        /// null ContactSearchText throws on Length and ends in the catch.
        /// </summary>
        private async Task ContactSearch()
        {
            try
            {
                // Empty text only asks listeners to refresh and skips the network call.
                if (this.ContactSearchText.Length == 0)
                {
                    Messenger.Default.Send(new ContactSearchRefesh());
                    return;
                }

                // The search types depend on the login kind: a NORVITRO login also searches users
                // and vcs, while any other login is limited to contacts, contacts_ex and groups.
                string type = this.GlobalInstance.NORVITROLogin ? "users,contacts,contacts_ex,vcs,groups" : "contacts,contacts_ex,groups";
                var response = await this._globalSearchModel.SearchUserNodeMethod(this.ContactSearchText, type).ConfigureAwait(true);
                // BeginInvoke queues the update, so this method returns before the list is
                // assigned.
                App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
                {
                    if (response != null)
                    {
                        // The results are assigned half a second after they arrive, and the
                        // refresh message follows the assignment.
                        await Task.Delay(500);
                        this.GlobalSearchNodeList = response;
                        Messenger.Default.Send(new ContactSearchRefesh());
                        this.UpdateGlobalSearchNodeListMoreOptions();
                    }
                    else
                    {
                        this.GlobalSearchNodeList = new ObservableCollection<GlobalSearchDisplayDto>();
                    }

                    // True when there are no results, whether the response was null or empty.
                    this.SearchListVisibility = this.GlobalSearchNodeList.Count == 0;

                    // Analytics
                    this._serviceUtility.TrackGAEvent(GAConstants.GA_Home, GAConstants.GA_SearchClicked, null, false);
                }));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, methodName: nameof(ContactSearch));
            }
        }
        /// <summary>
        /// Being async void, callers cannot await this load or observe its completion. The loader
        /// is cleared either in the UI callback or in the catch.
        /// </summary>
        private async void RecentHistoryCollection(bool isLoaderRequired)
        {
            try
            {
                this.LoaderVisibility = isLoaderRequired;
                var vcRoomNodeList = new List<VcRoomNodesDto>();
                this.InitializePaging();
                this.VCRoomNodesList = new ObservableCollection<VcRoomNodesDto>();
                // The skip and limit values are passed as strings.
                _ = await _contactsModel.GetRecentCallHistoryAsync(this.SkipValue.ToString(), this.LimitValue.ToString()).ConfigureAwait(true);
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    if (vcRoomNodeList?.Count > 0)
                    {
                        foreach (var item in vcRoomNodeList)
                        {
                            this.VCRoomNodesList.Add(item);
                        }
                    }

                    this.LoaderVisibility = false;
                });
            }
            catch (Exception ex)
            {
                this.LoaderVisibility = false;
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_SearchRecentCallHistory,
                    GAConstants.GA_SearchRecentCallHistory, ex, methodName: nameof(RecentHistoryCollection));
            }
        }
        /// <summary>
        /// Appends one page of active users to the existing UserNodeList instead of replacing it,
        /// and applies contact options to each user.
        /// </summary>
        private async Task GetAllContacts(bool isLoaderRequired)
        {
            try
            {
                this.LoaderVisibility = isLoaderRequired;
                List<UserNodeDto> userNodeListResult = new List<UserNodeDto>();
                this.InitializePaging();
                // The page of contacts at SkipValue is read into userNodeListResult.
                userNodeListResult.AddRange(await this._contactsModel.LoadActiveUsersList(currentPage: this.SkipValue / this.LimitValue).ConfigureAwait(true));
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    if (userNodeListResult?.Count > 0)
                    {
                        foreach (var item in userNodeListResult)
                        {
                            this.UserNodeList.Add(item);
                            UpdateContactOptions(item);
                        }

                        // The current user is removed only when the page added at least one item.
                        this.RemoveCurrentUser();
                    }

                    this.LoaderVisibility = false;
                });
            }
            catch (Exception ex)
            {
                this.LoaderVisibility = false;
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_MembersToGroup, GAConstants.GA_MembersToGroup, ex, methodName: nameof(SearchUserNodeMethod));
            }
        }
        /// <summary>
        /// Starts a call from recents only when online and no meeting is in progress. Otherwise it
        /// returns without doing anything.
        /// </summary>
        private async Task VideoAudioCallTimerStopped(bool isVideo)
        {
            try
            {
                // Passing true to IsConnectedToInternet is the same flag used before chat
                // creation.
                if (this.IsConnectedToInternet(true))
                {
                    if (!this.IsMeetingInProgress())
                    {
                        // Both branches make the same CallFromRecents call, so
                        // CanProceedWithAddToVideoCall is evaluated only for its side effects and
                        // does not change which call is made.
                        if (isVideo && this.CanProceedWithAddToVideoCall())
                        {
                            await this.CallFromRecents(isVideo);
                        }
                        else
                        {
                            await this.CallFromRecents(isVideo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_GroupProfile, GAConstants.GA_SearchClicked, ex, methodName: nameof(VideoAudioCallTimerStopped));
            }
        }
    }
}
