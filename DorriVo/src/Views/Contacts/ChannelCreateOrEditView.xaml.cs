/*
 * Runs the channel create-or-edit screen's code-behind and debounces its people search: each key
 * release in txtPeopleSearch restarts a 500 ms timer, and only the tick copies the box text into
 * the view model's UserSearchText. A row picked in dgDirectory goes into SelectedUserNodeModel,
 * and mouse and focus events open or close the auto-fill panel through IsAutoFillPanelOpen.
 * Handlers read the view model from DataContext on each use, so DataContext must be a
 * ChannelCreateOrEditViewModel before any of these events fire.
 */
using DorriVo.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NORVITRO.ViewModels;
using Telerik.Windows.Controls;
using NORVITRO.ViewModels.Contacts;
using DorriVo.Entities.DTOs;

namespace NORVITRO.Views.Contacts
{

    public partial class ChannelCreateOrEditView : UIBaseControl
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "ChannelCreateOrEditViewModel" };
        private ChannelCreateOrEditViewModel _context => DataContext as ChannelCreateOrEditViewModel;

        /// <summary>
        /// A Windows Forms timer raises Tick on the thread that created it, here the UI thread, so
        /// Timer_Tick can read controls directly.
        /// </summary>
        private System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();

        public ChannelCreateOrEditView()
        {
            InitializeComponent();
            _timer.Interval = 500;
            _timer.Tick += Timer_Tick;
        }
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scroll = (ScrollViewer)sender;
            // Delta is positive when the wheel rolls away from the user, and subtracting it
            // scrolls up. For example, offset 300 and Delta 120 give 180. Marking the event
            // handled stops the inner controls from scrolling as well.
            scroll.ScrollToVerticalOffset(scroll.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        private void OnPeopleSearchKeyUp(object sender, KeyEventArgs e)
        {
            // Stop then Start restarts the 500 ms countdown. With keys 200 ms apart the tick waits
            // until 500 ms after the last key.
            _timer.Stop();
            _timer.Start();
            e.Handled = true;
            // Clearing the box scrolls the directory grid to the top at once instead of waiting
            // for the tick, and the null check skips this when no ScrollViewer is found.
            if (string.IsNullOrEmpty(txtPeopleSearch.Text))
            {
                ScrollViewer scrollViewer = UiHelper.GetScrollViewer(dgDirectory);
                scrollViewer?.ScrollToVerticalOffset(0);
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            _context.SelectedContactsScroll = Sc1;
            // The comparison means a tick after a key that left the text unchanged, such as an
            // arrow key, does not set UserSearchText again.
            if (_context.UserSearchText != txtPeopleSearch.Text)
            {
                _context.UserSearchText = txtPeopleSearch.Text;
            }
            // Stopping here gives one tick per typing pause.
            _timer.Stop();
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            txtChannelName.Focus();
            // Puts the caret after any existing name, so typing adds to it rather than replacing
            // it.
            txtChannelName.SelectionStart = txtChannelName.Text.Length;
        }

        private void OnDirectorySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                txtPeopleSearch.Focus();
                if (dgDirectory.SelectedItem != null)
                {
                    // The as cast yields null when the selected row is not a UserNodeDto.
                    _context.SelectedUserNodeModel = dgDirectory.SelectedItem as UserNodeDto;
                    _context.UserNodeSelectedMethod();
                }
                else
                {
                    _context.SelectedUserNodeModel = null;
                }
            }
            catch (Exception ex)
            {
                // Errors from the view model are logged and swallowed, so a failed selection
                // leaves the screen running.
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), nameof(OnDirectorySelectionChanged));
            }
        }

        private void OnPeopleSearchPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            OnTextInputValidation(sender, e);
            // PreviewTextInput fires before the character is inserted, so this closes the panel
            // when the box was already full.
            if (txtPeopleSearch.Text.Length == txtPeopleSearch.MaxLength)
            {
                _context.IsAutoFillPanelOpen = false;
            }

            // A true result from IsValidSearchText marks the input handled, and the TextBox then
            // does not insert that character.
            if (CustomValidation.IsValidSearchText(e.Text))
            {
                e.Handled = true;
            }
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _context.IsAutoFillPanelOpen = false;
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            _context.IsAutoFillPanelOpen = false;
        }

        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            _context.IsAutoFillPanelOpen = true;
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clears logical focus in the search box's focus scope, then keyboard focus, so a
            // click on empty space leaves no control focused.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(txtPeopleSearch), null);
            Keyboard.ClearFocus();
        }

        private void  DgDirectory_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Scrolls the nearest ScrollViewer ancestor of the grid by the wheel delta. Unlike
            // ScrollViewer_PreviewMouseWheel, it does not mark the event handled.
            var scrollControl = ((DependencyObject)sender).GetVisualParent<ScrollViewer>();
            scrollControl.ScrollToVerticalOffset(scrollControl.VerticalOffset - e.Delta);
        }

    }
}
