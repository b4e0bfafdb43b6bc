/*
 * Gives the native core a way to run callbacks on the thread that called Init, through a delegate
 * registered as a function pointer. Deinit unregisters it.
 */
using System.Runtime.InteropServices;
using Microsoft.UI.Dispatching;

namespace RtpAsio;

internal static class RtpAsioMachdep
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void NativeCallback(nint param);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void MainThreadDispatcher(NativeCallback cb, nint param);

    /// <summary>
    /// Static storage keeps the delegate reachable, so the garbage collector does not free it while
    /// native code holds its pointer.
    /// </summary>
    private static MainThreadDispatcher _dispatcherDelegate; // to keep reference

    [DllImport("SYNCROOM_Core", EntryPoint = "RtpAsioInterop_setMainThreadDispatcher")]
    private static extern void RtpAsioInterop_setMainThreadDispatcher(
        [MarshalAs(UnmanagedType.FunctionPtr)] MainThreadDispatcher dispatcher);

    public static void Init()
    {
        // Init must run on the UI thread; the captured context is preferred, the dispatcher queue
        // is the fallback, and if both are null callbacks are dropped.
        var ctx = SynchronizationContext.Current;
        var dispatcherQueue = DispatcherQueue.GetForCurrentThread();
        
        _dispatcherDelegate = (cb, param) =>
        {
            if (ctx != null)
                ctx.Post(_ => cb(param), null);
            else
                dispatcherQueue?.TryEnqueue(() => cb(param));
        };

        RtpAsioInterop_setMainThreadDispatcher(_dispatcherDelegate);
    }

    public static void Deinit()
    {
        // Native code is cleared before the delegate reference is released.
        RtpAsioInterop_setMainThreadDispatcher(null);
        _dispatcherDelegate = null;
    }
}
