/*
 * Code-behind for the conference control panel that opens hover popups, drives the screen-share
 * button and forwards reaction clicks to the ConferenceViewModel read from DataContext. Loaded
 * creates a Windows Forms timer and Unloaded detaches and drops it, so the hover handlers rely on
 * a Loaded having run first. The share and hand-raise popups share that single timer: hovering an
 * eligible border opens a popup and starts the timer, and its tick closes both popups. The share
 * button's left click either stops a running share or opens the share context menu, and closing
 * that menu resets the sharing flags.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NORVITRO.Views.Conference
{
    using System;
    using System.Windows.Data;
    using DorriVo.Constant;
    using DorriVo.Entities.DTOs.Conference;
    using log4net;
    using DorriVo.MediaEngine.Conference;
    using NORVITRO.ViewModels;
    using Image = System.Windows.Controls.Image;
    using Binding = System.Windows.Data.Binding;
    using Button = System.Windows.Controls.Button;
    using RadioButton = System.Windows.Controls.RadioButton;
    using Timer = System.Windows.Forms.Timer;
    using System.Drawing;
    using DorriVo.Common;
    using NORVITRO.Core;
    /// <summary>
    /// Interaction logic for MainControlPanel.xaml
    /// </summary>
    public partial class MainControlPanel : UIBaseControl, IView
    {
        /// <summary>
        /// Shared by both popups, so opening either one arms the same countdown that closes them
        /// both.
        /// </summary>
        private Timer _timer;
        public MainControlPanel()
        {
            InitializeComponent();
            Loaded += this.OnConferenceViewLoaded;
            Unloaded += this.OnConferenceViewUnloaded;
        }

        private void OnConferenceViewUnloaded(object sender, RoutedEventArgs e)
        {
            if (_timer != null)
            {
                // Detaching the handler keeps the dropped timer from closing popups on this
                // control, and the next Loaded builds a fresh one.
                _timer.Tick -= OnPopupCloseTimerTick;
                _timer = null;
            }
        }

        private void OnConferenceViewLoaded(object sender, RoutedEventArgs e)
        {
            // The timer starts out stopped, and only the mouse-enter handler starts it; the
            // interval is in milliseconds.
            _timer = new Timer
            {
                Interval = DorriVoConstant.NotifyTimer
            };
            _timer.Tick += this.OnPopupCloseTimerTick;
        }

        private ConferenceViewModel _viewModel => this.DataContext as ConferenceViewModel;

        /// <summary>
        /// Any open hand-raise popup is closed and its message cleared before the eligibility
        /// check, which needs it closed. Moving from one hand-raise border to another therefore
        /// re-targets the popup to the new border with that border's Tag text.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Border grid && this.CheckSharePopupEligibility(grid))
            {
                this.ShareScreenPopup.IsOpen = true;
                _timer.Start();
            }

            if (this.HandRaiseInfoPopup.IsOpen)
            {
                this._viewModel.DisabledToastsMessage = string.Empty;
                this.HandRaiseInfoPopup.IsOpen = false;
            }

            if (sender is Border handRaise && this.CheckHandRaisePopupEligibility())
            {
                // A border with no Tag leaves the message null.
                this._viewModel.DisabledToastsMessage = handRaise.Tag?.ToString();
                this.HandRaiseInfoPopup.PlacementTarget = handRaise;
                this.HandRaiseInfoPopup.IsOpen = true;
                _timer.Start();
            }
        }

        private bool CheckHandRaisePopupEligibility()
        {
            return this._viewModel.IsAudienceMode
                   && this.HandRaiseInfoPopup != null
                   && !this.HandRaiseInfoPopup.IsOpen;
        }

        /// <summary>
        /// All five conditions must hold, for example classroom mode, a border named "Share", not
        /// the caller, not in a breakout room and not in audience mode; if any one fails, the popup
        /// stays closed.
        /// </summary>
        private bool CheckSharePopupEligibility(Border border)
        {
            return this._viewModel.IsClassroomMode
                   && border.Name == "Share"
                   && !this._viewModel.IsCaller
                   && !this._viewModel.IsUserInBreakout
                   && !_viewModel.IsAudienceMode;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            this.HandRaiseInfoPopup.IsOpen = false;
        }

        /// <summary>
        /// Only the left button acts. Because the share stop is awaited, SharingInitiated is set
        /// only after it finishes, and it then mirrors whether Sharebtn's context menu ended up
        /// open.
        /// </summary>
        private async void OnSharePreviewMouseDownContextMenu(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (_viewModel.SharingInProgress)
                {
                    await this._viewModel.StopSharedScreen(false);
                }
                else
                {
                    TaltalixCallWrapper.GetInstance().RefreshScreenShareItems();
                    base.OnPreviewMouseDownContextMenu(sender, e);
                }

                _viewModel.SharingInitiated = Sharebtn.ContextMenu.IsOpen;
            }
        }

        /// <summary>
        /// Closes both popups whichever one started the timer, and stops it so that each Start
        /// leads to a single close.
        /// </summary>
        private void OnPopupCloseTimerTick(object sender, EventArgs e)
        {
            this.ShareScreenPopup.IsOpen = false;
            this.HandRaiseInfoPopup.IsOpen = false;
            _timer.Stop();
        }

        protected override void OnContextMenuClosed(object sender, RoutedEventArgs e)
        {
            this._viewModel.SharingInitiated = false;

            // If no share started from the menu, clearing SharingInProgress makes the next click
            // open the menu again instead of trying to stop a share.
            if (!this._viewModel.ShareScreenStarted)
            {
                this._viewModel.SharingInProgress = false;
            }

            base.OnContextMenuClosed(sender, e);
        }

        private void Reactions_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks that do not fall inside a ListBoxItem are ignored; an item whose content is
            // not ReactionData passes null.
            if (ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) is ListBoxItem item)
            {
                var dataContext = item.Content as ReactionData;
                this._viewModel.UpdateReactionForCurrentParticipant(dataContext);
            }
        }
    }
}
