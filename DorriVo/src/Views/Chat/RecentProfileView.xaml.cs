/*
 * Code-behind that loads its XAML and restarts the toast notification timer whenever the
 * notification popup opens.
 */
using NORVITRO.Core;
using GalaSoft.MvvmLight.Ioc;
using NORVITRO.ViewModels.Chat;
using System;
using System.Windows.Controls;
using Dialog = System.Windows.Controls;

namespace NORVITRO.Views.Chat
{
    /// <summary>
    /// Interaction logic for RecentProfileView.xaml
    /// </summary>
    public partial class RecentProfileView: UserControl, IView
    {
        /// <summary>
        /// Re-read from DataContext on every access; it is null when the DataContext is of another
        /// type.
        /// </summary>
        private RecentProfileViewModel _viewModel => DataContext as RecentProfileViewModel;

        public RecentProfileView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each popup opening calls RestartTimer on the toast view model.
        /// </summary>
        private void OnNotifyPopupOpened(object sender, EventArgs e)
        {
            _viewModel.ToastNotificationViewModel.RestartTimer();
        }
    }
}
