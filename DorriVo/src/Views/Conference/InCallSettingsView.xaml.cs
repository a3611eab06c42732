/*
 * Code-behind for the in-call settings panel; it only loads its markup.
 */
using System.Windows.Controls;

namespace NORVITRO.Views.Conference
{
    public partial class InCallSettingsView : UserControl
    {
        public InCallSettingsView()
        {
            InitializeComponent();
        }
    }
}
