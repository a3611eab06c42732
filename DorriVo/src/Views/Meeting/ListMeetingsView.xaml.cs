/*
 * Code-behind for a meeting list paired with a week/month calendar (CldMeeting). Picking a date
 * stores it in GlobalVariables and reloads meetings through the ListingMeetingsViewModel. Two
 * messenger messages come from elsewhere: ResetMeetingCalendar moves the calendar back to a date,
 * and RefreshMeetingPageScroll scrolls MeetingList to the view model's current meeting. A WinForms
 * timer, created on Loaded and restarted each time the recording-info popup opens, hides the toast
 * notification when it ticks.
 */
#region Using Directives

using GalaSoft.MvvmLight.Messaging;
using TaltalixCalendar;
using DorriVo.Common;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui;
using NORVITRO.Core;
using NORVITRO.Utilities;
using NORVITRO.ViewModels;
using NORVITRO.ViewModels.Meeting;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Timer = System.Windows.Forms.Timer;

#endregion Using Directives

namespace NORVITRO.Views.Meeting
{
    /// <summary>
    /// Interaction logic for ListMeetingsView.xaml
    /// </summary>
    public partial class ListMeetingsView : UIBaseControl, IView
    {
        #region Variables

        /// <summary>
        /// Stays null until OnLoaded runs, which is why the handlers that use it go through the
        /// null-conditional operator.
        /// </summary>
        private Timer _notifyTimer;

        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(ListMeetingsView) };

        #endregion Variables

        #region Constructor

        public ListMeetingsView()
        {
            InitializeComponent();

            // Both registrations use this view as the recipient, so the messages reach this
            // instance.
            Messenger.Default.Register<ResetMeetingCalendar>(this, ResetMeetingCalendarMessageReceived);
            Messenger.Default.Register<RefreshMeetingPageScroll>(this, RefreshMeetingScrollBar);
            ChangingThemeCalendarMethod();
        }

        #endregion Constructor

        #region Properties and Notifications

        /// <summary>
        /// Evaluated on each access, so it is null whenever DataContext is not a
        /// ListingMeetingsViewModel.
        /// </summary>
        private ListingMeetingsViewModel _viewModel => DataContext as ListingMeetingsViewModel;

        #endregion Properties and Notifications

        #region EventHandlers

        /// <summary>
        /// Stopping the timer after hiding the toast means it fires once for each start.
        /// </summary>
        private void OnNotifyTimerTick(object? sender, EventArgs e)
        {
            _viewModel.ToastNotificationViewModel.IsNotificationToastsVisible = false;
            _notifyTimer?.Stop();
        }

        /// <summary>
        /// Runs once, from the constructor after InitializeComponent. Week mode gets the light
        /// theme at height 90, month mode the gray theme at 200, and any other mode keeps its XAML
        /// values.
        /// </summary>
        private void ChangingThemeCalendarMethod()
        {
            switch (CldMeeting.DisplayMode)
            {
                case DisplayType.Week:
                    CldMeeting.Theme = CalendarThemes.BLUELIGHT.ToString();
                    CldMeeting.Height = 90;
                    break;
                case DisplayType.Month:
                    CldMeeting.Theme = CalendarThemes.BLUEGRAY.ToString();
                    CldMeeting.Height = 200;
                    break;
            }
        }

