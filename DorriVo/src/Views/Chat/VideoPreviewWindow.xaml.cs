/*
 * Code-behind for a video preview control whose constructor only loads its XAML. Its DataContext
 * is not set here, so it comes from the hosting element or is assigned by the caller.
 */
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Entities;
using DorriVo.Entities.Messages;
using NORVITRO.Core;
using NORVITRO.ViewModels.Chat;
using System.Windows.Controls;
using System.Windows;
using DorriVo.Common;

namespace NORVITRO.Views.Chat
{/// <summary>
/// Interaction logic for VideoPreviewWindow.xaml
/// </summary>
    public partial class VideoPreviewWindow : UserControl, IView
    {
        public VideoPreviewWindow()
        {
            InitializeComponent();
        }
    }
}
