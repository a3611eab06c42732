/*
 * Arranges remote participants' video and overlay tiles inside a conference view and keeps them
 * current as participants join, leave, speak, are pinned or are paged through. Event handlers edit
 * three ordered id lists (remote, loudest, pinned) under one shared mutex, and some of them then
 * call UpdateView, which on the view's dispatcher decides whether a change can be patched onto the
 * tile view models already on screen or needs a full render; a full render is requested by putting
 * a token in a small queue. A Windows Forms timer calls ReRender, which takes one token (or
 * renders periodically when the config asks for it), picks the layout calculator, generates and
 * positions assignments, fills them from reusable view pools, mutes or unmutes remote video
 * streams to match what is shown, and hands cameras to the views. SetDefaultLayout must run before
 * ChangeLayout has any effect, and Dispose tears down the views and drops the shared state.
 */
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui.Conference;
using DorriVo.MediaEngine.Conference;
using GalaSoft.MvvmLight.Messaging;
using NORVITRO.ViewModels.Conference.Customlayout;
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;
using NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors;
using NORVITRO.ViewModels.Conference.Customlayout.ViewPool;
using NORVITRO.ViewModels.Conference.Layout;
using NORVITRO.Views.Conference;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace NORVITRO.ViewModels.Conference.Customlayout
{
    /// <summary>
    /// Acts as the layout controller behind the conference view; it also answers participant
    /// questions (pinned, max tiles, layout height) for the helpers and layout calculators it
    /// passes itself to.
    /// </summary>
    public class ConferenceLayout : DependencyObject, IConferenceLayout, IParticipantInfoProvider, System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Raised after _currentLayout is replaced, with a LayoutChangeEventArgs carrying the new
        /// layout type.
        /// </summary>
        public event EventHandler LayoutChanged;
        /// <summary>
        /// Raised from SetMaxTilesPerPage only when the current layout's tile count really changed.
        /// </summary>
        public event EventHandler MaxTilesChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assignments from the latest render; ReRender empties and refills the same list instance,
        /// and Dispose sets it to null.
        /// </summary>
        private List<IAssignment> _assignments = new List<IAssignment>();
        /// <summary>
        /// Remote participant ids in display order: tiles are filled from this order after pinned
        /// ids, and the loudest-speaker logic reorders it by swapping entries to the front.
        /// </summary>
        private readonly List<string> _remoteParticipants = new List<string>();
        /// <summary>
        /// Ids of currently active speakers, most recently added first, because AddLoudestSpeaker
        /// uses AddFirst.
        /// </summary>
        private readonly LinkedList<string> _loudestParticipants = new LinkedList<string>();
        /// <summary>
        /// Pinned ids, most recently pinned first; GetAllRemoteParticipants puts them ahead of
        /// everyone else.
        /// </summary>
        private readonly LinkedList<string> _pinnedParticipants = new LinkedList<string>();
        /// <summary>
        /// The layouts the TOGGLE option cycles through, in order: speaker layout, then grid.
        /// </summary>
        private List<ILayoutCalculator> _layouts = new List<ILayoutCalculator>();
        /// <summary>
        /// Handed to every ReusableViewPool built in ReRender, so view lookups by camera survive
        /// across renders.
        /// </summary>
        private Dictionary<object, FrameworkElement> _viewsByCamera = new Dictionary<object, FrameworkElement>();
        /// <summary>
        /// Guards the three id lists against the participant event handlers; a
        /// System.Threading.Mutex may be taken again by the thread that already owns it, which
        /// UpdateMicrophoneState relies on when called while OnLoudestParticipantChanged holds it.
        /// </summary>
        private readonly System.Threading.Mutex _mutex = new System.Threading.Mutex();
        /// <summary>
        /// Pending render requests; each entry is only a token, and the count is what matters.
        /// </summary>
        private readonly System.Collections.Queue _renderQueue = new System.Collections.Queue();
        private readonly System.Collections.Queue _refreshQueue = new System.Collections.Queue();
        /// <summary>
        /// A Windows Forms timer raises Tick on the thread that created it, so ReRender runs on the
        /// UI thread and does not need the dispatcher.
        /// </summary>
        private readonly System.Windows.Forms.Timer _renderingTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Video views on screen before the current update; ProcessUserLayoutPosition removes each
        /// one it reuses, so whatever is left is what AssignCameras hides.
        /// </summary>
        private List<ParticipantView> _previouslyAllocatedVideoViews = new List<ParticipantView>();
        /// <summary>
        /// Drawing order used to sort position data: participants first, the self view last, so
        /// later elements land on top.
        /// </summary>
        private List<LayoutElementType> _layoutElementZOrder = new List<LayoutElementType>()
        {
            LayoutElementType.Participant,
            LayoutElementType.TRANS_OVERLAY_VIEW,
            LayoutElementType.SpeakingLabel,
            LayoutElementType.PARTICIPANT_SPEAKING_ICON,
            LayoutElementType.SELF_VIEW
        };

        private BaseGlobalVariables _globalInstance
        {
            get { return BaseGlobalVariables.Instance; }
        }
        /// <summary>
        /// Index of the first participant on the current page; it is passed by reference to
        /// GenerateAssignments, and layout changes and max-tile changes reset it to 0.
        /// </summary>
        private uint _contactsOffset = 0;
        private bool _remoteShareOn = false;
        /// <summary>
        /// Toggled by UpdateBigTileView; while true, GetCurrentLayout returns the big tile layout
        /// unless PIP is on.
        /// </summary>
        private bool _isBigTileMode = false;
        private ILayoutCalculator _gridLayout;
        private ILayoutCalculator _pipLayout;
        private ILayoutCalculator _bigTileLayout;
        private ILayoutCalculator _whiteBoardLayout;
        /// <summary>
        /// The layout chosen by the user or the fallback checks; GetCurrentLayout may still return
        /// PIP or big tile instead of it.
        /// </summary>
        private ILayoutCalculator _currentLayout;
        private readonly NORVITRO.Views.Conference.ConferenceLayoutView _view;
        private ConferenceElementsPool _videoViewPool;
        private ParticipantViewHelper _participantViewHelper;
        private ConferenceElementsPool _overlayViewPool;
        private readonly ILayoutContext _context;
        private bool _isRoomSwtich;
        /// <summary>
        /// Size of the last completed render; RefreshParticipantsView skips work while the view
        /// still has this size.
        /// </summary>
        private uint _viewW = 0;
        private uint _viewH = 0;
        /// <summary>
        /// Counts timer ticks since the last render; used by ReRender to throttle periodic renders.
        /// </summary>
        private uint _rerenderCalledCount = 0;
        private bool _isScreenShareInFullScreen;
        /// <summary>
        /// Set to follow _isBigTileMode each time UpdateBigTileView toggles it, and raises
        /// PropertyChanged for bindings.
        /// </summary>
        public bool IsScreenShareInFullScreen { get { return _isScreenShareInFullScreen; } set { _isScreenShareInFullScreen = value; RaisePropertyChanged("IsScreenShareInFullScreen"); } }
        /// <summary>
        /// Shared log identity, also handed to the visitors and helpers that log.
        /// </summary>
        static IEntityIdentification entityIdentification = new EntityIdentification() { EntityName = "ConferenceLayout" };

        /// <summary>
        /// Builds two view pools (participant video views and overlay controls), the four fixed
        /// layout calculators and the toggle list, then subscribes to size changes and starts the
        /// render timer; _currentLayout stays null until SetDefaultLayout.
        /// </summary>
        public ConferenceLayout(NORVITRO.Views.Conference.ConferenceLayoutView view, ILayoutContext context)
        {
            _view = view;
            _context = context;

            _participantViewHelper = new ParticipantViewHelper(this);

            _videoViewPool = new ConferenceElementsPool(
                _participantViewHelper,
                _participantViewHelper);

            var controlViewHelper = new ControlViewHelper(this, view.Resources, _context, entityIdentification);

            _overlayViewPool = new ConferenceElementsPool(
                controlViewHelper,
                controlViewHelper);

            _gridLayout = new SquareTileGridLayout(context, view.Resources);
            _pipLayout = new PipLayout(context, view.Resources);
            _bigTileLayout = new BigTileLayout(context, view.Resources);
            _whiteBoardLayout = new WhiteBoardLayout(context, view.Resources);

            _layouts.Add(
                new SquareTileSpeakerLayout(
                    context,
                    view.Resources));
            _layouts.Add(_gridLayout);
            _view.SizeChanged += ConferenceHostViewSizeChanged;

            // The timer interval is in milliseconds; when AppConfig is missing, 200 ms is used.
            StartRenderingTimer((_globalInstance.AppConfig?.LayoutRefresh) ?? 200);
        }

        /// <summary>
        /// Makes the grid the current layout and announces it; this is what allows ChangeLayout to
        /// proceed later.
        /// </summary>
        public void SetDefaultLayout()
        {
            _currentLayout = _gridLayout;
            LayoutChanged.Invoke(this, new LayoutChangeEventArgs(_currentLayout.GetLayoutType()));
        }

        /// <summary>
        /// Stops the timer without disposing it, and zeroes the stored size so that a later
        /// RefreshParticipantsView is not skipped.
        /// </summary>
        public void Deinit()
        {
            _view.SizeChanged -= ConferenceHostViewSizeChanged;

            ClearAssignments();

            _layouts?.Clear();
            _viewW = _viewH = 0;

            StopRenderingTimer();
        }

        /// <summary>
        /// Empties the id lists and the camera map; unlike Dispose, it leaves views and pools in
        /// place.
        /// </summary>
        public void ClearAssignments()
        {
            _assignments?.Clear();
            _remoteParticipants?.Clear();
            _loudestParticipants?.Clear();
            _pinnedParticipants?.Clear();
            _viewsByCamera?.Clear();
        }

        /// <summary>
        /// Runs on every size change of the host view; when the size matches the last rendered one,
        /// nothing is queued.
        /// </summary>
        public void RefreshParticipantsView()
        {
            if (_viewW == _view.ActualWidth
                && _viewH == _view.ActualHeight)
            {
                Logger.Instance.Info(entityIdentification, $"width: {_viewW} and height: {_viewH} are same so no need to process");
                return;
            }

            UpdateView();
            // A refresh token makes the next render hide the self view via RefreshDequeue.
            RefreshEnqueue();
        }

        public void SpeakingLabelClicked(object sender, RoutedEventArgs e)
        {
            _context.FullScreenMethod();
        }


        /// <summary>
        /// The control's Tag must hold its IAssignment; a visitor then reads the participant id
        /// from it, and the casts throw if the sender is not set up that way.
        /// </summary>
        private string GetParticipantIdFromControl(object sender)
        {
            FrameworkElement el = (FrameworkElement)sender;
            IAssignment assignment = (IAssignment)el.Tag;

            ParticipantIdGetter visitor = new ParticipantIdGetter(entityIdentification);
            assignment.Accept(visitor);
            return visitor._id;
        }

        /// <summary>
        /// Toggles big tile mode for one participant; the whiteboard blocks the toggle entirely.
        /// </summary>
        public void UpdateBigTileView(string id, bool fullScreenClicked = false)
        {
            //White board should take precedence over other actions
            if (_context.IsWhiteBoardViewVisible())
            {
                return;
            }

            // A remote screen share participant is shown with an empty id on the big tile layout.
            if (_globalInstance.IsRemoteScreenShareParticipant(id))
            {
                id = string.Empty;
            }

            ((BigTileLayout)_bigTileLayout).ParticipantId = id;
            _isBigTileMode = !_isBigTileMode;

            _context.BigTileViewStageChange(fullScreenClicked);

            // Only leaving big tile mode calls UpdateView here; entering it enqueues nothing from
            // this method.
            if (!_isBigTileMode)
            {
                UpdateView();
            }

            _context.SetConfWindowsFocus();
            //Track Full Screen Clicked
            if (fullScreenClicked)
            {
                _context.TrackGAForFullScreen(_isBigTileMode);
            }
            // This follows _isBigTileMode.
            IsScreenShareInFullScreen = _isBigTileMode;
        }
        /// <summary>
        /// Toggles the pin for the tile's participant; a new pin goes to the front, so it takes the
        /// first tile.
        /// </summary>
        public void OnParticipantPinClicked(object sender, RoutedEventArgs e)
        {
            string participantId = GetParticipantIdFromControl(sender);

            if (_pinnedParticipants.Contains(participantId))
            {
                _pinnedParticipants.Remove(participantId);
            }
            else
            {
                _pinnedParticipants.AddFirst(participantId);
            }

            // With ParticipantPinClicked, IsUpdateReRender renders only when the participant has
            // no overlay on screen yet.
            UpdateView(participantId, CustomLayoutUpdateType.ParticipantPinClicked);

            if (_context.ParticipantSpeakingId() == participantId)
            {
                DisplaySpeakingLabel(participantId);
            }
        }
        /// <summary>
        /// Toggles mute for the tile's participant when the context allows it; being async void,
        /// errors from SetMuted are not returned to the caller.
        /// </summary>
        public async void OnParticipantMuteClicked(object sender, RoutedEventArgs e)
        {
            string participantId = GetParticipantIdFromControl(sender);

            if (!_context.IsMuteable(participantId))
            {
                return;
            }

            await _context.SetMuted(participantId, !_context.IsMuted(participantId));
        }

        /// <summary>
        /// The sender must be a WindowsFormsHost whose child is a Windows Forms Panel; every
        /// assignment is visited with the panel's pixel size, and the tile border is then shrunk to
        /// fit inside the new size.
        /// </summary>
        public void ParticipantViewSizeChanged(object sender,
            SizeChangedEventArgs e, ParticipantView view)
        {
            try
            {
                WindowsFormsHost windowsFormHost = (WindowsFormsHost)sender;

                System.Windows.Forms.Panel hostedView = (System.Windows.Forms.Panel)windowsFormHost.Child;

                ResizeVisitor resizeVisitor = new ResizeVisitor(_context, windowsFormHost, (uint)hostedView.Width, (uint)hostedView.Height);

                foreach (IAssignment assignment in _assignments)
                {
                    assignment.Accept(resizeVisitor);
                }
                if (view != null)
                {
                    if (e.HeightChanged || e.WidthChanged)
                    {
                        // The border is 2 less than the tile in each direction, for example 300 by
                        // 200 becomes 298 by 198; sizes of 2 or less are used as they are.
                        view.bdr.Height = e.NewSize.Height > 2 ? (e.NewSize.Height - 2) : e.NewSize.Height;
                        view.bdr.Width = e.NewSize.Width > 2 ? (e.NewSize.Width - 2) : e.NewSize.Width;
                    }
                }
            }
            catch (Exception ex) { Logger.Instance.Error(entityIdentification, ex); }
        }

        /// <summary>
        /// Advances the page by one page's worth of tiles, for example offset 0 with 9 tiles per
        /// page becomes 9; a layout that reports 0 tiles leaves the offset unchanged and returns.
        /// </summary>
        public void NextPageButtonClick(object sender, RoutedEventArgs e)
        {
            Logger.Instance.Info(entityIdentification, "NextPageButtonClick >>");
            ILayoutCalculator layoutCalculator = GetCurrentLayout();
            uint delta = layoutCalculator.CalculateMaxTilesCount((uint)_view.ActualWidth, (uint)_view.ActualHeight);
            Logger.Instance.Info(entityIdentification, $"delta = {delta}, _contactsOffset = {_contactsOffset}");
            _contactsOffset += delta;

            if (delta == 0)
            {
                return;
            }

            UpdateView();
            _context.TrackGAForLayoutPagination();
            Logger.Instance.Info(entityIdentification, "NextPageButtonClick <<");
        }
        /// <summary>
        /// Goes back one page and stops at 0, for example offset 4 with 9 tiles per page becomes 0;
        /// on the first page nothing changes and nothing is rendered.
        /// </summary>
        public void PreviousPageButtonClick(object sender, RoutedEventArgs e)
        {
            Logger.Instance.Info(entityIdentification, "PreviousPageButtonClick >>");
            ILayoutCalculator layoutCalculator = GetCurrentLayout();
            uint delta = layoutCalculator.CalculateMaxTilesCount((uint)_view.ActualWidth, (uint)_view.ActualHeight);
            Logger.Instance.Info(entityIdentification, $"delta = {delta}, _contactsOffset = {_contactsOffset}");

            uint prevOffset = _contactsOffset;

            if (delta > _contactsOffset)
            {
                _contactsOffset = 0;
            }
            else
            {
                _contactsOffset -= delta;
            }

            if (prevOffset == _contactsOffset)
            {
                return;
            }

            UpdateView();
            _context.TrackGAForLayoutPagination();
            Logger.Instance.Info(entityIdentification, "PreviousPageButtonClick <<");
        }
        private void ConferenceHostViewSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshParticipantsView();
        }
        /// <summary>
        /// Entry point for any change; it returns early when the context says no layout update is
        /// needed or the overlay is not created, treating a missing context or view as needing the
        /// update.
        /// </summary>
        public void UpdateView(string idOfparticpantTobeUpdated = "", CustomLayoutUpdateType customLayoutUpdateType = CustomLayoutUpdateType.None, string oldParticipantId = "")
        {
            if (!(_context?.IsLayoutUpdateRequired() ?? true) || !(_view?.IsOverlayCreated() ?? true))
            {
                Logger.Instance.Info(entityIdentification, $"{_context?.IsLayoutUpdateRequired()} {_view?.IsOverlayCreated()}", true);
                return;
            }
            // Dispatcher.Invoke runs DoUpdate synchronously on the UI thread, so a caller on
            // another thread waits for it, and a caller already on the UI thread runs it inline.
            _view?.Dispatcher.Invoke(() =>
           {
               DoUpdate(idOfparticpantTobeUpdated, customLayoutUpdateType, oldParticipantId);
           });
        }

        /// <summary>
        /// Collects the video views held by the current assignments through a visitor, skipping
        /// null entries.
        /// </summary>
        private List<ParticipantView> GetAllocatedVideoViews()
        {
            AllocatedViewsVisitor allocatedViewsVisitor = new AllocatedViewsVisitor();

            foreach (IAssignment assignment in _assignments)
            {
                if (assignment != null)
                {
                    assignment.Accept(allocatedViewsVisitor);
                }
            }

            return allocatedViewsVisitor._videoViews;
        }
        /// <summary>
        /// Collects the overlay views held by the current assignments; DoUpdate filters out nulls
        /// afterwards.
        /// </summary>
        private List<ParticipantView> GetAllocatedOverLayViews()
        {
            AllocatedViewsVisitor allocatedViewsVisitor = new AllocatedViewsVisitor();

            foreach (IAssignment assignment in _assignments)
            {
                assignment.Accept(allocatedViewsVisitor);
            }

            return allocatedViewsVisitor._overlayViews;
        }

        /// <summary>
        /// Lets the camera visitor give each assignment its camera, then hides every previously
        /// allocated view that this render did not reuse.
        /// </summary>
        private void AssignCameras(List<ParticipantView> previouslyAllocatedViews, IReadOnlyList<IAssignment> assignments)
        {
            try
            {
                Logger.Instance.Info(entityIdentification, $"AssignCameras > assignment.Accept(assignCamerasVisitor); Before cycle, count: {_assignments.Count} >>");
                IAssignmentVisitor assignCamerasVisitor = new AssignCamerasVisitor(this, _context, previouslyAllocatedViews, _loudestParticipants, assignments);
                foreach (IAssignment assignment in _assignments)
                {
                    if (assignment != null)
                    {
                        assignment.Accept(assignCamerasVisitor);
                    }
                }
                Logger.Instance.Info(entityIdentification, $"AssignCameras > _context.HideViews(previouslyAllocatedViews) >>");
                _context.HideViews(previouslyAllocatedViews);
                Logger.Instance.Info(entityIdentification, $"AssignCameras > _context.HideViews(previouslyAllocatedViews) <<");
            }
            catch (Exception ex) { Logger.Instance.Error(entityIdentification, ex); }
        }

        /// <summary>
        /// Precedence: PIP first, then big tile mode, then the chosen layout.
        /// </summary>
        public ILayoutCalculator GetCurrentLayout()
        {
            if (_context.IsPIPOn())
            {
                return _pipLayout;
            }
            else if (IsBigTileMode())
            {
                return _bigTileLayout;
            }
            else
            {
                return _currentLayout;
            }
        }

        public void OnSharingStateChanged()
        {
            UpdateView();
        }

        /// <summary>
        /// Selects a layout by type or, with TOGGLE, moves to the next entry of _layouts; any
        /// change resets paging to the first page, raises LayoutChanged and queues both a render
        /// and a refresh.
        /// </summary>
        public void ChangeLayout(LayoutType layout, uint maxTiles = 0)
        {
            if (_currentLayout == null)
            {
                return;
            }

            LayoutType currentLayout = _currentLayout.GetLayoutType();

            IEnumerable<ILayoutCalculator> layouts = GetLayouts();

            if (layouts == null || ((layouts != null) && layouts.Count() < 1))
            {
                return;
            }

            ILayoutCalculator newLayout;

            // A named layout is one of _layouts, the whiteboard's or the PIP one (a remote share,
            // from the fallback checks); big tile is chosen through GetCurrentLayout. The toggle
            // cycles _layouts only.
            if (layout != LayoutType.TOGGLE)
            {
                newLayout =
                    layouts.Append(_whiteBoardLayout).Append(_pipLayout).First(x => x.GetLayoutType() == layout);

                // A nonzero maxTiles overrides the layout's tiles per page, as the fallback checks
                // do for the whiteboard.
                if (maxTiles > 0)
                {
                    newLayout.SetMaxTilesPerPage(maxTiles);
                }
            }
            else if (layouts.Last().GetLayoutType() == currentLayout)
            {
                newLayout = layouts.First();
            }
            else
            {
                // Otherwise the entry after the current one is taken, for example speaker goes to
                // grid.
                newLayout =
                    layouts
                        .SkipWhile(x => !(x.GetLayoutType() == currentLayout))
                        .Skip(1)
                        .First();
            }

            _currentLayout = newLayout;
            _contactsOffset = 0;

            LayoutChanged.Invoke(this, new LayoutChangeEventArgs(_currentLayout.GetLayoutType()));
            Logger.Instance.Info(entityIdentification, $"Layout changed to {_currentLayout.GetLayoutType()}", true);

            UpdateView();
            RefreshEnqueue();
        }

        private IEnumerable<ILayoutCalculator> GetLayouts()
        {
            return _layouts;
        }

        /// <summary>
        /// Builds the tile order: pinned ids first, then the remaining remote ids that are not a
        /// remote screen share participant, for example remote A, B, C with C pinned gives C, A, B.
        /// </summary>
        private List<string> GetAllRemoteParticipants()
        {
            List<string> remoteParticipants = new List<string>(_remoteParticipants.Count);

            remoteParticipants.AddRange(_pinnedParticipants);

            foreach (var remoteParticipant in _remoteParticipants)
            {
                if (!_pinnedParticipants.Contains(remoteParticipant) && !TaltalixCallWrapper.GetInstance().IsRemoteScreenShareParticipant(remoteParticipant))
                {
                    remoteParticipants.Add(remoteParticipant);
                }
            }

            return remoteParticipants;
        }

        /// <summary>
        /// Snapshots the views on screen before deciding, because several update types patch those
        /// views in place instead of rendering.
        /// </summary>
        private void DoUpdate(string idOfparticpantTobeUpdated = "", CustomLayoutUpdateType customLayoutUpdateType = CustomLayoutUpdateType.None, string oldParticipantId = "")
        {
            try
            {
                // Kept in a field so that SwapParticipants and the next ReRender work with the
                // same snapshot.
                _previouslyAllocatedVideoViews = GetAllocatedVideoViews();

                List<ParticipantView> previouslyAllocatedOverLayViews = GetAllocatedOverLayViews()
                    .Where(x => x != null).ToList();

                bool isUpdateReRender = IsUpdateReRender(previouslyAllocatedOverLayViews, idOfparticpantTobeUpdated, customLayoutUpdateType, oldParticipantId);

                if (isUpdateReRender)
                {
                    RenderEnqueue();
                }
            }
            catch (Exception ex) { Logger.Instance.Error(entityIdentification, ex); }
        }

        /// <summary>
        /// Adds a token only while at most two are waiting, so a burst of updates queues at most
        /// three renders, and each timer tick consumes one.
        /// </summary>
        private void RenderEnqueue()
        {
            if (_renderQueue.Count > 2)
            {
                return;
            }
            _renderQueue.Enqueue(1);
        }

        /// <summary>
        /// Same cap as RenderEnqueue, for refresh requests.
        /// </summary>
        private void RefreshEnqueue()
        {
            if (_refreshQueue.Count > 2)
            {
                return;
            }
            _refreshQueue.Enqueue(1);
        }

        /// <summary>
        /// Consumes one refresh token per render and hides the self view while doing so.
        /// </summary>
        private void RefreshDequeue()
        {
            if (_refreshQueue.Count > 0)
            {
                _view.SetSelfViewVisibility(false);
                _refreshQueue.Dequeue();
            }
        }

        /// <summary>
        /// Brings remote video subscriptions in line with the new assignments; ids that only the
        /// previous set had are muted, and every id in the new set is unmuted, for example previous
        /// A, B and current B, C mutes A and unmutes B and C. Assignments whose id is empty are
        /// ignored.
        /// </summary>
        private void UpdateStreamStatus(List<IAssignment> prevAssignment, List<IAssignment> currentAssignments)
        {
            Dictionary<string, bool> prevSubscribedList = new Dictionary<string, bool>();
            Dictionary<string, bool> currentSubscribedList = new Dictionary<string, bool>();

            foreach (var assignment in prevAssignment)
            {
                ParticipantIdGetter visitor = new ParticipantIdGetter(entityIdentification);
                assignment.Accept(visitor);
                if (visitor._id != string.Empty)
                {
                    prevSubscribedList[visitor._id] = true;
                }
            }

            foreach (var assignment in currentAssignments)
            {
                ParticipantIdGetter visitor = new ParticipantIdGetter(entityIdentification);
                assignment.Accept(visitor);
                if (visitor._id != string.Empty)
                {
                    currentSubscribedList[visitor._id] = true;
                }
            }

            foreach (var item in prevSubscribedList)
            {
                if (!currentSubscribedList.ContainsKey(item.Key))
                {
                    TaltalixCallWrapper.GetInstance().MuteRemoteVideoStream(item.Key, true);
                }
            }

            foreach (var item in currentSubscribedList)
            {
                TaltalixCallWrapper.GetInstance().MuteRemoteVideoStream(item.Key, false);
            }
        }

        /// <summary>
        /// Runs on every timer tick and performs one full render; the order matters because the
        /// previous assignments must be cloned before the list is cleared and refilled, and the
        /// views must be placed before cameras are assigned.
        /// </summary>
        private void ReRender()
        {
            try
            {
                _rerenderCalledCount++;
                // With no queued request, an idle tick renders only when both the counter exceeds
                // 24 and the config asks for timer-based rendering, so at the default 200 ms
                // interval a periodic render happens on every 25th idle tick, about once every
                // five seconds.
                if (_renderQueue.Count == 0)
                {
                    if ((_rerenderCalledCount <= 24) || (_globalInstance.AppConfig?.IsTimerBasedRenderRequired != true))
                    {
                        // Skip Update to avoid bloating of CPU/Memory
                        return;
                    }
                }
                if (_renderQueue.Count > 0)
                {
                    _renderQueue.Dequeue();
                }
                _rerenderCalledCount = 0;

                // The fallback checks can switch layouts, which calls UpdateView inline on this UI
                // thread and queues one more render.
                ILayoutCalculator currentLayout = DoLayoutChangeFallbackChecks();

                uint viewW = (uint)_view.ActualWidth;
                uint viewH = (uint)_view.ActualHeight;

                List<IAssignment> firstPositions = currentLayout.GenerateAssignments(viewW, viewH, _context, GetAllRemoteParticipants(), this, ref _contactsOffset);

                List<IAssignment> prevAssignment = _assignments.Clone();

                _assignments.Clear();

                // Calculate is handed the emptied _assignments list, and the following steps read
                // that list as the new assignment set.
                List<PositionData> positionDataList = currentLayout.Calculate(firstPositions, _contactsOffset, viewW, viewH, _assignments);

                UpdateStreamStatus(prevAssignment, _assignments);

                ReusableViewPool viewPool = new ReusableViewPool(
                    _viewsByCamera,
                    _view.GetOverlayPlaceholder(),
                    _view.videoPlaceHolder,
                    GetViewDictionary());

                // Taking the refresh token here hides the self view before the new positions are
                // applied.
                RefreshDequeue();

                UpdateLayout(positionDataList, _view, viewPool, _assignments);

                _view.conferenceMessage.FontSize = 40;
                CalInitialHeight(_assignments);

                AssignCameras(_previouslyAllocatedVideoViews, _assignments);

                // Recorded only after a render finishes without an exception, so a failed render
                // is not treated as done by RefreshParticipantsView.
                _viewW = viewW;
                _viewH = viewH;
            }
            catch (Exception ex) { Logger.Instance.Error(entityIdentification, ex); }
        }

        /// <summary>
        /// Pairs each canvas with the pool its elements come from: overlay controls on the overlay
        /// canvas, video views on the video canvas.
        /// </summary>
        private IEnumerable<Tuple<Canvas, ConferenceElementsPool>> GetViewDictionary()
        {
            return new[]
            {
                new Tuple<Canvas, ConferenceElementsPool>(_view.GetOverlayPlaceholder(), _overlayViewPool),
                new Tuple<Canvas, ConferenceElementsPool>(_view.videoPlaceHolder, _videoViewPool)
            };
        }

        /// <summary>
        /// Stored separately from the context's sharing flag; DoLayoutChangeFallbackChecks only
        /// logs a mismatch, and either flag being set counts as sharing.
        /// </summary>
        public void SetRemoteShareOn(bool isSharing)
        {
            _remoteShareOn = isSharing;
        }

        /// <summary>
        /// Forces the layout the current state requires before rendering: a visible whiteboard
        /// forces the whiteboard layout with the global tile count and then wins over everything,
        /// and remote sharing forces PIP unless PIP or big tile is already active or manual
        /// audio-only mode is on.
        /// </summary>
        private ILayoutCalculator DoLayoutChangeFallbackChecks()
        {
            ILayoutCalculator currentLayout = GetCurrentLayout();
            //Should not happen, but if _remoteShareOn and _context.IsRemoteSharingOn() mismatched
            if (_remoteShareOn != _context.IsRemoteSharingOn())
            {
                Logger.Instance.LogWarningMessage(entityIdentification, $"Remote Share Flag mismatched local {_remoteShareOn} global {_context.IsRemoteSharingOn()}");
            }

            if (_context.IsWhiteBoardViewVisible() && currentLayout.GetLayoutType() != LayoutType.WhiteBoard)
            {
                ChangeLayout(LayoutType.WhiteBoard, _globalInstance.WhiteBoardMaxTilesPerPage);
                currentLayout = GetCurrentLayout();
            }

            if (_context.IsWhiteBoardViewVisible() && currentLayout.GetLayoutType() == LayoutType.WhiteBoard)
            {
                return currentLayout;
            }

            LayoutType layout = currentLayout.GetLayoutType();

            if (_remoteShareOn || _context.IsRemoteSharingOn())
            {
                if (layout != LayoutType.PiPView && layout != LayoutType.BigTileView &&
                    !_context.IsManualAudioOnlyMode())
                {
                    ChangeLayout(LayoutType.PiPView);
                    currentLayout = GetCurrentLayout();
                }
            }

            return currentLayout;
        }

        /// <summary>
        /// Stops any running tick, sets the interval and attaches the tick handler; it is called
        /// once from the constructor, so the handler is attached once.
        /// </summary>
        private void StartRenderingTimer(int duration)
        {
            if (_renderingTimer == null)
            {
                return;
            }

            StopRenderingTimer();

            _renderingTimer.Interval = duration;
            _renderingTimer.Tick += new EventHandler(OnRenderingTimer_Tick);
            _renderingTimer.Start();
        }

        private void StopRenderingTimer()
        {
            if (_renderingTimer != null && _renderingTimer.Enabled)
            {
                _renderingTimer.Stop();
            }
        }

        private void OnRenderingTimer_Tick(object sender, EventArgs e)
        {
            ReRender();
        }

        /// <summary>
        /// Decides whether an update needs a full render or can be applied to the views already on
        /// screen; the result starts as true, and several cases may change the views' view models
        /// directly.
        /// </summary>
        private bool IsUpdateReRender(List<ParticipantView> previouslyAllocatedOverLayViews, string idOfparticpantTobeUpdated,
            CustomLayoutUpdateType customLayoutUpdateType, string oldParticipantId = "")
        {
            ParticipantView matchedPartipantView = previouslyAllocatedOverLayViews.FirstOrDefault(x => x?.ViewModel?.Id == idOfparticpantTobeUpdated);

            bool isReRender = true;

            // An id with no overlay on screen needs no render unless it is a move; cases that do
            // not assign in the switch keep this value, for example a microphone change for an
            // off-screen participant gives false.
            if (!string.IsNullOrEmpty(idOfparticpantTobeUpdated) && matchedPartipantView == null)
            {
                isReRender = (customLayoutUpdateType == CustomLayoutUpdateType.PARTICIPANT_MOVED);
            }

            switch (customLayoutUpdateType)
            {
                case CustomLayoutUpdateType.CameraAdded:
                case CustomLayoutUpdateType.CameraRemoved:
                    isReRender = true;
                    break;

                case CustomLayoutUpdateType.ParticipantJoined:
                    // Joins and leaves also ask the context menu to refresh.
                    UpdateParticipantJoinedStatus(ref isReRender);
                    Messenger.Default.Send(new RefreshContextMenu(true, ""));
                    break;

                case CustomLayoutUpdateType.ParticipantLeft:
                    UpdateParticipantLeftStatus(idOfparticpantTobeUpdated, ref isReRender);
                    Messenger.Default.Send(new RefreshContextMenu(true, ""));
                    break;

                case CustomLayoutUpdateType.MicrophoneStateUpdated:
                    UpdateMicrophoneState(ref isReRender, idOfparticpantTobeUpdated, matchedPartipantView);
                    break;

                case CustomLayoutUpdateType.HandRaised:
                    UpdateHandRaisedStatus(ref isReRender, matchedPartipantView, idOfparticpantTobeUpdated);
                    break;
                case CustomLayoutUpdateType.LowerAllHands:
                    UpdateLowerAllHandsStatus(ref isReRender, previouslyAllocatedOverLayViews);
                    break;
                case CustomLayoutUpdateType.PARTICIPANT_MOVED:
                    isReRender = SwapParticipants(previouslyAllocatedOverLayViews, oldParticipantId, idOfparticpantTobeUpdated);
                    Messenger.Default.Send(new RefreshContextMenu(true, ""));
                    break;

                case CustomLayoutUpdateType.ParticipantPinClicked:
                    // A participant already on screen keeps its tile, so only an off-screen
                    // participant needs a render.
                    isReRender = (matchedPartipantView == null);
                    break;
                case CustomLayoutUpdateType.LoudestParticipantChanged:
                    isReRender = true;
                    break;

                case CustomLayoutUpdateType.UnmutedParticipants:
                    UpdateParticipantCount(ref isReRender, previouslyAllocatedOverLayViews);
                    break;

                case CustomLayoutUpdateType.MaxTilePerPageChanged:
                    // A new page size invalidates the current offset, so paging restarts from the
                    // first page.
                    _contactsOffset = 0;
                    isReRender = true;
                    break;

                case CustomLayoutUpdateType.RightSideWindowsChanged:
                    // A change to the right-side windows also hides the self view during the
                    // render.
                    RefreshEnqueue();
                    isReRender = true;
                    break;

                case CustomLayoutUpdateType.ReactionSent:
                    UpdateReactionStatus(ref isReRender, matchedPartipantView, idOfparticpantTobeUpdated, previouslyAllocatedOverLayViews);
                    break;

                default:
                    isReRender = true;
                    break;
            }

            return isReRender;
        }

        /// <summary>
        /// Renders only when the layout can show more participants than there are overlays, for
        /// example 9 allowed and 6 overlays; otherwise the value from before the switch stands.
        /// </summary>
        private void UpdateParticipantCount(ref bool isReRender, List<ParticipantView> previouslyAllocatedOverLayViews)
        {
            if (MaxParticipantsList() > previouslyAllocatedOverLayViews.Count)
            {
                // Need to allocate a new view.
                isReRender = true;
            }
        }

        /// <summary>
        /// Clears the raised-hand flag on every overlay in place, with no render; with no overlays
        /// the value from before the switch stands.
        /// </summary>
        private void UpdateLowerAllHandsStatus(ref bool isReRender, List<ParticipantView> previouslyAllocatedOverLayViews)
        {
            if (previouslyAllocatedOverLayViews != null && previouslyAllocatedOverLayViews.Any())
            {
                isReRender = false;
                previouslyAllocatedOverLayViews.Where(x => x != null).ToList().
                       ForEach(x => x.ViewModel.HandRaised = false);
            }
        }

        /// <summary>
        /// Copies the context's hand state onto the participant's overlay without a render when the
        /// participant is on screen.
        /// </summary>
        private void UpdateHandRaisedStatus(ref bool isReRender, ParticipantView matchedPartipantView, string idOfparticpantTobeUpdated)
        {
            if (!string.IsNullOrEmpty(idOfparticpantTobeUpdated) && matchedPartipantView != null)
            {
                isReRender = false;
                matchedPartipantView.ViewModel.HandRaised = _context.HandRaised(idOfparticpantTobeUpdated);
            }
        }

        /// <summary>
        /// Applies a mute change to the participant's overlay without a render; a muted participant
        /// also loses the loudest and speaking highlights on both views and leaves the loudest
        /// list.
        /// </summary>
        private void UpdateMicrophoneState(ref bool isReRender, string idOfparticpantTobeUpdated, ParticipantView matchedPartipantView)
        {
            if (!string.IsNullOrEmpty(idOfparticpantTobeUpdated) && (matchedPartipantView?.ViewModel != null))
            {
                isReRender = false;
                matchedPartipantView.ViewModel.Muted = _context.IsMuted(idOfparticpantTobeUpdated);

                if (matchedPartipantView.ViewModel.Muted)
                {
                    // The mutex can be taken here even when OnLoudestParticipantChanged already
                    // holds it on this thread, since the owning thread may acquire it again.
                    _mutex.WaitOne();
                    RemoveLoudestSpeaker(idOfparticpantTobeUpdated);
                    _mutex.ReleaseMutex();

                    IAssignment assignment = _assignments.FirstOrDefault(p => p?.Id == idOfparticpantTobeUpdated);

                    assignment.VideoView.ViewModel.LoudestVisibility = false;
                    assignment.VideoView.ViewModel.Loudest = false;

                    assignment.OverlayView.ViewModel.LoudestVisibility = false;
                    assignment.OverlayView.ViewModel.Loudest = false;

                    UpdateSpeakingFlag(GetParticipantVideoView(idOfparticpantTobeUpdated), false);
                }

                // Sends the new mute state to the context menu.
                Messenger.Default.Send(new RefreshContextMenu(false, "", matchedPartipantView.ViewModel.Muted));
            }

        }

        /// <summary>
        /// Walks the video view's visual tree: its content is a Border whose child Grid holds, as
        /// its second child, a Grid whose first child is the ParticipantVideoView; it returns null
        /// when the assignment or any level is missing, and the casts assume this template shape.
        /// </summary>
        private LayoutParticipantModel GetParticipantVideoView(string idOfparticpantTobeUpdated)
        {
            IAssignment assignment = _assignments.FirstOrDefault(p => p?.Id == idOfparticpantTobeUpdated);
            Border border = (Border)assignment?.VideoView.Content;
            Grid hostGrid = (Grid)border?.Child;
            Grid container = (Grid)hostGrid?.Children[1];
            if (container != null)
            {
                ParticipantVideoView videoView = (ParticipantVideoView)container.Children[0];
                return videoView?.ViewModel;
            }

            return null;
        }

        /// <summary>
        /// Renders only when the leaving participant is among those the layout currently shows.
        /// </summary>
        private void UpdateParticipantLeftStatus(string participantId, ref bool isReRender)
        {
            isReRender = IsParticipantInRenderList(participantId);
        }

        /// <summary>
        /// Renders only when a free tile remains, for example 5 assignments with sharing on and a
        /// streaming self camera leave 4 used tiles, which is below a limit of 9.
        /// </summary>
        private void UpdateParticipantJoinedStatus(ref bool isReRender)
        {
            int tilesUsed = _assignments.Count;

            if (_context.IsRemoteSharingOn())
            {
                // reduce one tile in case of remote sharing for screen share tile.
                tilesUsed--;
            }
            //If the self view camera cannot stream, we dont want that camera to take up a tile
            tilesUsed = _context.GetSelfViewLocalCamera()?.CanStreamVideo ?? false ? tilesUsed : tilesUsed - 1;

            isReRender = tilesUsed < (MaxParticipantsList());
        }
        /// <summary>
        /// True for GridLayout and SquareTileGridLayout; OnLoudestParticipantMethod then takes one
        /// more candidate from the front of the list.
        /// </summary>
        private bool IsSpeakerLayout()
        {
            return _currentLayout is GridLayout || _currentLayout is SquareTileGridLayout;
        }
        /// <summary>
        /// Handles a loudest-speaker move: when both the old and new speakers have overlays, the
        /// highlight is moved in place, and when the old speaker had video but the new one has
        /// none, a render is requested; the new speaker's video view is marked speaking either way.
        /// Without snapshots, or on an exception, true is returned.
        /// </summary>
        private bool SwapParticipants(List<ParticipantView> previouslyAllocatedOverLayViews, string oldParticipatId,
            string idOfparticpantTobeUpdated)
        {
            bool isReRender = true;
            try
            {
                if (previouslyAllocatedOverLayViews != null && previouslyAllocatedOverLayViews.Any() &&
                    _previouslyAllocatedVideoViews?.Any() == true)
                {
                    ParticipantView matchedOverlay = GetOverlayView(previouslyAllocatedOverLayViews, oldParticipatId);
                    ParticipantView newOverlay = GetOverlayView(previouslyAllocatedOverLayViews, idOfparticpantTobeUpdated);
                    ParticipantView oldVideoView = GetOldVideoView(oldParticipatId);
                    ParticipantView newVideoView = GetNewVideoView(idOfparticpantTobeUpdated);

                    if (newOverlay != null && matchedOverlay != null)
                    {
                        ResetOldLoudestSpeakers(previouslyAllocatedOverLayViews);

                        //need to update new overlay if spot light is on, and updated participant needs set loudest property on
                        isReRender = UpdateParticipantOverlay(newOverlay);
                    }
                    else if (oldVideoView != null && newVideoView == null)
                    {
                        //if there is not requirement of rendering then its a video off event, we need to re-render
                        isReRender = true;
                    }

                    UpdateSpeakingFlag(newVideoView?.ViewModel, true);
                }
            }
            catch (Exception ex) { Logger.Instance.Error(entityIdentification, ex); }

            return isReRender;
        }

        /// <summary>
        /// Clears the loudest highlight on every overlay before one is set again.
        /// </summary>
        private void ResetOldLoudestSpeakers(List<ParticipantView> previouslyAllocatedOverLayViews)
        {
            foreach (ParticipantView item in previouslyAllocatedOverLayViews.ToList())
            {
                SetLoudestValue(item, false);
            }
        }

        private void SetLoudestValue(ParticipantView participantView, bool value)
        {
            if (participantView?.ViewModel != null)
            {
                participantView.ViewModel.Loudest = value;
            }
        }

        private static void UpdateSpeakingFlag(LayoutParticipantModel participantViewModel, bool isSpeaking)
        {
            if (participantViewModel != null)
            {
                participantViewModel.Speaking = isSpeaking;
            }
        }

        /// <summary>
        /// In grid layouts or while sharing, the new speaker's overlay is highlighted in place with
        /// no render; the speaker and contacts list layouts need a render, because there the
        /// speaker's tile position depends on the order; a missing view model also leads to a
        /// render.
        /// </summary>
        private bool UpdateParticipantOverlay(ParticipantView newOverlay)
        {
            bool isReRender = true;
            if (newOverlay?.ViewModel != null)
            {
                if ((_currentLayout is GridLayout || _currentLayout is SquareTileGridLayout || _context.IsRemoteSharingOn()))
                {
                    SetLoudestValue(newOverlay, true);
                    isReRender = false;
                }
                else if ((_currentLayout is ContactsListLayout || _currentLayout is SquareTileSpeakerLayout))
                {
                    isReRender = true;
                }
            }
            return isReRender;
        }

        /// <summary>
        /// Look up a snapshot video view by participant id; views without a data context are
        /// skipped.
        /// </summary>
        private ParticipantView GetNewVideoView(string idOfparticpantTobeUpdated) => _previouslyAllocatedVideoViews.FirstOrDefault(x => x != null && x.DataContext != null && x.ViewModel.Id == idOfparticpantTobeUpdated);
        private ParticipantView GetOldVideoView(string oldParticipatId) => _previouslyAllocatedVideoViews.FirstOrDefault(x => x != null && x.DataContext != null && x.ViewModel.Id == oldParticipatId);

        private ParticipantView GetOverlayView(List<ParticipantView> previouslyAllocatedOverLayViews, string participatId)
            => previouslyAllocatedOverLayViews.FirstOrDefault(x => x != null && x.ViewModel.Id == participatId);

        /// <summary>
        /// Rebuilds the same drawing order the field starts with; UpdateLayout uses it after
        /// Dispose has set the field to null.
        /// </summary>
        private void GetLayoutElementZOrder()
        {
            _layoutElementZOrder = new List<LayoutElementType>()
            {
                LayoutElementType.Participant,
                LayoutElementType.TRANS_OVERLAY_VIEW,
                LayoutElementType.SpeakingLabel,
                LayoutElementType.PARTICIPANT_SPEAKING_ICON,
                LayoutElementType.SELF_VIEW
            };
        }
        /// <summary>
        /// Places every element in drawing order, returns the pool's unused views, then sets the
        /// status message from the assignment stats; while a room switch is in progress the message
        /// is the connect string instead.
        /// </summary>
        private void UpdateLayout(List<PositionData> positionDataList, NORVITRO.Views.Conference.ConferenceLayoutView conferenceLayoutView, NORVITRO.ViewModels.Conference.Customlayout.ViewPool.ReusableViewPool viewPool, IReadOnlyList<IAssignment> assignments)
        {
            try
            {
                if (_layoutElementZOrder == null)
                {
                    GetLayoutElementZOrder();
                }
                if (viewPool == null)
                {
                    return;
                }

                Logger.Instance.Info(entityIdentification, $"UpdateLayout >>");

                if (positionDataList != null && positionDataList.Any())
                {
                    // Sorts by position in _layoutElementZOrder, for example Participant at index
                    // 0 comes before SELF_VIEW at 4; a type missing from the list gets index -1
                    // and comes first.
                    positionDataList.Sort((a, b) => _layoutElementZOrder.IndexOf(a.Type) - _layoutElementZOrder.IndexOf(b.Type));
                    foreach (PositionData p in positionDataList)
                    {
                        ProcessUserLayoutPosition(p, viewPool);
                    }
                }

                Logger.Instance.Info(entityIdentification, $"viewPool.ReleaseUnused(); >>");
                viewPool.ReleaseUnused();
                Logger.Instance.Info(entityIdentification, $"viewPool.ReleaseUnused(); <<");

                AssignmentsStats assignmentsStats = UpdateAssignmentsStats(assignments);
                string conferenceMessage = GetConferenceMessage(assignmentsStats);

                conferenceLayoutView.conferenceMessage.Text = !_isRoomSwtich ? conferenceMessage : Resources.StrConnect;
                Logger.Instance.Info(entityIdentification, $"UpdateLayout <<");
            }
            catch (Exception ex) { Logger.Instance.Error(entityIdentification, ex); }
        }

        /// <summary>
        /// Gets a pooled view for the element; for participant elements the video and overlay views
        /// are attached to the assignment, and the video view is removed from the snapshot so that
        /// AssignCameras does not hide it. Other element types are only positioned, and an element
        /// with no video view is not positioned at all.
        /// </summary>
        private void ProcessUserLayoutPosition(PositionData positionData, ReusableViewPool viewPool)
        {
            if (positionData == null)
            {
                return;
            }

            ViewSetter viewSetter = new ViewSetter();

            ViewData viewData = GetViewData(viewPool, positionData);

            if (viewData == null)
            {
                return;
            }

            if (CanAssign(positionData))
            {
                ParticipantView view = viewData.VideoView();

                if (view == null)
                {
                    return;
                }

                viewSetter._videoView = view;
                viewSetter._overlayView = viewData.OverlayView();

                positionData?.Assignment?.Accept(viewSetter);

                _previouslyAllocatedVideoViews.Remove(view);
            }

            viewData.Initialize(
                positionData.X,
                positionData.Y,
                positionData.W,
                positionData.H,
                positionData.Enabled);
        }

        /// <summary>
        /// Returns an empty message for direct calls and when one participant is present with a
        /// streaming self camera; otherwise PreapareConferenceMessage decides.
        /// </summary>
        private string GetConferenceMessage(AssignmentsStats assignmentsStats)
        {
            if (_context.IsDirectCall())
            {
                return string.Empty;
            }

            // Uses the larger of the context's count and the rendered total, so a lagging count on
            // either side does not hide participants.
            int participantsCount = Math.Max(_context.GetParticipantCount(), assignmentsStats._totalParticipants);
            if (participantsCount == 1)
            {
                if (_context.GetSelfViewLocalCamera()?.CanStreamVideo ?? false)
                {
                    return string.Empty;
                }
            }

            return PreapareConferenceMessage(assignmentsStats);
        }

        /// <summary>
        /// Only a count of 0 yields the connect string; any other count gives an empty message.
        /// </summary>
        private string PreapareConferenceMessage(AssignmentsStats assignmentsStats)
        {
            string conferenceMessage = string.Empty;
            int participantsCount = Math.Max(_context.GetParticipantCount(), assignmentsStats._totalParticipants);
            if (participantsCount == 0)
            {

                conferenceMessage = Resources.StrConnect;
            }

            return conferenceMessage;
        }

        /// <summary>
        /// Lets the stats visitor accumulate over all non-null assignments; an empty or null list
        /// yields fresh zero stats.
        /// </summary>
        private AssignmentsStats UpdateAssignmentsStats(IReadOnlyList<IAssignment> assignments)
        {
            AssignmentsStats stats = new AssignmentsStats();

            if (assignments != null && assignments.Any())
            {
                foreach (IAssignment assigment in assignments)
                {
                    if (assigment != null)
                    {
                        assigment.Accept(stats);
                    }
                }
            }

            return stats;
        }

        /// <summary>
        /// Only participant-type elements get a video and overlay view attached; labels, icons,
        /// overlays and the self view are just positioned.
        /// </summary>
        private bool CanAssign(PositionData positionData)
        {
            bool canAssign = true;
            switch (positionData.Type)
            {
                case LayoutElementType.SpeakingLabel:
                case LayoutElementType.PARTICIPANT_SPEAKING_ICON:
                case LayoutElementType.TRANS_OVERLAY_VIEW:
                case LayoutElementType.SELF_VIEW:
                    canAssign = false;
                    break;

                default:
                    canAssign = true;
                    break;
            }

            return canAssign;
        }

        private ViewData GetViewData(ReusableViewPool viewPool, PositionData data)
        {
            Logger.Instance.Info(entityIdentification, $"ViewPool: whiteboard: {_context.IsWhiteBoardViewVisible()} data type: {data.Type}");

            ViewData viewData = viewPool.Get(data.Type, data.Assignment);

            return viewData;
        }

        /// <summary>
        /// Adds the id once, at the end of the display order, under the mutex; it does not request
        /// an update itself.
        /// </summary>
        public void OnRemoteParticipantJoined(string participantId)
        {
            _mutex.WaitOne();

            if (_remoteParticipants.Contains(participantId))
            {
                _mutex.ReleaseMutex();
                return;
            }

            _remoteParticipants.Add(participantId);

            _mutex.ReleaseMutex();
        }

        /// <summary>
        /// Drops the id from all three lists and leaves big tile mode whichever participant was
        /// enlarged; an unknown id changes nothing.
        /// </summary>
        public void OnRemoteParticipantLeft(string participantId)
        {
            _mutex.WaitOne();

            if (!_remoteParticipants.Contains(participantId))
            {
                _mutex.ReleaseMutex();
                return;
            }

            _isBigTileMode = false;
            _remoteParticipants.Remove(participantId);
            RemoveLoudestSpeaker(participantId);
            _pinnedParticipants.Remove(participantId);

            _mutex.ReleaseMutex();
        }

        /// <summary>
        /// Adds every active id not yet tracked to the front of the loudest list, then removes
        /// tracked ids that are no longer active; the copies made with ToList allow removing while
        /// iterating. For example, adding A then B when neither is tracked gives the order B, A.
        /// </summary>
        public void OnUpdateActiveParticipantList(List<string> activeParticipants)
        {
            _mutex.WaitOne();

            foreach (var participantId in activeParticipants.ToList())
            {
                AddLoudestSpeaker(participantId);
            }

            var loudestParticipants = _loudestParticipants;
            //For all dormant participants, remove them from _loudestParticipants.
            foreach (var participantId in loudestParticipants.ToList())
            {
                if (!activeParticipants.Contains(participantId))
                {
                    RemoveLoudestSpeaker(participantId);
                }
            }

            _mutex.ReleaseMutex();
        }

        /// <summary>
        /// Ignores an id that is already tracked, so the list has no duplicates.
        /// </summary>
        private void AddLoudestSpeaker(string participantId)
        {

            if (!_loudestParticipants.Contains(participantId))
            {
                _loudestParticipants.AddFirst(participantId);
            }
        }

        private void RemoveLoudestSpeaker(string participantId)
        {
            if (_loudestParticipants.Contains(participantId))
            {
                _loudestParticipants.Remove(participantId);
            }
        }

        /// <summary>
        /// Moves a newly loud remote participant to the front of the loudest list and, when needed,
        /// to the front of the display order, holding the mutex the whole time.
        /// </summary>
        public void OnLoudestParticipantChanged(string participantId)
        {
            _mutex.WaitOne();
            bool activeSpeaker = false;
            // The previous loudest speaker, kept so that the update below can report the move from
            // it to the new one.
            var olderParticipant = _loudestParticipants?.FirstOrDefault();
            string leastActiveSpeaker = string.Empty;

            try
            {
                ILayoutCalculator currentLayout = GetCurrentLayout();

                // Removing then re-adding moves an existing id to the front of the loudest list; a
                // non-remote id is only removed.
                RemoveLoudestSpeaker(participantId);

                if (_remoteParticipants?.Contains(participantId) != true)
                {
                    return;
                }

                AddLoudestSpeaker(participantId);

                // No reorder is needed when the participant is already first, a later page is
                // shown, or a grid layout or sharing already shows them.
                if (IsActiveSpeaker(currentLayout, participantId))
                {
                    return;
                }

                activeSpeaker = IsParticipantInRenderPage(participantId);
                if (activeSpeaker)
                {
                    // A shown participant swaps with the first entry, for example A, B, C, D with
                    // C loud becomes C, B, A, D.
                    _remoteParticipants[_remoteParticipants.IndexOf(participantId)] = _remoteParticipants[0];
                    _remoteParticipants[0] = participantId;
                }
                else
                {
                    OnLoudestParticipantMethod(participantId, currentLayout, leastActiveSpeaker);
                }
                return;
            }
            catch (Exception ex)
            {
                Logger.Instance.Info(entityIdentification, _remoteParticipants.ToString() + "leastActiveSpeaker:" + leastActiveSpeaker + "participantId" + participantId, true);
                Logger.Instance.Error(entityIdentification, ex);
                return;
            }
            finally
            {
                if (activeSpeaker || _contactsOffset == 0)
                {
                    var updatedParticipant = _loudestParticipants?.First?.Value ?? participantId;
                    UpdateView(updatedParticipant, CustomLayoutUpdateType.PARTICIPANT_MOVED, olderParticipant);
                }
                _mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Brings an off-page or unshown loud participant to the front of the display order,
        /// choosing which shown participant to swap out; the least active candidate is the last of
        /// the first page's entries that are not in the loudest list.
        /// </summary>
        public void OnLoudestParticipantMethod(string participantId, ILayoutCalculator currentLayout, string leastActiveSpeaker)
        {
            // One tile is given up to the screen share while sharing.
            int maxParticipants = currentLayout.MaxParticipantsList();

            if (_context.IsRemoteSharingOn())
            {
                maxParticipants = maxParticipants - 1;
            }

            IEnumerable<string> mostActiveSpeakers = _remoteParticipants.Take(IsSpeakerLayout() ? maxParticipants + 1 : maxParticipants);

            List<string> activeParticipantsList = mostActiveSpeakers?.ToList();

            for (var index = 0; index < maxParticipants; index++)
            {
                if (_remoteParticipants.Count > index && _loudestParticipants.Contains(_remoteParticipants[index]))
                {
                    activeParticipantsList?.Remove(_remoteParticipants[index]);
                }
            }

            // With no quiet candidate left, the entry in the last slot of the page is used.
            leastActiveSpeaker = (activeParticipantsList != null) && activeParticipantsList.Any()
                        ? activeParticipantsList.LastOrDefault()
                        : _remoteParticipants[maxParticipants - 1];

            // Three-way move: the loud participant goes first, the former first entry takes the
            // least active slot, and the least active takes the loud participant's old place; for
            // example A, B, C, D, E with page size 3, A and E loud, not a grid layout and no
            // sharing, picks C and gives E, B, A, D, C.
            if (IsParticipantInRemoteList(participantId, leastActiveSpeaker))
            {

                _remoteParticipants[_remoteParticipants.IndexOf(leastActiveSpeaker)] = _remoteParticipants[0];
                _remoteParticipants[_remoteParticipants.IndexOf(participantId)] = leastActiveSpeaker;
                _remoteParticipants[0] = participantId;
                return;
            }

            // Otherwise the participant is moved to the front and everyone else keeps their
            // relative order.
            List<string> updatedList = new List<string>(_remoteParticipants.Count);
            _remoteParticipants.Remove(participantId);
            updatedList.Add(participantId);
            updatedList.AddRange(_remoteParticipants);

            _remoteParticipants.Clear();
            _remoteParticipants.AddRange(updatedList);
        }

        /// <summary>
        /// True when the participant is in the remote list and the current layout reports them
        /// among the shown assignments.
        /// </summary>
        private bool IsParticipantInRenderPage(string participantId)
        {
            return _remoteParticipants.IndexOf(participantId) > -1 &&
                    GetCurrentLayout().ReorderItemsOnLoudestParticipantChanged(_assignments, participantId);
        }

        /// <summary>
        /// True when the participant is in the remote list at a different index from the least
        /// active one; Object.Equals compares the two boxed indices by value.
        /// </summary>
        private bool IsParticipantInRemoteList(string participantId, string leastActiveSpeaker)
        {
            return _remoteParticipants.IndexOf(participantId) > -1 &&
                !Object.Equals(_remoteParticipants.IndexOf(leastActiveSpeaker), _remoteParticipants.IndexOf(participantId));
        }

        public bool IsPinned(string id)
        {
            return _pinnedParticipants.Contains(id);
        }

        public bool NoRemoteTiles()
        {
            return GetCurrentLayout().NoRemoteTiles;
        }

        /// <summary>
        /// Changes the tiles per page of the layout in effect; a layout reporting 0 is left
        /// unchanged and nothing is rendered.
        /// </summary>
        public void SetMaxTilesPerPage(uint maxTiles)
        {
            uint maxTilesOld = GetCurrentLayout().MaxTilesPerPage();

            if (maxTilesOld == 0)
            {
                return;
            }

            GetCurrentLayout().SetMaxTilesPerPage(maxTiles);
            // The panel's tile count follows the layout; an unchanged count raises nothing, so
            // the timer's re-apply of the same value ends there.
            if (GetCurrentLayout().MaxTilesPerPage() != maxTilesOld)
            {
                MaxTilesChanged?.Invoke(this, EventArgs.Empty);
            }
            // Always requests an update, which resets paging to the first page.
            UpdateView("", CustomLayoutUpdateType.MaxTilePerPageChanged);
        }

        public int MaxParticipantsList()
        {
            return GetCurrentLayout().MaxParticipantsList();
        }

        public uint GetCurrentMaxTiles()
        {
            return GetCurrentLayout().MaxTilesPerPage();
        }

        public uint GetLayoutHeight()
        {
            return (uint)_view.ActualHeight;
        }

        /// <summary>
        /// Leaves big tile mode without calling the context or updating the view.
        /// </summary>
        public void TurnOffBitTileMode()
        {
            if (_isBigTileMode)
            {
                _isBigTileMode = !_isBigTileMode;
            }
        }

        public bool IsBigTileMode()
        {
            return _isBigTileMode;
        }

        /// <summary>
        /// Broadcasts the speaking label; it is enabled only for a participant without video who is
        /// not pinned while non-video participants are hidden, and not when left is set. With
        /// featureToggled, left is replaced by the participant's mute state, so a muted
        /// participant's label is disabled and flagged muted.
        /// </summary>
        public void DisplaySpeakingLabel(string participantId, bool left = false, bool featureToggled = false)
        {
            bool show = (!_context.IsVideoOn(participantId) && !IsPinned(participantId) &&
                        _context.HideNonVideoParticipants());

            if (featureToggled)
            {
                left = _context.IsMuted(participantId);
            }

            Messenger.Default.Send(new ParticipantSpeaking()
            {
                Text = _context.ParticipantSpeakingLabel(),
                Enable = show && !left,
                IsMuted = left
            });
        }

        public LayoutType GetLayoutType()
        {
            return _currentLayout.GetLayoutType();
        }

        public void IsRoomSwitch(bool isRoomSwitch)
        {
            this._isRoomSwtich = isRoomSwitch;
        }

        public void UpdateConferenceMessage()
        {
            _view.conferenceMessage.Text = Resources.StrConnect;
        }

        /// <summary>
        /// The caller has already ensured the participant is in the remote list, so index 0 exists.
        /// </summary>
        private bool IsActiveSpeaker(ILayoutCalculator currentLayout, string participantId)
        {
            if (string.Equals(_remoteParticipants[0], participantId) || _contactsOffset > 0)
            {
                return true;
            }
            if (currentLayout.ReorderItemsOnLoudestParticipantChanged(_assignments, participantId))
            {
                if (currentLayout is GridLayout || currentLayout is SquareTileGridLayout ||
                    _context.IsRemoteSharingOn())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Delegates to the current layout's check against the current assignments.
        /// </summary>
        public bool IsParticipantInRenderList(string participantId)
        {
            return GetCurrentLayout().ReorderItemsOnLoudestParticipantChanged(_assignments, participantId);
        }

        /// <summary>
        /// Writes a one-line stats summary onto every overlay with a participant id; the requested
        /// and actual quality are shown by the first letter of their enum names. Without a stats
        /// provider nothing changes.
        /// </summary>
        public void UpdateDebugStats()
        {
            ITaltalixCallStatsObjectProvider provider = TaltalixCallWrapper.GetInstance().GetCallStatsProvider();

            if (provider == null)
            {
                return;
            }

            List<ParticipantView> previouslyAllocatedOverLayViews = GetAllocatedOverLayViews();

            foreach (ParticipantView overlayView in previouslyAllocatedOverLayViews)
            {
                if (!string.IsNullOrEmpty(overlayView?.ViewModel?.Id))
                {
                    var stats = provider.GetUserStats(overlayView.ViewModel.Id);

                    overlayView.ViewModel.DebugStats =
                        $"UID: {overlayView.ViewModel.Id}  R: {stats.Width}x{stats.Heigth}@{stats.FPS}  LR: {stats.PacketLossRate} % FT: {stats.TotalFrozenTime} ms  FR: {stats.FrozenRate} %  RQ: {stats.RequestedStreamQuality.ToString().Substring(0, 1)}  AQ: {stats.StreamQuality.ToString().Substring(0, 1)}";
                }
            }

            Logger.Instance.Info(entityIdentification, "Updating debug stats for all remote users");
        }
        /// <summary>
        /// Shows or hides the debug stats on every overlay that has a view model.
        /// </summary>
        public void EnableDebugStats(bool bEnable)
        {
            List<ParticipantView> previouslyAllocatedOverLayViews = GetAllocatedOverLayViews();

            foreach (ParticipantView overlayView in previouslyAllocatedOverLayViews)
            {
                if (overlayView?.ViewModel != null)
                {
                    overlayView.ViewModel.IsVideoDebugStatsEnabled = bEnable;
                }
            }
        }
        /// <summary>
        /// Sets the global initial height: 200 for whiteboard, remote sharing and the contacts list
        /// or speaker layouts, otherwise 180 for more than 4 assignments and 150 for up to 4, for
        /// example a grid with 6 assignments gives 180.
        /// </summary>
        private void CalInitialHeight(IReadOnlyList<IAssignment> assignments)
        {
            if (_context.IsWhiteBoardViewVisible() || _context.IsRemoteSharingOn() ||
                _currentLayout is ContactsListLayout || _currentLayout is SquareTileSpeakerLayout)
            {
                _globalInstance.InitialHeight = 200;
            }
            else if (assignments.Count > 4)
            {
                _globalInstance.InitialHeight = 180;
            }
            else
            {
                _globalInstance.InitialHeight = 150;
            }
        }

        /// <summary>
        /// Sets the reaction image on the participant's overlay and then requests a render; the
        /// local user's overlay is the one whose view model has no id. When the local user has no
        /// overlay, the method returns before changing isReRender.
        /// </summary>
        private void UpdateReactionStatus(ref bool isReRender, ParticipantView matchedPartipantView, string idOfparticpantTobeUpdated,
            List<ParticipantView> previouslyAllocatedOverLayViews)
        {
            if ((!string.IsNullOrEmpty(idOfparticpantTobeUpdated) && matchedPartipantView != null) ||
                string.Equals(idOfparticpantTobeUpdated, _context.GetCurrentParticipantURI()))
            {
                //Show reaction for local user
                if (string.Equals(idOfparticpantTobeUpdated, _context.GetCurrentParticipantURI()))
                {
                    matchedPartipantView = previouslyAllocatedOverLayViews.FirstOrDefault(x => x?.ViewModel?.Id == null);
                }

                if (matchedPartipantView == null)
                {
                    return;
                }

                matchedPartipantView.ViewModel.ReactionSource = _context.GetReactionImagePath(_context.GetReaction(idOfparticpantTobeUpdated));
            }

            isReRender = true;
        }

        /// <summary>
        /// Performs the full teardown of Dispose, not only the video assignments.
        /// </summary>
        public void ClearVideoAssignments()
        {
            Dispose(true);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs synchronously on the application dispatcher; for each assignment whose video view
        /// has the expected template shape, the inner video view and both tile views are disposed,
        /// and every assignment is cleared. Afterwards the timer, view, pools, layouts and lists
        /// are released and set to null.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            Application.Current?.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    foreach (IAssignment assignment in _assignments)
                    {
                        Border border = (Border)assignment?.VideoView?.Content;
                        Grid hostGrid = (Grid)border?.Child;
                        Grid container = (Grid)hostGrid?.Children[1];
                        if (container != null)
                        {
                            ParticipantVideoView videoView = (ParticipantVideoView)container.Children[0];
                            videoView?.Dispose();
                            assignment?.VideoView?.Dispose();
                            assignment?.OverlayView?.Dispose();
                        }
                        assignment?.ClearAssigment();
                    }

                    // From here on _assignments is null, so anything that iterates it, such as a
                    // later render or size change, is no longer meant to run.
                    _assignments = null;
                    _view?.Dispose();
                    _previouslyAllocatedVideoViews = null;
                    _renderingTimer?.Dispose();
                    _gridLayout = null;
                    _pipLayout = null;
                    _bigTileLayout = null;
                    _currentLayout = null;
                    _videoViewPool = null;
                    _participantViewHelper = null;
                    _overlayViewPool = null;
                    _layouts = null;
                    _viewsByCamera = null;
                    _layoutElementZOrder = null;
                }
                catch (Exception ex) { Logger.Instance.Error(entityIdentification, ex); }
            }));
        }
    }
}
