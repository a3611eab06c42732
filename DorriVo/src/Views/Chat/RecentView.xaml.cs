/*
 * Code-behind for the recents view. When a ChannelCreateOrEditRecentModel message arrives through
 * the MVVM Light messenger, it fills the channel create/edit view model from the message flags and
 * opens it as an overlay. It also passes clicks to the recents view model's popup method. Before a
 * context menu opens, it records which chat thread or favourite the pressed button belongs to.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

using AutoMapper;
using DorriVo.Entities;
using DorriVo.Common;
using DorriVo.Entities.Ui;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Constant;
using GalaSoft.MvvmLight.Messaging;

using NORVITRO.Core;
using NORVITRO.Views;
using NORVITRO.Views.Contacts;
using NORVITRO.Utilities;
using NORVITRO.ViewModels;
using NORVITRO.ViewModels.Chat;
using NORVITRO.ViewModels.Contacts;

namespace NORVITRO.Views.Chat
{
    /// <summary>
    /// Interaction logic for RecentView.xaml
    /// </summary>
    public partial class RecentView : UIBaseControl
    {
        /// <summary>
        /// Shared by every instance and passed to the logger so errors are tagged with this view's
        /// name.
        /// </summary>
        private readonly static IEntityIdentification _entityIdentification
          = new EntityIdentification
          {
              EntityName= "RecentView"
          };
        /// <summary>
        /// Uses an "as" cast on every access, so it is null whenever DataContext is not a
        /// RecentDetailsViewModel.
        /// </summary>
        private RecentDetailsViewModel _context => DataContext as RecentDetailsViewModel;
        public RecentView()
        {
            // Runs before the messenger registration below, which uses this instance as the
            // recipient.
            InitializeComponent();

            //Below code for create Group  From ContactView
            Messenger.Default.Register<ChannelCreateOrEditRecentModel>(this, CreateOrEditChannnelRecent);

        }
        #region Change Channel Name

        private void CreateOrEditChannnelRecent(ChannelCreateOrEditRecentModel model)
        {
            try
            {

                // The located view is used only to reach its view model; a new view is created
                // below and bound to that view model.
                IView view = ViewModelLocator.GetView<ChannelCreateOrEditViewModel>(false);
                ChannelCreateOrEditViewModel latestViewModel = view.DataContext as ChannelCreateOrEditViewModel;
                view = new ChannelCreateOrEditView();

                latestViewModel.IsChannelCreate = model.IsChannelCreate;
                latestViewModel.IsChannelCreateAndChat = model.IsChannelCreateAndChat;
                // The invite header shows only in flows that neither create nor edit, such as
                // inviting others into a chat.
                latestViewModel.IsInviteHeaderVisible = !model.IsChannelCreate && !model.IsChannelEdit;
                latestViewModel.IsAddMemberVisible = !model.IsChannelEdit;
                latestViewModel.IsChatInviteOthers = model.IsChatInviteOthers;
                latestViewModel.IsNewChat = model.IsNewChat;
                latestViewModel.ChannelText = model.IsChannelCreate ? string.Empty : model.GroupDetails?.title;
                latestViewModel.ChannelHeaderText = model.IsChannelCreate ? DorriVo.Common.Properties.Resources.strCreateGroup : DorriVo.Common.Properties.Resources.strEditGroup;
                // Computed before the flags are changed further down, using only the message
                // model.
                latestViewModel.SaveBtnText = SetSaveBtnTextChannel(model);
                latestViewModel.IsFromRecentsPage = model.IsFromRecentsPage;
                latestViewModel.SelectedGroupModel = Mapper.Map<UserGroupDto>(model.GroupDetails);
                // Clears earlier selections, both on the view model and in the global list.
                latestViewModel.SelectedUsers = new System.Collections.ObjectModel.ObservableCollection<SelectedParticipantDto>();
                GlobalVariables.Instance.UserNodeListSelected = new System.Collections.Generic.List<UserNodeDto>();
                latestViewModel.IsMultipleButtonVisible = false;
                latestViewModel.IsAddButtonVisible = false;

                latestViewModel.IsShowCreateDetails = true;
                latestViewModel.InviteHeader = DorriVo.Common.Properties.Resources.strInviteOthers;
                latestViewModel.UserSearchText = string.Empty;
                GlobalVariables.Instance.ChannelCreationOn = true;
                // Must run before the check below, because it decides IsShowUserDetails.
                UpdateUserDetails(model, ref latestViewModel);
                if (latestViewModel.IsShowUserDetails)
                {
                    latestViewModel.RetainSelection();
                }
                // Marks the channel as changed up front for invite and new-chat flows.
                latestViewModel.IsChannelPropChanged = model.IsChatInviteOthers || model.IsNewChat;
                UpdateChannelViewContent(latestViewModel, view);

            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the overlay is simply not shown.
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, GAConstants.GA_CreateGroup, ex);
            }
        }
        private void UpdateChannelViewContent(ChannelCreateOrEditViewModel latestViewModel, IView view)
        {
            view.DataContext = latestViewModel;
            ChannelCreateOrEditView viewDisplay = view as ChannelCreateOrEditView;

            // For example, 317 is used when user details are shown or a channel is being created;
            // otherwise 263 is used. The width is always 480.
            viewDisplay.Height = latestViewModel.IsShowUserDetails || latestViewModel.IsChannelCreate ? 317 : 263;
            viewDisplay.Width = 480;
            latestViewModel.OpenOverlayViews(viewDisplay, true);
        }
        /// <summary>
        /// Three cases: creating with user details shows both panels; user details alone hides the
        /// create panel and uses a grid height of 250; otherwise the grid is 250 when creating and
        /// 210 when not.
        /// </summary>
        void UpdateUserDetails(ChannelCreateOrEditRecentModel model, ref ChannelCreateOrEditViewModel latestViewModel)
        {
            if (model.IsChannelCreate && model.IsShowUserDetails)
            {
                latestViewModel.IsShowCreateDetails = true;
                latestViewModel.IsShowUserDetails = true;
            }
            else if (model.IsShowUserDetails)
            {
                latestViewModel.IsShowUserDetails = true;
                latestViewModel.UsersSelectionGridHeight = "250";
                latestViewModel.ChannelText = model.GroupDetails?.title;
                latestViewModel.IsShowCreateDetails = false;
            }
            else
            {
                latestViewModel.IsShowUserDetails = false;
                latestViewModel.UsersSelectionGridHeight = latestViewModel.IsChannelCreate ? "250" : "210";
            }
        }

        /// <summary>
        /// Later checks override earlier ones. For example, IsChannelCreate=true with
        /// IsChatInviteOthers=true and IsNewChat=false gives strInviteOthers. IsNewChat=true always
        /// gives strCreateNewChat.
        /// </summary>
        string SetSaveBtnTextChannel(ChannelCreateOrEditRecentModel model)
        {
            string saveBtnText = model.IsChannelCreate ? DorriVo.Common.Properties.Resources.strCreate : DorriVo.Common.Properties.Resources.strSaveChanges;
            saveBtnText = model.IsChatInviteOthers ? DorriVo.Common.Properties.Resources.strInviteOthers : saveBtnText;
            return model.IsNewChat ? DorriVo.Common.Properties.Resources.strCreateNewChat : saveBtnText;
        }

        #endregion
        public override void OnClick(object sender, RoutedEventArgs e)
        {
            base.OnClick(sender, e);
            // Runs after the base handler.
            _context.RecentGridChatShowPopupMethod();
        }
        /// <summary>
        /// Records the item behind the pressed button before the base handler runs, so menu actions
        /// use that item. The button Tag chooses between a chat thread and a favourite.
        /// </summary>
        protected override void OnPreviewMouseDownContextMenu(object sender, MouseButtonEventArgs e)
        {
            ToggleButton btn = sender as ToggleButton;
            if (btn.Tag.ToString() == "chatGrid")
            {
                _context.SeletedRecentChat = btn.DataContext as ChatThreadDto;
            }
            else if (btn.Tag.ToString() == "starredRecent")
            {
                _context.SelectedFavouriteModel = btn.DataContext as FavouriteDto;
            }

            // Called for every tag, including ones that match neither branch.
            base.OnPreviewMouseDownContextMenu(sender, e);
        }

    }
}
