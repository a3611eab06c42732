/*
 * General toast control. Bindable properties push a message string and a width into named XAML
 * elements through change callbacks, and a bool shows or hides the nose grid. Null and empty
 * strings are ignored, so clearing ErrorMessage or GridWidth leaves the previous text or width on
 * screen. After the popup animation completes, the handler clears the notification flag on the
 * DataContext's view model and closes the bound popup, logging rather than throwing any exception.
 */
using DorriVo.Common;
using DorriVo.Constant;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORVITRO.Views.Shared
{
    /// <summary>
    /// Interaction logic for ToastNotifcation.xaml
    /// </summary>
    public partial class ToastNotifcation : UserControl
    {
        /// <summary>
        /// Shared by all instances; identifies this control in the log entries written by the
        /// completion handler.
        /// </summary>
        private static IEntityIdentification entityIdentification = new EntityIdentification() { EntityName = "ToastNotifcation" };

        #region Properties

        /// <summary>
        /// The metadata gives no default, so the value starts as null and the callback runs on the
        /// first non-null assignment and on each later change.
        /// </summary>
        public static readonly DependencyProperty ErrorMessageProperty =
           DependencyProperty.Register("ErrorMessage", typeof(string),
             typeof(ToastNotifcation),
             new PropertyMetadata(ErrorMessagePropertyChangedCallback));

        public static readonly DependencyProperty PopupProperty =
          DependencyProperty.Register("Popup", typeof(UIElement),
            typeof(ToastNotifcation));

        public static readonly DependencyProperty GridWidthProperty =
            DependencyProperty.Register("GridWidth", typeof(string),
              typeof(ToastNotifcation), new PropertyMetadata(GridWidthPropertyChangedCallback));

        /// <summary>
        /// Defaults to true; setting it to false collapses noseGrid through the callback below, and
        /// setting it to true again shows the grid.
        /// </summary>
        public static readonly DependencyProperty NoseVisibilityProperty =
            DependencyProperty.Register("NoseVisibility", typeof(bool),
              typeof(ToastNotifcation), new PropertyMetadata(true, NoseVisibilityPropertyChangedCallback));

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
            var control = sender as ToastNotifcation;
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
            var hub = sender as ToastNotifcation;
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

        private static void NoseVisibilityPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var control = sender as ToastNotifcation;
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

        public ToastNotifcation()
        {
            InitializeComponent();
        }

        internal void SetMessage(string title)
        {
            this.txtErrorMsg.Text = title;
        }

        private void SetWidth(string width)
        {
            // Parses with the current culture; text such as "300" gives a width of 300, while
            // non-numeric text throws FormatException.
            MessageGrid.Width = Convert.ToDouble(width);
        }

        private void OkPopupAnimation_OnCompleted(object sender, EventArgs e)
        {
            try
            {
                // Tested in order: a BaseViewModel wins, RootViewModel is tried only otherwise,
                // and any other DataContext leaves no flag cleared.
                if (DataContext is Core.BaseViewModel baseVM)
                {
                    baseVM.IsNotificationOpen = false;
                }
                else if (DataContext is Core.RootViewModel rootVM)
                {
                    rootVM.IsNotificationOpen = false;
                }
                // The popup is closed even when no view model flag was cleared; the cast requires
                // a Primitives.Popup.
                if (Popup != null)
                {
                    ((System.Windows.Controls.Primitives.Popup)Popup).IsOpen = false;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failed cast, is logged and swallowed here.
                Logger.Instance.Error(entityIdentification, GAConstants.GA_Home, "OkPopupAnimation_OnCompleted", ex, null, "OkPopupAnimation_OnCompleted");
            }
        }

    }
}
