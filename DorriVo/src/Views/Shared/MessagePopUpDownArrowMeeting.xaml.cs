/*
 * Shows a message bubble with a triangular notch, configured through string dependency properties.
 * Each property-changed callback checks that the sender is this control and that the new value is
 * neither null nor empty. It then hands the string to a setter that edits named XAML elements: the
 * text, the grid width, the notch's horizontal alignment or the notch's position. Clearing a
 * property therefore leaves the previous look in place. When AutoClose is true, loading the
 * message grid starts the OkPopupAnimation storyboard, and when that completes it closes the popup
 * stored in Popup.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

#endregion

namespace NORVITRO.Views.Shared
{
    /// <summary>
    /// Interaction logic for MessagePopUpDownArrowMeeting.xaml
    /// </summary>
    public partial class MessagePopUpDownArrowMeeting : UserControl
    {
        public MessagePopUpDownArrowMeeting()
        {
            InitializeComponent();
        }

        public string ErrorMessageDownArrowMeeting
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }
        /// <summary>
        /// The property is registered under the CLR property's name, ErrorMessageDownArrowMeeting,
        /// which is the name bindings and XAML use, even though the field is called
        /// ErrorMessageProperty.
        /// </summary>
        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register("ErrorMessageDownArrowMeeting", typeof(string), typeof(MessagePopUpDownArrowMeeting), new PropertyMetadata(ErrorMessagePropertyChangedCallback));

        public string PopNotchAlignment
        {
            get { return (string)GetValue(PopNotchAlignmentProperty); }
            set { SetValue(PopNotchAlignmentProperty, value); }
        }
        public static readonly DependencyProperty PopNotchAlignmentProperty = DependencyProperty.Register("PopNotchAlignment", typeof(string), typeof(MessagePopUpDownArrowMeeting), new PropertyMetadata(PopNotchAlignmentPropertyChangedCallback));


        public string PopNotchPosition
        {
            get { return (string)GetValue(PopNotchPositionProperty); }
            set { SetValue(PopNotchPositionProperty, value); }
        }
        public static readonly DependencyProperty PopNotchPositionProperty = DependencyProperty.Register("PopNotchPosition", typeof(string), typeof(MessagePopUpDownArrowMeeting), new PropertyMetadata(PopNotchPositionPropertyChangedCallback));


        /// <summary>
        /// Typed as UIElement, but the animation completion handler casts it to Primitives.Popup.
        /// It must therefore hold a Popup, or be null, for auto-close to work.
        /// </summary>
        public UIElement Popup
        {
            get { return (UIElement)GetValue(PopupProperty); }
            set { SetValue(PopupProperty, value); }
        }
        public static readonly DependencyProperty PopupProperty = DependencyProperty.Register("Popup", typeof(UIElement), typeof(MessagePopUpDownArrowMeeting));


        public string GridWidthDownArrowMeeting
        {
            get { return (string)GetValue(GridWidthProperty); }
            set { SetValue(GridWidthProperty, value); }
        }
        public static readonly DependencyProperty GridWidthProperty = DependencyProperty.Register("GridWidthDownArrowMeeting", typeof(string), typeof(MessagePopUpDownArrowMeeting), new PropertyMetadata(GridWidthPropertyChangedCallback));

        /// <summary>
        /// Registered without metadata, so it defaults to false. It is read only when the message
        /// grid loads, so changing it has no effect until the next load.
        /// </summary>
        public bool AutoClose
        {
            get { return (bool)GetValue(AutoCloseProperty); }
            set { SetValue(AutoCloseProperty, value); }
        }
        public static readonly DependencyProperty AutoCloseProperty = DependencyProperty.Register("AutoClose", typeof(bool), typeof(MessagePopUpDownArrowMeeting));

        private static void GridWidthPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            MessagePopUpDownArrowMeeting messagePopUpDownArrowMeeting = sender as MessagePopUpDownArrowMeeting;
            if (messagePopUpDownArrowMeeting == null || eventArgs.NewValue == null)
            {
                return;
            }

            // Null and empty strings return early, so the old width stays.
            string gridWidthDownArrowMeeting = (string)eventArgs.NewValue;
            if (!string.IsNullOrEmpty(gridWidthDownArrowMeeting))
            {
                messagePopUpDownArrowMeeting.SetWidth(gridWidthDownArrowMeeting);
            }
        }

        private static void ErrorMessagePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            MessagePopUpDownArrowMeeting messagePopUpDownArrowMeeting = sender as MessagePopUpDownArrowMeeting;
            if (messagePopUpDownArrowMeeting == null || eventArgs.NewValue == null)
            {
                return;
            }

            string errorMessage = (string)eventArgs.NewValue;
            if (!string.IsNullOrEmpty(errorMessage))
            {
                messagePopUpDownArrowMeeting.SetMessage(errorMessage);
            }
        }

        private static void PopNotchAlignmentPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            MessagePopUpDownArrowMeeting messagePopUpDownArrowMeeting = sender as MessagePopUpDownArrowMeeting;
            if (messagePopUpDownArrowMeeting == null || eventArgs.NewValue == null)
            {
                return;
            }

            string notchAlignment = (string)eventArgs.NewValue;
            if (!string.IsNullOrEmpty(notchAlignment))
            {
                messagePopUpDownArrowMeeting.SetNotch(notchAlignment);
            }
        }

        private static void PopNotchPositionPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            MessagePopUpDownArrowMeeting messagePopUpDownArrowMeeting = sender as MessagePopUpDownArrowMeeting;
            if (messagePopUpDownArrowMeeting == null || eventArgs.NewValue == null)
            {
                return;
            }

            string notchPosition = (string)eventArgs.NewValue;
            if (!string.IsNullOrEmpty(notchPosition))
            {
                messagePopUpDownArrowMeeting.SetPosition(notchPosition);
            }
        }

        /// <summary>
        /// Internal, so other code in the assembly can set the text directly; doing so does not
        /// update ErrorMessageDownArrowMeeting.
        /// </summary>
        internal void SetMessage(string title)
        {
            txtErrorMsg.Text = title;
        }

        private void SetWidth(string width)
        {
            MessageGrid.Width = Convert.ToDouble(width);
        }

        private void SetNotch(string alignment)
        {
            // Only the exact, case-sensitive string "Center" centres the notch. Any other value,
            // such as "Left" or "Right", aligns it left with a 28-unit left margin. The Center
            // branch does not reset that margin, so switching from left to center keeps the
            // 28-unit inset.
            NotchGrid.HorizontalAlignment = alignment == "Center" ? HorizontalAlignment.Center : HorizontalAlignment.Left;
            if (NotchGrid.HorizontalAlignment == HorizontalAlignment.Left)
            {
                NotchGrid.Margin = new Thickness(28, 0, 0, 0);
            }
        }

        private void SetPosition(string alignment)
        {
            // As with alignment, only the exact string "Center" selects the side notch; any other
            // value puts it at the bottom.
            NotchGrid.VerticalAlignment = alignment == "Center" ? VerticalAlignment.Center : VerticalAlignment.Bottom;
            if (NotchGrid.VerticalAlignment == VerticalAlignment.Center)
            {
                // Side notch: the notch border and the text border shift 20 units right to make
                // room. The points (0,0), (-2,1) and (0,2) form a triangle whose tip is at the
                // left at mid-height, so it points left from the bubble.
                NotchBorder.Margin = new Thickness(20, 0, 0, 9);
                txtborder.Margin = new Thickness(20, 0, 0, 0);
                NotchGrid.Margin = new Thickness(10, 0, 0, 0);
                Polygon.Points = new PointCollection(new[] { new Point(0, 0), new Point(-2, 1), new Point(0, 2) });
                Polygon.Width = 15;
                Polygon.Margin = new Thickness(0, -5, 0, 0);
                return;
            }

            // Bottom notch: the points (1,2), (0,0) and (2,0) have a flat top edge and the tip at
            // the bottom centre, so the arrow points down. This branch does not reset the
            // txtborder or NotchGrid margins that the side branch sets.
            NotchBorder.Margin = new Thickness(0, 0, 0, 9);
            Polygon.Points = new PointCollection(new[] { new Point(1, 2), new Point(0, 0), new Point(2, 0) });
            Polygon.Width = 25;
            Polygon.Margin = new Thickness(0, -1, 0, 0);
        }

        private void OkPopupAnimation_OnCompleted(object sender, EventArgs e)
        {
            // The popup is only hidden by setting IsOpen to false, so it can be opened again. When
            // Popup is unset, the animation ends without closing anything.
            if (Popup != null)
            {
                (Popup as System.Windows.Controls.Primitives.Popup).IsOpen = false;
            }
        }

        /// <summary>
        /// Loaded can fire again whenever the grid re-enters the visual tree, and each time, if
        /// AutoClose is true, the storyboard starts over. A missing OkPopupAnimation resource is
        /// skipped by the null-conditional call.
        /// </summary>
        private void MessageGrid_Loaded(object sender, RoutedEventArgs e)
        {
            if (AutoClose)
            {
                Storyboard okPopupAnimation = this.Resources["OkPopupAnimation"] as Storyboard;
                okPopupAnimation?.Begin();
            }
        }
    }
}
