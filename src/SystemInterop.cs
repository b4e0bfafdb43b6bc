/*
 * Wraps Win32 calls used by the app: screen metrics, window DPI, monitor work areas and power
 * suspend/resume registration. NativeMethods gathers further constants, structures and imports for
 * window procedures, icons, focus and taskbar flashing. Suspend and resume events from the power
 * manager reach DeviceNotifyCallbackRoutine, which forwards them to NDAppInterop.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using WinRT.Interop;

namespace SYNCROOM;

internal class SystemInterop
{
    /// <summary>
    /// A static field keeps the callback delegate reachable, so the garbage collector cannot
    /// reclaim it while native code may still call it.
    /// </summary>
    internal static DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS dnsp = new();
    /// <summary>
    /// Flag value for the registration call telling it that the recipient points to a
    /// DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS structure.
    /// </summary>
    internal const int DEVICE_NOTIFY_CALLBACK = 2;
    /// <summary>
    /// Receives the handle produced by the registration call.
    /// </summary>
    internal static IntPtr registrationHandle = IntPtr.Zero;

    /// <summary>
    /// SM_CXSCREEN and SM_CYSCREEN give the width and height of the primary screen in pixels.
    /// </summary>
    internal enum SystemMetric
    {
        SM_CXSCREEN = 0,
        SM_CYSCREEN = 1,
    }

    [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
    internal static extern int GetSystemMetrics(SystemMetric smIndex);

    /// <summary>
    /// Returns the window's DPI, where 96 means 100% scaling; for example 144 corresponds to 150%.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "GetDpiForWindow")]
    internal static extern uint GetDpiForWindow(IntPtr hWnd);

    [DllImport("Powrprof.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    internal static extern uint PowerRegisterSuspendResumeNotification(uint flags, IntPtr recipient, out IntPtr registrationHandle);

    /// <summary>
    /// Must match the native callback signature, because the power manager calls it with the event
    /// type as its second argument.
    /// </summary>
    internal delegate uint DEVICE_NOTIFY_CALLBACK_ROUTINE(IntPtr context, uint type, IntPtr setting);

    /// <summary>
    /// Field order follows the native structure, which holds a callback pointer followed by a
    /// context pointer.
    /// </summary>
    internal struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
    {
        internal DEVICE_NOTIFY_CALLBACK_ROUTINE Callback;
        internal IntPtr Context;
    }

    public static void SetSuspendResumeNotification()
    {
        // The delegate must be assigned before the structure is marshaled, or a null callback
        // pointer would be copied.
        dnsp.Callback = new DEVICE_NOTIFY_CALLBACK_ROUTINE(DeviceNotifyCallbackRoutine);
        // The parameters are copied into unmanaged memory because the registration API takes a
        // pointer to them.
        var pdnsp = Marshal.AllocHGlobal(Marshal.SizeOf(dnsp));
        Marshal.StructureToPtr(dnsp, pdnsp, false);
        // The status code returned by registration is discarded.
        _ = PowerRegisterSuspendResumeNotification(DEVICE_NOTIFY_CALLBACK, pdnsp, out registrationHandle);
        Marshal.FreeHGlobal(pdnsp);
    }

    /// <summary>
    /// The work areas of the attached displays, in virtual-screen coordinates.
    /// </summary>
    internal static List<ContentFrame> GetWorkAreas()
    {
        var workAreas = new List<ContentFrame>();
        // Runs once per monitor. A monitor whose info cannot be read is skipped, and returning
        // true keeps the enumeration going. Example: a work area spanning Left 1920 to Right 3840
        // and Top 0 to Bottom 1040 gives X 1920, Width 1920 and Height 1040.
        NativeMethods.MonitorEnumProc callback = (hMonitor, _, _, _) =>
        {
            // GetMonitorInfo requires Size to be set to the structure's size before the call.
            var info = new NativeMethods.MonitorInfo { Size = Marshal.SizeOf<NativeMethods.MonitorInfo>() };
            if (NativeMethods.GetMonitorInfo(hMonitor, ref info))
            {
                var area = info.WorkArea;
                workAreas.Add(new ContentFrame { X = area.Left, Y = area.Top, Width = area.Right - area.Left, Height = area.Bottom - area.Top });
            }
            return true;
        };
        // With no device context and no clip rectangle, every monitor on the virtual screen is
        // enumerated.
        NativeMethods.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, callback, IntPtr.Zero);
        // The callback stays referenced until the enumeration has returned.
        GC.KeepAlive(callback);
        return workAreas;
    }

    /// <summary>
    /// Only two event types are acted on: 0x4 suspends and 0x12 resumes; every other power event is
    /// ignored. It always returns 0.
    /// </summary>
    private static uint DeviceNotifyCallbackRoutine(IntPtr context, uint type, IntPtr setting)
    {
        switch (type)
        {
            case 0x00000004 /*PBT_APMSUSPEND*/:
                NDAppInterop.Suspend();
                break;

            case 0x00000012 /*PBT_APMRESUMEAUTOMATIC*/:
                NDAppInterop.Resume();
                break;
        }

        return 0;
    }

    // Native methods
    internal class NativeMethods
    {
        /// <summary>
        /// Index passed to SetWindowLongPtr to replace a window's procedure.
        /// </summary>
        internal const int GWLP_WNDPROC = -4;

        // WM_QUERYENDSESSION is from https://msdn.microsoft.com/library/windows/desktop/aa376889(v=vs.85).aspx
        internal const uint WM_QUERYENDSESSION = 0x0011;

        /// <summary>
        /// Message sent to windows when the display resolution changes.
        /// </summary>
        internal const uint WM_DISPLAYCHANGE = 0x007E;

        // MONITOR_DEFAULTTONEAREST is from https://msdn.microsoft.com/library/windows/desktop/dd145064(v=vs.85).aspx
        internal const uint MONITOR_DEFAULTTONEAREST = 0x00000002;
        /// <summary>
        /// Bit in MonitorInfo.Flags that marks the primary monitor.
        /// </summary>
        internal const uint MONITORINFOF_PRIMARY = 0x00000001;

        // SendMessage
        internal const int ApplicationIconResourceId = 32512;

        /// <summary>
        /// With WM_SETICON, the wParam chooses the icon being set: ICON_SMALL (0) or ICON_BIG (1).
        /// </summary>
        internal const uint WM_SETICON = 0x0080;
        internal const int ICON_SMALL = 0;
        internal const int ICON_BIG = 1;

        /// <summary>
        /// Class-long indexes for the large and small class icons, used with SetClassLongPtr.
        /// </summary>
        internal const int GCLP_HICON = -14;
        internal const int GCLP_HICONSM = -34;

        // FlashWindowEx
        // https://www.pinvoke.net/default.aspx/Structures/FLASHWINFO.html
        internal struct FlashWindowInfo
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        /// <summary>
        /// Members can be OR-ed together. TimerNoForeground is 0xC, which combines Timer (4) with
        /// the 8 bit, so All | TimerNoForeground gives 0xF.
        /// </summary>
        [Flags]
        internal enum FlashWindowKey : uint
        {
            /// <summary>
            /// Stop flashing. The system restores the window to its original state.
            /// </summary>
            Stop = 0,

            /// <summary>
            /// Flash the window caption.
            /// </summary>
            Caption = (1 << 0),

            /// <summary>
            /// Flash the taskbar button.
            /// </summary>
            Tray = (1 << 1),

            /// <summary>
            /// Flash both the window caption and taskbar button.
            /// This is equivalent to setting the FLASHW_CAPTION | FLASHW_TRAY flags.
            /// </summary>
            All = (Caption | Tray),

            /// <summary>
            /// Flash continuously, until the FLASHW_STOP flag is set.
            /// </summary>
            Timer = (1 << 2),

            /// <summary>
            /// Flash continuously until the window comes to the foreground.
            /// </summary>
            TimerNoForeground = 0x0000000C,
        }

        // WindowProc
        internal delegate IntPtr WindowProc(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// SetWindowLongPtr is exported only by 64-bit user32, so this import resolves only in a
        /// 64-bit process.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        internal static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, WindowProc dwNewLong);

        /// <summary>
        /// Forwards a message to the previous window procedure returned by SetWindowLongPtr64.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        internal static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Sequential layout matches the native RECT; Right and Bottom lie just outside the area,
        /// so width is Right minus Left.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct RectStruct
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Sequential layout matches the native MONITORINFO; Size is the first field, and
        /// GetMonitorInfo checks it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct MonitorInfo
        {
            public int Size;
            public RectStruct Monitor;
            public RectStruct WorkArea;
            public uint Flags;
        }

        /// <summary>
        /// Returning true continues the monitor enumeration, and returning false stops it.
        /// </summary>
        internal delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdcMonitor, IntPtr lprcMonitor, IntPtr dwData);

        [DllImport("user32.dll", EntryPoint = "EnumDisplayMonitors")]
        internal static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);

        [DllImport("user32.dll")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, ref MonitorInfo lpmi);

        /// <summary>
        /// Used with MONITOR_DEFAULTTONEAREST to get the nearest monitor even when the window lies
        /// off every screen.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "MonitorFromWindow")]
        internal static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

        [DllImport("user32.dll", EntryPoint = "FlashWindowEx")]
        internal static extern int FlashWindowEx(ref FlashWindowInfo pwfi);

        /// <summary>
        /// Returns the window holding mouse capture on the calling thread, or zero when there is
        /// none.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr GetCapture();

        [DllImport("kernel32.dll", EntryPoint = "GetModuleHandle")]
        internal static extern IntPtr GetModuleHandle(string lpModuleName);

        /// <summary>
        /// The icon name is an IntPtr, so an integer resource id such as ApplicationIconResourceId
        /// can be passed directly.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "LoadIcon")]
        internal static extern IntPtr LoadIcon(IntPtr hInstance, IntPtr lpIconName);

        [DllImport("user32.dll")]
        internal static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// SetClassLongPtr, like SetWindowLongPtr, is exported only by 64-bit user32.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetClassLongPtr")]
        internal static extern IntPtr SetClassLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);
    }
}
