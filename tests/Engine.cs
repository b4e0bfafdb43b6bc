using System.Runtime.CompilerServices;
using System.Text.Json;

namespace SYNCROOM;

/// <summary>
/// Tests that post through the static Broadcaster run one at a time, beside one of each service.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class BroadcasterCollection : ICollectionFixture<AppServices>
{
    public const string Name = "Broadcaster";
}

/// <summary>
/// The services as App creates and joins them; each subscribes to Broadcaster for good.
/// </summary>
public class AppServices
{
    internal readonly Lifecycle Lifecycle = new();
    internal readonly Navigator Navigator = new();
    internal readonly Toolbox Toolbox = new();
    internal readonly StudioManager StudioManager = new();
    internal readonly ExtraSettingsEditor ExtraSettingsEditor = new(UriConfig.Settings.ExtraSettingsFileUrl);

    public AppServices()
    {
        Navigator.extraSettingsEditorDelegate = ExtraSettingsEditor;
    }
}

/// <summary>
/// Collects what reaches Broadcaster.Subscription while it lives, and posts as the engine side does.
/// </summary>
internal sealed class Received : IDisposable
{
    internal readonly List<Notification> Notifications = [];

    internal Received()
    {
        Broadcaster.Subscription += OnPosted;
    }

    private void OnPosted(Broadcaster.NotificationEventArgs args) => Notifications.Add(args.Notification);

    public void Dispose() => Broadcaster.Subscription -= OnPosted;

    internal static void Post(string serviceId, int widgetId, object? value = null, string entityId = "",
        ServiceError.ErrorCode code = ServiceError.ErrorCode.None, int transactionId = 0)
    {
        Broadcaster.Post(new ServiceNotification
        {
            ServiceId = serviceId,
            WidgetId = widgetId,
            EntityId = entityId,
            TransactionId = transactionId,
            Value = value is null ? null : JsonSerializer.SerializeToElement(value),
            Error = new ServiceError { Code = code },
        });
    }

    /// <summary>
    /// The settings folder is a new temporary one, before anything reads it.
    /// </summary>
#pragma warning disable CA2255 // set once, before any test reads the settings folder
    [ModuleInitializer]
    internal static void PointSettingsAtTemporaryFolder()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);
    }
}
