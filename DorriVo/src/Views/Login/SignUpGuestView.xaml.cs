using NORVITRO.Core;
using NORVITRO.ViewModels.Login;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace NORVITRO.Views.Login
{
    public partial class SignUpGuestView : UserControl, IView
    {
        public SignUpGuestView()
        {
            InitializeComponent();
        }

        private async void RatingButtonClickEventHandler(object sender, RoutedEventArgs e)
        {
            //Grab a reference to the toggle button and parent panel
            ToggleButton starToggleButton = sender as ToggleButton;
            StackPanel buttonPanel = starToggleButton.Parent as StackPanel;

            //Figure out what the index of the clicked button is
            int selectedToggleButtonIndex = int.Parse((string)starToggleButton.Tag);

            //Grab a reference to the child elements of the button panel
            UIElementCollection toggleButtonChildren = buttonPanel.Children;
            SignUpGuestViewModel context = (SignUpGuestViewModel)DataContext;

            //When a star is clicked all the other stars to the left and right
            //of the star must be unchecked.  Uncheck all buttons in the panel.
            context.SetRating(selectedToggleButtonIndex);
            // Clear every star first, so that a lower rating after a higher one leaves no extra
            // stars checked.
            for (int i = 0; i < toggleButtonChildren.Count; i++)
            {
                starToggleButton = toggleButtonChildren[i] as ToggleButton;
                if (starToggleButton != null) starToggleButton.IsChecked = false;
            }

            //For each button existing at an index lesser than or equal to the index of the clicked button set it to true.
            for (int i = 0; i < selectedToggleButtonIndex; i++)
            {
                starToggleButton = toggleButtonChildren[i] as ToggleButton;
                if (starToggleButton != null) starToggleButton.IsChecked = true;
                // This is set inside the loop, so a Tag of "0" leaves the color unchanged.
                context.FeedbackStarColor = "Yellow";
            }
            // Rating is disabled before feedback is submitted, so one click submits one rating.
            context.CanToggleButton = false;
            await context.SubmitFeedback();
        }
    }
}
