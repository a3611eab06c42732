/*
 * Keeps two borderless popup windows aligned with the video placeholder. The first is a
 * transparent canvas overlay sized to the placeholder, whose canvas callers fill through
 * GetOverlayPlaceholder. The second hosts a ParticipantView just past the canvas's right edge.
 * After Loaded, a two-second timer retries until the host window exists and the call wrapper
 * reports it is initialized, then creates both popups and hooks the host window's messages. Each
 * host-window move and each SetSelfViewVisibility call recomputes the placeholder's screen
 * rectangle and repositions both popups; in full screen a global mouse hook reports pointer
 * movement over the host window to the view model, and Unloaded unwinds all of it.
 */
using DorriVo.Common;
using DorriVo.Entities.Enums;
using DorriVo.MediaEngine.Conference;
using NORVITRO.Shared.Utilities;
using NORVITRO.Utilities;
using NORVITRO.ViewModels.Conference;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Point = System.Drawing.Point;

namespace NORVITRO.Views.Conference {
    public partial class ConferenceLayoutView : UserControl, IDisposable
    {
        /// <summary>
        /// Reference DPI: the desktop's horizontal DPI divided by this scales the placeholder's
        /// device-independent size to pixels, e.g. 144 / 96 = 1.5.
        /// </summary>
        private const uint STANDART_DPI = 96;
        /// <summary>
        /// Pixel offset by which the self-view popup sits above the placeholder's top edge; it is
        /// not DPI-scaled.
        /// </summary>
        private const int OVERLEY_HEIGHT = 25;

        /// <summary>
        /// Shared identity passed to every Logger call in this class.
        /// </summary>
        private static IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = "ConferenceLayoutView" };

        private bool _disposed;
        private HwndSource _controlsOverlay;
        private HwndSource _selfViewOverlay;
        private Canvas _overlayPlaceHolder;
        private ParticipantView _selfView;
        /// <summary>
        /// Rises only when SetSelfViewVisibility actually sets focus, so the host window is given
        /// focus at most once per instance.
        /// </summary>
        private int _count = 0;
        /// <summary>
        /// Show or hide state of the self-view popup, applied on every geometry update and reset on
        /// unload.
        /// </summary>
        private bool _selfViewVisible;
        /// <summary>
        /// Desktop graphics context (window handle zero), read only for its DpiX.
        /// </summary>
        private Graphics _graphics = Graphics.FromHwnd(IntPtr.Zero);
        /// <summary>
        /// Set only once the timer tick has built both popups, so while it is non-null the WM_MOVE
        /// hook is installed.
        /// </summary>
        private HwndSource _windowHwndSource;
        /// <summary>
        /// A WinForms timer created on the UI thread, so Tick runs on that thread and can build WPF
        /// popups directly.
        /// </summary>
        private System.Windows.Forms.Timer _loadedTimer;
        public EventHandler OverlayLoaded { get; set; }

        public ConferenceLayoutView() {
            InitializeComponent();
            Loaded += ConferenceLayoutViewLoaded;
            Unloaded += ConferenceLayoutViewUnloaded;
        }

        public Canvas GetOverlayPlaceholder() {
            return _overlayPlaceHolder;
        }

