/*
 * Drives the picker from which a user chooses a local window or monitor to share in a conference.
 * `Initialize` stores the owning `ConferenceViewModel`, which the share, close and refresh paths
 * all use, so it must run before any of them. `UpdateCollection` copies the conference's current
 * window and monitor lists on the UI dispatcher. It then reconciles the bound preview collections,
 * adding new entries and dropping vanished ones. Window thumbnails are captured on background
 * tasks. Choosing a window or desktop closes the overlay and sends a `SharedScreenItem` message. A
 * connector switch clears every cached list.
 */
using GalaSoft.MvvmLight.Command;
using Connector.Model;
using DorriVo.Constant;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using NORVITRO.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Common.Properties;
using NORVITRO.Utilities;

namespace NORVITRO.ViewModels
{
    /// <summary>
    /// ShareLocalWindowsViewModel
    /// </summary>
    public class ShareLocalWindowsViewModel : Core.RootViewModel
    {
        /*** Variables ***/
        private readonly IServiceUtility _serviceUtility;
        /// <summary>
        /// Assigned only in `Initialize`; every path that shares, closes or refreshes dereferences
        /// it.
        /// </summary>
        private ConferenceViewModel _viewModel;
        /// <summary>
        /// Snapshots of the conference lists, taken in `UpdateCollection` and used to decide which
        /// previews to keep.
        /// </summary>
        private List<LocalWindowModel> _localWindows;
        private List<LocalMonitorModel> _localMonitors;
        private ObservableCollection<WindowPreviewModel> _localWindowsCollection;
        private WindowPreviewModel _selectedWindow;
        private bool _isShareSelected;
        private bool _isMediaSharing;
        private bool _isComputerAudioShareSupported;
        private bool _isComputerAudioShared;
        private bool _isWindowShared;
        private ObservableCollection<DesktopPreviewModel> _localDesktopsCollection;
        private DesktopPreviewModel _selectedDesktop;
        /// <summary>
        /// Static identity shared by all instances, used to tag log entries from this class.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = "ShareLocalWindowsViewModel" };

        /*** Public Variables ***/
        public ObservableCollection<WindowPreviewModel> LocalWindowsCollection
        {
            get => _localWindowsCollection;
            set
            {
                _localWindowsCollection = value;
                RaisePropertyChanged(nameof(LocalWindowsCollection));
            }
        }
        /// <summary>
        /// Selecting a window starts sharing immediately; setting null, as `Initialize` does, only
        /// raises notifications.
        /// </summary>
        public WindowPreviewModel SelectedWindow
        {
            get => _selectedWindow;
            set
            {
                _selectedWindow = value;
                RaisePropertyChanged(nameof(SelectedWindow));
                // `IsShareSelected` is derived from both selections, so its binding must refresh
                // whenever either selection changes.
                RaisePropertyChanged(nameof(IsShareSelected));
                if (_selectedWindow != null)
                {
                    // Passing false makes `UpdateShareFlag` receive true and closes overlays
                    // before the share message is sent.
                    ShareScreenCloseMethod(false);
                    ShareScreenMethod(true);
                }
            }
        }
        /// <summary>
        /// The getter always recomputes from the two selections. For example, if both selections
        /// are null, setting true through the setter still reads back false.
        /// </summary>
        public bool IsShareSelected
        {
            get
            {
                var val = (_selectedWindow != null || _selectedDesktop != null);
                if (_isShareSelected != val)
                {
                    _isShareSelected = val;
                }
                return _isShareSelected;
            }
            set
            {
                _isShareSelected = value;
                RaisePropertyChanged(nameof(IsShareSelected));
            }
        }
        public bool IsMediaSharing
        {
            get => _isMediaSharing;
            set
            {
                _isMediaSharing = value;
                RaisePropertyChanged(nameof(IsMediaSharing));
            }
        }
        public bool IsComputerAudioShareSupported
        {
            get => _isComputerAudioShareSupported;
            set
            {
                _isComputerAudioShareSupported = value;
                RaisePropertyChanged(nameof(IsComputerAudioShareSupported));
            }
        }
        public bool IsComputerAudioShared
        {
            get => _isComputerAudioShared;
            set
            {
                _isComputerAudioShared = value;
                RaisePropertyChanged(nameof(IsComputerAudioShared));
            }
        }
        public bool IsWindowShared
        {
            get => _isWindowShared;
            set
            {
                _isWindowShared = value;
                RaisePropertyChanged(nameof(IsWindowShared));
            }
        }
        public ObservableCollection<DesktopPreviewModel> LocalDesktopsCollection
        {
            get => _localDesktopsCollection;
            set
            {
                _localDesktopsCollection = value;
                RaisePropertyChanged(nameof(LocalDesktopsCollection));
            }
        }
        public DesktopPreviewModel SelectedDesktop
        {
            get => _selectedDesktop;
            set
            {
                _selectedDesktop = value;
                RaisePropertyChanged(nameof(SelectedDesktop));
                RaisePropertyChanged(nameof(IsShareSelected));
                // Here the incoming value is tested, while `SelectedWindow` tests the field; for a
                // plain assignment the two are the same.
                if (value != null)
                {
                    ShareScreenCloseMethod(false);
                    // False routes to `StartMonitorShare`, which reads `_selectedDesktop`.
                    ShareScreenMethod(false);
                }
            }
        }

