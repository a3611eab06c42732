/*
 * A toast notification control whose dependency properties push their values into named elements
 * of its XAML: header and error text into text blocks, a numeric width string into the message
 * grid and a flag into the nose grid's visibility. Each property's changed callback casts the
 * sender, drops null or empty values and calls a small instance setter, so the text shown only
 * changes to non-empty strings. When OkPopupAnimation_OnCompleted runs, it clears the
 * notification-open flag on the view model in DataContext and closes the element stored in Popup,
 * logging any exception instead of rethrowing it.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DorriVo.Common;
using DorriVo.Constant;
using NORVITRO.Core;

#endregion

namespace NORVITRO.Views.Shared
{
    /// <summary>
    ///     Interaction logic for DiscoverabilityHostToastNotification.xaml
    /// </summary>
    public partial class DiscoverabilityHostToastNotification : UserControl
    {
        /// <summary>
        /// Identity handed to the logger when OkPopupAnimation_OnCompleted catches an exception.
        /// </summary>
        private static IEntityIdentification entityIdentification = new EntityIdentification
        { EntityName = nameof(DiscoverabilityHostToastNotification) };
        
        /// <summary>
        /// No default is given, so the value starts as null; the callback runs on each later change
        /// and ignores null or empty values.
        /// </summary>
        public static readonly DependencyProperty ErrorMessageProperty =
            DependencyProperty.Register(
                $"{nameof(ErrorMessage)}",
                typeof(string),
                typeof(DiscoverabilityHostToastNotification),
                new PropertyMetadata(ErrorMessagePropertyChangedCallback)
            );

        public static readonly DependencyProperty HeaderMessageProperty =
            DependencyProperty.Register(
                $"{nameof(HeaderMessage)}",
                typeof(string),
                typeof(DiscoverabilityHostToastNotification),
                new PropertyMetadata(HeaderMessagePropertyChangedCallback)
            );

        /// <summary>
        /// Has no changed callback; the element is only read when OkPopupAnimation_OnCompleted
        /// closes it, and it must be a Popup for that cast to succeed.
        /// </summary>
        public static readonly DependencyProperty PopupProperty =
            DependencyProperty.Register($"{nameof(Popup)}", typeof(UIElement),
                typeof(DiscoverabilityHostToastNotification));

        /// <summary>
        /// Declared as a string rather than a double; SetWidth parses it when the value changes.
        /// </summary>
        public static readonly DependencyProperty GridWidthProperty =
            DependencyProperty.Register(
                $"{nameof(GridWidth)}",
                typeof(string),
                typeof(DiscoverabilityHostToastNotification),
                new PropertyMetadata(GridWidthPropertyChangedCallback)
            );
        
        /// <summary>
        /// Defaults to true, and WPF does not run the changed callback for a default, so noseGrid
        /// keeps the visibility set in XAML until a different value is assigned.
        /// </summary>
        public static readonly DependencyProperty NoseVisibilityProperty =
            DependencyProperty.Register(
                $"{nameof(NoseVisibility)}",
                typeof(bool),
                typeof(DiscoverabilityHostToastNotification),
                new PropertyMetadata(true,NoseVisibilityPropertyChangedCallback)
            );
        

        private static void NoseVisibilityPropertyChangedCallback(DependencyObject sender,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            if (!(sender is DiscoverabilityHostToastNotification notification) || eventArgs.NewValue == null)
                return;
            var isVisible = (bool)eventArgs.NewValue;
            notification?.ToggleNoseGridVisibility(isVisible);
        }

        internal void ToggleNoseGridVisibility(bool value)
        {
            // Collapsed rather than Hidden, so a hidden nose takes up no layout space.
            noseGrid.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        public DiscoverabilityHostToastNotification()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bindings and XAML set the value through SetValue directly and bypass this setter, so
        /// display updates belong in the changed callback, not here.
        /// </summary>
        public string ErrorMessage
        {
            get => (string)GetValue(ErrorMessageProperty);
            set => SetValue(ErrorMessageProperty, value);
        }

        public string GridWidth
        {
            get => (string)GetValue(GridWidthProperty);
            set => SetValue(GridWidthProperty, value);
        }

        public string HeaderMessage
        {
            get => (string)GetValue(HeaderMessageProperty);
            set => SetValue(HeaderMessageProperty, value);
        }

        public bool NoseVisibility
        {
            get => (bool)GetValue(NoseVisibilityProperty);
            set => SetValue(NoseVisibilityProperty, value);
        }

        public UIElement Popup
        {
            get => (UIElement)GetValue(PopupProperty);
            set => SetValue(PopupProperty, value);
        }

        private static void GridWidthPropertyChangedCallback(DependencyObject sender,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            if (!(sender is DiscoverabilityHostToastNotification notification) || eventArgs.NewValue == null)
                return;
            var colorCode = (string)eventArgs.NewValue;
            // Empty strings are skipped, so clearing GridWidth leaves the last width in place.
            if (!string.IsNullOrEmpty(colorCode)) notification.SetWidth(colorCode);
        }

        private static void ErrorMessagePropertyChangedCallback(DependencyObject sender,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            if (!(sender is DiscoverabilityHostToastNotification notification) || eventArgs.NewValue == null)
                return;
            var title = (string)eventArgs.NewValue;
            // Setting ErrorMessage to null or an empty string leaves the previous text shown:
            // after "Failed" and then "", txtErrorMsg still reads "Failed".
            if (!string.IsNullOrEmpty(title)) notification.SetMessage(title);
        }

        private static void HeaderMessagePropertyChangedCallback(DependencyObject sender,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            if (!(sender is DiscoverabilityHostToastNotification notification) || eventArgs.NewValue == null)
                return;
            var header = (string)eventArgs.NewValue;
            if (!string.IsNullOrEmpty(header)) notification.SetHeaderMessage(header);
        }

        private void SetHeaderMessage(string header)
        {
            txtHeaderMsg.Text = header;
        }

        /// <summary>
        /// Writes the text block directly without touching ErrorMessage, so after a direct call the
        /// property and the displayed text can differ.
        /// </summary>
        internal void SetMessage(string title)
        {
            txtErrorMsg.Text = title;
        }

        private void SetWidth(string width)
        {
            MessageGrid.Width = Convert.ToDouble(width);
        }

        private void OkPopupAnimation_OnCompleted(object sender, EventArgs e)
        {
            try
            {
                // Only one view model's flag is cleared; a DataContext of any other type is left
                // unchanged.
                if (DataContext is BaseViewModel bVm)
                    bVm.IsNotificationOpen = false;
                else if (DataContext is RootViewModel rVm) rVm.IsNotificationOpen = false;

                // The stored UIElement is cast to Popup; any other element type throws here and is
                // caught and logged below.
                if (Popup != null) ((Popup)Popup).IsOpen = false;
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(entityIdentification, GAConstants.GA_Home, nameof(OkPopupAnimation_OnCompleted),
                    exception, null, "OkPopupAnimation_OnCompleted");
            }
        }
    }
}
