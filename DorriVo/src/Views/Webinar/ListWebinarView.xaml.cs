/*
 * Shows the webinar list screen's calendar and passes user actions to the ListingWebinarViewModel
 * held in DataContext. Picking a date of today or later reloads webinars through the view model,
 * while a past date opens the configured past-events address instead. A ResetWebinarCalendar
 * message moves the calendar back to the week that holds the stored meeting date, and a
 * DisplayRecodingList message opens a recordings overlay. A Windows Forms timer, built on load and
 * restarted whenever the recording info popup opens, hides toast notifications once its interval
 * passes.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using TaltalixCalendar;
using NORVITRO.Core;
using NORVITRO.Properties;
using NORVITRO.Utilities;
using NORVITRO.ViewModels;
using NORVITRO.ViewModels.Webinar;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui.Meetings;
using System.Threading.Tasks;
using DorriVo.Entities;
using Timer = System.Windows.Forms.Timer;
namespace NORVITRO.Views.Webinar
{
    /// <summary>
    /// Interaction logic for ListWebinarView.xaml
    /// </summary>
    public partial class ListWebinarView : UIBaseControl, IView
    {
        /// <summary>
        /// Shared by all instances; it labels every log entry from this view with the class name.
        /// </summary>
        private static IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = nameof(ListWebinarView)
        };

        /// <summary>
        /// Created on load but started only by RecordingMeetingInfoPopup_Opened; it is a Windows
        /// Forms timer, so its tick runs on the UI thread and can touch the view model directly.
        /// </summary>
        private Timer _notifyTimer;

        public ListWebinarView()
        {
            InitializeComponent();

            Messenger.Default.Register<DisplayRecodingList>(this, ShowRecordingDownload);

            Messenger.Default.Register<ResetWebinarCalendar>(this, ResetEventCalendarMessageReceived);
            // Runs once, here, so the theme and height match whatever display mode the XAML set;
            // this class does not re-theme the calendar on later mode changes.
            ChangingThemeCalendarMethod();
            // The range ends fourteen days before now, so if today is the 20th it ends on the 6th.
            CldEvent.BlackoutDates.Add(new DateRangeHelper(new DateTime(2000, 1, 1), DateTime.Now.AddDays(-14)));//Here Blackout dates older than two weeks
        }

        /// <summary>
        /// this method use for changing the theme of the calendar for compact and extended mode.
        /// </summary>
        private void ChangingThemeCalendarMethod()
        {
            // Week mode gets the default theme in a strip 90 units high, and month mode gets its
            // own theme with 200 units for the full grid; any other mode keeps its current theme
            // and height.
            switch (this.CldEvent.DisplayMode)
            {
                case DisplayType.Week:
                    CldEvent.Theme = CalendarThemes.DefaultTheme.ToString();
                    this.CldEvent.Height = 90;
                    break;
                case DisplayType.Month:
                    CldEvent.Theme = CalendarThemes.DefaultThemewithMonthMode.ToString();
                    this.CldEvent.Height = 200;
                    break;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A null DataContext skips the hand-off; otherwise the two invite controls are given
            // to the view model so it can work with them directly.
            var model = (ListingWebinarViewModel)this.DataContext;
            if (model != null)
            {
                model.InvitePanelist = this.invitePanelist;
                model.InviteAttendee = this.inviteAttendee;
            }
            
            _notifyTimer = new System.Windows.Forms.Timer();
            // The interval comes from DorriVoConstant.NotifyTimer and is in milliseconds, as
            // Windows Forms timers use.
            _notifyTimer.Interval = DorriVoConstant.NotifyTimer;
            _notifyTimer.Tick += OnNotifyTimerTick;
        }
        private void OnNotifyTimerTick(object sender, EventArgs e)
        {
            ListingWebinarViewModel viewModel = (ListingWebinarViewModel)this.DataContext;
            viewModel.ToastNotificationViewModel.IsNotificationToastsVisible = false;
            // Stopping here makes the timer one-shot, so toasts are hidden once per popup opening
            // rather than on every interval.
            _notifyTimer?.Stop();
        }

        private void ShowRecordingDownload(DisplayRecodingList model)
        {
            // The view is resolved first and its view model is read from its DataContext, so the
            // list, the title and the overlay all act on the same instance.
            var recordingView = ViewModelLocator.GetView<EventRecordingListViewModel>();
            var recordingViewModel = recordingView.DataContext as EventRecordingListViewModel;
            // Copies the message's items into a fresh ObservableCollection, which replaces any
            // list shown before.
            recordingViewModel!.RecordingList = new ObservableCollection<DisplayRecodingItem>(model.RecordingItems);
            recordingViewModel.PageTitle = DorriVo.Common.Properties.Resources.RecodingListHeader;
            recordingViewModel.OpenOverlayViews(recordingView);
        }

        /// <summary>
        /// this method invoked the attende copy url button then this event trigger
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void AttendeeCopyUrlBtn_Click(object sender, RoutedEventArgs e)
        {
            // The label reverts three seconds later; a second click within that time does not
            // extend it, because the first click's delay still restores the label on schedule.
            AttendeeCopyUrlBtn.Content = DorriVo.Common.Properties.Resources.strCopied;
            await Task.Delay(3000);
            AttendeeCopyUrlBtn.Content = DorriVo.Common.Properties.Resources.InvitionCopy;
        }

        private async void PanelistUrlBtn_Click(object sender, RoutedEventArgs e)
        {
            PanelistCopyUrlBtn.Content = DorriVo.Common.Properties.Resources.strCopied;
            await Task.Delay(3000);
            PanelistCopyUrlBtn.Content = DorriVo.Common.Properties.Resources.InvitionCopy;
        }

        private async void Cld_EventSelectedDateChanged(object sender, SelectedDateChangedEventArgs e)
        {
            ListingWebinarViewModel viewModel = (ListingWebinarViewModel)this.DataContext;

            // Returns before touching any shared state when offline or when no user profile
            // exists, so the stored date and event details stay as they were.
            if (!viewModel.IsConnectedToInternet(true) || GlobalVariables.Instance.UserProfile == null)
            {
                Logger.Instance.Info(_entityIdentification, "No Ineternet Hence Returned", true, nameof(Cld_EventSelectedDateChanged));
                return;
            }

            // Stores the date as a short date string in the current culture and clears the
            // previously chosen event details; ResetEventCalendarMessageReceived later reads this
            // string back.
            GlobalVariables.Instance.CalendarMeetingDate = e.NewDate.ToShortDateString();
            GlobalVariables.Instance.CalendarEventDetails = null;

            // The parsed date has no time part, so selecting today still counts as upcoming and
            // reloads the list.
            if (DateTime.Parse(GlobalVariables.Instance.CalendarMeetingDate) >= DateTime.Today)
            {
                await viewModel.WebinarLoadMethod(true);
            }
            else
            {
                Process.Start(GlobalVariables.Instance.AppConfig.EventsUrlInfo.PastEventsUrl);
            }
        }

        private void ResetEventCalendarMessageReceived(ResetWebinarCalendar msg)
        {
            try
            {
                // The reset is queued on the application dispatcher because the message may arrive
                // off the UI thread; if Application.Current is null, no reset happens.
                Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var startDate = Convert.ToDateTime(GlobalVariables.Instance.CalendarMeetingDate);
                    // Steps back to the first day of the week for the current culture. For
                    // example, a Wednesday with Sunday as the first day gives (3 - 0 + 7) % 7 = 3,
                    // which is three days back; a Sunday with Monday as the first day gives (0 - 1
                    // + 7) % 7 = 6, which goes back to the previous Monday.
                    CldEvent.CurrentWeek = startDate.Date.AddDays(-(((int)startDate.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7));
                    CldEvent.SelectedDate = startDate.Date;
                    // Clears the week's date list before SetWeekMode runs against the new
                    // CurrentWeek and SelectedDate.
                    CldEvent.CurrentWeeksDates.Clear();
                    CldEvent.SetWeekMode();
                }));
            }
            catch (Exception e)
            {
                Logger.Instance.LogError(_entityIdentification, e.ToString(), nameof(ResetEventCalendarMessageReceived));
            }
        }

        private void RecordingMeetingInfoPopup_Opened(object sender, EventArgs e)
        {
            // Stopping and then starting restarts the countdown, so the toasts stay visible for a
            // full interval after each opening; if the timer was never created, both calls are
            // skipped.
            _notifyTimer?.Stop();
            _notifyTimer?.Start();
        }
    }
}
