/*
 * Serializable per-user settings record. It holds login tokens with optional expiry times,
 * endpoints and login-mode flags, plus in-call preferences such as device choices, volumes, popup
 * tracking and virtual background selection. Several properties have initializers: a new instance
 * starts with video turn-off, exclusive audio capture and noise suppression on, speaker volume 25
 * and microphone volume 50. A deserializer that builds the object through its constructor and
 * finds one of these keys missing leaves the default in place.
 */
using DorriVo.Entities.Enums;
using System;
using System.Collections.Generic;

namespace DorriVo.Entities.ResponseModels
{
    [Serializable]
    public class DorriVoProfile
    {
        public string Refreshtoken { get; set; }

        public string Accesstoken { get; set; }

        /// <summary>
        /// Nullable, so null marks an unknown expiry rather than a real point in time.
        /// </summary>
        public DateTime? AccesstokenExpiry { get; set; }
        public DateTime? RefreshtokenExpiry { get; set; }
        public UserProfileResponseNodeModel Profile { get; set; }

        public bool IsApex { get; set; }
        public bool IsRememberMe { get; set; }
        public string Email { get; set; }

        public bool NORVITROLogin { get; set; }
        public bool SSOLogin { get; set; }
        public bool OTTLogin { get; set; }
        public string BaseEndPoint { get; set; }
        public string WSEndPoint { get; set; }

        public bool IsActiveSpeakerMode { get; set; }

        //used to set microPhone mute status
        public bool IsMuteMicrophoneEnabled { get; set; }

        public bool IsAddAppStartUp { get; set; }

        /// <summary>
        /// Private, so only code inside this class can read or set these three indexes.
        /// </summary>
        private int VideoDevicesIndex { get; set; }
        private int SpeakerDevicesIndex { get; set; }
        private int MicroPhoneDevicesIndex { get; set; }

        public int CustomImagesCount { get; set; }

        public bool IsFullScreen { get; set; }
        public bool IsTurnOffVideoEnabled { get; set; } = true;

        public bool IsLeaveConfirmationRequired { get; set; }

        public bool IsBadConnectionFeatureEnabled { get; set; }

        public bool IsShowConnectedTime { get; set; }
        public string UiCulture { get; set; }

        public bool IsAudioProcessingDisabled { get; set; }
        public string GuestName { get; set; }

        public string Environment { get; set; }

        public string Vesrion { get; set; }

        public bool IsVideoDebugStatsEnabled { get; set; }

        public bool IsHideNonVideoParticipantsSelected { get; set; }

        public string DorriVoTune { get; set; }

        public int AgoraSpeakerVolume { get; set; } = 25;

        public int AgoraMicroPhoneVolume { get; set; } = 50;

        public int WhatupBannerShowCount { get; set; }

        public bool IsExclusiveAudioCaptureEnabled { get; set; } = true;

        /// <summary>
        /// Nullable but initialized to true, so it becomes null only when explicitly set that way,
        /// for example from a JSON null.
        /// </summary>
        public bool? IsNoiseSuppressionSelected { get; set; }=true;

        public int NoOfMeetingsAfterPopupDisplayed { get; set; }

        /// <summary>
        /// Neither collection is initialized, so both stay null until assigned and callers must
        /// check before adding entries.
        /// </summary>
        public Dictionary<string, int> ListOfDisplayedPopupsFrequency { get; set; }
        public List<string> ListOfPopupsDisplayed { get; set; }

        public string SelectedMicrophoneId { get; set; }

        public string SelectedSpeakerId { get; set; }


        public bool IsCoHostPopupDisplayed { get; set; }

         public BackgroundType SelectedVBType { get; set; }

        public DynamicVBProperties SelectedVBProperties { get; set; }

        public bool TourSkip { get; set; }


    }
}
