#region Namespace
using NORVITRO.Core;
using NORVITRO.ViewModels.Contacts;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;
#endregion
namespace NORVITRO.Views.Contacts
{
    /// <summary>
    /// Interaction logic for AddInteroperabilityVTCView.xaml
    /// </summary>
    public partial class AddInteroperabilityVTCView : UserControl,IView
    {
        #region Variables
        /// <summary>
        /// The Windows Forms timer raises Tick on the UI thread, so the handler can set view-model
        /// state directly.
        /// </summary>
        private Timer _timer = new Timer();
        #endregion

        #region Ctor
        public AddInteroperabilityVTCView()
        {
            this.InitializeComponent();

            // 5000 ms means the notice closes 5 seconds after it opens.
            _timer.Interval = 5000;
            _timer.Tick += OnTimerTick;
        }
        #endregion

        #region Event

        /// <summary>
        /// This event is invoked when InteroperabilityMsg Pop is Opened.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPopupOpened(object sender, EventArgs e)
        {
            // Stopping before starting restarts the countdown, so reopening the notice always
            // gives the full 5 seconds.
            _timer.Stop();
            _timer.Start();
        }
        
        /// <summary>
        /// This event is Invoked to close Interoperability Message popup.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimerTick(object sender, EventArgs e)
        {
            // This direct cast throws if DataContext is not an AddInteroperabilityVtcViewModel.
            AddInteroperabilityVtcViewModel model = (AddInteroperabilityVtcViewModel)DataContext;
            model.IsInteroperabilityMsgPopOpened = false;
            // The timer is stopped so it fires once per opening.
            this._timer.Stop();
        }
        #endregion
    }
}