        /*** Constructors ***/
        public ShareLocalWindowsViewModel(
            IServiceUtility serviceUtility,
            IMeetingDialogService dialogService)
            : base(dialogService)
        {
            _serviceUtility = serviceUtility;
            // Subscribes to a static event, so the handler keeps this instance reachable until it
            // is unsubscribed.
            BaseGlobalVariables.ConnectorSwitchEvent += ConnectorSwitch_Changed;
        }

        /*** Commands ***/
        public ICommand ShareScreenCloseCommand => new RelayCommand(() => ShareScreenCloseMethod());
        public ICommand CloudMediaScreenCommand => new RelayCommand(() => CloudMediaScreenMethod());

        /*** Command Methods ***/
        private void ConnectorSwitch_Changed(ConnectorType prev, ConnectorType selected)
        {
            Logger.Instance.Info(_entityIdentification,
                $"Connetor Type Previous: {prev} Current : {selected}", true,
                nameof(ConnectorSwitch_Changed));

            // Clears both the snapshots and the bound collections, so the next `UpdateCollection`
            // rebuilds every preview from scratch. The null checks cover a switch that happens
            // before any refresh.
            _localWindows?.Clear();
            LocalWindowsCollection?.Clear();

            _localMonitors?.Clear();
            LocalDesktopsCollection?.Clear();
        }
        private void CloudMediaScreenMethod()
        {
            // Only broadcasts a notification; the listener decides what is shown.
            MessengerInstance.Send(new NotificationMessageForConference("CloudMediaScreenView"));
        }
        private void ShareScreenMethod(bool isWindowSelected)
        {
            if (isWindowSelected)
            {
                StartWindowShare();
            }
            else
            {
                StartMonitorShare();
            }
        }
        private void StartWindowShare()
        {
            // Re-enumerates windows so that a window closed since the list was built produces a
            // toast instead of a share request.
            if (IsInstanceClosed(_selectedWindow))
            {
                _viewModel.DisplayToastMessage(Resources.ShareScreenLabel, Resources.ShareScreenAppNotExist);
                return;
            }
            Logger.Instance.Info(_entityIdentification,
                $"Screen share initiated for window ID {_selectedWindow.WindowId}", true,
                nameof(StartWindowShare));
            // The message carries the window id string and the audio choice; `IsMonitor` keeps its
            // default.
            MessengerInstance.Send(new SharedScreenItem { Id = _selectedWindow.WindowId, IsComputerAudioShared = IsComputerAudioShared });
        }
        private void StartMonitorShare()
        {
            Logger.Instance.Info(_entityIdentification,
                $"Screen share initiated for Mnitor ID {_selectedDesktop.Id}", true,
                nameof(StartMonitorShare));
            MessengerInstance.Send(new SharedScreenItem { Id = _selectedDesktop.Id, IsComputerAudioShared = IsComputerAudioShared, IsMonitor = true });
        }

        private bool IsInstanceClosed(WindowPreviewModel selectedWindow)
        {
            var desktopSourceList = ScreenShareUtility.GetDisplayWindows(false);
            // A window still exists only if both the process id and the stringified handle match.
            // For example, a preview with process 42 and id "1234" needs a live window in process
            // 42 whose handle prints as "1234".
            return !desktopSourceList.Any(w => (w.ProcessId == selectedWindow.ProcessId && w.WindowId.ToString() == selectedWindow.WindowId));
        }

