/*
 * Code-behind for a WPF window that only loads its XAML and holds a WindowID that only code in
 * this assembly can set.
 */
using System.Windows;

namespace NORVITRO.Views.Conference
{
    public partial class PIPBottomBarControls : Window
    {
        public PIPBottomBarControls()
        {
            InitializeComponent();
        }

        public ulong WindowID { get; internal set; }
    }
}
