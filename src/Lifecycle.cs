/*
 * Turns Lifecycle-service notifications from the broadcaster into app-level notifications. The
 * constructor subscribes OnPosted, which drops other services and failed notifications. It then
 * handles two widgets: AppState posts RestartRequired only for ShouldRestart, and SessionState is
 * stored and re-posted as SessionStateChanged.
 */
using System.Text.Json;
using Microsoft.UI.Xaml;
using Windows.Storage;

namespace SYNCROOM;

internal class Lifecycle
{
    /// <summary>
    /// Compared with the integer WidgetId of incoming notifications, so member order fixes the
    /// values: AppState=1 through SessionState=5. Inserting a member shifts every later one.
    /// </summary>
    private enum WidgetId
    {
        Undefined = 0,
        AppState,
        LoginState,
        LoginProcessingState,
        ProfileState,
        SessionState,
    };

    internal INavigator? Delegate = null;
    internal IWindowManager? WindowManagerDelegate = null;

    private SessionState sessionState;
    internal SessionState SessionState
    {
        get
        {
            return sessionState;
        }
        // Each assignment posts SessionStateChanged, even when the new value equals the old one.
        private set
        {
            sessionState = value;
            var notification = new Notification
            {
                Key = NotificationKey.SessionStateChanged,
                Object = sessionState,
            };
            Broadcaster.Post(in notification);
        }
    }

    internal Lifecycle()
    {
        // Every Lifecycle instance adds its own handler, so two instances would each react to the
        // same notification.
        Broadcaster.ServiceSubscription += OnPosted;
    }

    private void OnPosted(Broadcaster.ServiceNotificationEventArgs args)
    {
        // SYNCROOM /engineから通知される情報をここで管理する情報に変換して発行する.

        if (args.Notification.ServiceId != Identifier.Service.Lifecycle)
        {
            // Notifications for any other service id are not handled here.
            return;
        }

        switch ((WidgetId)args.Notification.WidgetId)
        {
            case WidgetId.AppState:
                {
                    // A notification carrying an error code is ignored and leaves the state as it
                    // was.
                    if (args.Notification.Error.Code != ServiceError.ErrorCode.None)
                    {
                        break;
                    }

                    try
                    {
                        // GetInt64 throws when the value is not an integer; the empty catch below
                        // swallows that. A missing Value gives null and is skipped.
                        var value = args.Notification.Value?.GetInt64();
                        if (value is not null)
                        {
                            // Only ShouldRestart triggers a restart prompt; all other states are
                            // ignored.
                            if ((AppState)(int)value == AppState.ShouldRestart)
                            {
                                var notification = new Notification
                                {
                                    Key = NotificationKey.RestartRequired,
                                };
                                Broadcaster.Post(in notification);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                break;

            case WidgetId.SessionState:
                {
                    if (args.Notification.Error.Code != ServiceError.ErrorCode.None)
                    {
                        break;
                    }

                    try
                    {
                        var value = args.Notification.Value?.GetInt64();
                        if (value is not null)
                        {
                            // The long is narrowed to int and then cast to the enum without a
                            // range check, so an undefined number is stored and broadcast as it
                            // is.
                            SessionState = (SessionState)(int)value;
                        }
                    }
                    catch
                    {
                    }
                }
                break;
        }
    }
}
