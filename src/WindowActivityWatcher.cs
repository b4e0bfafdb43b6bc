using Microsoft.UI.Dispatching;

namespace SYNCROOM;

/// <summary>
/// On each tick, while the main window is the active one, signals presence through the window's
/// PresenceSender, throttled.
/// </summary>
internal class WindowActivityWatcher
{
    private readonly MainWindow window;
    private readonly DispatcherQueueTimer timer;

    internal WindowActivityWatcher(MainWindow window, TimeSpan interval)
    {
        this.window = window;
        timer = window.DispatcherQueue.CreateTimer();
        timer.Interval = interval;
        timer.Tick += OnTick;
        window.Closed += (_, _) => timer.Stop();
    }

    internal void StartWatching()
    {
        timer.Start();
    }

    private void OnTick(DispatcherQueueTimer sender, object args)
    {
        if (window.isActive()) window.PresenceSender?.Signal(false);
    }
}
