using System.Text.Json;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.Windows.Storage.Pickers;
using Windows.Graphics;

namespace SYNCROOM;

/// <summary>
/// Hosts the main tool's page and keeps its size in window.json. Closing it saves the settings,
/// closes the tool windows and ends the engine.
/// </summary>
internal class MainWindow : BaseWindow, INavigator, IToolWindowControllable, IActivitySignalProvidable
{
    /// <summary>
    /// Set by the object initializer after the constructor, so they are read only once the window
    /// is shown.
    /// </summary>
    internal IApp? AppDelegate { get; init; }
    internal IWindowManager? WindowManagerDelegate { get; init; }

    internal PresenceSender? PresenceSender { get; private set; }

    private readonly SettingsManager windowSettingsManager = new(UriConfig.Settings.WindowSettingsFileUrl);

    /// <summary>
    /// The client size while last restored: a minimized or maximized window's size is not its own.
    /// </summary>
    private SizeInt32 restoredClientSize;

    /// <summary>
    /// Engine notifications arrive off the UI thread; window work is queued here.
    /// </summary>
    private readonly DispatcherQueue uiQueue = DispatcherQueue.GetForCurrentThread();

    internal MainWindow() : base(new Design.MainWindow())
    {
        Title = UriConfig.UI.Name(Identifier.Tool.System);
        SetApplicationIcon();

        var settings = windowSettingsManager.Load<WindowSettings>();
        if (settings is { ClientWidth: {} width, ClientHeight: {} height })
            AppWindow.ResizeClient(new(width, height));
        else ResizeToDefault();
        restoredClientSize = AppWindow.ClientSize;
        AppWindow.Changed += (sender, _) =>
        {
            if (sender.Presenter is OverlappedPresenter { State: OverlappedPresenterState.Restored }) restoredClientSize = sender.ClientSize;
        };
        if (AppWindow.Presenter is OverlappedPresenter presenter)
        {
            if (settings?.PresenterState == OverlappedPresenterState.Maximized) presenter.Maximize();
            else if (settings?.PresenterState == OverlappedPresenterState.Minimized) presenter.Minimize();
        }

        Activated += OnFirstActivated;
        Closed += OnClosed;
    }

    internal void InitializePresenceSender()
    {
        PresenceSender = new PresenceSender(Design.App.PresenceThrottleDuration, this);
    }

    private void OnFirstActivated(object sender, WindowActivatedEventArgs args)
    {
        Activated -= OnFirstActivated;
        if (AppDelegate is {} app) PresentContent(Identifier.Tool.System, app);
    }

    /// <summary>
    /// The engine ends last, after everything that may still talk to it.
    /// </summary>
    private void OnClosed(object sender, WindowEventArgs args)
    {
        var settings = new WindowSettings { ClientWidth = restoredClientSize.Width, ClientHeight = restoredClientSize.Height };
        if (AppWindow.Presenter is OverlappedPresenter presenter) settings.PresenterState = presenter.State;
        windowSettingsManager.Save(settings);
        AppDelegate?.ExtraSettingsEditor.Save();
        WindowManagerDelegate?.CloseAll();
        AppDelegate?.Core.FinalizeCore();
        RtpAsio.RtpAsioMachdep.Deinit();
    }

    void INavigator.QuitApplication() => uiQueue.TryEnqueue(Close);

    /// <summary>
    /// A cancelled picker sends nothing.
    /// </summary>
    void INavigator.PresentFileImporter(string id) => uiQueue.TryEnqueue(async () =>
    {
        try
        {
            var picker = new FileOpenPicker(AppWindow.Id);
            foreach (var format in UriConfig.AudioFile.SupportedFormats) picker.FileTypeFilter.Add("." + format);
            if (await picker.PickSingleFileAsync() is {} file)
            {
                CoreInterop.Request(Identifier.Service.Navigation, (int)Navigator.WidgetId.PresentFileImporter, id, ServiceCommand.Operation.Value, file.Path);
            }
        }
        catch { }
    });

    void IToolWindowControllable.StoreContentFrame(string id, ContentFrame frame)
        => RequestToolbox(Toolbox.WidgetId.LastContentFrame, id, JsonSerializer.Serialize(frame));

    void IToolWindowControllable.StorePresentationState(string id, WindowPresentationState state)
        => RequestToolbox(Toolbox.WidgetId.LastPresentationState, id, (int)state);

    void IToolWindowControllable.SetPresented(string id, bool isPresented)
        => RequestToolbox(Toolbox.WidgetId.IsPresented, id, isPresented);

    void IToolWindowControllable.PinTool(string id, bool isPinned)
        => RequestToolbox(Toolbox.WidgetId.IsPinned, id, isPinned);

    void IToolWindowControllable.DockTool(string id)
        => RequestToolbox(Toolbox.WidgetId.IsFloating, id, false);

    private static void RequestToolbox(Toolbox.WidgetId widgetId, string id, object value)
        => CoreInterop.Request(Identifier.Service.Toolbox, (int)widgetId, id, ServiceCommand.Operation.Value, value);

    void IActivitySignalProvidable.SignalActivity(ActivitySignalType type)
        => CoreInterop.Request(Identifier.Service.Navigation, (int)Navigator.WidgetId.SignalActivity, type.Key(), ServiceCommand.Operation.Action);
}
