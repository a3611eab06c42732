/*
 * Names the three kinds of action toast: network, microphone and device errors.
 */
namespace DorriVo.Entities.Enums
{
    public enum ActionToastType
    {
        NetworkAlert,
        MicAlert,
        DeviceError
    }
}
