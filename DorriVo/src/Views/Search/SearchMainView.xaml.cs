namespace NORVITRO.Views.Search
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using NORVITRO.Core;

    /// <summary>
    /// Interaction logic for SearchMainView.xaml.
    /// </summary>
    public partial class SearchMainView : UserControl, IView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchMainView" /> class.
        /// </summary>
        public SearchMainView()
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

        private void ScrollViewer_PreviewMouseWheel1(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            // One wheel notch up (Delta 120) moves the offset back by 120. Handled stops the
            // DataGrid inside from taking the scroll.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The scroll viewers are handed over only when DataContext is a MainViewModel; for any
            // other context they stay unset.
            if (this.DataContext is MainViewModel mainViewModel)
            {
                mainViewModel.GlobalSearchScroll = this.globalSearchScroll;
                mainViewModel.SelectedUsersScroll = this.selectedUsersScroll;
            }
        }
    }
}
