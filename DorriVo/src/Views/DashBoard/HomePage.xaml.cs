/*
 * Turns MvvmLight messages into overlay dialogs on the home screen and keeps its calendar control
 * in step with the dashboard date. The constructor registers three handlers. A MeetingsModel opens
 * the meeting or the webinar scheduling dialog, and a NotificationMessageForHome is dispatched by
 * its Type string on the UI thread. A MailBody opens the calendar options dialog. Each opener
 * takes a view from ViewModelLocator, casts its DataContext to the matching view model, fills it
 * from the message and GlobalVariables, then calls OpenOverlayViews, and most openers log
 * exceptions instead of rethrowing them. Picking a calendar date stores it as the dashboard date
 * and reloads the home lists once the page has loaded.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.AppCenter.Crashes;
using TaltalixCalendar;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;

using NORVITRO.Core;
using NORVITRO.Utilities;
using NORVITRO.ViewModels;
using NORVITRO.ViewModels.Contacts;
using NORVITRO.ViewModels.DashBoard;
using NORVITRO.ViewModels.Webinar;
using DorriVo.ModelLayer;
using NORVITRO.ViewModels.Meeting;
using NORVITRO.Views.Contacts;
using NORVITRO.Views.Meeting;
using NORVITRO.Views.Webinar;
using MailBody = DorriVo.Entities.Ui.Meetings.MailBody;
using MeetingsModel = DorriVo.Entities.Meetings.MeetingsModel;

namespace NORVITRO.Views.DashBoard
{
    /// <summary>
    /// The home page screen
    /// </summary>
    public partial class HomePage : UserControl, IView
    {
        /// <summary>
        /// Tag passed with every log entry written from this view.
        /// </summary>
        static IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "HomePage" };

        public HomePage()
        {
            InitializeComponent();
            // Webinar models go to the webinar dialog and all others go to the meeting dialog.
            // Both dialogs ignore models flagged Refresh, GotoMeeting or AddToDorriVo, so those
            // messages open nothing.
            Messenger.Default.Register<MeetingsModel>(this, a =>
            {
                if (!a.IsWebinar)
                {
                    OpenScheduleMeetingWindow(a);
                }
                else
                    OpenScheduleWebinarWindow(a);
            });

            // NotificationMessageReceived only queues work on the dispatcher and returns a
            // completed task, so the awaited call finishes at once.
            Messenger.Default.Register<NotificationMessageForHome>(this, async o => await NotificationMessageReceived(o));
            Messenger.Default.Register<MailBody>(this, OpenCalenderOptions);
            // Runs once at construction, so the theme and height follow Cld's display mode at that
            // moment.
            ChangingThemeCalendarMethod();
        }

        /// <summary>
        /// Explicit IView member that reads and writes the control's own DataContext.
        /// </summary>
        object IView.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Changing Calendar theme method
        /// </summary>
        private void ChangingThemeCalendarMethod()
        {
            // Week mode gets the Default theme at height 90, and Month mode gets Rounded at height
            // 200. Any other mode leaves Cld unchanged.
            switch (Cld.DisplayMode)
            {
                case DisplayType.Week:
                    Cld.Theme = CalendarThemes.Default.ToString();
                    Cld.Height = 90;
                    break;
                case DisplayType.Month:
                    Cld.Theme = CalendarThemes.Rounded.ToString();
                    Cld.Height = 200;
                    break;
            }
        }

        private void OpenScheduleMeetingWindow(DorriVo.Entities.Meetings.MeetingsModel model)
        {
            try
            {
                // A null model, a model with a Refresh, GotoMeeting or AddToDorriVo flag, and a
                // webinar model are not requests to schedule a meeting.
                if (IsNotScheduledMeeting(model))
                {
                    return;
                }

                var view = ViewModelLocator.GetView<CreateMeetingViewModel>();
                var createMeetingVm = view.DataContext as CreateMeetingViewModel;
                // A missing profile or an empty tenantId both count as no tenant.
                createMeetingVm.IsTenantPresent = !string.IsNullOrEmpty(GlobalVariables.Instance.UserProfile?.tenantId);
                createMeetingVm.ResetProperties();
                // When AppConfig is null, restricted meetings and classroom mode stay hidden,
                // while participant invites and Google Calendar sync stay enabled.
                createMeetingVm.IsRestrictedMeetingVisible =
                    GlobalVariables.Instance.AppConfig?.isRestrictedMeetingEnabled ?? false;
                createMeetingVm.IsInviteParticipantsEnabled =
                    GlobalVariables.Instance.AppConfig?.isInviteParticipantsEnabled ?? true;
                createMeetingVm.GoogleCalendarSyncEnabled =
                    GlobalVariables.Instance.AppConfig?.GoogleCalendarSyncEnabled ?? true;
                createMeetingVm.IsClassRoomModeVisible =
                    GlobalVariables.Instance.AppConfig?.isClassRoomModeEnabled ?? false;
                // A missing calendar date falls back to the current moment before the date is
                // clamped.
                model.SelectedCalendarDate = model.SelectedCalendarDate == null ? DateTime.Now : model.SelectedCalendarDate;
                var selectedCalendarDate = GetSelectedCalendarDate(model.SelectedCalendarDate);
                createMeetingVm.SelectedDate = CommonUtility.GetShortDate(selectedCalendarDate);
                createMeetingVm.MeetingFromDate = selectedCalendarDate;
                createMeetingVm.DisplayStartDateTime_3 = SetSelectedCalendarDate(selectedCalendarDate);
                // Called only after SelectedDate, MeetingFromDate and DisplayStartDateTime_3 have
                // been assigned above.
                createMeetingVm.GetDisplayStartDateTime();

                createMeetingVm.UpdatePageHeader(model.MeetingModel);
                var createMeetingView = new CreateMeetingView
                {
                    DataContext = createMeetingVm,
                    Width = 590,
                    Height = GlobalVariables.Instance.IsMiniMizedScheduleMeetingScreen ? 504 : 504,
                };
                createMeetingVm.OpenOverlayViews(createMeetingView, true);
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(OpenScheduleMeetingWindow));
            }
        }

        private bool IsNotScheduledMeeting(DorriVo.Entities.Meetings.MeetingsModel model)
        {
            // Webinars count as not a scheduled meeting here because the Messenger handler sends
            // them to OpenScheduleWebinarWindow instead.
            return model == null || model.Refresh || model.GotoMeeting || model.AddToDorriVo || model.IsWebinar;
        }

        private void OpenScheduleWebinarWindow(DorriVo.Entities.Meetings.MeetingsModel model, bool isCustom = false)
        {
            try
            {
                // Same rejection as IsNotScheduledMeeting minus the webinar flag, so any model
                // that reaches here opens the webinar dialog.
                if (model == null || model.Refresh || model.GotoMeeting || model.AddToDorriVo)
                {
                    return;
                }

                // Sets the flag on the same object the messenger delivered.
                model.IsWebinar = true;
                var view = ViewModelLocator.GetView<CreateWebinarViewModel>();
                var createMeetingVm = view.DataContext as CreateWebinarViewModel;
                // UserProfile is read without a null check, so a null profile throws here and the
                // catch only logs, with no dialog shown.
                createMeetingVm.IsTenantPresent = !string.IsNullOrEmpty(GlobalVariables.Instance.UserProfile.tenantId);
                createMeetingVm.UpdatePageHeader(model.MeetingModel);

                var createMeetingView = new CreateWebinarView
                {
                    DataContext = createMeetingVm,
                    Width = 590,
                    Height = isCustom ? 520 : (GlobalVariables.Instance.IsMiniMizedScheduleMeetingScreen ? 504 : 504)
                };

                createMeetingVm.OpenOverlayViews(createMeetingView, true);
            }
            catch (Exception exception)
            {
                Logger.Instance.LogError(_entityIdentification, exception.ToString(),
                    nameof(OpenScheduleWebinarWindow));
            }
        }

        /// <summary>
        /// Notification Message Received
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private Task NotificationMessageReceived(NotificationMessageForHome msg)
        {
            try
            {
                // BeginInvoke queues the switch and returns, so this try only covers queuing; when
                // Application.Current is null nothing runs.
                Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    switch (msg.Type)
                    {
                        case "InvitationSent":
                            OpenInvitationSentPage();
                            break;
                        case "OpenMeetingOptionsSelectionView":
                            OpenMeetingOptionsSelection();
                            break;
                        default:
                            // Types not matched here go to OtherNotificationMessageReceived, where
                            // unknown types do nothing.
                            OtherNotificationMessageReceived(msg);
                            break;
                    }
                }));
            }
            catch (Exception exception)
            {
                Logger.Instance.LogError(_entityIdentification, exception.ToString(),
                    nameof(NotificationMessageReceived));
            }

            return Task.CompletedTask;
        }

        private void OtherNotificationMessageReceived(NotificationMessageForHome msg)
        {
            switch (msg.Type)
            {
                case "InteroperableScreenView":
                    // The sender's text becomes the conference ID, and a null sender reaches
                    // AddInteroperableVTC as null, which becomes an empty string there.
                    AddInteroperableVTC(msg?.Sender?.ToString());
                    break;
                case "DialVCRoom":
                    DailVCRoom();
                    break;
                case "ResetCalendar":
                    ResetCalendarMethod();
                    break;
                case "VoucherWindowDetail":
                    GetVoucherDetailsAsync();
                    break;
            }
        }

        private void ResetCalendarMethod()
        {
            // This queues a second time, so the reset runs after the current dispatcher work
            // finishes.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Steps back to the culture's first day of the week, and the added 7 keeps the
                // modulo non-negative. With Monday first (1) and today Thursday (4), (7+4-1)%7 = 3
                // days back. With today Sunday (0), (7+0-1)%7 = 6 days back, to the previous
                // Monday.
                Cld.CurrentWeek = DateTime.Today.AddDays(-((7 + (int)DateTime.Today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek) % 7));
                Cld.SelectedDate = DateTime.Now;
                switch (Cld.DisplayMode)
                {
                    case DisplayType.Week:
                        // Each mode clears its own stored dates before rebuilding the view.
                        Cld.CurrentWeeksDates.Clear();
                        Cld.SetWeekMode();
                        break;
                    case DisplayType.Month:
                        Cld.ClearSelectedDates(true);
                        Cld.SetMonthMode();
                        break;
                }
            }));
        }

        private void AddInteroperableVTC(string input = null)
        {
            try
            {
                var view = ViewModelLocator.GetView<AddInteroperabilityVtcViewModel>();
                var vm = view.DataContext as AddInteroperabilityVtcViewModel;
                // During a call the dialog shows the interoperable header and an invite button,
                // and otherwise it shows the support header and a start-call button.
                vm.InteroperabilityHeader = GlobalVariables.Instance.CallIsOn
                    ? DorriVo.Common.Properties.Resources.TextInteroperableVTC
                    : DorriVo.Common.Properties.Resources.strInteroperabilitySupport;
                vm.BtnContent = GlobalVariables.Instance.CallIsOn ? DorriVo.Common.Properties.Resources.strInvite : DorriVo.Common.Properties.Resources.lblStartCall;
                vm.VTCConferenceID = input ?? string.Empty;
                vm.OpenOverlayViews(view, true);
            }
            catch (Exception exception)
            {
                Logger.Instance.LogError(_entityIdentification, exception.ToString(),
                    nameof(AddInteroperableVTC));
            }
        }

        /// <summary>
        /// Open DailVCRoom UserControl on MessageReceive notification from the ViewModel
        /// </summary>
        private void DailVCRoom()
        {
            try
            {
                // The cast to DialVCRoom lets Width and Height be set directly.
                var view = ViewModelLocator.GetView<DialVCRoomViewModel>() as DialVCRoom;
                var vm = view.DataContext as DialVCRoomViewModel;
                vm.ManulIpAddress = string.Empty;
                vm.IsChanged = false;
                // The room-type choice is hidden for one connector type, and the height drops from
                // 280 to 210 to match.
                vm.VcRoomTypeVisibility = GlobalVariables.Instance.ConnectorType != ConnectorType.Airtel;
                view.Width = 400;
                view.Height = vm.VcRoomTypeVisibility ? 280 : 210;
                vm.OpenOverlayViews(view, true);
            }
            catch (Exception exception)
            {
                Logger.Instance.LogError(_entityIdentification, exception.ToString(),
                    nameof(DailVCRoom));
            }
        }

        private void OpenMeetingOptionsSelection()
        {
            try
            {
                var view = ViewModelLocator.GetView<SelectMeetingOptionsViewModel>();
                var vm = view.DataContext as SelectMeetingOptionsViewModel;
                vm.OpenOverlayViews(view, true);
            }
            catch (Exception exception)
            {
                Logger.Instance.LogError(_entityIdentification, exception.ToString(),
                    nameof(OpenMeetingOptionsSelection));
            }
        }

        private void OpenCalenderOptions(MailBody mailBody)
        {
            try
            {
                var view = ViewModelLocator.GetView<MeetingCalendersViewModel>() as MeetingCalendersView;
                var vm = view.DataContext as MeetingCalendersViewModel;
                vm.MeetingContent = GlobalVariables.Instance.MailContent;
                vm.IsRestrictedmeeting = mailBody.IsRestrictedMeeting;
                vm.Url = mailBody.Url;
                vm.Pin = mailBody.Pin;
                vm.Topic = mailBody.Topic;
                vm.StartTime = mailBody.StartTime;
                vm.Duration = mailBody.CallDuration;
                vm.MeetingId = mailBody.MeetingId;
                vm.EndTime = mailBody.EndTime;
                vm.AddToJmtUrl = mailBody.AddToJmtUrl;
                // Null when the mail body has no legacy connection details or no SIP entry.
                vm.AddToSipUrl = mailBody.LegacyConnectDetail?.SIP?.url;
                vm.DownloadIcsUrl = mailBody.DownloadIcsUrl;
                vm.HostName = GlobalVariables.Instance.UserProfile?.FullName;
                // A restricted meeting gets a taller dialog, 560 instead of 500.
                view.Height = mailBody.IsRestrictedMeeting ? 560 : 500;
                vm.CopiedButtonText = DorriVo.Common.Properties.Resources.InvitionCopy;
                vm.Id = mailBody.Id;
                vm.Date = mailBody.Date;
                vm.UpdateMeetingScheduledText();
                // Closes any open overlay first, so the calendar options dialog replaces it.
                GlobalVariables.Instance.CloseOverlayView();
                vm.OpenOverlayViews(view, true);
            }
            catch (Exception exception)
            {
                Logger.Instance.LogError(_entityIdentification, exception.ToString(),
                    nameof(OpenCalenderOptions));
            }
        }

        /// <summary>
        /// Open InvitationSent UserControl on MessageReceive notification from the ViewModel
        /// </summary>
        private void OpenInvitationSentPage()
        {
            try
            {
                var view = ViewModelLocator.GetView<InvitationSentViewModel>();
                var vm = view.DataContext as InvitationSentViewModel;
                vm.InviteEmail = string.Format(GlobalVariables.Instance.InviteEmail);
                vm.OpenOverlayViews(view, true);
            }
            catch (Exception exception)
            {
                Logger.Instance.LogError(_entityIdentification, exception.ToString(),
                    nameof(OpenInvitationSentPage));
            }
        }

        private async void Cld_SelectedDateChanged(object sender, SelectedDateChangedEventArgs e)
        {
            var vm = (HomeViewModel)this.DataContext;

            // A missing view model, no internet or no profile all return before the date is
            // stored.
            if (vm == null || !vm.IsConnectedToInternet() || GlobalVariables.Instance.UserProfile == null)
            {
                Logger.Instance.Info(_entityIdentification, "No Internet Hence Returned");
                return;
            }

            // Stored as text in year-month-day form with four-digit year and two-digit month and
            // day.
            GlobalVariables.Instance.DashboardDate = e.NewDate.ToString("yyyy-MM-dd");
            // Before the page has loaded, a date change only records the date and does not reload.
            if (vm.HomePageLoaded)
            {
                await vm.ListLoadedMethod(true, true);
            }
        }

        #region Events

        private void GetVoucherDetailsAsync()
        {
            try
            {
                var view = ViewModelLocator.GetView<RewardedVoucherViewModel>();
                var vm = view.DataContext as RewardedVoucherViewModel;
                vm.ResetProperties();
                // The == true comparison treats a missing profile or missing voucher metadata as
                // false.
                if (BaseGlobalVariables.Instance.UserProfile?.voucherMetaData?.showSignUpVoucherCongrats == true)
                {
                    vm.IsCouponAssign = false;
                    vm.OpenOverlayViews(view, true);
                    return;
                }

                // When no sign-up congratulation is due, the work is left to UpdateVoucherDetails
                // and no overlay is opened here.
                vm.UpdateVoucherDetails();
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(GetVoucherDetailsAsync),
                    exception, methodName: nameof(GetVoucherDetailsAsync));
            }
        }

        #endregion

        #region Methods

        #region Get & Set DateTime

        private DateTime GetSelectedCalendarDate(DateTime? selectedCalendarDate)
        {
            // Clamps past days to today's midnight and keeps today-with-time or future values as
            // given. Yesterday 15:00 becomes today 00:00, while today 09:00 stays 09:00. A null
            // input compares false and yields today.
            return selectedCalendarDate > DateTime.Now.Date ? selectedCalendarDate.Value : DateTime.Now.Date;
        }

        private DateTime SetSelectedCalendarDate(DateTime selectedCalendarDate)
        {
            // Keeps the chosen day but takes the current hour and minute and zeroes seconds. A day
            // picked while the clock shows 14:37:52 gives that day at 14:37:00.
            return new DateTime(selectedCalendarDate.Year, selectedCalendarDate.Month, selectedCalendarDate.Day,
                DateTime.Now.Hour, DateTime.Now.Minute, second: 0);
        }

        #endregion

        #endregion
    }
}