        /*** Public Methods ***/
        public void Initialize(ConferenceViewModel viewModel)
        {
            _viewModel = viewModel;
            SelectedWindow = null;
            SelectedDesktop = null;
            IsComputerAudioShared = false;
            // Each null in the configuration chain yields false, so audio sharing is offered only
            // when the flag is present and true and the client profile is supported.
            IsComputerAudioShareSupported = GlobalInstance?.AppConfig?.agoraBandwidthConfig?.screenShare?.ishdsharingenabled == true && _viewModel.IsClientProfileSupported;
            // Keeps an existing collection so bound views and cached thumbnails survive a reopen.
            LocalWindowsCollection = LocalWindowsCollection ?? new ObservableCollection<WindowPreviewModel>();
            // The final audio choice comes from the global value, replacing the false assigned
            // above.
            IsComputerAudioShared = GlobalInstance.IsComputerAudioShared;
        }
        public void UpdateCollection()
        {
            // The bound collections are changed on the UI thread. `BeginInvoke` queues the work,
            // so this returns before the lists are updated, and nothing runs if `App.Current` is
            // null.
            App.Current?.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    // `ToList` takes a snapshot so later changes in the conference lists do not
                    // affect this pass.
                    _localWindows = _viewModel.LocalWindows.ToList();
                    UpdateWindowCollection();

                    _localMonitors = _viewModel.LocalMonitors.ToList();
                    UpdateDesktopCollection();
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, nameof(Initialize), "ShareLocalWindowsViewModel", ex,
                        methodName: nameof(UpdateCollection));
                }
            }));
        }

        private void UpdateWindowCollection()
        {
            try
            {
                LocalWindowsCollection = LocalWindowsCollection ?? new ObservableCollection<WindowPreviewModel>();

                // For an empty list the add step is skipped, but `RemoveShareItems` still runs.
                // With no windows left, `All` is true for every preview, so each preview is
                // removed.
                if (_localWindows?.Count <= 0)
                {
                    Logger.Instance.Info(_entityIdentification, "LocalWindows is null or empty", true, nameof(UpdateWindowCollection));
                    _localWindows = new List<LocalWindowModel>();
                }
                else
                {
                    UpdateLocalWindowCollection();
                }

                RemoveShareItems();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, nameof(UpdateWindowCollection),
                    "ShareLocalWindowsViewModel", ex, methodName: nameof(UpdateWindowCollection));
            }
        }

        private void UpdateLocalWindowCollection()
        {
            var desktopSourceList = ScreenShareUtility.GetDisplayWindows(false);
            // Skips windows flagged `IsSelected` and this application's own window, matched by
            // display name.
            foreach (var model in _localWindows.Where(x => x.IsSelected == false && x.DisplayName != AppConfigSettings.AppName).ToList())
            {
                // Sources are matched by process id alone, so several windows of one process map
                // to the first source found for it.
                var selectedSource = desktopSourceList.FirstOrDefault(x => x.ProcessId == model.ProcessId);
                if (selectedSource != null)
                {
                    // Looks up an existing preview by id so it is updated in place rather than
                    // added twice.
                    var windowPreview = LocalWindowsCollection.FirstOrDefault(d => d.WindowId.Equals(model.Object.GetId()));
                    if (windowPreview == null)
                    {
                        windowPreview = new WindowPreviewModel
                        {
                            WindowId = model.Object.GetId(),
                            DisplayName = model.DisplayName,
                            ProcessId = selectedSource.ProcessId
                        };
                        LocalWindowsCollection.Add(windowPreview);
                    }

                    // A preview is refreshed on every update as long as the matched source has a
                    // non-zero handle, including previews that already exist.
                    if (selectedSource.WindowId != IntPtr.Zero)
                    {
                        GetWindowPreview(selectedSource, windowPreview);
                    }
                }
            }
        }
        private void RemoveShareItems()
        {
            // Lazy query that picks previews whose id matches no current window. `ToList` below
            // copies the matches before removal, so the collection is not changed while it is
            // being enumerated.
            var dataToBeRemoved = LocalWindowsCollection?.Where(d => _localWindows.All(d2 => !Equals(d.WindowId, d2.Object.GetId())));
            if (dataToBeRemoved?.Any() == true)
            {
                foreach (var obj in dataToBeRemoved.ToList())
                {
                    LocalWindowsCollection.Remove(obj);
                }
            }
        }

        private void GetWindowPreview(DisplayInfo displayInfo, WindowPreviewModel windowPreview)
        {
            // Capture runs off the UI thread, and the image is assigned from that background
            // thread, which is why the result is frozen.
            Task.Run(() =>
            {
                try
                {
                    var rectangle = new Rect();
                    WindowsPreviewHelper.GetWindowRectWrapper(displayInfo.WindowId, out rectangle);

                    // An empty window rectangle ends capture early and leaves any earlier image in
                    // place.
                    if (rectangle.Size == Size.Empty)
                    {
                        return;
                    }

                    BitmapImage bitmapImage = null;
                    // The canvas is a fixed 1920×1080 24-bit bitmap whatever the window size; both
                    // the bitmap and its `Graphics` are disposed after conversion.
                    using (var bitmap = new Bitmap(1920, 1080, PixelFormat.Format24bppRgb))
                    {
                        using (var g = Graphics.FromImage(bitmap))
                        {
                            var hdc = g.GetHdc();
                            WindowsPreviewHelper.PrintWindowWrapper(displayInfo.WindowId, hdc, 2);
                            // The device context is released before the bitmap is read for
                            // conversion.
                            g.ReleaseHdc(hdc);
                            bitmapImage = ConvertToBitmapImage(bitmap);
                        }
                    }
                    windowPreview.Image = bitmapImage;
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, nameof(GetWindowPreview), ex, nameof(GetWindowPreview));
                }
            });

        }

        private BitmapImage ConvertToBitmapImage(Bitmap bitmap)
        {
            var bitmapImage = new BitmapImage();
            // The PNG is encoded into memory, and `OnLoad` makes `EndInit` decode it fully, so the
            // stream can be closed right away.
            var ms = new MemoryStream();
            try
            {
                bitmap.Save(ms, ImageFormat.Png);
                ms.Position = 0;
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                // Freezing lets a `BitmapImage` built on a worker thread be used by UI bindings.
                bitmapImage.Freeze();
            }
            finally
            {
                ms.Close();
                ms.Dispose();
            }
            return bitmapImage;
        }
        /// <summary>
        /// `isClose` defaults to true, as the command uses it; `UpdateShareFlag` receives its
        /// negation. Both paths refresh the participants timer and close overlays without a flag.
        /// </summary>
        public void ShareScreenCloseMethod(bool isClose = true)
        {
            _viewModel.UpdateShareFlag(!isClose, false);
            _viewModel.ParticipantsVM.RefreshParticipantsTimer(true);
            _viewModel.CloseOverlayViews(false);
        }

        private void UpdateDesktopCollection()
        {
            try
            {
                LocalDesktopsCollection = LocalDesktopsCollection ?? new ObservableCollection<DesktopPreviewModel>();
                // Unlike the window path, null is tested explicitly here, and either null or empty
                // skips the add step.
                if (_localMonitors == null || _localMonitors.Count <= 0)
                {
                    Logger.Instance.Info(_entityIdentification, "LocalMonitors is null or empty", true, nameof(UpdateDesktopCollection));
                    _localMonitors = new List<LocalMonitorModel>();
                }
                else
                {
                    UpdateLocalDesktopColloection();
                }
                RemovePreviousShareLocalDesktops();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, nameof(UpdateDesktopCollection),
                    "ShareLocalWindowsViewModel", ex, methodName: nameof(UpdateDesktopCollection));
            }
        }

        private void UpdateLocalDesktopColloection()
        {
            // Only new monitor ids get an entry; existing entries keep their earlier name and
            // icon.
            foreach (var model in _localMonitors)
            {
                var selectedSource = LocalDesktopsCollection.FirstOrDefault(d => d.Id.Equals(model.Id));
                if (selectedSource == null)
                {
                    selectedSource = new DesktopPreviewModel
                    {
                        Id = model.Id,
                        Icon = model.Image,
                        DisplayName = model.DisplayName == Resources.StrGenericPnPMonitor ? Resources.strDesktop : Resources.StrDesktop1
                    };
                    LocalDesktopsCollection.Add(selectedSource);
                }
            }
        }
        private void RemovePreviousShareLocalDesktops()
        {
            // Same removal rule as for windows: a desktop whose id matches no current monitor is
            // dropped, and an empty monitor list removes every entry.
            var dataToBeRemoved = LocalDesktopsCollection?.Where(d => _localMonitors.All(d2 => !Equals(d2.Id, d.Id)));
            if (dataToBeRemoved?.Any() == true)
            {
                foreach (var obj in dataToBeRemoved.ToList())
                {
                    LocalDesktopsCollection.Remove(obj);
                }
            }
        }
    }
}
