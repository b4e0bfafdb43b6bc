namespace SYNCROOM;

/// <summary>
/// Through the engine stand-in, loaded as the program loads the engine: it answers each request with
/// the notification of the same service, widget and entity.
/// </summary>
[Collection(BroadcasterCollection.Name)]
public class EngineBoundaryTests
{
    public EngineBoundaryTests(AppServices services)
    {
        // Each test's constructor subscribes, so the callbacks are in place before its first
        // request.
        BroadcasterInterop.Subscribe();
    }

    [Fact]
    public void ARestartStateFromTheEngineAsksForARestart()
    {
        using var received = new Received();
        CoreInterop.Request(Identifier.Service.Lifecycle, 1, "", ServiceCommand.Operation.Value, 3);

        Assert.Equal(NotificationKey.RestartRequired, Assert.Single(received.Notifications).Key);
    }

    [Fact]
    public void AnActionWithNoValueComesBackAsHasNoValue()
    {
        using var received = new Received();
        CoreInterop.Request(Identifier.Service.Navigation, (int)Navigator.WidgetId.PresentTool, Identifier.Tool.Metronome, ServiceCommand.Operation.Action);

        var notification = Assert.Single(received.Notifications);
        Assert.Equal((NotificationKey.PresentToolRequested, Identifier.Tool.Metronome), (notification.Key, notification.Object));
    }

    [Fact]
    public void APayloadThatIsNotJsonPostsNothingAndTheRunGoesOn()
    {
        using var received = new Received();
        // Neither malformed payload may post anything, and the well-formed request after them must
        // still be answered exactly once.
        CoreInterop.Request("{not json}", Identifier.Tool.System);
        CoreInterop.Request("not json", Identifier.Tool.System);
        Assert.Empty(received.Notifications);

        CoreInterop.Request(Identifier.Service.Lifecycle, 1, "", ServiceCommand.Operation.Value, 3);
        Assert.Single(received.Notifications);
    }
}
