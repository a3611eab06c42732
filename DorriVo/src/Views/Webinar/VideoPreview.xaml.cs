/*
 * Plays or stops a media preview in response to PlayMedia messages sent through the MVVM Light
 * messenger. A message with Start set loads its Uri into the embedded player with auto-start and
 * stretch-to-fit turned on. Any other message stops and clears playback. Both paths queue their
 * work on the application dispatcher, so player calls run on the UI thread in the order the
 * messages arrived, and failures are logged instead of being thrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using NORVITRO.Core;
using NORVITRO.ViewModels.Webinar;
using DorriVo.Common;

namespace NORVITRO.Views.Webinar
{
    /// <summary>
    /// Interaction logic for VideoPreview.xaml
    /// </summary>
    public partial class VideoPreview : UserControl, IView
    {
        /// <summary>
        /// Static and shared by all instances; it names this view in every log entry.
        /// </summary>
        private static IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = nameof(VideoPreview)
        };
        public VideoPreview()
        {
            InitializeComponent();
            // Because it subscribes in the constructor, the control handles messages from the
            // moment it is created, even before it is shown.
            InitSubscriptions();
        }

        private void InitSubscriptions()
        {
            Messenger.Default.Register<PlayMedia>(this, OnMediaInfoReceived);
        }

        private void OnMediaInfoReceived(PlayMedia playMedia)
        {
            if (playMedia.Start)
            {
                InitiateMediaPlayer(playMedia?.Uri);
                return;
            }
            StopMediaPlayer();
        }

        private void InitiateMediaPlayer(string url)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // The settings are applied before URL because assigning URL starts loading,
                    // and autoStart then begins playback without a separate play call.
                    this.mediaPlayer.stretchToFit = true;
                    this.mediaPlayer.settings.autoStart = true;
                    this.mediaPlayer.URL = url;
                }
                catch (Exception e)
                {
                    Logger.Instance.LogException(_entityIdentification,e, nameof(InitiateMediaPlayer));
                }
            }));
        }

        private void StopMediaPlayer()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Stop, close, then clear the playlist; errors are logged rather than thrown, and
                    // this runs on the UI dispatcher after any queued start.
                    this.mediaPlayer?.Ctlcontrols?.stop();
                    this.mediaPlayer?.close();
                    this.mediaPlayer?.currentPlaylist?.clear();
                }
                catch (Exception e)
                {
                    Logger.Instance.LogException(_entityIdentification, e, nameof(StopMediaPlayer));
                }
            }));
        }
    }


}
