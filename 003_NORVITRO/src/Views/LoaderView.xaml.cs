using System.Windows.Controls;

namespace NORVITRO.Views.Conference
{
    public partial class LoaderView : UserControl
    {
        public LoaderView()
        {
            InitializeComponent();
        }
    }
}
