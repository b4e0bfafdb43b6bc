/*
 * Reads a single boolean, the input-diagnostics switch, from option.json in the settings
 * directory. The file's "store" array is searched for the entry keyed enableInputDiagnostics, and
 * its value.data is taken as true, false, a boolean string or a nonzero integer. Any missing piece
 * or read error gives false.
 */
using System.IO;
using System.Text.Json;

namespace SYNCROOM;

/// <summary>
/// option.json の store からキー入力診断の永続設定を一度だけ読み込んで判定する静的クラス。
/// </summary>
internal static class InputDiagnosticsSettings
{
    private const string OptionFileName = "option.json";
    private const string EnableInputDiagnosticsKey = "enableInputDiagnostics";

    /// <summary>
    /// キー入力診断の永続設定が有効かどうか。初回参照時に一度だけ読み込んで確定する。
    /// </summary>
    internal static bool IsEnabled => isEnabled;

    /// <summary>
    /// Static readonly, so edits to option.json after first use are not seen until the process
    /// restarts.
    /// </summary>
    private static readonly bool isEnabled = LoadIsEnabled();

    private static bool LoadIsEnabled()
    {
        try
        {
            var path = Path.Combine(UriConfig.Settings.OptionDirectoryUrl, OptionFileName);
            if (!File.Exists(path))
            {
                return false;
            }

            using var document = JsonDocument.Parse(File.ReadAllText(path));

            // The root must have a "store" array; any other shape means disabled.
            if (!document.RootElement.TryGetProperty("store", out var store) || store.ValueKind != JsonValueKind.Array)
            {
                return false;
            }

            foreach (var entry in store.EnumerateArray())
            {
                // Entries without a matching "key" are skipped. The first matching entry decides
                // the result, and later duplicates are never examined.
                if (!entry.TryGetProperty("key", out var key) || !string.Equals(key.GetString(), EnableInputDiagnosticsKey, System.StringComparison.Ordinal))
                {
                    continue;
                }

                // A matching entry whose "value" is missing or not an object ends the search as
                // disabled instead of moving on to the next entry.
                if (!entry.TryGetProperty("value", out var value) || value.ValueKind != JsonValueKind.Object)
                {
                    return false;
                }

                if (!value.TryGetProperty("data", out var data))
                {
                    return false;
                }

                // Examples: true gives true, "True" parses to true, 1 and -3 give true, 0 gives
                // false. 1.5 fails TryGetInt32 and gives false, and null or an array also give
                // false.
                return data.ValueKind switch
                {
                    JsonValueKind.True => true,
                    JsonValueKind.False => false,
                    JsonValueKind.String => bool.TryParse(data.GetString(), out var b) && b,
                    JsonValueKind.Number => data.TryGetInt32(out var n) && n != 0,
                    _ => false,
                };
            }
        }
        catch
        {
        }

        // Reached when there is no file match or no matching entry, or when a read or parse
        // exception was swallowed above.
        return false;
    }
}
