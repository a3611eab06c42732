/*
 * Backs a meeting's more-options menu with three side panels: settings, change layout and virtual
 * background. Each is opened by a method that closes the current right side view, sets the panel
 * flags so only the chosen one is true, marks Context.IsMoreOptionsVisible and passes the panel to
 * Context.HandleRightSideView. Full screen, preview, computer-audio sharing and discoverability
 * pop-ups are forwarded to Context, so Context must be assigned before any command runs or
 * IsFullScreen is set. Microphone mute and computer-audio state are written through to
 * GlobalInstance, and closing the menu saves the analytics local file asynchronously.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Common;
using DorriVo.Common.Properties;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using NORVITRO.ViewModels.Conference.Customlayout;
using System.Windows.Input;

namespace NORVITRO.ViewModels.Conference
{
    public class MoreOptionsViewModel : RootViewModel
    {
        public ILayoutContext Context { get; set; }

        /// <summary>
        /// Returns NormalScreenLabel while in full screen and FullScreenLabel otherwise. The
        /// IsFullScreen setter raises its change.
        /// </summary>
        public string FullScreenLabel
        {
            get
            {
                return IsFullScreen ? Resources.NormalScreenLabel : Resources.FullScreenLabel;
            }
        }

        private bool _isFullScreen;

        public IServiceUtility GAUtility { get; }
        private bool _isSettingsViewVisible;

        public bool IsSettingsViewVisible
        {
            get { return _isSettingsViewVisible; }
            set { _isSettingsViewVisible = value; RaisePropertyChanged("IsSettingsViewVisible"); }
        }

        private bool _isChangeLayoutViewVisible;
        public bool IsChangeLayoutViewVisible
        {
            get { return _isChangeLayoutViewVisible; }
            set { _isChangeLayoutViewVisible = value; RaisePropertyChanged("IsChangeLayoutViewVisible"); }
        }

        private bool _isVBVisible;
        public bool IsVBVisible
        {
            get { return _isVBVisible; }
            set { _isVBVisible = value; RaisePropertyChanged("IsVBVisible"); }
        }

        /// <summary>
        /// Has no field of its own: it reads and writes GlobalInstance.IsMuteMicrophoneEnabled.
        /// Writes are mirrored into the user profile's microphoneOff when a profile is loaded.
        /// </summary>
        public bool IsMuteMicrophoneEnabled
        {
            get { return GlobalInstance.IsMuteMicrophoneEnabled; }
            set
            {
                GlobalInstance.IsMuteMicrophoneEnabled = value;
                if (GlobalInstance.UserProfile != null) { GlobalInstance.UserProfile.microphoneOff = value; }
                RaisePropertyChanged("IsMuteMicrophoneEnabled");
            }
        }

        private AudioVideoSettingsViewModel _audioVideoVM;

        public AudioVideoSettingsViewModel AudioVideoVM
        {
            get { return _audioVideoVM; }
            set { _audioVideoVM = value; RaisePropertyChanged("AudioVideoVM"); }
        }

        private bool _isComputerAudioShared;
        /// <summary>
        /// Writes through to GlobalInstance.IsComputerAudioShared but does not touch live audio,
        /// which ComputerAudioShared handles.
        /// </summary>
        public bool IsComputerAudioShared
        {
            get { return _isComputerAudioShared; }
            set { _isComputerAudioShared = value; RaisePropertyChanged("IsComputerAudioShared"); GlobalInstance.IsComputerAudioShared = value; }
        }

        private bool _isVBPopUpVisible;

        public bool IsVBPopUpVisible
        {
            get { return _isVBPopUpVisible; }
            set { _isVBPopUpVisible = value; RaisePropertyChanged("IsVBPopUpVisible"); }
        }

        private bool _isChangeLayoutPopUpVisible;
        public bool IsChangeLayoutPopUpVisible
        {
            get { return _isChangeLayoutPopUpVisible; }
            set { _isChangeLayoutPopUpVisible = value; RaisePropertyChanged("IsChangeLayoutPopUpVisible"); }
        }

        string nextButtonText;

        public string NextButtonText
        {
            get { return nextButtonText; }
            set { nextButtonText = value; RaisePropertyChanged("NextButtonText"); }
        }

        private int _popUpCount=5;
        public int PopUpCount
        {
            get { return _popUpCount; }
            set { _popUpCount = value; RaisePropertyChanged("PopUpCount"); }
        }

        private int _popUpMaxCount;

        public int PopUpMaxCount
        {
            get { return _popUpMaxCount; }
            set { _popUpMaxCount = value; RaisePropertyChanged("PopUpMaxCount"); }
        }

        /// <summary>
        /// Any assignment, even of the same value, notifies both properties and calls
        /// Context.FullScreenChange.
        /// </summary>
        public bool IsFullScreen
        {
            get { return _isFullScreen; }
            set {
                _isFullScreen = value;
                RaisePropertyChanged(nameof(IsFullScreen));
                RaisePropertyChanged(nameof(FullScreenLabel));
                Context.FullScreenChange(_isFullScreen);
            }
        }

        private bool _isSelfViewVisible;

        public bool IsSelfViewVisible
        {
            get { return _isSelfViewVisible; }
            set { _isSelfViewVisible = value; RaisePropertyChanged("IsSelfViewVisible"); }
        }

        private bool _isPreviewToggled;

        public bool IsPreviewToggled
        {
            get { return _isPreviewToggled; }
            set { _isPreviewToggled = value; RaisePropertyChanged("IsPreviewToggled"); }
        }

        /// <summary>
        /// Like every command here, a new RelayCommand is built on each read.
        /// </summary>
        public ICommand ChangeLayoutViewCommand
        {
            get { return new RelayCommand(() => { ChangeLayoutViewMethod(); }); }
        }
        public ICommand SettingsViewCommand
        {
            get { return new RelayCommand(() => { SettingsViewMethod(); }); }
        }

        public ICommand VBViewCommand
        {
            get { return new RelayCommand(() => { VBViewMethod(); }); }
        }

        public ICommand CloseMoreOptionsCommand
        {
            get { return new RelayCommand(() => { CloseMoreOptionsMethod(); }); }
        }
        public ICommand FullScreenCommand
        {
            get { return new RelayCommand(() => { FullScreenMethod(); }); }
        }

        public ICommand ComputerAudioSharedCommand
        {
            get { return new RelayCommand(() => { ComputerAudioSharedMethod(); }); }
        }

        public ICommand NextDiscoverabilityPopUpCommand
        {
            get { return new RelayCommand(async () => { await Context.NextDiscoverabilityPopUpMethod(); }); }
        }

        public ICommand CloseDiscoverabilityCommand
        {
            get { return new RelayCommand(() => { Context.CloseDiscoverabilityMethod(); }); }
        }

        public ICommand PreviewToggleCommand
        {
            get { return new RelayCommand(() => { PreviewToggleMethod(); }); }
        }

        /// <summary>
        /// Calls Context.Preview without flipping IsPreviewToggled, unlike PreviewToggleCommand.
        /// </summary>
        public ICommand CheckPreviewToggleCommand
        {
            get { return new RelayCommand(() => { Context.Preview(); }); }
        }

        /// <summary>
        /// Applies the current IsComputerAudioShared without toggling it.
        /// </summary>
        public ICommand CheckComputerAudioSharedCommand
        {
            get { return new RelayCommand(() => { ComputerAudioShared(); }); }
        }

        /// <summary>
        /// Resolves GAUtility first, because the AudioVideoSettingsViewModel takes the same
        /// instance along with the dialog service.
        /// </summary>
        public MoreOptionsViewModel(IDialogService dialogService) : base(dialogService)
        {
            GAUtility = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<IServiceUtility>();
            AudioVideoVM = new AudioVideoSettingsViewModel(dialogService, GAUtility);
        }

        /// <summary>
        /// Re-assigning IsMuteMicrophoneEnabled from the global value raises its change and
        /// re-syncs the user profile. InitVidyoSettings runs before Reset.
        /// </summary>
        private void SettingsViewMethod()
        {
            this.Context.CloseMeetingRightSideView();
            IsSettingsViewVisible = true;
            IsChangeLayoutViewVisible = false;
            this.Context.IsMoreOptionsVisible = true;
            IsVBVisible = false;
            IsMuteMicrophoneEnabled = GlobalInstance.IsMuteMicrophoneEnabled;
            AudioVideoVM.InitVidyoSettings();
            AudioVideoVM.Reset();
            this.Context.HandleRightSideView(BottomPanleViews.Settings);
        }

        private void ChangeLayoutViewMethod()
        {
            this.Context.CloseMeetingRightSideView();
            IsSettingsViewVisible = false;
            IsChangeLayoutViewVisible = true;
            this.Context.IsMoreOptionsVisible = true;
            IsVBVisible = false;
            this.Context.HandleRightSideView(BottomPanleViews.ChangeLayout);
        }

        /// <summary>
        /// Tells Context that video settings opened and refreshes the background images before
        /// showing the panel. Preview is enabled only after HandleRightSideView has placed the
        /// panel.
        /// </summary>
        private void VBViewMethod()
        {
            this.Context.CloseMeetingRightSideView();
            this.Context.VideoSettingsOpenedMethod();
            Context.VirtualBackgroundVM.UpdateBackgroundImages();
            IsSettingsViewVisible = false;
            IsChangeLayoutViewVisible = false;
            this.Context.IsMoreOptionsVisible = true;
            IsVBVisible = true;
            this.Context.HandleRightSideView(BottomPanleViews.VB);
            this.Context.EnablePreviewInSettings();
        }

        /// <summary>
        /// Clears all three panel flags, then lets Context.MoreOptionsMethod handle the menu
        /// itself. BeginInvoke queues the file save, so closing does not wait for it, and nothing
        /// is saved when there is no Application.
        /// </summary>
        public void CloseMoreOptionsMethod()
        {
            IsSettingsViewVisible = false;
            IsChangeLayoutViewVisible = false;
            IsVBVisible = false;
            this.Context.MoreOptionsMethod();
            Application.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                await GAUtility.SaveLocalFile();
            }));
        }

        /// <summary>
        /// Saves only while the settings panel is open; otherwise the call has no effect.
        /// </summary>
        public void SaveMicSpeaker()
        {
            if (IsSettingsViewVisible)
            {
                Application.Current?.Dispatcher.BeginInvoke(new Action(async () =>
                {
                    await GAUtility.SaveLocalFile();
                }));
            }
        }

        private void FullScreenMethod()
        {
            this.Context.FullScreenMethod();
        }
        /// <summary>
        /// Flipping the property already updates GlobalInstance; the call below then applies the
        /// new value.
        /// </summary>
        private void ComputerAudioSharedMethod()
        {
            IsComputerAudioShared = !IsComputerAudioShared;
            ComputerAudioShared();
        }

        /// <summary>
        /// Stores the flag globally again. It asks Context to enable or disable computer audio only
        /// while sharing is on; otherwise the choice just waits in GlobalInstance.
        /// </summary>
        private void ComputerAudioShared()
        {
            GlobalInstance.IsComputerAudioShared = this.IsComputerAudioShared;
            if (GlobalInstance.SharingOn)
            {
                Context.EnableOrDisableComputerAudio();
            }
        }

        /// <summary>
        /// Flips IsPreviewToggled and calls Context.Preview whatever the new value.
        /// </summary>
        public void PreviewToggleMethod()
        {
            IsPreviewToggled = !IsPreviewToggled;
            Context.Preview();
        }
    }
}
