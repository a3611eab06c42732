/*
 * Code-behind for a user control implementing IView that has no logic of its own; the constructor
 * only loads its XAML layout.
 */
using System.Windows.Controls;
using NORVITRO.Core;

namespace NORVITRO.Views
{
    /// <summary>
    /// Interaction logic for DownloadFrameworkView.xaml
    /// </summary>
    public partial class DownloadFrameworkView : UserControl, IView
    {
        public DownloadFrameworkView()
        {
            InitializeComponent();
        }
    }
}
