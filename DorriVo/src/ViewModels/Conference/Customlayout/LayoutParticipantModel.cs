/*
 * Bindable state for one participant tile in the custom layout; each property setter stores its
 * value and then raises a change notification for the view. Setting Id derives the full-screen
 * control and popup flags from shared global state. The constructor subscribes the tile to PIP
 * window, loudest and hover messages, which update the border colors, URL flag, loudest visibility
 * and hover state. UpdateBigTileView marks the full-screen popup as opened in the shared state and
 * then forwards the request to LayoutContext, which must already be assigned.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight;
using DorriVo.Common;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Ui;
using DorriVo.Services;
using NORVITRO.Services;
using Microsoft.AppCenter.Analytics;

namespace NORVITRO.ViewModels.Conference.Customlayout
{
    public class LayoutParticipantModel : ProfilePicInfo
    {
        private string _id = null;

        /// <summary>
        /// Assigning an id also recomputes both full-screen flags, so they follow whichever
        /// participant the tile now shows; e.g. a remote screen-share participant for whom the
        /// popup check also returns true gets both FullScreenControlVisible and
        /// IsFullScreenPopUpVisible set to true.
        /// </summary>
        public string Id { 
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                RaisePropertyChanged(nameof(Id));
                // Must run before the next line, because the popup flag is computed from
                // FullScreenControlVisible.
                FullScreenControlVisible = BaseGlobalVariables.Instance.IsRemoteScreenShareParticipant(_id);
                IsFullScreenPopUpVisible = FullScreenControlVisible && BaseGlobalVariables.Instance.IsFullScreenPopupNotDislayed();
            }
        }

        private bool _fullScreenControlVisible;
        public bool FullScreenControlVisible
        {
            get
            {
                return _fullScreenControlVisible;
            }
            set
            {
                _fullScreenControlVisible = value;
                RaisePropertyChanged(nameof(FullScreenControlVisible));
            }
        }

        private bool _isFullScreenPopUpVisible;
        public bool IsFullScreenPopUpVisible
        {
            get
            {
                // Returns true only when the stored value is true and the shared popup-opened flag
                // is false, so once any tile opens the popup, this reads false here on the next
                // read even if the stored value is still true.
                return _isFullScreenPopUpVisible && !BaseGlobalVariables.Instance.IsFullScreenPopUpOpened;
            }
            set
            {
                _isFullScreenPopUpVisible = value;
                RaisePropertyChanged(nameof(IsFullScreenPopUpVisible));
            }
        }

        private bool _hasVideo;
        public bool HasVideo {
            get
            {
                return _hasVideo;
            }
            set
            {
                _hasVideo = value;
                RaisePropertyChanged(nameof(HasVideo));
            }
        }

        private bool _isLocal;
        public bool IsLocal {
            get
            {
                return _isLocal;
            }
            set
            {
                _isLocal = value;
                RaisePropertyChanged(nameof(IsLocal));
            }
        }

        private bool _showName;
        public bool ShowName {
            get
            {
                return _showName;
            }
            set
            {
                _showName = value;
                RaisePropertyChanged(nameof(ShowName));
            }
        }
        
        private bool _showInitials;
        public bool ShowInitials
        {
            get
            {
                return _showInitials;
            }
            set
            {
                _showInitials = value;
                RaisePropertyChanged(nameof(ShowInitials));
            }
        }

        private bool _isMouseHover;
        public bool IsMouseHover {
            get
            {
                return _isMouseHover;
            }
            set
            {
                _isMouseHover = value;
                RaisePropertyChanged(nameof(IsMouseHover));
            }
        }

        private bool _loudest;
        public bool Loudest { 
            get
            {
                return _loudest;
            }
            set
            {
                _loudest = value;
                RaisePropertyChanged(nameof(Loudest));
            }
        }

        private bool _speaking;
        public bool Speaking { 
            get
            {
                return _speaking;
            }
            set
            {
                _speaking = value;
                RaisePropertyChanged(nameof(Speaking));
            }
        }

        private bool _pinned;

        public bool Pinned { 
            get
            {
                return _pinned;
            }
            set
            {
                _pinned = value;
                RaisePropertyChanged(nameof(Pinned));
            }
        }

        private bool _isNotShareScreen;

        public bool IsNotShareScreen { 
            get
            {
                return _isNotShareScreen;
            }
            set
            {
                _isNotShareScreen = value;
                RaisePropertyChanged(nameof(IsNotShareScreen));
            }
        }

        private bool _muted;

        public bool Muted { 
            get
            {
                return _muted;
            }
            set
            {
                _muted = value;
                RaisePropertyChanged(nameof(Muted));
            }
        }

        private bool _isLongName;

        public bool IsLongName { 
            get
            {
                return _isLongName;
            }
            set
            {
                _isLongName = value;
                RaisePropertyChanged(nameof(IsLongName));
            }
        }

        private bool _muteable;

        public bool Muteable { 
            get
            {
                return _muteable;
            }
            set
            {
                _muteable = value;
                RaisePropertyChanged(nameof(Muteable));
            }
        }

        private double _nameWidth;

        public double NameWidth { 
            get
            {
                return _nameWidth;
            }
            set
            {
                _nameWidth = value;
                RaisePropertyChanged(nameof(NameWidth));
            }
        }

        private bool _handRaised;

        public bool HandRaised { 
            get
            {
                return _handRaised;
            }
            set
            {
                _handRaised = value;
                RaisePropertyChanged(nameof(HandRaised));
                // The event fires only when true is assigned, after the notification, and it fires
                // again on each true assignment even if the hand was already raised.
                if (value)
                {
                    OnHandRaised?.Invoke();
                }
            }
        }

        private string _debugStats = string.Empty;

        public string DebugStats { 
            get
            {
                return _debugStats;
            }
            set
            {
                _debugStats = value;
                RaisePropertyChanged(nameof(DebugStats));
            }
        }

        private bool _videoDebugStatsEnabled = false;

        public bool IsVideoDebugStatsEnabled { 
            get
            {
                return _videoDebugStatsEnabled;
            }
            set
            {
                _videoDebugStatsEnabled = value;
                RaisePropertyChanged(nameof(IsVideoDebugStatsEnabled));
            }
        }

        private bool _isRecording = false;

        public bool IsRecording { 
            get
            {
                return _isRecording;
            }
            set
            {
                _isRecording = value;
                RaisePropertyChanged(nameof(IsRecording));
            }
        }

        private bool _smallPipBottomBar = false;

        public bool SmallPipBottomBar { 
            get
            {
                return _smallPipBottomBar;
            }
            set
            {
                _smallPipBottomBar = value;
                RaisePropertyChanged(nameof(SmallPipBottomBar));
            }
        }

        private bool _loudestVisibility = true;

        public bool LoudestVisibility
        {
            get
            {
                return _loudestVisibility;
            }
            set
            {
                _loudestVisibility = value;
                RaisePropertyChanged(nameof(LoudestVisibility));
            }
        }

        private bool _isShowURL;

        public bool IsShowURL { 
            get
            {
                return _isShowURL;
            }
            set
            {
                _isShowURL = value;
                RaisePropertyChanged(nameof(IsShowURL));
            }
        }

        private bool _isMaximizeIconChange;

        public bool IsMaximizeIconChange { 
            get
            {
                return _isMaximizeIconChange;
            }
            set
            {
                _isMaximizeIconChange = value;
                RaisePropertyChanged(nameof(IsMaximizeIconChange));
            }
        }

        private bool _isRestricedMeeting;

        public bool IsRestricedMeeting { 
            get
            {
                return _isRestricedMeeting;
            }
            set
            {
                _isRestricedMeeting = value;
                RaisePropertyChanged(nameof(IsRestricedMeeting));
            }
        }

        private string _URL;

        public string URL { 
            get
            {
                return _URL;
            }
            set
            {
                _URL = value;
                RaisePropertyChanged(nameof(URL));
            }
        }

        /// <summary>
        /// Black here and the green hex on LoudestBorderBrush are also the defaults of
        /// SetBorderBrush and SetLoudestBorderBrush and the colors UpdateBorderBrush restores, so
        /// they must change together.
        /// </summary>
        private string _borderBrush = "Black";

        public string BorderBrush { 
            get
            {
                return _borderBrush;
            }
            set
            {
                _borderBrush = value;
                RaisePropertyChanged(nameof(BorderBrush));
            }
        }

        private string _loudestBorderBrush = "#2CCE84";

        public string LoudestBorderBrush { 
            get
            {
                return _loudestBorderBrush;
            }
            set
            {
                _loudestBorderBrush = value;
                RaisePropertyChanged(nameof(LoudestBorderBrush));
            }
        }
        
        private string _reactionSource = string.Empty;

        public string ReactionSource { 
            get
            {
                return _reactionSource;
            }
            set
            {
                _reactionSource = value;
                RaisePropertyChanged(nameof(ReactionSource));
            }
        }

        /// <summary>
        /// Has no change notification; LoudestDataChange reads it to decide whether loudest
        /// messages affect this tile.
        /// </summary>
        public bool IsOverlayView { get; set; }

        /// <summary>
        /// Dereferenced by UpdateBigTileView whenever the id is non-empty, so it must be assigned
        /// before that call.
        /// </summary>
        public IConferenceLayout LayoutContext { get; set; }

        /// <summary>
        /// Raised from the HandRaised setter each time true is assigned.
        /// </summary>
        public event Action OnHandRaised;

        public DorriVoResourceLoader Resources => DorriVoResourceLoader.Instance;
        public LayoutParticipantModel()
        {
            // Messages of these types are delivered to every registered tile, which is why
            // HoverChange compares ids before acting.
            MessengerInstance.Register<PipWindowData>(this, PIPWindowParticipantChange);
            MessengerInstance.Register<LoudestData>(this, LoudestDataChange);
            MessengerInstance.Register<HoverData>(this, HoverChange);
        }

        /// <summary>
        /// Every PIP window message restarts the border flash; IsShowURL is changed only for reset
        /// messages.
        /// </summary>
        private void PIPWindowParticipantChange(PipWindowData pipWindowData)
        {
            UpdateBorderBrush();
            if (pipWindowData.IsReset)
            {
                // This branch runs only when IsReset is true, so it assigns false.
                IsShowURL = !pipWindowData.IsReset;
            }
        }

        private void LoudestDataChange(LoudestData loudestData)
        {
            // Only overlay tiles react, and for them loudest visibility mirrors the reset flag:
            // IsReset false hides the loudest highlight and true shows it again.
            if (IsOverlayView)
            {
                LoudestVisibility = loudestData.IsReset;
            }            
        }

        private void SetBorderBrush(string borderBrush = "Black")
        {
            BorderBrush = borderBrush;
        }

        private void SetLoudestBorderBrush(string loudestBorderBrush = "#2CCE84")
        {
            LoudestBorderBrush = loudestBorderBrush;
        }

        /// <summary>
        /// Flashes the borders: a tile with video turns its border transparent at once and back to
        /// black about 200 ms later, and a visible loudest border does the same with its green.
        /// Both conditions are checked again after the delay, so a tile that lost video or loudness
        /// in the meantime keeps the transparent color.
        /// </summary>
        private void UpdateBorderBrush()
        {
            if (HasVideo)
            {
                SetBorderBrush("Transparent");  
            }
            if (Loudest && LoudestVisibility)
            {
                SetLoudestBorderBrush("Transparent");
            }
            // BeginInvoke queues the lambda and returns without waiting; the async lambda pauses
            // at the delay and resumes on the dispatcher thread, so the restoring setters run on
            // the UI thread.
            Application.Current.Dispatcher.BeginInvoke(
                new Action(async () =>
                {                    
                    await Task.Delay(200);
                    if (HasVideo)
                    {
                        SetBorderBrush("Black");
                    }
                    if (Loudest && LoudestVisibility)
                    {
                        SetLoudestBorderBrush("#2CCE84");
                    }
                })
            );           
        }

        /// <summary>
        /// Does nothing for a null or empty id; otherwise it marks the popup as opened first and
        /// then asks the layout to enlarge this participant, passing whether the full-screen
        /// control triggered the call.
        /// </summary>
        public void UpdateBigTileView(bool fullScreenClicked = false)
        {
            if (!string.IsNullOrEmpty(_id))
            {
                UpdateFullScreen();
                LayoutContext.UpdateBigTileView(_id, fullScreenClicked);
            }
        }
        private void HoverChange(HoverData hoverData)
        {
            // Hover messages reach every tile, so each tile ignores ids other than its own.
            if (hoverData.Id != _id)
                return;
            // A muted tile never shows hover: IsHover true with Muted true gives false, because
            // Muted is read when the message arrives.
            IsMouseHover = !Muted && hoverData.IsHover;
        }

        /// <summary>
        /// Clears this tile's popup and sets the shared opened flag, which also makes
        /// IsFullScreenPopUpVisible read false on every tile that checks it afterwards.
        /// </summary>
        public void UpdateFullScreen()
        {
            IsFullScreenPopUpVisible = false;
            BaseGlobalVariables.Instance.IsFullScreenPopUpOpened = true;
        }

        public void UpdateFeatureDiscoverability()
        {
            // Passes only the fixed feature key to the shared discoverability service; this tile's
            // state is not touched.
            ServiceUtility.UpdateFeatureDiscoverability("fullScreen");
        }
    }
}
