// Stands in, off Windows only, for the part of App that the WinUI XAML compiler makes from App.xaml
// (InitializeComponent and the program's Main); XamlCompiler.exe runs only on Windows.
namespace SYNCROOM;

public partial class App
{
    private bool contentLoaded;

    public void InitializeComponent()
    {
        if (contentLoaded) return;
        contentLoaded = true;
        LoadComponent(this, new Uri("ms-appx:///App.xaml"));
    }

    [STAThread]
    private static void Main(string[] args)
    {
        WinRT.ComWrappersSupport.InitializeComWrappers();
        Start(_ =>
        {
            var context = new Microsoft.UI.Dispatching.DispatcherQueueSynchronizationContext(
                Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread());
            SynchronizationContext.SetSynchronizationContext(context);
            new App();
        });
    }
}
