using System.Windows.Controls;
using NORVITRO.Core;

namespace NORVITRO.Views
{
    /// <summary>
    /// Interaction logic for PreLoginView.xaml
    /// </summary>
    public partial class PreLoginView : UserControl, IView
    {
        /// <summary>
        /// Code-behind does nothing beyond loading the XAML layout.
        /// </summary>
        public PreLoginView()
        {
            InitializeComponent();
        }
    }
}
