namespace NORVITRO.Views.Profile
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using NORVITRO.Core;
    using NORVITRO.ImageCropper;
    using NORVITRO.ViewModels.Profile;

    /// <summary>
    /// Interaction logic for CropProfilePicView.xaml.
    /// </summary>
    public partial class CropProfilePicView : UserControl, IView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CropProfilePicView" /> class.
        /// </summary>
        public CropProfilePicView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the data context of the view.
        /// </summary>
        object IView.DataContext
        {
            get => this.DataContext;
            set => this.DataContext = value;
        }

        private void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Both the press and the release of the left button come here, so the crop adorner
            // receives each full press-and-release.
            var viewModel = (CropProfilePicViewModel)this.DataContext;
            viewModel.CropService.Adorner.RaiseEvent(e);
        }

        private void RootGrid_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (CropProfilePicViewModel)this.DataContext;
            // A fresh crop service bound to SourceImage replaces the old one each time the grid
            // loads.
            viewModel.CropService = new CropService(this.SourceImage);
        }
    }
}
