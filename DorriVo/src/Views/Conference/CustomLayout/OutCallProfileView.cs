/*
 * Code-behind for a profile user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace NORVITRO.Views.Conference.CustomLayout
{
    public partial class OutCallProfileView : UserControl
    {
        public OutCallProfileView()
        {
            this.InitializeComponent();
        }

    }
}
