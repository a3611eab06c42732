/*
 * Holds a participant's video surface and reports hover and double-click to the view model and the
 * messenger. Double-click and hover handlers each come in two signatures. One set takes WPF
 * MouseEventArgs and the other takes Windows Forms or plain EventArgs, so one method name can
 * serve WPF elements and the hosted Windows Forms panel. Disposal runs on the dispatcher, releases
 * the named child elements once, and logs the result.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Entities.Messages;
using Application = System.Windows.Application;
using DorriVo.Entities.Meetings;
using NORVITRO.ViewModels.Conference.Customlayout;

namespace NORVITRO.Views.Conference
{

    /// <summary>
    /// Interaction logic for ParticipantVideoView.xaml
    /// </summary>
    public partial class ParticipantVideoView : UserControl, IDisposable
    {

        private static IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "ParticipantView",
        };

        /// <summary>
        /// Set on the first real dispose so later calls do nothing.
        /// </summary>
        private bool _disposed;

        public LayoutParticipantModel ViewModel => DataContext as LayoutParticipantModel;

        #region Constructor

        public ParticipantVideoView()
        {
            InitializeComponent();
        }

        #endregion

        #region Functions
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel.UpdateBigTileView(false);
        }

        /// <summary>
        /// Windows Forms signature for double-clicks raised by the hosted panel rather than by WPF.
        /// </summary>
        private void OnMouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ViewModel.UpdateBigTileView(false);
        }

        /// <summary>
        /// The plain EventArgs signature matches Windows Forms MouseEnter/MouseLeave events.
        /// </summary>
        private void OnMouseEnter(object sender, EventArgs e)
        {
            SendHoverNotification(true);
        }

        private void OnMouseLeave(object sender, EventArgs e)
        {
            SendHoverNotification(false);
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            SendHoverNotification(true);
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            SendHoverNotification(false);
        }

        private void SendHoverNotification(bool isHover)
        {
            Messenger.Default.Send(new HoverData(ViewModel.Id) { IsHover = isHover });
        }
        #endregion

        #region IDisposable Implementation
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispatcher.Invoke runs the body synchronously on the UI thread and blocks the caller
        /// until it finishes. If App.Current is null, nothing runs and _disposed stays false. A
        /// false argument returns without setting the flag.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            App.Current
                ?.Dispatcher
                .Invoke(new Action(() =>
                {

                    try
                    {

                        if (_disposed || !dispose)
                        {
                            return;
                        }

                        _disposed = true;
                        initials = null;
                        // AutoStart is turned off before the reference is dropped.
                        gifImage.AutoStart = false;
                        gifImage = null;
                        grdMain = null;
                        Logger.Instance.Info(_entityIdentification, "participant view disposed");
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Error(_entityIdentification, ex);
                    }

                }));
        }
        #endregion
    }
}
