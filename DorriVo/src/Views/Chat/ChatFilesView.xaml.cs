/*
 * Code-behind for a UIBaseControl whose constructor only loads its XAML. No DataContext is set
 * here, so its bindings rely on a DataContext inherited from the host or assigned from outside.
 */
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Entities.Messages;
using NORVITRO.ViewModels;
using NORVITRO.ViewModels.Chat;
using System.Windows;
using System.Windows.Controls;

namespace NORVITRO.Views.Chat
{
    /// <summary>
    /// Interaction logic for ChatFilesView.xaml
    /// </summary>
    public partial class ChatFilesView : UIBaseControl
    {
        public ChatFilesView()
        {
            InitializeComponent();
        }
    }
}
