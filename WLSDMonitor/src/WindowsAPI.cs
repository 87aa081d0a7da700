/*
 * Declares P/Invoke bindings to user32.dll for bringing a window to the foreground, changing its
 * show state asynchronously and testing whether it is visible or minimized, with the show-state
 * command codes as an enum.
 */
using System;
using System.Runtime.InteropServices;

static public class WindowsAPI
{
    //***** ÈñâÊîæ *******************************
    [DllImport("user32.dll")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);
    [DllImport("user32.dll")]
    public static extern bool ShowWindowAsync(IntPtr hWnd, ShowWindowEnum nCmdShow);
    [DllImport("User32.Dll")]
    public static extern Boolean IsWindowVisible(IntPtr hWnd);          // ÈùûË°®Á§∫Áä∂ÊÖã
    [DllImport("user32.dll")]
    public static extern bool IsIconic(IntPtr hWnd);                   // ÊúÄÂ∞èÂåñÁä∂ÊÖã

    //*******************************************
    public enum ShowWindowEnum
    {
        /// <summary>
        /// These values are passed unchanged as the nCmdShow argument of ShowWindowAsync.
        /// </summary>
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
    };
}
