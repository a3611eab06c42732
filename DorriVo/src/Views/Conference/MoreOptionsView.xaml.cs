/*
 * Code-behind for the more options panel; it only loads its markup.
 */
using System.Windows.Controls;
using NORVITRO.Core;

namespace NORVITRO.Views.Conference
{
    public partial class MoreOptionsView : UserControl, IView
    {
        public MoreOptionsView()
        {
            InitializeComponent();
        }
    }
}
