/*
 * Toast shown during a call. Bindable string properties push header text, message text and a width
 * into named XAML elements through change callbacks, and a bool shows or hides the nose grid. Each
 * callback ignores null, and the string ones also ignore empty values, so setting a property back
 * to empty leaves the previous text or width on screen. When the popup animation completes, the
 * handler clears the notification flag on whichever supported view model is the DataContext and
 * closes the bound popup, logging any exception instead of throwing it.
 */
using DorriVo.Common;
using DorriVo.Constant;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORVITRO.Views.Shared
{
    /// <summary>
    /// Interaction logic for ToastInCallNotification.xaml
    /// </summary>
    public partial class ToastInCallNotification : UserControl
    {
        /// <summary>
        /// Static, so every instance shares it; it tags this control's name onto errors sent to the
        /// logger.
        /// </summary>
        private static IEntityIdentification entityIdentification = new EntityIdentification() { EntityName = "ToastInCallNotification" };

        #region Properties

        public static readonly DependencyProperty ErrorMessageProperty =
           DependencyProperty.Register("ErrorMessage", typeof(string),
             typeof(ToastInCallNotification),
             new PropertyMetadata(ErrorMessagePropertyChangedCallback));

        public static readonly DependencyProperty HeaderMessageProperty =
           DependencyProperty.Register("HeaderMessage", typeof(string),
             typeof(ToastInCallNotification),
             new PropertyMetadata(HeaderMessagePropertyChangedCallback));

        public static readonly DependencyProperty PopupProperty =
          DependencyProperty.Register("Popup", typeof(UIElement),
            typeof(ToastInCallNotification));

        /// <summary>
        /// The width is carried as a string and parsed in SetWidth; a value such as "320" becomes
        /// 320 device-independent pixels.
        /// </summary>
        public static readonly DependencyProperty GridWidthProperty =
            DependencyProperty.Register("GridWidth", typeof(string),
              typeof(ToastInCallNotification), new PropertyMetadata(GridWidthPropertyChangedCallback));

        /// <summary>
        /// Defaults to true, so the callback runs only when a setter or binding changes the value
        /// away from true; until then the nose grid keeps its XAML visibility.
        /// </summary>
        public static readonly DependencyProperty NoseVisibilityProperty =
            DependencyProperty.Register("NoseVisibility", typeof(bool),
              typeof(ToastInCallNotification), new PropertyMetadata(true, NoseVisibilityPropertyChangedCallback));

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        public string GridWidth
        {
            get { return (string)GetValue(GridWidthProperty); }
            set { SetValue(GridWidthProperty, value); }
        }

        public string HeaderMessage
        {
            get { return (string)GetValue(HeaderMessageProperty); }
            set { SetValue(HeaderMessageProperty, value); }
        }

        public bool NoseVisibility
        {
            get { return (bool)GetValue(NoseVisibilityProperty); }
            set { SetValue(NoseVisibilityProperty, value); }
        }

        public UIElement Popup
        {
            get { return (UIElement)GetValue(PopupProperty); }
            set { SetValue(PopupProperty, value); }
        }

        #endregion

        #region PropertyChangedCallbacks

        private static void GridWidthPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var control = sender as ToastInCallNotification;
            // Null means the property was cleared; returning here keeps the last width instead of
            // resetting it.
            if (control == null || eventArgs.NewValue == null)
            {
                return;
            }

            var data = (string)eventArgs.NewValue;
            if (!string.IsNullOrEmpty(data))
            {
                control.SetWidth(data);
            }
        }

        private static void ErrorMessagePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var hub = sender as ToastInCallNotification;
            if (hub == null || eventArgs.NewValue == null)
            {
                return;
            }

            var data = (string)eventArgs.NewValue;
            if (!string.IsNullOrEmpty(data))
            {
                hub.SetMessage(data);
            }
        }

        private static void HeaderMessagePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var hub = sender as ToastInCallNotification;
            if (hub == null || eventArgs.NewValue == null)
            {
                return;
            }

            var data = (string)eventArgs.NewValue;
            if (!string.IsNullOrEmpty(data))
            {
                hub.SetHeaderMessage(data);
            }
        }

        private static void NoseVisibilityPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var control = sender as ToastInCallNotification;
            if (control == null || eventArgs.NewValue == null)
            {
                return;
            }

            var data = (bool)eventArgs.NewValue;
            control?.ToggleNoseGridVisibility(data);
        }

        internal void ToggleNoseGridVisibility(bool value)
        {
            noseGrid.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }


        #endregion

        public ToastInCallNotification()
        {
            InitializeComponent();
        }

        private void SetHeaderMessage(string header)
        {
            this.txtHeaderMsg.Text = header;
        }

        internal void SetMessage(string title)
        {
            this.txtErrorMsg.Text = title;
        }

        private void SetWidth(string width)
        {
            MessageGrid.Width = Convert.ToDouble(width);
        }

        private void OkPopupAnimation_OnCompleted(object sender, EventArgs e)
        {
            try
            {
                // Only one flag is cleared: BaseViewModel is tested first, and a DataContext of
                // any other type skips straight to closing the popup.
                if (DataContext is Core.BaseViewModel baseVM)
                {
                    baseVM.IsNotificationOpen = false;
                }
                else if (DataContext is Core.RootViewModel rootVM)
                {
                    rootVM.IsNotificationOpen = false;
                }
                // The popup is closed even when no flag was cleared; another UIElement type makes
                // the cast throw, and that exception is logged below.
                if (Popup != null)
                {
                    ((System.Windows.Controls.Primitives.Popup)Popup).IsOpen = false;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged under the GA_Home constant rather than rethrown, so a failed
                // close leaves the toast open without stopping the UI.
                Logger.Instance.Error(entityIdentification, GAConstants.GA_Home, "OkPopupAnimation_OnCompleted", ex, null, "OkPopupAnimation_OnCompleted");
            }
        }

    }
}
