/*
 * Keeps the window's client area inside a designer's minimum and maximum sizes, scaled from
 * DPI-independent units to physical pixels, and hosts a tool's web page in WebView2. Every
 * AppWindow size change clamps the client area again, while ResizeToDefault sets the designer's
 * default size. PresentContent registers the browser with the app's WebCommunicator before asking
 * it to validate the page, and unregisters it when the window closes. The remaining methods call
 * native window functions to set icons, bring the window forward and flash its caption and taskbar
 * button.
 */
using System.Runtime.InteropServices;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Web.WebView2.Core;
using SYNCROOM.Design;
using SYNCROOM.Designer;
using WinRT.Interop;

namespace SYNCROOM;

public class BaseWindow : Microsoft.UI.Xaml.Window
{
    /// <summary>
    /// Resource id passed to LoadIcon to fetch the icon from the executable's own module.
    /// </summary>
    private const int IDI_APPLICATION = 32512;
    private const uint FLASHW_STOP = 0;
    private const uint FLASHW_CAPTION = 0x00000001;
    private const uint FLASHW_TRAY = 0x00000002;
    /// <summary>
    /// With this flag the flashing continues until the window comes to the foreground.
    /// </summary>
    private const uint FLASHW_TIMERNOFG = 0x0000000C;

    internal WindowDesigner designer;
    protected nint WindowHandle => WindowNative.GetWindowHandle(this);
    protected AppWindow AppWindow => AppWindow.GetFromWindowId(Win32Interop.GetWindowIdFromWindow(WindowHandle));
    /// <summary>
    /// Physical pixels per designer unit. For example, a window at twice the default DPI gives 2.0,
    /// so a designer minimum width of 400 becomes 800 pixels. It is read on each use, so a move to
    /// a monitor with another DPI takes effect on the next resize.
    /// </summary>
    protected double DisplayScale => SystemInterop.GetDpiForWindow(WindowHandle) / (double)Display.DefaultDpi;
    internal BaseWindow(WindowDesigner designer)
    {
        this.designer = designer;
        // Subscribed in the constructor, so the size limits apply for the window's whole life.
        AppWindow.Changed += OnAppWindowChanged;
    }

    private void OnAppWindowChanged(AppWindow sender, AppWindowChangedEventArgs args)
    {
        if (args.DidSizeChange)
        {
            var scale = DisplayScale;
            var minWidth = 0;
            // A null bound stays at its open default: 0 for the minimums, int.MaxValue for the
            // maximums.
            if (designer.MinWidth is {} dMinWidth)
            {
                // If the scaled value does not fit in an int, the checked cast throws and the
                // bound keeps its default, so that limit is dropped rather than wrapped to a wrong
                // size.
                try { minWidth = checked((int)(dMinWidth * scale)); } catch (OverflowException) { }
            }
            var minHeight = 0;
            if (designer.MinHeight is {} dMinHeight)
            {
                try { minHeight = checked((int)(dMinHeight * scale)); } catch (OverflowException) { }
            }
            var maxWidth = int.MaxValue;
            if (designer.MaxWidth is {} dMaxWidth)
            {
                try { maxWidth = checked((int)(dMaxWidth * scale)); } catch (OverflowException) { }
            }
            var maxHeight = int.MaxValue;
            if (designer.MaxHeight is {} dMaxHeight)
            {
                try { maxHeight = checked((int)(dMaxHeight * scale)); } catch (OverflowException) { }
            }
            var clientWidth = AppWindow.ClientSize.Width;
            var clientHeight = AppWindow.ClientSize.Height;
            // Resizes only when a dimension is out of range, so a size already inside the limits
            // causes no further resize call.
            if (clientWidth < minWidth || clientWidth > maxWidth || clientHeight < minHeight || clientHeight > maxHeight)
            {
                // Each dimension is raised to the minimum and then lowered to the maximum, so the
                // maximum wins when the two conflict. With a minimum of 800, a maximum of 1200 and
                // a client width of 600, the width becomes 800.
                AppWindow.ResizeClient(
                    new (Math.Min(maxWidth, Math.Max(clientWidth, minWidth)), Math.Min(maxHeight, Math.Max(clientHeight, minHeight))));
            }
        }
    }

    /// <summary>
    /// Sizes the window to its designer's default, scaled to physical pixels.
    /// </summary>
    protected void ResizeToDefault()
    {
        var scale = DisplayScale;
        // The cast truncates, so 300 units at scale 1.25 give 375 pixels and 301 units give 376.
        AppWindow.ResizeClient(new((int)(designer.DefaultWidth * scale), (int)(designer.DefaultHeight * scale)));
    }

