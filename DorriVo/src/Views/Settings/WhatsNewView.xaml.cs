namespace NORVITRO.Views.Settings
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using NORVITRO.Core;
    using Newtonsoft.Json;

    /// <summary>
    /// Interaction logic for WhatsNewView.xaml.
    /// </summary>
    public partial class WhatsNewView : UserControl, IView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WhatsNewView" /> class.
        /// </summary>
        public WhatsNewView()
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

        private void YourMediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Seeking back to the start when the clip ends makes it loop.
            yourMediaElement.Position = TimeSpan.FromMilliseconds(1);
        }
    }
}
