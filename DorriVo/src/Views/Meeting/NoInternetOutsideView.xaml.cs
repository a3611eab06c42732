/*
 * Shows a "no internet" message whose size and font size are set from outside. Each string
 * property converts its text to a number with the invariant culture and stores it in a numeric
 * dependency property. WPF then runs that property's changed callback, which copies the number
 * onto bdrNoInternet's Height or Width, or onto the FontSize of the three txtMessage blocks. The
 * callbacks run only when a stored value changes, so the XAML elements keep their own sizes until
 * a different value arrives.
 */
namespace NORVITRO.Views.Meeting
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for NoInternetOutsideView.xaml.
    /// </summary>
    public partial class NoInternetOutsideView : UserControl
    {
        /// <summary>
        /// The control font size property.
        /// </summary>
        public static readonly DependencyProperty ControlFontSizeProperty = DependencyProperty.Register(nameof(ControlFontSize), typeof(int), typeof(NoInternetOutsideView), new PropertyMetadata(ControlFontSizePropertyChangedCallback));

        /// <summary>
        /// The control height property.
        /// </summary>
        public static readonly DependencyProperty ControlHeightProperty = DependencyProperty.Register(nameof(ControlHeight), typeof(double), typeof(NoInternetOutsideView), new PropertyMetadata(ControlHeightPropertyChangedCallback));

        /// <summary>
        /// The control width property.
        /// </summary>
        public static readonly DependencyProperty ControlWidthProperty = DependencyProperty.Register(nameof(ControlWidth), typeof(double), typeof(NoInternetOutsideView), new PropertyMetadata(ControlWidthPropertyChangedCallback));

        /// <summary>
        /// Initializes a new instance of the <see cref="NoInternetOutsideView" /> class.
        /// </summary>
        public NoInternetOutsideView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the control height.
        /// </summary>
        public string ControlHeight
        {
            // Formats the stored double with the invariant culture, so 120.5 comes back as "120.5"
            // whatever the UI culture is.
            get => Convert.ToString(this.GetValue(ControlHeightProperty), CultureInfo.InvariantCulture);
            // Parses with the invariant culture, so "120.5" works everywhere; an empty or
            // non-numeric string throws FormatException.
            set => this.SetValue(ControlHeightProperty, Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets or sets the control width.
        /// </summary>
        public string ControlWidth
        {
            get => Convert.ToString(this.GetValue(ControlWidthProperty), CultureInfo.InvariantCulture);
            set => this.SetValue(ControlWidthProperty, Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets or sets the control font size.
        /// </summary>
        public string ControlFontSize
        {
            get => Convert.ToString(this.GetValue(ControlFontSizeProperty), CultureInfo.InvariantCulture);
            // The store is an int, so a string such as "12.5" throws FormatException instead of
            // being rounded.
            set => this.SetValue(ControlFontSizeProperty, Convert.ToInt32(value, CultureInfo.InvariantCulture));
        }

        private static void ControlWidthPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Skips senders that are not this view, and null values, so the cast below only sees a
            // value for this property.
            if (!(sender is NoInternetOutsideView view) || eventArgs.NewValue == null)
            {
                return;
            }

            // The cast holds because the property is registered as double.
            view.SetControlWidth((double)eventArgs.NewValue);
        }

        private static void ControlFontSizePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (!(sender is NoInternetOutsideView view) || eventArgs.NewValue == null)
            {
                return;
            }

            // The cast holds because the property is registered as int.
            view.SetControlFontSize((int)eventArgs.NewValue);
        }

        private static void ControlHeightPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (!(sender is NoInternetOutsideView view) || eventArgs.NewValue == null)
            {
                return;
            }

            view.SetControlHeight((double)eventArgs.NewValue);
        }

        private void SetControlHeight(double value)
        {
            this.bdrNoInternet.Height = value;
        }

        private void SetControlWidth(double value)
        {
            this.bdrNoInternet.Width = Convert.ToDouble(value);
        }

        /// <summary>
        /// All three message lines always share one font size.
        /// </summary>
        private void SetControlFontSize(int value)
        {
            this.txtMessage1.FontSize = value;
            this.txtMessage2.FontSize = value;
            this.txtMessage3.FontSize = value;
        }
    }
}
