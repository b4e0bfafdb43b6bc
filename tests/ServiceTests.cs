/*
 * Drives each service as the engine would, by posting ServiceNotifications straight to
 * Broadcaster, then checks what reaches Received and the state left in the shared AppServices. The
 * Broadcaster collection runs these classes one at a time, and the services outlive each test, so
 * toolbox tests keep to separate entity ids.
 */
namespace SYNCROOM;

[Collection(BroadcasterCollection.Name)]
public class LifecycleTests(AppServices services)
{
    private const string Service = Identifier.Service.Lifecycle;
    private const int AppState = 1, SessionState = 5;

    [Fact]
    public void AppStateThreeAsksForARestartAndNoOtherStateDoes()
    {
        using var received = new Received();
        Received.Post(Service, AppState, 2);
        Assert.Empty(received.Notifications);

        Received.Post(Service, AppState, 3);
        Assert.Equal(NotificationKey.RestartRequired, Assert.Single(received.Notifications).Key);
    }

    [Fact]
    public void SessionStateIsPublished()
    {
        using var received = new Received();
        Received.Post(Service, SessionState, 4);

        var notification = Assert.Single(received.Notifications);
        Assert.Equal(NotificationKey.SessionStateChanged, notification.Key);
        // Value 4 must map to InSession, both in the posted Object and in the service's own
        // SessionState.
        Assert.Equal(SYNCROOM.SessionState.InSession, notification.Object);
        Assert.Equal(SYNCROOM.SessionState.InSession, services.Lifecycle.SessionState);
    }

    [Fact]
    public void AnErrorOrAnotherServiceChangesNothing()
    {
        using var received = new Received();
        // An error code other than None blocks even a restart value, and the same widget id under
        // another service is ignored.
        Received.Post(Service, AppState, 3, code: ServiceError.ErrorCode.Internal);
        Received.Post(Service, SessionState, 1, code: ServiceError.ErrorCode.Internal);
        Received.Post(Identifier.Service.System, AppState, 3);
        Assert.Empty(received.Notifications);
    }
}

[Collection(BroadcasterCollection.Name)]
public class NavigatorTests(AppServices services)
{
    private const string Service = Identifier.Service.Navigation;

    private class Window : INavigator
    {
        internal readonly List<string> Calls = [];
        void INavigator.QuitApplication() => Calls.Add("quit");
        void INavigator.PresentFileImporter(string id) => Calls.Add("import " + id);
    }

    [Fact]
    public void PresentAndCloseToolFireOnlyAsActionsWithTheEntityId()
    {
        using var received = new Received();
        // Without an error code, PresentTool and CloseTool post nothing; only HasNoValue lets them
        // through, with the entity id as Object.
        Received.Post(Service, (int)Navigator.WidgetId.PresentTool, entityId: Identifier.Tool.Chat);
        Received.Post(Service, (int)Navigator.WidgetId.CloseTool, entityId: Identifier.Tool.Chat);
        Assert.Empty(received.Notifications);

        Received.Post(Service, (int)Navigator.WidgetId.PresentTool, entityId: Identifier.Tool.Chat, code: ServiceError.ErrorCode.HasNoValue);
        Received.Post(Service, (int)Navigator.WidgetId.CloseTool, entityId: Identifier.Tool.Metronome, code: ServiceError.ErrorCode.HasNoValue);
        Assert.Equal(
            [(NotificationKey.PresentToolRequested, Identifier.Tool.Chat), (NotificationKey.CloseToolRequested, Identifier.Tool.Metronome)],
            received.Notifications.Select(n => (n.Key, n.Object)));
    }

    [Fact]
    public void QuitAndFileImporterReachTheWindowOnlyAsActions()
    {
        var window = new Window();
        // The delegate is cleared before the asserts, so a failing assert cannot leave the shared
        // Navigator pointing at this window.
        services.Navigator.Delegate = window;
        Received.Post(Service, (int)Navigator.WidgetId.QuitApplication);
        Received.Post(Service, (int)Navigator.WidgetId.QuitApplication, code: ServiceError.ErrorCode.HasNoValue);
        Received.Post(Service, (int)Navigator.WidgetId.PresentFileImporter, entityId: "file", code: ServiceError.ErrorCode.HasNoValue);
        services.Navigator.Delegate = null;
        Assert.Equal(["quit", "import file"], window.Calls);
    }

    [Fact]
    public void ZoomFactorIsKeptWithoutAValueOnlyUnderTheGeneralTransaction()
    {
        using var received = new Received();
        // 150 sets ZoomFactor, and a post with no value under generalAction keeps it and posts
        // nothing; under transaction 2, a post with no value clears it to null.
        Received.Post(Service, (int)Navigator.WidgetId.ZoomFactor, 150);
        Received.Post(Service, (int)Navigator.WidgetId.ZoomFactor, transactionId: Identifier.Transaction.generalAction);
        Assert.Equal(150, services.Navigator.ZoomFactor);
        Received.Post(Service, (int)Navigator.WidgetId.ZoomFactor, transactionId: 2);

        Assert.Null(services.Navigator.ZoomFactor);
        Assert.Equal(
            [(NotificationKey.ZoomFactorChanged, 150), (NotificationKey.ZoomFactorChanged, null)],
            received.Notifications.Select(n => (n.Key, n.Object)));
    }

