using System.Windows.Controls;
using NORVITRO.Core;

namespace NORVITRO.Views
{
    public partial class DTMFView : UserControl, IView
    {
        public DTMFView()
        {
            InitializeComponent();
        }
    }
}
