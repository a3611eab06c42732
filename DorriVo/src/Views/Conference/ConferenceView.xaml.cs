using System;
using System.Windows.Controls;
using DorriVo.Common;
using DorriVo.Entities.ResponseModels;
using GalaSoft.MvvmLight.Messaging;
using NORVITRO.Core;
using NORVITRO.ViewModels;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// The meeting screen shown in the conference window: title, video layout and control bar.
    /// </summary>
    public partial class ConferenceView : UserControl, IView
    {
        public ConferenceView()
        {
            InitializeComponent();
            // A whiteboard that starts (ours or another's) opens its page beside the tiles.
            Messenger.Default.Register<WhiteBoardResponse>(this, o => whiteBoard.Source =
                new Uri(string.Format(AppConfigSettings.WhiteBoardPage, AppConfigSettings.HostName, o.whiteboardId, o.jwt)));
            // A page the browser runtime cannot render (not installed) opens the install prompt.
            whiteBoard.CoreWebView2InitializationCompleted += (s, e) => { if (!e.IsSuccess) (DataContext as ConferenceViewModel)?.ShowEdgeInstallationPopup(); };
        }
    }
}
