/*
 * Carries the settings for initializing a video connector: a native handle, a tile limit, log file
 * name and filter, opaque user data and three feature flags.
 */
using System;

namespace DorriVo.Entities.ResponseModels
{
    public class TaltalixVidyoConnectorInitDetails
    {
        public IntPtr Handle { get; set; }
        public uint MaxTiles { get; set; }
        public string LogFileFilter { get; set; }
        public string LogFileName { get; set; }
        public ulong UserData { get; set; }
        public bool ExclusiveCaptureMode { get; set; }
        public bool DisableSOLLERASpecificVPNConfiguration { get; set; }
        public bool IsNoAudioDetectedEnabled { get; set; }
    }
}
