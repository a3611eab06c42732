/*
 * Code-behind for a user control that implements IView; the constructor only loads its XAML
 * content.
 */
using System.Windows.Controls;
using NORVITRO.Core;

namespace NORVITRO.Views.Webinar
{
    /// <summary>
    /// Interaction logic for ChangeThemeView.xaml
    /// </summary>
    public partial class ChangeThemeView : UserControl, IView
    {
        public ChangeThemeView()
        {
            InitializeComponent();
        }
    }
}
