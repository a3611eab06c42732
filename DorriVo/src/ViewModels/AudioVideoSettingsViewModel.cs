/*
 * Keeps the DeviceManager singleton's camera, microphone and speaker lists and selections in step
 * with this view model's observable collections and Selected* properties, in both directions.
 * Changes from the manager come in through the handlers that InitDeviceNotifications subscribes.
 * Each handler rebuilds a list or copies a selection into a Selected* setter. A user's pick goes
 * out through those same setters. For microphone and speaker, the push is skipped while the call
 * wrapper is uninitialized or an ignore flag is raised. The view model also runs speaker and
 * microphone tests through TaltalixCallWrapper and passes the volume slider strings to it as
 * integers.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Windows.Input;
using Connector.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities.Ui.Conference;
using DorriVo.MediaEngine;
using DorriVo.MediaEngine.Conference;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using SettingsViewModel = NORVITRO.ViewModels.DashBoard.SettingsViewModel;
using Timer = System.Timers.Timer;

namespace NORVITRO.ViewModels
{
    public class AudioVideoSettingsViewModel : RootViewModel
    {
        #region class objects

        /// <summary>
        /// Shared by every instance; tags this class's log entries.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "AudioVideoSettingsViewModel"
        };

        private readonly IServiceUtility _serviceUtility;

        #endregion

        #region  Public  Properties

        /// <summary>
        /// Rebuilt wholesale by InitLocalCameras from _deviceManager.LocalCameras rather than
        /// edited item by item, so it only ever holds the manager's current contents.
        /// </summary>
        public ObservableCollection<LocalCameraModel> LocalCameras { get; } = new ObservableCollection<LocalCameraModel>();

        public ObservableCollection<LocalMicrophoneModel> LocalMicrophones { get; } = new ObservableCollection<LocalMicrophoneModel>();

        public ObservableCollection<LocalSpeakerModel> LocalSpeakers { get; } = new ObservableCollection<LocalSpeakerModel>();

        /// <summary>
        /// Raised together with the microphone and speaker ignore flags while InitLocalCameras and
        /// UpdateSelectedDevices copy selections from the manager.
        /// </summary>
        public bool IgnoreCameraChange { get; set; }

        /// <summary>Set on the instance Settings holds, whose camera pick re-points its preview.</summary>
        public bool IsSettingsInstance { get; set; }

        /// <summary>
        /// True means the microphone test is idle. It starts true, and TestMicMethod flips it after
        /// each start or stop. SetMicrophonePrivacy reads it before the flip.
        /// </summary>
        public bool MicEnergyRegistered
        {
            get => _micEnergyRegistered;

            set
            {
                _micEnergyRegistered = value;
                RaisePropertyChanged("MicEnergyRegistered");
            }
        }

        /// <summary>
        /// The setter notifies first and then calls MicrophoneSelectionChangedMethod, which may
        /// write the pick to DeviceManager.
        /// </summary>
        public LocalMicrophoneModel SelectedMicroPhone
        {
            get => _localMicrophoneModel;

            set
            {
                _localMicrophoneModel = value;
                RaisePropertyChanged("SelectedMicroPhone");
                MicrophoneSelectionChangedMethod();
            }
        }

        public bool VideoComboDockAdjust
        {
            get => _videoComboDockAdjust;

            set
            {
                _videoComboDockAdjust = value;
                RaisePropertyChanged("VideoComboDockAdjust");
            }
        }

        public string TestSpeakerButtonContent
        {
            get => _testSpeakerButtonContent;

            set
            {
                _testSpeakerButtonContent = value;
                RaisePropertyChanged("TestSpeakerButtonContent");
            }
        }

        public double TestMicLevel
        {
            get => _testMicLevel;

            set
            {
                _testMicLevel = value;
                RaisePropertyChanged("TestMicLevel");
            }
        }

        public string TestMicButtonContent
        {
            get => _testMicButtonContent;

            set
            {
                _testMicButtonContent = value;
                RaisePropertyChanged("TestMicButtonContent");
            }
        }

        public LocalSpeakerModel SelectedSpeaker
        {
            get => _localSpeakerModel;

            set
            {
                _localSpeakerModel = value;
                RaisePropertyChanged("SelectedSpeaker");
                SpeakerSelectionChangedMethod();
            }
        }

        public LocalCameraModel SelectedCamera
        {
            get => _localCameraModel;

            set
            {
                _localCameraModel = value;
                RaisePropertyChanged("SelectedCamera");
                CameraSelectionChangedMethod();
            }
        }

        /// <summary>
        /// The value must be an integer string, because int.Parse throws on anything else. For
        /// example, "75" sets the wrapper's level to 75 and then applies it to the currently
        /// selected microphone.
        /// </summary>
        public string MicroPhoneValueProgress
        {
            get => _microphoneValueProgress;

            set
            {
                _microphoneValueProgress = value;
                RaisePropertyChanged("MicroPhoneValueProgress");

                TaltalixCallWrapper.GetInstance().MicrophoneVolumeLevel = int.Parse(_microphoneValueProgress);
                TaltalixCallWrapper.GetInstance().SetMicrophoneVolume(SelectedMicroPhone);
            }
        }

        /// <summary>
        /// Same flow as MicroPhoneValueProgress, but for the speaker. A value of "40" becomes
        /// SpeakerVolumeLevel 40, which is then applied to SelectedSpeaker.
        /// </summary>
        public string AudioValueProgress
        {
            get => _audioValueProgress;

            set
            {
                _audioValueProgress = value;
                RaisePropertyChanged("AudioValueProgress");

                TaltalixCallWrapper.GetInstance().SpeakerVolumeLevel = int.Parse(_audioValueProgress);
                TaltalixCallWrapper.GetInstance().SetSpeakerVolume(SelectedSpeaker);
            }
        }

        public bool ShowTurnOffVideoEnabled
        {
            get => _showTurnOffVideoEnabled;

            set
            {
                _showTurnOffVideoEnabled = value;
                RaisePropertyChanged("ShowTurnOffVideoEnabled");
            }
        }

        public bool IsAudioProcessingDisabled
        {
            get => _isAudioProcessingDisabled;

            set
            {
                _isAudioProcessingDisabled = value;
                RaisePropertyChanged("IsAudioProcessingDisabled");
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read builds a new RelayCommand. The commands carry no state, so every instance just
        /// forwards to the same method.
        /// </summary>
        public ICommand TestSpeakerCommand =>
            new RelayCommand(delegate { TestSpeakerMethod(); });

        public ICommand TestMicCommand =>
           new RelayCommand(delegate { TestMicMethod(); });

        public ICommand IsAudioProcessingDisabledCommand =>
            new RelayCommand(delegate { DisableAudioProcessing(); });

        #endregion

        #region Private Fields

        /// <summary>
        /// The field initializers bypass the setters, so these "75" defaults are not sent to the
        /// wrapper until a setter runs, for example in Reset.
        /// </summary>
        private string _microphoneValueProgress = "75";

        private string _audioValueProgress = "75";
        private bool _speakerTestRunning;
        /// <summary>
        /// One-shot timer that ends the speaker test 10 seconds after TestSpeakerMethod starts it.
        /// </summary>
        private Timer _speakerTestTimer;
        private DeviceManager _deviceManager;
        /// <summary>
        /// Guards InitDeviceNotifications and UninitDeviceNotifications, so each handler is
        /// attached at most once.
        /// </summary>
        private bool _deviceNotificationsEnabled;
        private bool _ignoreSpeakerChange;
        private bool _ignoreMicrophoneChange;
        /// <summary>
        /// WinForms timer whose Tick runs StopAudioDump on the UI message loop. Its interval comes
        /// from AudioDumpDuration, measured in minutes.
        /// </summary>
        private System.Windows.Forms.Timer _audioRecordingTimer;
        private LocalMicrophoneModel _localMicrophoneModel;
        private bool _videoComboDockAdjust;
        private double _testMicLevel;
        private LocalSpeakerModel _localSpeakerModel;
        private LocalCameraModel _localCameraModel;
        private bool _micEnergyRegistered = true;
        private bool _showTurnOffVideoEnabled = false;
        private bool _isAudioProcessingDisabled = false;
        private string _testSpeakerButtonContent = DorriVo.Common.Properties.Resources.strTestSpeaker;
        private string _testMicButtonContent = DorriVo.Common.Properties.Resources.strTestMic;

        #endregion

        #region Constructor

        public AudioVideoSettingsViewModel(IDialogService dialogService, IServiceUtility serviceUtility) : base(dialogService)
        {
            _serviceUtility = serviceUtility;
            // Runs after _serviceUtility is assigned, because the commands later log analytics
            // through it.
            DefaultInitializer();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Order matters: the timers are created first, and _deviceManager must be fetched before
        /// InitDeviceNotifications dereferences it to subscribe.
        /// </summary>
        private void DefaultInitializer()
        {
            InitializeTimers();

            _deviceManager = DeviceManager.GetInstance();

            InitDeviceNotifications();
        }

        /// <summary>
        /// Acts as a toggle. A click while the test is running stops it; otherwise it plays
        /// call_receive.mp3 through the speaker test and arms the stop timer.
        /// </summary>
        private void TestSpeakerMethod()
        {
            try
            {
                if (_speakerTestRunning)
                {
                    StopSpeakerTest();
                    return;
                }

                _speakerTestRunning = true;

                var spath = GlobalInstance.AssemblyDirectoryPath + "\\call_receive.mp3";
                TaltalixCallWrapper.GetInstance().StartOrStopAudioDeviceTest(DeviceType.VIDYO_DEVICETYPE_SPEAKER, true, spath);
                TestSpeakerButtonContent = Resources.lblStop;

                // Arms the 10-second one-shot timer. When it elapses, StopRingTone calls
                // StopSpeakerTest, so the test ends even if nobody clicks again.
                _speakerTestTimer?.Start();

                Logger.Instance.Info(_entityIdentification, "Speaker test started.");

                _serviceUtility.TrackGAEvent(GAConstants.GA_Settings, GAConstants.GA_TestSpeaker);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Settings, GAConstants.GA_TestSpeaker, ex, null, "TestSpeakerMethod");
            }
        }

        /// <summary>
        /// Can be reached both from the button and from the timer. The early return makes any
        /// second call do nothing once the test has ended.
        /// </summary>
        public void StopSpeakerTest()
        {
            if (!_speakerTestRunning)
            {
                return;
            }

            // Stops the timer first, so a manual stop does not leave a pending Elapsed call
            // behind.
            _speakerTestTimer?.Stop();

            _speakerTestRunning = false;
            TaltalixCallWrapper.GetInstance().StartOrStopAudioDeviceTest(DeviceType.VIDYO_DEVICETYPE_SPEAKER, false, "");
            TestSpeakerButtonContent = Resources.strTestSpeaker;
            Logger.Instance.Info(_entityIdentification, "Speaker test stopped.");
        }

        private void InitializeTimers()
        {
            // The null checks keep existing timers if this method is called again, so handlers are
            // not subscribed twice.
            if (_speakerTestTimer == null)
            {
                _speakerTestTimer = new Timer
                {
                    Interval = TimeSpan.FromSeconds(10).TotalMilliseconds
                };
                _speakerTestTimer.Elapsed += StopRingTone;
                // With AutoReset false, Elapsed fires once per Start instead of every 10 seconds.
                _speakerTestTimer.AutoReset = false;
            }

            if (_audioRecordingTimer == null)
            {
                // Duration is in minutes. It falls back to 3 when AppConfig is null, which gives 3
                // × 60,000 = 180,000 ms after the int cast.
                var recordingDuration = GlobalInstance.AppConfig != null
                    ? GlobalInstance.AppConfig.AudioDumpDuration
                    : 3;

                _audioRecordingTimer = new System.Windows.Forms.Timer
                {
                    Interval = (int)TimeSpan.FromMinutes(recordingDuration).TotalMilliseconds
                };
                _audioRecordingTimer.Tick += StopAudioDump;
            }
        }

        /// <summary>
        /// Adapts the timer's Elapsed signature to StopSpeakerTest. The default value on e lets it
        /// be called without event args.
        /// </summary>
        private void StopRingTone(object sender, System.Timers.ElapsedEventArgs e = null)
        {
            StopSpeakerTest();
        }

        /// <summary>
        /// Stops the timer before anything else, so the tick acts only once. The recording is
        /// disabled, and the dialog shown, only when a microphone is selected and its debug
        /// recording is still on.
        /// </summary>
        private void StopAudioDump(object sender, EventArgs e)
        {
            try
            {
                _audioRecordingTimer?.Stop();

                if (SelectedMicroPhone != null && TaltalixCallWrapper.GetInstance().IsMicrophoneDebugRecordingEnabled(SelectedMicroPhone))
                {
                    TaltalixCallWrapper.GetInstance().DisableMicrophoneDebugRecording(SelectedMicroPhone);
                    DialogService.ShowOkDialog(Resources.strAudioRecordingHasStopped, Resources.DorriVoTitle);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "StopAudioDump");
            }
        }

        /// <summary>
        /// Toggles the microphone test, using MicEnergyRegistered as the state. From the initial
        /// true, a click starts the test, subscribes OnMicrophoneTestVolume, flips the flag to
        /// false and shows StrStopMic. The next click stops the test, unsubscribes, zeroes
        /// TestMicLevel and flips the flag back to true.
        /// </summary>
        public void TestMicMethod()
        {
            try
            {
                // Runs before the toggle, so the privacy call sees the flag's value from before
                // this click.
                SetMicrophonePrivacy();

                if (!MicEnergyRegistered)
                {
                    TaltalixCallWrapper.GetInstance().StartOrStopAudioDeviceTest(DeviceType.VIDYO_DEVICETYPE_MICROPHONE, false, "");
                    TaltalixCallWrapper.GetInstance().OnMicDeviceTestIndication -= OnMicrophoneTestVolume;
                    // Clears the meter so the last reading does not stay on screen after the test
                    // stops.
                    TestMicLevel = 0;
                    Logger.Instance.Info(_entityIdentification, "Test mic stopped..");
                }
                else
                {
                    TaltalixCallWrapper.GetInstance().StartOrStopAudioDeviceTest(DeviceType.VIDYO_DEVICETYPE_MICROPHONE, true, "");
                    TaltalixCallWrapper.GetInstance().OnMicDeviceTestIndication += OnMicrophoneTestVolume;
                    Logger.Instance.Info(_entityIdentification, "Test mic started..");
                }

                MicEnergyRegistered = !MicEnergyRegistered;

                // The label follows the new flag value: strTestMic when idle, StrStopMic while
                // testing.
                TestMicButtonContent = MicEnergyRegistered ? Resources.strTestMic : Resources.StrStopMic;

                _serviceUtility.TrackGAEvent(GAConstants.GA_Settings, GAConstants.GA_TestMic);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Settings, GAConstants.GA_TestMic, ex, null, "TestMicMethod");
            }
        }

        /// <summary>
        /// The division by 2 is integer division, done before the conversion. A volume of 75 gives
        /// 37 and then 37.0; odd values lose their half.
        /// </summary>
        public void OnMicrophoneTestVolume(int volume)
        {
            TestMicLevel = Convert.ToDouble(volume / 2);
        }

        /// <summary>
        /// Does nothing unless the wrapper reports that device mute is required.
        /// </summary>
        private void SetMicrophonePrivacy()
        {
            if (TaltalixCallWrapper.GetInstance().IsDeviceMuteRequired())
            {
                TaltalixCallWrapper.GetInstance().SetMicrophonePrivacy(MicEnergyRegistered, false);
            }
        }

        /// <summary>
        /// Repeat calls, including the one from Reset, return early while the handlers are already
        /// attached.
        /// </summary>
        public void InitDeviceNotifications()
        {
            if (_deviceNotificationsEnabled)
            {
                return;
            }

            _deviceManager.LocalCameras.CollectionChanged += LocalCameras_CollectionChanged;
            _deviceManager.LocalMicrophones.CollectionChanged += LocalMicrophones_CollectionChanged;
            _deviceManager.LocalSpeakers.CollectionChanged += LocalSpeakers_CollectionChanged;

            _deviceManager.OnCameraSelectedEvent += DeviceManager_onCameraSelected;
            _deviceManager.OnMicrophoneSelectedEvent += DeviceManager_onMicrophoneSelected;
            _deviceManager.OnSpeakerSelectedEvent += DeviceManager_onSpeakerSelected;
            _deviceNotificationsEnabled = true;
            Logger.Instance.Info(_entityIdentification, "Device manager events initialised", true, "InitDeviceNotifications");
        }

        /// <summary>
        /// Detaches in the reverse order of attachment and clears the guard, so a later
        /// InitDeviceNotifications can attach again.
        /// </summary>
        public void UninitDeviceNotifications()
        {
            if (!_deviceNotificationsEnabled)
            {
                return;
            }

            _deviceManager.OnCameraSelectedEvent -= DeviceManager_onCameraSelected;
            _deviceManager.OnMicrophoneSelectedEvent -= DeviceManager_onMicrophoneSelected;
            _deviceManager.OnSpeakerSelectedEvent -= DeviceManager_onSpeakerSelected;

            _deviceManager.LocalCameras.CollectionChanged -= LocalCameras_CollectionChanged;
            _deviceManager.LocalMicrophones.CollectionChanged -= LocalMicrophones_CollectionChanged;
            _deviceManager.LocalSpeakers.CollectionChanged -= LocalSpeakers_CollectionChanged;

            _deviceNotificationsEnabled = false;
            Logger.Instance.Info(_entityIdentification, "Device manager events uninitialised", true, "UninitDeviceNotifications");
        }

        /// <summary>
        /// Pushes this view model's camera, speaker and microphone picks to DeviceManager. It then
        /// records the audio-processing flag globally and hands it to the wrapper, but only once
        /// the wrapper reports Initialized.
        /// </summary>
        public void VidyoConnectorinitialised()
        {
            if (TaltalixCallWrapper.GetInstance().Initialized)
            {
                SetSelectedCameraDevice();
                SetSelectedSpeakerDevice();
                SetSelectedMicrophoneDevice();
                GlobalInstance.IsAudioProcessingDisabled = IsAudioProcessingDisabled;
                TaltalixCallWrapper.GetInstance().UpdateAudioProcessingInVidyo(GlobalInstance.IsAudioProcessingDisabled);
            }
        }

        /// <summary>
        /// Pulls the manager's selections into this view model. All three ignore flags are raised
        /// so that the Selected* setters do not write them straight back.
        /// </summary>
        public void UpdateSelectedDevices()
        {
            if (!TaltalixCallWrapper.GetInstance().Initialized)
            {
                return;
            }

            // The flags are reset after the call returns, which works because the setters run
            // their change methods synchronously inside that call.
            IgnoreCameraChange = true;
            _ignoreMicrophoneChange = true;
            _ignoreSpeakerChange = true;

            UpdateMicroDiviceManager();

            IgnoreCameraChange = false;
            _ignoreMicrophoneChange = false;
            _ignoreSpeakerChange = false;
        }

        public void LoadDevices()
        {
            InitLocalCameras();
            InitLocalMicrophones();
            InitLocalSpeakers();
        }

        /// <summary>
        /// Assigns through the public setters, so change notifications fire for the UI.
        /// </summary>
        private void UpdateMicroDiviceManager()
        {
            if (_deviceManager == null)
            {
                return;
            }

            SelectedMicroPhone = _deviceManager.SelectedMicroPhone;
            SelectedCamera = _deviceManager.SelectedCamera;
            SelectedSpeaker = _deviceManager.SelectedSpeaker;
        }

        /// <summary>
        /// Asks the wrapper to select the current camera, speaker and microphone, then resyncs
        /// lists and selections through InitVidyoSettings. Any exception is logged, not rethrown.
        /// </summary>
        public void SettingsViewModel_onConnectorInitialized()
        {
            try
            {
                TaltalixCallWrapper.GetInstance().SelectLocalCameraAsync(SelectedCamera);
                TaltalixCallWrapper.GetInstance().SelectLocalSpeakerAsync(SelectedSpeaker);
                TaltalixCallWrapper.GetInstance().SelectLocalMicrophoneAsync(SelectedMicroPhone);
                InitVidyoSettings();
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Settings, "SettingsViewModel_onConnectorInitialized", exception, null, "SettingsViewModel_onConnectorInitialized");
            }
        }

        /// <summary>
        /// Order matters: the wrapper syncs its devices first, then the lists are rebuilt from the
        /// manager, and only then are the selections copied.
        /// </summary>
        public void InitVidyoSettings()
        {
            try
            {
                if (TaltalixCallWrapper.GetInstance() == null)
                {
                    return;
                }

                TaltalixCallWrapper.GetInstance().SyncSelectedDevices();
                LoadDevices();
                UpdateSelectedDevices();
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Settings, "InitVidyoSettings", exception, null, "InitVidyoSettings");
            }
        }

        /// <summary>
        /// Only flips the flag. It reaches the wrapper when VidyoConnectorinitialised runs.
        /// </summary>
        private void DisableAudioProcessing()
        {
            IsAudioProcessingDisabled = !IsAudioProcessingDisabled;
        }

        #region Microphone

        private void LocalMicrophones_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InitLocalMicrophones();
        }

        /// <summary>
        /// The ignore flag is held while the list is cleared, the wrapper refreshes its microphone
        /// devices and the manager's list is copied. The selection is then re-read from the
        /// manager, so none of this writes back to it.
        /// </summary>
        private void InitLocalMicrophones()
        {
            _ignoreMicrophoneChange = true;
            LocalMicrophones.Clear();
            TaltalixCallWrapper.GetInstance().UpdateMicrophoneDevices();
            foreach (var microphone in _deviceManager.LocalMicrophones)
            {
                LocalMicrophones.Add(microphone);
            }

            SelectedMicroPhone = _deviceManager.SelectedMicroPhone;
            _ignoreMicrophoneChange = false;
            // Enabled whenever a user profile is loaded, independent of the microphone list.
            ShowTurnOffVideoEnabled = GlobalInstance.UserProfile != null;
        }

        /// <summary>
        /// Ignores picks made while the wrapper is uninitialized or while a reload is copying
        /// selections in.
        /// </summary>
        private void MicrophoneSelectionChangedMethod()
        {
            if (!TaltalixCallWrapper.GetInstance().Initialized || _ignoreMicrophoneChange)
            {
                return;
            }

            SetSelectedMicrophoneDevice();
        }

        protected void DeviceManager_onMicrophoneSelected()
        {
            SelectedMicroPhone = _deviceManager.SelectedMicroPhone;
        }

        /// <summary>
        /// Skips the write when the manager already holds a microphone with the same Id. If the
        /// manager's selection or its Id is null, the ?? false makes the comparison fail, so the
        /// assignment runs even when both sides are null.
        /// </summary>
        private void SetSelectedMicrophoneDevice()
        {
            if (_deviceManager.SelectedMicroPhone?.Id?.Equals(SelectedMicroPhone?.Id) ?? false)
            {
                return;
            }

            _deviceManager.SelectedMicroPhone = SelectedMicroPhone;
        }

        #endregion

        #region Speaker

        private void LocalSpeakers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InitLocalSpeakers();
        }

        /// <summary>
        /// Same flow as InitLocalMicrophones, using the wrapper's speaker refresh, but without
        /// touching ShowTurnOffVideoEnabled.
        /// </summary>
        private void InitLocalSpeakers()
        {
            _ignoreSpeakerChange = true;
            LocalSpeakers.Clear();
            TaltalixCallWrapper.GetInstance().UpdateSpeakerDevices();
            foreach (var speaker in _deviceManager.LocalSpeakers)
            {
                LocalSpeakers.Add(speaker);
            }

            SelectedSpeaker = _deviceManager.SelectedSpeaker;
            _ignoreSpeakerChange = false;
        }

        protected void DeviceManager_onSpeakerSelected()
        {
            SelectedSpeaker = _deviceManager.SelectedSpeaker;
        }

        private void SpeakerSelectionChangedMethod()
        {
            if (!TaltalixCallWrapper.GetInstance().Initialized || _ignoreSpeakerChange)
            {
                return;
            }

            SetSelectedSpeakerDevice();
        }

        /// <summary>
        /// Same Id comparison as for microphones. A null manager selection or a null Id always
        /// leads to the assignment.
        /// </summary>
        private void SetSelectedSpeakerDevice()
        {
            if (_deviceManager.SelectedSpeaker?.Id?.Equals(SelectedSpeaker?.Id) ?? false)
            {
                return;
            }

            _deviceManager.SelectedSpeaker = SelectedSpeaker;
        }

        #endregion

        #region Camera

        private void LocalCameras_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InitLocalCameras();
        }

        /// <summary>
        /// Unlike the audio lists, no wrapper refresh is called here; the manager's current cameras
        /// are copied as they are.
        /// </summary>
        private void InitLocalCameras()
        {
            IgnoreCameraChange = true;
            LocalCameras.Clear();
            foreach (var camera in _deviceManager.LocalCameras)
            {
                LocalCameras.Add(camera);
            }

            SelectedCamera = _deviceManager.SelectedCamera;
            IgnoreCameraChange = false;
        }

        protected void DeviceManager_onCameraSelected()
        {
            SelectedCamera = _deviceManager.SelectedCamera;
        }

        /// <summary>
        /// Used by VidyoConnectorinitialised; same Id check as the microphone and speaker versions.
        /// </summary>
        private void SetSelectedCameraDevice()
        {
            if (_deviceManager.SelectedCamera?.Id?.Equals(SelectedCamera?.Id) ?? false)
            {
                return;
            }

            _deviceManager.SelectedCamera = SelectedCamera;
        }

        #endregion

        #region Audio

        /// <summary>
        /// true returns the microphone level and false the speaker level, formatted as strings for
        /// the progress setters to parse.
        /// </summary>
        private string GetAudioValue(bool isMic)
        {
            if (!isMic)
            {
                return TaltalixCallWrapper.GetInstance().SpeakerVolumeLevel.ToString();
            }

            return TaltalixCallWrapper.GetInstance().MicrophoneVolumeLevel.ToString();
        }
        #endregion
        /// <summary>
        /// Reattaches handlers if needed and pulls the selections. It then sets both volumes
        /// through their setters, which parse the wrapper's own levels and apply them back to the
        /// selected devices.
        /// </summary>
        public void Reset()
        {
            InitDeviceNotifications();
            UpdateSelectedDevices();
            MicroPhoneValueProgress = GetAudioValue(true);
            AudioValueProgress = GetAudioValue(false);
        }

        /// <summary>
        /// For the instance Settings holds, a camera change is sent as a SelectCamera message
        /// instead of being written to DeviceManager directly.
        /// </summary>
        private void CameraSelectionChangedMethod()
        {
            // Acts only on a non-null camera whose Id differs from the manager's. A selection read
            // back from the manager during a reload matches by Id, so it is not sent again.
            if (_localCameraModel != null)
                if (_localCameraModel.Id != _deviceManager.SelectedCamera?.Id)
                {
                    // Messenger.Default broadcasts the SelectCamera message to its registered
                    // recipients; DeviceManager is not changed on this branch.
                    if (IsSettingsInstance) // needed for Dashboard..
                        Messenger.Default.Send(new SelectCamera());
                    else
                        _deviceManager.SelectedCamera = _localCameraModel;
                }
        }

        #endregion
    }
}
