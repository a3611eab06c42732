/*
 * A window that loads its markup and carries a WindowID only this assembly can set.
 */
using System.Windows;

namespace NORVITRO.Views.Conference
{
    public partial class InCallVirtualBackground : Window
    {
        public InCallVirtualBackground()
        {
            InitializeComponent();
        }

        public ulong WindowID { get; internal set; }
    }
}
