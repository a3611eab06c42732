/*
 * Code-behind for the contacts directory and groups view. Messenger messages make it open the
 * group create, edit, invite and delete/leave dialogs. CreateOrEditChannnel and ShowDeleteChannel
 * get shared view models through ViewModelLocator, fill them from the incoming model, and show the
 * dialog as an overlay; helper methods work out the mode-dependent text, panels and height. Each
 * keystroke in the search box restarts a 500 ms timer, and only the timer's tick copies the text
 * into the view model.
 */
using AutoMapper;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Ui;
using NORVITRO.Core;
using NORVITRO.ViewModels;
using NORVITRO.ViewModels.Contacts;
using NORVITRO.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;

namespace NORVITRO.Views.Contacts
{
    public partial class DirectoryAndChannelView : UIBaseControl
    {
        /// <summary>
        /// Null when DataContext is not a DirectoryAndChannelViewModel; Timer_Tick and OnLoaded use
        /// it without a check, so they need that view model to be set.
        /// </summary>
        private DirectoryAndChannelViewModel _context => DataContext as DirectoryAndChannelViewModel;
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "DirectoryAndChannelView" };
        /// <summary>
        /// WinForms timer used only to debounce the search box; OnSearchBoxKeyUp starts it and its
        /// own tick stops it.
        /// </summary>
        private Timer _timer = new Timer();

        /// <summary>
        /// Standard Constructor method of DirectoryAndChannelView.
        /// </summary>
        public DirectoryAndChannelView()
        {
            InitializeComponent();

            _timer.Interval = 500;
            _timer.Tick += new System.EventHandler(Timer_Tick);
            // Any ChannelCreateOrEditModel or DeleteChannelModel sent through the default
            // messenger opens the matching dialog from this view.
            Messenger.Default.Register<ChannelCreateOrEditModel>(this, CreateOrEditChannnel);
            Messenger.Default.Register<DeleteChannelModel>(this, ShowDeleteChannel);
        }

