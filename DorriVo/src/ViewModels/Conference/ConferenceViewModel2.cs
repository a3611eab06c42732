/*
 * Tracks the remote participants, cameras and window shares of a conference call and keeps a
 * custom tile layout in step with them. The overridden connector callbacks (join, leave, camera,
 * share, loudest speaker, microphone state) update in-memory collections under per-collection
 * mutexes and then ask the IConferenceLayout to update its view. The layout calls back through the
 * ILayoutContext members to read that state. It also binds native view handles to cameras through
 * CameraToViewAssignmentManager, using delegates that call the connector wrapper. Layout state is
 * created in ConferenceLoadedMethod and torn down in the host view's Unloaded handler, so most
 * layout calls made outside that window find _layout null and do nothing. Timers suppress layout
 * updates for a short while after share or leave changes, expire reactions and poll debug
 * statistics, and direct-call caller details arrive through the messenger.
 */
using GalaSoft.MvvmLight.CommandWpf;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs.Conference;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Structs;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using DorriVo.MediaEngine;
using DorriVo.MediaEngine.Conference;
using DorriVo.ModelLayer.Conference;
using NORVITRO.ModelLayer.Conference.DTOs;
using Connector.Model;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using NORVITRO.Core;
using NORVITRO.Services;
using NORVITRO.ViewModels.Conference.Customlayout;
using NORVITRO.Views.Conference;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;

namespace NORVITRO.ViewModels.Conference
{
    public class ConferenceViewModel2 : ConferenceViewModel, ILayoutContext
    {
        /// <summary>
        /// Each mutex guards one group of collections: remote cameras, the participant list and
        /// map, the window shares, and the active speaker list. The string passed to WaitOne and
        /// ReleaseMutex is only a caller label.
        /// </summary>
        private readonly CustomMutex _remotecameramutex = new CustomMutex();
        private readonly CustomMutex _participantmutex = new CustomMutex();
        private readonly CustomMutex _windowsharemutex = new CustomMutex();
        private readonly CustomMutex _dynamicParticipantmutex = new CustomMutex();
        /// <summary>
        /// Remote participant ids, kept in step with _participantsMap by UpdateParticipantMap and
        /// OnParticipantLeft. The local participant is held separately in _localParticipant and
        /// never appears in either collection.
        /// </summary>
        private readonly List<string> _participants = new List<string>();
        private readonly Dictionary<string, IDorriVoParticipant> _participantsMap = new Dictionary<string, IDorriVoParticipant>();
        /// <summary>
        /// One camera per participant id; a second camera for an id already present is ignored by
        /// AddParticipantCameras.
        /// </summary>
        private readonly Dictionary<string, ITaltalixRemoteCamera> _participantCameras = new Dictionary<string, ITaltalixRemoteCamera>();
        /// <summary>
        /// Share ids with the most recently added share first; GetRemoteWindowShare reads First, so
        /// the newest share is the one rendered. The dictionary below holds the share objects for
        /// the same ids and is always changed together with this list.
        /// </summary>
        private readonly LinkedList<string> _participantWindowSharesOrdered = new LinkedList<string>();
        private readonly Dictionary<string, IDorriVoRemoteWindowShare> _participantWindowShares = new Dictionary<string, IDorriVoRemoteWindowShare>();
        /// <summary>
        /// uint.MaxValue means no limit has been received yet; it is restored on unload and handed
        /// to RemoteCameraProvider unless manual audio-only mode forces zero.
        /// </summary>
        private uint _maxRemoteCameras = uint.MaxValue;
        /// <summary>
        /// The WinForms timer (System.Windows.Forms is imported) used as a one-shot by
        /// StartRenderingTimer; its Tag carries the CustomLayoutRenderStopType that decides what
        /// happens when it fires.
        /// </summary>
        private readonly Timer _renderingTimerStop = new Timer();
        private ConferenceLayoutView _conferenceHostView = null;
        private IDorriVoParticipant _localParticipant = null;
        private CameraToViewAssignmentManager _cameraToViewAssignmentManager;
        private IConferenceLayout _layout;
        /// <summary>
        /// At int.MaxValue the count check in RemoteParticipantJoined cannot be reached by a real
        /// list size, so only a null participant is rejected there.
        /// </summary>
        private const int MAX_REMOTE_USERS = int.MaxValue;
        private DeviceManager _currentInstance;
        /// <summary>
        /// Per participant id reaction expiry timers; created lazily on the first reaction.
        /// </summary>
        private Dictionary<string, Timer> _reactionTimerMap;
        /// <summary>
        /// True while the rendering timer is running; IsLayoutUpdateRequired reports the negation
        /// to the layout.
        /// </summary>
        private bool _disableLayoutUpdate;
        /// <summary>
        /// Interval in milliseconds between ticks of StartLoudestSimulation.
        /// </summary>
        private const double DEBUG_SIMULATE_LOUDEST_DELAY = 0;
        private Timer _debugStatsTimer;
        /// <summary>
        /// Self-preview toggle state saved when big tile mode starts, so a later full-screen exit
        /// can restore it.
        /// </summary>
        private bool _isSelfViewOnFullscreen;

        /// <summary>
        /// Connector and messenger subscriptions are made here, once per instance, while
        /// view-related subscriptions wait for ConferenceLoadedMethod. InitializeViews runs in the
        /// constructor, so the child view models exist before any view loads.
        /// </summary>
        public ConferenceViewModel2(IMeetingDialogService dialogService) : base(dialogService)
        {
            TaltalixCallWrapper.GetInstance().onConnectorConnected += ConferenceViewModel2_onConnectorConnected;
            TaltalixCallWrapper.GetInstance().onConnectorDisconnected += ConferenceViewModel2_onConnectorDisconnected;
            MessengerInstance.Register<DirectCallDataModel>(this, CallerDetail);
            InitializeViews();
            Logger.Instance.Info(_entityIdentification, $"ConferenceViewModel2 created {GetHashCode()}");
        }

        /// <summary>
        /// Lets other components request an update-suppression window of their own length;
        /// OutsourcedTimer makes the tick end with a self-preview refresh.
        /// </summary>
        private void OnupdateLayoutMessageReceived(ReRenderingTimerMessage updateLayoutMessage)
        {
            StartRenderingTimer(updateLayoutMessage.Duration, CustomLayoutRenderStopType.OutsourcedTimer);
        }

        /// <summary>
        /// Raised by DeviceManager when the user picks a camera; SetSelectedLocalCamera checks it
        /// against the available cameras before switching.
        /// </summary>
        private void ConferenceViewModel2_onCameraSelected()
        {
            SetSelectedLocalCamera(DeviceManager.GetInstance().SelectedCamera);
        }

        /// <summary>
        /// Clears the presentation list and then re-applies the current layout and tile count so
        /// tiles are rebuilt for the new audio-only state. _layout is not null-checked because this
        /// handler is only subscribed while the layout exists.
        /// </summary>
        private void OnManualAudioOnlyModeChanged(object sender, EventArgs e)
        {
            _layout.UpdateView(string.Empty, CustomLayoutUpdateType.PresentationListClear);
            LayoutVM.ChangeLayout(LayoutVM.CurrentLayout, LayoutVM.CurrentTiles, true);
        }

        /// <summary>
        /// No single panel handle is supplied; video is bound per tile through the Assign* methods
        /// below.
        /// </summary>
        protected override IntPtr PanelHandle()
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// Returns 0 until the host view is loaded, and otherwise the view's ActualWidth truncated
        /// to uint, e.g. 1280.7 becomes 1280.
        /// </summary>
        protected override uint PanelWidth()
        {
            if (_conferenceHostView == null)
            {
                return 0;
            }
            uint width = (uint)Constants.Width;
            try
            {
                width = (uint)(_conferenceHostView?.ActualWidth == null ? Constants.Width : _conferenceHostView.ActualWidth);
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(PanelWidth));
            }
            return width;
        }

