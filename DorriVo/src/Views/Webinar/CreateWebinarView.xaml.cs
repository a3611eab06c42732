/*
 * Supports the webinar creation form. It sets up the calendar Cld with past dates blacked out and
 * keeps Cld, the date text box and the view model's MeetingFromDate in step in both directions.
 * Clicks or scrolls outside the tag area close the tag panel. Hovering an info button shows its
 * popup. Restricted characters are blocked in the people search box. The view model is read from
 * DataContext on each use.
 */
#region NameSpace

using TaltalixCalendar;
using NORVITRO.Core;
using NORVITRO.ViewModels.Webinar;
using DorriVo.Common;
using DorriVo.Entities.Enums;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

#endregion

namespace NORVITRO.Views.Webinar
{
    /// <summary>
    /// Interaction logic for CreateWebinarView.xaml
    /// </summary>
    public partial class CreateWebinarView : UserControl, IView
    {
        #region GlobalLogger
        /// <summary>
        /// Global logger identification
        /// </summary>
        private static IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = nameof(CreateWebinarView)
        };
        #endregion

        /// <summary>
        /// Evaluated on every access and null when DataContext is another type; the handlers below
        /// dereference it without a check.
        /// </summary>
        private CreateWebinarViewModel _viewModel => DataContext as CreateWebinarViewModel;

        public CreateWebinarView()
        {
            InitializeComponent();

            // The mouse-down handler is attached on Loaded and removed on Unloaded, so clicks are
            // watched only while the view is in the tree.
            this.Loaded += OnCreateWebinarViewLoaded;
            this.Unloaded += OnCreateWebinarViewUnloaded;

            Cld.Theme = CalendarThemes.TaltalixTheme.ToString();
            Cld.Height = 200;
            // Blacks out every date from 1 Jan 1990 up to yesterday, so only today or later can be
            // picked. "Yesterday" is computed once, when the view is constructed.
            Cld.BlackoutDates.Add(new DateRangeHelper(new DateTime(1990, 01, 01), DateTime.Now.AddDays(-1)));
        }

        private void OnCreateWebinarViewLoaded(object sender, RoutedEventArgs e)
        {
            this.MouseDown += OnWindowMouseDown;
        }

