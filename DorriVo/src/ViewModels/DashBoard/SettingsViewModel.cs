/*
 * View model for the settings screen, covering the general, audio, video and profile tabs, live
 * streaming, notification channels and the personal meeting room preferences. Setting
 * TabSelectedIndex starts OnTabIndexChanged, which sets up the media connector and the local
 * camera preview for tabs 1 to 3 and loads live streams for tab 8. SettingsLoadedMethod copies
 * values out of GlobalInstance and registers message handlers, and CloseSettingsMethod writes
 * changes back and unregisters those handlers, so the two are expected to run as a pair.
 * PreferencesLoadedMethod and SavePreferencesMethod read and write the room PIN and the advanced
 * meeting options through the profile service.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using agora.rtc;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.Structs;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using DorriVo.MediaEngine;
using DorriVo.MediaEngine.Conference;
using NORVITRO.Core;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using NORVITRO.Utilities;
using NORVITRO.ViewModels.Conference;
using NORVITRO.ViewModels.LiveStreaming;
using NORVITRO.ViewModels.Profile;
using NORVITRO.Views;
using DorriVo.ModelLayer.Login.Interfaces;
using DorriVo.ModelLayer.Meetings.Interfaces;
using DorriVo.ModelLayer.Shared;
using Microsoft.Win32;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

namespace NORVITRO.ViewModels.DashBoard
{
    public class SettingsViewModel : RootViewModel
    {
        /// <summary>
        /// Shared identity passed to every logger call in this class, so its entries carry the
        /// class name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(SettingsViewModel) };
        private readonly IProfileService _profileService;
        private readonly IServiceUtility _serviceUtility;
        private readonly ConferenceViewModel2 _conferenceViewModel;
        private readonly INotificationsModel _notificationsModel;
        /// <summary>
        /// Set by DefaultInitializer from SettingsLoadedMethod; CameraSelectionChangedMethod reads
        /// it, so camera changes depend on the settings having been loaded first.
        /// </summary>
        private DeviceManager _deviceManager;
        private Connector.Model.LocalCameraModel _localCameraModel;
        private bool _deviceNotificationsEnabled;

        /// <summary>
        /// _roomPreferencesSaved and _advancedOptionsSaved record whether SaveRoomPreferences and
        /// SaveAdvancedMeetingOptions each completed without an error response. Both are reset
        /// before a save, and the success dialog appears only when both are true.
        /// </summary>
        private bool _roomPreferencesSaved = false;
        private bool _advancedOptionsSaved = false;

        private bool _isBackgroundSelectionEnabled;
        /// <summary>
        /// Stops CameraInUseMessageReceived from showing the release-camera dialog more than once.
        /// OnTabIndexChanged and a valid camera selection reset it to false.
        /// </summary>
        private bool _isCameraInUse;
        /// <summary>
        /// True only while CloseSettingsMethod runs; IsCameraChangeValid reads it to ignore camera
        /// selection messages during teardown.
        /// </summary>
        private bool _closing;
        /// <summary>
        /// Records whether HandleVideoDeviceError is attached to the wrapper's OnVideoDeviceError
        /// event, so RegisterDeviceErrors and UnregisterDeviceErrors each add or remove it at most
        /// once.
        /// </summary>
        private bool _isVideoErrorSubscribed;
        private bool _isFullScreen;
        private bool _isExclusiveCaptureEnabled;
        private bool _showNextWindow;
        private bool _isLiveStreamingEnabled;
        private string _userName;
        private string _email;
        private string _phoneNo;
        private bool _isPhoneNoVisible;
        private string _department;
        private string _jobTitle;
        private bool _isAudioDumpEnabled;
        private ProfilePicInfo _profilePicData;
        private bool _isProfilePicSet;
        private bool _imageProgressVisibility;
        private int _tabSelectedIndex;
        private bool _videoComboDockAdjust;
        private bool _disableExclusiveCatpureFeature;
        private bool _isWhatsupTabVisible;
        private bool _isToastVisible;
        private string _toastMessage;
        private bool _isAudioProcessingDisabled;
        private string _uiCulture;
        private bool _isVideoDeviceError;
        private string _meetingId;
        private bool _isPwdInfoPopupOpen;
        private bool _muteParticipantAudio;
        private bool _hardMuteParticipantAudio;
        private bool _isWaitingRoom;
        private bool _isTenantPresent;
        private bool _isGuestUsers;
        private bool _hostVideo;
        private bool _hostVideoNo;
        private bool _participantVideo;
        private bool _participantVideoNo;
        private bool _isChanged;
        private bool _isPMIDescPopupOpen;
        private bool _pmiLoaderVisibility;
        private bool _isEmailNotification;
        private bool _isSMSNotification;
        private bool _isWhatsAppCloseVisible;
        private bool _isOTPCloseVisible;
        private bool _isWhatsappNotification;
        private string _whatsappNumber;
        private bool _enableWhatsappNumberEdit;
        private bool _whatsappSubscribeVisibility;
        private bool _isEmailNotificationVisibility;
        private bool _isSMSNotificationVisibility;
        private bool _isSubscribeEnable;
        private bool _confirmOTPVisibility;
        private string _selectedTune;
        private string _whatsAppOTP;
        private bool _otpVisibility;
        private bool _isUserInCall;

        public bool IsBackgroundSelectionEnabled
        {
            get
            {
                return this._isBackgroundSelectionEnabled;
            }

            set
            {
                this._isBackgroundSelectionEnabled = value;
                this.RaisePropertyChanged(nameof(IsBackgroundSelectionEnabled));
            }
        }

        private VirtualBackgroundViewModel _virtualBackgroundVM;
        public VirtualBackgroundViewModel VirtualBackgroundVM
        {
            get => this._virtualBackgroundVM;
            set
            {
                this._virtualBackgroundVM = value;
                this.RaisePropertyChanged(nameof(VirtualBackgroundVM));
            }
        }

        /// <summary>
        /// The saved live streams, shown in the live streaming tab (index 8).
        /// </summary>
        public ListLiveStreamingViewModel ListLiveStreamingVM { get; }

        private AudioVideoSettingsViewModel _audioVideoSettingsVM;
        public AudioVideoSettingsViewModel AudioVideoSettingsVM
        {
            get => this._audioVideoSettingsVM;
            set
            {
                this._audioVideoSettingsVM = value;
                this.RaisePropertyChanged(nameof(AudioVideoSettingsVM));
            }
        }

        /// <summary>
        /// The getter builds a new command on each read. Custom entries and preset entries take
        /// different paths in HandleImageSelection.
        /// </summary>
        public ICommand VBImageSelectionCommand
        {
            get
            {
                return new RelayCommand<BackgroundImageProperties>(s => HandleImageSelection(s));
            }
        }

        /// <summary>
        /// Also registered as the ToastAttributes message handler in SettingsLoadedMethod. An empty
        /// description shows nothing; Good shows an info toast, Failure shows a warning toast, and
        /// any other type is ignored.
        /// </summary>
        public void DisplayToastOnAttributes(ToastAttributes toastAttributes)
        {
            if (string.IsNullOrEmpty(toastAttributes.ToastDescription))
                return;

            switch (toastAttributes.ToastType)
            {
                case ToastType.Good:
                    ToastNotificationViewModel.DisplayToastMessage(toastAttributes.ToastDescription, isInfo: true, isWarning: false);
                    break;
                case ToastType.Failure:
                    ToastNotificationViewModel.DisplayToastMessage(toastAttributes.ToastDescription, isInfo: false, isWarning: true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Needs both a non-blank Email and a pass of CustomValidation's format check; a phone-only
        /// profile whose Email holds a converted number is expected to fail here and hide the email
        /// row.
        /// </summary>
        private bool IsValidEmail()
        {
            return !string.IsNullOrWhiteSpace(Email) && CustomValidation.IsValidEmailFormat(Email);
        }

        /// <summary>
        /// Falls back to the converted phone number only when the profile has no email at all; an
        /// empty email string is kept as is, since ?? only reacts to null.
        /// </summary>
        private string GetEmail()
        {
            return GlobalInstance.UserProfile?.email ?? UiUtility.GetConvertMobileNo(GlobalInstance.UserProfile?.phoneNo);
        }

        /// <summary>
        /// The two path parts are joined before the blank test, so a picture counts as set when
        /// either baseurl or filePath is non-blank. The result goes to both this view model and
        /// GlobalInstance.
        /// </summary>
        private void SetProfilePic()
        {
            IsProfilePicSet = GlobalInstance.IsProfilePicSet = !string.IsNullOrWhiteSpace(GlobalInstance.UserProfile?.imageMeta?.baseurl + GlobalInstance.UserProfile?.imageMeta?.filePath);
        }

        /// <summary>
        /// When the app config turns the feature off, the user profile's own flag decides; in every
        /// other case, including a null config, the result is true.
        /// </summary>
        private bool GetExclusiveCatpure()
        {
            if (GlobalInstance.AppConfig?.disableExclusiveCatpureFeature == true)
                return GlobalInstance.UserProfile?.enableExclusiveCatpureFeature == true;
            else return true;
        }
        /// <summary>
        /// All three must hold: the config enables virtual backgrounds, the media engine is Agora
        /// or no profile is loaded, and the connector type is native. A null AppConfig gives false.
        /// </summary>
        public bool GetBackgroundEnabled()
        {
            if (GlobalInstance.AppConfig?.IsVirtualBackgroundEnabled == true &&
                (GlobalInstance.UserProfile?.mediaEnginePreference == Constants.Agora || GlobalInstance.UserProfile == null)
                && GlobalInstance.ConnectorType == ConnectorType.native)
                return true;
            return false;
        }

        /// <summary>
        /// Joins job title and location with a comma only when both are non-blank. Example: title
        /// "Lead" and location "North" give "Lead, North"; a blank location gives "Lead"; a blank
        /// title gives just the location.
        /// </summary>
        private string GetJobTitle()
        {
            return GlobalInstance.UserProfile?.jobTitle + ((string.IsNullOrWhiteSpace(GlobalInstance.UserProfile?.location)
                || string.IsNullOrWhiteSpace(GlobalInstance.UserProfile?.jobTitle)) ? string.Empty : ", ") + GlobalInstance.UserProfile?.location;
        }

        /// <summary>
        /// SSO logins never see the change password option; other logins see it only when the
        /// profile has a non-blank email.
        /// </summary>
        private bool GetChangePasswordValue()
        {
            return !(GlobalInstance.SSOLogin) ? !string.IsNullOrWhiteSpace(GlobalInstance.UserProfile?.email) : false;
        }
        /// <summary>
        /// The "Custom" action lets the background view model pick a user image and returns
        /// attributes that are turned into a toast; any other action selects a preset background
        /// type directly.
        /// </summary>
        public void HandleImageSelection(BackgroundImageProperties backgroundImage)
        {
            if (backgroundImage.Action.Equals("Custom"))
            {
                _virtualBackgroundVM.CustomImageSelectionMethod(out ToastAttributes returndToastAttributes);
                DisplayToastOnAttributes(returndToastAttributes);
            }
            else
            {
                _virtualBackgroundVM.ChooseBackgroundTypeMethod(backgroundImage);
            }
        }

        public void SetOpeningView(string openingView)=> _virtualBackgroundVM.OpeningView = openingView;
        public void RefreshBackgroundImages() => _virtualBackgroundVM.UpdateBackgroundImages();

        private string _preInitSelectedCamera = string.Empty;
        public Popup MsgPopup { get; set; }
        private bool _isLeaveConfirmationRequired = true;
        /// <summary>
        /// Writes through to GlobalInstance.MaximiseCallScreen, so the call screen reads the same
        /// value.
        /// </summary>
        public bool IsFullScreen
        {
            get { return _isFullScreen; }
            set
            {
                _isFullScreen = value;
                GlobalInstance.MaximiseCallScreen = value;
                RaisePropertyChanged();
            }
        }

        public bool IsLeaveConfirmationRequired
        {
            get { return _isLeaveConfirmationRequired; }
            set
            {
                _isLeaveConfirmationRequired = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Backed directly by GlobalInstance, so the value holds across instances and is saved by
        /// the local file write on close.
        /// </summary>
        public bool IsBadConnectionFeatureEnabled
        {
            get { return GlobalInstance.IsBadConnectionFeatureEnabled; }
            set
            {
                GlobalInstance.IsBadConnectionFeatureEnabled = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Besides storing the flag globally, it sends ShowConnectTimerUpdate so an open call view
        /// can show or hide its connected-time display at once.
        /// </summary>
        public bool IsShowConnectedTime
        {
            get { return GlobalInstance.IsShowConnectedTime; }
            set
            {
                GlobalInstance.IsShowConnectedTime = value;
                RaisePropertyChanged();
                MessengerInstance.Send(new ShowConnectTimerUpdate());
            }
        }
        public bool IsTurnOffVideoEnabled
        {
            get { return GlobalInstance.IsTurnOffVideoEnabled; }
            set
            {
                GlobalInstance.IsTurnOffVideoEnabled = value;
                RaisePropertyChanged();
            }
        }
        public bool IsMuteMicrophoneEnabled
        {
            get { return GlobalInstance.IsMuteMicrophoneEnabled; }
            set
            {
                GlobalInstance.IsMuteMicrophoneEnabled = value;
                RaisePropertyChanged();
            }
        }

        public bool IsExclusiveCaptureEnabled
        {
            get
            {
                return this._isExclusiveCaptureEnabled;
            }

            set
            {
                this._isExclusiveCaptureEnabled = value;
                this.RaisePropertyChanged(nameof(IsExclusiveCaptureEnabled));
            }
        }

        public bool ShowNextWindow
        {
            get
            {
                return this._showNextWindow;
            }

            set
            {
                this._showNextWindow = value;
                this.RaisePropertyChanged(nameof(ShowNextWindow));
            }
        }

        private bool _loggedInUser = true;
        public bool LoggedInUser
        {
            get
            {
                return this._loggedInUser;
            }

            set
            {
                this._loggedInUser = value;
                this.RaisePropertyChanged(nameof(LoggedInUser));
            }
        }

        public bool IsLiveStreamingEnabled
        {
            get => _isLiveStreamingEnabled;
            set
            {
                _isLiveStreamingEnabled = value;
                RaisePropertyChanged();
            }
        }

        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                RaisePropertyChanged();
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                RaisePropertyChanged();
            }
        }

        public string PhoneNo
        {
            get => _phoneNo;
            set
            {
                _phoneNo = value;
                RaisePropertyChanged();
            }
        }

        private bool _isEmailVisible = true;
        public bool IsEmailVisible
        {
            get => _isEmailVisible;
            set
            {
                _isEmailVisible = value;
                RaisePropertyChanged();
            }
        }

        public bool IsPhoneNoVisible
        {
            get => _isPhoneNoVisible;
            set
            {
                _isPhoneNoVisible = value;
                RaisePropertyChanged();
            }
        }

        public string Department
        {
            get => _department;
            set
            {
                _department = value;
                RaisePropertyChanged();
            }
        }

        public string JobTitle
        {
            get => _jobTitle;
            set
            {
                _jobTitle = value;
                RaisePropertyChanged();
            }
        }
        private bool _isChangePasswordVisible = true;
        public bool IsChangePasswordVisible
        {
            get => _isChangePasswordVisible;
            set
            {
                _isChangePasswordVisible = value;
                RaisePropertyChanged();
            }
        }

        private bool _disableOptionsWhenCallOn = true;
        public bool DisableOptionsWhenCallOn
        {
            get => _disableOptionsWhenCallOn;
            set
            {
                _disableOptionsWhenCallOn = value;
                RaisePropertyChanged();
            }
        }
        private bool isCallOnNoteVisible = true;
        public bool IsCallOnNoteVisible
        {
            get
            {
                return isCallOnNoteVisible;
            }

            set
            {
                isCallOnNoteVisible = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Reads as true only when the stored flag is set, no call is running, a profile exists and
        /// the profile's media engine is Agora; otherwise false whatever was assigned.
        /// </summary>
        public bool IsAudioDumpEnabled
        {
            get => _isAudioDumpEnabled && !GlobalInstance.CallIsOn && GlobalInstance.UserProfile != null ? GlobalInstance.UserProfile?.mediaEnginePreference == Constants.Agora : false;
            set
            {
                _isAudioDumpEnabled = value;
                RaisePropertyChanged();
            }
        }
        public bool IsAudioDumpChecked
        {
            get => GlobalInstance.IsAudioDumpChecked;
            set
            {
                GlobalInstance.IsAudioDumpChecked = value;
                RaisePropertyChanged();
            }
        }
        public bool IsActiveSpeakerMode
        {
            get => GlobalInstance.IsActiveSpeakerMode;
            set
            {
                GlobalInstance.IsActiveSpeakerMode = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Every assignment, including the initial copy in the view, calls UpdateAddStartUp with
        /// the new value.
        /// </summary>
        public bool IsAddAppStartUp
        {
            get { return GlobalInstance.IsAddAppStartUp; }
            set
            {
                GlobalInstance.IsAddAppStartUp = value;
                RaisePropertyChanged();
                AddStartUpMethod();
            }
        }
        /// <summary>
        /// Derives IsProfilePicSet from the new value: null or the no-picture constant count as not
        /// set.
        /// </summary>
        public ProfilePicInfo ProfilePicData
        {
            get => _profilePicData;
            set
            {
                _profilePicData = value;
                IsProfilePicSet = _profilePicData != null && _profilePicData.ProfilePicture != Constants.NoProfilePic;
                RaisePropertyChanged();
            }
        }
        public bool IsProfilePicSet
        {
            get => _isProfilePicSet;
            set
            {
                _isProfilePicSet = value;
                RaisePropertyChanged();
            }
        }

        public bool ImageProgressVisibility
        {
            get => _imageProgressVisibility;
            set
            {
                _imageProgressVisibility = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Each assignment starts OnTabIndexChanged without awaiting it, so the setter returns
        /// before the camera preview, live streams or background images are updated.
        /// </summary>
        public int TabSelectedIndex
        {
            get => _tabSelectedIndex;
            set
            {
                _tabSelectedIndex = value;
                RaisePropertyChanged();
                OnTabIndexChanged();
            }
        }
        public bool VideoComboDockAdjust
        {
            get { return _videoComboDockAdjust; }
            set
            {
                _videoComboDockAdjust = value;
                RaisePropertyChanged();
            }
        }

        public bool DisableExclusiveCatpureFeature
        {
            get => _disableExclusiveCatpureFeature;
            set
            {
                _disableExclusiveCatpureFeature = value;
                RaisePropertyChanged();
            }
        }

        public bool IsWhatsupTabVisible
        {
            get => _isWhatsupTabVisible;
            set
            {
                _isWhatsupTabVisible = value;
                RaisePropertyChanged();
            }
        }

        public bool IsToastVisible
        {
            get => _isToastVisible;
            set
            {
                _isToastVisible = value;
                RaisePropertyChanged();
            }
        }

        public string ToastMessage
        {
            get => _toastMessage;
            set
            {
                _toastMessage = value;
                RaisePropertyChanged();
            }
        }

        public bool IsAudioProcessingDisabled
        {
            get => _isAudioProcessingDisabled;
            set
            {
                _isAudioProcessingDisabled = value;
                RaisePropertyChanged();
            }
        }

        public string UiCulture
        {
            get => _uiCulture;
            set
            {
                _uiCulture = value;
                RaisePropertyChanged();
            }
        }

        private bool _areStreamingChannelsAvailable = true;
        public bool AreStreamingChannelsAvailable
        {
            get => _areStreamingChannelsAvailable;
            set
            {
                _areStreamingChannelsAvailable = value;
                RaisePropertyChanged();
            }
        }
        private string _userStatus = "online";
        public string UserStatus
        {
            get => _userStatus;
            set
            {
                _userStatus = value;
                RaisePropertyChanged();
            }
        }

        public bool IsVideoDeviceError
        {
            get => _isVideoDeviceError;
            set
            {
                _isVideoDeviceError = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A null profile counts the same as the Agora engine; the config flag then decides, with
        /// false when AppConfig is null.
        /// </summary>
        public bool IsNoiseReductionVisible
        {
            get
            {
                if(GlobalInstance.UserProfile == null || GlobalInstance.UserProfile?.mediaEnginePreference == Constants.Agora)
                    return GlobalInstance.AppConfig?.isNoiseCancellationEnabled??false;
                return false;
            }
        }
        public bool IsNoiseReductionChecked
        {
            get => GlobalInstance.IsNoiseReductionChecked;
            set
            {
                GlobalInstance.IsNoiseReductionChecked = value;
                RaisePropertyChanged();
            }
        }

        public System.Windows.Forms.Panel WebCamPreview { get; set; }
        public System.Windows.Forms.Panel WebCamPreview2 { get; set; }
        public string MeetingID
        {
            get => _meetingId;
            set
            {
                _meetingId = value;
                RaisePropertyChanged();
            }
        }
        public bool IsPwdInfoPopupOpen
        {
            get => _isPwdInfoPopupOpen;
            set
            {
                _isPwdInfoPopupOpen = value;
                RaisePropertyChanged();
            }
        }
        public bool IsPinEnabled { get; set; } = true;
        /// <summary>
        /// Plain mute and hard mute exclude each other. Turning this on sets
        /// HardMuteParticipantAudio to false, whose setter does not turn anything back on, so the
        /// chain stops after one step. Every change marks the form as changed.
        /// </summary>
        public bool MuteParticipantAudio
        {
            get
            {
                return _muteParticipantAudio;
            }
            set
            {
                _muteParticipantAudio = value;
                RaisePropertyChanged();
                IsChanged = true;
                if (MuteParticipantAudio)
                {
                    HardMuteParticipantAudio = false;
                }
            }
        }
        /// <summary>
        /// Mirror of MuteParticipantAudio: setting true clears the plain mute. Setting false leaves
        /// the other flag as it is.
        /// </summary>
        public bool HardMuteParticipantAudio
        {
            get
            {
                return _hardMuteParticipantAudio;
            }
            set
            {
                _hardMuteParticipantAudio = value;
                RaisePropertyChanged(nameof(HardMuteParticipantAudio));
                IsChanged = true;
                if (HardMuteParticipantAudio)
                {
                    MuteParticipantAudio = false;
                }
            }
        }
        /// <summary>
        /// Waiting room and join-before-host exclude each other; turning this on clears
        /// IsJoinbeforeHost. Both can be false at once.
        /// </summary>
        public bool IsWaitingRoom
        {
            get
            {
                return _isWaitingRoom;
            }
            set
            {
                _isWaitingRoom = value;
                RaisePropertyChanged(nameof(IsWaitingRoom));
                IsChanged = true;
                if (_isWaitingRoom)
                {
                    IsJoinbeforeHost = false;
                }
            }
        }
        private bool _isJoinbeforeHost = true;
        /// <summary>
        /// Starts as true. Turning it on clears IsWaitingRoom, and the load order in
        /// GetAdvanceMeetingOptions relies on that rule.
        /// </summary>
        public bool IsJoinbeforeHost
        {
            get
            {
                return _isJoinbeforeHost;
            }
            set
            {
                _isJoinbeforeHost = value;
                RaisePropertyChanged(nameof(IsJoinbeforeHost));
                IsChanged = true;
                if (_isJoinbeforeHost)
                {
                    IsWaitingRoom = false;
                }
            }
        }
        private bool _isAllowParticipant = true;
        /// <summary>
        /// Colleagues-only and logged-in-only exclude each other; turning this on clears
        /// IsGuestUsers. Its value is sent to the server as colleagueOnly.
        /// </summary>
        public bool IsAllowParticipant
        {
            get
            {
                return _isAllowParticipant;
            }
            set
            {
                _isAllowParticipant = value;
                RaisePropertyChanged(nameof(IsAllowParticipant));
                IsChanged = true;
                if (_isAllowParticipant)
                {
                    IsGuestUsers = false;
                }
            }
        }
        public bool IsTenantPresent
        {
            get
            {
                return _isTenantPresent;
            }
            set
            {
                _isTenantPresent = value;
                RaisePropertyChanged(nameof(IsTenantPresent));
            }
        }
        /// <summary>
        /// Sent to the server as loggedInOnly; turning it on clears IsAllowParticipant.
        /// </summary>
        public bool IsGuestUsers
        {
            get
            {
                return _isGuestUsers;
            }
            set
            {
                _isGuestUsers = value;
                RaisePropertyChanged(nameof(IsGuestUsers));
                IsChanged = true;
                if (_isGuestUsers)
                {
                    IsAllowParticipant = false;
                }
            }
        }
        /// <summary>
        /// Only the On flag is sent on save as hostVideo. HostVideoOff is set as its opposite only
        /// when options are loaded, so the view must keep the pair consistent.
        /// </summary>
        public bool HostVideoOn
        {
            get
            {
                return _hostVideo;
            }
            set
            {
                _hostVideo = value;
                RaisePropertyChanged(nameof(HostVideoOn));
                IsChanged = true;
            }
        }
        public bool HostVideoOff
        {
            get
            {
                return _hostVideoNo;
            }
            set
            {
                _hostVideoNo = value;
                RaisePropertyChanged(nameof(HostVideoOff));
                IsChanged = true;
            }
        }
        public bool ParticipantVideoOn
        {
            get
            {
                return _participantVideo;
            }
            set
            {
                _participantVideo = value;
                RaisePropertyChanged(nameof(ParticipantVideoOn));
                IsChanged = true;
            }
        }
        public bool ParticipantVideoOff
        {
            get
            {
                return _participantVideoNo;
            }
            set
            {
                _participantVideoNo = value;
                RaisePropertyChanged(nameof(ParticipantVideoOff));
                IsChanged = true;
            }
        }
        /// <summary>
        /// Set true by the preference setters and reset to false after loading and saving, so it
        /// reflects edits the user made since the last server round trip.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                return _isChanged;
            }
            set
            {
                _isChanged = value;
                RaisePropertyChanged(nameof(IsChanged));
            }
        }

        private string _selfRoomPin = string.Empty;
        /// <summary>
        /// The personal room PIN being edited. It is checked by the three SelfRoomPin validations
        /// before a save and sent with IsPinEnabled to SaveRoomPreferences.
        /// </summary>
        public string SelfRoomPin
        {
            get
            {
                return _selfRoomPin;
            }
            set
            {
                _selfRoomPin = value;
                RaisePropertyChanged(nameof(SelfRoomPin));
                IsChanged = true;
            }
        }

        private bool _advanceOptionsExpander = true;
        /// <summary>
        /// Every assignment flips IsAdvancedOptionsVisible, whatever the new value is, so the two
        /// stay in step only while changes come through AdvancedOptionsCommandMethod.
        /// </summary>
        public bool AdvanceOptionsExpander
        {
            get
            {
                return _advanceOptionsExpander;
            }
            set
            {
                _advanceOptionsExpander = value;
                RaisePropertyChanged(nameof(AdvanceOptionsExpander));
                IsAdvancedOptionsVisible = !IsAdvancedOptionsVisible;
            }
        }

        private bool _isAdvancedOptionsVisible = true;
        public bool IsAdvancedOptionsVisible
        {
            get
            {
                return _isAdvancedOptionsVisible;
            }
            set
            {
                _isAdvancedOptionsVisible = value;
                RaisePropertyChanged(nameof(IsAdvancedOptionsVisible));
            }
        }
        public bool IsPMIDescPopupOpen
        {
            get => _isPMIDescPopupOpen;
            set
            {
                _isPMIDescPopupOpen = value;
                this.RaisePropertyChanged(nameof(IsPMIDescPopupOpen));
            }
        }
        public bool PmiLoaderVisibility
        {
            get => _pmiLoaderVisibility;
            set
            {
                _pmiLoaderVisibility = value;
                RaisePropertyChanged(nameof(PmiLoaderVisibility));
            }
        }
        public bool IsEmailNotification
        {
            get
            {
                return _isEmailNotification;
            }
            set
            {
                _isEmailNotification = value;
                RaisePropertyChanged(nameof(IsEmailNotification));
            }
        }
        public bool IsSMSNotification
        {
            get
            {
                return _isSMSNotification;
            }
            set
            {
                _isSMSNotification = value;
                RaisePropertyChanged(nameof(IsSMSNotification));
            }
        }

        public bool IsWhatsAppCloseVisible
        {
            get => _isWhatsAppCloseVisible;
            set
            {
                _isWhatsAppCloseVisible = value;
                RaisePropertyChanged(nameof(IsWhatsAppCloseVisible));
            }
        }
        public bool IsOTPCloseVisible
        {
            get => _isOTPCloseVisible;
            set
            {
                _isOTPCloseVisible = value;
                RaisePropertyChanged(nameof(IsOTPCloseVisible));
            }
        }

        public bool IsWhatsappNotification
        {
            get => _isWhatsappNotification;
            set
            {
                _isWhatsappNotification = value;
                RaisePropertyChanged(nameof(IsWhatsappNotification));
            }
        }
        /// <summary>
        /// The value must be non-null because Length is read. Subscribe is enabled at 10 or more
        /// characters: 10 gives true, 9 gives false. Editing the number also hides any inline error
        /// toast.
        /// </summary>
        public string WhatsappNumber
        {
            get => _whatsappNumber;
            set
            {
                _whatsappNumber = value;
                RaisePropertyChanged(nameof(WhatsappNumber));
                IsSubscribeEnable = WhatsappNumber.Length > 9;
                IsWhatsAppCloseVisible = !string.IsNullOrEmpty(WhatsappNumber) && WhatsappSubscribeVisibility;
                IsToastVisible = false;

            }
        }

        public bool EnableWhatsappNumberEdit
        {
            get => _enableWhatsappNumberEdit;
            set
            {
                _enableWhatsappNumberEdit = value;
                RaisePropertyChanged(nameof(EnableWhatsappNumberEdit));
            }
        }

        /// <summary>
        /// Keeps the clear button visible only while both a number is present and the subscribe
        /// controls are shown.
        /// </summary>
        public bool WhatsappSubscribeVisibility
        {
            get => _whatsappSubscribeVisibility;
            set
            {
                _whatsappSubscribeVisibility = value;
                RaisePropertyChanged(nameof(WhatsappSubscribeVisibility));
                IsWhatsAppCloseVisible = !string.IsNullOrEmpty(WhatsappNumber) && WhatsappSubscribeVisibility;
            }
        }

        public bool IsEmailNotificationVisibility
        {
            get => _isEmailNotificationVisibility;
            set
            {
                _isEmailNotificationVisibility = value;
                RaisePropertyChanged(nameof(IsEmailNotificationVisibility));
            }
        }

        public bool IsSMSNotificationVisibility
        {
            get => _isSMSNotificationVisibility;
            set
            {
                _isSMSNotificationVisibility = value;
                RaisePropertyChanged(nameof(IsSMSNotificationVisibility));
            }
        }

        public bool IsSubscribeEnable
        {
            get => _isSubscribeEnable;
            set
            {
                _isSubscribeEnable = value;
                RaisePropertyChanged(nameof(IsSubscribeEnable));
            }
        }

        public bool ConfirmOTPVisibility
        {
            get => _confirmOTPVisibility;
            set
            {
                _confirmOTPVisibility = value;
                RaisePropertyChanged(nameof(ConfirmOTPVisibility));
            }
        }
        private ObservableCollection<string> _incomingTunes = new ObservableCollection<string>();

        public ObservableCollection<string> IncomingTunes
        {
            get => _incomingTunes;
            set
            {
                _incomingTunes = value;
                RaisePropertyChanged(nameof(IncomingTunes));
            }
        }
        public string SelectedTune
        {
            get => _selectedTune;
            set
            {
                // The field is assigned before the fallback. An empty value re-enters the setter
                // with the first tune, which then writes the fallback to the global setting. After
                // that the outer call writes the original empty value back to
                // GlobalInstance.DorriVoTune. IncomingTunes must be non-empty, otherwise [0]
                // throws.
                _selectedTune = value;
                if (string.IsNullOrEmpty(value))
                    SelectedTune = IncomingTunes[0];
                GlobalInstance.DorriVoTune = value;
                RaisePropertyChanged(nameof(SelectedTune));
            }
        }

        /// <summary>
        /// Any edit hides the inline error toast, so an earlier "invalid OTP" message does not stay
        /// on screen while retyping.
        /// </summary>
        public string WhatsAppOTP
        {
            get => _whatsAppOTP;
            set
            {
                _whatsAppOTP = value;
                RaisePropertyChanged(nameof(WhatsAppOTP));
                IsOTPCloseVisible = !string.IsNullOrEmpty(WhatsAppOTP);
                IsToastVisible = false;
            }
        }

        public bool OTPVisibility
        {
            get => _otpVisibility;
            set
            {
                _otpVisibility = value;
                RaisePropertyChanged(nameof(OTPVisibility));
            }
        }

        public bool IsUserInCall
        {
            get => _isUserInCall;
            set
            {
                _isUserInCall = value;
                RaisePropertyChanged(nameof(IsUserInCall));
            }
        }

        /// <summary>
        /// Each command property returns a new RelayCommand on every read; async handlers run as
        /// fire-and-forget from the command's point of view.
        /// </summary>
        public ICommand AdvancedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    AdvanceMethod();
                });
            }
        }

        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    BackMethod();
                });
            }
        }

        public ICommand WebCamPreviewLoadedCommand { get; set; }

        public ICommand CloseSettingsCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await CloseSettingsMethod();
                });
            }
        }

        public ICommand EditProfileCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    EditProfileMethod();
                });
            }
        }

        public ICommand IsLeaveConfirmationRequiredCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    IsLeaveConfirmationRequiredMethod();
                });
            }
        }

        public ICommand IsBadConnectionFeatureCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    IsBadConnectionFeatureMethod();
                });
            }
        }

        public ICommand IsActiveSpeakerModeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    IsActiveSpeakerModeMethod();
                });
            }
        }

        public ICommand IsTurnOffVideoEnabledCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    IsTurnOffVideoEnabledMethod();
                });
            }
        }

        public ICommand IsAudioProcessingDisabledCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    DisableAudioProcessing();
                });
            }
        }

        public ICommand OpenChangePasswordViewCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OpenChangePasswordViewMethod();
                });
            }
        }

        public ICommand OpenProfileSettingViewCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OpenProfileSettingViewMethod();
                });
            }
        }

        public ICommand EditProfilePicCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    EditProfilePicMethod();
                });
            }
        }

        public ICommand RemoveProfilePicCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await RemoveProfilePicMethod();
                });
            }
        }

        public ICommand ExclusiveCaptureEnabledCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await ExclusiveCaptureEnabledMethod(true);
                });
            }
        }

        public ICommand SelectLanguageCommand
        {
            get
            {
                return new RelayCommand<string>(async s =>
                {
                    await ModelUtility.LanguageChangeMethod(_serviceUtility, DialogService, s);
                });
            }
        }

        /// <summary>
        /// Constructs the three child view models that the settings tabs bind to. The ProfileUpdate
        /// and LanguageUpdate registrations last for the life of the instance, unlike the handlers
        /// SettingsLoadedMethod registers and CloseSettingsMethod removes.
        /// </summary>
        [PreferredConstructor]
        public SettingsViewModel(IDialogService dialogService, IProfileService profileService, IServiceUtility serviceUtility,
            ILiveStreamingModel liveStreamingModel, ConferenceViewModel2 conferenceViewModel, INotificationsModel notificationsModel)
            : base(dialogService)
        {
            _serviceUtility = serviceUtility;
            _profileService = profileService;
            _notificationsModel = notificationsModel;
            _conferenceViewModel = conferenceViewModel;
            VirtualBackgroundVM = new VirtualBackgroundViewModel(dialogService, serviceUtility);
            // IsSettingsInstance marks this audio/video view model as the one owned by the
            // settings screen.
            AudioVideoSettingsVM = new AudioVideoSettingsViewModel(dialogService, serviceUtility) { IsSettingsInstance = true };
            ListLiveStreamingVM = new ListLiveStreamingViewModel(dialogService, liveStreamingModel);
            MessengerInstance.Register<ProfileUpdate>(this, OnProfileUpdateMessageReceived);
            MessengerInstance.Register<LanguageUpdate>(this, OnUpdateLanguageMethod);
        }

        #region Default Methods and Properties

        private void DefaultInitializer()
        {
            _deviceManager = DeviceManager.GetInstance();
        }

        private void AdvanceMethod()
        {
            ShowNextWindow = true;
        }

        private void BackMethod()
        {
            ShowNextWindow = false;
        }

        /// <summary>
        /// Tab 1 with WebCamPreview or tab 2 with WebCamPreview2 gets a live preview and a
        /// VideoSettingsOpened message; any other case hides the preview and sends
        /// VideoSettingsClosed. Exceptions are logged.
        /// </summary>
        private void InitPreviewInSettings()
        {
            try
            {
                if (IsVideoEnabledTab())
                {
                    MessengerInstance.Send(new NotificationMessageForConference("VideoSettingsOpened"));
                    EnablePreviewInSettings();
                }
                else
                {
                    Logger.Instance.Info(_entityIdentification, $"{nameof(HidePreviewOnSettings)} (tab index: {this._tabSelectedIndex}, webcampreview: {this.WebCamPreview})", false, nameof(InitPreviewInSettings));
                    HidePreviewOnSettings();

                    MessengerInstance.Send(new NotificationMessageForConference("VideoSettingsClosed"));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Settings, "InitVidyoSettings", ex, methodName: nameof(InitPreviewInSettings));
            }
        }

        /// <summary>
        /// Each video-capable tab needs its own panel; tab 1 uses WebCamPreview and tab 2 uses
        /// WebCamPreview2.
        /// </summary>
        private bool IsVideoEnabledTab()
        {
            return (this._tabSelectedIndex == 1 && this.WebCamPreview != null) ||
                   (this._tabSelectedIndex == 2 && this.WebCamPreview2 != null);
        }

        /// <summary>
        /// Hides any existing preview first, then sizes the request to the panel of the current
        /// tab. Callers must have checked IsVideoEnabledTab, because the panel for the tab is read
        /// without a null check.
        /// </summary>
        private void EnablePreviewInSettings()
        {
            HidePreviewOnSettings();

            ViewResolution viewResolution = new ViewResolution
            {
                Width = (uint)(_tabSelectedIndex == 1 ? WebCamPreview.Width : WebCamPreview2.Width),
                Height = (uint)(_tabSelectedIndex == 1 ? WebCamPreview.Height : WebCamPreview2.Height)
            };
            IntPtr handle = _tabSelectedIndex == 1 ? WebCamPreview.Handle : WebCamPreview2.Handle;
            TaltalixCallWrapper.GetInstance().ShowLocalSettingsPreview(handle, viewResolution, AudioVideoSettingsVM.SelectedCamera, true);
        }

        /// <summary>
        /// Shows the progress indicator, resets the camera-in-use flag, and waits one second once
        /// if WebCamPreview is still null, then carries on whether or not it was set. Exceptions
        /// are logged and the indicator is cleared in finally.
        /// </summary>
        private async Task OnTabIndexChanged()
        {
            bool bVidyoInitialisation = false;
            ImageProgressVisibility = true;
            try
            {
                _isCameraInUse = false;
                if (WebCamPreview == null)
                    await Task.Delay(1000);

                OnTabIndexChangedMethod(bVidyoInitialisation);
                // Only has an effect on tab 8; other tabs pass through without a service call.
                await GetLiveStreams();

                _virtualBackgroundVM.UpdateBackgroundMethod(_tabSelectedIndex);
                TrackGoogleAnalyticsOnTabSelection();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Settings, nameof(OnTabIndexChanged), ex, methodName: nameof(OnTabIndexChanged));
            }
            finally
            {
                if (!bVidyoInitialisation)
                {
                    ImageProgressVisibility = false;
                }
            }
        }

        /// <summary>
        /// The integer comes from the wrapper's device error event and is cast to the Agora local
        /// video stream error enum. OK clears the error flag; any other value sets it and shows a
        /// toast unless the settings were opened from the preparation screen.
        /// </summary>
        private void HandleVideoDeviceError(int errorType)
        {
            LOCAL_VIDEO_STREAM_ERROR localVideoStreamError = (LOCAL_VIDEO_STREAM_ERROR)errorType;

            if (localVideoStreamError == LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_OK)
            {
                IsVideoDeviceError = false;
                return;
            }

            IsVideoDeviceError = true;

            if (_virtualBackgroundVM.OpeningView != GAConstants.GA_PrepScreen)
            {
                ToastNotificationViewModel.DisplayToastMessage(Resources.CameraOnErrorMsg, false, true);
            }
        }

        /// <summary>
        /// Only tabs 0 to 3 send an analytics event; other indices are not tracked.
        /// </summary>
        private void TrackGoogleAnalyticsOnTabSelection()
        {
            switch (_tabSelectedIndex)
            {
                case 0:
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Settings, GAConstants.GA_GeneralSettings);
                    break;
                case 1:
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Settings, GAConstants.GA_AudioSettings);
                    break;
                case 2:
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Settings, GAConstants.GA_VideoSettings);
                    break;
                case 3:
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Settings, GAConstants.GA_ProfileSettings);
                    break;
            }
        }

        private async Task GetLiveStreams()
        {
            // Tab index 8 closes the meeting overlay and loads the saved live streams.
            if (_tabSelectedIndex == 8)
            {
                MessengerInstance.Send(new CloseMeetingOverlayView());
                ListLiveStreamingVM.InitLiveStream();
                await ListLiveStreamingVM.GetLiveStreamingAsync();
            }
        }

        /// <summary>
        /// True for tabs 1, 2 and 3, which need the media connector. Tab 3 has no preview panel, so
        /// InitPreviewInSettings hides the preview there.
        /// </summary>
        private bool GetTabSelectedIndex()
        {
            return _tabSelectedIndex == 1 || _tabSelectedIndex == 2 || _tabSelectedIndex == 3;
        }

        /// <summary>
        /// For tabs 1 to 3 the work runs on the UI thread. With no call running and no initialised
        /// connector, it subscribes to onConnectorInitialized and starts initialisation, and the
        /// preview is set up later in SettingsViewModel_onConnectorInitialized. Otherwise settings
        /// and preview are set up at once. Other tabs detach the device error handler, hide the
        /// preview and send VideoSettingsClosed.
        /// </summary>
        private void OnTabIndexChangedMethod(bool bVidyoInitialisation)
        {
            if (GetTabSelectedIndex())
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (!GlobalInstance.CallIsOn && !TaltalixCallWrapper.GetInstance().Initialized)
                    {
                        TaltalixCallWrapper.GetInstance().onConnectorInitialized += SettingsViewModel_onConnectorInitialized;
                        TaltalixCallWrapper.GetInstance().ConnectorInitialize();
                        bVidyoInitialisation = true;
                    }
                    else
                    {
                        AudioVideoSettingsVM.InitVidyoSettings();
                        InitPreviewInSettings();
                    }
                });

                RegisterDeviceErrors();
            }
            else
            {
                UnregisterDeviceErrors();
                HidePreviewOnSettings();

                MessengerInstance.Send(new NotificationMessageForConference("VideoSettingsClosed"));
            }
        }

        /// <summary>
        /// Runs when connector initialisation ends. It finishes the audio/video settings setup,
        /// starts the preview and clears the progress indicator in finally. CloseSettingsMethod
        /// removes this handler.
        /// </summary>
        private void SettingsViewModel_onConnectorInitialized()
        {
            try
            {
                AudioVideoSettingsVM.SettingsViewModel_onConnectorInitialized();
                InitPreviewInSettings();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Settings, nameof(SettingsViewModel_onConnectorInitialized), ex, methodName: nameof(SettingsViewModel_onConnectorInitialized));
            }
            finally
            {
                ImageProgressVisibility = false;
            }
        }

        /// <summary>
        /// Shows the release-camera dialog on the UI thread only when no call is running and it has
        /// not been shown since the flag was last reset. The video combo dock adjustment is turned
        /// off at the same time.
        /// </summary>
        private void CameraInUseMessageReceived(CameraInUse model)
        {
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (GlobalInstance.CallIsOn == false && _isCameraInUse == false)
                    {
                        _isCameraInUse = true;
                        VideoComboDockAdjust = false;
                        DialogService.ShowOkDialog(Resources.StrReleaseCameraInsidecall, Resources.StrReleaseCameraInsidecall1);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(CameraInUseMessageReceived));
                }
            });
        }

        /// <summary>
        /// Acts only with an initialised connector, no running call and a WebCamPreview panel, then
        /// hides both preview panels. Any exception is logged.
        /// </summary>
        private void HidePreviewOnSettings()
        {
            try
            {
                if (TaltalixCallWrapper.GetInstance() != null && TaltalixCallWrapper.GetInstance().Initialized && !GlobalVariables.Instance.CallIsOn && WebCamPreview != null)
                {
                    Logger.Instance.Info(_entityIdentification, $"{nameof(HidePreviewOnSettings)} > _connector.Instance.HideView(WebCamPreview.Handle); >>", methodName: nameof(HidePreviewOnSettings));
                    TaltalixCallWrapper.GetInstance().HideView(WebCamPreview.Handle, false);
                    TaltalixCallWrapper.GetInstance().HideView(WebCamPreview2.Handle, false);
                    Logger.Instance.Info(_entityIdentification, $"{nameof(HidePreviewOnSettings)} > _connector.Instance.HideView(WebCamPreview.Handle); <<", methodName: nameof(HidePreviewOnSettings));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(HidePreviewOnSettings));
            }
        }

        /// <summary>
        /// Camera changes are ignored while the connector is not initialised, while settings are
        /// closing, or while the audio/video view model asks for changes to be ignored.
        /// </summary>
        private bool IsCameraChangeValid()
        {
            if (TaltalixCallWrapper.GetInstance().Initialized == false || _closing || AudioVideoSettingsVM.IgnoreCameraChange)
                return false;
            return true;
        }

        /// <summary>
        /// Handles SelectCamera messages. The new camera is given to the device manager and
        /// attached to the current tab's panel only when its Id differs from the device manager's
        /// selection, so repeat messages for the same camera do nothing. Tabs other than 1 and 2
        /// are ignored.
        /// </summary>
        private void CameraSelectionChangedMethod(SelectCamera selectCamera)
        {
            try
            {
                if (IsCameraChangeValid() == false)
                    return;

                _isCameraInUse = false;
                VideoComboDockAdjust = true;

                if (_tabSelectedIndex == 1)
                {
                    if (AudioVideoSettingsVM.SelectedCamera?.Id != _deviceManager.SelectedCamera?.Id)
                    {
                        _deviceManager.SelectedCamera = AudioVideoSettingsVM.SelectedCamera;
                        TaltalixCallWrapper.GetInstance().AssignViewToLocalCamera(WebCamPreview.Handle, AudioVideoSettingsVM.SelectedCamera, true, true);
                    }
                }
                else if (_tabSelectedIndex == 2)
                {
                    if (AudioVideoSettingsVM.SelectedCamera?.Id != _deviceManager.SelectedCamera?.Id)
                    {
                        _deviceManager.SelectedCamera = AudioVideoSettingsVM.SelectedCamera;
                        TaltalixCallWrapper.GetInstance().AssignViewToLocalCamera(WebCamPreview2.Handle, AudioVideoSettingsVM.SelectedCamera, true, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(CameraSelectionChangedMethod));
            }
        }

        #endregion Default Methods

        /// <summary>
        /// Must run each time the settings view loads. It sets up the device manager, copies values
        /// out of the profile and GlobalInstance, registers four message handlers that
        /// CloseSettingsMethod removes, and resets the audio/video view model at the start and
        /// again at the end.
        /// </summary>
        public void SettingsLoadedMethod()
        {
            DefaultInitializer();
            // The microphone and video defaults come from the profile when one is loaded, so the
            // toggles below show the saved account values instead of the last local choice.
            if (GlobalInstance.UserProfile != null)
            {
                GlobalInstance.IsMuteMicrophoneEnabled = GlobalInstance.UserProfile.microphoneOff;
                GlobalInstance.IsTurnOffVideoEnabled = GlobalInstance.UserProfile.videoOff;
            }
            UserName = GlobalInstance.UserProfile?.FullName;
            Email = GetEmail();
            PhoneNo = UiUtility.GetConvertMobileNo(GlobalInstance.UserProfile?.phoneNo);
            IsEmailVisible = IsValidEmail();
            IsPhoneNoVisible = !string.IsNullOrWhiteSpace(PhoneNo);
            Department = GlobalInstance.UserProfile?.department;
            JobTitle = GetJobTitle();
            SetProfilePic();
            UpdateProfilePicData();
            IsChangePasswordVisible = GetChangePasswordValue();
            IsTenantPresent = !string.IsNullOrEmpty(GlobalInstance.UserProfile?.tenantId);
            DisableExclusiveCatpureFeature = GetExclusiveCatpure();
            IsExclusiveCaptureEnabled = GlobalInstance.IsExclusiveAudioCaptureEnabled;
            IsUserInCall = GlobalInstance.CallIsOn;
            AudioVideoSettingsVM.Reset();
            IsBackgroundSelectionEnabled = GetBackgroundEnabled();
            IsCallOnNoteVisible = GlobalInstance.CallIsOn;
            DisableOptionsWhenCallOn = !GlobalInstance.CallIsOn;
            IsAudioDumpEnabled = GetAudioDumpEnabled();
            // A call's end clears the dump choice (StopCall), so the box is read again on each open.
            IsAudioDumpChecked = GlobalInstance.IsAudioDumpChecked;
            IsFullScreen = GlobalInstance.MaximiseCallScreen;
            IsBadConnectionFeatureEnabled = GlobalInstance.IsBadConnectionFeatureEnabled;
            IsShowConnectedTime = GlobalInstance.IsShowConnectedTime;
            IsTurnOffVideoEnabled = GlobalInstance.IsTurnOffVideoEnabled;
            IsMuteMicrophoneEnabled = GlobalInstance.IsMuteMicrophoneEnabled;
            // The audio tab's box is AudioVideoSettingsVM's, whose value the close writes back.
            IsAudioProcessingDisabled = AudioVideoSettingsVM.IsAudioProcessingDisabled = GlobalInstance.IsAudioProcessingDisabled;
            LoggedInUser = GlobalInstance.UserProfile != null;
            IsLiveStreamingEnabled = GetLiveStreamingEnabled();
            AudioVideoSettingsVM.ShowTurnOffVideoEnabled = GlobalInstance.UserProfile != null;
            // The list is filled before SelectedTune is assigned because that setter falls back to
            // IncomingTunes[0] when the saved tune is empty.
            IncomingTunes = new ObservableCollection<string> { Resources.strDorriVoTone, Resources.strSilent };
            SelectedTune = GlobalInstance.DorriVoTune;

            SetNotificationData();
            WhatsappNumber = GetWhatsappNumber();
            // An empty saved WhatsApp number leaves the field editable and shows the subscribe
            // controls; a saved number locks the field until EditWhatsappNumberCommand.
            EnableWhatsappNumberEdit = string.IsNullOrEmpty(GlobalInstance.UserProfile?.whatsappNotification?.number);
            WhatsappSubscribeVisibility = string.IsNullOrEmpty(GlobalInstance.UserProfile?.whatsappNotification?.number);
            IsWhatsupTabVisible = GlobalInstance.AppConfig?.IsWhatsAppEnabled ?? false;
            ConfirmOTPVisibility = false;
            IsEmailNotificationVisibility = !string.IsNullOrEmpty(GlobalVariables.Instance.UserProfile?.email);
            IsSMSNotificationVisibility = !string.IsNullOrEmpty(GlobalVariables.Instance.UserProfile?.phoneNo);
            UiCulture = BaseGlobalVariables.Instance.UiCulture;

            // These registrations are made on each load and removed in CloseSettingsMethod.
            MessengerInstance.Register<CameraInUse>(this, CameraInUseMessageReceived);
            MessengerInstance.Register<ReRenderSettingsModel>(this, ReRenderSettingsRecieved);
            MessengerInstance.Register<ToastAttributes>(this, DisplayToastOnAttributes);
            MessengerInstance.Register<SelectCamera>(this, CameraSelectionChangedMethod);

            if (_virtualBackgroundVM.OpeningView == GAConstants.GA_InsideCall)
            {
                ServiceUtility.BringAppToForeGround(true);
            }
            if (!_virtualBackgroundVM.VBImagesLoaded)
                ToastNotificationViewModel.DisplayToastMessage(Resources.VBImagesNotLoadedMsg, false, true);
            AudioVideoSettingsVM.Reset();
        }

        /// <summary>
        /// Takes the saved WhatsApp number, else the profile phone number. A value longer than 10
        /// characters loses its first three, so a 13-character value keeps its last 10; a
        /// 10-character value is kept whole. Null becomes an empty string.
        /// </summary>
        private string GetWhatsappNumber()
        {
            string number = GlobalInstance.UserProfile?.whatsappNotification?.number;
            number = string.IsNullOrEmpty(number) ? GlobalInstance.UserProfile?.phoneNo : number;
            number = number?.Length > 10 ? number.Substring(3) : number;
            return number ?? string.Empty;
        }
        /// <summary>
        /// Each channel flag is true only when the profile explicitly says so; missing profile or
        /// notification data gives false.
        /// </summary>
        private void SetNotificationData()
        {
            IsWhatsappNotification = GlobalInstance.UserProfile?.whatsappNotification?.enabled == true;
            IsSMSNotification = GlobalInstance.UserProfile?.notifications?.enabledOnSMS == true;
            IsEmailNotification = GlobalInstance.UserProfile?.notifications?.enabledOnEmail == true;
        }

        private void IsBadConnectionFeatureMethod()
        {
            IsBadConnectionFeatureEnabled = !IsBadConnectionFeatureEnabled;
        }

        private void IsTurnOffVideoEnabledMethod()
        {
            IsTurnOffVideoEnabled = !IsTurnOffVideoEnabled;
        }

        private void DisableAudioProcessing()
        {
            IsAudioProcessingDisabled = !IsAudioProcessingDisabled;
        }

        private void IsActiveSpeakerModeMethod()
        {
            IsActiveSpeakerMode = !IsActiveSpeakerMode;
        }

        private void IsLeaveConfirmationRequiredMethod()
        {
            IsLeaveConfirmationRequired = !IsLeaveConfirmationRequired;
        }

        /// <summary>
        /// Opens the profile edit page in the default handler by formatting the configured template
        /// with the host name. Failures are logged, not shown.
        /// </summary>
        private void EditProfileMethod()
        {
            try
            {
                Process.Start(string.Format(AppConfigSettings.EditProfile, AppConfigSettings.HostName));
            }
            catch (Exception e)
            {
                Logger.Instance.LogError(_entityIdentification, e.ToString(), nameof(EditProfileMethod));
            }
        }

        /// <summary>
        /// Teardown in order: mark closing, stop device notifications, save changed call defaults
        /// to the profile, write the local settings file, turn off connector debug, start the mic
        /// test if it is not registered, detach the connector and messenger handlers, hide
        /// previews, stop the speaker test, detach device errors, restore the background and close
        /// the overlay. Errors are logged; finally clears the indicator and the closing flag.
        /// </summary>
        private async Task CloseSettingsMethod()
        {
            try
            {
                _closing = true;

                Logger.Instance.Info(_entityIdentification, "CloseSettingsMethod", methodName: nameof(CloseSettingsMethod));
                ImageProgressVisibility = true;
                AudioVideoSettingsVM.UninitDeviceNotifications();
                AudioVideoSettingsVM.VidyoConnectorinitialised();
                // Awaited before SaveLocalFile, so the local file is written after the profile has
                // been updated.
                await UpdateProfileForDirectCallSettings();
                await _serviceUtility.SaveLocalFile();
                ResetSelectedDevices();
                Logger.Instance.Info(_entityIdentification, "VidyoConnectorUninitialize", methodName: nameof(CloseSettingsMethod));

                if (!AudioVideoSettingsVM.MicEnergyRegistered)
                {
                    AudioVideoSettingsVM.TestMicMethod();
                }

                TaltalixCallWrapper.GetInstance().onConnectorInitialized -= SettingsViewModel_onConnectorInitialized;

                MessengerInstance.Unregister<CameraInUse>(this);
                MessengerInstance.Unregister<ReRenderSettingsModel>(this);
                MessengerInstance.Unregister<ToastAttributes>(this);
                MessengerInstance.Unregister<SelectCamera>(this);
                HidePreviewOnSettings();
                AudioVideoSettingsVM.StopSpeakerTest();
                UnregisterDeviceErrors();
                _virtualBackgroundVM.SetBackgroundOnLoaded();
                CloseSettingsOverlayMethod();
            }
            catch (Exception e)
            {
                Logger.Instance.LogError(_entityIdentification, e.ToString(), nameof(CloseSettingsMethod));
            }
            finally
            {
                ImageProgressVisibility = false;
                _closing = false;
            }
        }

        /// <summary>
        /// Closes the overlay and sends two messages so both the dashboard and the conference view
        /// learn that settings were left.
        /// </summary>
        private void CloseSettingsOverlayMethod()
        {
            GlobalInstance.CloseOverlayView(true, true);
            MessengerInstance.Send(new BackFromSettings());
            MessengerInstance.Send(new NotificationMessageForConference("BackFromSettings"));
        }

        /// <summary>
        /// Copies the global UI culture on each LanguageUpdate message.
        /// </summary>
        private void OnUpdateLanguageMethod(LanguageUpdate languageUpdate)
        {
                    UiCulture = GlobalInstance.UiCulture;
            if (string.IsNullOrWhiteSpace(_uiCulture))
            {
                UiCulture = GlobalInstance.UiCulture;
            }
        }

        /// <summary>
        /// Only touches the connector when it is initialised and no call is running, so a live call
        /// keeps its state.
        /// </summary>
        private void ResetSelectedDevices()
        {
            if (TaltalixCallWrapper.GetInstance().Initialized && !GlobalInstance.CallIsOn)
            {
                TaltalixCallWrapper.GetInstance().DisableDebug();
            }
        }

        private async Task UpdateProfileForDirectCallSettings()
        {
            // Skips the network call when there is no profile or neither default changed, so
            // closing without edits sends nothing.
            if (!IsInValidStateToUpdate())
                return;

            var profile = new UpdateProfileModel() { microphoneOff = IsMuteMicrophoneEnabled, videoOff = IsTurnOffVideoEnabled };
            // The next open reads these defaults from the profile, so it keeps what was saved.
            if ((await _profileService.UpdateProfile(profile))?.Data == true)
            {
                GlobalInstance.UserProfile.microphoneOff = IsMuteMicrophoneEnabled;
                GlobalInstance.UserProfile.videoOff = IsTurnOffVideoEnabled;
            }
        }

        /// <summary>
        /// True when a profile exists and either the microphone default or the video default
        /// differs from the current toggle.
        /// </summary>
        private bool IsInValidStateToUpdate()
        {
            return GlobalInstance.UserProfile != null && (GlobalInstance.UserProfile.microphoneOff != IsMuteMicrophoneEnabled || GlobalInstance.UserProfile.videoOff != IsTurnOffVideoEnabled == true);
        }

        private void AddStartUpMethod()
        {
            _serviceUtility.UpdateAddStartUp(IsAddAppStartUp);
        }

        /// <summary>
        /// The view passes its two host panels; a value that is not a WinForms Panel becomes null.
        /// The panels' handles are later used as render targets.
        /// </summary>
        public void WebCamPreviewLoadedMethod(object objVideo, object objBackground)
        {
            this.WebCamPreview = objVideo as System.Windows.Forms.Panel;
            this.WebCamPreview2 = objBackground as System.Windows.Forms.Panel;
            VideoComboDockAdjust = true;
        }

        /// <summary>
        /// The command passes toggle true after the box has changed, so the message describes the
        /// current value, and No flips the box back. With toggle false the message and saved value
        /// use the opposite of the box. Yes stores the value in GlobalInstance, saves the local
        /// file and relaunches the app.
        /// </summary>
        private async Task ExclusiveCaptureEnabledMethod(bool toggle = false)
        {
            string message = string.Empty;
            if (toggle == true)
            {
                message = IsExclusiveCaptureEnabled ? Resources.RestartAppForExclusiveAudioCapture :
                    Resources.RestartAppForExclusiveAudioCapturedisabled;
            }
            else
            {
                message = !IsExclusiveCaptureEnabled ? Resources.RestartAppForExclusiveAudioCapture :
                    Resources.RestartAppForExclusiveAudioCapturedisabled;
            }
            var dialogResult = await DialogService.ShowDialogYesNo(message, Resources.RestartAppForExclusiveAudioCaptureTitle, Resources.strNo, Resources.StrYes, false);
            if (dialogResult == DialogResult.Yes)
            {
                GlobalInstance.IsExclusiveAudioCaptureEnabled = toggle ? IsExclusiveCaptureEnabled : !IsExclusiveCaptureEnabled;
                await _serviceUtility.SaveLocalFile();
                ServiceUtility.ReLaunchApp(true);
            }
            if (dialogResult == DialogResult.No && toggle == true)
            {
                IsExclusiveCaptureEnabled = !IsExclusiveCaptureEnabled;
            }
        }

        /// <summary>
        /// Needs the config flag (false when AppConfig is null), a NORVITRO login and a loaded
        /// profile.
        /// </summary>
        private bool GetLiveStreamingEnabled()
        {
            return (GlobalInstance.AppConfig?.isLiveStreamingEnabled ?? false) && GlobalInstance.NORVITROLogin && GlobalInstance.UserProfile != null;
        }

        /// <summary>
        /// True only outside a call and when a loaded profile's media engine is Agora.
        /// </summary>
        private bool GetAudioDumpEnabled()
        {
            return !(GlobalInstance.CallIsOn) ? (GlobalInstance.UserProfile != null ? GlobalInstance.UserProfile?.mediaEnginePreference == Constants.Agora : false) : false;
        }

        private void RegisterDeviceErrors()
        {
            if (!_isVideoErrorSubscribed)
            {
                TaltalixCallWrapper.GetInstance().OnVideoDeviceError += HandleVideoDeviceError;
                _isVideoErrorSubscribed = true;
            }
        }

        private void UnregisterDeviceErrors()
        {
            if (_isVideoErrorSubscribed)
            {
                TaltalixCallWrapper.GetInstance().OnVideoDeviceError -= HandleVideoDeviceError;
                _isVideoErrorSubscribed = false;
            }
        }

        /// <summary>
        /// Reassigning the current index runs the setter again, which repeats OnTabIndexChanged and
        /// rebuilds the tab's preview.
        /// </summary>
        private void ReRenderSettingsRecieved(ReRenderSettingsModel settingsModel)
        {
            TabSelectedIndex = _tabSelectedIndex;
        }

        /// <summary>
        /// Sets the password fields to empty, unselected and masked before the overlay opens, since
        /// the view model comes from the locator. Exceptions are logged.
        /// </summary>
        private void OpenChangePasswordViewMethod()
        {
            try
            {
                ChangePasswordViewModel vm = null;

                IView view = ViewModelLocator.GetView<ChangePasswordViewModel>();
                vm = view.DataContext as ChangePasswordViewModel;
                vm.DialogService = DialogService;
                vm.Password = string.Empty;
                vm.NewPassword = string.Empty;
                vm.ConfirmPassword = string.Empty;
                vm.IsConfirmPasswordSelected = false;
                vm.IsOldPasswordSelected = false;
                vm.IsNewPasswordSelected = false;
                vm.OldPasswordBoxVisibility = "Visible";
                vm.OldTextBoxVisibility = "Hidden";
                vm.ConfirmPasswordBoxVisibility = "Visible";
                vm.ConfirmTextBoxVisibility = "Hidden";
                vm.NewPasswordBoxVisibility = "Visible";
                vm.NewTextBoxVisibility = "Hidden";
                OpenOverlayViews(view);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(OpenChangePasswordViewMethod));
            }
        }

        /// <summary>
        /// Fills the profile form from the current profile. Names are editable only for non-SSO
        /// logins that have an email or an OTT login. IsChanged is cleared so the form starts
        /// unmodified.
        /// </summary>
        private void OpenProfileSettingViewMethod()
        {
            IView view = ViewModelLocator.GetView<ProfileSettingsViewModel>();
            ProfileSettingsViewModel vm = view.DataContext as ProfileSettingsViewModel;
            vm.DialogService = DialogService;
            vm.FirstName = GlobalInstance.UserProfile?.name;
            vm.LastName = GlobalInstance.UserProfile?.lname;
            vm.Department = GlobalInstance.UserProfile?.department;
            vm.JobTitle = GlobalInstance.UserProfile?.jobTitle;
            vm.Location = GlobalInstance.UserProfile?.location;
            vm.IsNameEditable = !GlobalInstance.SSOLogin
                && (!string.IsNullOrWhiteSpace(GlobalInstance.UserProfile?.email) || GlobalInstance.OTTLogin);
            vm.IsChanged = false;
            OpenOverlayViews(view);
        }

        /// <summary>
        /// A cancelled dialog leaves FileName empty and returns. Otherwise the chosen image is
        /// copied over ProfilePic.png in the local application data folder, and the crop view
        /// receives the original file path.
        /// </summary>
        private void EditProfilePicMethod()
        {
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Filter = "Image files (*.jpg, *.jpeg, *.png) | *.jpg; *.jpeg; *.png";
                fileDialog.ShowDialog();

                if (string.IsNullOrEmpty(fileDialog.FileName))
                    return;

                string fileName = fileDialog.FileName;
                string directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string filePath = Path.Combine(directoryPath, "ProfilePic.png");
                File.Copy(fileName, filePath, true);

                OpenCropImageView(fileName);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, e, nameof(EditProfilePicMethod));
            }
        }

        private void OpenCropImageView(string filePath)
        {
            IView view = ViewModelLocator.GetView<CropProfilePicViewModel>();
            CropProfilePicViewModel vm = view.DataContext as CropProfilePicViewModel;
            vm.DialogService = DialogService;
            vm.FilePath = filePath;
            OpenOverlayViews(view);
        }

        /// <summary>
        /// Checks connectivity first, then asks the service to delete the picture. On success it
        /// clears the profile's image data, which makes UpdateProfilePicData show the no-picture
        /// constant, and clears the global flag. Otherwise a general error dialog is shown.
        /// </summary>
        private async Task RemoveProfilePicMethod()
        {
            try
            {
                if (!IsConnectedToInternet(true)) return;

                ServiceResult<bool> result = await _profileService.DeleteProfilePic();
                bool success = await _serviceUtility.ParseResult(result, DialogService);
                if (success == true)
                {
                    GlobalInstance.UserProfile.imageMeta = null;
                    UpdateProfilePicData();
                    GlobalInstance.IsProfilePicSet = false;
                }
                else
                {
                    await DialogService.ShowOkDialog(Resources.GeneralErrorMsg, Resources.GeneralErrorMessage);
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, e, nameof(RemoveProfilePicMethod));
            }
        }
        /// <summary>
        /// Does nothing without a profile. The presence of imageMeta.filePath decides whether a
        /// picture exists, and the shown picture is built from baseurl plus path. Assigning
        /// ProfilePicData also updates IsProfilePicSet.
        /// </summary>
        private void UpdateProfilePicData()
        {
            if (GlobalInstance.UserProfile == null)
                return;

            string picture = Constants.NoProfilePic;
            if (!string.IsNullOrEmpty(GlobalInstance.UserProfile.imageMeta?.filePath))
            {
                picture = GlobalInstance.UserProfile.imageMeta.baseurl + GlobalInstance.UserProfile.imageMeta.path;
            }
            ProfilePicData = new ProfilePicInfo(UserName, picture);
        }
        /// <summary>
        /// Runs on the UI thread and only for a profile with a non-blank id. The picture is rebuilt
        /// only when the message asks for it; name, department, the job title line and notification
        /// flags are refreshed each time.
        /// </summary>
        private void OnProfileUpdateMessageReceived(ProfileUpdate profileUpdate)
        {
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (GlobalInstance.UserProfile != null
                        && !string.IsNullOrWhiteSpace(GlobalInstance.UserProfile._id))
                    {
                        if (profileUpdate.PicRefreshRequired)
                            UpdateProfilePicData();
                        UserName = GlobalInstance.UserProfile?.FullName;
                        Department = GlobalInstance.UserProfile?.department;
                        JobTitle = GlobalInstance.UserProfile?.jobTitle + ((string.IsNullOrWhiteSpace(GlobalInstance.UserProfile?.location)
                                || string.IsNullOrWhiteSpace(GlobalInstance.UserProfile?.jobTitle)) ? string.Empty : ", ") + GlobalInstance.UserProfile?.location;
                        SetNotificationData();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(OnProfileUpdateMessageReceived));
                }
            });
        }

        public ICommand GenerateRandomPinCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // A fresh five-character value of the form the save accepts: upper and lower
                    // case letters and a digit, none of O, o, 0, l or I.
                    SelfRoomPin = ServiceUtility.GenerateRandomNo(5);
                });
            }
        }

        public ICommand AdvancedOptionsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    AdvancedOptionsCommandMethod();
                });
            }
        }

        public ICommand OpenPMIDescriptionPopup
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OpenPMIDescriptionPopupMethod();
                });
            }
        }

        public ICommand EnableWhatsappNotificationCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await EnableWhatsappNotificationMethod();
                });
            }
        }
        public ICommand CheckSMSNotificationCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await CheckSMSNotificationMethod();
                });
            }
        }

        public ICommand WhatsappConfirmOTPCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await WhatsappConfirmOTPMethod();
                });
            }
        }

        public ICommand WhatsappSubscribeCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await WhatsappSubscribeMethod();
                });
            }
        }

        public ICommand CheckEmailNotificationCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await CheckEmailNotificationMethod();
                });
            }
        }


        public ICommand EditWhatsappNumberCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    EditWhatsappNumberMethod();
                });
            }
        }

        public ICommand ResendOTPCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await GetOTPMethod();
                });
            }
        }

        public ICommand ClearWhatsappNumberCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ClearWhatsappNumberMethod();
                });
            }
        }

        public ICommand ClearOTPCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ClearOTPMethod();
                });
            }
        }

        public ICommand SavePreferencesCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await SavePreferencesMethod();
                });
            }
        }

        /// <summary>
        /// Resending the code repeats the subscribe request with the current number.
        /// </summary>
        private async Task GetOTPMethod()
        {
            await WhatsappSubscribeMethod();
        }

        /// <summary>
        /// Sends the checkbox's new state for the "sms" channel; the result of the call is not read
        /// here.
        /// </summary>
        private async Task CheckSMSNotificationMethod()
        {
            await this._notificationsModel.EnableNotifications("sms", IsSMSNotification);
            _serviceUtility.TrackGAEvent(GAConstants.GA_Settings, !IsSMSNotification ? GAConstants.GA_SMSEnable : GAConstants.GA_SMSDisable);
        }

        private async Task CheckEmailNotificationMethod()
        {
            await this._notificationsModel.EnableNotifications("email", IsEmailNotification);
            _serviceUtility.TrackGAEvent(GAConstants.GA_Settings, !IsEmailNotification ? GAConstants.GA_EmailEnable : GAConstants.GA_EmailDisable);
        }

        private void EditWhatsappNumberMethod()
        {
            EnableWhatsappNumberEdit = true;
            WhatsappSubscribeVisibility = true;
        }

        private void ClearWhatsappNumberMethod()
        {
            WhatsappNumber = string.Empty;
        }

        private void ClearOTPMethod()
        {
            WhatsAppOTP = string.Empty;
        }

        /// <summary>
        /// Verifies the typed code for the current number. On success the subscribe and OTP
        /// controls are hidden, the field is locked, the number is written into the profile when
        /// its WhatsApp section exists, and a toast confirms. Any other result shows the
        /// invalid-OTP message inline.
        /// </summary>
        private async Task WhatsappConfirmOTPMethod()
        {
            if (GlobalInstance.UserProfile == null)
                return;
            ServiceResult<SubscribeWhatsapp> res = await (this._notificationsModel?.VerifyWhatsappOTP(WhatsappNumber, WhatsAppOTP));
            if (res?.Data?.success == true)
            {
                ConfirmOTPVisibility = false;
                WhatsappSubscribeVisibility = false;
                EnableWhatsappNumberEdit = false;
                if (GlobalInstance.UserProfile.whatsappNotification != null)
                {
                    GlobalInstance.UserProfile.whatsappNotification.number = WhatsappNumber;
                }
                ToastNotificationViewModel.DisplayToastMessage(Resources.WhatsAppNumberUpdatedMsg, true, false);
            }
            else
            {
                IsToastVisible = true;
                ToastMessage = Resources.StrInvalidOTP;
            }
        }

        /// <summary>
        /// Does nothing without a profile. On success the OTP box appears only when the response
        /// says no verification is needed yet, and the subscribe controls are hidden. Failure shows
        /// the service message inline. A verified response also shows the number-updated toast.
        /// </summary>
        private async Task WhatsappSubscribeMethod()
        {

            if (GlobalInstance.UserProfile == null)
                return;
            ServiceResult<SubscribeWhatsapp> res = await (this._notificationsModel?.SubscribeWhatsapp(WhatsappNumber));

            if (res?.Data?.success == true)
            {
                ConfirmOTPVisibility = !res.Data.verification;
                WhatsappSubscribeVisibility = false;
                IsWhatsAppCloseVisible = false;
                WhatsAppOTP = string.Empty;
                EnableWhatsappNumberEdit = false;
            }
            else
            {
                IsToastVisible = true;
                ToastMessage = res?.Message;
            }
            if(res?.Data?.verification == true)
            {
                ToastNotificationViewModel.DisplayToastMessage(Resources.WhatsAppNumberUpdatedMsg, true, false);
            }
           
        }

        /// <summary>
        /// The checkbox has already changed when this runs. If the service reports an error the box
        /// is flipped back to its old state. NotificationsonWhatsApp is sent in both cases.
        /// </summary>
        private async Task EnableWhatsappNotificationMethod()
        {
            _serviceUtility.TrackGAEvent(GAConstants.GA_Settings, IsWhatsappNotification ? GAConstants.GA_WhatsAppEnable : GAConstants.GA_WhatsAppDisable);
            var response = await _notificationsModel.SubscribeToWhatsappNotifications(IsWhatsappNotification);
            IsWhatsappNotification = response?.HasError == true ? !IsWhatsappNotification : IsWhatsappNotification;
            MessengerInstance.Send(new NotificationsonWhatsApp());
        }

        private void AdvancedOptionsCommandMethod()
        {
            AdvanceOptionsExpander = !AdvanceOptionsExpander;
        }

        /// <summary>
        /// Without a profile nothing loads. The meeting id is formatted first. Offline, only the
        /// profile's stored PIN is shown. Online, room preferences and then advanced options load
        /// one after the other, and the app config is fetched if missing. IsChanged is cleared in
        /// finally because the loads go through setters that set it.
        /// </summary>
        public async Task PreferencesLoadedMethod()
        {
            try
            {
                if (GlobalInstance.UserProfile == null) return;
                // The dorrivoId is preferred, with meetingId as the fallback.
                MeetingID = ServiceUtility.NewGetFormattedMeetingId(GlobalInstance.UserProfile?.dorrivoId ?? GlobalInstance.UserProfile?.meetingId);

                if (!IsConnectedToInternet(true))
                {
                    SelfRoomPin = GlobalInstance.UserProfile?.roomPIN;
                    return;
                }

                PmiLoaderVisibility = true;
                await GetRoomPreferences();
                await GetAdvanceMeetingOptions();
                if (GlobalInstance.AppConfig == null)
                    await _serviceUtility.GetAppConfig(false, true, false);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, "Edit PMI", nameof(PreferencesLoadedMethod), e, methodName: nameof(PreferencesLoadedMethod));
            }
            finally
            {
                PmiLoaderVisibility = false;
                IsChanged = false;
            }
        }

        /// <summary>
        /// Checks connectivity, then runs three PIN checks in order, stopping at the first failure
        /// with a dialog. Both saves then run one after the other, and the success dialog appears
        /// only when both set their flags. The elapsed time is sent to analytics.
        /// </summary>
        private async Task SavePreferencesMethod()
        {
            if (!IsConnectedToInternet(true)) return;
            DateTime hitStartTime = DateTime.Now;

            string returnMessage = CheckSelfRoomPinEmptyValidation();
            if (!ShowSelfRoomPinDialog(returnMessage))
                return;

            string letterOrDigitMessage = CheckSelfRoomPinLetterOrDigitValidation();
            if (!ShowSelfRoomPinDialog(letterOrDigitMessage))
                return;

            string containsMessage = CheckSelfRoomPinContainsValidation();
            if (!ShowSelfRoomPinDialog(containsMessage))
                return;

            try
            {
                _roomPreferencesSaved = false;
                _advancedOptionsSaved = false;
                PmiLoaderVisibility = true;
                await SaveRoomPreferences();
                await SaveAdvancedMeetingOptions();

                if (_roomPreferencesSaved == true && _advancedOptionsSaved == true)
                {
                    await DialogService.ShowOkWithSuccessImgDialog(Resources.strRoomPreferencesUpdateMsg, Resources.PMISettings);
                }
                _serviceUtility.TrackGATiming(GAConstants.GA_EditPMI, GAConstants.GA_EditPMI, (DateTime.Now - hitStartTime));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, "Edit PMI", "Edit PMI", ex, methodName: nameof(SavePreferencesMethod));
            }
            finally
            {

                PmiLoaderVisibility = false;
                IsChanged = false;
            }
        }

        /// <summary>
        /// Rejects a PIN containing any of O, o, 0, l or I. Example: "Ab3xy" passes, "Ab0xy" fails.
        /// </summary>
        private string CheckSelfRoomPinContainsValidation()
        {
            return (SelfRoomPin.Contains("O") || SelfRoomPin.Contains("o") || SelfRoomPin.Contains("0") || SelfRoomPin.Contains("l") || SelfRoomPin.Contains("I"))
                ? Resources.SettingPassword_Dialog : string.Empty;
        }

        private string CheckSelfRoomPinLetterOrDigitValidation()
        {
            return SelfRoomPinLetterOrDigitValidation();
        }

        /// <summary>
        /// First requires an upper-case letter, a lower-case letter and a digit, then that every
        /// character is a letter or digit. Example: "abc12" fails the first test, "Ab1-x" fails the
        /// second, "Ab3xy" passes both.
        /// </summary>
        private string SelfRoomPinLetterOrDigitValidation()
        {
            if (!(SelfRoomPin.Any(char.IsUpper) && SelfRoomPin.Any(char.IsLower) && SelfRoomPin.Any(char.IsDigit)))
            {
                return Resources.PasswordValidation;
            }
            else
            {
                if (!SelfRoomPin.All(Char.IsLetterOrDigit))
                {
                    return Resources.SpcChrCheckMsg;
                }
                else return string.Empty;
            }
        }

        private string CheckSelfRoomPinEmptyValidation()
        {
            return SelfRoomPinLenghtMethod();
        }

        private string SelfRoomPinLenghtMethod()
        {
            // No PIN or whitespace-only input counts as empty. Length is measured on the untrimmed
            // text, so " ab1C" has length 5.
            if (string.IsNullOrEmpty(SelfRoomPin?.Trim()))
            {
                return Resources.StrEnterpassword;
            }
            else if (!string.IsNullOrEmpty(SelfRoomPin) && SelfRoomPin.Length < 5)
            {
                return Resources.strPwd5CharMin;
            }
            return string.Empty;
        }

        /// <summary>
        /// The dialog is started without awaiting; the return value alone tells the caller to stop,
        /// false meaning a message was shown.
        /// </summary>
        private bool ShowSelfRoomPinDialog(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                DialogService.ShowOkDialog(message, Resources.strPMISettings);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks connectivity again, then sends the options for the user's dorrivoId. Mute is
        /// stored inverted as participantAudio, and only the On flags of the video pairs are sent.
        /// An error response shows its message and leaves _advancedOptionsSaved false; a null
        /// response counts as success.
        /// </summary>
        private async Task SaveAdvancedMeetingOptions()
        {
            try
            {
                if (!IsConnectedToInternet(true))
                {
                    return;
                }

                PmiLoaderVisibility = true;

                AdvancedMeetingOptions advancedMeetingOptions = new AdvancedMeetingOptions
                {
                    participantAudio = MuteParticipantAudio != true,
                    participantHardAudioMute = HardMuteParticipantAudio,
                    waitingRoom = IsWaitingRoom,
                    joinBeforeHost = IsJoinbeforeHost,
                    colleagueOnly = IsAllowParticipant,
                    loggedInOnly = IsGuestUsers,
                    hostVideo = HostVideoOn,
                    participantVideo = ParticipantVideoOn
                };
                var response = await _profileService.SaveAdvancedMeetingsOptions(advancedMeetingOptions, GlobalInstance.UserProfile.dorrivoId);
                if (response != null && response.HasError)
                {
                    await DialogService.ShowOkDialog(response.Message, Resources.GeneralErrorMessage);
                    return;
                }
                _advancedOptionsSaved = true;
                CommonUtility.TrackEvent("Advanced Meeting Options");
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_EditPMI, GAConstants.GA_SaveClick, e, methodName: nameof(SaveAdvancedMeetingOptions));
            }
            finally
            {
                PmiLoaderVisibility = false;
                IsChanged = false;
            }
        }

        /// <summary>
        /// A null or error response leaves SelfRoomPin unchanged. A parsed response with an empty
        /// roomPin, or a null parse result, falls back to the profile's stored PIN.
        /// </summary>
        private async Task GetRoomPreferences()
        {
            try
            {
                ServiceResult<RoomPreferencesModel> response = await _profileService.GetRoomPreferences();
                if (response != null && !response.HasError)
                {
                    RoomPreferencesModel roomResponse = await _serviceUtility.ParseResult(response, DialogService);
                    if (roomResponse != null)
                    {
                        SelfRoomPin = !string.IsNullOrEmpty(roomResponse.roomPin) ? roomResponse.roomPin : GlobalInstance.UserProfile?.roomPIN;
                    }
                    else
                    {
                        SelfRoomPin = GlobalInstance.UserProfile?.roomPIN;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, "Edit PMI", nameof(GetRoomPreferences), e, methodName: nameof(GetRoomPreferences));
            }
        }

        /// <summary>
        /// The setters run in order and their exclusion rules apply. If the server returns both
        /// waitingRoom and joinBeforeHost as true, setting IsJoinbeforeHost second clears
        /// IsWaitingRoom. The same holds for colleagueOnly and loggedInOnly, where IsGuestUsers
        /// wins. Each Off flag is the opposite of its On flag.
        /// </summary>
        private async Task GetAdvanceMeetingOptions()
        {
            try
            {
                PmiLoaderVisibility = true;
                ServiceResult<AdvancedMeetingOptions> response = await _profileService.GetAdvancedMeetingOptions();
                if (response != null && !response.HasError)
                {
                    AdvancedMeetingOptions permissions = await _serviceUtility.ParseResult(response, DialogService);
                    if (permissions != null)
                    {
                        MuteParticipantAudio = !permissions.participantAudio;
                        HardMuteParticipantAudio = permissions.participantHardAudioMute;
                        IsWaitingRoom = permissions.waitingRoom;
                        IsJoinbeforeHost = permissions.joinBeforeHost;
                        IsAllowParticipant = permissions.colleagueOnly;
                        IsGuestUsers = permissions.loggedInOnly;
                        HostVideoOn = permissions.hostVideo;
                        HostVideoOff = !HostVideoOn;
                        ParticipantVideoOn = permissions.participantVideo;
                        ParticipantVideoOff = !ParticipantVideoOn;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, "Edit PMI", nameof(GetAdvanceMeetingOptions), e, methodName: nameof(GetAdvanceMeetingOptions));
            }
            finally
            {
                PmiLoaderVisibility = false;
                IsChanged = false;
            }
        }

        /// <summary>
        /// Checks connectivity, then saves the PIN flag and PIN. An error response shows its
        /// message and leaves _roomPreferencesSaved false; otherwise the profile's stored PIN is
        /// updated to match, so later offline loads show the new value.
        /// </summary>
        public async Task SaveRoomPreferences()
        {
            try
            {
                if (!IsConnectedToInternet(true))
                    return;

                PmiLoaderVisibility = true;
                ServiceResult<bool> response = await _profileService.SaveRoomPreferences(IsPinEnabled, SelfRoomPin);
                if (response != null && response.HasError)
                {
                    await DialogService.ShowOkDialog(response.Message, Resources.GeneralErrorMessage);
                    return;
                }
                _roomPreferencesSaved = true;
                GlobalInstance.UserProfile.roomPIN = SelfRoomPin;
                CommonUtility.TrackEvent("Room Preferences");
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, "Edit PMI", GAConstants.GA_SaveClick, e, methodName: nameof(SaveRoomPreferences));
            }
            finally
            {
                PmiLoaderVisibility = false;
                IsChanged = false;
            }
        }

        private void OpenPMIDescriptionPopupMethod()
        {
            IsPMIDescPopupOpen = true;
        }
    }
}
