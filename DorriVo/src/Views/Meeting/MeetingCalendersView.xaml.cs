/*
 * Code-behind that only changes visual state: two button click handlers show "copied" feedback for
 * three seconds, then revert or close it, and a mouse-wheel handler scrolls a ScrollViewer by the
 * wheel delta directly. Both click handlers are async void, so the UI stays responsive while they
 * wait, and the code after each await runs back on the UI thread.
 */
namespace NORVITRO.Views.Meeting
{
    using NORVITRO.Core;
    using MahApps.Metro.Controls;
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;


    /// <summary>
    /// To show the calenders in meeting.
    /// </summary>
    /// <seealso cref="NORVITRO.Core.IView" />
    public partial class MeetingCalendersView : UserControl, IView
    {
        #region Constructor

        #region MeetingCalendersView

        /// <summary>
        /// Initializes a new instance of the <see cref="MeetingCalendersView" /> class.
        /// </summary>
        public MeetingCalendersView()
        {
            this.InitializeComponent();
        }
        #endregion MeetingCalendersView

        #endregion Constructor

        #region Event Handler
        #region CopyUrlBtn_Click
        private async void CopyUrlBtn_Click(object sender, RoutedEventArgs e)
        {
            CopyUrlBtn.Content = DorriVo.Common.Properties.Resources.strCopied;
            CopyUrlBtn.Foreground = Brushes.White;
            // The content reverts after three seconds. The white foreground set above is not reset
            // here.
            await Task.Delay(3000);
            CopyUrlBtn.Content = DorriVo.Common.Properties.Resources.InvitionCopy;
        }
        #endregion CopyUrlBtn_Click

        #region CopyLinkBtn_Click
        private async void CopyLinkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each click creates its own tooltip, so clicks within three seconds open separate
            // tooltips that each close on their own timer.
            ToolTip ShowCopiedTooltip = new ToolTip();
            CopyLinkBtn.ToolTip = DorriVo.Common.Properties.Resources.InviteCopied;
            ShowCopiedTooltip.PlacementTarget = CopyLinkBtn;
            if (CopyLinkBtn.ToolTip != null)
            {
                ShowCopiedTooltip.Background = Brushes.Blue;
                ShowCopiedTooltip.Foreground = Brushes.White;
                ShowCopiedTooltip.Content = CopyLinkBtn.ToolTip;
                ShowCopiedTooltip.StaysOpen = false;
                ShowCopiedTooltip.IsOpen = true;
                await Task.Delay(3000);
                ShowCopiedTooltip.IsOpen = false;
            }
        }
        #endregion CopyLinkBtn_Click

        #region OnScrollViewerPreviewMouseWheel
        /// <summary>
        /// Handles the PreviewMouseWheel event of the ScrollViewer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseWheelEventArgs"/> instance containing the event data.</param>
        private void OnScrollViewerPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            ScrollViewer scv = (ScrollViewer)sender;
            // Delta is positive when the wheel turns away from the user. For example, an offset of
            // 300 and a Delta of 120 give 180, which scrolls up.
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            // Marking the event handled stops the default wheel scrolling, so the delta is not
            // applied twice.
            e.Handled = true;
        }
        #endregion
        #endregion Event Handler
    }
}
