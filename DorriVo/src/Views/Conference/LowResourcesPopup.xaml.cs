using System.Windows.Controls;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for LowResourcesPopup.xaml
    /// </summary>
    public partial class LowResourcesPopup : UserControl
    {
        /// <summary>
        /// Only loads the XAML; this file adds no behaviour.
        /// </summary>
        public LowResourcesPopup()
        {
            InitializeComponent();
        }
    }
}
