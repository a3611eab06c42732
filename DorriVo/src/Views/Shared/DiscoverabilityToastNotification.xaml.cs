/*
 * Wraps a toast notification whose header, message text, content width and nose element are set
 * through dependency properties. Each property's change callback pushes the new value into a named
 * child element. The text and width callbacks ignore null and empty values, which leaves whatever
 * the child already shows. When the closing animation completes, the control clears the
 * notification flag on its view model and closes the hosting popup, logging any exception instead
 * of rethrowing it.
 */
using NORVITRO.Core;
using DorriVo.Common;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORVITRO.Views.Shared
{
    public partial class DiscoverabilityToastNotification : UserControl
    {

        /// <summary>
        /// Identity passed to the logger when the animation handler catches an exception.
        /// </summary>
        static IEntityIdentification entityIdentification = new DorriVo.Common.EntityIdentification
        {
            EntityName = "DiscoverabilityToastNotification"
        };

        public static readonly DependencyProperty ErrorMessageProperty =
          DependencyProperty.Register("ErrorMessage", typeof(string), typeof(DiscoverabilityToastNotification),
              new PropertyMetadata(ErrorMessagePropertyChangedCallback));

        public static readonly DependencyProperty HeaderMessageProperty =
         DependencyProperty.Register("HeaderMessage", typeof(string), typeof(DiscoverabilityToastNotification),
             new PropertyMetadata(HeaderMessagePropertyChangedCallback));

        /// <summary>
        /// Holds the element that hosts this toast. It has no callback and is read only when the
        /// closing animation finishes, where it must be a Popup for the close step to succeed.
        /// </summary>
        public static readonly DependencyProperty PopupProperty =
         DependencyProperty.Register("Popup", typeof(UIElement), typeof(DiscoverabilityToastNotification));

        public static readonly DependencyProperty GridWidthProperty =
         DependencyProperty.Register("GridWidth", typeof(string), typeof(DiscoverabilityToastNotification),
             new PropertyMetadata(GridWidthPropertyChangedCallback));

        /// <summary>
        /// Defaults to true. The callback runs only when the value changes, so the default alone
        /// never reaches ToggleNoseGridVisibility and the nose keeps its markup visibility until a
        /// value is set.
        /// </summary>
        public static readonly DependencyProperty NoseVisibilityProperty =
        DependencyProperty.Register("NoseVisibility", typeof(bool), typeof(DiscoverabilityToastNotification),
            new PropertyMetadata(true, NoseVisibilityPropertyChangedCallback));


        private static void NoseVisibilityPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            // The null check on the new value protects the unboxing cast to bool below.
            if (!(sender is DiscoverabilityToastNotification control) || eventArgs.NewValue == null)
                return;

            var isNoseVisible = (bool)eventArgs.NewValue;
            control?.ToggleNoseGridVisibility(isNoseVisible);
        }

        internal void ToggleNoseGridVisibility(bool value)
        {
            noseGrid.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        public DiscoverabilityToastNotification()
        {
            InitializeComponent();
        }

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

        /// <summary>
        /// Only a non-empty string reaches SetWidth, so setting the property to null or "" keeps
        /// the last width that was applied.
        /// </summary>
        private static void GridWidthPropertyChangedCallback
            (DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var control = sender as DiscoverabilityToastNotification;
            if (control == null || eventArgs.NewValue == null) return;
            var newText = (string)eventArgs.NewValue;
            if (!string.IsNullOrEmpty(newText))
            {
                control.SetWidth(newText);
                return;
            }

        }


        /// <summary>
        /// This uses the same filter as the width callback, so a null or empty message leaves
        /// txtErrorMsg showing its previous text.
        /// </summary>
        private static void ErrorMessagePropertyChangedCallback
            (DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var control = sender as DiscoverabilityToastNotification;
            if (control == null || eventArgs.NewValue == null) return;
            var newText = (string)eventArgs.NewValue;
            if (!string.IsNullOrEmpty(newText))
            {
                control.SetMessage(newText);
                return;
            }

        }

        private static void HeaderMessagePropertyChangedCallback
            (DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var control = sender as DiscoverabilityToastNotification;
            if (control == null || eventArgs.NewValue == null) return;
            var newText = (string)eventArgs.NewValue;
            if (!string.IsNullOrEmpty(newText))
            {
                control.SetHeaderMessage(newText);
                return;
            }

        }

        private void SetHeaderMessage(string header)
        {
            txtHeaderMsg.Text = header;
        }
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
                // BaseViewModel is tested first, so a DataContext matching both types takes this
                // branch. Any other DataContext clears no flag, but the popup is still closed.
                if (DataContext is BaseViewModel viewmodel)
                {
                    viewmodel.IsNotificationOpen = false;
                }
                else if (DataContext is RootViewModel rootViewvModel)
                {
                    rootViewvModel.IsNotificationOpen = false;
                }
                // The cast throws InvalidCastException if Popup holds another kind of element. The
                // catch below logs that, so the animation's completion never throws.
                if (Popup != null)
                {
                    ((System.Windows.Controls.Primitives.Popup)Popup).IsOpen = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, DorriVo.Constant.GAConstants.GA_Home, nameof(OkPopupAnimation_OnCompleted), ex);
            }
        }
    }
}
