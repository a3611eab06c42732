/*
 * Code-behind for the delete-channel view that only loads its XAML and marks the control as an
 * IView, with no logic of its own.
 */
#region Namespace
using NORVITRO.Core;
using System.Windows.Controls;
#endregion
namespace NORVITRO.Views.Contacts
{
    /// <summary>
    /// Interaction logic for DeleteChannelView.xaml
    /// </summary>
    public partial class DeleteChannelView : UserControl, IView
    {
        #region Ctor
        public DeleteChannelView()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