        /// <summary>
        /// This also detaches Loaded and Unloaded themselves, so these two handlers run only for
        /// the first load and unload. It then closes the tag panel.
        /// </summary>
        private void OnCreateWebinarViewUnloaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= OnCreateWebinarViewLoaded;
            this.Unloaded -= OnCreateWebinarViewUnloaded;
            this.MouseDown -= OnWindowMouseDown;
            _viewModel.IsTagPanelOpen = false;
        }

        /// <summary>
        /// A click anywhere in the control outside bdrWebinar closes the tag panel.
        /// </summary>
        private void OnWindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!bdrWebinar.IsMouseOver)
            {
                _viewModel.IsTagPanelOpen = false;
            }
        }

        /// <summary>
        /// Swallows wheel events while the drop-down is open, so the content behind it does not
        /// scroll.
        /// </summary>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            RadDropDownButton dropDownButton = (RadDropDownButton)sender;
            
            if (dropDownButton.IsOpen)
            {
                e.Handled = true;
            }
        }

        private void CommonInfoDisplay_MouseEnter(object sender, MouseEventArgs e)
        {
            var btn = sender as Button;
            ToggleInfoPopupState(btn.Name, true);
        }

        /// <summary>
        /// Maps a button name to its popup and opens or closes it. Names not listed are ignored.
        /// Both the MouseEnter and MouseLeave handlers use this method.
        /// </summary>
        private void ToggleInfoPopupState(string name, bool show)
        {
            switch (name)
            {
                case "PrivateInfoButton":
                    PrivateInfoButtonPopup.IsOpen = show;
                    break;
                case "LimitedInfoButton":
                    LimitedInfoButtonPopup.IsOpen = show;
                    break;
                case "PublicInfoButton":
                    PublicInfoButtonPopup.IsOpen = show;
                    break;
            }
        }

        private void CommonInfoDisplay_MouseLeave(object sender, MouseEventArgs e)
        {
            var btn = sender as Button;
            ToggleInfoPopupState(btn.Name, false);
        }

        private void OnEventSearchBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The suggestion drop-down opens on every typed input, and input that
            // CheckApiRestrctedChars flags is then discarded.
            txtPeopleSearch.IsDropDownOpen = true;

            if (CustomValidation.CheckApiRestrctedChars(e.Text))
            {
                e.Handled = true;
            }
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The search runs unless the code equals 0. A null SelectedCategory yields null, which
            // is not 0, so the search still runs.
            if (_viewModel.SelectedCategory?.code != 0)
            {
                _viewModel.SearchTagsMethod();
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Invalid-tag handling is skipped while the pointer is over bdrTag, so clicking inside
            // the tag area on focus loss does not trigger it.
            if (!bdrTag.IsMouseOver)
            {
                _viewModel.HandleInvalidTag();
            }
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scroll = sender as ScrollViewer;

            // The panel closes only when the wheel event comes from scWebinar and its original
            // source is exactly a Grid, not a subclass.
            if (scroll != null && scWebinar.Name.Equals(scroll.Name) && e.OriginalSource.GetType() == typeof(Grid))
            {
                _viewModel.IsTagPanelOpen = false;
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Uses e.Source, the element the event is reported from, and closes the panel only
            // when that is scWebinar.
            var scroll = e.Source as ScrollViewer;
                      
            if (scroll != null && scWebinar.Name.Equals(scroll.Name))
            {
                _viewModel.IsTagPanelOpen = false;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // On load, the calendar both shows and selects DisplayStartDateTime_3.
            var vm = (CreateWebinarViewModel)this.DataContext;
            Cld.DisplayDate = vm.DisplayStartDateTime_3;
            Cld.SelectedDate = vm.DisplayStartDateTime_3;
        }

        private void Cld_SelectedDateChanged(object sender, SelectedDateChangedEventArgs e)
        {
            var vm = (CreateWebinarViewModel)this.DataContext;
            // MeetingFromDate and DisplayStartDate are written only when the day differs, but the
            // short-date text is refreshed on every selection.
            if (vm.MeetingFromDate.Date != Cld.SelectedDate.Date)
            {
                vm.MeetingFromDate = Cld.SelectedDate;
                vm.DisplayStartDate = Cld.SelectedDate;
            }
            vm.SelectedDate = CommonUtility.GetShortDate(vm.MeetingFromDate);
        }

        private void TxtSelectedDate_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var vm = (CreateWebinarViewModel)this.DataContext;

                // A null provider means the current culture is used. Text that does not match the
                // short-date format exactly, such as a partly typed date, leaves everything
                // unchanged.
                bool isDateParsed = DateTime.TryParseExact(vm.SelectedDate, CommonUtility.GetShortDateFormat(),
                    null, System.Globalization.DateTimeStyles.None, out DateTime result);

                if (isDateParsed)
                {
                    if (vm.MeetingFromDate.Date != result.Date)
                    {
                        vm.MeetingFromDate = result;
                    }
                    vm.DisplayStartDate = result;
                    // The calendar page moves only when the month or year differs. A date in the
                    // shown month keeps the page, while a date in the next month jumps to it.
                    bool isDisplayDate = Cld.DisplayDate.Month == result.Month &&
                        Cld.DisplayDate.Year == result.Year;
                    // Earlier selections are cleared so the parsed date is the only one selected.
                    Cld.ClearSelectedDates(true);
                    Cld.SelectedDate = result;

                    if (!isDisplayDate)
                    {
                        Cld.DisplayDate = result;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), "TxtSelectedDate_TextChanged");
            }
        }


        private  void CalBtn_Click(object sender, RoutedEventArgs e)
        {
            // Switches Cld to its month view.
            Cld.SetMonthMode();
        }
    }
}
