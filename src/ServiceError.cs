/*
 * Describes the JSON shape of notifications received from services, together with their error
 * object. Handlers compare Error.Code with ErrorCode, and they read Value as a JsonElement
 * according to the widget.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SYNCROOM;

#nullable disable

internal class ServiceError
{
    /// <summary>
    /// Read from JSON as a number because no string converter is attached, so member order fixes
    /// the values: None=0, HasNoValue=9, Internal=14.
    /// </summary>
    internal enum ErrorCode
    {
        None = 0,
        Unimplemented,
        BadParsing,
        UnknownServiceId,
        UnknownWidgetId,
        UnknownEntityId,
        InvalidOperation,
        NoAuthority,
        ValueTypeMismatch,
        HasNoValue,
        HasNoAppendix,
        HasNoAction,
        ActionFailure,
        BadService,
        Internal
    };

    #region json objectに格納する情報

    [JsonPropertyName("code")]
    public ErrorCode Code { get; set; }

    [JsonPropertyName("message")]
    public string Message { get; set; } = "";

    #endregion json object
};

internal class ServiceNotification
{
    #region json objectに格納する情報

    [JsonPropertyName("serviceId")]
    public string ServiceId { get; set; } = "";

    [JsonPropertyName("widgetId")]
    public int WidgetId { get; set; }

    [JsonPropertyName("entityId")]
    public string EntityId { get; set; } = "";

    [JsonPropertyName("transactionId")]
    public int TransactionId { get; set; }

    /// <summary>
    /// Kept as a raw JsonElement so each handler picks the accessor it needs; it is null when the
    /// key is missing.
    /// </summary>
    [JsonPropertyName("value")]
    public JsonElement? Value { get; set; }

    /// <summary>
    /// Defaults to a new ServiceError whose Code is None, so a notification without an "error" key
    /// counts as successful.
    /// </summary>
    [JsonPropertyName("error")]
    public ServiceError Error { get; set; } = new();

    #endregion json object
};
