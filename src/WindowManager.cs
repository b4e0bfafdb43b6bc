using Microsoft.UI.Windowing;
using Windows.Graphics;

namespace SYNCROOM;

/// <summary>
/// Presents, closes, pins and flashes the tool windows, one a tool id. Called on the UI thread.
/// </summary>
internal class WindowManager : IWindowManager
{
    internal IApp? AppDelegate;
    internal WeakReference<IToolWindowControllable>? ToolWindowController;
    internal WeakReference<IToolInfoProvidable>? ToolInfoProvider;
    internal readonly Dictionary<string, ToolWindow> Windows = [];

    internal IToolWindowControllable? Controller
        => ToolWindowController is {} reference && reference.TryGetTarget(out var controller) ? controller : null;

    void IWindowManager.PresentTool(string id)
    {
        if (Windows.TryGetValue(id, out var open))
        {
            open.ActivateWindow();
            return;
        }
        if (AppDelegate is not {} app) return;

        IToolInfoProvidable? provider = null;
        ToolInfoProvider?.TryGetTarget(out provider);
        var designer = provider?.GetWindowConfig(id) is {} config ? new Design.ToolWindow(config) : Design.ToolWindow.Default;
        var window = new ToolWindow(id, designer, provider?.GetWindowStatus(id), this);
        Windows[id] = window;
        window.Closed += (_, _) =>
        {
            Windows.Remove(id);
            Controller?.SetPresented(id, false);
        };
        window.PresentContent(app);
        window.Activate();
        Controller?.SetPresented(id, true);
    }

    void IWindowManager.CloseTool(string id)
    {
        if (Windows.TryGetValue(id, out var window)) window.Close();
    }

    void IWindowManager.CloseAll()
    {
        // Each window leaves Windows as it closes.
        foreach (var window in Windows.Values.ToArray()) window.Close();
    }

    void IWindowManager.PinTool(string id, bool isPinned)
    {
        if (Windows.TryGetValue(id, out var window)) window.Pin(isPinned);
    }

    void IWindowManager.StartFlashWindow(string id)
    {
        if (Windows.TryGetValue(id, out var window)) window.StartFlashWindow();
    }

    void IWindowManager.StopFlashWindow(string id)
    {
        if (Windows.TryGetValue(id, out var window)) window.StopFlashWindow();
    }
}

/// <summary>
/// A tool's window, placed at its last content frame when that is on a display; its moves, resizes
/// and presenter states go back to the tool window controller.
/// </summary>
internal class ToolWindow : BaseWindow
{
    private readonly string id;
    private readonly WindowManager manager;
    private OverlappedPresenterState? presenterState;

    internal ToolWindow(string id, Design.ToolWindow designer, WindowStatus? status, WindowManager manager) : base(designer)
    {
        this.id = id;
        this.manager = manager;
        Title = UriConfig.UI.Name(id);
        // The last frame is used only while it lies on a display's work area; touching one is not enough.
        if (status?.LastContentFrame is { IsValid: true, X: {} x, Y: {} y, Width: {} width, Height: {} height } frame
            && SystemInterop.GetWorkAreas().Any(area => frame.Intersects(area)))
        {
            AppWindow.Move(new PointInt32(x, y));
            AppWindow.ResizeClient(new SizeInt32(width, height));
        }
        else ResizeToDefault();
        if (status?.IsPinned == true) Pin(true);
        AppWindow.Changed += OnChanged;
    }

    internal void PresentContent(IApp app) => PresentContent(id, app);

    internal void Pin(bool isPinned)
    {
        if (AppWindow.Presenter is OverlappedPresenter presenter) presenter.IsAlwaysOnTop = isPinned;
    }

    private void OnChanged(AppWindow sender, AppWindowChangedEventArgs args)
    {
        if (sender.Presenter is not OverlappedPresenter presenter) return;
        // A minimized or maximized window's frame is not its own, so only a restored one is kept.
        if ((args.DidPositionChange || args.DidSizeChange) && presenter.State == OverlappedPresenterState.Restored)
        {
            manager.Controller?.StoreContentFrame(id, new ContentFrame
            {
                X = sender.Position.X,
                Y = sender.Position.Y,
                Width = sender.ClientSize.Width,
                Height = sender.ClientSize.Height,
            });
        }
        if (presenter.State != presenterState)
        {
            presenterState = presenter.State;
            manager.Controller?.StorePresentationState(id, presenter.State switch
            {
                OverlappedPresenterState.Maximized => WindowPresentationState.Maxmized,
                OverlappedPresenterState.Minimized => WindowPresentationState.Minimized,
                _ => WindowPresentationState.Normal,
            });
        }
    }
}
