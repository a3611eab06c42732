/*
 * Popup kinds: virtual background (0) and recording (1).
 */
namespace DorriVo.Entities.Enums
{
    public enum PopupType
    {
        VirtualBackground,
        Recording
    }
}