        /// <summary>
        /// Gets the placeholder's top-left in screen pixels and its size in device-independent
        /// units, both truncated to integers. Returns false with an empty rectangle when the
        /// placeholder has no PresentationSource (PointToScreen throws in that state) or when
        /// anything else throws.
        /// </summary>
        private bool GetPlaceHolderRect(out System.Drawing.Rectangle rect) {
            try {
                PresentationSource source = PresentationSource.FromVisual(videoPlaceHolder);
                if (source == null) {
                    Logger.Instance.Info(_entityIdentification, "Presentation source is null");
                    rect = new System.Drawing.Rectangle();
                    return false;
                }
                Point location = new Point((int)videoPlaceHolder.PointToScreen(new System.Windows.Point(0, 0)).X, (int)videoPlaceHolder.PointToScreen(new System.Windows.Point(0, 0)).Y);

                System.Drawing.Size size = new System.Drawing.Size((int)videoPlaceHolder.ActualWidth, (int)videoPlaceHolder.ActualHeight);
                rect = new System.Drawing.Rectangle(location, size);

                Logger.Instance.Info(_entityIdentification, $"Placeholder rect: {rect.X} {rect.Y} {rect.Width} {rect.Height}", false);
            }
            catch (Exception e) {
                Logger.Instance.LogError(_entityIdentification, e.ToString());
                rect = new System.Drawing.Rectangle();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Moves both popups to follow the placeholder; does nothing until the tick has created
        /// both popups and captured the host window.
        /// </summary>
        private void UpdateControlsLayerGeometry() {
            if (_controlsOverlay == null || _windowHwndSource == null || _selfViewOverlay == null)
                return;

            // If the window just before the host window in z-order is already the controls popup,
            // no extra flag is added; otherwise 0x0010 (the Win32 SWP_NOACTIVATE value) keeps the
            // move from activating it.
            IntPtr windowHandle = WindowsPreviewHelper.GetWindowWrapper(_windowHwndSource.Handle, GetWindowType.GW_HWNDPREV);
            uint noActivate = (uint)((_controlsOverlay.Handle == windowHandle) ? 0 : 0x0010);


            System.Drawing.Rectangle rect;
            if (!GetPlaceHolderRect(out rect)) {
                return;
            }

            // PointToScreen already yields pixels, so only width and height are scaled: at 120 DPI
            // an 800x450 placeholder becomes 1000x562.
            float dpiCorrection = _graphics.DpiX / STANDART_DPI;

            Logger.Instance.Info(_entityIdentification, $"SetWindowPos controlsoverlay HWND Handle: 0x{_controlsOverlay.Handle:x} 0x{_windowHwndSource.Handle:x} {rect.X} {rect.Y} {(int)(rect.Width * dpiCorrection)} {(int)(rect.Height * dpiCorrection)} noActivate: 0x{noActivate:x}, Condition: 0x{(uint)(videoPlaceHolder.IsVisible ? 0x0040 : 0x0080):x}", false);
            uint uiFlags = GetFlagValue(noActivate);
            WindowsPreviewHelper.SetWindowPosWrapper(_controlsOverlay.Handle, _windowHwndSource.Handle, rect.X, rect.Y, (int)(rect.Width * dpiCorrection), (int)(rect.Height * dpiCorrection), uiFlags);

            // Places the self-view popup at the canvas's right edge and OVERLEY_HEIGHT pixels
            // higher, keeping its size (0x0001); e.g. a placeholder at (100, 200) with an 800-wide
            // canvas at scale 1.25 gives (1100, 175). 0x0040 and 0x0080 are the Win32 show and
            // hide values, chosen from _selfViewVisible.
            WindowsPreviewHelper.SetWindowPosWrapper(_selfViewOverlay.Handle, _controlsOverlay.Handle, rect.X + (int)(_overlayPlaceHolder.ActualWidth * dpiCorrection), rect.Y - OVERLEY_HEIGHT, 0, 0, (uint)(0x0001 | (_selfViewVisible ? 0x0040 : 0x0080)));

            Services.ServiceUtility.SetWindowFocus(GlobalVariables.Instance.ConferenceWindow, false);
        }

        /// <summary>
        /// Adds show (0x0040) or hide (0x0080) to the activation flag, following the placeholder's
        /// own IsVisible.
        /// </summary>
        uint GetFlagValue(uint noActivate) {
            return noActivate | (uint)(videoPlaceHolder.IsVisible ? 0x0040 : 0x0080);
        }

        /// <summary>
        /// Starts the two-second build timer, subscribes to full-screen changes of the view model
        /// present at load time, and listens to the global mouse hook; Unloaded reverses each of
        /// these.
        /// </summary>
        private void ConferenceLayoutViewLoaded(object sender, RoutedEventArgs e) {
            try {
                _loadedTimer = new System.Windows.Forms.Timer() { Interval = 2000 };
                _loadedTimer.Tick += Timer_Tick;
                _loadedTimer.Start();
                if (this.DataContext is ConferenceViewModel2 context) {
                    context.FullScreenStateChange += Context_onFullScreenStateChange;
                }

                MouseHook.onMouseMove += MouseHook_MouseMove;
                Logger.Instance.Info(_entityIdentification, "ConferenceLayoutView load");
            }
            catch (Exception err) {
                Logger.Instance.Error(_entityIdentification, err);
            }
        }

        /// <summary>
        /// The global mouse hook runs only while the conference is full screen.
        /// </summary>
        private void Context_onFullScreenStateChange( bool fullscreen ) {
            if ( fullscreen ) {
                MouseHook.Start();
            }
            else {
                MouseHook.Stop();
            }
        }

        /// <summary>
        /// Reports pointer movement over the host window to the view model, passing 3000. Callbacks
        /// arriving off the UI thread are re-posted to the dispatcher and handled by this same
        /// method there.
        /// </summary>
        private void MouseHook_MouseMove(MouseHook.MsllHookStruct hookStruct) {
            // When App.Current is null the null-conditional yields null, the comparison is false,
            // and handling continues on the calling thread.
            if ( !App.Current?.Dispatcher.CheckAccess() == true ) {
                App.Current?.Dispatcher.BeginInvoke(new Action(() => {
                    try {
                        MouseHook_MouseMove(hookStruct);
                    } catch (Exception ex) {
                        Logger.Instance.Error(_entityIdentification, ex);
                    }
                }));
                return;
            }

            // Handle is a non-nullable IntPtr, so this is true only when _windowHwndSource itself
            // is null (popups not built yet, or torn down).
            if (_windowHwndSource?.Handle == null) {
                Logger.Instance.Info(_entityIdentification, $"_windowHwndSource is null: {_windowHwndSource?.Handle}");
                return;
            }

            if (!WindowsPreviewHelper.GetWindowRectWrapper(_windowHwndSource.Handle, out DorriVo.Common.Rect rect)) {
                Logger.Instance.Info(_entityIdentification, $"GetWindowRect failed: {_windowHwndSource.Handle}");
                return;
            }

           
            // Hit-tests the hook's screen point against the whole host window rectangle, not just
            // the placeholder.
            var ctlRec = new System.Drawing.Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
            if(ctlRec.Contains( new System.Drawing.Point( hookStruct.Pt.X, hookStruct.Pt.Y ) ) ) {
                var ctx = this.DataContext as ConferenceViewModel2;
                ctx.MouseFreshMoved(3000);
            }
        }

        /// <summary>
        /// Early ticks return before the timer is stopped, so the build is retried every two
        /// seconds until the host window exists and the call wrapper reports it is initialized.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e) {

            try {
                if (Window.GetWindow(this) == null) {
                    Logger.Instance.LogWarningMessage(_entityIdentification, "Window.GetWindow(this) == null");
                    return;
                }

                if (!TaltalixCallWrapper.GetInstance().Initialized) {
                    Logger.Instance.LogWarningMessage(_entityIdentification, "Vidyo connector is not initialised, so delay layout initialisation");
                    return;
                }

                Logger.Instance.Info(_entityIdentification, "loadedTimer tick started");
                IntPtr windowHandle = new System.Windows.Interop.WindowInteropHelper(Window.GetWindow(this)).Handle;

                // Stopped before any build step, so a build that throws is logged once and not
                // retried.
                _loadedTimer.Stop();

                _selfView = ParticipantView.CreateVideo();
                _selfView.Background = System.Windows.Media.Brushes.Transparent;
                _selfView.BorderThickness = new Thickness(0);
                // Self-view popup, owned by the host window and without per-pixel opacity; its
                // position and visibility come from later geometry updates.
                HwndSourceParameters parametersSelfView = new HwndSourceParameters {
                    WindowClassStyle = 0,
                    WindowStyle = unchecked((int)0x90000000), // WS_POPUP | WS_VISIBLE
                    ExtendedWindowStyle = 0x08080008, // WS_EX_NOACTIVATE | WS_EX_LAYERED | WS_EX_TOPMOST
                    UsesPerPixelOpacity = false,
                    ParentWindow = windowHandle
                };
                _selfViewOverlay = new HwndSource(parametersSelfView)
                {
                    RootVisual = _selfView,
                    SizeToContent = System.Windows.SizeToContent.Manual
                };

                // The controls popup uses per-pixel opacity so its transparent canvas lets the
                // video below show through. Its first position and size come from the placeholder
                // rect, which stays empty (0,0,0,0) if GetPlaceHolderRect fails.
                HwndSourceParameters parameters = new HwndSourceParameters() {
                    WindowClassStyle = 0,
                    WindowStyle = unchecked((int)0x90000000), // WS_POPUP | WS_VISIBLE
                    ExtendedWindowStyle = 0x08080008, // WS_EX_NOACTIVATE | WS_EX_LAYERED | WS_EX_TOPMOST
                    UsesPerPixelOpacity = true,
                    ParentWindow = windowHandle
                };
                System.Drawing.Rectangle rect;
                GetPlaceHolderRect(out rect);
                parameters.SetPosition(rect.X, rect.Y);
                parameters.SetSize(rect.Width, rect.Height);

                _controlsOverlay = new HwndSource(parameters);

                // This canvas is what GetOverlayPlaceholder hands out until unload.
                Canvas rootVisual = new Canvas
                {
                    Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent),
                    VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
                };

                _overlayPlaceHolder = rootVisual;
                _controlsOverlay.RootVisual = rootVisual;
                _controlsOverlay.SizeToContent = System.Windows.SizeToContent.Manual;


                // The hook is added only after both popups exist, so WM_MOVE handling never runs
                // on half-built state.
                _windowHwndSource = HwndSource.FromHwnd(windowHandle);
                _windowHwndSource.AddHook(WndProcHandler);

                conferenceMessage.Text = DorriVo.Common.Properties.Resources.StrConnect;
                Logger.Instance.Info(_entityIdentification, $"Timer_Tick: 0x{windowHandle:x} _overlayPlaceHolder:{_overlayPlaceHolder.GetHashCode()}, overlay children:{_overlayPlaceHolder.Children.GetHashCode()}");

                Logger.Instance.Info(_entityIdentification, "loadedTimer tick ended");
            }
            catch (Exception err) {
                Logger.Instance.Error(_entityIdentification, err);
            }
        }

