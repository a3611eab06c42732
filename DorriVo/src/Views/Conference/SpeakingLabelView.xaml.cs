using System.Windows.Controls;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for SpeakingLabelView.xaml
    /// </summary>
    public partial class SpeakingLabelView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; this file adds no behaviour.
        /// </summary>
        public SpeakingLabelView()
        {
            InitializeComponent();
        }
    }
}
