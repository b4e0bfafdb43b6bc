/*
 * Tests three settings readers: the GPU flag of an extra-settings file, the window state restored
 * from a stored integer, and the input diagnostics flag in option.json.
 */
using Microsoft.UI.Windowing;

namespace SYNCROOM;

public class SettingsTests
{
    [Fact]
    public void ExtraSettingsDisableTheGpuUntilSavedOtherwise()
    {
        // A new temp directory holds no extra.json, so the editor starts from its defaults.
        var url = Path.Combine(Directory.CreateTempSubdirectory().FullName, "settings", "extra.json");
        IExtraSettingsEditor editor = new ExtraSettingsEditor(url);
        Assert.True(editor.IsDisabledGpu);

        editor.IsDisabledGpu = false;
        editor.Save();
        // A second editor on the same path reads what Save wrote.
        Assert.False(((IExtraSettingsEditor)new ExtraSettingsEditor(url)).IsDisabledGpu);
    }

    [Fact]
    public void OnlyAKnownStoredStateIsRestored()
    {
        Assert.Equal(OverlappedPresenterState.Maximized, new WindowSettings { State = (int)OverlappedPresenterState.Maximized }.PresenterState);
        Assert.Equal(OverlappedPresenterState.Minimized, new WindowSettings { State = (int)OverlappedPresenterState.Minimized }.PresenterState);
        // 7 names no presenter state, so it falls back to Restored.
        Assert.Equal(OverlappedPresenterState.Restored, new WindowSettings { State = 7 }.PresenterState);
        Assert.Equal(OverlappedPresenterState.Restored, new WindowSettings().PresenterState);
    }

    [Fact]
    public void InputDiagnosticsReadTheFirstMatchingEntryOfOptionJson()
    {
        Directory.CreateDirectory(UriConfig.Settings.OptionDirectoryUrl);
        // The first matching entry holds the string True and a later one false, so expecting true
        // shows the first match wins.
        File.WriteAllText(Path.Combine(UriConfig.Settings.OptionDirectoryUrl, "option.json"), """
            {"store":[
              {"key":"other","value":{"data":false}},
              {"key":"enableInputDiagnostics","value":{"data":"True"}},
              {"key":"enableInputDiagnostics","value":{"data":false}}
            ]}
            """);

        Assert.True(InputDiagnosticsSettings.IsEnabled);
    }
}