        private async void OnMeetingSelectedDateChanged(object? sender, SelectedDateChangedEventArgs? e)
        {
            try
            {
               
                // Skips the reload when there is no connection or no signed-in profile, and logs
                // the skip.
                if (_viewModel?.IsConnectedToInternet(true) == false || GlobalVariables.Instance.UserProfile == null)
                {
                    Logger.Instance.Info(_entityIdentification, "No Ineternet Hence Returned", true);
                    return;
                }

                // The chosen date is kept as a short date string.
                // ResetMeetingCalendarMessageReceived reads it back to restore the calendar.
                GlobalVariables.Instance.CalendarMeetingDate = e.NewDate.ToShortDateString();
                GlobalVariables.Instance.CalendarDashBoardMeetingDetails = null;
                // Parameters are reset before the load so the query starts from the new date.
                _viewModel.ResetParameters();
                await _viewModel.MettingsLoadMethod(true, true);
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(OnMeetingSelectedDateChanged));
            }
        }

        #endregion EventHandlers

        #region Messages

        private void ResetMeetingCalendarMessageReceived(ResetMeetingCalendar msg)
        {
            try
            {
                // Queued on the UI dispatcher because the calendar control must be changed on its
                // own thread.
                Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var resetDate = msg.DateReset ? DateTime.Now : Convert.ToDateTime(GlobalVariables.Instance.CalendarMeetingDate);
                    // A stored date that converts to the default DateTime (for example, a null
                    // string gives DateTime.MinValue) falls back to today.
                    if (Convert.ToDateTime(GlobalVariables.Instance.CalendarMeetingDate) == default(DateTime))
                    {
                        resetDate = DateTime.Now;
                    }

                    // SetWeek returns a non-positive offset back to the culture's first weekday.
                    // With Sunday first, a Thursday (4) gives -4, so CurrentWeek becomes the
                    // preceding Sunday.
                    CldMeeting.CurrentWeek = resetDate.Date.AddDays(SetWeek(resetDate));
                    CldMeeting.SelectedDate = resetDate.Date;
                    // The old week's dates are cleared before the calendar returns to week mode
                    // with the new CurrentWeek.
                    CldMeeting.CurrentWeeksDates.Clear();
                    CldMeeting.SetWeekMode(true, false, false);
                }));
            }
            catch (Exception exception)
            {
                Logger.Instance.LogError(_entityIdentification, exception.ToString(), nameof(ResetMeetingCalendarMessageReceived));
            }
        }

        #endregion Messages

        #region Public Methods

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Interval comes from DorriVoConstant.NotifyTimer, and each tick goes to
            // OnNotifyTimerTick.
            _notifyTimer = new Timer();
            _notifyTimer.Interval = DorriVo.Constant.DorriVoConstant.NotifyTimer;
            _notifyTimer.Tick += OnNotifyTimerTick;
        }

        private void OnRecordingMeetingInfoPopupOpened(object? sender, EventArgs e)
        {
            // Stop followed by Start restarts the countdown, so reopening the popup gets the full
            // interval again.
            _notifyTimer?.Stop();
            _notifyTimer?.Start();
        }

        private void OnMeetingsLoaded(object sender, RoutedEventArgs e)
        {
            // The message has no date, so RefreshMeetingScrollBar falls back to today's date in
            // the short date format.
            RefreshMeetingScrollBar(new RefreshMeetingPageScroll()); //meeting is empty.
        }

        private void RefreshMeetingScrollBar(RefreshMeetingPageScroll data)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // The view model finds the meeting from a date string and a source. The list
                    // scrolls only when a meeting is found and the list has a ScrollViewer.
                    var currentMeeting = _viewModel.GetCurrentMeeting(data?.date ?? DateTime.Now.ToString(CommonUtility.GetShortDateFormat()), data.source);
                    if (currentMeeting != null)
                    {
                        var scrollViewer = UiHelper.GetScrollViewer(MeetingList);
                        if (scrollViewer != null)
                        {
                            MeetingList.ScrollIntoView(currentMeeting);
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

        /// <summary>
        /// When the toggle belongs to a participant picture, that user becomes SelectedParticipant.
        /// The participant popup opens either way.
        /// </summary>
        protected override void OnPreviewMouseDownContextMenu(object sender, MouseButtonEventArgs e)
        {
            var toggleButton = sender as ToggleButton;

            if (toggleButton?.DataContext is ProfilePicInfo profilePicInfo)
            {
                _viewModel.SelectedParticipant = profilePicInfo.UserId;
            }

            _viewModel.IsParticipantPopupOpen = true;
            base.OnPreviewMouseDownContextMenu(sender, e);
        }

        private void OnNotifyPopupOpened(object? sender, EventArgs e)
        {
            // Restarts the view model's own toast timer, which is separate from _notifyTimer.
            _viewModel.ToastNotificationViewModel.RestartTimer();
        }

        private int SetWeek(DateTime calendarMeetingDate)
        {
            //if FirstDayOfWeek = 0, it is Sunday 1 , it is Monday 2,it is Tuesday 3,it is Wednesday 4 ,it is Thursday 5 it is Friday 6,it is Saturday in case Monday as a First day of week
            if ((int)(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek) == 0)
            {
                // Sunday is 0, so this is 0 minus the weekday. A Wednesday (3) gives -3, back to
                // Sunday.
                return (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek - (int)calendarMeetingDate.Date.DayOfWeek;
            }
            else
            {
                // Days since the first day of the week, wrapped into 0..6. With Monday first, a Sunday gives
                // -6, back to the previous Monday.
                return -(((int)calendarMeetingDate.Date.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7);
            }
        }
    }
}
