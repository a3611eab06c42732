/*
 * Code-behind for the settings screen, which passes its XAML elements and UI events to the
 * SettingsViewModel held in DataContext. On load it starts settings, gives the view model both
 * webcam preview elements and the question popup, and then awaits preferences. The other handlers
 * switch the password-info popup, hide the webcam host when the page scrolls, filter typed input,
 * restart the toast timer and scroll by the mouse wheel. Each handler reads the view model anew
 * through _settingsViewModel, which is null when DataContext holds any other type.
 */
namespace NORVITRO.Views.Settings
{
    using System;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using DorriVo.Common;
    using DorriVo.Entities.Ui;
    using NORVITRO.Core;
    using NORVITRO.ViewModels;
    using NORVITRO.ViewModels.DashBoard;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Interaction logic for SettingView.xaml.
    /// </summary>
    public partial class SettingView : UIBaseControl, IView
    {
        /// <summary>
        /// Tags this view's log entries.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(SettingView) };

        /// <summary>
        /// Gets the settings view model.
        /// </summary>
        private SettingsViewModel _settingsViewModel => this.DataContext as SettingsViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingView" /> class.
        /// </summary>
        public SettingView()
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

        /// <summary>
        /// The three synchronous calls run before the first await. Errors in any step, including
        /// the awaited preferences load, are logged under "OnLoaded" and then swallowed, so they do
        /// not escape the async void handler.
        /// </summary>
        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this._settingsViewModel.SettingsLoadedMethod();
                this._settingsViewModel.WebCamPreviewLoadedMethod(this.WebCamPreview, this.WebCamPreview2);
                this._settingsViewModel.MsgPopup = this.QuestionPopUp;
                await this._settingsViewModel.PreferencesLoadedMethod();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "OnLoaded");
            }
        }

        private void OnQuestionMarkMouseEnter(object sender, MouseEventArgs e)
        {
            // Writes the flag only when it actually changes; the leave handler below mirrors this
            // check.
            if (!this._settingsViewModel.IsPwdInfoPopupOpen)
            {
                this._settingsViewModel.IsPwdInfoPopupOpen = true;
            }
        }

        private void OnQuestionMarkMouseLeave(object sender, MouseEventArgs e)
        {
            if (this._settingsViewModel.IsPwdInfoPopupOpen)
            {
                this._settingsViewModel.IsPwdInfoPopupOpen = false;
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Shows the webcam host only near the top of the page: offset 10 shows it and 12 hides
            // it. Hidden keeps its layout space.
            this.webCamHost.Visibility = e.VerticalOffset <= 10 ? Visibility.Visible : Visibility.Hidden;
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (sender is Border border)
            {
                // Adds the image-restrictions tooltip only to items whose Action is exactly
                // "Custom"; once set, the tooltip stays on that border.
                if ((border.DataContext is BackgroundImageProperties backGr) && (backGr.Action.Equals("Custom")))
                {
                    border.ToolTip = DorriVo.Common.Properties.Resources.ImageRestrictionsMsg;
                }
            }
        }

        private void OnNotifyPopupOpened(object sender, EventArgs e)
        {
            this._settingsViewModel.ToastNotificationViewModel.RestartTimer();
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var tuneCombo = (RadDropDownButton)sender;

            // While the dropdown is open, marking the wheel event handled keeps it from reaching
            // enclosing scroll viewers.
            if (tuneCombo.IsOpen)
            {
                e.Handled = true;
            }
        }

        private void NumericOnly(object sender, TextCompositionEventArgs e)
        {
            // True means a disallowed character was found, and Handled then rejects the input: "7"
            // passes and "7a" is blocked.
            e.Handled = IsTextNumeric(e.Text);
        }

        private static bool IsTextNumeric(string str)
        {
            // The pattern matches any character outside 0-9.
            var reg = new Regex("[^0-9]"); //regex that matches disallowed text
            return reg.IsMatch(str);
        }

        private void TxtWhatsappNumber_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Checks whether Space is held now, not which key raised the event, so any key pressed
            // while Space is down is swallowed.
            if (Keyboard.IsKeyDown(Key.Space))
            {
                e.Handled = true;
            }
        }

        private void OnHyperlinkClick(object sender, RoutedEventArgs e)
        {
            // Sends the click on to OnClick with EditProfilePicOpts as the sender instead of the
            // hyperlink.
            this.OnClick(this.EditProfilePicOpts, e);
        }

        /// <summary>The user's picture on the profile tab, redrawn as an upload or removal replaces ProfilePicData.</summary>
        private void OnProfilePicDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when both the control type and the DataContext type match; any other
            // change is ignored.
            if (sender is CustomControls.CachedProfilePic picControl && picControl.DataContext is ProfilePicInfo profilePicInfo)
            {
                picControl.ValidateUrl(profilePicInfo);
            }
        }

        private void OnScrollMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollsViewer = (ScrollViewer)sender;
            // Delta is positive when the wheel rolls away from the user, so one 120 notch moves
            // the view 120 units up.
            scrollsViewer.ScrollToVerticalOffset(scrollsViewer.VerticalOffset - e.Delta);
            // Marks the event handled so the default scrolling does not also run.
            e.Handled = true;
        }
    }
}
