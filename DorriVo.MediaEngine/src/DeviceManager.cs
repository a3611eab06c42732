/*
 * Tracks the local cameras, microphones and speakers as observable lists, and marks the chosen
 * device of each kind with a per-device flag (CanStreamVideo, IsStreamingAudio or IsSelected)
 * while clearing that flag on the others. Device listeners call the Add/Remove methods, UI code
 * sets the Selected* properties, and selections reported by the engine arrive through the
 * SetVidyo* methods, which update the selection without raising events. Every selection goes
 * through a private Set*Internal helper under _syncRoot. Selection events are held back until the
 * connector reports initialisation. At that point the first camera is chosen and all three current
 * selections are pushed to the video wrapper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Connector.Model;
using DorriVo.Common;
using DorriVo.MediaEngine.Conference;

namespace DorriVo.MediaEngine
{
    public class DeviceManager : ITaltalixDeviceEventsListener
    {       
        private LocalCameraModel _selectedCamera;
        /// <summary>
        /// Set only by the connector-initialised callback; until then every Trigger* method returns
        /// without raising its event.
        /// </summary>
        private bool _connectorInitialised;
        private static readonly IEntityIdentification entityIdentification = new EntityIdentification() { EntityName = "DeviceManager" };
        /// <summary>
        /// Shared instance created by the first GetAgoraInstance call; wrapper arguments passed to
        /// later calls are ignored.
        /// </summary>
        private static DeviceManager _agoraDeviceManager = null;
        private readonly ITaltalixCommonVideoWrapper _taltalixCommonVideoWrapper;

        public ObservableCollection<LocalCameraModel> LocalCameras { get; set; }

        public ObservableCollection<LocalMicrophoneModel> LocalMicrophones { get; set; }

        public ObservableCollection<LocalSpeakerModel> LocalSpeakers { get; set; }

        private LocalSpeakerModel _selectedSpeaker;
        public LocalSpeakerModel SelectedSpeaker
        {
            get
            {
                LocalSpeakerModel currentSpeaker = null;

                lock (_syncRoot)
                {
                    currentSpeaker = _selectedSpeaker;
                }

                return currentSpeaker;
            }
            set
            {
                // The helper returns the listed entry with the same Id, adding an unknown speaker
                // first, or null for a null value. The field can therefore hold a different object
                // than the one assigned.
                _selectedSpeaker = SetSelectedLocalSpeakerInternal(value);
                TriggerSelectedSpeakerChange();
            }
        }

        private LocalMicrophoneModel _selectedMicroPhone;

        public LocalMicrophoneModel SelectedMicroPhone
        {
            get
            {
                LocalMicrophoneModel currentMicrophone = null;
                lock (_syncRoot)
                {
                    currentMicrophone = _selectedMicroPhone;
                }
                return currentMicrophone;
            }
            set
            {
                // Same resolution as for speakers: an unknown microphone is added to
                // LocalMicrophones before it becomes selected.
                _selectedMicroPhone = SetSelectedLocalMicrophoneInternal(value);
                TriggerSelectedMicrophoneChange();
            }
        }

        public LocalCameraModel SelectedCamera
        {
            get
            {
                LocalCameraModel currentCamera = null;
                lock (_syncRoot)
                {
                    currentCamera = _selectedCamera;
                }
                return currentCamera;
            }
            set
            {
                // Unlike speakers and microphones, a camera that is not already in LocalCameras is
                // not added. The helper returns null, so setting a camera with an unknown Id
                // leaves SelectedCamera null.
                _selectedCamera = SetSelectedLocalCameraInternal(value);
                TriggerSelectedCameraChange();
            }
        }

        public delegate void OnCameraSelected();
        public delegate void OnMicrophoneSelected();
        public delegate void OnSpeakerSelected();

        public event OnSpeakerSelected OnSpeakerSelectedEvent;
        public event OnMicrophoneSelected OnMicrophoneSelectedEvent;
        public event OnCameraSelected OnCameraSelectedEvent;

        private readonly object _syncRoot = new object();
        /// <summary>
        /// Id fragments that mark a camera as virtual; AddLocalCamera places new cameras ahead of
        /// the first camera whose Id contains any of them.
        /// </summary>
        private readonly string[] _virtualCameraIds = { "root#camera", "root#media" };

        private DeviceManager(ITaltalixCommonVideoWrapper taltalixCommonVideoWrapper)
        {
            LocalCameras = new ObservableCollection<LocalCameraModel>();
            LocalMicrophones = new ObservableCollection<LocalMicrophoneModel>();
            LocalSpeakers = new ObservableCollection<LocalSpeakerModel>();
            _taltalixCommonVideoWrapper = taltalixCommonVideoWrapper;
            // Connector initialisation is what later enables selection events and pushes the first
            // selections to the wrapper.
            _taltalixCommonVideoWrapper.onConnectorInitialized += DeviceManager_onConnectorInitialized;
        }

        private void DeviceManager_onConnectorInitialized()
        {
            // Set before SelectDefaultCamera so that the SelectedCamera setter it calls already
            // raises OnCameraSelectedEvent.
            _connectorInitialised = true;
            SelectDefaultCamera();
            // Pushes the current selections to the wrapper; any of them can be null if no device
            // of that kind is known yet.
            _taltalixCommonVideoWrapper.SelectLocalCameraAsync(SelectedCamera);
            _taltalixCommonVideoWrapper.SelectLocalMicrophoneAsync(SelectedMicroPhone);
            _taltalixCommonVideoWrapper.SelectLocalSpeakerAsync(SelectedSpeaker);
        }      
     

        /// <summary>
        /// Returns null until GetAgoraInstance has created the instance.
        /// </summary>
        public static DeviceManager GetInstance()
        {
            return _agoraDeviceManager;
        }

        public static DeviceManager GetAgoraInstance(ITaltalixCommonVideoWrapper taltalixCommonVideoWrapper)
        {
            if (_agoraDeviceManager == null)
            {
                _agoraDeviceManager = new DeviceManager(taltalixCommonVideoWrapper);
            }
            return _agoraDeviceManager;
        }

        public void AddLocalCamera(LocalCameraModel camera)
        {
            try
            {
                lock (_syncRoot)
                {
                    // Duplicates are detected by Id only. A camera whose Id is already listed is
                    // not added again, but it is still selected below.
                    if (LocalCameras.FirstOrDefault(x => x.Id == camera?.Id) == null)
                    {
                        var insertAt = -1;
                        // Index of the first virtual camera, or -1. For example, with [Webcam,
                        // root#media-cam] the new camera goes to index 1, ahead of the virtual
                        // one; with no virtual camera it is appended.
                        insertAt = InsertVirtualCameras();
                        if (insertAt != -1)
                        {
                            LocalCameras.Insert(insertAt, camera);
                        }
                        else
                        {
                            LocalCameras.Add(camera);
                        }

                        Logger.Instance.Info(entityIdentification, $"Added local camera: name={camera.DisplayName} id={camera.Id}", false, nameof(AddLocalCamera));
                    }
                }
                // Runs outside the lock. The setter resolves the camera by Id to the listed entry
                // and raises the camera event once the connector is initialised, so the most
                // recently added camera becomes the current one.
                SelectedCamera = camera;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex, nameof(AddLocalCamera));
            }
        }

        /// <summary>
        /// Walks the cameras in order and, for each one, the virtual Id fragments. The outer break
        /// stops at the first match, so the lowest matching index is returned. Only the position is
        /// found; nothing is inserted here.
        /// </summary>
        private int InsertVirtualCameras()
        {
            int idx = -1;
            for (int i = 0; i < LocalCameras.Count; i++)
            {
                foreach (var x in _virtualCameraIds)
                {
                    // String.Contains is ordinal and case-sensitive, so a fragment must match
                    // exactly.
                    if (LocalCameras[i].Id.Contains(x))
                    {
                        idx = i;
                        break;
                    }
                }
                if (idx != -1)
                    break;
            }
            return idx;
        }

        public void RemoveLocalCamera(LocalCameraModel camera)
        {
            try
            {
                lock (_syncRoot)
                {
                    var camToRemove = LocalCameras?.FirstOrDefault(x => x.Id == camera?.Id);
                    if (camToRemove != null)
                    {
                        LocalCameras.Remove(camToRemove);

                        Logger.Instance.Info(entityIdentification, $"Removed local camera: name={camToRemove.DisplayName} id={camToRemove.Id}", false, nameof(RemoveLocalCamera));
                    }
                }
                //handle if selected camera
                if (SelectedCamera?.Id == camera?.Id)
                {
                    // Falls back to the first remaining camera, or null when none is left. The
                    // comparison above is by Id, so a different object that describes the same
                    // device still counts.
                    SelectDefaultCamera();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex, nameof(RemoveLocalCamera));
            }
        }

        public void AddLocalMicrophone(LocalMicrophoneModel mic)
        {
            try
            {
                lock (_syncRoot)
                {
                    // Adding is idempotent by Id; unlike cameras, adding a microphone leaves the
                    // selection unchanged.
                    if (LocalMicrophones.FirstOrDefault(x => x.Id == mic?.Id) == null)
                    {
                        LocalMicrophones.Add(mic);
                        Logger.Instance.Info(entityIdentification, $"Added local microphone: name={mic.DisplayName} id={mic.Id}", true, nameof(AddLocalMicrophone));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex, nameof(AddLocalMicrophone));
            }
        }

        public void RemoveLocalMicrophone(LocalMicrophoneModel mic)
        {
            try
            {
                lock (_syncRoot)
                {
                    var micToRemove = LocalMicrophones.FirstOrDefault(x => x.Id == mic.Id);
                    if (micToRemove != null)
                    {
                        LocalMicrophones.Remove(micToRemove);
                        Logger.Instance.Info(entityIdentification, $"Removed local microphone: name={micToRemove.DisplayName} id={micToRemove.Id}", true, nameof(RemoveLocalMicrophone));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex, nameof(RemoveLocalMicrophone));
            }
        }

        public void AddLocalSpeaker(LocalSpeakerModel speaker)
        {
            try
            {
                lock (_syncRoot)
                {
                    if (LocalSpeakers == null ||
                        !LocalSpeakers.Any(x => x.Id == speaker?.Id))
                    {
                        LocalSpeakers.Add(speaker);

                        Logger.Instance.Info(entityIdentification, $"Added local speaker: name={speaker.DisplayName} id={speaker.Id}", true, nameof(AddLocalSpeaker));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex, nameof(AddLocalSpeaker));
            }
        }

        public void RemoveLocalSpeaker(LocalSpeakerModel speaker)
        {
            try
            {
                lock (_syncRoot)
                {
                    var speakerToRemove = LocalSpeakers.FirstOrDefault(x => x.Id == speaker?.Id);
                    if (speakerToRemove != null)
                    {
                        LocalSpeakers.Remove(speakerToRemove);

                        Logger.Instance.Info(entityIdentification, $"Removed local speaker: name={speakerToRemove.DisplayName} id={speakerToRemove.Id}", true, nameof(RemoveLocalSpeaker));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex, nameof(RemoveLocalSpeaker));
            }
        }

        /// <summary>
        /// Records a selection reported by the engine without raising OnMicrophoneSelectedEvent;
        /// the helper still sets _selectedMicroPhone and the IsStreamingAudio flags.
        /// </summary>
        public void SetVidyoSelectedLocalMicrophone(LocalMicrophoneModel mic)
        {
            SetSelectedLocalMicrophoneInternal(mic);
        }

        /// <summary>
        /// Same as for microphones: the selection and IsSelected flags change, but no speaker event
        /// is raised.
        /// </summary>
        public void SetVidyoSelectedLocalSpeaker(LocalSpeakerModel speaker)
        {
            SetSelectedLocalSpeakerInternal(speaker);
        }

        /// <summary>
        /// No camera event is raised here. A camera that is not listed is ignored and the previous
        /// selection is kept, because the helper only assigns _selectedCamera on a match.
        /// </summary>
        public void SetVidyoSelectedLocalCamera(LocalCameraModel camera)
        {
            SetSelectedLocalCameraInternal(camera);
        }

        /// <summary>
        /// Goes through the setter, so the camera event is raised. Because new cameras are inserted
        /// ahead of virtual ones, index 0 holds a camera without a virtual Id fragment whenever
        /// such a camera is listed.
        /// </summary>
        private void SelectDefaultCamera()
        {
            SelectedCamera = LocalCameras.Count > 0 ? LocalCameras[0] : null;
        }

        private LocalMicrophoneModel SetSelectedLocalMicrophoneInternal(LocalMicrophoneModel mic)
        {
            lock (_syncRoot)
            {
                // Matches by Id; for a null mic the lookup compares against a null Id.
                var micToSelect = LocalMicrophones.FirstOrDefault(x => x.Id == mic?.Id);

                if (micToSelect == null && mic != null)
                {
                    // C# lock is re-entrant on the same thread, so AddLocalMicrophone can take
                    // _syncRoot again while it is held here.
                    AddLocalMicrophone(mic);
                    micToSelect = mic;
                }

                if (micToSelect != null)
                {
                    // Iterates over a ToList snapshot and clears every listed microphone, so only
                    // the chosen one ends up streaming.
                    LocalMicrophones.ToList().ForEach(x => { x.IsStreamingAudio = false; });
                    micToSelect.IsStreamingAudio = true;
                    _selectedMicroPhone = micToSelect;

                    Logger.Instance.Info(entityIdentification, $"Local microphone selected: name={micToSelect.DisplayName} id={micToSelect.Id}", true, nameof(SetSelectedLocalMicrophoneInternal));
                }

                return micToSelect;
            }
        }

        private LocalSpeakerModel SetSelectedLocalSpeakerInternal(LocalSpeakerModel speaker)
        {
            lock (_syncRoot)
            {
                var speakerToSelect = LocalSpeakers.FirstOrDefault(x => x.Id == speaker?.Id);

                if (speakerToSelect == null && speaker != null)
                {
                    AddLocalSpeaker(speaker);
                    speakerToSelect = speaker;
                }

                if (speakerToSelect != null)
                {
                    LocalSpeakers.ToList().ForEach(x => {
                        x.IsSelected = false;
                    });

                    speakerToSelect.IsSelected = true;
                    _selectedSpeaker = speakerToSelect;

                    Logger.Instance.Info(entityIdentification, $"Local speaker selected: name={speakerToSelect.DisplayName} id={speakerToSelect.Id}", true, nameof(SetSelectedLocalSpeakerInternal));
                }

                return speakerToSelect;
            }
        }

        private LocalCameraModel SetSelectedLocalCameraInternal(LocalCameraModel camera)
        {
            lock (_syncRoot)
            {
                // There is no add-on-miss here: an unlisted camera yields null and changes nothing
                // inside this method.
                var camToSelect = LocalCameras.FirstOrDefault(x => x.Id == camera?.Id);

                if (camToSelect != null)
                {
                    LocalCameras.ToList().ForEach(x => {
                        x.CanStreamVideo = false;
                    });
                    camToSelect.CanStreamVideo = true;
                    _selectedCamera = camToSelect;

                    Logger.Instance.Info(entityIdentification, $"Local camera selected: name={camToSelect.DisplayName} id={camToSelect.Id}", false, nameof(SetSelectedLocalCameraInternal));
                }

                return camToSelect;
            }
        }

        private void TriggerSelectedSpeakerChange()
        {
            if (!_connectorInitialised || OnSpeakerSelectedEvent == null)
            {
                return;
            }
            // Handlers run on the UI thread. They are called directly when already on the
            // dispatcher thread; otherwise Invoke marshals the call synchronously and blocks the
            // caller until the handlers finish.
            if (Application.Current.Dispatcher.CheckAccess())
            {
                OnSpeakerSelectedEvent();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() => { OnSpeakerSelectedEvent(); });
            }
        }

        private void TriggerSelectedMicrophoneChange()
        {
            if (!_connectorInitialised || OnMicrophoneSelectedEvent == null)
            {
                return;
            }
            if (Application.Current.Dispatcher.CheckAccess())
            {
                OnMicrophoneSelectedEvent();
            }
            else
            {
                // Off the UI thread this re-enters the method on the dispatcher, where the checks
                // are repeated before the event is raised.
                Application.Current.Dispatcher.Invoke(() => { TriggerSelectedMicrophoneChange(); });
            }
        }

        private void TriggerSelectedCameraChange()
        {
            if (!_connectorInitialised || OnCameraSelectedEvent == null)
            {
                return;
            }
            if (Application.Current.Dispatcher.CheckAccess())
            {
                OnCameraSelectedEvent();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() => { OnCameraSelectedEvent(); });
            }
        }
    }
}
