/*
 * Declares user32.dll imports for bringing a window to the foreground, showing it asynchronously
 * and testing whether it is visible or minimized. It also declares the show-command values that
 * ShowWindowAsync accepts.
 */
using System;
using System.Runtime.InteropServices;

public static class WindowsAPI
{
    [DllImport("user32.dll")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    public static extern bool ShowWindowAsync(IntPtr hWnd, ShowWindowEnum nCmdShow);

    [DllImport("user32.dll")]
    public static extern bool IsWindowVisible(IntPtr hWnd);

    /// <summary>
    /// Returns true when the window is minimized.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern bool IsIconic(IntPtr hWnd);

    /// <summary>
    /// Values match the Win32 SW_ show commands passed as nCmdShow.
    /// </summary>
    public enum ShowWindowEnum
    {
        SW_HIDE = 0,
        SW_NORMAL = 1,
        SW_SHOWMINIMIZED = 2,
        SW_MAXIMIZE = 3,
        SW_SHOWNOACTIVATE = 4,
        SW_SHOW = 5,
        SW_MINIMIZE = 6,
        SW_SHOWMINNOACTIVE = 7,
        SW_SHOWNA = 8,
        SW_RESTORE = 9,
        SW_SHOWDEFAULT = 10,
        SW_MAX = 11
    }
}
