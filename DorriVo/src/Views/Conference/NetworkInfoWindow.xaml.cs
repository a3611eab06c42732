/*
 * Code-behind for a WPF window that only loads its XAML and holds a WindowID settable within this
 * assembly.
 */
using System.Windows;

namespace NORVITRO.Views.Conference
{
    public partial class NetworkInfoWindow : Window
    {
        public NetworkInfoWindow()
        {
            InitializeComponent();
        }

        public ulong WindowID { get; internal set; }
    }
}
