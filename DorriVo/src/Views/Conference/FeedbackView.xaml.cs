/*
 * Code-behind for a star-rating feedback view whose rating toggles share one click handler. The
 * clicked toggle's string Tag is its star number. That number is sent to the view model, sets the
 * panel height and star colour, and checks every sibling toggle up to that position while
 * unchecking the rest.
 */
using NORVITRO.ViewModels.Conference;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for FeedbackView.xaml
    /// </summary>
    public partial class FeedbackView : ViewModels.UIBaseControl
    {
        public FeedbackView()
        {
            InitializeComponent();
        }

        private void RatingButtonClickEventHandler(object sender, RoutedEventArgs e)
        {
            ToggleButton tbttn = sender as ToggleButton;
            StackPanel parentPanel = (tbttn.Parent as StackPanel);
            // Int32.Parse throws unless the Tag is a numeric string, so each rating toggle needs a
            // Tag such as "3".
            int tagValue = Int32.Parse((string)tbttn.Tag);

            //grab all sibling button elements
            UIElementCollection siblingButtons = parentPanel.Children;
            FeedbackViewModel feedbackViewModel = (FeedbackViewModel)this.DataContext;
            //tag value is clicked value.
            feedbackViewModel.SetRating(tagValue);
            // A rating of 5 or more gets the shorter 240 height, and 4 or below gets 430.
            feedbackViewModel.FeedBackHeight = tagValue > 4 ? 240 : 430;
            // 1st (tagValue) elements clicked
            for (int i = 0; i < tagValue; i++)
            {
                tbttn = siblingButtons[i] as ToggleButton;
                if (tbttn != null)
                {
                    tbttn.IsChecked = true;
                }
                feedbackViewModel.FeedbackStarColor = tagValue > 3 ? "Yellow" : "Red";
            }

            //disable rest
            for (int i = tagValue; i < siblingButtons.Count; i++)
            {
                tbttn = siblingButtons[i] as ToggleButton;
                if (tbttn != null)
                {
                    tbttn.IsChecked = false;
                }
                feedbackViewModel.FeedbackStarColor = tagValue > 3 ? "Yellow" : "Red";
            }
        }

    }
}
