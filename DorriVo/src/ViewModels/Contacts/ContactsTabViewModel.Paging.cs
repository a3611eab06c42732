/*
 * Handles the contacts tab's paging and VC room selection: it loads more VC rooms and people as
 * the user scrolls near the bottom, and keeps the VC room list's selection flags in step with the
 * selection lists held in GlobalInstance. The scroll handlers work out how far the viewport is
 * from the bottom and call LoadMoreVc or LoadMorePeople. Those bump a page counter, fetch the next
 * page from the model and append it on the UI dispatcher. LoaderVisibility doubles as a busy flag
 * that blocks overlapping loads across both lists. Selection state lives in
 * GlobalInstance.VCListSelected and UserNodeListSelected, which RetainVCSelected,
 * UpdateSelectedUsers and UpdateParticipantCountText read or change.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.CommandWpf;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Contacts;
using DorriVo.Entities.Ui.Login;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DorriVo.Entities.Ui.Meetings;
using Timer = System.Windows.Forms.Timer;
using Constants = DorriVo.Constant.Constants;

namespace NORVITRO.ViewModels.Contacts
{
    public partial class ContactsTabViewModel : BaseListingViewModel
    {
        #region Fields
        /// <summary>
        /// Identity passed to every Logger.Instance.Error call in this class.
        /// </summary>
        private static IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "ContactsTabViewModel" };

        #endregion

        #region
        /// <summary>
        /// Re-applies the global VC selection to a freshly built VCRoomNodesList by matching Id. It
        /// only sets flags to true and never clears them. It then recomputes the start button,
        /// scrolls back to the top and resets the page counter, so the next LoadMoreVc requests
        /// page 1.
        /// </summary>
        private void RetainVCSelected()
        {
            List<VcRoomNodesDto> selectedVCsList = GlobalInstance.VCListSelected;
            if (selectedVCsList != null && selectedVCsList.Any())
            {
                foreach (var selectedVC in selectedVCsList)
                {
                    // The Any check guards Find, so IsSelected is only set when a matching row
                    // exists.
                    if (VCRoomNodesList.Any(x => x.Id == selectedVC.Id))
                        VCRoomNodesList.Find(x => x.Id == selectedVC.Id).IsSelected = true;
                }
            }

            // With a null list, ?.Count > 0 is false. AddUsersVisible reads the button's current
            // value, before this assignment replaces it.
            IsStartConferenceButtonVisible = (GlobalInstance.UserNodeListSelected?.Count > 0
                                              || GlobalInstance.VCListSelected?.Count > 0) && AddUsersVisible();
            _scrollLoadVc?.ScrollToTop();
            _vcPageCount = 0;
        }

        /// <summary>
        /// True when the add-users panel is hidden, or when the start button is already visible.
        /// </summary>
        private bool AddUsersVisible()
        {
            return !IsAddUsersVisible || IsStartConferenceButtonVisible;
        }
        /// <summary>
        /// Appends to VCRoomNodesList the entries of AllVCsList past its current count, skipping
        /// any Id already present. For example, with 20 rows shown and 35 loaded, items 21 to 35
        /// are checked. It runs on the dispatcher because the collection is bound, and errors are
        /// logged rather than rethrown.
        /// </summary>
        private void OnLoadVcsCompleted()
        {
            App.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Both lists are created if null, so Skip and Count work on first load.
                    VCRoomNodesList = VCRoomNodesList ?? new ObservableCollection<VcRoomNodesDto>();
                    GlobalInstance.AllVCsList = GlobalInstance.AllVCsList ?? new List<VcRoomNodesDto>();
                    foreach (var vc in GlobalInstance.AllVCsList.Skip(VCRoomNodesList.Count))
                    {
                        if (!VCRoomNodesList.Any(x => x.Id == vc.Id))
                        {
                            VCRoomNodesList.Add(vc);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, nameof(OnLoadVcsCompleted), ex, null, nameof(OnLoadVcsCompleted));
                }
            }));
        }

        /// <summary>
        /// Toggles SelectedVCRoomNode. If it is unflagged and absent from VCListSelected, it is
        /// flagged and added to both the global list and SelectedUsers as a VC room participant.
        /// Any other case unflags it and removes every global entry with its Id, plus the first
        /// SelectedUsers entry.
        /// </summary>
        private void UpdateSelectedUsers()
        {
            if (!SelectedVCRoomNode.IsSelected && !GlobalInstance.VCListSelected.Any(x => x.Id == SelectedVCRoomNode.Id))
            {
                SelectedVCRoomNode.IsSelected = true;
                GlobalInstance.VCListSelected.Add(SelectedVCRoomNode);
                SelectedUsers.Add(new SelectedParticipantDto
                {
                    Id = SelectedVCRoomNode.Id,
                    Name = SelectedVCRoomNode.Name,
                    IsContact = false,
                    IsGroup = false,
                    IsVCRoom = true
                });
            }
            else
            {
                SelectedVCRoomNode.IsSelected = false;
                GlobalInstance.VCListSelected.RemoveAll(x => x.Id == SelectedVCRoomNode.Id);
                var listItem = SelectedUsers.FirstOrDefault(x => x.Id == SelectedVCRoomNode.Id);
                if (listItem != null)
                {
                    SelectedUsers.Remove(listItem);
                }
            }
        }

        /// <summary>
        /// Counts selected users and VCs together: 2 users and 1 VC give "3" and a visible start
        /// button. When both lists are empty or null, the text is cleared but the button's
        /// visibility is left unchanged.
        /// </summary>
        private void UpdateParticipantCountText()
        {
            if (GlobalInstance.UserNodeListSelected?.Count > 0 || GlobalInstance.VCListSelected?.Count > 0)
            {
                var totalParticipant = (GlobalInstance.UserNodeListSelected?.Count ?? 0) + (GlobalInstance.VCListSelected?.Count ?? 0);
                ParticipantCountText = totalParticipant > 0 ? totalParticipant.ToString() : string.Empty;
                IsStartConferenceButtonVisible = totalParticipant > 0;
            }
            else
            {
                ParticipantCountText = string.Empty;
            }
        }

        /// <summary>
        /// Clears IsSelected on every VC only when the global selection is null or empty. A
        /// non-empty selection leaves the flags alone.
        /// </summary>
        private void UpdateVCRoomNodesListIsSelected()
        {
            List<VcRoomNodesDto> selectedVCsList = GlobalInstance.VCListSelected;
            if (selectedVCsList == null || !selectedVCsList.Any())
                VCRoomNodesList.ToList().ForEach(x => x.IsSelected = false);
        }

        /// <summary>
        /// Rebuilds the list from AllVCsList and then restores selection. If AllVCsList is null,
        /// the list stays as it was.
        /// </summary>
        private void SetVCRoomNodesList()
        {
            if (GlobalInstance.AllVCsList != null)
            {
                VCRoomNodesList = new ObservableCollection<VcRoomNodesDto>(GlobalInstance.AllVCsList);
                RetainVCSelected();
            }
        }

        /// <summary>
        /// Shows the empty message and image when the list is null or empty. It does not hide them
        /// when items exist.
        /// </summary>
        private void SetVCEmptyMessage()
        {
            if (VCRoomNodesList == null || VCRoomNodesList.Any()!= true)
            {
                VCEmptyMessage = Resources.NoVCFound;
                ContactsSvgVisibility = true;
            }
        }

        /// <summary>
        /// Does nothing when load-more is disabled. It keeps the ScrollViewer so RetainVCSelected
        /// can scroll it to the top. Any exception, including one rethrown by LoadMoreVc, is logged
        /// here.
        /// </summary>
        private async Task LoadVcScrollMethod(ScrollChangedEventArgs args)
        {
            try
            {
                if (!GlobalInstance.AppConfig.IsLoadMoreContactEnable)
                    return;

                _scrollLoadVc = (ScrollViewer)args.OriginalSource;
                // Only downward scrolling triggers a load.
                if (args.VerticalChange > 0)
                {
                    // Percent is the share of scrollable height still below the viewport. For
                    // example, offset 450, extent 1000 and viewport 500 give 100*450/500 = 90, so
                    // percent is 10, which triggers a load.
                    var percent = (int)Math.Min(100 * (args.VerticalOffset)
                            / (args.ExtentHeight - args.ViewportHeight), 100);
                    percent = 100 - percent;
                    await LoadMoreVc(percent);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(LoadVcScrollMethod));
            }
        }

        /// <summary>
        /// Loads only within 10% of the bottom, when the model reports more rooms and no load is
        /// running.
        /// </summary>
        private async Task LoadMoreVc(int percent)
        {
            if (percent <= 10 && _vCModel.IsMoreVcRoomAvailable && !LoaderVisibility)
            {
                LoaderVisibility = true;
                // The counter is incremented before the request, so the first scroll load asks for
                // page 1.
                _vcPageCount++;
                List<VcRoomNodesDto> vcRoomNodeList;
                try
                {
                    vcRoomNodeList = await _vCModel.GetMoreVcRoomFromNodeAPI(_vcPageCount);
                }
                catch
                {
                    LoaderVisibility = false;
                    throw;
                }
                // Appends on the dispatcher and clears the busy flag in finally, so the flag stays
                // set until the rows are added. A null list is created from the page instead.
                App.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (VCRoomNodesList != null)
                            VCRoomNodesList.AddRange(vcRoomNodeList);
                        else
                            VCRoomNodesList = vcRoomNodeList.ToObservableCollection();
                    }
                    finally
                    {
                        LoaderVisibility = false;
                    }
                }));
            }
        }
        #endregion

        #region Contacts Load more scroller
        /// <summary>
        /// Returns early when validation fails. It fetches favourites only when none are cached,
        /// then binds them on the dispatcher.
        /// </summary>
        protected async Task LoadFavouritesMethod()
        {
            try
            {
                if (!LoadFavouritesMethodIsValid())
                    return;

                if (GlobalInstance.AllFavouriteList == null)
                    await _favouriteModel.LoadFavouriteList();

                App.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    BindFavouriteDataToLists(false);
                }));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, "Favourites", "FavouritesSearchMethod", ex, null, nameof(LoadFavouritesMethod));
            }
        }

        /// <summary>
        /// Runs favourites, people and external contacts in that order. Being async void, it
        /// returns at the first incomplete await, so the worker's own completion does not wait for
        /// these loads.
        /// </summary>
        private async void Loader_DoWorkAsync(object sender, DoWorkEventArgs e)
        {
            await LoadFavouritesMethod();
            await SearchUserNodeMethod(false, false);
            await SearchExternalContactsMethod(true, false);
        }
        public void LoaderStartInBackground()
        {
            // BackgroundWorker.RunWorkerAsync throws InvalidOperationException if the worker is
            // already busy.
            _moreLoader.RunWorkerAsync();
        }

        #endregion Contacts Load more scroller
        /// <summary>
        /// The search flag is off while the name is written into ContactSearchText and back on
        /// afterwards, so anything checking the flag during that assignment sees it off. A null
        /// node changes nothing.
        /// </summary>
        protected void SetContactSearchText(VcRoomNodesDto selectedVCRoomNode)
        {
            if (selectedVCRoomNode != null)
            {
                IsContactSearchRequired = false;
                ContactSearchText = selectedVCRoomNode.Name;
                IsContactSearchRequired = true;
            }
        }
        private async Task LoadPeopleScrollMethod(ScrollChangedEventArgs args)
        {
            try
            {
                if (!GlobalInstance.AppConfig.IsLoadMoreContactEnable)
                    return;

                // Kept for RetainVCSelected-style scrolling of the people list; the percent rule
                // matches the VC handler.
                _scrollLoadPeople = (ScrollViewer)args.OriginalSource;
                if (args.VerticalChange > 0)
                {
                    var percent = (int)Math.Min(100 * (args.VerticalOffset)
                            / (args.ExtentHeight - args.ViewportHeight), 100);
                    percent = 100 - percent;
                    await LoadMorePeople(percent);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(LoadPeopleScrollMethod));
            }
        }
        /// <summary>
        /// Shares LoaderVisibility with LoadMoreVc, so only one page load of either kind runs at a
        /// time. Unlike the VC path, a page is dropped when UserNodeList is null.
        /// </summary>
        private async Task LoadMorePeople(int percent)
        {

            if (percent <= 10 && _contactsModel.IsMorePeopleAvailable && !LoaderVisibility)
            {
                LoaderVisibility = true;
                try
                {
                    _peoplePageCount++;
                    var userNodeListResult = await _contactsModel.GetMorePeopleFromNodeAPI(_peoplePageCount);
                    App.Current?.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            UserNodeList?.AddRange(userNodeListResult);
                        }
                        finally
                        {
                            LoaderVisibility = false;
                        }
                    }));
                }
                catch
                {
                    LoaderVisibility = false;
                    throw;
                }
            }
        }
        #region Binding UI Start
        /// <summary>
        /// Only applies under OTT login. It matches the profile _id against either Id or UserId and
        /// removes the first match. If none matches, Remove gets null and the list is unchanged.
        /// The list is then replaced with the Clone() of its entries sorted by Name.
        /// </summary>
        private void RemoveCurrentUser()
        {
            if (GlobalInstance.OTTLogin && UserNodeList != null)
            {
                UserNodeDto userContacts = UserNodeList?.FirstOrDefault(x => x.Id == GlobalInstance.UserProfile?._id || x.UserId == GlobalInstance.UserProfile?._id);
                UserNodeList.Remove(userContacts);
                UserNodeList = new ObservableCollection<UserNodeDto>(UserNodeList.OrderBy(x => x.Name).ToList().Clone());
            }
        }

        /// <summary>
        /// Adding More Options for Global Search Nodes
        /// </summary>
        public void UpdateGlobalSearchNodeListMoreOptions()
        {
            if (GlobalSearchNodeList == null)
                return;

            // Each node in a snapshot gets a new menu, replacing any existing one, with chat,
            // meet-with-video and meet-without-video items.
            var globalSearchNodeListMoreOption = GlobalSearchNodeList.ToList();
            foreach (GlobalSearchDisplayDto globalSearchNode in globalSearchNodeListMoreOption)
            {
                globalSearchNode.ContextMenuCollection = new ObservableCollection<ContextMenuData>();
                globalSearchNode.ContextMenuCollection.AddRange(AddGenericMeetingMenuItems(Constants.Chat,
                    Constants.MeetWithVideo,
                    Constants.MeetWithoutVideo));
            }
        }

        /// <summary>
        /// Binds chat thread with group members and the current user
        /// </summary>
        private static void UpdateMembers(ChatThreadDto model, CallMembers currentUser, UserGroupDto selectedGrp)
        {
            // Every group member is added without a duplicate check. The current user is added
            // afterwards only if absent.
            foreach (var user in selectedGrp.Members)
            {
                model.Members.Add(new CallUserDto
                {
                    Id = user.UserId,
                    Name = user.Name
                });
            }
            //add current user
            if (currentUser != null && !model.Members.Any(x => x.Id == currentUser?.userId))
                model.Members.Add(new CallUserDto
                {
                    Id = currentUser.userId,
                    Name = currentUser.name
                });

            //add other user
            if (selectedGrp != null)
            {
                // The group's own UserId is added as a member, with the group's Name, unless it is
                // the current user or is already present.
                if (currentUser?.userId != selectedGrp.UserId &&
                    !model.Members.Any(x => x.Id == selectedGrp.UserId))
                    model.Members.Add(new CallUserDto
                    {
                        Id = selectedGrp.UserId,
                        Name = selectedGrp.Name

                    });
            }
        }
        #endregion Binding UI ##end
    }
}
