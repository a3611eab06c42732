/*
 * Opens, places and closes the right-side panel window of the conference view, and switches which
 * bottom-bar panel is shown. GetView maps a panel kind to a view and, for some kinds, sets its
 * DataContext. The host-controls and more-options methods close any open side window, toggle their
 * own visibility flag, clear the other panel flags and pass the panel kind to HandleRightSideView.
 * The placement helpers work out the side window's top, left and height from the conference
 * window's state, the full-screen option and the monitor the window sits on. Activating a custom
 * layout makes the alert windows topmost, and a two-second timer clears that again.
 */
using GalaSoft.MvvmLight.Command;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using NORVITRO.Core;
using NORVITRO.Services;
using NORVITRO.ViewModels.Conference;
using NORVITRO.Views;
using NORVITRO.Views.Conference;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.Windows;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Forms;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.MediaEngine;
using DorriVo.Services;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel : IConferenceViewModel
    {

        #region Private Methods
        object GetView(BottomPanleViews viewName)
        {
            // The view is declared dynamic so DataContext can be assigned to any of the views
            // without a cast. An unknown panel kind returns null.
            dynamic viewToShow = null;

            switch (viewName)
            {
                case BottomPanleViews.Partcipant:
                    viewToShow = _participantPanelView;
                    // Its tabs (the participants list, the invite search) read the participants
                    // view model.
                    viewToShow.DataContext = ParticipantsVM;
                    break;
                case BottomPanleViews.Settings:
                    viewToShow = _inCallSettingsView;
                    break;
                case BottomPanleViews.Chat:
                    viewToShow = _inCallChatView;
                    break;
                case BottomPanleViews.HostControl:
                    // Host controls, more options and layout views come from the locator and get
                    // their DataContext set on every call. The participant, settings, chat and
                    // virtual background views are the cached fields.
                    viewToShow = ViewModelLocator.GetView<HostControlsViewModel>(false) as HostOptionsView;
                    viewToShow.DataContext = HostControlsVM;
                    break;
                case BottomPanleViews.MoreOption:
                    viewToShow = ViewModelLocator.GetView<MoreOptionsViewModel>(false) as MoreOptionsView;
                    viewToShow.DataContext = MoreOptionsVM;
                    break;
                case BottomPanleViews.ChangeLayout:
                    viewToShow = ViewModelLocator.GetView<ChangeLayoutViewModel>(false) as ChangeLayoutView;
                    viewToShow.DataContext = LayoutVM;
                    break;
                case BottomPanleViews.VB:
                    viewToShow = _inCallVBView;
                    break;
                default:
                    break;
            }

            return viewToShow;
        }

        public async void CloseMeetingRightSideView()
        {
            try
            {
                // Returning inside the try still runs the finally block, so the app is brought
                // forward and the alert placements are reset even when no side window is open.
                if (_meetingRightSideWindow == null)
                {
                    return;
                }

                // The window's id is handed to the global exclusion update before the window
                // closes.
                GlobalInstance.UpdateExcludeWindowID(null, _meetingRightSideWindow.WindowID);
                if (_meetingRightSideWindow.OpenedView == BottomPanleViews.VB)
                {
                    HidePreviewOnSettings();
                }
                _meetingRightSideWindow?.Close();
                // The field is cleared so that later calls to this method and to
                // HandleRightSideWindowPlacement return early.
                _meetingRightSideWindow = null;

                // This method is async void, so a failure in this await is caught and logged here
                // instead of reaching the caller.
                await VideoSettingsClosedMethod();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), nameof(CloseMeetingRightSideView));
            }
            finally
            {
                ServiceUtility.BringAppToForeGround(true, ConfWindow);
                HeightAndColumnSetting(0, 0, false);

                HandleMicAlertPlacement(true);
                HandleNetworkInfoPlacement(true);
                HandleDeviceErrorPlacement(true);
            }
        }

        void HandleRightSideWindowPlacement()
        {
            if (_meetingRightSideWindow == null)
            {
                return;
            }

            GetMonitorSize(out double monitorWidth, out double monitorHeight);

            _meetingRightSideWindow.Top = RightSideWindowTopPosition();
            _meetingRightSideWindow.Left = GetParticipantViewLeftCoordinate(monitorWidth);

            double rightSideWindowHeight = GetHeight(monitorHeight);
            // A height of zero or less leaves the window height unchanged and only logs it.
            // Otherwise the window is made 60 shorter; for example, 800 becomes 740.
            if (rightSideWindowHeight > 0)
            {
                _meetingRightSideWindow.Height = rightSideWindowHeight - 60;
            }
            else
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, $"MeetingRightSideWindow height is {rightSideWindowHeight.ToString()}", nameof(HandleRightSideWindowPlacement));
            }

        }

        void GetMonitorSize(out double monitorWidth, out double monitorHeight)
        {
            monitorWidth = 0;
            // The defaults are a width of 0 and the primary work-area height. Only with more than
            // one screen and the conference window off the primary screen do both values come from
            // the working area of the screen at index 1.
            monitorHeight = SystemParameters.WorkArea.Height;

            if (Screen.AllScreens.Count() > 1 && !IsOnPrimary(ConfWindow))
            {
                var monitor1 = Screen.AllScreens[1].WorkingArea;
                monitorWidth = monitor1.Width;
                monitorHeight = monitor1.Height;
            }
        }
        bool IsOnPrimary(Window window)
        {
            var rs = window.RestoreBounds;
            var ret = new Rectangle((int)rs.X, (int)rs.Y, (int)rs.Width, (int)rs.Height);
            // RestoreBounds is used, so a maximized or minimized window is judged by its normal
            // bounds; any overlap with the primary screen counts as being on it.
            return ret.IntersectsWith(Screen.PrimaryScreen.Bounds);
        }

        double GetParticipantViewLeftCoordinate(double monitorWidth)
        {
            var primaryScreenWidth = SystemParameters.PrimaryScreenWidth;
            // When not maximized, the side window's right edge lines up with the conference
            // window's right edge. For example, Left 100, Width 1200 and a side width of 360 give
            // 940.
            var LeftCoord = ConfWindow.Left + (ConfWindow.Width - _meetingRightSideWindow.Width);
            // When maximized, any excess of the actual width over the primary screen width is
            // subtracted. For example, monitorWidth 0, actual width 1920 on a 1920 primary screen
            // and a side width of 360 give 1560.
            double RightCoord = monitorWidth + ConfWindow.ActualWidth - _meetingRightSideWindow.Width;
            if (ConfWindow.ActualWidth > primaryScreenWidth)
            {
                RightCoord -= ConfWindow.ActualWidth - primaryScreenWidth;
            }
            return ConfWindow.WindowState != WindowState.Maximized ? LeftCoord : RightCoord;
        }

        double GetHeight(double monitorHeight)
        {
            // When maximized, the title bar is subtracted from the monitor height unless full
            // screen is on. Otherwise the title bar is subtracted from the window's actual height.
            return ConfWindow.WindowState == WindowState.Maximized ? monitorHeight - (MoreOptionsVM.IsFullScreen ? 0 : ConfWindow.TitleBarHeight) : ConfWindow.ActualHeight - ConfWindow.TitleBarHeight;
        }

        double RightSideWindowTopPosition()
        {
            // The top is 0 in maximized full screen, 30 when maximized otherwise, and the window's
            // Top plus 30 when not maximized.
            return ConfWindow.WindowState == WindowState.Maximized ? (MoreOptionsVM.IsFullScreen ? 0 : 30) : ConfWindow.Top + 30;
        }

        /// <summary>
        /// Check whether Connected time Should be displayed.
        /// </summary>
        private void ShowConnectTimerUpdate()
        {
            IsShowConnectedTime = GlobalInstance.IsShowConnectedTime;
        }

        #region UI Single/Grid
        private void HandleCustomLayoutActivate()
        {
            CloseGenericToastMethod(false);
            UpdateActivateToast();
        }

        private void UpdateActivateToast()
        {
            ActivateToast(true);

            // Each call creates its own timer, and its tick handler stops and unhooks it, so each
            // timer fires once. Two activations within two seconds run two timers.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer
            {
                Interval = 2000
            };
            timer.Tick += OnSizeChangeTimerTick;
            timer.Start();

        }

        private void OnSizeChangeTimerTick(object sender, EventArgs e)
        {
            if (sender is System.Windows.Forms.Timer timer)
            {
                timer.Stop();
                timer.Tick -= OnSizeChangeTimerTick;
            }

            ActivateToast(false);
        }

        private void ActivateToast(bool isReset)
        {
            // Each alert window that exists gets Topmost set to the flag, and a missing window is
            // skipped.
            if (_micAlertsWindow != null)
            {
                _micAlertsWindow.Topmost = isReset;
            }

            if (_networkInfoWindow != null)
            {
                _networkInfoWindow.Topmost = isReset;
            }

            if (_deviceErrorsWindow != null)
            {
                _deviceErrorsWindow.Topmost = isReset;
            }
        }

        #endregion

        #endregion

        #region Public Methods

        public void HostControlsMethod()
        {
            // The open side window is closed first, then this panel's flag is toggled and the
            // others are cleared. HandleRightSideView is called whichever value the flag now has.
            CloseMeetingRightSideView();
            IsHostControlsVisible = !IsHostControlsVisible;
            IsParticipantsVisible = false;
            IsChatsVisible = false;
            IsMoreOptionsVisible = false;
            HandleRightSideView(BottomPanleViews.HostControl);
        }

        public void MoreOptionsMethod()
        {
            CloseMeetingRightSideView();
            IsMoreOptionsVisible = !IsMoreOptionsVisible;
            IsParticipantsVisible = false;
            IsChatsVisible = false;
            IsHostControlsVisible = false;
            HandleRightSideView(BottomPanleViews.MoreOption);
        }

        public void BackMoreOptionsMethod()
        {
            // The flag is forced false first, so the toggle in MoreOptionsMethod always leaves it
            // true.
            IsMoreOptionsVisible = false;
            MoreOptionsMethod();
            // The file save is queued on the dispatcher and not awaited, so this method returns
            // before it runs.
            App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                await GAUtility.SaveLocalFile(null);

            }), Array.Empty<object>());
        }

        public void CloseMoreOptionsMethod()
        {
            // The more-options view model is only asked to close when the panel is currently
            // visible.
            if (!IsMoreOptionsVisible)
            {
                return;
            }
            MoreOptionsVM.CloseMoreOptionsMethod();
        }
        #endregion
    }
}