        /// <summary>
        /// Same rule as PanelWidth for the height: 0 before load, otherwise ActualHeight truncated
        /// to uint.
        /// </summary>
        protected override uint PanelHeight()
        {
            if (_conferenceHostView == null)
            {
                return 0;
            }
            uint height = (uint)Constants.Height;
            try
            {
                height = (uint)(_conferenceHostView?.ActualHeight == null ? Constants.Height : _conferenceHostView.ActualHeight);
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(PanelHeight));
            }
            return height;
        }

        /// <summary>
        /// Order matters: _layout and the assignment manager are created before
        /// base.ConferenceLoadedMethod runs, so overrides reached from the base load find them set.
        /// Event handlers are attached afterwards and the participants view is refreshed last, once
        /// everything is wired. The Unloaded handler undoes each subscription made here.
        /// </summary>
        protected override void ConferenceLoadedMethod(object sender)
        {
            // A sender of any other type leaves _conferenceHostView null, and the Unloaded
            // subscription below would then throw.
            _conferenceHostView = sender as ConferenceLayoutView;
            _currentInstance = DeviceManager.GetInstance();
            if (_currentInstance != null)
            {
                _currentInstance.OnCameraSelectedEvent += ConferenceViewModel2_onCameraSelected;
            }

            BaseGlobalVariables.ConnectorSwitchEvent += GlobalVariables_ConnectorSwitchEvent;
            _conferenceHostView.Unloaded += ConferenceHostView_Unloaded;

            // The layout receives the host view to draw into and this instance as its
            // ILayoutContext.
            _layout = new ConferenceLayout(_conferenceHostView, this);
            _layout.LayoutChanged += OnLayoutChanged;
            _layout.MaxTilesChanged += OnMaxTilesChanged;
            _layout.SetDefaultLayout();

            // A new manager per load; the Unloaded handler drops it, and ChangeVideoCrop recreates
            // it if needed.
            _cameraToViewAssignmentManager = new CameraToViewAssignmentManager(_entityIdentification);

            base.ConferenceLoadedMethod(sender);
            
            // Applies the camera already selected before the view loaded so the self preview
            // starts on it.
            if (SelectedCamera != null)
            {
                SetSelectedLocalCamera(SelectedCamera);
            }

            ManualAudioOnlyModeChanged += OnManualAudioOnlyModeChanged;
            SharingInProgressEvent += SharingInProgressPropertyChanged;
            IsPreviewToggleSelectedChanged += PreviewToggleSelectedChanged;
            SelfMuteVideoChanged += OnSelfMuteVideoChanged;
            MessengerInstance.Register<ReRenderingTimerMessage>(this, OnupdateLayoutMessageReceived);
            MessengerInstance.Register<VideoDebugStats>(this, OnVideoDebugStatsMessageReceived);
            _layout.RefreshParticipantsView();
            Logger.Instance.Info(_entityIdentification, "ConferenceLoadedMethod end");
        }

        #region Initialize
        /// <summary>
        /// Resolves each child view through ViewModelLocator, takes its DataContext as the child
        /// view model and sets Context to this so the child can call back into the conference.
        /// RegisterMethodsToCommand is called only after ParticipantsVM has its Context.
        /// </summary>
        private void InitializeViews()
        {
            IView HostControlsView = ViewModelLocator.GetView<HostControlsViewModel>();
            HostControlsVM = (HostControlsViewModel)HostControlsView.DataContext;
            HostControlsVM.Context = this;

            IView ChangeLayoutView = ViewModelLocator.GetView<ChangeLayoutViewModel>();
            LayoutVM = (ChangeLayoutViewModel)ChangeLayoutView.DataContext;
            LayoutVM.Context = this;

            IView MoreOptionsView = ViewModelLocator.GetView<MoreOptionsViewModel>();
            MoreOptionsVM = (MoreOptionsViewModel)MoreOptionsView.DataContext;
            MoreOptionsVM.Context = this;


            IView InfoPopUpView = ViewModelLocator.GetView<InfoPopUpViewModel>();
            InfoPopUpVM = (InfoPopUpViewModel)InfoPopUpView.DataContext;
            InfoPopUpVM.Context = this;


            IView ParticipantsView = ViewModelLocator.GetView<ParticipantsViewModel>();
            ParticipantsVM = (ParticipantsViewModel)ParticipantsView.DataContext;
            ParticipantsVM.Context = this;
            ParticipantsVM.RegisterMethodsToCommand();
            InitializePortalActions();
        }
        /// <summary>
        /// After a connector switch the DeviceManager singleton is fetched again and the camera
        /// handler is re-attached. Removing before adding keeps a single subscription when the
        /// instance is unchanged. Nothing happens while the connector wrapper is not initialized.
        /// </summary>
        private void GlobalVariables_ConnectorSwitchEvent(ConnectorType prev, ConnectorType selected)
        {
            Logger.Instance.Info(_entityIdentification, "Connetor Type Previous: " + prev + " Current : " + selected);
            if (!TaltalixCallWrapper.GetInstance().Initialized)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, "Connector not initialized", nameof(GlobalVariables_ConnectorSwitchEvent));
                return;
            }

            _currentInstance = DeviceManager.GetInstance();
            _currentInstance.OnCameraSelectedEvent -= ConferenceViewModel2_onCameraSelected;
            _currentInstance.OnCameraSelectedEvent += ConferenceViewModel2_onCameraSelected;
        }
        #endregion
        #region BigViewManager
        /// <summary>
        /// Entering big tile mode saves the self-preview toggle and turns it off. When big tile
        /// mode is not active, the preview is turned back on only if the self-view option is
        /// visible and the preview is currently off. With fullScreenClicked it gets the saved
        /// value, otherwise true. Example: preview on, then big tile mode, saves true and sets
        /// false; a later full-screen exit sets it back to true.
        /// </summary>
        public void BigTileViewStageChange(bool fullScreenClicked)
        {
            try
            {
                if (_layout?.IsBigTileMode()??false)
                {
                    _isSelfViewOnFullscreen = IsPreviewToggleSelected;
                    IsPreviewToggleSelected = false;
                }
                else if (MoreOptionsVM.IsSelfViewVisible && !IsPreviewToggleSelected)
                {
                    IsPreviewToggleSelected = fullScreenClicked ? _isSelfViewOnFullscreen : true;
                }
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(BigTileViewStageChange));
            }
        }
        #endregion
        #region Layout Methods

        /// <summary>
        /// A change to self video mute only affects the self tile, so a self-preview refresh is
        /// enough.
        /// </summary>
        private void OnSelfMuteVideoChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            _layout.UpdateView("", CustomLayoutUpdateType.SelfPreviewChanged);
        }

        /// <summary>
        /// Turning the preview on while a big tile is shown first leaves big tile mode, so the
        /// preview has room in the layout.
        /// </summary>
        private void PreviewToggleSelectedChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (IsPreviewToggleSelected)
            {
                UpdateLayoutBigTileMode();
            }
            _layout?.UpdateView("", CustomLayoutUpdateType.SelfPreviewChanged);
        }

        public void UpdateLayoutBigTileMode()
        {
            if (_layout?.IsBigTileMode() ?? false)
            {
                _layout.TurnOffBitTileMode();
            }
        }

        /// <summary>
        /// Screen share start or stop holds layout updates for 400 ms and then lets the layout
        /// react once through OnSharingStateChanged.
        /// </summary>
        private void SharingInProgressPropertyChanged()
        {
            StartRenderingTimer(400, CustomLayoutRenderStopType.ScreenShareStateChanged);
        }

        /// <summary>
        /// Restarts the timer each time: a second call during a running window pushes its end out
        /// by the new duration and replaces the tag, so only the latest source is handled when it
        /// fires.
        /// </summary>
        private void StartRenderingTimer(int duration, CustomLayoutRenderStopType source)
        {
            _disableLayoutUpdate = true;
            _renderingTimerStop.Stop();
            _renderingTimerStop.Interval = duration;
            _renderingTimerStop.Tag = source;
            _renderingTimerStop.Tick += RenderingTimerStop_Tick;
            _renderingTimerStop.Start();
        }

        /// <summary>
        /// Acts as a one-shot: it detaches itself, stops the timer and re-enables updates before
        /// dispatching on the tag. ScreenShareStateChanged notifies the layout of the share change;
        /// MaxParticipantsChanged and OutsourcedTimer refresh the view; any other tag only
        /// re-enables updates.
        /// </summary>
        private void RenderingTimerStop_Tick(object sender, EventArgs e)
        {
            _renderingTimerStop.Tick -= RenderingTimerStop_Tick;
            _renderingTimerStop.Stop();
            _disableLayoutUpdate = false;

            switch ((CustomLayoutRenderStopType)_renderingTimerStop.Tag)
            {
                case CustomLayoutRenderStopType.ScreenShareStateChanged:
                    _layout?.OnSharingStateChanged();
                    break;
                case CustomLayoutRenderStopType.MaxParticipantsChanged:
                case CustomLayoutRenderStopType.OutsourcedTimer:
                    _layout?.UpdateView("", CustomLayoutUpdateType.SelfPreviewChanged);
                    break;
            }
        }

        /// <summary>
        /// Resets every collection and limit and detaches the handlers attached in
        /// ConferenceLoadedMethod, so a later load starts clean. Layout events are detached before
        /// Deinit so nothing fires into this class while the layout shuts down. An exception at any
        /// step is logged and the remaining steps are skipped.
        /// </summary>
        private void ConferenceHostView_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _participants.Clear();
                _participantsMap.Clear();
                _localParticipant = null;
                _participantCameras.Clear();
                _participantWindowSharesOrdered.Clear();
                _participantWindowShares.Clear();
                _maxRemoteCameras = uint.MaxValue;
                _cameraToViewAssignmentManager = null;

                _conferenceHostView.Unloaded -= ConferenceHostView_Unloaded;

                BaseGlobalVariables.ConnectorSwitchEvent -= GlobalVariables_ConnectorSwitchEvent;
                if (_currentInstance != null)
                {
                    _currentInstance.OnCameraSelectedEvent -= ConferenceViewModel2_onCameraSelected;
                }
                _currentInstance = null;
                _conferenceHostView = null;

                _layout.LayoutChanged -= OnLayoutChanged;
                _layout.MaxTilesChanged -= OnMaxTilesChanged;
                _layout.Deinit();
                _layout = null;

                SharingInProgressEvent -= SharingInProgressPropertyChanged;
                IsPreviewToggleSelectedChanged -= PreviewToggleSelectedChanged;
                SelfMuteVideoChanged -= OnSelfMuteVideoChanged;
                ManualAudioOnlyModeChanged -= OnManualAudioOnlyModeChanged;
                _disableLayoutUpdate = false;

                MessengerInstance.Unregister<VideoDebugStats>(this);
                MessengerInstance.Unregister<ReRenderingTimerMessage>(this);
                Logger.Instance.Info(_entityIdentification, "ConferenceHostView_Unloaded end");
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ConferenceHostView_Unloaded));
            }
        }
        #endregion
        #region Camera Handling

        /// <summary>
        /// An unknown participant is ignored unless non-video participants are hidden; in that mode
        /// the camera is recorded even before the participant is listed. The camera is stored and
        /// the cameraStatus flag in ParticipantMap is set, then the tile is updated by participant
        /// URI. The speaking label is redrawn when this participant is the current speaker, so it
        /// appears over the new video.
        /// </summary>
        internal override void OnRemoteCameraAdded(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant)
        {
            try
            {
                Logger.Instance.LogInfoMessage(_entityIdentification, ">> OnRemoteCameraAdded() -> _participants.Contains " + participant.GetName() + " " + _participants.Contains(participant.GetId()) + " remoteCamera == null " + (remoteCamera == null), nameof(OnRemoteCameraAdded));
                var remoteParticipantId = participant.GetId();
                if (!_participants.Contains(remoteParticipantId) && !LayoutVM.HideNonVideoParticipants)
                {
                    return;
                }
                AddParticipantCameras(remoteParticipantId, remoteCamera);
                var remoteParticipant = FetchParticipant(remoteParticipantId);
                if (remoteParticipant != null) remoteParticipant.cameraStatus = true;
                _layout?.UpdateView(remoteParticipant?.participantUri, CustomLayoutUpdateType.CameraAdded);

                if (SpeakingParticipantId == remoteParticipantId)
                {
                    _layout?.DisplaySpeakingLabel(remoteParticipantId);
                }
                Logger.Instance.LogInfoMessage(_entityIdentification, "<< OnRemoteCameraAdded() -> _participants.Contains " + participant.GetName() + " " + _participants.Contains(participant.GetId()), nameof(OnRemoteCameraAdded));
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(OnRemoteCameraAdded));
            }
        }

        /// <summary>
        /// Not null-checked; callers must run while the layout exists.
        /// </summary>
        protected override void ClearAssignments()
        {
            _layout.ClearAssignments();
        }

        /// <summary>
        /// Keeps the first camera registered for an id, and CamerasCount always mirrors the
        /// dictionary size after a change.
        /// </summary>
        private void AddParticipantCameras(string id, ITaltalixRemoteCamera remoteCamera)
        {
            if (!_participantCameras.ContainsKey(id))
            {
                _remotecameramutex.WaitOne(nameof(OnRemoteCameraAdded));
                _participantCameras.Add(id, remoteCamera);
                CamerasCount = _participantCameras.Count;
                _remotecameramutex.ReleaseMutex(nameof(OnRemoteCameraAdded));
            }
        }

        /// <summary>
        /// Mirrors OnRemoteCameraAdded: it applies the same filter, removes the camera, clears
        /// cameraStatus, updates the tile and redraws the speaking label for the current speaker.
        /// </summary>
        internal override void OnRemoteCameraRemoved(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant)
        {
            try
            {
                var remoteParticipantId = participant.GetId();
                if (!_participants.Contains(remoteParticipantId) && !LayoutVM.HideNonVideoParticipants)
                {
                    return;
                }
                RemoveParticipantCameras(remoteParticipantId);
                var remoteParticipant = FetchParticipant(remoteParticipantId);
                if (remoteParticipant != null)
                {
                    remoteParticipant.cameraStatus = false;
                }
                _layout?.UpdateView(remoteParticipant?.participantUri, CustomLayoutUpdateType.CameraRemoved);
                if (SpeakingParticipantId == remoteParticipantId)
                {
                    _layout?.DisplaySpeakingLabel(remoteParticipantId);
                }
            }
            catch(Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(OnRemoteCameraRemoved));
            }
        }

        /// <summary>
        /// Removing an unknown id does nothing and leaves CamerasCount unchanged.
        /// </summary>
        private void RemoveParticipantCameras(string id)
        {
            if (_participantCameras.ContainsKey(id))
            {
                _remotecameramutex.WaitOne(nameof(OnRemoteCameraRemoved));
                _participantCameras.Remove(id);
                CamerasCount = _participantCameras.Count;
                _remotecameramutex.ReleaseMutex(nameof(OnRemoteCameraRemoved));
            }
        }
        #endregion
        #region Participant Handling

        /// <summary>
        /// Declared async void, so the try block is the only place that catches failures, including
        /// those after the await. The recorder participant is skipped by name, but the finally
        /// block still updates the PiP active speaker on that early return. A local join always
        /// refreshes the view; a remote join refreshes it only if RemoteParticipantJoined accepted
        /// the participant.
        /// </summary>
        internal override async void OnParticipantJoined(IDorriVoParticipant participant)
        {
            try
            {
                if (string.Equals(participant.GetName(), Constants.Recorder))
                    return;
                bool updateView = true;
                if (participant.IsLocal())
                {
                    LocalParticipantJoined(participant);
                    Logger.Instance.Info(_entityIdentification, $"Local Participant joined {participant.GetId()}");
                }
                else
                {
                    updateView = RemoteParticipantJoined(participant);
                    await ShowParticipants();
                }
                if (updateView)
                {
                    _layout?.UpdateView(string.Empty, CustomLayoutUpdateType.ParticipantJoined);
                }
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(OnParticipantJoined));
            }
            finally
            {
                UpdatePipActiveSpeaker();
            }
        }

        /// <summary>
        /// The self preview follows the camera only when MuteCamera is explicitly false and
        /// SetCameraStatus(true) succeeds; a null MuteCamera leaves the preview untouched. The
        /// stored participant is later used by HasLocalUser and GetGuestUserName.
        /// </summary>
        private void LocalParticipantJoined(IDorriVoParticipant participant)
        {
            if (MuteCamera != null && MuteCamera == false && SetCameraStatus(true))
            {
                IsPreviewToggleSelected = CameraStatus;
            }
            _localParticipant = participant;
        }

        /// <summary>
        /// Returns false for a null participant, and the caller then skips the view refresh.
        /// Otherwise the participant is recorded and announced to the layout. A one-to-one call
        /// stops being one-to-one once the global participant count exceeds one.
        /// </summary>
        private bool RemoteParticipantJoined(IDorriVoParticipant participant)
        {
            string id = null;
            if (participant == null || _participants.Count >= MAX_REMOTE_USERS)
            {
                return false;
            }
            id = participant.GetId();
            UpdateParticipantMap(id, participant);
            _layout?.OnRemoteParticipantJoined(id);

            if (IsOnetoOneCall && DorriVoConstant.ParticipantCount > 1)
            {
                IsOnetoOneCall = false;
            }
            return true;
        }

        /// <summary>
        /// Idempotent under the mutex: a repeated join neither duplicates the id nor replaces the
        /// participant object stored first.
        /// </summary>
        private void UpdateParticipantMap(string id, IDorriVoParticipant participant)
        {
            _participantmutex.WaitOne(nameof(OnParticipantJoined));
            if (!_participants.Contains(id))
            {
                _participants.Add(id);
            }
            if (!_participantsMap.ContainsKey(id))
            {
                _participantsMap.Add(id, participant);
            }
            _participantmutex.ReleaseMutex(nameof(OnParticipantJoined));
        }

        /// <summary>
        /// Each tick stops its own DispatcherTimer, calls OnLoudestParticipantChanged with null,
        /// which returns at its null check, and then schedules a fresh timer, so the loop repeats
        /// indefinitely at Send priority.
        /// </summary>
        private void StartLoudestSimulation()
        {
            DispatcherTimer dt = new DispatcherTimer(DispatcherPriority.Send);
            dt.Tick += (s, e) => { dt.Stop(); OnLoudestParticipantChanged(null, false); StartLoudestSimulation(); };
            dt.Interval = TimeSpan.FromMilliseconds(DEBUG_SIMULATE_LOUDEST_DELAY);
            dt.Start();
        }

        /// <summary>
        /// Pass render false to update the collections without redrawing. Leaving clears
        /// _localParticipant for the local user, or the list, map and layout entry for a remote
        /// one. Camera and share entries for the id are not touched here. When the leaver was the
        /// current speaker, the speaker fields are cleared and the label is redrawn for
        /// ParticipantId. PiP active speaker always updates in finally.
        /// </summary>
        internal override void OnParticipantLeft(IDorriVoParticipant participant, bool render = true)
        {
            try
            {
                if (string.Equals(participant.GetName(), Constants.Recorder))
                    return;
                if (participant.IsLocal())
                {
                    _localParticipant = null;
                }
                else
                {
                    string id = participant.GetId();
                    _participantmutex.WaitOne(nameof(OnParticipantLeft));
                    _participants.Remove(id);
                    _participantsMap.Remove(id);
                    _participantmutex.ReleaseMutex(nameof(OnParticipantLeft));

                    _layout?.OnRemoteParticipantLeft(id);
                }
                if (render)
                {
                    _layout?.UpdateView(participant.GetId(), CustomLayoutUpdateType.ParticipantLeft);
                }
                
                if(participant.GetId() == SpeakingParticipantId)
                {
                    SpeakingParticipantId = null;
                    ParticipantSpeaking = null;
                    DisplaySpeakingLabel(ParticipantId, true);
                }
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(OnParticipantLeft));
            }
            finally
            {
                UpdatePipActiveSpeaker();
            }
        }

        /// <summary>
        /// In PiP mode, a loudest event for id "0" with the microphone on sends a
        /// ParticipantSpeaking message with Enable false. Ids that are not remote participants, or
        /// whose microphone is off (unknown ids count as muted), stop before the layout is touched.
        /// Otherwise the speaker is highlighted and becomes the sole entry of the active speaker
        /// list.
        /// </summary>
        internal override void OnLoudestParticipantChanged(IDorriVoParticipant participant, bool audioOnly)
        {
            try
            {
                if (participant == null)
                {
                    return;
                }
                string id = participant.GetId();
                if (IsInPIPMode && id == "0" && MicStatus)
                {
                    MessengerInstance.Send<ParticipantSpeaking>(new ParticipantSpeaking { Text = DisplayName, Enable = false, IsMuted = !MicStatus });
                }
                if (!_participants.Contains(id) || IsMuted(id))
                {
                    return;
                }
                _layout?.OnLoudestParticipantChanged(id);
                _layout?.DisplaySpeakingLabel(id);
                UpdateActiveSpeakerList(new List<IDorriVoParticipant> { participant });
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(OnLoudestParticipantChanged));
            }
        }

        /// <summary>
        /// The connector's dynamic list fully replaces the active speaker list.
        /// </summary>
        internal override void OnDynamicParticipantChanged(List<IDorriVoParticipant> participants)
        {
            UpdateActiveSpeakerList(participants);
        }

        /// <summary>
        /// Rebuilds the list from scratch under the mutex and gives the layout the resulting ids.
        /// When live streaming and the current user is among them, the user's audio level is posted
        /// through Task.Run without awaiting. The finally block releases the mutex even if the
        /// layout or service call throws.
        /// </summary>
        private void UpdateActiveSpeakerList(List<IDorriVoParticipant> participants)
        {
            _dynamicParticipantmutex.WaitOne(nameof(UpdateActiveSpeakerList));
            try
            {
                _activeSpeakerList.Clear();
                if (participants != null && participants.Any())
                {
                    AddParticipantToActiveSpeakersList(participants);
                }

                _layout?.OnUpdateActiveParticipantList(_activeSpeakerList.Keys.ToList());

                if (HostControlsVM.IsLiveStreaming && _activeSpeakerList.ContainsKey(CurrentParticipantURI))
                {
                    
                    // Built only from RoomDetails and the current user's entry, so only the local
                    // user's own level is ever reported.
                    DorriVoUpdateParticipant participantInfo = new DorriVoUpdateParticipant()
                    {
                        dorrivoId = RoomDetails.dorrivoId,
                        roomID = RoomDetails.roomid,
                        roomPin = RoomDetails.roomPin,
                        audioLevel = _activeSpeakerList[CurrentParticipantURI].GetUserVolume(),
                        participantId = CurrentParticipantURI
                    };
                    Task.Run(async () => await RoomConnectService.UpdateUserAudioLevel(participantInfo));
                    Logger.Instance.Info(_entityIdentification, $"You are part of active speakers list {CurrentParticipantURI}");
                }
                if (_activeSpeakerList.Count > 0)
                {
                    Logger.Instance.Info(_entityIdentification, "Current active speakers list: " + string.Join(",", _activeSpeakerList.Select(x => x.Key).ToArray()), false);
                }
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(UpdateActiveSpeakerList));
            }
            finally
            {
                _dynamicParticipantmutex.ReleaseMutex(nameof(UpdateActiveSpeakerList));
            }
        }

        /// <summary>
        /// Iterates a copy of the input list. An entry whose id equals Constants.ZeroValue while
        /// the microphone is on is stored under CurrentParticipantURI, which is the key the
        /// live-stream check in UpdateActiveSpeakerList looks up. When two entries map to the same
        /// id, the first one wins.
        /// </summary>
        private void AddParticipantToActiveSpeakersList(List<IDorriVoParticipant> participants)
        {
            foreach (var participant in participants.ToList())
            {
                string id = participant.GetId() == Constants.ZeroValue && MicStatus ? CurrentParticipantURI : participant.GetId();
                if (!_activeSpeakerList.ContainsKey(id))
                {
                    _activeSpeakerList.Add(id, participant);
                }
            }
        }

        /// <summary>
        /// FirstOrDefault on a dictionary yields a default pair with a null key when nothing
        /// matches, which the IsNullOrEmpty check turns into a no-op. Unlike
        /// UpdateActiveSpeakerList there is no finally, so a throw here would leave the mutex held.
        /// </summary>
        private void RemoveParticipantFromActiveSpeakersList(string participantId)
        {
            _dynamicParticipantmutex.WaitOne(nameof(RemoveParticipantFromActiveSpeakersList));
            var speaker = _activeSpeakerList.FirstOrDefault(x => participantId == x.Key);
            if (!string.IsNullOrEmpty(speaker.Key) && _activeSpeakerList.ContainsKey(speaker.Key))
            {
                _activeSpeakerList.Remove(speaker.Key);
            }
            _dynamicParticipantmutex.ReleaseMutex(nameof(RemoveParticipantFromActiveSpeakersList));
        }

        #endregion
        #region Window Share Handling

        /// <summary>
        /// Runs on the UI dispatcher and does nothing if there is no current Application. Removing
        /// the id before AddFirst keeps each id once and moves a re-shared participant to the
        /// front. Afterwards the layout leaves big tile mode, marks a remote share, switches to
        /// active speaker view with the share not in full screen, and LayoutVM is set to the same
        /// layout type so the selector matches.
        /// </summary>
        internal override void OnRemoteWindowShareAdded(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant)
        {
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    // Some delay is required before the video content of the remote window share is available
                    await Task.Delay(2000);
                    var id = participant.GetId();
                    _windowsharemutex.WaitOne(nameof(OnRemoteWindowShareAdded));
                    _participantWindowSharesOrdered.Remove(id);
                    _participantWindowSharesOrdered.AddFirst(id);
                    _participantWindowShares.Remove(id);
                    _participantWindowShares.Add(id, remoteWindowShare);
                    _windowsharemutex.ReleaseMutex(nameof(OnRemoteWindowShareAdded));
                    if (_layout != null)
                    {
                        _layout.TurnOffBitTileMode();
                        _layout.SetRemoteShareOn(true);
                        _layout.ChangeLayout(LayoutType.ActiveSpeakerView);
                        _layout.IsScreenShareInFullScreen = false;
                    }
                    LayoutVM.SelectedLayoutType = LayoutType.ActiveSpeakerView;
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(OnRemoteWindowShareAdded));
                }
            }));
        }

        /// <summary>
        /// Runs synchronously on the caller's thread, unlike the add path. The remote-share flag is
        /// cleared only when no shares remain. Example: shares from A then B give the order B, A;
        /// removing B makes A first again and keeps the flag on. Full-screen share is always reset.
        /// </summary>
        internal override void OnRemoteWindowShareRemoved(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant, bool render = true)
        {
            var id = participant.GetId();
            _windowsharemutex.WaitOne(nameof(OnRemoteWindowShareRemoved));
            _participantWindowSharesOrdered.Remove(id);
            _participantWindowShares.Remove(id);
            if (_participantWindowShares.Count == 0)
            {
                _layout?.SetRemoteShareOn(false);
            }
            _windowsharemutex.ReleaseMutex(nameof(OnRemoteWindowShareRemoved));
            if (render)
            {
                _layout?.UpdateView("", CustomLayoutUpdateType.SelfPreviewChanged);
            }

            if (_layout != null)
            {
                _layout.IsScreenShareInFullScreen = false;
            }
        }

        /// <summary>
        /// Share state changes need no layout work.
        /// </summary>
        internal override void OnRemoteWindowShareStateUpdated(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant, DorriVoDeviceState state)
        {

        }
        #endregion

        #region Device Change Handling Overrides

        /// <summary>
        /// Resource changes are not used by this layout.
        /// </summary>
        internal override void OnAvailableResourcesChanged(uint cpuEncode, uint cpuDecode, uint bandwidthSend, uint bandwidthReceive)
        {
        }

        /// <summary>
        /// Refreshes only on a real change, e.g. 4 then 4 again does nothing. The stored value
        /// reaches the layout through CreateRemoteCameraProvider.
        /// </summary>
        internal override void OnMaxRemoteSourcesChanged(uint maxRemoteSources)
        {
            if (_maxRemoteCameras == maxRemoteSources)
            {
                return;
            }
            _maxRemoteCameras = maxRemoteSources;
            _layout?.UpdateView("", CustomLayoutUpdateType.SelfPreviewChanged);
        }

        /// <summary>
        /// Only Added, Paused, Resumed and Removed change microphone status; every other state is
        /// ignored. The microphone flag is written to the ParticipantMap entry when one exists, but
        /// the tile is updated either way.
        /// </summary>
        internal override void OnRemoteMicrophoneStateUpdated(IDorriVoRemoteMicrophone remoteMicrophone, IDorriVoParticipant participant, DorriVoDeviceState state)
        {
            try
            {
                if (state != DorriVoDeviceState.DorriVoDevicestateAdded &&
                    state != DorriVoDeviceState.DorriVoDevicestatePaused &&
                    state != DorriVoDeviceState.DorriVoDevicestateResumed &&
                    state != DorriVoDeviceState.DorriVoDevicestateRemoved)
                {
                    return;
                }

                var remoteParticipant = FetchParticipant(participant.GetId());
                if (remoteParticipant != null)
                {
                    remoteParticipant.micStatus = UpdateRemoteParticipantMicStatus(state, remoteParticipant.participantUri);
                }
                UpdateLayoutView(participant, remoteParticipant, state);
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(OnRemoteMicrophoneStateUpdated));
            }
        }

        /// <summary>
        /// The speaking label is redrawn only for a known participant who is the current speaker,
        /// with a flag set when the microphone just went off.
        /// </summary>
        private void UpdateLayoutView(IDorriVoParticipant participant, DorriVoGetParticipant? remoteParticipant, DorriVoDeviceState state)
        {
            _layout?.UpdateView(participant.GetId(), CustomLayoutUpdateType.MicrophoneStateUpdated);
            if (remoteParticipant != null)
            {
                if (participant.GetId() == SpeakingParticipantId)
                {
                    _layout?.DisplaySpeakingLabel(SpeakingParticipantId, IsDorriVoDeviceState(state));
                }
            }
        }
        /// <summary>
        /// Resumed and Added count as microphone on; Paused and Removed count as off and also drop
        /// the id from the active speaker list so a muted user stops being highlighted.
        /// </summary>
        private bool UpdateRemoteParticipantMicStatus(DorriVoDeviceState state, string participantId)
        {
            var status = state == DorriVoDeviceState.DorriVoDevicestateResumed ||
                    state == DorriVoDeviceState.DorriVoDevicestateAdded;
            if (!status)
            {
                RemoveParticipantFromActiveSpeakersList(participantId);
            }
            return status;
        }

        /// <summary>
        /// True exactly for the two states that mean the microphone is off.
        /// </summary>
        private bool IsDorriVoDeviceState(DorriVoDeviceState state)
        {
            return (state == DorriVoDeviceState.DorriVoDevicestatePaused || state == DorriVoDeviceState.DorriVoDevicestateRemoved);
        }

        #endregion

        #region Interface Implementation
        /// <summary>
        /// Returns an empty string for a null or unknown id. A known participant gives its name, or
        /// the id itself when the name is null. An id recognised as the remote screen share
        /// participant gives ShareParticipantName.
        /// </summary>
        public override string GetParticipantName(string id)
        {
            var participantName = string.Empty;
            try
            {
                if (id == null)
                {
                    return string.Empty;
                }
                if (ParticipantMap.ContainsKey(id))
                {
                    participantName = ParticipantMap.Get(id).participantName ?? id;
                }
                else if (GlobalInstance.IsRemoteScreenShareParticipant(id))
                {
                    participantName = ShareParticipantName;
                }
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(GetParticipantName));
            }
            return participantName;
        }

        /// <summary>
        /// The delegate used by the assignment manager to hide a native view handle; it logs before
        /// and after the wrapper call.
        /// </summary>
        private CameraToViewAssignmentManager.HideView CreateHideViewDelegate()
        {
            return
                (IntPtr handle) =>
                {
                    Logger.Instance.Info(_entityIdentification, "CreateHideViewDelegate > HideView(handle); >>", false);
                    TaltalixCallWrapper.GetInstance().HideView(handle);
                    Logger.Instance.Info(_entityIdentification, "CreateHideViewDelegate > HideView(handle); <<", false);
                    return;
                };
        }

        /// <summary>
        /// The delegate hides the view's label and places the view at origin 0,0 with the size the
        /// manager passes in; prime is captured and forwarded to ShowViewAt.
        /// </summary>
        private CameraToViewAssignmentManager.ConfigureView CreateConfigureViewDelegate(bool prime = false)
        {
            return
                (IntPtr handle, uint width, uint height) =>
                {
                    TaltalixCallWrapper.GetInstance().ShowViewLabel(handle, false);
                    TaltalixCallWrapper.GetInstance().ShowViewAt(handle,
                        EntityUtility.GetViewPosition(0, 0),
                        EntityUtility.GetViewResolution(width, height),
                        prime);
                    return;
                };
        }

        /// <summary>
        /// Binds the local camera to a tile. A CamerasWindow that is not a LocalCameraModel reaches
        /// the delegate as null.
        /// </summary>
        public void AssignViewToLocalCamera(AssignCamerasModel camerasWindowGenricModel, List<ParticipantView> previouslyAllocatedViews)
        {
            var localCameraToViewParam = CameraToViewParamDetail(camerasWindowGenricModel, previouslyAllocatedViews);
            _cameraToViewAssignmentManager.Assign(localCameraToViewParam, CreateAssignLocalCameraDelegate(camerasWindowGenricModel.CamerasWindow as LocalCameraModel, TaltalixCallWrapper.GetInstance()), CreateHideViewDelegate(), CreateConfigureViewDelegate());

        }

        /// <summary>
        /// The displayCropped argument from the manager is overwritten, so the local camera is
        /// always shown cropped.
        /// </summary>
        private static CameraToViewAssignmentManager.AssignCamera CreateAssignLocalCameraDelegate(LocalCameraModel localCamera, ITaltalixCommonVideoWrapper connector)
        {

            return
                (IntPtr handle, bool displayCropped) =>
                {
                    displayCropped = true;
                    connector.AssignViewToLocalCamera(handle, localCamera, displayCropped, true);
                    return;
                };

        }

        /// <summary>
        /// Same flow as the local camera, but the delegates also receive the target ParticipantView
        /// and the prime flag.
        /// </summary>
        public void AssignViewToRemoteCamera(AssignCamerasModel camerasWindowGenricModel, List<ParticipantView> previouslyAllocatedViews, bool prime)
        {
            var remoteCameraToViewParam = CameraToViewParamDetail(camerasWindowGenricModel, previouslyAllocatedViews);
            _cameraToViewAssignmentManager.Assign(remoteCameraToViewParam,
                CreateAssignRemoteCameraDelegate(camerasWindowGenricModel.CamerasWindow as ITaltalixRemoteCamera, TaltalixCallWrapper.GetInstance(), camerasWindowGenricModel.ParticipantView as ParticipantView, prime), CreateHideViewDelegate(), CreateConfigureViewDelegate(prime));
        }

        /// <summary>
        /// Shared by all three Assign* methods; PreviouslyAllocatedViews is passed through so the
        /// manager knows which views were already in use.
        /// </summary>
        private static CameraToViewParam CameraToViewParamDetail(AssignCamerasModel camerasWindowGenricModel, List<ParticipantView> previouslyAllocatedViews)
        {
            return new CameraToViewParam
            {
                PreviouslyAllocatedViews = previouslyAllocatedViews,
                Camera = camerasWindowGenricModel.CamerasWindow,
                NewCameraView = camerasWindowGenricModel.ParticipantView as ParticipantView,
                Width = camerasWindowGenricModel.Width,
                Height = camerasWindowGenricModel.Height
            };
        }

        /// <summary>
        /// Before binding, the tile's video surface is hidden when its view model reports no video,
        /// so the avatar shows instead. The manager's displayCropped value is ignored: remote
        /// cameras always get cropped display with zoom allowed.
        /// </summary>
        private static CameraToViewAssignmentManager.AssignCamera CreateAssignRemoteCameraDelegate(ITaltalixRemoteCamera remoteCamera, ITaltalixCommonVideoWrapper connector, ParticipantView view, bool prime)
        {
            return
                (handle, displayCropped) =>
                {
                    if (!view.ViewModel.HasVideo)
                    {
                        view.ChangeVideoVisibility(Visibility.Hidden);
                    }
                    else
                    {
                        view.ChangeVideoVisibility(Visibility.Visible);
                    }
                    Logger.Instance.Info(_entityIdentification, "CameraToViewAssignmentManager.AssignCamera CreateAssignRemoteCameraDelegate >  connector.RequestVideoForRemoteCamera() >>");
                    Logger.Instance.Info(_entityIdentification, "CameraToViewAssignmentManager.AssignCamera CreateAssignRemoteCameraDelegate >  connector.RequestVideoForRemoteCamera() <<");
                    DisplayAttributes displayAttributes = new DisplayAttributes
                    {
                        DisplayCropped = true,
                        AllowZoom = true
                    };
                    connector.AssignViewToRemoteCamera(handle, remoteCamera, displayAttributes, prime);
                    return;
                };
        }

        /// <summary>
        /// Same flow for a remote window share, with its own delegate.
        /// </summary>
        public void AssignViewToRemoteWindowShare(AssignCamerasModel camerasWindowGenricModel, List<ParticipantView> previouslyAllocatedViews)
        {
            var shareCameraToViewParam = CameraToViewParamDetail(camerasWindowGenricModel, previouslyAllocatedViews);
            _cameraToViewAssignmentManager.Assign(shareCameraToViewParam,
                CreateAssignWindowShareDelegate(camerasWindowGenricModel.CamerasWindow as IDorriVoRemoteWindowShare, TaltalixCallWrapper.GetInstance(), camerasWindowGenricModel.ParticipantView as ParticipantView), CreateHideViewDelegate(), CreateConfigureViewDelegate());
        }

        /// <summary>
        /// Shares are always shown uncropped, whatever the manager passes, and the video surface is
        /// always made visible.
        /// </summary>
        private static CameraToViewAssignmentManager.AssignCamera CreateAssignWindowShareDelegate(IDorriVoRemoteWindowShare remoteWindowShare, ITaltalixCommonVideoWrapper connector, ParticipantView view)
        {
            return
                (handle, displayCropped) =>
                {
                    displayCropped = false;
                    view.ChangeVideoVisibility(Visibility.Visible);
                    Logger.Instance.Info(_entityIdentification,"CameraToViewAssignmentManager.AssignCamera CreateAssignWindowShareDelegate > connector.RequestVideoForRemoteWindowShare() >>");
                    connector.AssignViewToRemoteWindowShare(handle, remoteWindowShare, displayCropped, true);
                    return;
                };
        }

        /// <summary>
        /// lstPanel must hold at least two values, width at index 0 and height at index 1; a
        /// shorter list throws.
        /// </summary>
        public void ResizeView(ParticipantView view, object camera, List<uint> lstPanel, bool prime = false)
        {
            _cameraToViewAssignmentManager.ResizeView(view, camera, lstPanel[0], lstPanel[1], CreateConfigureViewDelegate(prime));
        }

        /// <summary>
        /// Unbinds and hides every given view through the HideView delegate.
        /// </summary>
        public void HideViews(List<ParticipantView> views)
        {
            _cameraToViewAssignmentManager.Remove(views, CreateHideViewDelegate());
        }

        /// <summary>
        /// Returns null when the preview toggle is off, self video is muted or manual audio-only
        /// mode is on. The network quality flags are only logged and never change the result.
        /// </summary>
        public LocalCameraModel GetSelfViewLocalCamera()
        {
            var isSelfViewEnabled = IsPreviewToggleSelected && !SelfMuteVideo;
            if (!isSelfViewEnabled)
            {
                Logger.Instance.Info(_entityIdentification, $"Preview is disabled {IsPreviewToggleSelected} {!SelfMuteVideo}", false);
                return null;
            }
            if (LayoutVM.IsManualAudioOnly)
            {
                Logger.Instance.Info(_entityIdentification, $"Manual audio only: {LayoutVM.IsManualAudioOnly}", false);
                return null;
            }
            if (IsPoorLocalNetwork)
            {
                Logger.Instance.Info(_entityIdentification, $"Poor Local Network: {IsPoorLocalNetwork}", false);
            }
            if (IsBetterLocalNetwork)
            {
                Logger.Instance.Info(_entityIdentification, $"Better Local Network: {IsBetterLocalNetwork}", false);
            }
            return SelectedCamera;
        }

        /// <summary>
        /// Returns false and leaves both refs untouched when there are no shares. Otherwise it
        /// outputs the most recently added share and its participant id.
        /// </summary>
        public bool GetRemoteWindowShare(ref string shareParticipantId, ref IDorriVoRemoteWindowShare remoteWindowShare)
        {
            if (_participantWindowShares.Count == 0)
            {
                return false;
            }
            shareParticipantId = _participantWindowSharesOrdered.First.Value;
            remoteWindowShare = _participantWindowShares[shareParticipantId];
            return true;
        }

        /// <summary>
        /// Manual audio-only mode passes a limit of 0 cameras together with the flag; otherwise the
        /// last limit from OnMaxRemoteSourcesChanged is passed.
        /// </summary>
        public IRemoteCameraProvider CreateRemoteCameraProvider()
        {
            return new RemoteCameraProvider(this, LayoutVM.IsManualAudioOnly ? 0 : _maxRemoteCameras, LayoutVM.IsManualAudioOnly);
        }

        /// <summary>
        /// Null for a null id or a participant without a camera.
        /// </summary>
        internal ITaltalixRemoteCamera GetRemoteCamera(string participantId)
        {
            if (participantId == null || !_participantCameras.ContainsKey(participantId))
            {
                return null;
            }
            return _participantCameras[participantId];
        }

        /// <summary>
        /// Signed-in users get their profile name, and guests get the name from GetGuestUserName.
        /// </summary>
        public string GetLocalUserName()
        {
            if (GlobalInstance.UserProfile == null)
            {
                return GetGuestUserName();
            }
            else
            {
                return GlobalInstance.UserProfile.FullName;
            }
        }

        public string GetLocalUserProfilePicture()
        {
            return ServiceUtility.GetProfilePictureFromImageMeta(GlobalInstance.UserProfile?.imageMeta);
        }

        /// <summary>
        /// Reads _localParticipant without a null check, so it relies on the local participant
        /// having joined. An empty name falls back to DorriVoConstant.DisplayName.
        /// </summary>
        private string GetGuestUserName()
        {
            if (!string.IsNullOrEmpty(_localParticipant.GetName()))
            {
                return _localParticipant.GetName();
            }
            return DorriVoConstant.DisplayName;
        }

        /// <summary>
        /// True from the local join until the local participant leaves or the view unloads.
        /// </summary>
        public bool HasLocalUser()
        {
            return (_localParticipant != null);
        }

        /// <summary>
        /// Does nothing without a registered device manager or when the camera's id matches none of
        /// the available local cameras; a null camera never matches. The connector's async camera
        /// switch is not awaited before the self preview is refreshed.
        /// </summary>
        public void SetSelectedLocalCamera(LocalCameraModel camera)
        {
            if (_mDeviceManager == null)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, "DeviceManager not registered", nameof(SetSelectedLocalCamera));
                return;
            }
            if (_mDeviceManager.LocalCameras.FirstOrDefault(x => x.Object.GetId().Equals(camera?.Id)) == null)
            {
                return;
            }
            TaltalixCallWrapper.GetInstance().SelectLocalCameraAsync(camera);
            _layout?.UpdateView("", CustomLayoutUpdateType.SelfPreviewChanged);
        }

        /// <summary>
        /// The self view counts as active only when the preview toggle is on and the layout
        /// switcher is shown.
        /// </summary>
        public bool SelfViewActive()
        {
            return (IsPreviewToggleSelected) && ShouldShowLayoutSwitcher;
        }

        public string ParticipantSpeakingLabel()
        {
            return ParticipantSpeaking;
        }

        public string ParticipantSpeakingId()
        {
            return SpeakingParticipantId;
        }

        /// <summary>
        /// Unknown ids count as having no video.
        /// </summary>
        public bool IsVideoOn(string id)
        {
            var remoteParticipant = FetchParticipant(id);
            if (remoteParticipant == null)
            {
                return false;
            }
            return remoteParticipant.cameraStatus;
        }

        /// <summary>
        /// Unknown ids count as muted, which is why OnLoudestParticipantChanged ignores speakers
        /// missing from ParticipantMap.
        /// </summary>
        public bool IsMuted(string id)
        {
            var remoteParticipant = FetchParticipant(id);
            if (remoteParticipant == null)
            {
                return true;
            }
            return !remoteParticipant.micStatus;
        }

        public bool IsDirectCall()
        {
            return IsDirectOutCall;
        }

        public void SetConfWindowsFocus()
        {
            ConfWindow.Focus();
        }

        /// <summary>
        /// The hand state is stored only for a non-null id, but the layout update is sent in both
        /// cases.
        /// </summary>
        public void SetHandRaised(string id, bool raised)
        {
            if (id != null)
            {
                ParticipantMap.SetParticipantHandRaise(id, raised);
            }
            _layout?.UpdateView(id, CustomLayoutUpdateType.HandRaised);
        }

        public bool HandRaised(string id)
        {
            var remoteParticipant = FetchParticipant(id);
            return remoteParticipant != null && remoteParticipant.isHandRaise;
        }

        public string GetProfilePicture(string id)
        {
            var remoteParticipant = FetchParticipant(id);
            if (remoteParticipant == null || string.IsNullOrEmpty(remoteParticipant.image))
            {
                return Constants.NoProfilePic;
            }
            return remoteParticipant.image;
        }

        /// <summary>
        /// The id is ignored; whether muting is offered depends only on IsCaller.
        /// </summary>
        public bool IsMuteable(string id)
        {
            return IsCaller;
        }

        public bool IsManualAudioOnlyMode()
        {
            return LayoutVM.IsManualAudioOnly;
        }

        /// <summary>
        /// Uses the dictionary indexer, so the id must be a remote participant in _participantsMap
        /// or it throws. Id keeps the user id after the first underscore, e.g. "ab_12" gives "12",
        /// and a value without one is kept whole because IndexOf returns -1.
        /// </summary>
        public async Task SetMuted(string id, bool micStatus)
        {
            var participant = _participantsMap[id];
            if (participant != null)
            {
                ParticipantsVM.SelectedParticipant = new ParticipantsModel(DialogService)
                {
                    Name = participant.GetName(),
                    Uri = id,
                    Id = participant.GetUserId().Substring(participant.GetUserId().IndexOf('_') + 1),
                    IsAudioStatus = micStatus
                };
                await ParticipantAudioMethod();
            }
            SetConfWindowsFocus();
        }

        /// <summary>
        /// Only while a whiteboard is shared: the header height is a quarter of the layout height
        /// plus 10, capped at 160. Example: a height of 400 gives 110 and "110"; 800 gives 210 and
        /// so "160".
        /// </summary>
        protected override void LayoutHeightCal()
        {
            if (_layout == null || !IsWhiteBoardShared)
            {
                return;
            }
            var layoutHeight = _layout.GetLayoutHeight();
            var headerHeightForScreenShareWithThumbnail = (layoutHeight / 4) + 10;
            VideoSpan = headerHeightForScreenShareWithThumbnail > 160 ? "160" : headerHeightForScreenShareWithThumbnail.ToString();
        }

        /// <summary>
        /// Recreates the assignment manager if unload dropped it, switches it to cropped display
        /// and, when cameras exist, re-adds them so every tile is bound again with the new setting.
        /// </summary>
        protected override async Task ChangeVideoCrop()
        {
            if (_cameraToViewAssignmentManager == null)
            {
                _cameraToViewAssignmentManager = new CameraToViewAssignmentManager(_entityIdentification);
            }

            _cameraToViewAssignmentManager.SetDiplayCropped(true);
            if (_participantCameras?.Count > 0)
            {
                await ReTriggerCameraAdded();
            }
        }

        /// <summary>
        /// Works on a copy because the remove and add handlers change _participantCameras while
        /// iterating. Every camera is removed, and after 500 ms the same camera objects are added
        /// back.
        /// </summary>
        private async Task ReTriggerCameraAdded()
        {
            var cacheRemoteCameras = new Dictionary<string, ITaltalixRemoteCamera>(_participantCameras);
            RemoteCameraRemoved(cacheRemoteCameras);
            await Task.Delay(500);
            RemoteCameraAdded(cacheRemoteCameras);
        }

        /// <summary>
        /// The participant object for each cached key comes from _participantsMap, so the key must
        /// still be present there.
        /// </summary>
        private void RemoteCameraAdded(Dictionary<string, ITaltalixRemoteCamera> cacheRemoteCameras)
        {
            foreach (var remoteCamera in cacheRemoteCameras)
            {
                if (remoteCamera.Value != null && remoteCamera.Key != null)
                {
                    OnRemoteCameraAdded(remoteCamera.Value, _participantsMap[remoteCamera.Key]);
                }
            }
        }

        private void RemoteCameraRemoved(Dictionary<string, ITaltalixRemoteCamera> cacheRemoteCameras)
        {
            foreach (var remoteCamera in cacheRemoteCameras)
            {
                if (remoteCamera.Value != null && remoteCamera.Key != null)
                {
                    OnRemoteCameraRemoved(remoteCamera.Value, _participantsMap[remoteCamera.Key]);
                }
            }
        }

        /// <summary>
        /// A switch to the whiteboard layout is ignored entirely. For other layouts the connector
        /// is told the layout, and the button label offers the opposite view (gallery offers
        /// speaker and vice versa). Analytics distinguish breakout rooms, the tile count shown is
        /// refreshed when positive, and debug stats restart so their polling interval suits the new
        /// layout.
        /// </summary>
        private void OnLayoutChanged(object sender, EventArgs e)
        {
            LayoutType actualLayout = ((LayoutChangeEventArgs)e).CurrentLayoutType;
            if (actualLayout != LayoutType.WhiteBoard)
            {
                TaltalixCallWrapper.GetInstance().SetCurrentLayout(actualLayout);

                switch (actualLayout)
                {
                    case LayoutType.GalleryView:
                        LayoutLabel = DorriVo.Common.Properties.Resources.strSwitchToSpeakerView;
                        GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_SwitchToGridLayout, IsUserInBreakout? GAConstants.GA_SuccessBreakoutRoom: GAConstants.GA_Success);
                        break;

                    case LayoutType.ActiveSpeakerView:
                        LayoutLabel = DorriVo.Common.Properties.Resources.strSwitchToGalleryView;
                        GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_SwitchToActiveSpeakerLayout, IsUserInBreakout ? GAConstants.GA_SuccessBreakoutRoom:GAConstants.GA_Success);
                        break;
                }

                var tiles = _layout?.GetCurrentMaxTiles();
                // A null count from a missing layout compares false, so the displayed value is
                // kept.
                if (tiles > 0)
                {
                    LayoutVM.MaxTilesPerPage = tiles.ToString();
                }
                ResetDebugStats();
                return;
            }
        }

        /// <summary>
        /// With no layout the displayed tile count becomes null.
        /// </summary>
        private void OnMaxTilesChanged(object sender, EventArgs e)
        {
            LayoutVM.MaxTilesPerPage = _layout?.GetCurrentMaxTiles().ToString();
        }

        public string PreviousPageImage { get { return Resources[ResourceConstants.PARTICIPANTSLISTUP]; } }
        public string NextPageImage { get { return Resources[ResourceConstants.PARTICIPANTSLISTDOWN]; } }

        /// <summary>
        /// The whiteboard view counts as visible only while a whiteboard is shared and participants
        /// are shown.
        /// </summary>
        bool ILayoutContext.IsWhiteBoardViewVisible()
        {
            return IsWhiteBoardShared && IsShowParticipants;
        }

        void ILayoutContext.TrackGAForLayoutPagination()
        {
            GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_ViewmoreParticipants, null, false, DorriVoConstant.ParticipantCount.ToString());
        }

        /// <summary>
        /// Remote sharing is reported only while participants are shown.
        /// </summary>
        bool ILayoutContext.IsRemoteSharingOn()
        {
            return GlobalInstance.RemoteSharingOn && IsShowParticipants;
        }

        bool ILayoutContext.IsParticipantPanelOpen()
        {
            return IsAnyTabOpened;
        }

        /// <summary>
        /// True when ParticipantMap has an entry for the id.
        /// </summary>
        bool ILayoutContext.GetParticipant(string participantId)
        {
            return ParticipantMap.Get(participantId) != null;
        }

        bool ILayoutContext.IsBreakoutRoomSwitch()
        {
            return IsRoomSwitch;
        }

        bool ILayoutContext.HideNonVideoParticipants()
        {
            return LayoutVM.HideNonVideoParticipants;
        }

        string ILayoutContext.GetCurrentParticipantURI()
        {
            return CurrentParticipantURI;
        }

        public override void IsRoomSwitchMethod(bool isRoomSwitch)
        {
            _layout?.IsRoomSwitch(isRoomSwitch);
        }

        public override void UpdateConferenceMessage()
        {
            _layout?.UpdateConferenceMessage();
        }

        /// <summary>
        /// False when there is no layout.
        /// </summary>
        public override bool IsParticipantInRenderList(string participantId)
        {
            return _layout != null && _layout.IsParticipantInRenderList(participantId);
        }

        /// <summary>
        /// Not null-checked; callers must run while the layout exists.
        /// </summary>
        public override int MaxParticipantsList()
        {
            return _layout.MaxParticipantsList();
        }

        public override int WindowSharesCount()
        {
            return _participantWindowShares.Count;
        }

        public override void UpdateLayout(string idOfparticpantTobeUpdated = "", CustomLayoutUpdateType customLayoutUpdateType = CustomLayoutUpdateType.SelfPreviewChanged)
        {
            _layout?.UpdateView(idOfparticpantTobeUpdated, customLayoutUpdateType);
        }

        /// <summary>
        /// Once _leaveStarted is true, later calls are ignored, while a call with false leaves the
        /// flag false and so can repeat. Outside a breakout room switch, leaving holds layout
        /// updates for 500 ms and then refreshes.
        /// </summary>
        public override void LeaveStarted(bool leave)
        {
            if (_leaveStarted)
            {
                return;
            }
            _leaveStarted = leave;
            if (!IsRoomSwitch)
            {
                StartRenderingTimer(500, CustomLayoutRenderStopType.MaxParticipantsChanged);
            }
        }

        public void ClearVideoAssignments()
        {
            _layout?.ClearVideoAssignments();
        }

        public bool IsLayoutUpdateRequired()
        {
            return !_disableLayoutUpdate;
        }

        bool ILayoutContext.IsPIPOn()
        {
            return SmallPipBottomBar;
        }

        int ILayoutContext.TotalParticipantInCall()
        {
            return ParticipantMap.TotalParticipantInCall();
        }

        bool ILayoutContext.IsRecordingOn()
        {
            return !IsUserInBreakout && IsRecording;
        }

        IConferenceLayout ILayoutContext.GetLayoutContext()
        {
            return _layout;
        }
        #endregion
        #region DebugVideoStats

        /// <summary>
        /// Idempotent while a timer exists. The interval is fixed at creation, 2000 ms in active
        /// speaker view and 5000 ms otherwise, which is why ResetDebugStats recreates the timer
        /// after a layout change.
        /// </summary>
        private void EnableDebugUserStats()
        {
            if (_debugStatsTimer != null)
            {
                return;
            }
            _layout?.EnableDebugStats(true);
            _debugStatsTimer = new Timer{ Interval = _layout?.GetLayoutType() == LayoutType.ActiveSpeakerView ? 2000 : 5000 };
            _debugStatsTimer.Tick += DebugStatsTimer_Tick;
            _debugStatsTimer.Start();
        }

        /// <summary>
        /// Each tick refreshes the per-tile stats in the layout and then the channel stats.
        /// </summary>
        private void DebugStatsTimer_Tick(object sender, EventArgs e)
        {
            _layout?.UpdateDebugStats();
            UpdateChannelStats();
        }

        /// <summary>
        /// Stops and drops the timer and then turns the layout's stats overlay off; calling it with
        /// no timer does nothing.
        /// </summary>
        private void DisableDebugUserStats()
        {
            if (_debugStatsTimer == null)
            {
                return;
            }
            _debugStatsTimer.Stop();
            _debugStatsTimer = null;
            _layout?.EnableDebugStats(false);
        }

        private void ConferenceViewModel2_onConnectorDisconnected()
        {
            DisableDebugUserStats();
        }

        /// <summary>
        /// Debug stats start on connect only when logging is enabled in the app settings.
        /// </summary>
        private void ConferenceViewModel2_onConnectorConnected(bool microphonePrivacyEnabled)
        {
            if (!AppConfigSettings.Logging)
            {
                return;
            }
            EnableDebugUserStats();
        }


        #endregion
        /// <summary>
        /// Both the flag on this view model and the one on the participants view model follow the
        /// logging setting, and the timer is started or stopped to match.
        /// </summary>
        private void OnVideoDebugStatsMessageReceived(VideoDebugStats videoDebugStats)
        {
            IsVideoDebugStatsEnabled = AppConfigSettings.Logging;
            ParticipantsVM.IsVideoDebugStatsEnabled = AppConfigSettings.Logging;

            if (AppConfigSettings.Logging)
            {
                EnableDebugUserStats();
            }
            else
            {
                DisableDebugUserStats();
            }
        }

        /// <summary>
        /// Restarts the stats timer only when logging is on, so the interval follows the current
        /// layout.
        /// </summary>
        private void ResetDebugStats()
        {
            if (!AppConfigSettings.Logging)
            {
                return;
            }
            DisableDebugUserStats();
            EnableDebugUserStats();
        }

        /// <summary>
        /// Returns null for a null or unknown id, and also when the lookup throws, after logging
        /// the exception.
        /// </summary>
        private DorriVoGetParticipant? FetchParticipant(string id)
        {
            try
            {
                var remoteParticipant = (id != null && ParticipantMap.ContainsKey(id)) ? ParticipantMap.Get(id) : null;
                return remoteParticipant;
            }
            catch(Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(FetchParticipant));
                return null;
            }
        }

        /// <summary>
        /// Empty string for an unknown participant.
        /// </summary>
        public string GetUserId(string id)
        {
            var remoteParticipant = FetchParticipant(id);
            if(remoteParticipant == null)
            {
                return string.Empty;
            }
            return remoteParticipant.UserId;
        }

        /// <summary>
        /// Static so the static delegate factories above can log with the same identity.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification
            = new EntityIdentification { EntityName = nameof(ConferenceViewModel2) };

        /// <summary>
        /// Nothing happens unless reactions are enabled in the app config. A null id means the
        /// current user. In PiP mode any showing reaction is cleared and the new one is dropped.
        /// Otherwise a fresh 5-second expiry starts, the reaction is stored and drawn, and
        /// analytics record the reaction type found in ReactionsList.
        /// </summary>
        public override void SetReaction(string id, Reactions reaction)
        {
            if(GlobalInstance.AppConfig?.isReactionsEnabled != true)
            {
                return;
            }
            id = id ?? CurrentParticipantURI;
            if (IsInPIPMode)
            {
                ReactionTimerStop(id);
                return;
            }
            ReactionTimerUpdates(id);
            if (id != null)
            {
                ParticipantMap.SetParticipantReaction(id, reaction);
            }
            _layout?.UpdateView(id, CustomLayoutUpdateType.ReactionSent);
            GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_Reaction, ReactionsList?.FirstOrDefault(x => x.Name == reaction)?.ReactionType);

        }

        /// <summary>
        /// An existing timer for the id is stopped and removed first, so the Add in
        /// ReactionTimerStart never meets a duplicate key. Example: a reaction at 0 s and another
        /// at 3 s expires at 8 s.
        /// </summary>
        private void ReactionTimerUpdates(string id)
        {
            _reactionTimerMap = _reactionTimerMap ?? new Dictionary<string, Timer>();
            if (_reactionTimerMap.ContainsKey(id))
            {
                ReactionTimerStop(id);
            }
            ReactionTimerStart(id);
        }
        /// <summary>
        /// The timer's Tag carries the participant id that the tick handler needs.
        /// </summary>
        private void ReactionTimerStart(string id)
        {
            var timer = new Timer { Tag = id };
            _reactionTimerMap.Add(id, timer);
            timer.Interval = 5000;
            timer.Tick += new EventHandler(this.ParticipantReactionRefresh_Tick);
            timer.Start();
        }

        /// <summary>
        /// No-op when there is no timer for the id. Otherwise the entry is removed, the
        /// participant's reaction is reset to None and the timer is stopped, but the layout is not
        /// redrawn here.
        /// </summary>
        private void ReactionTimerStop(string id)
        {
            Timer timer = null;
            if (!(_reactionTimerMap?.TryGetValue(id, out timer) ?? false))
            {
                return;
            }
            _reactionTimerMap.Remove(id);
            ParticipantMap?.SetParticipantReaction(id, Reactions.None);
            timer?.Stop();
        }

        /// <summary>
        /// On expiry the reaction is cleared and that participant's tile is redrawn without it.
        /// </summary>
        public void ParticipantReactionRefresh_Tick(object sender, EventArgs e)
        {
            Timer timer = sender as Timer;
            ReactionTimerStop(timer.Tag.ToString());
            _layout?.UpdateView(timer.Tag.ToString(), CustomLayoutUpdateType.ReactionSent);
        }

        /// <summary>
        /// A null id means the current user, and an unknown participant has no reaction.
        /// </summary>
        public override Reactions GetReaction(string id)
        {
            var remoteParticipant = FetchParticipant(id ?? CurrentParticipantURI);
            if (remoteParticipant == null)
            {
                return Reactions.None;
            }
            return remoteParticipant.reactionType;
        }

        /// <summary>
        /// None has no image; a reaction missing from ReactionsList also yields null.
        /// </summary>
        public string GetReactionImagePath(Reactions reaction)
        {
            if (reaction == Reactions.None)
            {
                return string.Empty;
            }
            return ReactionsList?.FirstOrDefault(x => x.Name == reaction)?.ReactionImage;
        }

        public void TrackGAForFullScreen(bool isFullScreen)
        {
            GAUtility.TrackGAEvent(GAConstants.GA_PIPWindow, isFullScreen ? GAConstants.GA_ExtendView : GAConstants.GA_ShrinkView, GAConstants.GA_Success);
        }

        /// <summary>
        /// Acts only when the participant disconnected and no whiteboard is shared. If that
        /// participant was the current remote screen sharer, a toast is shown and the share labels
        /// are reset.
        /// </summary>
        public void UpdateShareFlagOnDisconnect(IDorriVoParticipant participant, bool isDisconnected)
        {
            if (!isDisconnected || IsWhiteBoardShared)
            {
                return;
            }
            if (participant.GetId().Equals(RemoteShareScreenId))
            {
                DisplayToastMessage(string.Empty, DorriVo.Common.Properties.Resources.ShareParticipantDisconnectMsg, ToastType.Normal);
                ShowShareLabels(new ShareLabel() {stop = false, label = false, userName = string.Empty});
            }
        }

        #region Direct Calling
        /// <summary>
        /// Raises property change on every set, even when the value is the same.
        /// </summary>
        public ProfilePicInfo ProfilePicData { 
            get { return _profilePicData;} 
            set { 
                _profilePicData = value; 
                RaisePropertyChanged(nameof(ProfilePicData));
            }
        }

        ProfilePicInfo _profilePicData;

        private string _outCallTitle;
        public string OutCallTitle
        {
            get { return _outCallTitle; }
            set { _outCallTitle = value; RaisePropertyChanged(() => OutCallTitle); }
        }

        private string _outCallLabel;
        public string OutCallLabel
        {
            get { return _outCallLabel; }
            set { _outCallLabel = value; RaisePropertyChanged(() => OutCallLabel); }
        }
        private bool _isDirectVideoCall;
        public bool IsDirectVideoCall
        {
            get { return _isDirectVideoCall; }
            set { _isDirectVideoCall = value; RaisePropertyChanged(() => IsDirectVideoCall); }
        }
        /// <summary>
        /// Applies only to a direct call while at most one participant is present. With several
        /// users, a group title is used when it is non-empty and group_id is not "0". Otherwise the
        /// title is the first user's name, "+ ", the count of the others and the other-users label,
        /// e.g. 3 users give "Name+ 2" followed by the label. A single user gives that user's name.
        /// </summary>
        private void CallerDetail(DirectCallDataModel model)
        {
            if (!GlobalInstance.DirectCall || DorriVoConstant.ParticipantCount>1)
            {
                return;
            }
            IsDirectOutCall = true;
            IsDirectVideoCall = model.isVideo;
            if (model.callDataModel.users.Count > 1)
            {
                OutCallTitle = (!string.IsNullOrEmpty(model.callDataModel.title) && !model.callDataModel.group_id.Equals("0")) ? model.callDataModel.title :
                    model.callDataModel.users[0].FullName + "+ " + (model.callDataModel.users.Count - 1) + DorriVo.Common.Properties.Resources.StrOtherLabel;
            }
            else
            {
                OutCallTitle = model.callDataModel.users[0].FullName;
            }
            OutCallLabel = DorriVo.Common.Properties.Resources.StrCallingLabel;
            string profilePictureValue = SetprofilePictureValue(model);
            ProfilePicData = new ProfilePicInfo(OutCallTitle, profilePictureValue, "#3252A1");
        }

        /// <summary>
        /// A group call (group_id other than "0") always uses the placeholder picture. A one-to-one
        /// call uses the first user's picture when it is set.
        /// </summary>
        private string SetprofilePictureValue(DirectCallDataModel model)
        {
            if (!model.callDataModel.group_id.Equals("0"))
            {
                return Constants.NoProfilePic;
            }
            else if (!string.IsNullOrEmpty(model.callDataModel.users[0].profilePicture))
            {
                return model.callDataModel.users[0].profilePicture;
            }
            else
            {
                return Constants.NoProfilePic;
            }
        }

        #endregion
    }
}
