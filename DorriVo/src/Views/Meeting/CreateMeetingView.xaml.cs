/*
 * Code-behind for the meeting form, forwarding user input to the CreateMeetingViewModel held in
 * DataContext. Typing in the two people-search boxes is debounced by a one-second timer before the
 * text reaches the view model. Two calendars, one for the meeting date and one for the recurrence
 * end date, are kept in step with their typed short-date text in both directions. When
 * NORVITROLogin is set, participant lists pasted into the search box are split and sent to the
 * view model. Several handlers also close search panels, context menus or calendar toggles as
 * focus, selection or scrolling changes.
 */
using CommonServiceLocator;
using TaltalixCalendar;
using DorriVo.Common;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Enums;
using NORVITRO.ViewModels.Meeting;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace NORVITRO.Views.Meeting
{
    /// <summary>
    /// Interaction logic for CreateMeetingView.xaml
    /// </summary>
    public partial class CreateMeetingView : ViewModels.UIBaseControl
    {
        /// <summary>
        /// Shared by every instance and used only to tag log entries.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(CreateMeetingView) };

        /// <summary>
        /// Read fresh on each access, so it yields null whenever DataContext is not a
        /// CreateMeetingViewModel; the handlers below dereference it without a check.
        /// </summary>
        private CreateMeetingViewModel _context { get { return this.DataContext as CreateMeetingViewModel; } }
        /// <summary>
        /// A WinForms timer raises Tick on the thread that started it, here the UI thread, so
        /// Timer_Tick can read the text boxes directly.
        /// </summary>
        private System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();

        public CreateMeetingView()
        {
            InitializeComponent();
            _timer.Interval = 1000;
            _timer.Tick += Timer_Tick;
            // The meeting calendar blacks out everything from 1990 up to yesterday, so today stays
            // selectable. The recurrence calendar blacks out through now, which rules out today as
            // an end date. Both limits are fixed when the view is built.
            Cld.Theme = CalendarThemes.PeKaBo.ToString();
            Cld.BlackoutDates.Add(new DateRangeHelper(new DateTime(1990, 01, 01), DateTime.Now.AddDays(-1)));
            CldRecur.BlackoutDates.Add(new DateRangeHelper(new DateTime(1990, 01, 01), DateTime.Now));
        }
        /// <summary>
        /// Debounce: each key release restarts the one-second countdown. Typing "ann" quickly
        /// produces one tick, one second after the last key.
        /// </summary>
        private void OnPeopleSearchKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            _timer.Stop();
            _timer.Start();
            e.Handled = true;
        }

        /// <summary>
        /// Pushes a search term to the view model only if it changed, and clears UserNodeList first
        /// so old results are dropped. Both boxes are checked because one timer serves both.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (_context.UserSearchText != txtPeopleSearch.Text)
            {
                _context.UserNodeList = null;
                _context.UserSearchText = txtPeopleSearch.Text;
            }

            if (_context.UserSearchTextForCoHost != txtPeopleSearchCoHost.Text)
            {
                _context.UserNodeList = null;
                _context.UserSearchTextForCoHost = txtPeopleSearchCoHost.Text;
            }
            // Stopping here makes each countdown fire once.
            _timer.Stop();
        }

        private void OnPeopleSearchKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Shows the limit dialog only when the stored search text already has MaxLength
            // characters and the key is not Return. For example, with MaxLength 50 and 50
            // characters typed, any key but Return opens it.
            if (!string.IsNullOrEmpty(_context.UserSearchText) && _context.UserSearchText.Length == txtPeopleSearch.MaxLength && e.Key != System.Windows.Input.Key.Return)
            {
                _context.DialogService.ShowOkDialog(string.Format(DorriVo.Common.Properties.Resources.msgMaxLengthLimit, txtPeopleSearch.MaxLength), DorriVo.Common.Properties.Resources.GeneralErrorMessage, true);
            }
        }

        private void Time_From_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Tests the key's enum name, so any key whose name contains a digit (D5, NumPad3)
                // passes, and so does Tab. Letter keys are blocked.
                if (Regex.IsMatch(e.Key.ToString(), "[0-9]") || e.Key.ToString().Equals("Tab"))
                    e.Handled = false;
                else
                    e.Handled = true;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString());
                e.Handled = true;
            }
        }

        /// <summary>
        /// Every key is swallowed, so the date can only be chosen from the picker.
        /// </summary>
        private void Date_From_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void OnSubjectKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Same length rule as the search box, but the message appears in the inline
            // ErrorMsgPopup rather than a dialog.
            if (!string.IsNullOrEmpty(_context.TopicText) && _context.TopicText.Length == txtsubject.MaxLength && e.Key != System.Windows.Input.Key.Return)
            {
                ErrorMsg.ErrorMessage = DorriVo.Common.Properties.Resources.msgMeetingSubjectLimit;
                ErrorMsgPopup.IsOpen = true;
            }
        }

        private void OnUserControlLoaded(object sender, RoutedEventArgs e)
        {
            // The view may be reloaded after scrolling, so it starts at the top.
            meetingGrid.ScrollToHome(); //scrolling to top             


            Cld.DisplayDate = _context.DisplayStartDateTime_3;
            Cld.SelectedDate = _context.DisplayStartDateTime_3;

            // Pasted participant lists are handled only when NORVITROLogin is set.
            if (BaseGlobalVariables.Instance.NORVITROLogin)
            {
                // Attaching the handler here, not in the constructor, means the flag is read when
                // the control loads.
                DataObject.AddPastingHandler(txtPeopleSearch, OnPaste);
            }
        }

        /// <summary>
        /// Marking every key in the preview phase stops keyboard scrolling and keeps KeyDown from
        /// reaching elements inside this viewer.
        /// </summary>
        private void ScrollViewer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Scrolls by the wheel delta, so a 120-unit notch up moves the view up 120 units. It also
        /// closes both search menus and the date toggle so no popup is left detached from its
        /// anchor.
        /// </summary>
        private void OnScrollViewerPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            var scrollViewer = (sender as ScrollViewer);
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            txtPeopleSearch.ContextMenu.IsOpen = false;
            txtPeopleSearchCoHost.ContextMenu.IsOpen = false;
            _context.IsCalendarToggleClicked = false;
            e.Handled = true;
        }
        /// <summary>
        /// While the drop-down is open, the wheel event is marked handled so handlers further up do
        /// not get it.
        /// </summary>
        private void Date_From_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            var _datepicker = (sender as Telerik.Windows.Controls.RadDatePicker);
            if (_datepicker.IsDropDownOpen)
            {
                e.Handled = true;
            }
        }

        private void OnDayPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Handled takes whatever CommonUtility.IsOnlyNumeric returns for the typed text,
                // and true drops the input. If it throws, the error is logged and the input
                // passes.
                e.Handled = CommonUtility.IsOnlyNumeric(e.Text); //We stop non-numeric text being input
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        private void OnPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            txtPeopleSearch.Focus();
            _context.IsGSPanelOpen = false;
        }

        private void OnLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            _context.IsGSPanelOpen = false;
        }

        /// <summary>
        /// Writes MeetingFromDate and DisplayStartDate only when the day changes. SelectedDate text
        /// is always rewritten in short-date form and the calendar toggle is closed.
        /// </summary>
        private void OnCldSelectedDateChanged(object sender, SelectedDateChangedEventArgs e)
        {
            if (_context.MeetingFromDate.Date != Cld.SelectedDate.Date)
            {
                _context.MeetingFromDate = Cld.SelectedDate;
                _context.DisplayStartDate = Cld.SelectedDate;
            }
            _context.SelectedDate = DorriVo.Common.CommonUtility.GetShortDate(_context.MeetingFromDate);
            _context.IsCalendarToggleClicked = false;
        }

        private void OnSelectedDateTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                bool dateFromIsValid;
                DateTime dtFrom;

                // Partial or malformed text fails the exact parse and returns quietly, so the
                // calendar only follows complete dates in the short-date format.
                dateFromIsValid = DateTime.TryParseExact(_context.SelectedDate, CommonUtility.GetShortDateFormat(),
                    null,
                    System.Globalization.DateTimeStyles.None,
                    out dtFrom);
                if (!dateFromIsValid)
                    return;

                if (_context.MeetingFromDate.Date != dtFrom.Date)
                {
                    _context.MeetingFromDate = dtFrom;
                }
                _context.DisplayStartDate = dtFrom;
                // Computed before the selection changes. The calendar only moves to the typed
                // month when it differs, for example when March is shown and a May date is typed.
                var isSameMonth = Cld.DisplayDate.Month == dtFrom.Month && Cld.DisplayDate.Year == dtFrom.Year;

                Cld.ClearSelectedDates(true); //To ensure true to fire SelectedDateChanged event.
                Cld.SelectedDate = dtFrom;
                if (!isSameMonth)
                {
                    Cld.DisplayDate = dtFrom;
                    Cld.SetMonthMode();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString());
            }
        }

        private void OnCalBtnClick(object sender, RoutedEventArgs e)
        {
            Cld.SetMonthMode();
        }

        private void OnCldRecurSelectedDateChanged(object sender, SelectedDateChangedEventArgs e)
        {
            // Mirrors the picked recurrence end date into the text in short-date form and closes
            // its calendar toggle.
            _context.RecurringTillDate = DorriVo.Common.CommonUtility.GetShortDate(CldRecur.SelectedDate);
            _context.IsRecurCalendarToggleClicked = false;
        }

        private void OnRecurringDateTextChanged(object sender, TextChangedEventArgs e)
        {
            bool dateFromIsValid;
            DateTime dtFrom;

            // Same parse as the meeting date, but with no try/catch and with no write back to the
            // view model, since the text is already the source.
            dateFromIsValid = DateTime.TryParseExact(_context.RecurringTillDate, CommonUtility.GetShortDateFormat(),
                    null,
                    System.Globalization.DateTimeStyles.None,
                    out dtFrom);
            if (!dateFromIsValid)
                return;

            var isSameMonth = CldRecur.DisplayDate.Month == dtFrom.Month && CldRecur.DisplayDate.Year == dtFrom.Year;

            CldRecur.ClearSelectedDates(true); //To ensure true to fire SelectedDateChanged event.
            // Assigns only when the day differs from the current selection.
            if (CldRecur.SelectedDate.Date != dtFrom.Date)
            {
                CldRecur.SelectedDate = dtFrom;
            }
            if (!isSameMonth)
            {
                CldRecur.DisplayDate = dtFrom;
                CldRecur.SetMonthMode();
            }
        }

        private void RecurringDate_Click(object sender, RoutedEventArgs e)
        {
            CldRecur.SetMonthMode();
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Closes the results panel and then copies the picked row, which becomes null if it is
            // not a GlobalSearchDisplayDto. The search box is emptied only when a row was picked.
            try
            {
                _context.IsGSPanelOpen = false;
                if (dgGSDirectory.SelectedItem != null)
                {
                    _context.SelectedUserNodeModel = dgGSDirectory.SelectedItem as GlobalSearchDisplayDto;
                    txtPeopleSearch.Text = string.Empty;
                }
                else
                {
                    _context.SelectedUserNodeModel = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString());
            }
        }

        /// <summary>
        /// Set by OnPaste so that the TextChanged caused by the pasted text clears the box instead
        /// of searching.
        /// </summary>
        private bool _isPastInvite = false;
        private void OnPeopleSearchTextChanged(object sender, TextChangedEventArgs e)
        {

            if (_isPastInvite)
            {
                this.txtPeopleSearch.Text = string.Empty;
                _isPastInvite = false;
                return;
            }
            // When CustomValidation.IsValidSearchText returns true, the text is wiped. In every
            // case the results menu reopens under AddParticipantsBoder.
            if (CustomValidation.IsValidSearchText(this.txtPeopleSearch.Text))
            {
                e.Handled = true;
                this.txtPeopleSearch.Text = string.Empty;
            }
            TextBox txt = (TextBox)sender;
            txt.ContextMenu.PlacementTarget = AddParticipantsBoder;
            txt.ContextMenu.IsOpen = true;

        }
        private void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.txtPeopleSearch.ContextMenu.IsOpen = false;
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            hoursCombo.IsOpen = false;
        }

        private void OnSearchBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            OnTextInputValidation(sender, e);
        }

        private void DgGSDirectory_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Scrolls the grid's enclosing ScrollViewer by the wheel delta. The event is not
            // marked handled, so it keeps routing.
            var scrollViewer = (sender as DataGrid).GetVisualParent<ScrollViewer>();
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
        }

        //CoHost Search Begins//
        private void OnSelectionChangedForCoHost(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Mirrors OnSelectionChanged for the co-host grid, but leaves the co-host search
                // text in place.
                _context.IsSearchpanelOpen = false;

                if (dgGSDirectoryCoHost.SelectedItem != null)
                {
                    _context.SelectedUserNodeModelForCoHost = dgGSDirectoryCoHost.SelectedItem as GlobalSearchDisplayDto;
                }
                else
                {
                    _context.SelectedUserNodeModelForCoHost = null;
                }

            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString());
            }
        }

        private void OnPeopleSearchTextChangedForCoHost(object sender, TextChangedEventArgs e)
        {


            // Unlike the main box, the co-host text is never cleared here; only the event is
            // marked handled.
            if (CustomValidation.IsValidSearchText(this.txtPeopleSearchCoHost.Text))
            {
                e.Handled = true;
            }
            TextBox txt = (TextBox)sender;
            txt.ContextMenu.PlacementTarget = AddParticipantsBoderCoHost;
            txt.ContextMenu.IsOpen = true;
        }
        private void OnNotifyPopupOpened(object sender, EventArgs e)
        {
            // Restarts the toast's countdown so it runs from when the popup actually appears.
            _context.ToastNotificationViewModel.RestartTimer();

        }

        private void OnCoHostSearchKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Same Return-exempt length check as OnPeopleSearchKeyDown, applied to the co-host
            // text.
            if (!string.IsNullOrEmpty(_context.UserSearchTextForCoHost) && _context.UserSearchTextForCoHost.Length == txtPeopleSearchCoHost.MaxLength && e.Key != System.Windows.Input.Key.Return)
            {
                _context.DialogService.ShowOkDialog(string.Format(DorriVo.Common.Properties.Resources.msgMaxLengthLimit, txtPeopleSearch.MaxLength), DorriVo.Common.Properties.Resources.GeneralErrorMessage, true);
            }
        }
        private void OnCoHostPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            txtPeopleSearchCoHost.Focus();
            _context.IsSearchpanelOpen = false;
        }

        private void OnCoHostLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            _context.IsSearchpanelOpen = false;
        }
        private async void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Non-text pastes go through untouched and the flag stays unset.
            bool isText = e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true);
            if (!isText) return;
            // Set before the first await because the pasted text is inserted after this handler
            // yields, and that insertion raises the TextChanged that reads the flag.
            _isPastInvite = true;

            var text = e.SourceDataObject.GetData(DataFormats.UnicodeText) as String;

            // Splits on separators and drops empty pieces, then joins with commas. For example,
            // "ann; bob\r\ncy" becomes "ann,bob,cy".
            string[] words = text.Split(new char[] { ';', ' ', '\r', '\t', '\n', ',', '\\', '\\', '\"' }, StringSplitOptions.RemoveEmptyEntries);

            string participantString = string.Join(",", words);
            var copyParticipants = new CopyParticipants { participants = participantString };
            // Once the participants are fetched, the typed text and the global search results are
            // reset so no stale results stay open.
            await _context.GetParticipantList(copyParticipants);
            _context.ClearUserText();
            _context.GlobalSearchNodeList = null;
        }

        //------------CoHost Search Ends-----//
    }
}
