/*
 * Declares state carriers: a camera change with fixed started, update and camera-id values, a
 * microphone change with settable flags, and a host make-or-revoke choice for a selected user.
 */
namespace DorriVo.Entities.Ui.Conference
{
    public class LocalCameraStateChange
    {
        public readonly bool Started;
        public readonly bool UpdatedRequired;
        public readonly string CameraId;

        /// <summary>
        /// The fields are readonly, so the values set here cannot change later; omitted arguments
        /// give update false and an empty CameraId.
        /// </summary>
        public LocalCameraStateChange(bool state, bool update = false, string id = "")
        {
        Started = state;
        UpdatedRequired =  update;
        CameraId = id;
        }
    }

    public class LocalMicrophoneStateChange
    {
        public bool Started { get; set; }
        public bool UpdatedRequired { get; set; }

        public LocalMicrophoneStateChange(bool state, bool update = false)
        {
            Started = state;
            UpdatedRequired = update;
        }
    }


    public class MuteDialogModel
    {
        public bool MakeHost { get; set; }
        public bool RevokeHost { get; set; }
        public string SelectedUserId { get; set; }
    }
}
