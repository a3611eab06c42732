/*
 * Code-behind for the in-call chat panel. It resolves InCallChatViewModel from SimpleIoc as its
 * DataContext and forwards scroll changes of the message viewer to that view model. It closes the
 * participant drop-down when a selection is made or when the hosting window is deactivated. It
 * also listens on the default Messenger for RefreshContextMenu messages and, for the in-call file
 * menu, forces focus back to the conference window. Deactivation is only tracked after
 * OnChatLoaded has run, because that is where the window subscription is made.
 */
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Entities.Messages;
using NORVITRO.ViewModels;
using NORVITRO.ViewModels.Chat;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NORVITRO.Views.Chat
{
    /// <summary>
    /// Interaction logic for InCallChatMessageView.xaml
    /// </summary>
    public partial class InCallChatMessageView : UIBaseControl
    {
        public InCallChatMessageView()
        {
            InitializeComponent();
            DataContext = SimpleIoc.Default.GetInstance<InCallChatViewModel>();
            // The view stays registered as a recipient with the default Messenger.
            // ContextMenuRefresh acts on only one message type.
            Messenger.Default.Register<RefreshContextMenu>(this, ContextMenuRefresh);
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scv = (ScrollViewer)sender;
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        /// <summary>
        /// The ListBox's own scroll viewer raises ScrollChanged too, so only this viewer's changes
        /// go to the view model, which pages older history and keeps this viewer for new messages.
        /// </summary>
        private void OnMessageScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.OriginalSource == sender)
            {
                (DataContext as InCallChatViewModel)?.MessageScrollCommand.Execute(e);
            }
        }

        private void OnToPanelSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChatBaseViewModel _viewModel = DataContext as ChatBaseViewModel;
            // Casts to the base type so the handler works with any chat view model, and expects
            // the DataContext to be a ChatBaseViewModel.
            _viewModel.IsParticipantDropDownOpen = false;
        }

        void ContextMenuRefresh(RefreshContextMenu refreshContextMenu)
        {
            // Messages of other types, such as the out-of-call file menu type, fall through
            // without effect.
            if (refreshContextMenu.Type == "InCallFileMoreInfo")//Type from where updated from view model
            {
                // Focus moves to the conference window only while IsOpenContext is true.
                if (IsOpenContext)
                {
                    DorriVo.Common.BaseGlobalVariables.Instance.ConferenceWindow.Focus();//foreful focus
                }
            }
        }
        private void OnChatLoaded(object sender, RoutedEventArgs e)
        {
            // Finds the hosting window through the popup element. If the view is not yet inside a
            // window, no deactivation handler is attached.
            Window parentWindow = Window.GetWindow(ParticipantDropDownPopup);
            if (parentWindow == null)
                return;
            parentWindow.Deactivated += DeactivatedEvents;
        }
        private void DeactivatedEvents(object sender, EventArgs e)
        {
            // Closes the drop-down when the hosting window is deactivated, so the popup does not
            // stay open over other windows. Like the selection handler, it expects a
            // ChatBaseViewModel.
            ChatBaseViewModel _viewModel = DataContext as ChatBaseViewModel;
            if (_viewModel.IsParticipantDropDownOpen)
            {
                _viewModel.IsParticipantDropDownOpen = false;
            }
        }
    }
}
