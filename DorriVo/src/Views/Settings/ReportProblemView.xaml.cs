/*
 * Lets the user pick on a calendar the day a problem occurred. The constructor limits which days
 * can be chosen, and each selection is copied into the view model and shown in a text box.
 */
using TaltalixCalendar;
using NORVITRO.ViewModels;
using System;
using System.Windows.Controls;

namespace NORVITRO.Views.Settings
{
    public partial class ReportProblemView : NORVITRO.ViewModels.UIBaseControl, NORVITRO.Core.IView
    {
        public ReportProblemView()
        {
            this.InitializeComponent();
            this.Cld.Theme = DorriVo.Entities.Enums.CalendarThemes.Red.ToString();
            this.txtSelectedDate.Text = string.Format("{0:dd/MM/yyyy}", DateTime.UtcNow);
            // Together with the next blackout range, this leaves selectable only the days from 30
            // days ago up to, but not including, now.
            this.Cld.BlackoutDates.Add(new DateRangeHelper(new DateTime(1990, 1, 1), DateTime.Now.AddDays(-30.0)));
            this.Cld.BlackoutDates.Add(new DateRangeHelper(DateTime.Now, DateTime.Now.AddYears(10)));
        }

        private void Cld_SelectedDateChanged(object sender, SelectedDateChangedEventArgs e)
        {
            // Assumes the DataContext is a ReportProblemViewModel; a DataContext of any other
            // non-null type makes this cast throw.
            ReportProblemViewModel dataContext = (ReportProblemViewModel)this.DataContext;
            dataContext.ProblemOccurredOn = this.Cld.SelectedDate;
            dataContext.CurrentDate = this.Cld.SelectedDate;
            // In a custom format the slash stands for the current culture's date separator, so the
            // text follows the culture rather than always showing slashes.
            this.txtSelectedDate.Text = String.Format("{0:dd/MM/yyyy}", dataContext.ProblemOccurredOn);
            dataContext.IsCalendarToggleClicked = false;
        }

        object NORVITRO.Core.IView.DataContext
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
    }
}