        /// <summary>
        /// Call mvvm method register method CreateOrEditChannnel method.
        /// </summary>
        /// <param name="model"></param>
        private void CreateOrEditChannnel(ChannelCreateOrEditModel model)
        {
            try
            {
                // The locator's view only supplies the shared view model; a new
                // ChannelCreateOrEditView gets it below, so fields are reassigned here to replace
                // values left from an earlier opening.
                var view = ViewModelLocator.GetView<ChannelCreateOrEditViewModel>();
                var viewModel = view.DataContext as ChannelCreateOrEditViewModel;
                view = new ChannelCreateOrEditView();
                viewModel.IsChannelCreate = model.IsChannelCreate;
                // The shared view model may still be in the Chats tab's new-chat or invite mode;
                // without clearing it the save below would start a chat instead of saving the group.
                viewModel.IsChatInviteOthers = model.IsChatInviteOthers;
                viewModel.IsNewChat = false;
                // Create sets IsChannelCreate and edit sets IsChannelEdit; with neither flag the
                // dialog adds members to an existing group, the only case that shows the invite
                // header.
                viewModel.IsInviteHeaderVisible = !model.IsChannelCreate && !model.IsChannelEdit;
                viewModel.IsAddMemberVisible = !model.IsChannelEdit;
                viewModel.ChannelText = model.IsChannelCreate ? string.Empty : model.GroupDetails?.title;
                viewModel.ChannelHeaderText = model.IsChannelCreate ? DorriVo.Common.Properties.Resources.strCreateGroup : DorriVo.Common.Properties.Resources.strEditGroup;
                viewModel.SaveBtnText = SetSaveBtnTextOfDirectory(model);
                viewModel.IsFromRecentsPage = model.IsFromRecentsPage;
                viewModel.SelectedGroupModel = Mapper.Map<UserGroupDto>(model.GroupDetails);
                viewModel.SelectedUsers = new System.Collections.ObjectModel.ObservableCollection<SelectedParticipantDto>();
                // Clears the app-wide selected-user list so members picked in an earlier dialog
                // are not carried over.
                Utilities.GlobalVariables.Instance.UserNodeListSelected = new System.Collections.Generic.List<UserNodeDto>();
                viewModel.IsMultipleButtonVisible = false;
                viewModel.IsAddButtonVisible = false;
                viewModel.IsShowCreateDetails = true;
                viewModel.UserSearchText = string.Empty;
                Utilities.GlobalVariables.Instance.ChannelCreationOn = true;
                var window = view as ChannelCreateOrEditView;
                window.Width = 480;
                // Must run before the IsShowUserDetails check and GetHeight, because it sets
                // IsShowUserDetails for this opening.
                UpdateUserAndChannelDetails(model, ref viewModel);
                if (viewModel.IsShowUserDetails)
                {
                    viewModel.RetainSelection();
                }

                // Example: create gives 340 px; edit or add gives 290 px with the user list shown
                // and 283 px without it.
                window.Height = viewModel.IsChannelCreate ? 340 : GetHeight(viewModel);
                // Invite-others forces the changed flag to true; otherwise the view model's
                // current value is kept.
                viewModel.IsChannelPropChanged = model.IsChatInviteOthers ? model.IsChatInviteOthers : viewModel.IsChannelPropChanged;
                view.DataContext = viewModel;
                viewModel.OpenOverlayViews(view, true);
            }
            catch (System.Exception ex)
            {
                // Errors are logged and swallowed, so the dialog just does not appear.
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, GAConstants.GA_CreateGroup, ex);
            }
        }

        /// <summary>
        /// CreateOrEditChannnel method to return Height number.
        /// </summary>
        /// <param name="latestViewModel"></param>
        /// <returns>Height number.</returns>
        private int GetHeight(ChannelCreateOrEditViewModel latestViewModel)
        {
            return latestViewModel.IsShowUserDetails ? 290 : 283;
        }

        /// <summary>
        /// ShowDeleteChannel method to open channel/delete and channel/leave model.
        /// </summary>
        /// <param name="model"></param>
        private void ShowDeleteChannel(DeleteChannelModel model)
        {
            try
            {
                // Unlike create/edit, the locator's own view is shown directly with its reused
                // view model.
                var view = ViewModelLocator.GetView<DeleteChannelViewModel>();
                var viewModel = view.DataContext as DeleteChannelViewModel;
                viewModel.IsChannelForDelete = model.IsChannelForDelete;
                // Delete and assign are always opposites, so IsChannelForDelete false opens the
                // leave variant.
                viewModel.IsChannelForAssign = !model.IsChannelForDelete;
                viewModel.SelectedGroupModel = Mapper.Map<UserGroupDto>(model.GroupDetails);
                viewModel.ChannelText = model.IsChannelForDelete ?  string.Format(DorriVo.Common.Properties.Resources.StrChanalDelete, viewModel.SelectedGroupModel?.Title) :
                    string.Format(DorriVo.Common.Properties.Resources.StrChanalLeave, viewModel.SelectedGroupModel?.Title);
                // Reads GroupDetails.title without a null check, so a missing group throws here
                // and ends in the catch block.
                viewModel.ActionDescription = model.IsChannelForDelete ? string.Format(DorriVo.Common.Properties.Resources.ChannelDeleteMsg, model.GroupDetails.title) : DorriVo.Common.Properties.Resources.ChannelLeaveMsg;
                viewModel.DeleteBtnContent = DorriVo.Common.Properties.Resources.strDeleteGroup;
                viewModel.SubDescription = string.Empty;
                viewModel.OpenOverlayViews(view, true);

            }
            catch (System.Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_DeleteGroup, GAConstants.GA_DeleteGroup, ex);
            }
        }

        /// <summary>
        /// UpdateUserAndChannelDetails method to update user and channel.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="latestViewModel"></param>
        private void UpdateUserAndChannelDetails(ChannelCreateOrEditModel model, ref ChannelCreateOrEditViewModel latestViewModel)
        {
            // Every non-create mode reads GroupDetails.title here without a null check.
            if (!model.IsChannelCreate)
            {
                var inviteHeaderText = $"{model.GroupDetails.title} {DorriVo.Common.Properties.Resources.strgroup}";
                latestViewModel.InviteHeader = inviteHeaderText;
            }

            // Create with user details shows both panels; edit or add with user details shows only
            // the user list and restores the group title; otherwise the user list is hidden.
            if (model.IsChannelCreate && model.IsShowUserDetails)
            {
                latestViewModel.IsShowCreateDetails = true;
                latestViewModel.IsShowUserDetails = true;
            }
            else if (model.IsShowUserDetails)
            {
                latestViewModel.IsShowUserDetails = true;
                latestViewModel.ChannelText = model.GroupDetails?.title;
                latestViewModel.IsShowCreateDetails = false;
            }
            else
            {
                latestViewModel.IsShowUserDetails = false;
            }
        }

        /// <summary>
        /// SetSaveBtnTextOfDirectory to save btn text
        /// </summary>
        /// <param name="model"></param>
        /// <returns>Create or Save changes or add string</returns>
        private string SetSaveBtnTextOfDirectory(ChannelCreateOrEditModel model)
        {
            var text = model.IsChannelCreate ? DorriVo.Common.Properties.Resources.strCreate : DorriVo.Common.Properties.Resources.strSaveChanges;
            // Example: create gives strCreate, edit gives strSaveChanges, and neither flag gives
            // strAdd; if both flags are set, create wins.
            return !model.IsChannelCreate && !model.IsChannelEdit ? DorriVo.Common.Properties.Resources.strAdd : text;
        }

        private void OnSearchBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            OnTextInputValidation(sender, e);

            if (CustomValidation.IsValidSearchText(e.Text)) e.Handled = true;
        }

        private void OnSearchBoxKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Stop then Start restarts the countdown: with keys 200 ms apart, the tick fires 500
            // ms after the last key.
            _timer.Stop();
            _timer.Start();
            e.Handled = true;
        }

        private void Timer_Tick(object sender, System.EventArgs e)
        {
            // Assigns only on a real change, so keys that leave the text unchanged, such as
            // arrows, do not reassign ContactSearchText.
            if (_context.ContactSearchText != txtSearchBox.Text)
            {
                _context.ContactSearchText = txtSearchBox.Text;
            }
            _timer.Stop();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // When the view is opened from global search, the current selection is kept; otherwise
            // the selections and recents flags are reset before history reloads.
            if (!_context.GlobalInstance.IsFromGlobalSearch)
            {
                _context.IsContactSecondTabVisible = false;
                _context.SelectedMyContactModel = null;
                _context.SelectedMyOrganisationModel = null;
                _context.IsRecentHistoryVisible = false;
                _context.IsRecentCallDetailsEmpty = false;
                _context.RecentHistoryMethod();
            }
        }
    }
}
