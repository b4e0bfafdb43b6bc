/*
 * A JSON-mapped rectangle with an optional position and size, plus an overlap test that treats any
 * missing or non-positive part as no overlap.
 */
using System.Text.Json.Serialization;
using CommonAPI.Services;

namespace SYNCROOM;

internal struct ContentFrame
{
    [JsonPropertyName("x")]
    public int? X { get; set; }
    [JsonPropertyName("y")]
    public int? Y { get; set; }
    [JsonPropertyName("width")]
    public int? Width { get; set; }
    [JsonPropertyName("height")]
    public int? Height { get; set; }

    /// <summary>
    /// Needs all four values and a positive width and height; the position may be zero or negative.
    /// </summary>
    internal bool IsValid => X is not null && Y is not null
                             && Width is not null && Height is not null
                             && Width > 0 && Height > 0;

    internal bool Intersects(ContentFrame frame, bool includesEdges = false)
    {
        if (X is not {} thisX || Y is not {} thisY || Width is not {} thisWidth || Height is not {} thisHeight
            || frame.X is not {} frameX || frame.Y is not {} frameY || frame.Width is not {} frameWidth || frame.Height is not {} frameHeight
            || IsValid == false || frame.IsValid == false) return false;
        // Take frames at x 0, width 10 and at x 10, width 10. The strict test 0+10 > 10 fails, so
        // they do not intersect; with includesEdges the shared edge counts.
        if (includesEdges == false)
            return (thisX + thisWidth > frameX) && (thisX < frameX + frameWidth) &&
                   (thisY + thisHeight > frameY) && (thisY < frameY + frameHeight);
        //大小関係に=が入っていることに注意
        return (thisX + thisWidth >= frameX) && (thisX <= frameX + frameWidth) &&
               (thisY + thisHeight >= frameY) && (thisY <= frameY + frameHeight);
    }
}
