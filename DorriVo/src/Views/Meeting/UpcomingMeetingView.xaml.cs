/*
 * Code-behind for the home page's upcoming-meetings grid (dgMeetings), bound to HomeViewModel. On
 * Loaded, or when a RefreshMeetingScroll message arrives, it asks the view model for the current
 * meeting under the "home" source and scrolls the grid to it on the UI thread. Pressing Join, or a
 * context-menu toggle that has a Tag, sets the row's meeting as SelectedMeetingItem before the
 * command or menu acts on it. The context-menu click paints the background dark blue, and a button
 * mouse-down clears it again.
 */
#region Using Directives

using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui;
using NORVITRO.ViewModels;
using NORVITRO.ViewModels.DashBoard;
using NORVITRO.ViewModels.Meeting;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

#endregion

namespace NORVITRO.Views.Meeting
{
    /// <summary>
    /// Interaction logic for UpcomingMeetingView.xaml
    /// </summary>
    public partial class UpcomingMeetingView : UIBaseControl
    {
        #region Variables

        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(UpcomingMeetingView) };

        #endregion Variables

        #region Constructor

        public UpcomingMeetingView()
        {
            InitializeComponent();

            // Registers this instance to receive scroll requests sent through the default
            // messenger.
            Messenger.Default.Register<RefreshMeetingScroll>(this, RefreshMeetingScrollBar);
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Null when DataContext is not a HomeViewModel.
        /// </summary>
        private HomeViewModel _viewModel => DataContext as HomeViewModel;

        #endregion Properties

        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clears the dark blue that OnContextMenuClick sets.
            Background = Brushes.Transparent;
        }

        private void OnJoinPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Join (JoinMeetingCommand) acts on the selected meeting, so its row's meeting is selected
            // first, as the row's menu button does.
            _viewModel.SelectedMeetingItem = (sender as FrameworkElement)?.DataContext as BindableMeetingDto;
        }

        public override void OnContextMenuClick(object sender, MouseButtonEventArgs e)
        {
            // The background is set before the base handler runs.
            Background = Brushes.DarkBlue;
            base.OnContextMenuClick(sender, e);
        }

        #region Public Methods

        private void RefreshMeetingScrollBar(RefreshMeetingScroll refreshMeetingScroll)
        {
           Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // The source is always "home". A message without a date uses today's date in
                    // the short date format.
                    var currentMeeting = _viewModel.GetCurrentMeeting(refreshMeetingScroll?.date ?? DateTime.Now.ToString(CommonUtility.GetShortDateFormat()), "home");

                    if (currentMeeting != null)
                    {
                        var scrollViewer = UiHelper.GetScrollViewer(dgMeetings);
                        if (scrollViewer != null)
                        {
                            dgMeetings.ScrollIntoView(currentMeeting);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(RefreshMeetingScrollBar));
                }
            }));
        }

        #endregion Public Methods

        private void OnMeetingLoaded(object? sender, RoutedEventArgs e)
        {
            // An empty message makes the scroll target today's current meeting.
            RefreshMeetingScrollBar(new RefreshMeetingScroll()); //meeting is empty
        }

        protected override void OnPreviewMouseDownContextMenu(object sender, MouseButtonEventArgs e)
        {
            var toggleButton = sender as ToggleButton;

            // Only toggles that carry a non-empty Tag change the selection; any other toggle
            // leaves SelectedMeetingItem as it was.
            if (!string.IsNullOrEmpty(toggleButton?.Tag?.ToString()))
            {
                    _viewModel.SelectedMeetingItem = toggleButton.DataContext as BindableMeetingDto;
            }

            base.OnPreviewMouseDownContextMenu(sender, e);
        }
    }
}