        /// <summary>
        /// Tears down in this order: stop mouse input, clear video children, shrink and hide the
        /// popups, remove the WM_MOVE hook so no later geometry update reaches them, then dispose
        /// the popups, self view and timer, and clear the view model's video assignments. Every
        /// step checks for null, so it also runs when the tick never built the popups.
        /// </summary>
        private void ConferenceLayoutViewUnloaded(object sender, RoutedEventArgs e) {
            try {
                MouseHook.Stop();
                MouseHook.onMouseMove -= MouseHook_MouseMove;

                ConferenceViewModel2 context = this.DataContext as ConferenceViewModel2;
                if ( context != null ) {
                    context.FullScreenStateChange -= Context_onFullScreenStateChange;
                }

                videoPlaceHolder.Children.Clear();
                _overlayPlaceHolder?.Children.Clear();
                if (_controlsOverlay != null && _controlsOverlay.Handle != IntPtr.Zero) {
                    WindowsPreviewHelper.UpdateWindowWrapper(_controlsOverlay.Handle);
                }
                if (_selfViewOverlay != null && _selfViewOverlay.Handle != IntPtr.Zero) {
                    WindowsPreviewHelper.UpdateWindowWrapper(_selfViewOverlay.Handle);
                }
                if (_controlsOverlay != null && _controlsOverlay.Handle != IntPtr.Zero && _windowHwndSource != null && _windowHwndSource.Handle != IntPtr.Zero) {
                    // Moves the controls popup to the origin with zero size without activating it
                    // (0x0010).
                    WindowsPreviewHelper.SetWindowPosWrapper(_controlsOverlay.Handle, _windowHwndSource.Handle, 0, 0, 0, 0, (0x0010));
                }
                if (_controlsOverlay != null && _controlsOverlay.Handle != IntPtr.Zero && _selfViewOverlay != null && _selfViewOverlay.Handle != IntPtr.Zero) {
                    // 0x0080 hides the self-view popup.
                    WindowsPreviewHelper.SetWindowPosWrapper(_selfViewOverlay.Handle, _controlsOverlay.Handle, 0, 0, 0, 0, (0x0080));
                }
                if (_windowHwndSource != null) {
                    _windowHwndSource.RemoveHook(WndProcHandler);
                    _windowHwndSource = null;
                }

                // Handle is an IntPtr and never null, so this runs whenever the popup exists; the
                // handle is taken off the exclusion list (false) through its decimal string form.
                if ( _controlsOverlay?.Handle != null ) {
                    GlobalVariables.Instance.UpdateExcludeWindowID(ulong.Parse(_controlsOverlay.Handle.ToString()), false);
                    _controlsOverlay?.Dispose();
                    _controlsOverlay = null;
                }
                _overlayPlaceHolder = null;

               _controlsOverlay?.Dispose();
                _selfViewOverlay?.Dispose();
                _controlsOverlay = null;
                _selfViewOverlay = null;
                _selfViewVisible = false;
                _selfView?.Dispose();
                _selfView = null;
                _loadedTimer?.Dispose();
                _loadedTimer = null;
                context?.ClearVideoAssignments();
            }
            catch (Exception err) {
                Logger.Instance.Error(_entityIdentification, err);
            }
        }
        /// <summary>
        /// Host-window hook; it never sets handled, so normal message processing continues.
        /// </summary>
        private IntPtr WndProcHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            if (msg == 0x0003) { // WM_MOVE
                UpdateControlsLayerGeometry();
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// True from popup creation in the tick until unload.
        /// </summary>
        internal bool IsOverlayCreated() {
            return _controlsOverlay != null;
        }

        /// <summary>
        /// Records self-view visibility. If the view model's conference window is not focused,
        /// gives the host window focus, but only once per instance. Then repositions both popups
        /// and puts the controls popup handle on the exclusion list (true).
        /// </summary>
        internal void SetSelfViewVisibility(bool visible) {
            _selfViewVisible = visible;
            if (_count < 1 ) {
                var ctx = this.DataContext as ConferenceViewModel2;
                if ( ctx != null && ctx.ConfWindow.IsFocused == false && _windowHwndSource != null) {
                    WindowsPreviewHelper.SetFocusWrapper(_windowHwndSource.Handle);
                    _count++;
                }
            }
            UpdateControlsLayerGeometry();

            if ( _controlsOverlay?.Handle != null ) {
                GlobalVariables.Instance.UpdateExcludeWindowID(ulong.Parse(_controlsOverlay.Handle.ToString()), true);
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs synchronously on the dispatcher and only marks the instance disposed and logs;
        /// popups, hooks and timer are released by the Unloaded handler. Nothing runs when
        /// App.Current is null, and repeat calls return early.
        /// </summary>
        protected virtual void Dispose(bool dispose) {
            App.Current?.Dispatcher.Invoke(() => {
                try {
                    if (_disposed || !dispose) {
                        return;
                    }
                    _disposed = true;
                    Logger.Instance.Info(_entityIdentification, "participant view disposed", false);
                } catch (Exception ex) {
                    Logger.Instance.Error(_entityIdentification, ex);
                }
            });
        }
    }
}
