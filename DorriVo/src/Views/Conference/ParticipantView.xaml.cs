/*
 * Wraps either a ParticipantVideoView or a ParticipantOverlay inside _uiPlaceHolder, chosen by the
 * constructor overload or by the CreateVideo and CreateOverlay factories. The child's DataContext
 * is bound to this wrapper's DataContext, so assigning the view model here reaches the child. For
 * video it keeps the child's Windows Forms panel and its WindowsFormsHost, and it collapses or
 * restores the host as the placeholder's visibility changes. Disposal on the dispatcher unhooks
 * that handler and disposes the panel and host.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Entities.Messages;
using Application = System.Windows.Application;
using DorriVo.Entities.Meetings;
using NORVITRO.ViewModels.Conference.Customlayout;
using System.Windows.Forms.Integration;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for ParticipantView.xaml
    /// </summary>
    public partial class ParticipantView : UserControl, IDisposable
    {

        private static IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "ParticipantView",
        };

        private bool _disposed;

        /// <summary>
        /// Taken from the video child; null when the wrapper holds an overlay.
        /// </summary>
        internal System.Windows.Forms.Panel _panel;

        /// <summary>
        /// Never assigned by the overlay constructor, so ChangeVideoVisibility and the visibility
        /// handler need a video-built instance.
        /// </summary>
        internal WindowsFormsHost _panelHost;

        public LayoutParticipantModel ViewModel => DataContext as LayoutParticipantModel;

        #region Constructor

        public ParticipantView(ParticipantVideoView participantVideoView)
        {
            // Read from the child before InitializeComponent, straight from its named elements.
            _panel = participantVideoView.panel;
            _panelHost = participantVideoView.panelHost;
            InitializeComponent();
            // Source = this with path DataContext makes the child follow this control's
            // DataContext, including later changes.
            participantVideoView.SetBinding(DataContextProperty, new Binding(nameof(DataContext)) { Source = this });
            _uiPlaceHolder.Children.Add(participantVideoView);
            _uiPlaceHolder.IsVisibleChanged += PlaceHolderIsVisibleChanged;
        }

        public ParticipantView(ParticipantOverlay participantOverlay)
        {
            _panel = null;
            InitializeComponent();
            participantOverlay.SetBinding(DataContextProperty, new Binding(nameof(DataContext)) { Source = this });
            _uiPlaceHolder.Children.Add(participantOverlay);
        }

        #endregion


        #region Functions

        public static ParticipantView CreateVideo()
        {
            return new ParticipantView(new ParticipantVideoView());
        }

        public static ParticipantView CreateOverlay()
        {
            return new ParticipantView(new ParticipantOverlay());
        }

        /// <summary>
        /// Casts the first placeholder child; on a video-built instance this throws
        /// InvalidCastException.
        /// </summary>
        public ParticipantOverlay ParticipantOverlay()
        {
            return (ParticipantOverlay)_uiPlaceHolder.Children[0];
        }

        

        public void ChangeVideoVisibility(Visibility visibility)
        {
            _panelHost.Visibility = visibility;
            // Only Visible sets HasVideo; Hidden and Collapsed both clear it.
            ViewModel.HasVideo = visibility == Visibility.Visible;
        }

        /// <summary>
        /// Hiding the placeholder always collapses the host. Showing it again restores the host
        /// only for the local participant; for others the host stays collapsed until
        /// ChangeVideoVisibility is called.
        /// </summary>
        private void PlaceHolderIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                _panelHost.Visibility = Visibility.Collapsed;
                return;
            }

            if (ViewModel?.IsLocal == true)
            {
                _panelHost.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region IDisposable Implementation
        /// <summary>
        /// Dispose(false) still enters the dispatcher call, but the false flag makes it return
        /// without releasing anything.
        /// </summary>
        ~ParticipantView()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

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
                        DisposeProperties();
                        Logger.Instance.Info(_entityIdentification, "participant view disposed");
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Error(_entityIdentification, ex);
                    }

                }));
        }

        /// <summary>
        /// The handler is removed before the placeholder reference is cleared, then the panel and
        /// then its host are disposed. After this the fields are null, so visibility calls can no
        /// longer be used.
        /// </summary>
        private void DisposeProperties()
        {
            _uiPlaceHolder.IsVisibleChanged -= PlaceHolderIsVisibleChanged;
            _uiPlaceHolder = null;
            _panel?.Dispose();
            _panel = null;
            _panelHost?.Dispose();
            _panelHost = null;
        }

        #endregion
    }
}
