/*
 * Saves and loads one JSON file at a fixed path, and any value type can be stored there. Every I/O
 * or serialization failure is swallowed: Save then writes nothing, and Load returns null.
 */
using System.IO;
using System.Text.Json;

namespace SYNCROOM;

using Type = System.Type;

#nullable  enable
internal class SettingsManager
{
    protected string Url { get; init; }

    internal SettingsManager(string url)
    {
        Url = url;
    }

    /// <summary>
    /// The generic parameter named Type hides the System.Type alias inside this method.
    /// </summary>
    internal void Save<Type>(Type settings, JsonSerializerOptions? options = null)
    {
        try
        {
            // The parent folder is created first so that WriteAllText does not fail on a first
            // save into a missing directory.
            var parentDirectory = Directory.GetParent(Url);
            if (parentDirectory is not null)
            {
                parentDirectory.Create();
            }

            var data = JsonSerializer.Serialize(settings, options);
            File.WriteAllText(Url, data);
        }
        catch
        {
        }
    }

    /// <summary>
    /// The struct constraint makes Type? a Nullable, so null can report a missing, unreadable or
    /// unparsable file.
    /// </summary>
    internal Type? Load<Type>() where Type : struct
    {
        try
        {
            var data = File.ReadAllText(Url);
            var settings = JsonSerializer.Deserialize<Type>(data);
            return settings;
        }
        catch
        {
        }

        return null;
    }
}
