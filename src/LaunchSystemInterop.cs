/*
 * Hands the engine the app version and the current, V1, option and internal-log settings folders
 * in one struct passed by reference; Launch makes that single call.
 */
using System.Runtime.InteropServices;

namespace SYNCROOM;

internal static class LaunchSystemInterop
{
    [DllImport(UriConfig.Interop.CoreLibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern void LaunchSystemInterop_launch(ref LaunchParameter parameter);

    internal static void Launch()
    {
        var parameter = new LaunchParameter
        {
            appVersion = App.VersionString,
            settingsDirectoryPath = UriConfig.Settings.DirectoryUrl,
            v1SettingsDirectoryPath = UriConfig.Settings.V1DirectoryUrl,
            optionDirectoryPath = UriConfig.Settings.OptionDirectoryUrl,
            internalLogDirectoryPath = UriConfig.Settings.InternalLogDirectoryUrl,
        };
        LaunchSystemInterop_launch(ref parameter);
    }
}
