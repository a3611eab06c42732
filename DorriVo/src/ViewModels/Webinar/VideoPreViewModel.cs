/*
 * Defines messages that control video playback, plus a view model for the preview window that
 * stops playback when the window closes.
 */
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Entities.Messages;
using DorriVo.Common.Properties;
using System;
using NORVITRO.Services.Interfaces;
using GalaSoft.MvvmLight;
using NORVITRO.Core;

namespace NORVITRO.ViewModels.Webinar
{
    public class PlayMedia
    {
        public string Uri { get; set; }

        /// <summary>
        /// Defaults to true, so a bare PlayMedia asks for playback, and stopping needs Start set to
        /// false.
        /// </summary>
        public bool Start { get; set; } = true;
    }

    public class CloseVideoPreview
    {

    }
    public class VideoPreViewModel : RootViewModel
    {
        private string _previewWindowTitle = DorriVo.Common.Properties.Resources.StrVideoPreview;
        public string PreviewWindowTitle
        {
            get => this._previewWindowTitle;
            set
            {
                this._previewWindowTitle = value;
                this.RaisePropertyChanged("PreviewWindowTitle");
            }
        }
        public VideoPreViewModel(IDialogService dialogService)
            : base(dialogService)
        {
           
        }
      public override void CloseOverlayViews(bool isClearAll = false)
        {
            this.StopMediaPlayer();
            base.CloseOverlayViews(isClearAll);
            (this.MessengerInstance).Send<ClosePreviewPanel>(new ClosePreviewPanel());
        }
        private void StopMediaPlayer()
        {
            // The stop message is queued on the UI dispatcher and sent on the default messenger,
            // so it may arrive after the close has finished. When there is no current application,
            // nothing is sent.
            App.Current?.Dispatcher.BeginInvoke((Action)(() => Messenger.Default.Send(new PlayMedia()
            {
                Start = false
            })));
        }

    }
}
