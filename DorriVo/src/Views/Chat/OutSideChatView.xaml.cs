/*
 * Code-behind for the chat view used outside a call. It resolves the shared OutSideChatViewModel
 * from SimpleIoc. When the view model sends a RefreshContextMenu message of the out-of-call file
 * type, it moves focus to the additional-info button.
 */
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Entities.Messages;
using NORVITRO.Core;
using NORVITRO.ViewModels.Chat;
using System.Windows.Controls;
using System.Windows.Input;

namespace NORVITRO.Views.Chat
{
    /// <summary>
    /// Interaction logic for OutSideChatView.xaml
    /// </summary>
    public partial class OutSideChatView : UserControl, IView
    {
        public OutSideChatView()
        {
            InitializeComponent();
            DataContext = SimpleIoc.Default.GetInstance<OutSideChatViewModel>();
            Messenger.Default.Register<RefreshContextMenu>(this, ContextMenuRefresh);
        }

        void ContextMenuRefresh(RefreshContextMenu refreshContextMenu)
        {
            // Other message types, including the in-call one, are ignored here.
            if (refreshContextMenu.Type == "OutSideFileMoreInfo")//Type from where updated from view model
            {
                // Sets both logical focus and keyboard focus, so the button also becomes the
                // target of keyboard input.
                btnGridAdditionalInfo.Focus();//foreful focus
                Keyboard.Focus(btnGridAdditionalInfo);
            }
        }
    }
}
