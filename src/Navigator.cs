using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Windows.System;

namespace SYNCROOM;

internal class Navigator
{

    /// <summary>
    /// Compared with the integer WidgetId of incoming notifications, so member order fixes the
    /// values: PresentLoginPage=1, OpenUri=12, ZoomFactor=21, DisabledGpu=23, SignalActivity=26.
    /// Inserting a member shifts every later value; only some members are handled below.
    /// </summary>
    internal enum WidgetId
    {
        Undefined = 0,
        PresentLoginPage,
        QuitApplication,
        CheckUpdate,
        AutoUpdateCheckState,
        ManualUpdateCheckState,
        PresentTool,
        CloseTool,
        RequireRestart,
        PresentFileImporter,
        WebContentUri,
        ManualContentUri,
        OpenUri,
        PresentLocalContent,
        TutorialPresented,
        ShouldEditProfile,
        ShouldAlertAccountDeletion,
        CurrentVersion,
        NewVersion,
        AlertVstMultiBoot,
        ShouldAlertExternalLink,
        ZoomFactor,
        ChatFontSizeOffset,
        DisabledGpu,
        KeyCombination,
        Checkpoint,
        SignalActivity
    };

    internal INavigator? Delegate = null;
    /// <summary>
    /// When left null, DisabledGpu notifications are dropped.
    /// </summary>
    internal IExtraSettingsEditor? extraSettingsEditorDelegate = null;

    /// <summary>
    /// True until the engine reports otherwise.
    /// </summary>
    private bool shouldAlertExternalLink = true;

    internal bool ShouldAlertExternalLink
    {
        get
        {
            return shouldAlertExternalLink;
        }
        private set
        {
            shouldAlertExternalLink = value;
        }
    }

    /// <summary>
    /// Starts at 100; null means the engine cleared the zoom.
    /// </summary>
    private int? zoomFactor = 100;

    internal int? ZoomFactor
    {
        get
        {
            return zoomFactor;
        }
        // Each assignment, null included, posts ZoomFactorChanged with the new value.
        private set
        {
            zoomFactor = value;
            var notification = new Notification
            {
                Key = NotificationKey.ZoomFactorChanged,
                Object = ZoomFactor,
            };
            Broadcaster.Post(in notification);
        }
    }

    internal Navigator()
    {
        // Every Navigator instance adds its own handler, so duplicates would react twice to one
        // notification.
        Broadcaster.ServiceSubscription += OnPosted;
    }

    /// <summary>
    /// Handles two kinds of notification. Trigger widgets (login, quit, tools, file importer, URIs)
    /// act only when the error code is HasNoValue, meaning a notification that carries no value.
    /// Setting widgets (external-link alert, zoom, GPU) act only when the error code is None and a
    /// value is present.
    /// </summary>
    private void OnPosted(Broadcaster.ServiceNotificationEventArgs args)
    {
        // SYNCROOM /engineから通知される情報をここで管理する情報に変換して発行する.

        if (args.Notification.ServiceId != Identifier.Service.Navigation)
        {
            return;
        }

        switch ((WidgetId)args.Notification.WidgetId)
        {
            // */ base /*
            case WidgetId.PresentLoginPage:
                if (args.Notification.Error.Code == ServiceError.ErrorCode.HasNoValue)
                {
                    // Opens the login page in the default browser through LoginProvider.
                    LoginProvider.PresentForm();
                }
                break;

            case WidgetId.QuitApplication:
                if (args.Notification.Error.Code == ServiceError.ErrorCode.HasNoValue)
                {
                    // Ignored when no navigator delegate is attached.
                    Delegate?.QuitApplication();
                }
                break;

            case WidgetId.PresentTool:
                if (args.Notification.Error.Code == ServiceError.ErrorCode.HasNoValue)
                {
                    // The EntityId names the tool and is passed on as the notification object for
                    // listeners to match.
                    var notification = new Notification
                    {
                        Key = NotificationKey.PresentToolRequested,
                        Object = args.Notification.EntityId,
                    };
                    Broadcaster.Post(in notification);
                }
                break;

            case WidgetId.CloseTool:
                if (args.Notification.Error.Code == ServiceError.ErrorCode.HasNoValue)
                {
                    var notification = new Notification
                    {
                        Key = NotificationKey.CloseToolRequested,
                        Object = args.Notification.EntityId,
                    };
                    Broadcaster.Post(in notification);
                }
                break;

            case WidgetId.PresentFileImporter:
                if (args.Notification.Error.Code == ServiceError.ErrorCode.HasNoValue)
                {
                    // The EntityId is handed to the delegate unchanged.
                    Delegate?.PresentFileImporter(args.Notification.EntityId);
                }
                break;

            case WidgetId.OpenUri:
                if (args.Notification.Error.Code == ServiceError.ErrorCode.HasNoValue)
                {
                    try
                    {
                        // The launch is started and not awaited; the catch covers a malformed
                        // EntityId rejected by the Uri constructor.
                        _ = Launcher.LaunchUriAsync(new Uri(args.Notification.EntityId));
                    }
                    catch
                    {
                    }
                }
                break;

            case WidgetId.PresentLocalContent:
                if (args.Notification.Error.Code == ServiceError.ErrorCode.HasNoValue)
                {
                    try
                    {
                        // UrlEncodedUTF8であることを期待する.
                        var uri = new Uri(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(args.Notification.EntityId)));

                        // Explorer's "/select," argument opens the containing folder with the item
                        // highlighted.
                        var processInfo = new ProcessStartInfo("explorer.exe", $"/select, {uri}") { UseShellExecute = true };
                        Process.Start(processInfo);
                    }
                    catch
                    {
                    }
                }
                break;

            // */ app settings /*
            case WidgetId.ShouldAlertExternalLink:
                if (args.Notification.Error.Code == ServiceError.ErrorCode.None)
                {
                    try
                    {
                        // GetBoolean throws unless the JSON value is true or false; the catch then
                        // keeps the previous setting.
                        var value = args.Notification.Value?.GetBoolean();
                        if (value is not null)
                        {
                            // The setter broadcasts nothing, so consumers must read the property
                            // when they need it.
                            ShouldAlertExternalLink = (bool)value;
                        }
                    }
                    catch
                    {
                    }
                }
                break;

            case WidgetId.ZoomFactor:
                if (args.Notification.Error.Code == ServiceError.ErrorCode.None)
                {
                    try
                    {
                        var value = args.Notification.Value?.GetInt64();
                        if (value is not null)
                        {
                            // Example: a value of 150 sets ZoomFactor to 150 and posts
                            // ZoomFactorChanged carrying 150.
                            ZoomFactor = (int)value;
                        }
                        else
                        {
                            // A missing value clears the zoom unless the transaction is a general
                            // action, in which case the current zoom is kept.
                            if (args.Notification.TransactionId != Identifier.Transaction.generalAction)
                            {
                                ZoomFactor = null;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                break;

            // */ hardware acceleration /*
            case WidgetId.DisabledGpu:
                if (args.Notification.Error.Code == ServiceError.ErrorCode.None)
                {
                    try
                    {
                        var value = args.Notification.Value?.GetBoolean();
                        if (value is not null)
                        {
                            if (extraSettingsEditorDelegate is not null)
                            {
                                // Updates the editor's in-memory flag only; the file changes when
                                // the editor's Save is called.
                                extraSettingsEditorDelegate.IsDisabledGpu = (bool)value;
                            }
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
