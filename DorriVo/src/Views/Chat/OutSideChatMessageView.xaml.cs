/*
 * Code-behind for a chat message view that takes its view model from the SimpleIoc container and
 * collapses the text formatter each time the view loads. On load it also hooks the window that is
 * active at that moment, so the download popup closes whenever that window loses focus. Wheel
 * scrolling is handled here by hand, and opening the notification popup restarts the toast timer.
 */
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace NORVITRO.Views.Chat
{
    /// <summary>
    /// Interaction logic for OutSideChatMessageView.xaml
    /// </summary>
    public partial class OutSideChatMessageView : ViewModels.UIBaseControl, Core.IView
    {
        public OutSideChatMessageView()
        {
            InitializeComponent();
            DataContext = SimpleIoc.Default.GetInstance<ViewModels.Chat.OutSideChatViewModel>();
            Loaded += OutSideChatMessageViewLoaded;

        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scv = (ScrollViewer)sender;
            // Subtracting the delta moves content down for a negative wheel delta; for example,
            // offset 200 with delta -120 becomes 320.
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            // Marking the event handled stops the default scroll, and any parent handlers, from
            // scrolling the same turn again.
            e.Handled = true;
        }
       private void OutSideChatMessageViewLoaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is ViewModels.Chat.OutSideChatViewModel  _viewModel)
            {
                _viewModel.DorriVoTextFormatterViewModel.IsExpanded = false;
            }
            // SingleOrDefault throws if more than one window reports IsActive, and if none is
            // active the popup is never hooked to close.
            Window current = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            if (current != null)
                current.Deactivated += DeactivatedEvent;


        }
        void DeactivatedEvent(object innerSender, EventArgs innerArgs)
        {
            DownloadPopup.IsOpen = false;
        }

        private void OnNotifyPopupOpened(object sender, EventArgs e)
        {
            (DataContext as ViewModels.Chat.OutSideChatViewModel)?.ToastNotificationViewModel.RestartTimer();
        }
    }

}
