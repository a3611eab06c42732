/*
 * Notification control whose code-behind only closes the popup it is handed once its popup
 * animation completes. The Popup dependency property holds that popup as a UIElement so it can be
 * bound from XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORVITRO.Views.Shared
{
    /// <summary>
    /// Interaction logic for ShareOverrideNotification.xaml
    /// </summary>
    public partial class ShareOverrideNotification : UserControl
    {
        #region Properties

        public static readonly DependencyProperty PopupProperty =
           DependencyProperty.Register("Popup", typeof(UIElement),
             typeof(ShareOverrideNotification));

        public UIElement Popup
        {
            get { return (UIElement)GetValue(PopupProperty); }
            set { SetValue(PopupProperty, value); }
        }

        #endregion

        public ShareOverrideNotification()
        {
            InitializeComponent();
        }

        private void OkPopupAnimation_OnCompleted(object sender, EventArgs e)
        {
            // Popup must really be a Primitives.Popup; any other UIElement makes the cast below
            // throw, and nothing here catches it.
            if (Popup != null)
            {
                ((System.Windows.Controls.Primitives.Popup)Popup).IsOpen = false;
            }
        }

    }
}
