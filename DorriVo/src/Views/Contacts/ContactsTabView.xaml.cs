/*
 * Code-behind for the contacts tab that turns grid selections, context-menu presses, search-box
 * typing and wheel scrolling into updates on the DirectoryAndChannelViewModel taken from
 * DataContext. Each handler reads the view model fresh through _context, so it follows any
 * DataContext change, but a DataContext of another type makes _context null. The two selection
 * handlers catch and log any exception under this class's entity name instead of letting it
 * escape.
 */
#region Namespaces
using DorriVo.Common;
using DorriVo.Entities.DTOs;
using NORVITRO.ViewModels;
using NORVITRO.ViewModels.Contacts;
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
#endregion

namespace NORVITRO.Views.Contacts
{
    /// <summary>
    /// Interaction logic for ContactsTabView.xaml
    /// </summary>
    public partial class ContactsTabView : UIBaseControl
    {
        #region Ctor
        public ContactsTabView()
        {
            this.InitializeComponent();
        }
        #endregion
        #region Events
        private static readonly IEntityIdentification entityIdentification = new EntityIdentification
        {
            EntityName = nameof(ContactsTabView)
        };
        private DirectoryAndChannelViewModel _context => this.DataContext as DirectoryAndChannelViewModel;

        /// <summary>
        /// Invokes when "People->all groups" selection changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAllGroupsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if(this.dgChannels.SelectedItem!=null)
                {
                    // The selected row is cast with as, so a row that is not a UserGroupDto clears
                    // DisplayGroupModel just like an empty selection.
                    this._context.DisplayGroupModel = this.dgChannels.SelectedItem as UserGroupDto;
                    this.dgChannels.ScrollIntoView(dgChannels.SelectedItem);
                 }
                 else
                 {
                    this._context.DisplayGroupModel = null;
                 }
              
                // Runs on every selection change, including a cleared selection, and only after
                // DisplayGroupModel has been updated.
                this._context.GroupsSelectedMethod();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(entityIdentification, ex.ToString(), nameof(OnAllGroupsSelectionChanged));
            }
        }

        /// <summary>
        /// Preview text input for the search text box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSearchBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            this.OnTextInputValidation(sender, e);
            // Marking the event handled keeps the typed text out of the box, so input is dropped
            // whenever IsValidSearchText returns true for it.
            if (CustomValidation.IsValidSearchText(e.Text))
            {
                e.Handled = true;
            }
        }

        private void OnStarredSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // With no starred item selected, both visibility flags keep their current values.
                if (this._context.SelectedFavouriteModel == null) { return; }

                // The two flags are always set opposite: a group call shows channels and hides the
                // directory, anything else does the reverse.
                this._context.IsDirectoryVisible = !this._context.SelectedFavouriteModel.IsGroupCall;
                this._context.IsChannelsVisible = this._context.SelectedFavouriteModel.IsGroupCall;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(entityIdentification, ex.ToString(), nameof(OnStarredSelectionChanged));
            }
        }

        /// <summary>
        /// This event is invoked whenever contextmenu is invoked over a gridrow
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnPreviewMouseDownContextMenu(object sender, MouseButtonEventArgs e)
        {
            ToggleButton toggleButton = sender as ToggleButton;

            // Tags are compared as strings and only the first matching branch assigns a selection;
            // an unknown tag assigns nothing.
            if (toggleButton.Tag.ToString() == "starredContact")
            {
                this._context.SelectedFavouriteModel = toggleButton.DataContext as FavouriteDto;
            }
            else if (toggleButton.Tag.ToString() == "phoneContact")
            {
                this._context.SelectedPhoneContact = toggleButton.DataContext as UserNodeDto;
            }
            else if (toggleButton.Tag.ToString() == "peopleContact")
            {
                this._context.SelectedUserNodeModel = toggleButton.DataContext as UserNodeDto;
            }
            else if (toggleButton.Tag.ToString() == "vcRoomContact")
            {
                this._context.SelectedVCRoomNode = toggleButton.DataContext as VcRoomNodesDto;
            }
            else if (toggleButton.Tag.ToString() == "GroupContact" && this._context.SelectedGroupItem != toggleButton.DataContext as UserGroupDto)
            {
                // The group is only reassigned when the pressed row differs from the current
                // SelectedGroupItem, so pressing the already selected group sets nothing.
                this._context.SelectedGroupItem = toggleButton.DataContext as UserGroupDto;
            }
            else if (toggleButton.Tag.ToString() == "searchContact")
            {
                this._context.GlobalSearchSelectedNode = toggleButton.DataContext as GlobalSearchDisplayDto;
            }
            // Called after the selection assignment whichever tag matched, or if none did.
            base.OnPreviewMouseDownContextMenu(sender, e);
        }

        /// <summary>
        /// Makes mouse wheel scrolling smooth on contact tab view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scv = (ScrollViewer)sender;
            // Delta is positive when the wheel rolls forward, so subtracting it scrolls up: one
            // 120-unit notch takes an offset of 500 to 380.
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            // Marking the event handled stops the ScrollViewer's own wheel handling from scrolling
            // it a second time.
            e.Handled = true;
        }
        #endregion
    }
}
