/*
 * Forwards three engine calls that take no arguments: reflecting the VST mode, suspending and
 * resuming. Each wrapper calls straight through, so the order of Suspend and Resume is up to the
 * callers.
 */
using System.Runtime.InteropServices;

namespace SYNCROOM;

internal static class NDAppInterop
{
    [DllImport(UriConfig.Interop.CoreLibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern void NDAppInterop_reflectVstMode();

    [DllImport(UriConfig.Interop.CoreLibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern void NDAppInterop_suspend();

    [DllImport(UriConfig.Interop.CoreLibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern void NDAppInterop_resume();

    internal static void ReflectVstMode() => NDAppInterop_reflectVstMode();

    internal static void Suspend() => NDAppInterop_suspend();

    internal static void Resume() => NDAppInterop_resume();
}
