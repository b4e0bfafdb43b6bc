/*
 * Keeps the "disable GPU" preference and stores it as JSON through SettingsManager. The editor
 * reads the file once when it is constructed and then keeps the flag in memory. Changes reach disk
 * only when Save is called.
 */
using System.Text.Json.Serialization;

namespace SYNCROOM;

#nullable enable

internal struct ExtraSettings
{
    [JsonPropertyName("disabledGpu")]
    public bool? DisabledGpu { get; set; }
}

internal class ExtraSettingsEditor : IExtraSettingsEditor
{
    private readonly SettingsManager settingsManager;

    private const bool DefaultDisabledGpu = true;

    /// <summary>
    /// Reachable only through IExtraSettingsEditor; setting it changes the in-memory flag and does
    /// not write the file.
    /// </summary>
    bool IExtraSettingsEditor.IsDisabledGpu
    {
        get
        {
            return isDisabledGpu;
        }
        set
        {
            isDisabledGpu = value;
        }
    }
    private bool isDisabledGpu = DefaultDisabledGpu;

    internal ExtraSettingsEditor(string url)
    {
        settingsManager = new SettingsManager(url);

        // Load returns null for a missing or unreadable file, and DisabledGpu is null when its key
        // is absent; either case falls back to true.
        isDisabledGpu = settingsManager.Load<ExtraSettings>()?.DisabledGpu ?? DefaultDisabledGpu;
    }

    void IExtraSettingsEditor.Save()
    {
        settingsManager.Save(new ExtraSettings
        {
            DisabledGpu = isDisabledGpu,
        });
    }
}
