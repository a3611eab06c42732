/*
 * Code-behind for a preview control whose constructor only loads its XAML. No DataContext is
 * assigned here, so the host must supply the view model.
 */
using NORVITRO.Core;
using NORVITRO.ViewModels.Chat;
using System.Windows.Controls;
using System.Windows;
using System.Web;
using DorriVo.Common;
using GalaSoft.MvvmLight.Ioc;

namespace NORVITRO.Views.Chat
{/// <summary>
/// Interaction logic for DocumentPreviewWindow.xaml
/// </summary>
    public partial class DocumentPreviewWindow : UserControl, IView
    {
        public DocumentPreviewWindow()
        {
            InitializeComponent();
        }
    }
}
