/*
 * Code-behind that only loads the control's XAML; the control derives from UIBaseControl and
 * carries the IView marker.
 */
using System.Windows.Controls;
using NORVITRO.Core;
using NORVITRO.ViewModels;

namespace NORVITRO.Views.Chat
{
    /// <summary>
    /// Interaction logic for AttachmentFileInfoView.xaml
    /// </summary>
    public partial class AttachmentFileInfoView : UIBaseControl, IView
    {
        public AttachmentFileInfoView()
        {
            InitializeComponent();
        }
    }
}
