/*
 * Code-behind of a WPF user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace NORVITRO.Views
{
    public partial class LoaderView : UserControl
    {
        public LoaderView()
        {
            InitializeComponent();
        }
    }
}
