using DorriVo.Entities.Enums;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DorriVo.Common
{
    /// <summary>
    /// Window rectangle in screen pixels as user32 returns it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public int X => Left;
        public int Y => Top;
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public Size Size => new Size(Width, Height);
    }

    /// <summary>
    /// user32 and kernel32 calls used for window previews, overlays and capture.
    /// </summary>
    public static class WindowsPreviewHelper
    {
        [DllImport("user32.dll")]
        private static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out Rect rect);

        [DllImport("user32.dll")]
        private static extern bool PrintWindow(IntPtr hWnd, IntPtr hdc, uint flags);

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindow(IntPtr hWnd, uint command);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        [DllImport("user32.dll")]
        private static extern bool UpdateWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte virtualKey, byte scanCode, uint flags, UIntPtr extraInfo);

        [DllImport("kernel32.dll")]
        private static extern bool IsWow64Process(IntPtr process, out bool wow64Process);

        public static bool IsWindowWrapper(IntPtr hWnd) => IsWindow(hWnd);
        public static bool GetWindowRectWrapper(IntPtr hWnd, out Rect rect) => GetWindowRect(hWnd, out rect);
        public static bool PrintWindowWrapper(IntPtr hWnd, IntPtr hdc, uint flags) => PrintWindow(hWnd, hdc, flags);
        public static IntPtr GetWindowWrapper(IntPtr hWnd, GetWindowType command) => GetWindow(hWnd, (uint)command);
        public static bool SetWindowPosWrapper(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags)
            => SetWindowPos(hWnd, hWndInsertAfter, x, y, cx, cy, flags);
        public static bool UpdateWindowWrapper(IntPtr hWnd) => UpdateWindow(hWnd);
        public static IntPtr SetFocusWrapper(IntPtr hWnd) => SetFocus(hWnd);
        public static void Keybd_eventWrapper(byte virtualKey, byte scanCode, uint flags, int extraInfo)
            => keybd_event(virtualKey, scanCode, flags, (UIntPtr)extraInfo);
        public static bool IsWow64ProcessWrapper(IntPtr process, out bool wow64Process) => IsWow64Process(process, out wow64Process);
    }
}
