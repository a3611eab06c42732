// Stand-in for the TaltalixCalendar control library: a month calendar (the WPF Calendar) with a theme
// name, blackout date ranges, a week or month display mode, and a SelectedDateChanged event raised when
// a date is selected.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DorriVo.Entities.Enums;

namespace TaltalixCalendar
{
    public class Calendar : System.Windows.Controls.Calendar
    {
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register(
            nameof(Theme), typeof(string), typeof(Calendar), new PropertyMetadata(null));

        private bool _clearing;

        public Calendar()
        {
            BlackoutDates = new DateRangeCollection(base.BlackoutDates);
            SelectionMode = CalendarSelectionMode.SingleDate;
            CurrentWeek = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
        }

        public event EventHandler<SelectedDateChangedEventArgs> SelectedDateChanged;

        /// <summary>Name of the look the calendar is drawn with (one of the client's CalendarThemes).</summary>
        public string Theme
        {
            get { return (string)GetValue(ThemeProperty); }
            set { SetValue(ThemeProperty, value); }
        }

        /// <summary>Ranges of days that cannot be selected.</summary>
        public new DateRangeCollection BlackoutDates { get; }

        public new DisplayType DisplayMode { get; private set; } = DisplayType.Month;

        /// <summary>
        /// The selected day, or the default DateTime when none is. A blacked-out day cannot be
        /// selected: setting one leaves the selection as it was.
        /// </summary>
        public new DateTime SelectedDate
        {
            get { return base.SelectedDate ?? default(DateTime); }
            set
            {
                if (!base.BlackoutDates.Contains(value))
                {
                    base.SelectedDate = value;
                }
            }
        }

        /// <summary>First day of the week the week mode shows.</summary>
        public DateTime CurrentWeek { get; set; }

        /// <summary>The seven days of the week the week mode shows.</summary>
        public ObservableCollection<DateTime> CurrentWeeksDates { get; } = new ObservableCollection<DateTime>();

        /// <summary>
        /// Clears the selection without raising SelectedDateChanged, so the date set next raises it even
        /// when it is the one that was selected (the callers pass true for that).
        /// </summary>
        public void ClearSelectedDates(bool notifyNextSelection)
        {
            _clearing = true;
            SelectedDates.Clear();
            _clearing = false;
        }

        public void SetMonthMode()
        {
            DisplayMode = DisplayType.Month;
            base.DisplayMode = CalendarMode.Month;
        }

        /// <summary>
        /// Shows the week starting at CurrentWeek (its days fill CurrentWeeksDates), within its month.
        /// The flags the library's week view takes only change how that view is drawn.
        /// </summary>
        public void SetWeekMode(params bool[] drawingOptions)
        {
            DisplayMode = DisplayType.Week;
            CurrentWeeksDates.Clear();
            foreach (DateTime day in Enumerable.Range(0, 7).Select(offset => CurrentWeek.Date.AddDays(offset)))
            {
                CurrentWeeksDates.Add(day);
            }
            base.DisplayMode = CalendarMode.Month;
            DisplayDate = CurrentWeek.Date;
        }

        protected override void OnSelectedDatesChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDatesChanged(e);
            if (!_clearing && e.AddedItems.Count > 0)
            {
                SelectedDateChanged?.Invoke(this, new SelectedDateChangedEventArgs((DateTime)e.AddedItems[0]));
            }
        }

        /// <summary>
        /// The WPF calendar keeps the mouse captured after a day is clicked, so the next click outside it
        /// (it often sits in a popup) would be lost: the capture is given back.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            if (Mouse.Captured is CalendarItem)
            {
                Mouse.Capture(null);
            }
        }
    }

    public class SelectedDateChangedEventArgs : EventArgs
    {
        public SelectedDateChangedEventArgs(DateTime newDate)
        {
            NewDate = newDate;
        }

        public DateTime NewDate { get; }
    }

    /// <summary>A range of days, first and last included (used for blackout dates).</summary>
    public class DateRangeHelper
    {
        public DateRangeHelper(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; }

        public DateTime End { get; }
    }

    /// <summary>Blackout ranges of a calendar: each range added is blacked out in the calendar shown.</summary>
    public class DateRangeCollection : Collection<DateRangeHelper>
    {
        private readonly CalendarBlackoutDatesCollection _shown;

        internal DateRangeCollection(CalendarBlackoutDatesCollection shown)
        {
            _shown = shown;
        }

        protected override void InsertItem(int index, DateRangeHelper item)
        {
            _shown.Add(new CalendarDateRange(item.Start, item.End));
            base.InsertItem(index, item);
        }
    }
}