    /// <summary>
    /// Hosts the tool's page in a WebView2 registered with the app's WebCommunicator under the tool
    /// id; the page is shown only when the engine accepts its local file.
    /// </summary>
    private protected async void PresentContent(string toolId, IApp app)
    {
        var webView = new WebView2();
        Content = webView;
        var communicator = app.WebCommunicator;
        // Set by the Closed handler so that the code after the await can tell the window closed
        // while the browser was starting.
        var closed = false;
        CoreWebView2? coreWebView = null;
        Closed += (_, _) =>
        {
            closed = true;
            // Unregisters only when the browser got as far as registration; a window closed
            // earlier leaves nothing in the communicator.
            if (coreWebView is not null) communicator.Unregister(coreWebView);
        };
        try
        {
            await webView.EnsureCoreWebView2Async();
            // The window may have closed while the browser started.
            if (closed) return;
            coreWebView = webView.CoreWebView2;
            // Maps the virtual host name to the local UI folder, so pages under that host load
            // from disk.
            coreWebView.SetVirtualHostNameToFolderMapping(
                UriConfig.UI.VirtualHostName, UriConfig.UI.BaseDirectory.LocalPath, CoreWebView2HostResourceAccessKind.Allow);
            // Must come before ValidateContent, which looks up the tool id by this browser and
            // returns false for an unregistered one.
            communicator.Register(coreWebView, toolId);
            coreWebView.WebMessageReceived += (sender, args) =>
            {
                // A message that is not a string is dropped.
                try { communicator.CallCore(args.TryGetWebMessageAsString(), sender); } catch { }
            };
            // When the base file is missing or rejected, Source is never set and the window stays
            // blank.
            if (UriConfig.UI.BaseUri(toolId) is {} file && communicator.ValidateContent(file, coreWebView))
            {
                webView.Source = UriConfig.UI.VirtualUri(toolId, app.LanguageSystem.Language, app.CountrySystem.Country);
            }
        }
        catch { }
    }

    internal bool isActive()
    {
        return WindowHandle == SystemInterop.NativeMethods.GetForegroundWindow();
    }

    protected void SetApplicationIcon()
    {
        var hIcon = SystemInterop.NativeMethods.LoadIcon(
            SystemInterop.NativeMethods.GetModuleHandle(null), new IntPtr(IDI_APPLICATION));
        // Without an icon resource the window keeps its current icons.
        if (hIcon == IntPtr.Zero) return;

        var handle = WindowHandle;
        // Sets both the big and the small icon on this window and then on its window class.
        SystemInterop.NativeMethods.SendMessage(handle, SystemInterop.NativeMethods.WM_SETICON, SystemInterop.NativeMethods.ICON_BIG, hIcon);
        SystemInterop.NativeMethods.SendMessage(handle, SystemInterop.NativeMethods.WM_SETICON, SystemInterop.NativeMethods.ICON_SMALL, hIcon);
        SystemInterop.NativeMethods.SetClassLongPtr64(handle, SystemInterop.NativeMethods.GCLP_HICON, hIcon);
        SystemInterop.NativeMethods.SetClassLongPtr64(handle, SystemInterop.NativeMethods.GCLP_HICONSM, hIcon);
    }

    internal void ActivateWindow()
    {
        // Bringing a minimized window to the foreground leaves it minimized, so it is restored first.
        if (AppWindow.Presenter is OverlappedPresenter { State: OverlappedPresenterState.Minimized } presenter) presenter.Restore();
        SystemInterop.NativeMethods.SetForegroundWindow(WindowHandle);
    }

    internal void StartFlashWindow()
    {
        SystemInterop.NativeMethods.FlashWindowInfo fwi = new()
        {
            cbSize = Convert.ToUInt32(Marshal.SizeOf<SystemInterop.NativeMethods.FlashWindowInfo>()),
            hwnd = WindowHandle,
            dwFlags = FLASHW_CAPTION | FLASHW_TRAY | FLASHW_TIMERNOFG,
            uCount = 5,  // Number of flashes
            dwTimeout = 0  // 0 for default rate
        };
        // The flags make both the caption and the taskbar button flash.
        SystemInterop.NativeMethods.FlashWindowEx(ref fwi);
    }

    internal void StopFlashWindow()
    {
        SystemInterop.NativeMethods.FlashWindowInfo fwi = new()
        {
            cbSize = Convert.ToUInt32(Marshal.SizeOf<SystemInterop.NativeMethods.FlashWindowInfo>()),
            hwnd = WindowHandle,
            dwFlags = FLASHW_STOP,
            uCount = 0,
            dwTimeout = 0
        };
        // FLASHW_STOP ends any flashing and restores the window's normal look.
        SystemInterop.NativeMethods.FlashWindowEx(ref fwi);
    }
}
