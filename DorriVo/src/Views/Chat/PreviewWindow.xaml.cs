/*
 * Code-behind for a preview control that only loads its XAML. No DataContext is set and no
 * messages are registered here, so the element hosting it must supply its view model.
 */
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Entities;
using DorriVo.Entities.Messages;
using NORVITRO.Core;
using NORVITRO.ViewModels.Chat;
using Microsoft.Web.WebView2.Wpf;
using System.Web;
using System.Windows;
using System.Windows.Controls;

namespace NORVITRO.Views.Chat
{
    /// <summary>
    /// Interaction logic for PreviewWindow.xaml
    /// </summary>
    public partial class PreviewWindow : UserControl, IView
    {
        public PreviewWindow()
        {
            InitializeComponent();           
        }

    }
}
