using System.Linq;

namespace DorriVo.Entities.Enums
{
    /// <summary>
    /// Values must match the native DWM attribute numbers. Numbering starts at 1 and each following
    /// member counts up in order, so inserting a member shifts every later value. DWMWA_LAST is a
    /// count marker, not an attribute.
    /// </summary>
    public enum DwmWindowAttribute
    {
        DWMWA_NCRENDERING_ENABLED = 1,      // [get] Is non - client rendering enabled / disabled
        DWMWA_NCRENDERING_POLICY,           // [set] D2D / GDI rendering policy
        DWMWA_TRANSITIONS_FORCEDISABLED,    // [set] forcibly disable window transitions
        DWMWA_ALLOW_NCPAINT,                // [set] Allow / Disallow exclusion from Aero Peek
        DWMWA_CAPTION_BUTTON_BOUNDS,        // [get] Caption button bounds
        DWMWA_NONCLIENT_RTL_LAYOUT,         // [set] Non-client Right-to-Left (RTL) layout setting
        DWMWA_FORCE_ICONIC_REPRESENTATION,  // [set] Force an iconic representation to be used when needed (required for Taskbar)
        DWMWA_FLIP3D_POLICY,                // [set] Flip - 3D policy
        DWMWA_EXTENDED_FRAME_BOUNDS,        // [get] Extended frame bounds, which takes into account the Windows Aero glass bounds
        DWMWA_HAS_ICONIC_BITMAP,            // [set] D3DImage type window to offer an iconic bitmap as an alternative to thumbnails (used by Aero Peek)
        DWMWA_DISALLOW_PEEK,                // [set] Prevent the window from being peeked by Aero Peek
        DWMWA_EXCLUDED_FROM_PEEK,           // [set] Exclude the window from being included in Aero Peek
        DWMWA_CLOAK,                        // [set] Used by Explorer to cloak or uncloak top-level windows
        DWMWA_CLOAKED,                      // [get] True if the window is cloaked, false otherwise
        DWMWA_FREEZE_REPRESENTATION,        // [set] Used by PresentationHost to freeze its representation until the next frame presentation
        DWMWA_LAST
    }

}
