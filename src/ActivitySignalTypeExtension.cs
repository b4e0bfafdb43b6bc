/*
 * Maps each activity signal type to the string key used for it; any value without a case,
 * including undefined casts, yields an empty string.
 */
namespace SYNCROOM;

internal static class ActivitySignalTypeExtension
{
    internal static string Key(this ActivitySignalType signalType)
        => signalType switch
        {
            ActivitySignalType.Presence => "presence",
            ActivitySignalType.Recording => "recording",
            ActivitySignalType.Metronome => "metronome",
            ActivitySignalType.AudioPlayer => "audioPlayer",
            _ => string.Empty
        };
}
