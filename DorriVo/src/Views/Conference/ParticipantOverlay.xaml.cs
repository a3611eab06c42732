/*
 * Drives the floating overlay shown over a participant tile and reads all of its state from the
 * LayoutParticipantModel in DataContext. On Loaded it marks the model as an overlay view and
 * subscribes to RefreshContextMenu messages, which either close the popup menu or redraw its pin
 * and mute entries. Opening the menu from popupBtn redraws those entries from the model and sends
 * messages that close notification toasts and start a re-render timer. Hover, click, double-click
 * and mouse-down events are passed to the model or broadcast through the MVVM Light messenger, and
 * the copy-link button puts the meeting URL on the clipboard.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using NORVITRO.ViewModels.Conference.Customlayout;

namespace NORVITRO.Views.Conference
{

    /// <summary>
    /// Interaction logic for ParticipantOverlay.xaml
    /// </summary>
    public partial class ParticipantOverlay : UserControl
    {
        /// <summary>
        /// Shared identity passed to every Logger call in this class.
        /// </summary>
        private static IEntityIdentification _entityIdentification = new EntityIdentification
        { EntityName = "ParticipantOverlay" };

        /// <summary>
        /// Read again on every access; the 'as' cast gives null when DataContext is not a
        /// LayoutParticipantModel, and the handlers that use ViewModel would then throw.
        /// </summary>
        public LayoutParticipantModel ViewModel => DataContext as LayoutParticipantModel;

        public ParticipantOverlay()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            // PreviewMouseDown tunnels, so this runs for any mouse button pressed anywhere inside
            // the overlay, before child controls handle it.
            PreviewMouseDown += OnParticipantsKeyDown;
        }

        #region Functions
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ViewModel.IsOverlayView = true;
            Messenger.Default.Register<RefreshContextMenu>(this, o =>
            {
                // A close request only hides the menu; any other message redraws the entries from
                // the message's MicStatus rather than from ViewModel.Muted.
                if (o.IsClose)
                {
                    CloseContextMenu();
                }
                else
                {
                    SetOverlayImages(o.MicStatus);
                }
            });
        }

        private void OnPopupBtnClick(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new CloseNotificationToast());
            // The menu is anchored to the button before it opens so it is positioned against
            // popupBtn.
            popupBtn.ContextMenu.PlacementTarget = popupBtn;
            popupBtn.ContextMenu.IsOpen = true;
            // Removing the handler before adding it keeps a single Closed subscription, however
            // many times the button is clicked.
            popupBtn.ContextMenu.Closed -= OnContextMenuClosed;
            popupBtn.ContextMenu.Closed += OnContextMenuClosed;
            SetOverlayImages(ViewModel.Muted);
            // Sends a ReRenderingTimerMessage with Duration 2000.
            Messenger.Default.Send(new ReRenderingTimerMessage { Duration = 2000 });
        }

        private void OnContextMenuClosed(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new CloseNotificationToast());
        }

        /// <summary>
        /// Each entry shows the action that would toggle the current state. Example: Pinned true
        /// and muted false give unpin_gray.png with strUnPin, and mic_off_gray.png with lblMute.
        /// Both paths are relative URIs under /DorriVo.Common;component/Assets/Conference/.
        /// </summary>
        private void SetOverlayImages(bool muted)
        {
            var pinned = ViewModel.Pinned;
            var pinImage = "/DorriVo.Common;component/Assets/Conference/" +
                           (pinned ? "unpin_gray" : "pin_default_gray") +
                           ".png";
            ImagePin.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(pinImage, UriKind.Relative));
            TxtPin.Text = pinned ? DorriVo.Common.Properties.Resources.strUnPin : DorriVo.Common.Properties.Resources.strPin;

            var muteImage = "/DorriVo.Common;component/Assets/Conference/" +
                            (muted ? "mic_on_gray" : "mic_off_gray") +
                            ".png";
            ImageMute.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(muteImage, UriKind.Relative));
            TxtMute.Text = muted ? DorriVo.Common.Properties.Resources.lblUnmute : DorriVo.Common.Properties.Resources.lblMute;
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            SendHoverNotification(true);
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            SendHoverNotification(false);
        }

        /// <summary>
        /// Maps point (5,0) of the target into tooltip coordinates; a positive Y puts the target
        /// below the tooltip origin, so placement is moved to Top. The X offset is stored in Tag as
        /// a Thickness for the tooltip's template to bind to. Failures such as a sender that is not
        /// a ToolTip are logged, not rethrown.
        /// </summary>
        private void ToolTipOpenedHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                ToolTip toolTip = (ToolTip)sender;
                UIElement targetObject = toolTip.PlacementTarget;
                Point startingPoint = targetObject.TranslatePoint(
                    new Point(5, 0), toolTip);

                if (startingPoint.Y > 0)
                {
                    toolTip.Placement = PlacementMode.Top;
                }

                toolTip.Tag = new Thickness(startingPoint.X, -1.5, 0, -1.5);

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        /// <summary>
        /// async void: the tooltip opens for 3000 ms and then closes. Because the try covers the
        /// await, errors after the delay are also logged. The button's own ToolTip property is left
        /// set to the copied text afterwards.
        /// </summary>
        private async void CopyLinkBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.SetData(DataFormats.Text, ViewModel.URL);

                ToolTip tooltip = new ToolTip();
                CopyLinkBtn.ToolTip = DorriVo.Common.Properties.Resources.StrMeetingLinkCopied;
                tooltip.PlacementTarget = CopyLinkBtn;
                if (CopyLinkBtn.ToolTip != null)
                {
                    tooltip.Content = CopyLinkBtn.ToolTip;
                    tooltip.StaysOpen = false;
                    tooltip.IsOpen = true;
                    await Task.Delay(3000);
                    tooltip.IsOpen = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "CopyLinkBtn_Click");
            }
        }

        private void OnParticipantsKeyDown(object sender, MouseButtonEventArgs e)
        {
            // The toast-close message is sent both before and after activation. If
            // ConferenceWindow is null, the activation is skipped.
            Messenger.Default.Send(new CloseNotificationToast());
            BaseGlobalVariables.Instance.ConferenceWindow?.Activate();
            Messenger.Default.Send(new CloseNotificationToast());
        }

        private void CloseContextMenu()
        {
            // Null-safe, so it can be called before the button or its menu exists.
            if (popupBtn?.ContextMenu?.IsOpen == true)
            {
                popupBtn.ContextMenu.IsOpen = false;
            }
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-click passes false to UpdateBigTileView; the full-screen button below passes
            // true.
            ViewModel.UpdateBigTileView(false);
        }

        private void SendHoverNotification(bool isHover)
        {
            Messenger.Default.Send(new HoverData(ViewModel.Id) { IsHover = isHover });
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            // UpdateFullScreen runs first, then UpdateFeatureDiscoverability.
            ViewModel.UpdateFullScreen();
            ViewModel.UpdateFeatureDiscoverability();
        }

        private void OnFullScreenClick(object sender, RoutedEventArgs e)
        {
            ViewModel.UpdateBigTileView(true);
        }
        #endregion

    }
}
