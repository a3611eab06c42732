/*
 * Code-behind for a conference info popup control that builds its XAML content and then takes its
 * view model from the default SimpleIoc container.
 */
using GalaSoft.MvvmLight.Ioc;
using NORVITRO.Core;
using NORVITRO.ViewModels.Conference;
using System.Windows.Controls;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for InfoPopupView.xaml
    /// </summary>
    public partial class InfoPopupView : UserControl, IView
    {
        public InfoPopupView()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            DataContext = SimpleIoc.Default.GetInstance<InfoPopUpViewModel>();
        }
    }
}
