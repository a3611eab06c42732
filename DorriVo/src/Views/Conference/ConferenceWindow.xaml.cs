/*
 * Runs the conference call window and keeps a single owned overlay window on top of it. Window
 * state changes, the Escape key, closing and mouse drags are passed on to the conference view
 * model. Loading the window registers for open-overlay and close-overlay messages on the default
 * messenger, and unloading unregisters them; a flag makes repeated calls do nothing. An open
 * message adds its control to the existing overlay or creates, sizes and shows a new one. A close
 * message removes the top control, or all of them, and closes the overlay once it is empty; the
 * overlay field is cleared by the overlay's closing handler, by unregistration and by Dispose.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using NORVITRO.Core;
using DorriVo.Entities.Messages;
using NORVITRO.Services;
using NORVITRO.ViewModels;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;


namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for ConferenceWindow.xaml
    /// </summary>
    public partial class ConferenceWindow : MetroWindow, IView, IDisposable
    {
        #region Variable.
        /// <summary>
        /// Static identity that tags every log entry written by this window.
        /// </summary>
        private static IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(ConferenceWindow) };
        /// <summary>
        /// Stays true between registration and unregistration, so repeated Loaded or Unloaded
        /// events neither register twice nor unregister twice.
        /// </summary>
        private bool _messageEventsRegistered;

        private ConferenceViewModel _viewModel
        {
            get
            {
                // Evaluated on each access, so it follows the current DataContext; it is null when
                // DataContext is not a ConferenceViewModel.
                return this.DataContext as ConferenceViewModel;
            }
        }

        /// <summary>
        /// The one overlay hosting stacked controls; null means no overlay is open, so the next
        /// open message creates a new one.
        /// </summary>
        private OverlayWindow _overlayWindow = null;

        /// <summary>
        /// IView
        /// </summary>
        object IView.DataContext
        {
            get
            {
                return DataContext;
            }

            set
            {
                DataContext = value;
            }
        }

        public UInt64 WindowID { get; internal set; }
        #endregion  Props.

        #region Event Methods.

        public ConferenceWindow()
        {
            InitializeComponent();
        }

        private void OnMetroWindowStateChanged(object sender, EventArgs e)
        {
            try
            {
                // During a call whose recorded previous state was not Minimized, a Normal or
                // Maximized state is saved as StateBeforeMinimized, and sharing parameters are
                // updated with true only when sharing is in progress and ConfWindow is Normal.
                if (_viewModel.GlobalInstance.CallIsOn && _viewModel.GlobalInstance.ConfWindowPreviousState != WindowState.Minimized)
                {
                    if (this.WindowState == WindowState.Maximized || this.WindowState == WindowState.Normal)
                    {
                        ServiceUtility.StateBeforeMinimized = this.WindowState;
                        _viewModel.SetSharingParams(_viewModel.SharingInProgress && ConfWindow.WindowState == WindowState.Normal);
                    }
                }
                else if (this.WindowState == WindowState.Normal)
                {
                    _viewModel.IsMaximizeIconChange = false;
                }
                else if (this.WindowState == WindowState.Maximized && _viewModel.GlobalInstance.UserProfile != null)
                {
                    _viewModel.IsMaximizeIconChange = true;
                }

                // While in PIP mode the recorded previous state is left as it was, so PIP state
                // changes do not overwrite it.
                if (!_viewModel.IsInPIPMode)
                {
                    _viewModel.GlobalInstance.ConfWindowPreviousState = this.WindowState;
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(_entityIdentification, exc, "OnMetroWindowStateChanged");
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only Escape in full screen is acted on; e.Handled is never set, so every key
                // still reaches other handlers.
                if (e.Key == Key.Escape && _viewModel.MoreOptionsVM.IsFullScreen)
                {
                    _viewModel.FullScreen2Normal();
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(_entityIdentification, exc, "OnPreviewKeyDown");
            }
        }

        private void OnConfWindowClosing(object sender, CancelEventArgs e)
        {
            try
            {
                // Closing during a call clears the breakout flag and sends the hang-up
                // notification; closing is never cancelled here.
                if (_viewModel.GlobalInstance.CallIsOn)
                {
                    _viewModel.IsUserInBreakout = false;
                    Messenger.Default.Send(new NotificationMessageForConference("HangCall"));
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(_entityIdentification, exc, "OnConfWindowClosing");
            }
            finally
            {
                // Runs even when the send throws, so the call flag is always false after the
                // window starts closing.
                _viewModel.GlobalInstance.CallIsOn = false;
            }
        }

        private void OnConfWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Top is changed twice and ends half a unit off its start (100 becomes 99.5, then
            // 100.5) before UpdateLayout forces a layout pass.
            double top = this.Top;
            this.Top = top - 0.5;
            this.Top = top + 0.5;
            UpdateLayout();
            RegisterMessageNotifications();
        }

        private void OnConfWindowUnloaded(object sender, RoutedEventArgs e)
        {
            UnregisterMessageNotifications();
        }

        private void RegisterMessageNotifications()
        {
            if (_messageEventsRegistered)
            {
                return;
            }

            Messenger.Default.Register<OpenMeetingOverlayView>(this, OpenOverlayViewMethod);
            Messenger.Default.Register<CloseMeetingOverlayView>(this, CloseOverlayViewMethod);
            _messageEventsRegistered = true;

        }

        private void UnregisterMessageNotifications()
        {
            if (!_messageEventsRegistered)
            {
                return;
            }

            Messenger.Default.Unregister<OpenMeetingOverlayView>(this);
            Messenger.Default.Unregister<CloseMeetingOverlayView>(this);
            _messageEventsRegistered = false;
            // Drops the reference without closing the overlay window.
            _overlayWindow = null;
        }

        private void OpenOverlayViewMethod(OpenMeetingOverlayView openMeetingOverlayView)
        {
            // Invoke runs the body synchronously on the UI thread, so messages sent from other
            // threads can touch controls; nothing runs when App.Current is null.
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    // Any open popup is closed and the app brought forward before the overlay
                    // content is shown.
                    _viewModel.GlobalInstance.CloseCurrentPopup();
                    ServiceUtility.BringAppToForeGround(true, _viewModel.ConfWindow);
                    var uControl = openMeetingOverlayView.View as UserControl;
                    // Transparent requests get a fully clear control background; all others get
                    // white at 10% opacity.
                    if (openMeetingOverlayView.IsTransparent)
                    {
                        uControl.Background = new SolidColorBrush(Colors.Transparent);
                    }
                    else
                    {
                        uControl.Background = new SolidColorBrush(Colors.White) { Opacity = 0.1 };
                    }
                    if (_viewModel.IsInPIPMode)
                    {
                        // In PIP mode a message popup gets a 7-unit bottom margin on its main
                        // border.
                        if (uControl is MessagePopUpView messagePopUpView)
                        {
                            messagePopUpView.brdMain.Margin = new Thickness(0, 0, 0, 7);
                        }
                    }

                    // An open overlay stacks the new control in grdOverlay; the last control added
                    // sits on top and is the first one removed by a close message.
                    if (_overlayWindow != null)
                    {
                        _overlayWindow.grdOverlay.Children.Add(uControl);
                    }
                    else
                    {
                        // A new overlay first notifies the view model, then matches the conference
                        // window's actual size, placed at 0,0 when that window is maximized and
                        // otherwise at its Left and Top.
                        _viewModel.OpenOverlayViewMethod();
                        _overlayWindow = new OverlayWindow();
                        _overlayWindow.DataContext = _viewModel;
                        _overlayWindow.grdOverlay.Children.Add(uControl);
                        _overlayWindow.Height = _viewModel.ConfWindow.ActualHeight;
                        _overlayWindow.Width = _viewModel.ConfWindow.ActualWidth;
                        _overlayWindow.Left = _viewModel.ConfWindow.WindowState == WindowState.Maximized ? 0 : _viewModel.ConfWindow.Left;
                        _overlayWindow.Top = _viewModel.ConfWindow.WindowState == WindowState.Maximized ? 0 : _viewModel.ConfWindow.Top;
                        // Owning the overlay keeps it above the conference window.
                        _overlayWindow.Owner = _viewModel.ConfWindow;
                        // Transparent requests dim the whole overlay with black at 70% opacity;
                        // others use faint white and center the overlay on its owner.
                        if (openMeetingOverlayView.IsTransparent)
                        {
                            _overlayWindow.Background = new SolidColorBrush(Colors.Black) { Opacity = 0.7 };
                        }
                        else
                        {
                            _overlayWindow.Background = new SolidColorBrush(Colors.White) { Opacity = 0.1 };
                            _overlayWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        }
                        // WPF rejects AllowsTransparency changes once a window has been shown, so
                        // this must come before Show.
                        _overlayWindow.AllowsTransparency = openMeetingOverlayView.IsAllowsTransparency;
                        _overlayWindow.Show();
                        // The ID returned when the overlay is added to the exclusion list is
                        // stored on the overlay, so the closing handler can remove the same entry.
                        _overlayWindow.WindowID = _viewModel.GlobalInstance.UpdateExcludeWindowID(_overlayWindow);
                        _overlayWindow.Closing += OnOverlayWindowClosing;
                        ServiceUtility.SetWindowFocus(_overlayWindow);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, "OpenOverlayViewMethod");
                }
            });
        }

        private void CloseOverlayViewMethod(CloseMeetingOverlayView closeMeetingOverlayView)
        {
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (_overlayWindow == null)
                    {
                        return;
                    }

                    // With IsClearAll every control goes and the next check is skipped; otherwise
                    // only the top one is removed. For example, three controls leave two and the
                    // overlay stays, while one control leaves none and the overlay closes.
                    if ((_overlayWindow.grdOverlay.Children.Count > 0) && closeMeetingOverlayView.IsClearAll)
                    {
                        _overlayWindow.grdOverlay.Children.Clear();
                    }

                    if (_overlayWindow.grdOverlay.Children.Count > 0)
                    {
                        int count = _overlayWindow.grdOverlay.Children.Count - 1;
                        _overlayWindow.grdOverlay.Children.RemoveAt(count);
                    }

                    if (_overlayWindow.grdOverlay.Children.Count == 0)
                    {
                        // Close raises OnOverlayWindowClosing, which removes the exclusion ID,
                        // nulls the field and runs the view-model close hook.
                        _overlayWindow.Close();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, "CloseOverlayViewMethod");
                }
            });
        }

        private void OnOverlayWindowClosing(object sender, CancelEventArgs e)
        {
            // Null or a different window when the overlay closes after the reference has already
            // been dropped. In that case the ID is not removed.
            if (ReferenceEquals(sender, _overlayWindow))
            {
                // The exclusion entry is removed by its stored ID, and the field is nulled before
                // the view-model hook runs, so a later open message builds a fresh overlay.
                _viewModel.GlobalInstance.UpdateExcludeWindowID(null, _overlayWindow.WindowID);
                _overlayWindow = null;
                _viewModel.CloseOverlayViewMethod();
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Dragging works only in PIP mode; DragMove throws when the left button is not
                // down, and the catch logs that.
                if (_viewModel.IsInPIPMode)
                {
                    DragMove();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "OnMouseDown");
            }
        }

        #endregion Event Methods.

        /// <summary>
        /// Set Object Nulls.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool dispose)
        {
            // Only the overlay reference is dropped, on the UI thread; the overlay is not closed
            // and messenger registrations are left as they are.
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    this._overlayWindow = null;
                    Logger.Instance.Info(_entityIdentification, $"participant view disposed", false, nameof(Dispose));
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(Dispose));
                }
            });
        }
    }
}
