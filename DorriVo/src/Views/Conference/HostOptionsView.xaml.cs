/*
 * Code-behind for the host options panel; it only loads its markup.
 */
using System.Windows.Controls;
using NORVITRO.Core;

namespace NORVITRO.Views.Conference
{
    public partial class HostOptionsView : UserControl, IView
    {
        public HostOptionsView()
        {
            InitializeComponent();
        }
    }
}
