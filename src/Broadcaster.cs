namespace SYNCROOM;

/// <summary>
/// An app event posted through Broadcaster; Object carries what the key needs, such as a tool id.
/// </summary>
internal struct Notification
{
    internal NotificationKey Key { get; set; }
    internal object? Object { get; set; }
}

/// <summary>
/// Hands engine notifications to the services and app events to the app. Each event is raised on
/// the posting thread.
/// </summary>
internal static class Broadcaster
{
    internal class NotificationEventArgs(Notification notification) : EventArgs
    {
        internal Notification Notification { get; } = notification;
    }

    internal class ServiceNotificationEventArgs(ServiceNotification notification) : EventArgs
    {
        internal ServiceNotification Notification { get; } = notification;
    }

    internal static event Action<NotificationEventArgs>? Subscription;
    internal static event Action<ServiceNotificationEventArgs>? ServiceSubscription;

    internal static void Post(in Notification notification)
    {
        Subscription?.Invoke(new NotificationEventArgs(notification));
    }

    /// <summary>
    /// The engine side posts here, through BroadcasterInterop.
    /// </summary>
    internal static void Post(ServiceNotification notification)
    {
        ServiceSubscription?.Invoke(new ServiceNotificationEventArgs(notification));
    }
}
