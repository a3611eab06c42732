/*
 * Code-behind that loads its XAML and takes the OutSideChatViewModel from the SimpleIoc container
 * as its DataContext. It also scrolls its ScrollViewer directly from the mouse wheel.
 */
using GalaSoft.MvvmLight.Ioc;
using NORVITRO.Core;
using NORVITRO.ViewModels.Chat;
using System.Windows.Controls;
using System.Windows.Input;

namespace NORVITRO.Views.Chat
{
    /// <summary>
    /// Interaction logic for ContactRequestView.xaml
    /// </summary>
    public partial class ContactRequestView : UserControl, IView
    {

        public ContactRequestView()
        {
            InitializeComponent();
            // SimpleIoc hands back its default cached instance, so this view shares state with
            // OutSideChatView, which resolves the same type.
            DataContext = SimpleIoc.Default.GetInstance<OutSideChatViewModel>();
        }

        /// <summary>
        /// Uses the same wheel handling as the chat info view: the offset moves opposite to Delta,
        /// and the event is consumed.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scv = (ScrollViewer)sender;
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
