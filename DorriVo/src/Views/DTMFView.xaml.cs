using System.Windows.Controls;
using GalaSoft.MvvmLight.Ioc;
using NORVITRO.Core;
using NORVITRO.ViewModels;

namespace NORVITRO.Views
{
    public partial class DTMFView : UserControl, IView
    {
        /// <summary>
        /// Hosted in the participants panel's dial-pad popup; the keypad binds to the container's
        /// one DtmfViewModel, the receiver of the ResetPin the popup's command sends.
        /// </summary>
        public DTMFView()
        {
            InitializeComponent();
            DataContext = SimpleIoc.Default.GetInstance<DtmfViewModel>();
        }
    }
}
