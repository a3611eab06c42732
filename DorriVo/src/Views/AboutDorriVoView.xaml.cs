/*
 * Code-behind for a user control implementing IView; its constructor only builds the component
 * tree defined in XAML.
 */
using System.Windows.Controls;
using NORVITRO.Core;

namespace NORVITRO.Views
{
    /// <summary>
    /// Interaction logic for AboutDorriVoView.xaml
    /// </summary>
    public partial class AboutDorriVoView : UserControl, IView
    {
        public AboutDorriVoView()
        {
            InitializeComponent();
        }

    }
}
