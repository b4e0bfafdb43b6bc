/*
 * Keeps the tool catalog and a per-tool window status built from Toolbox service notifications,
 * and serves both through IToolInfoProvidable. Each successful notification updates one part of a
 * tool's status, keyed by the notification's entity id. Pinning changes and docking changes also
 * post requests on the Broadcaster for other listeners to act on. Lookups that fail return null
 * instead of throwing. WindowConfig.Sanitize brings a catalog entry's size limits into a
 * consistent order.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using CommonAPI.Services;
using Microsoft.UI.Dispatching;

namespace SYNCROOM;

internal class Toolbox : IToolInfoProvidable
{
    /// <summary>
    /// Matched by int value against incoming notifications, so the declared order fixes each id.
    /// </summary>
    internal enum WidgetId
    {
        Undefined = 0x00,
        ReloadCatalog,
        Catalog,
        LastContentFrame,
        LastPresentationState,
        IsPresented,
        IsPinned,
        IsFloating,
    }
    /// <summary>
    /// Replaced whole by each successful Catalog notification; it stays null until the first one
    /// arrives.
    /// </summary>
    private ToolCatalog? catalog;
    internal ToolCatalog? Catalog
    {
        get => catalog;
        private set => catalog = value;
    }
    /// <summary>
    /// Keyed by tool entity id; entries are added on their first update and are never removed here.
    /// </summary>
    private readonly Dictionary<string, WindowStatus> windowStatusMap = new();

    internal Toolbox()
    {
        Broadcaster.ServiceSubscription += OnPosted;
    }
    private void OnPosted(Broadcaster.ServiceNotificationEventArgs args)
    {
        if (args.Notification.ServiceId != Identifier.Service.Toolbox)
        {
            return;
        }
        switch ((WidgetId)args.Notification.WidgetId)
        {
            // Every case requires a success code; failed notifications and other widget ids leave
            // all state unchanged.
            case WidgetId.Catalog when args.Notification.Error.Code == Services.Success:
                try
                {
                    var valueJson = args.Notification.Value?.GetString();
                    if (valueJson != null)
                    {
                        // JSON that fails to parse throws into the catch, so the previous catalog
                        // stays in place.
                        catalog = JsonSerializer.Deserialize<ToolCatalog>(valueJson);
                    }
                }
                catch {}
                break;
            case WidgetId.LastContentFrame when args.Notification.Error.Code == Services.Success:
                try
                {
                    var valueJson = args.Notification.Value?.GetString();
                    if (valueJson != null)
                    {
                        SetLastContentFrame(args.Notification.EntityId, JsonSerializer.Deserialize<ContentFrame>(valueJson));
                    }
                }
                catch {}
                break;
            case WidgetId.LastPresentationState when args.Notification.Error.Code == Services.Success:
                try
                {
                    var number = args.Notification.Value?.GetInt64();
                    if (number != null)
                    {
                        SetLastPresentationState(args.Notification.EntityId, (WindowPresentationState)number);
                    }
                }
                catch {}
                break;
            case WidgetId.IsPinned when args.Notification.Error.Code == Services.Success:
                try
                {
                    var value = args.Notification.Value?.GetBoolean();
                    if (value != null)
                    {
                        SetPinned(args.Notification.EntityId, (bool)value);
                    }
                }
                catch {}
                break;
            case WidgetId.IsFloating when args.Notification.Error.Code == Services.Success:
                try
                {
                    var value = args.Notification.Value?.GetBoolean();
                    if (value != null)
                    {
                        SetFloating(args.Notification.EntityId, (bool)value);
                    }
                }
                catch {}
                break;
        }
    }

    private void SetLastContentFrame(string id, ContentFrame frame)
    {
        try
        {
            // For an id seen for the first time, TryGetValue yields a default status with all
            // fields null. Because WindowStatus is a struct, the changed copy must be written
            // back, or the update is lost.
            windowStatusMap.TryGetValue(id, out var status);
            status.LastContentFrame = frame;
            windowStatusMap[id] = status;
        }
        catch {}
    }

    private void SetLastPresentationState(string id, WindowPresentationState state)
    {
        try
        {
            windowStatusMap.TryGetValue(id, out var status);
            status.LastPresentationState = state;
            windowStatusMap[id] = status;
        }
        catch {}
    }

    private void SetPinned(string id, bool isPinned)
    {
        try
        {
            windowStatusMap.TryGetValue(id, out var status);
            status.IsPinned = isPinned;
            windowStatusMap[id] = status;
            // Posted on every pinned update, including one that repeats the current value, with
            // the tool id and the new flag as a tuple.
            Broadcaster.Post(new Notification
            {
                Key = NotificationKey.PinToolRequested,
                Object = (id, isPinned),
            });
        }
        catch {}
    }

    private void SetFloating(string id, bool isFloating)
    {
        try
        {
            windowStatusMap.TryGetValue(id, out var status);
            status.IsFloating = isFloating;
            windowStatusMap[id] = status;
            // Only a change to docked posts a request; becoming floating only updates the map.
            if (!isFloating)
            {
                Broadcaster.Post(new Notification
                {
                    Key = NotificationKey.DockToolRequested,
                    Object = id,
                });
            }
        }
        catch {}
    }

    ToolCatalog? IToolInfoProvidable.ToolCatalog => Catalog;
    WindowConfig? IToolInfoProvidable.GetWindowConfig(string id)
    {
        try
        {
            // First throws when no entry matches, and the catch turns that into null; a null
            // catalog or property list also gives null. When several entries share the id, the
            // first one wins.
            return Catalog?.Properties?.First(property => property.Id == id).WindowConfig;
        }
        catch
        {
            return null;
        }
    }
    WindowStatus? IToolInfoProvidable.GetWindowStatus(string id)
    {
        try
        {
            // A tool with no recorded status makes the indexer throw, so the caller gets null
            // rather than a default status.
            return windowStatusMap[id];
        }
        catch
        {
            return null;
        }
    }
}

internal struct ToolCatalog
{
    [JsonPropertyName("catalog")]
    public ToolProperty[]? Properties { get; set; }
}
internal struct ToolProperty
{
    [JsonPropertyName("id")]
    public string? Id { get; set; }
    [JsonPropertyName("windowConfig")]
    public WindowConfig? WindowConfig { get; set; }
}
internal struct WindowConfig
{
    [JsonPropertyName("minContentWidth")]
    public int? MinContentWidth { get; set; }
    [JsonPropertyName("minContentHeight")]
    public int? MinContentHeight { get; set; }
    [JsonPropertyName("maxContentWidth")]
    public int? MaxContentWidth { get; set; }
    [JsonPropertyName("maxContentHeight")]
    public int? MaxContentHeight { get; set; }
    [JsonPropertyName("defaultContentWidth")]
    public int? DefaultContentWidth { get; set; }
    [JsonPropertyName("defaultContentHeight")]
    public int? DefaultContentHeight { get; set; }
    [JsonPropertyName("isFloatable")]
    public bool? IsFloatable { get; set; }

    /// <summary>
    /// Orders the limits in three steps. Non-positive bounds become null, meaning no limit. A
    /// minimum above its maximum is lowered to that maximum. The default is then clamped into the
    /// resulting range. Example: min width 500, max 300 and default 200 give a min of 300 and then
    /// a default of 300. A non-positive default is raised only when a minimum exists.
    /// </summary>
    internal void Sanitize()
    {
        if (MinContentWidth is { } && MinContentWidth <= 0)
        {
            MinContentWidth = null;
        }
        if (MaxContentWidth is { } && MaxContentWidth <= 0)
        {
            MaxContentWidth = null;
        }
        if (MinContentHeight is { } && MinContentHeight <= 0)
        {
            MinContentHeight = null;
        }
        if (MaxContentHeight is { } && MaxContentHeight <= 0)
        {
            MaxContentHeight = null;
        }
        // Runs after the non-positive checks, so a dropped bound no longer takes part in the
        // comparison.
        if (MinContentWidth is { } && MaxContentWidth is { } && MinContentWidth > MaxContentWidth)
        {
            MinContentWidth = MaxContentWidth;
        }
        if (MinContentHeight is { } && MaxContentHeight is { } && MinContentHeight > MaxContentHeight)
        {
            MinContentHeight = MaxContentHeight;
        }
        // The minimum never exceeds the maximum by this point, so raising to the minimum and then
        // lowering to the maximum cannot undo each other.
        if (MinContentWidth is { } && DefaultContentWidth is { } && DefaultContentWidth < MinContentWidth)
        {
            DefaultContentWidth = MinContentWidth;
        }
        if (MaxContentWidth is { } && DefaultContentWidth is { } && DefaultContentWidth > MaxContentWidth)
        {
            DefaultContentWidth = MaxContentWidth;
        }
        if (MinContentHeight is { } && DefaultContentHeight is { } && DefaultContentHeight < MinContentHeight)
        {
            DefaultContentHeight = MinContentHeight;
        }
        if (MaxContentHeight is { } && DefaultContentHeight is { } && DefaultContentHeight > MaxContentHeight)
        {
            DefaultContentHeight = MaxContentHeight;
        }
    }
}

internal struct WindowStatus
{
    /// <summary>
    /// Every field is null until a matching notification sets it.
    /// </summary>
    internal ContentFrame? LastContentFrame { get; set; }
    internal WindowPresentationState? LastPresentationState { get; set; }
    internal bool? IsPinned { get; set; }
    internal bool? IsFloating { get; set; }
}
