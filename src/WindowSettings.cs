/*
 * Holds the persisted window client size and presenter state as JSON fields. PresenterState
 * converts the stored integer State to and from OverlappedPresenterState.
 */
using System.Text.Json.Serialization;
using Microsoft.UI.Xaml;
using Microsoft.UI.Windowing;

namespace SYNCROOM;

#nullable enable

internal struct WindowSettings
{
    [JsonPropertyName("clientWidth")]
    public int? ClientWidth { get; set; }

    [JsonPropertyName("clientHeight")]
    public int? ClientHeight { get; set; }


    /// <summary>
    /// Binds to the capitalized key "State", unlike the other keys, so the JSON must use that exact
    /// spelling.
    /// </summary>
    [JsonPropertyName("State")]
    public int? State { get; set; }
    internal OverlappedPresenterState PresenterState
    {
        get
        {
            if (State is { } i)
            {
                // Only the integers for Maximized and Minimized are kept; any other value,
                // including an unknown one, reads as Restored, as does a null State.
                return i switch
                {
                    (int)OverlappedPresenterState.Maximized => OverlappedPresenterState.Maximized,
                    (int)OverlappedPresenterState.Minimized => OverlappedPresenterState.Minimized,
                    _ => OverlappedPresenterState.Restored,
                };
            }

            return OverlappedPresenterState.Restored;
        }
        set
        {
            State = (int)value;
        }
    }
}
