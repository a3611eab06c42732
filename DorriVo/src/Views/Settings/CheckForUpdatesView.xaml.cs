namespace NORVITRO.Views.Settings
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using NORVITRO.Core;
    using NORVITRO.ViewModels.DashBoard;
    using Newtonsoft.Json;

    /// <summary>
    /// Interaction logic for CheckForUpdatesView.xaml.
    /// </summary>
    public partial class CheckForUpdatesView : UserControl, IView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckForUpdatesView" /> class.
        /// </summary>
        public CheckForUpdatesView()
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

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The cast throws if DataContext is not a CheckForUpdatesViewModel.
            var viewModel = (CheckForUpdatesViewModel)this.DataContext;
            // A forced update starts as soon as the view loads, with no user action. Loaded can
            // fire again when the view is re-attached, which starts it again.
            if (viewModel.ForceUpdate)
            {
                viewModel.UpdateNowMethod();
            }
        }

        private void YourMediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Seeking back to the start when the clip ends makes it loop.
            yourMediaElement.Position = TimeSpan.FromMilliseconds(1);
        }
    }
}
