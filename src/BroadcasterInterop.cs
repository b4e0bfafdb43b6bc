using System.Runtime.InteropServices;
using System.Text.Json;
using Microsoft.UI.Xaml;

namespace SYNCROOM;

/// <summary>
/// Gives the engine its two callbacks: service notifications as JSON, and base64 payloads for the
/// web pages. Nothing thrown goes back into native code.
/// </summary>
internal static class BroadcasterInterop
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void Callback([MarshalAs(UnmanagedType.LPUTF8Str)] string text);

    /// <summary>
    /// Held in static fields so the delegates are not collected while the engine holds them.
    /// </summary>
    private static Callback? onService;
    private static Callback? onWeb;

    [DllImport(UriConfig.Interop.CoreLibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern void BroadcasterInterop_subscribe(
        [MarshalAs(UnmanagedType.FunctionPtr)] Callback onService, [MarshalAs(UnmanagedType.FunctionPtr)] Callback onWeb);

    internal static void Subscribe()
    {
        onService = OnService;
        onWeb = OnWeb;
        BroadcasterInterop_subscribe(onService, onWeb);
    }

    private static void OnService(string json)
    {
        try
        {
            if (JsonSerializer.Deserialize<ServiceNotification>(json) is { } notification)
            {
                Broadcaster.Post(notification);
            }
        }
        catch { }
    }

    private static void OnWeb(string payload)
    {
        try
        {
            if (Application.Current is IApp app)
            {
                App.MainDispatcherQueue?.TryEnqueue(() => app.WebCommunicator.CallWeb(payload));
            }
        }
        catch { }
    }
}
