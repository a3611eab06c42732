/*
 * Code-behind for a conference preview control that builds its XAML content and, when loaded, has
 * its view model refresh its collection.
 */
using NORVITRO.Core;
using NORVITRO.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for ShareLocalWindowsPreviewView.xaml
    /// </summary>
    public partial class ShareLocalWindowsPreviewView : UIBaseControl, IView
    {
        public ShareLocalWindowsPreviewView()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The DataContext must already be a ShareLocalWindowsViewModel set from outside this
            // class.
            var vm = this.DataContext as ShareLocalWindowsViewModel;
            vm.UpdateCollection();
        }
    }
}
