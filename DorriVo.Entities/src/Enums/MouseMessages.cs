/*
 * Windows mouse message codes with explicit hex values, e.g. WM_LBUTTONDOWN is 0x0201; declaration
 * order is not numeric order.
 */
namespace DorriVo.Entities.Enums
{
    public enum MouseMessages
    {
        WM_LBUTTONDOWN = 0x0201,
        WM_LBUTTONUP = 0x0202,
        WM_MOUSEMOVE = 0x0200,
        WM_MOUSEWHEEL = 0x020A,
        WM_RBUTTONDOWN = 0x0204,
        WM_RBUTTONUP = 0x0205
    }
}
