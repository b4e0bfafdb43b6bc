/*
 * Describes the JSON shape of chat messages and of a list holding them under "messages". Every
 * field is nullable, so a key missing from the payload reads as null rather than as 0, false or an
 * empty value.
 */
using System.Text.Json.Serialization;

namespace SYNCROOM;

#nullable enable

internal struct ChatMessage
{
    [JsonPropertyName("id")]
    public int? Id { get; set; }

    [JsonPropertyName("isRoomConnection")]
    public bool? IsRoomConnection { get; set; }

    [JsonPropertyName("isMyMessage")]
    public bool? IsMyMessage { get; set; }

    [JsonPropertyName("message")]
    public string? Message { get; set; }

    [JsonPropertyName("timestamp")]
    public long? Timestamp { get; set; }

    [JsonPropertyName("userId")]
    public string? UserId { get; set; }

    [JsonPropertyName("userName")]
    public string? UserName { get; set; }

    /// <summary>
    /// Binds to the JSON key "avator" exactly as written; changing the attribute text would stop
    /// the avatar from being read.
    /// </summary>
    [JsonPropertyName("avator")]
    public string? Avatar { get; set; }
}

internal struct ChatMessageList
{
    [JsonPropertyName("messages")]
    public ChatMessage[]? Messages { get; set; }
}

#nullable disable
