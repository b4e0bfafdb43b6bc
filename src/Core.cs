/*
 * Builds the engine's start parameters from the chosen language, the app and OS versions and the
 * UriConfig folders, and passes them by reference in two calls: the core parameters first, then
 * the NDApp ones, which name a 44 kHz and a 48 kHz file for the playtest sound and for each alert.
 * Ending the engine is a single call, which MainWindow makes on close after the settings are saved
 * and the tool windows are closed.
 */
using System.Runtime.InteropServices;

namespace SYNCROOM;

/// <summary>
/// Starts and ends the engine library.
/// </summary>
internal class Core
{
    [DllImport(UriConfig.Interop.CoreLibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern void CoreInterop_initialize(ref CoreParameter parameter);

    [DllImport(UriConfig.Interop.CoreLibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern void NDAppInterop_initialize(ref NDAppParameter parameter);

    [DllImport(UriConfig.Interop.CoreLibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern void CoreInterop_finalize();

    /// <summary>
    /// The language reaches the engine as its Code() string, and the OS version as the dotted text
    /// of Environment.OSVersion.Version.
    /// </summary>
    internal void InitializeCore(Language language)
    {
        var coreParameter = new CoreParameter
        {
            platform = Identifier.App.Platform,
            language = language.Code(),
            appVersion = App.VersionString,
            osVersion = Environment.OSVersion.Version.ToString(),
            settingsDirectoryPath = UriConfig.Settings.DirectoryUrl,
            recordDirectoryPath = UriConfig.Record.DirectoryUrl,
            i18nTweetTemplate = "%s",
            i18nEllipsis = "…",
        };
        // Both structs are locals passed by ref, so the engine reads them during the call and
        // nothing here holds them afterwards.
        CoreInterop_initialize(ref coreParameter);

        var ndAppParameter = new NDAppParameter
        {
            resPlaytest44KHzPath = UriConfig.Resources.Playtest44KHzUrl,
            resPlaytest48KHzPath = UriConfig.Resources.Playtest48KHzUrl,
            resAlertError44KHzPath = UriConfig.Resources.AlertError44KHzUrl,
            resAlertError48KHzPath = UriConfig.Resources.AlertError48KHzUrl,
            resAlertJoin44KHzPath = UriConfig.Resources.AlertJoin44KHzUrl,
            resAlertJoin48KHzPath = UriConfig.Resources.AlertJoin48KHzUrl,
            resAlertLoss44KHzPath = UriConfig.Resources.AlertLoss44KHzUrl,
            resAlertLoss48KHzPath = UriConfig.Resources.AlertLoss48KHzUrl,
        };
        NDAppInterop_initialize(ref ndAppParameter);
    }

    internal void FinalizeCore()
    {
        CoreInterop_finalize();
    }
}
