using System.Windows.Controls;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for MaxTilesPerPageInput.xaml
    /// </summary>
    public partial class MaxTilesPerPageInput: UserControl
    {
        /// <summary>
        /// Only loads the XAML; the buttons get no handlers here.
        /// </summary>
        public MaxTilesPerPageInput() {
            InitializeComponent();
        }
    }
}
