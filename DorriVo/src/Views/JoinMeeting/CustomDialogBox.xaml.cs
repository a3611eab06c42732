/*
 * Code-behind for a user control implementing IView; its constructor only loads the XAML content.
 */
using System.Windows.Controls;
using NORVITRO.Core;

namespace NORVITRO.Views.JoinMeeting
{
    /// <summary>
    /// CustomDialogBox.xaml 的交互逻辑
    /// </summary>
    public partial class CustomDialogBox : UserControl, IView
    {
        public CustomDialogBox()
        {
            InitializeComponent();
        }
    }
}
