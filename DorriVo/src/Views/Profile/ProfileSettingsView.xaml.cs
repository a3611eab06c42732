namespace NORVITRO.Views.Profile
{
    using System.Windows.Controls;
    using NORVITRO.Core;

    /// <summary>
    /// Interaction logic for ProfileSettingsView.xaml.
    /// </summary>
    public partial class ProfileSettingsView : UserControl, IView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileSettingsView" /> class.
        /// </summary>
        public ProfileSettingsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the data context of the view.
        /// </summary>
        object IView.DataContext
        {
            // Forwards to the WPF DataContext, so whatever is set through IView reaches the
            // bindings.
            get => this.DataContext;
            set => this.DataContext = value;
        }
    }
}
