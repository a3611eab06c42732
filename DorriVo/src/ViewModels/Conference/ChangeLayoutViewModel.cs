/*
 * Backs the in-call layout settings panel: switching between gallery and active-speaker views,
 * changing tiles per page, hiding participants without video, and entering or leaving manual
 * audio-only mode. Most actions go through Context and the conference layout it returns, and many
 * of them return early when that layout is null. Tile-count edits are throttled: the
 * MaxTilesPerPage setter queues a marker, and a one-second Windows Forms timer applies the current
 * text value once per marker. ResetOptionsAtMeetingStart starts that timer and Clean stops it.
 * Commands build a new RelayCommand on each read and call the methods that hold the logic.
 */
using System.Collections;

namespace NORVITRO.ViewModels.Conference
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Ioc;
    using GalaSoft.MvvmLight.Messaging;
    using DorriVo.Common;
    using DorriVo.Common.Properties;
    using DorriVo.ModelLayer.Conference.Interfaces;
    using NORVITRO.Services.Interfaces;
    using NORVITRO.Core;
    using System.Windows.Controls.Primitives;
    using DorriVo.Entities.Enums;
    using DorriVo.Constant;
    using DorriVo.Entities.Messages;
    using DorriVo.MediaEngine.Conference;
    using ViewModels.Conference.Customlayout;

    public class ChangeLayoutViewModel : BaseViewModel
    {
        /// <summary>
        /// Set when manual audio-only starts while self video is already muted, so leaving
        /// audio-only does not turn the camera back on; it is cleared on leaving and in Clean.
        /// </summary>
        private bool _wasSelfMuted;
        private readonly IParticipantsMap _participantMap;
        /// <summary>
        /// Windows Forms timer, so Tick runs on the UI message loop; each tick consumes one pending
        /// entry of _renderQueue through SetMaxTilesPerPage.
        /// </summary>
        private readonly System.Windows.Forms.Timer _renderingTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Holds only marker values; its count is the number of pending tile updates, at most three
        /// because of RenderEnqueue.
        /// </summary>
        private readonly Queue _renderQueue = new Queue();
        /// <summary>
        /// Several setters and most methods dereference Context without a null check, so it must be
        /// set before they run.
        /// </summary>
        public ILayoutContext Context { get; set; }

        /// <summary>
        /// Snapshot taken by CurrentLayoutName; HideShowVideoParticipantsMethod reads it to decide
        /// whether to force gallery view.
        /// </summary>
        public LayoutType CurrentLayout { get; set; }

        /// <summary>
        /// Flipped on each call to SwitchAudioOnlyModeMethod that is not blocked by sharing, and
        /// decides whether that call enters or leaves manual audio-only.
        /// </summary>
        public bool IsManualAudioOnly { get; set; }

        public uint CurrentTiles { get; set; }

        public IServiceUtility GAUtility { get; }

        #region IsSwitchAudioOnlyModeVisible

        private bool _isSwitchAudioOnlyModeVisible = true;

        /// <summary>Gets or sets a value indicating whether is switch audio only mode visible.</summary>
        /// <value><c>true</c> if is switch audio only mode visible; otherwise, <c>false</c>.</value>
        public bool IsSwitchAudioOnlyModeVisible
        {
            get
            {
                return this._isSwitchAudioOnlyModeVisible;
            }

            set
            {
                _isSwitchAudioOnlyModeVisible = value;
                this.RaisePropertyChanged(() => this.IsSwitchAudioOnlyModeVisible);
            }
        }

        #endregion IsSwitchAudioOnlyModeVisible

        private LayoutType _selectedLayoutType = LayoutType.GalleryView;

        /// <summary>Gets or sets the type of the selected layout.</summary>
        /// <value>The type of the selected layout.</value>
        public LayoutType SelectedLayoutType
        {
            get
            {
                return this._selectedLayoutType;
            }

            set
            {
                this._selectedLayoutType = value;
                this.RaisePropertyChanged(() => this.SelectedLayoutType);
            }
        }

        private string _maxTilesPerPage;

        /// <summary>Gets or sets the maximum tiles per page.</summary>
        /// <value>The maximum tiles per page.</value>
        public string MaxTilesPerPage
        {
            get
            {
                return this._maxTilesPerPage;
            }

            set
            {
                this._maxTilesPerPage = value;
                this.RaisePropertyChanged(() => this.MaxTilesPerPage);
                // Queues a render marker instead of applying the value at once; a later timer tick
                // parses MaxTilesPerPage and pushes it to the layout, so rapid changes lead to
                // only a few layout updates.
                RenderEnqueue();
            }
        }

        private string _maxTiles = BaseGlobalVariables.Instance.MaxTilesPerPage.ToString();

        /// <summary>Gets or sets the maximum tiles.</summary>
        /// <value>The maximum tiles.</value>
        public string MaxTiles
        {
            get
            {
                return this._maxTiles;
            }

            set
            {
                this._maxTiles = value;
                this.RaisePropertyChanged(() => this.MaxTiles);
            }
        }

        private bool _isHideNonVideoParticipantsVisible = true;
        /// <summary>Gets or sets a value indicating whether the option to hide non-video participants is visible.</summary>
        /// <value><c>true</c> if the option is visible; otherwise, <c>false</c>.</value>
        public bool IsHideNonVideoParticipantsVisible
        {
            get
            {
                // The stored flag is ANDed with the config option on every read and written back.
                // When the option is off or AppConfig is null, the field becomes false and stays
                // false until the setter assigns it again.
                this._isHideNonVideoParticipantsVisible = this._isHideNonVideoParticipantsVisible && GlobalInstance.AppConfig?.isHideVideoOptionEnabled == true;
                return this._isHideNonVideoParticipantsVisible;
            }

           set
            {
                this._isHideNonVideoParticipantsVisible = value;
                this.RaisePropertyChanged(() => this.IsHideNonVideoParticipantsVisible);
            }
        }

        private bool _hideNonVideoParticipants;
        /// <summary>Gets or sets a value indicating whether non-video participants are hidden.</summary>
        /// <value><c>true</c> if non-video participants are hidden; otherwise, <c>false</c>.</value>
        public bool HideNonVideoParticipants
        {
            get
            {
                return this._hideNonVideoParticipants;
            }

            set
            {
                this._hideNonVideoParticipants = value;
                this.RaisePropertyChanged(() => this.HideNonVideoParticipants);
                // Participant tiles are refreshed only when the participant list is showing or the
                // participants map has entries, and only when a layout exists.
                if (Context.IsShowParticipants || _participantMap.Any())
                {
                    _layout?.UpdateView(string.Empty, CustomLayoutUpdateType.UpdateParticipants);
                }

                // The audio-only switch is hidden while non-video participants are hidden;
                // EnableManualAudioOnlyForCustomLayout does the reverse and hides the hide option.
                IsSwitchAudioOnlyModeVisible = !_hideNonVideoParticipants;
                HideShowNonVideoParticipantsLabel = _hideNonVideoParticipants ? Resources.lblShowNonVideoPtps : Resources.lblHideNonVideoPtps;
                // Re-renders the speaking label for the current speaker and passes featureToggled
                // as true.
                DisplaySpeakingLabel(Context.SpeakingParticipantId, false, true);
            }
        }

        private bool _isAudienceMode;

        public bool IsAudienceMode
        {
            get
            {
                return this._isAudienceMode;
            }

            set
            {
                this._isAudienceMode = value;
                this.RaisePropertyChanged(() => this.IsAudienceMode);
            }
        }

        /// <summary>
        /// A property, not a field: each read asks Context again, so the layout can become null
        /// between two reads.
        /// </summary>
        private IConferenceLayout _layout
        {
            get
            {
                return Context.GetLayoutContext();
            }
        }

        private bool _isChangeTilesEnabled;

        /// <summary>Gets or sets a value indicating whether this instance is change tiles enabled.</summary>
        /// <value><c>true</c> if this instance is change tiles enabled; otherwise, <c>false</c>.</value>
        public bool IsChangeTilesEnabled
        {
            get
            {
                return this._isChangeTilesEnabled;
            }

            set
            {
                this._isChangeTilesEnabled = value;
                this.RaisePropertyChanged(() => this.IsChangeTilesEnabled);
            }
        }

        private bool _isDisableSlider;

        public bool IsDisableSlider
        {
            get
            {
                return this._isDisableSlider;
            }

            set
            {
                this._isDisableSlider = value;
                this.RaisePropertyChanged(() => this.IsDisableSlider);
            }
        }

        #region HideShowNonVideoParticipantsLabel

        private string _hideShowNonVideoParticipantsLabel = DorriVo.Common.Properties.Resources.lblHideNonVideoPtps;

        /// <summary>Gets or sets the hide show non video participants label.</summary>
        /// <value>The hide show non video participants label.</value>
        public string HideShowNonVideoParticipantsLabel
        {
            get
            {
                return this._hideShowNonVideoParticipantsLabel;
            }

            set
            {
                this._hideShowNonVideoParticipantsLabel = value;
                this.RaisePropertyChanged(() => this.HideShowNonVideoParticipantsLabel);
            }
        }

        #endregion HideShowNonVideoParticipantsLabel

        #region Audio-Only related properties

        private bool _isLayoutSettingsPopupOpened;

        public bool IsLayoutSettingsPopupOpened
        {
            get
            {
                return _isLayoutSettingsPopupOpened;
            }

            set
            {
                _isLayoutSettingsPopupOpened = value;
                this.RaisePropertyChanged(() => this.IsLayoutSettingsPopupOpened);
            }
        }

        private bool _isAudioOnlyMode;

        public bool IsAudioOnlyMode
        {
            get
            {
                return _isAudioOnlyMode;
            }

            set
            {
                _isAudioOnlyMode = value;
                this.RaisePropertyChanged(() => this.IsAudioOnlyMode);
                // Every change to audio-only mode also refreshes the share label through Context.
                Context.UpdateShareLabelForAudioOnly();
            }
        }

        private bool _shouldShowAudioOnlyBanner;

        public bool ShouldShowAudioOnlyBanner
        {
            get
            {
                return _shouldShowAudioOnlyBanner;
            }

            set
            {
                _shouldShowAudioOnlyBanner = value;
                this.RaisePropertyChanged(() => this.ShouldShowAudioOnlyBanner);
            }
        }

        private bool _isAudioOnlyAtNetworkSwitch;

        public bool IsAudioOnlyAtNetworkSwitch
        {
            get
            {
                return _isAudioOnlyAtNetworkSwitch;
            }

            set
            {
                _isAudioOnlyAtNetworkSwitch = value;
                this.RaisePropertyChanged(() => this.IsAudioOnlyAtNetworkSwitch);
            }
        }

        private bool _isManualAudioOnlyModeEnabled;

        public bool IsManualAudioOnlyModeEnabled
        {
            get
            {
                return _isManualAudioOnlyModeEnabled;
            }

            set
            {
                _isManualAudioOnlyModeEnabled = value;
                this.RaisePropertyChanged(() => this.IsManualAudioOnlyModeEnabled);
            }
        }

        #endregion

        protected string GetGASuccessLable
        {
            // Label used on GA events: the breakout-room success label when the user is in a
            // breakout room, otherwise the general success label.
            get { return Context.IsUserInBreakout ? GAConstants.GA_SuccessBreakoutRoom : GAConstants.GA_Success; }
        }

        public ChangeLayoutViewModel(IMeetingDialogService dialogService) : base(dialogService)
        {
            // Both dependencies come from the MVVM Light default container and must be registered
            // there before this view model is built.
            GAUtility = SimpleIoc.Default.GetInstance<IServiceUtility>();
            _participantMap = SimpleIoc.Default.GetInstance<IParticipantsMap>();
        }

        /// <summary>Gets the gallery view layout command.</summary>
        /// <value>The gallery view layout command.</value>
        public ICommand GalleryViewLayoutCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await GalleryViewLayoutMethod();
                });
            }
        }

        /// <summary>
        /// ChangeLayoutMethod applies whatever SelectedLayoutType already holds. When it refuses,
        /// the selection is set back to active-speaker view.
        /// </summary>
        private async Task GalleryViewLayoutMethod()
        {
            if (!await ChangeLayoutMethod())
            {
                SelectedLayoutType = LayoutType.ActiveSpeakerView;
            }
        }

        /// <summary>Gets the speaker view layout command.</summary>
        /// <value>The speaker view layout command.</value>
        public ICommand SpeakerViewLayoutCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await SpeakerViewLayoutMethod();
                });
            }
        }

        /// <summary>
        /// Works like GalleryViewLayoutMethod, but a refusal sets the selection back to gallery
        /// view.
        /// </summary>
        private async Task SpeakerViewLayoutMethod()
        {
            if (!await ChangeLayoutMethod())
            {
                SelectedLayoutType = LayoutType.GalleryView;
            }
        }

        public ICommand ChangeLayoutCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await ChangeLayoutMethod();
                });
            }
        }

        /// <summary>Changes the layout method.</summary>
        private async Task<bool> ChangeLayoutMethod()
        {
            // Returns false after showing a dialog when the switch is blocked, and true once the
            // layout is applied. The first gate is LayoutToggleAllowed, which returns a non-empty
            // message when switching is not allowed.
            var dialogMessage = this.LayoutToggleAllowed();
            if (!string.IsNullOrEmpty(dialogMessage))
            {
                await DialogService.ShowOkDialog(dialogMessage, Resources.DorriVoTitle);
                return false;
            }

            // The second gate covers only a non-gallery target when not sharing or when in
            // audio-only mode. With two or fewer participants the switch is refused, and the
            // dialog text depends on the hide setting; e.g. active speaker, 2 participants, hiding
            // off gives OtherLayoutMessage and false.
            if (CheckLayoutAndSharingOn(SelectedLayoutType))
            {
                if (!HideNonVideoParticipants && Context.GetParticipantCount() <= 2)
                {
                    await DialogService.ShowOkDialog(Resources.OtherLayoutMessage, Resources.DorriVoTitle);
                    return false;
                }

                if (HideNonVideoParticipants && Context.GetParticipantCount() <= 2)
                {
                    await DialogService.ShowOkDialog(Resources.HideNonVideoMessage, Resources.DorriVoTitle);
                    return false;
                }
            }

            // CurrentLayoutName runs again after the change, so CurrentLayout and CurrentTiles
            // describe the new layout.
            this.ChangeLayout(this.SelectedLayoutType);
            this.CurrentLayoutName();
            return true;
        }

        /// <summary>Changes the layout.</summary>
        /// <param name="layout">The layout.</param>
        public void ChangeLayout(LayoutType layout = LayoutType.None, uint maxTiles = 0, bool resetTiles = true)
        {
            // Returns without any change when IsChangeLayoutValidation reports a blocking state,
            // which includes a null layout.
            if (IsChangeLayoutValidation(layout))
            {
                return;
            }

            // With resetTiles false, CurrentLayout and CurrentTiles keep their earlier snapshot.
            if (resetTiles)
            {
                CurrentLayoutName();
            }
            // Whiteboard sharing forces gallery view. Otherwise the selection changes only when
            // gallery is requested.
            SelectedLayoutType = Context.IsWhiteBoardShared || layout == LayoutType.GalleryView ? LayoutType.GalleryView : SelectedLayoutType;
            // While a whiteboard is shared, the requested tile count is capped at the current one:
            // current 4 and requested 9 gives 4, while requested 0 stays 0.
            maxTiles = Context.IsWhiteBoardShared && this._layout.GetCurrentMaxTiles() < maxTiles ? this._layout.GetCurrentMaxTiles() : maxTiles;
            IsLayoutSettingsPopupOpened = false;
            Context.GetLayoutContext().ChangeLayout(layout, maxTiles);
            // Writing MaxTilesPerPage also queues a render marker, so the next timer tick applies
            // this value to the layout again.
            MaxTilesPerPage = Context.MaxParticipantsList().ToString();

            if (Context.IsWhiteBoardShared)
            {
                Context.UpdateLayoutBigTileMode();
            }
            // The tile slider is disabled during whiteboard sharing and in active-speaker view.
            IsDisableSlider = Context.IsWhiteBoardShared || SelectedLayoutType == LayoutType.ActiveSpeakerView;
        }

        /// <summary>
        /// True means block: remote sharing in active-speaker view outside audio-only, a whiteboard
        /// shared while no layout is requested, or no layout at all.
        /// </summary>
        private bool IsChangeLayoutValidation(LayoutType layout)
        {
            return (GlobalInstance.RemoteSharingOn && SelectedLayoutType == LayoutType.ActiveSpeakerView && !IsAudioOnlyMode)
                || (this.Context.IsWhiteBoardShared && layout == LayoutType.None) || this._layout == null;
        }

        #region Audio-Only Project Methods

        /// <summary>True - If current sharing option can be work with both Presenter and Sharer Layout, False - if not.</summary>
        /// <param name="layout"></param>
        /// <returns></returns>
        private bool CheckLayoutAndSharingOn(LayoutType layout)
        {
            // A Participant E2E audio-only switch
            // can happen even when sharing on
            return (!Context.IsSharing || IsAudioOnlyMode) && !(layout == LayoutType.GalleryView); //while sharing the screen change layout option should be disabled
        }

        public ICommand IncreaseMaxTilesCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    IncreaseMaxTilesMethod();
                });
            }
        }

        public void IncreaseMaxTilesMethod()
        {
            // A null layout yields 0, and the following check stops there. A tile is added only
            // below the global maximum and, while a whiteboard is shared, also below the
            // whiteboard maximum; e.g. maxima 9 and 4 with a whiteboard at 4 tiles gives no
            // change.
            uint maxTiles = this._layout?.GetCurrentMaxTiles() ?? 0;
            if (_layout != null && maxTiles < GlobalInstance.MaxTilesPerPage)
            {
                if (!Context.IsWhiteBoardShared || maxTiles < GlobalInstance.WhiteBoardMaxTilesPerPage)
                {
                    this._layout.SetMaxTilesPerPage(maxTiles + 1);
                    // The GA event reads the tile count after the increase.
                    TrackGAEventForTilesChange();
                }
            }
        }

        private LayoutType GetLayout
        {
            // Returns the layout opposite to SelectedLayoutType: gallery when anything else is
            // selected, and active speaker when gallery is selected.
            get { return SelectedLayoutType != LayoutType.GalleryView ? LayoutType.GalleryView : LayoutType.ActiveSpeakerView; }
        }

        /// <summary>True returns dialog message, False returns empty.</summary>
        /// <returns></returns>
        private string LayoutToggleAllowed()
        {
            var message = string.Empty;

            // Any sharing blocks the toggle unless audio-only mode is on; the sharing flags are
            // logged for diagnosis.
            if (Context.IsAnySharingGoingOn && !IsAudioOnlyMode)
            {
                message = Resources.ShareScreenLayoutMessage;
                Logger.Instance.Info(_entityIdentification,
                    $"GlobalInstance.SharingOn => {GlobalInstance.SharingOn} GlobalInstance.RemoteSharingOn => {GlobalInstance.RemoteSharingOn} IsScreenShared => {Context.IsScreenShared} IsWhiteBoardShared => {Context.IsWhiteBoardShared}");
            }
            else if (HideNonVideoParticipants && Context.CamerasCount <= 2 && this.GetLayout != LayoutType.GalleryView)
            {
                // Reached when hiding non-video participants with two or fewer cameras while
                // GetLayout is not gallery, which by GetLayout's mapping means gallery is the
                // current selection.
                message = Resources.HideNonVideoDialog;
            }

            return message;
        }

        #endregion Audio-Only Project Methods

        public ICommand DecreaseMaxTilesCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    DecreaseMaxTilesMethod();
                });
            }
        }

        public void DecreaseMaxTilesMethod()
        {
            if (_layout == null)
            {
                return;
            }

            // Stops at the configured minimum; e.g. minimum 1 and current 1 leaves the count
            // unchanged.
            if (this._layout.GetCurrentMaxTiles() <= GlobalInstance.AppConfig.MinTilesPerPage)
            {
                return;
            }

            this._layout.SetMaxTilesPerPage(this._layout.GetCurrentMaxTiles() - 1);
            // Unlike TrackGAEventForTilesChange, this event carries no label.
            GAUtility.TrackGAEvent(
                Eventcategory: GAConstants.GA_InsideCall,
                Eventaction: string.Format(GAConstants.GA_NumberOfTiles, this._layout.GetCurrentMaxTiles()));
        }

        public void DisplaySpeakingLabel(string participantId, bool left = false, bool featureToggled = false)
        {
            _layout?.DisplaySpeakingLabel(participantId, left, featureToggled);
        }

        public void CurrentLayoutName()
        {
            // Leaves the snapshot untouched while Context.IsOverride is set or no layout exists.
            if (_layout == null || Context.IsOverride)
            {
                return;
            }

            this.CurrentLayout = this._layout.GetLayoutType();
            this.CurrentTiles = this._layout.GetCurrentMaxTiles();
        }

        /// <summary>
        /// The timer calls this with default arguments, so ticks neither refresh the view nor log
        /// to GA.
        /// </summary>
        public void SetMaxTilesPerPage(bool updateView = false, bool logGA = false)
        {
            if (_layout == null)
            {
                return;
            }

            // Runs only when a render marker is pending, and each call consumes exactly one.
            if (_renderQueue.Count == 0)
            {
                return;
            }

            if (_renderQueue.Count >0)
            {
                _renderQueue.Dequeue();
            }
            // Only the integer part is used; e.g. "6.7" becomes "6".
            var sMaxTilesPerPage = this.MaxTilesPerPage;
            if (MaxTilesPerPage.Contains("."))
            {
                var split = MaxTilesPerPage.Split('.');
                sMaxTilesPerPage = split[0];
            }

            // A failed parse leaves 0, which falls into the out-of-range branch. Any value outside
            // 1 to the global maximum is replaced by that maximum; e.g. "0" or "abc" with a
            // maximum of 9 sets 9.
            uint.TryParse(sMaxTilesPerPage, out uint maxTilesPerPage);
            if (maxTilesPerPage < 1 || maxTilesPerPage > GlobalInstance.MaxTilesPerPage)
            {
                this._layout?.SetMaxTilesPerPage(GlobalInstance.MaxTilesPerPage);
            }
            else
            {
                this._layout?.SetMaxTilesPerPage(maxTilesPerPage);
            }

            UpdateView(updateView, logGA);
        }

        private void UpdateView(bool updateView = false, bool logGA = false)
        {
            if (logGA)
            {
                TrackGAEventForTilesChange();
            }

            if (updateView)
            {
                // Refreshes participant tiles after the new count is set.
                this._layout.UpdateView(string.Empty,
                    CustomLayoutUpdateType.UpdateParticipants);
            }
        }

        private void TrackGAEventForTilesChange()
        {
            // Logs the tile count now on the layout, using the breakout-aware success label.
            GAUtility.TrackGAEvent(Eventcategory: GAConstants.GA_InsideCall,
                Eventaction: string.Format(GAConstants.GA_NumberOfTiles, this._layout.GetCurrentMaxTiles()),
                eventlabel: GetGASuccessLable);
        }

        /// <summary>Resets the non video participants.</summary>
        public async Task ResetNonVideoParticipantsAsync()
        {
            // Acts only while hiding is on. The call passes no parameter, so
            // HideShowVideoParticipantsMethod flips the flag to false and stores that globally.
            if (HideNonVideoParticipants)
            {
                await HideShowVideoParticipantsMethod();
            }
        }

        public void CleanUp(bool isUseCustomLayout)
        {
            // The global selection is cleared first, so HideNonVideoParticipants ends false
            // whatever isUseCustomLayout is; the setter still runs its refresh steps.
            GlobalInstance.IsHideNonVideoParticipantsSelected = false;
            SelectedLayoutType = LayoutType.GalleryView;
            HideNonVideoParticipants = GlobalInstance.IsHideNonVideoParticipantsSelected && isUseCustomLayout;
        }

        /// <summary>Resets the options at meeting start.</summary>
        public void ResetOptionsAtMeetingStart()
        {
            // Restores the hide option from the global value, which
            // HideShowVideoParticipantsMethod writes and CleanUp clears.
            HideNonVideoParticipants = GlobalInstance.IsHideNonVideoParticipantsSelected;
            IsSwitchAudioOnlyModeVisible = !HideNonVideoParticipants;
            // Starts the one-second tick that applies queued tile-count changes.
            StartRenderingTimer(1000);
            IsChangeTilesEnabled = true;
        }

        #region Audio-only

        #region SwitchAudioOnlyMode

        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        { EntityName = nameof(ChangeLayoutViewModel) };

        public ICommand SwitchAudioOnlyModeCommand
        {
            get
            {
                return new RelayCommand<object>(async (o) =>
                {
                    await SwitchAudioOnlyModeMethod(o);
                });
            }
        }

        /// <param name="param">Any string sent from xaml for audio only and null for right-panel audio only toggle(for changes)</param>
        public async Task SwitchAudioOnlyModeMethod(object param = null, bool networkSwitch = false)
        {
            // A Popup passed from the view is closed first; below it still counts as a non-string
            // parameter.
            if (param is Popup popup)
            {
                popup.IsOpen = false;
            }

            // While sharing blocks the switch, only IsAudioOnlyMode changes: it flips when a
            // parameter is given and stays as it is for null. Manual state is left alone.
            if (Context.IsSharingOnAudioOnlySwitch())
            {
                IsAudioOnlyMode = param == null ? IsAudioOnlyMode : !IsAudioOnlyMode;
                return;
            }

            // Each call that gets past the sharing check toggles manual audio-only, so calls
            // alternate between entering and leaving.
            IsManualAudioOnly = !IsManualAudioOnly;
            Logger.Instance.Info(_entityIdentification,
                $"Switch AudioOnlyMode to {IsManualAudioOnly}, NetworkSwitched to Good: {networkSwitch}, Switched to AudioOnlyMode during Poor network: {IsAudioOnlyAtNetworkSwitch}");

            // IsAudioOnlyMode flips for null, empty or non-string parameters; a non-empty string
            // leaves it unchanged.
            if (string.IsNullOrEmpty(param as string))
            {
                IsAudioOnlyMode = !IsAudioOnlyMode;
            }

            if (IsManualAudioOnly)
            {
                await EnableManualAudioOnlyForCustomLayout();
                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_InsideCallAudioOnlyMode, GetGASuccessLable);
            }
            else
            {
                // Calls VideoMethod, the same call made on entry when the camera was on. It
                // happens only when the user had not self-muted before entry, the camera is off
                // now, and this exit is not a network switch.
                if (IsVideoToggleRequiredOnAudioOnly(networkSwitch))
                {
                    await Context.VideoMethod();
                }

                // Undoes the entry steps: the self-video button and hide option come back, and
                // remote video streams are unmuted.
                _wasSelfMuted = false;
                Context.IsSelfVideoMuteButtonEnabled = true;
                IsManualAudioOnlyModeEnabled = false;
                IsHideNonVideoParticipantsVisible = true;
                IsAudioOnlyAtNetworkSwitch = false;
                TaltalixCallWrapper.GetInstance().MuteAllRemoteVideoStreams(false);

                // Whiteboard sharing is rechecked only when no remote sharing is on.
                if (!GlobalInstance.RemoteSharingOn)
                {
                    await Context.CheckForWhiteBoardSharing(true);
                }

                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_InsideCallAudioOnlyModeDisable, GetGASuccessLable);
            }

            // Both branches end by notifying Context of the manual audio-only change.
            Context.ManualAudioOnlyModeInvoke();
        }

        /// <summary>Checks if camera-off is needed when manual Audio-only is invoked.</summary>
        /// <param name="networkSwitch">Is audio-only on switching to bad network.</param>
        /// <returns></returns>
        private bool IsVideoToggleRequiredOnAudioOnly(bool networkSwitch)
        {
            // True only when all three hold: no self-mute before entry, camera off now, and not a
            // network switch.
            return !_wasSelfMuted && !Context.CameraStatus && !networkSwitch;
        }

        private async Task EnableManualAudioOnlyForCustomLayout()
        {
            Context.UpdatePootNetworkFlag();
            // Remembers an existing self-mute so that leaving audio-only does not turn the camera
            // back on.
            if (Context.SelfMuteVideo)
            {
                _wasSelfMuted = true;
            }

            IsManualAudioOnlyModeEnabled = true;
            Context.IsSelfVideoMuteButtonEnabled = false;
            IsHideNonVideoParticipantsVisible = false;

            // VideoMethod is called only when the camera is currently on.
            if (Context.CameraStatus)
            {
                await Context.VideoMethod();
            }

            // A whiteboard shared by another participant is stopped through a Messenger
            // notification, and then video size parameters are recomputed.
            if (Context.IsWhiteBoardShared && Context.ShareParticipantId != Context.CurrentParticipantURI)
            {
                Messenger.Default.Send(new NotificationMessageForConference("StopWhiteBoard"));
                Context.SetVideoSizeParams();
            }

            // Remote video streams stay muted until the leave path in SwitchAudioOnlyModeMethod
            // unmutes them.
            TaltalixCallWrapper.GetInstance().MuteAllRemoteVideoStreams(true);
        }

        #endregion SwitchAudioOnlyMode

        #region Switch LV/SV

        /// <summary>Gets the switch lv command.</summary>
        /// <value>The switch lv command.</value>
        public ICommand HideShowVideoParticipantsCommand
        {


            get
            {
                return new RelayCommand<object>(async (o) =>
                {
                    await HideShowVideoParticipantsMethod(o);
                });
            }
        }

        /// <summary>Switches the lv method.</summary>
        public async Task HideShowVideoParticipantsMethod(object param = null)
        {
            
            // The flag flips for null, empty or non-string parameters; a non-empty string keeps
            // the current value and only applies it again.
            if (string.IsNullOrEmpty(param as string))
            {
                HideNonVideoParticipants = !HideNonVideoParticipants;
            }

            IsLayoutSettingsPopupOpened = false;
            // Stores the choice globally so that ResetOptionsAtMeetingStart can restore it.
            GlobalInstance.IsHideNonVideoParticipantsSelected = HideNonVideoParticipants;
            CurrentLayoutName();
            // With hiding on and two or fewer cameras, any non-gallery layout is switched to
            // gallery; e.g. active speaker with 2 cameras becomes gallery.
            if (HideNonVideoParticipants && Context.CamerasCount <= 2 && CurrentLayout != LayoutType.GalleryView)
            {
                this.ChangeLayout(LayoutType.GalleryView);
            }

            GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, HideNonVideoParticipants ? GAConstants.GA_HideNonVideoParticipants : GAConstants.GA_ShowNonVideoParticipants, GetGASuccessLable);

            // After logging the event, awaits SaveLocalFile on the GA utility.
            await GAUtility.SaveLocalFile();
        }

        #endregion Switch LV/SV

        public ICommand CloseLayoutCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CloseLayoutMethod();
                });
            }
        }

        public ICommand BackLayoutCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    BackLayoutMethod();
                });
            }
        }

        private void CloseLayoutMethod()
        {
            Context.CloseMoreOptionsMethod();
        }

        private void BackLayoutMethod()
        {
            Context.BackMoreOptionsMethod();
        }

        private void StartRenderingTimer(int duration)
        {
            if (_renderingTimer == null)
            {
                return;
            }

            // Stops any running cycle, then sets the interval in milliseconds and starts the timer
            // again.
            StopRenderingTimer();
            _renderingTimer.Interval = duration;
            _renderingTimer.Tick += OnRenderingTimer_Tick;
            _renderingTimer.Start();
        }

        private void StopRenderingTimer()
        {
            if (_renderingTimer != null)
            {
                _renderingTimer.Stop();
            }
        }

        private void OnRenderingTimer_Tick(object sender, EventArgs e)
        {
            // Applies at most one pending tile change per tick.
            SetMaxTilesPerPage();
        }

        private void RenderEnqueue()
        {
            // Enqueuing is skipped once three markers are pending. For example, ten rapid changes
            // leave three markers, and each tick applies the latest MaxTilesPerPage text, not a
            // queued value.
            if (_renderQueue.Count > 2)
            {
                return;
            }
            _renderQueue.Enqueue(1);
        }
        #endregion

        public void Clean()
        {
            // Resets audio-only state and the self-mute memory, then stops the render timer;
            // layout and hide settings are left to CleanUp.
            this.IsManualAudioOnly = false;
            this._wasSelfMuted = false;
            this.ShouldShowAudioOnlyBanner = false;
            this.IsManualAudioOnlyModeEnabled = false;
            this.IsAudioOnlyMode = false;
            StopRenderingTimer();
        }
    }
}