    [Fact]
    public void SettingsReachTheNavigatorAndTheExtraSettingsEditor()
    {
        // DisabledGpu reaches the ExtraSettingsEditor joined in AppServices, and
        // ShouldAlertExternalLink reaches the Navigator; the later true shows the editor follows
        // each value.
        Received.Post(Service, (int)Navigator.WidgetId.DisabledGpu, false);
        Received.Post(Service, (int)Navigator.WidgetId.ShouldAlertExternalLink, false);
        Assert.False(((IExtraSettingsEditor)services.ExtraSettingsEditor).IsDisabledGpu);
        Assert.False(services.Navigator.ShouldAlertExternalLink);

        Received.Post(Service, (int)Navigator.WidgetId.DisabledGpu, true);
        Assert.True(((IExtraSettingsEditor)services.ExtraSettingsEditor).IsDisabledGpu);
    }
}

[Collection(BroadcasterCollection.Name)]
public class ToolboxTests(AppServices services)
{
    private const string Service = Identifier.Service.Toolbox;
    private IToolInfoProvidable Toolbox => services.Toolbox;

    [Fact]
    public void TheCatalogGivesEachToolItsWindowConfig()
    {
        // The catalog arrives as a JSON string with camelCase keys, and a tool missing from it has
        // a null config.
        Received.Post(Service, (int)SYNCROOM.Toolbox.WidgetId.Catalog,
            """{"catalog":[{"id":"metronome","windowConfig":{"minContentWidth":300,"isFloatable":true}}]}""");

        Assert.Equal(300, Toolbox.GetWindowConfig("metronome")?.MinContentWidth);
        Assert.Null(Toolbox.GetWindowConfig("unknown"));
    }

    [Fact]
    public void PinningAsksForThePinAndKeepsTheStatus()
    {
        using var received = new Received();
        // Object is an (id, isPinned) tuple, and the pin is kept in the WindowStatus that
        // WindowManager passes to the tool's next window.
        Received.Post(Service, (int)SYNCROOM.Toolbox.WidgetId.IsPinned, true, "pinned");

        var notification = Assert.Single(received.Notifications);
        Assert.Equal(NotificationKey.PinToolRequested, notification.Key);
        Assert.Equal(("pinned", true), notification.Object);
        Assert.True(Toolbox.GetWindowStatus("pinned")?.IsPinned);
    }

    [Fact]
    public void OnlyLeavingTheFloatingStateAsksForDocking()
    {
        using var received = new Received();
        // True posts nothing; only false posts DockToolRequested with the tool id.
        Received.Post(Service, (int)SYNCROOM.Toolbox.WidgetId.IsFloating, true, "floating");
        Received.Post(Service, (int)SYNCROOM.Toolbox.WidgetId.IsFloating, false, "floating");

        var notification = Assert.Single(received.Notifications);
        Assert.Equal((NotificationKey.DockToolRequested, "floating"), (notification.Key, notification.Object));
    }

    [Fact]
    public void TheLastContentFrameIsKeptPerTool()
    {
        // A tool with nothing posted has no status at all, not an empty one.
        Received.Post(Service, (int)SYNCROOM.Toolbox.WidgetId.LastContentFrame, """{"x":10,"y":20,"width":300,"height":200}""", "framed");

        var frame = Toolbox.GetWindowStatus("framed")?.LastContentFrame;
        Assert.Equal((10, 20, 300, 200), (frame?.X, frame?.Y, frame?.Width, frame?.Height));
        Assert.Null(Toolbox.GetWindowStatus("unknown"));
    }
}

[Collection(BroadcasterCollection.Name)]
public class StudioManagerTests(AppServices services)
{
    /// <summary>
    /// PostChat(1, 2) sends {"messages":[{"id":1},{"id":2}]}.
    /// </summary>
    private static void PostChat(params int[] ids)
        => Received.Post(Identifier.Service.Studio, (int)StudioManager.WidgetId.ChatMessages,
            $$"""{"messages":[{{string.Join(",", ids.Select(id => $$"""{"id":{{id}}}"""))}}]}""");

    [Fact]
    public void OnlyANewLastMessageAsksTheChatToFlash()
    {
        using var received = new Received();
        // An empty list leaves ChatLastId null, and repeating the last id 2 posts nothing; only
        // the new last id 3 asks for a flash.
        PostChat();
        Assert.Null(services.StudioManager.ChatLastId);
        PostChat(1, 2);
        PostChat(1, 2);
        Assert.Empty(received.Notifications);

        PostChat(1, 2, 3);
        var notification = Assert.Single(received.Notifications);
        Assert.Equal((NotificationKey.FlashWindowRequested, Identifier.Tool.Chat), (notification.Key, notification.Object));

        // An empty list and then [4] post no flash, yet ChatLastId still ends at 4.
        PostChat();
        PostChat(4);
        Assert.Single(received.Notifications);
        Assert.Equal(4, services.StudioManager.ChatLastId);
    }
}
