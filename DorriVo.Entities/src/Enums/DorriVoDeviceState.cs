/*
 * Device state changes reported for a device, such as being added, started, paused, controlled
 * remotely, configured or failing.
 */
namespace DorriVo.Entities.Enums
{
    public enum DorriVoDeviceState
    {
        /// <summary>
        /// The explicit 0 anchors the sequence, so each later member is one more than the member
        /// above it: Removed is 1 and Error is 18. Inserting a member mid-list would shift every
        /// value after it.
        /// </summary>
        DorriVoDevicestateAdded = 0,
        DorriVoDevicestateRemoved,
        DorriVoDevicestateStarted,
        DorriVoDevicestateStopped,
        DorriVoDevicestateSuspended,
        DorriVoDevicestateUnsuspended,
        DorriVoDevicestateInUse,
        DorriVoDevicestateAvailable,
        DorriVoDevicestatePaused,
        DorriVoDevicestateResumed,
        DorriVoDevicestateControlledByRemoteEntity,
        DorriVoDevicestateNotControlledByRemoteEntity,
        DorriVoDevicestateControllable,
        DorriVoDevicestateNotControllable,
        DorriVoDevicestateDefaultChanged,
        DorriVoDevicestateConfigureSuccess,
        DorriVoDevicestateConfigureError,
        DorriVoDevicestateConfigurationChanged,
        DorriVoDevicestateError
    }
}
