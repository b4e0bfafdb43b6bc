/*
 * Describes the JSON command object sent to a service, addressed by service, widget, entity and
 * transaction ids. The operation and type hint travel as raw integers, and the nested enums give
 * names to those integers.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SYNCROOM;

#nullable disable

public class ServiceCommand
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
    /// Raw integer matching the Operation enum: 0 Value, 1 Appendix, 2 Action.
    /// </summary>
    [JsonPropertyName("operation")]
    public int OperationRawValue { get; set; }

    /// <summary>
    /// Typed as object, so System.Text.Json writes whatever runtime value is assigned, for example
    /// a bool, number or string.
    /// </summary>
    [JsonPropertyName("value")]
    public object Value { get; set; }

    /// <summary>
    /// Raw integer matching the TypeHint enum, for example 2 for Integer; it describes how Value
    /// should be read.
    /// </summary>
    [JsonPropertyName("typeHint")]
    public int TypeHintRawValue { get; set; }

    #endregion json object

    internal enum Operation
    {
        Value = 0,
        Appendix = 1,
        Action = 2,
    };

    internal enum TypeHint
    {
        Null = 0,
        Boolean = 1,
        Integer = 2,
        FloatingNumber = 3,
        String = 4,
    };
};
