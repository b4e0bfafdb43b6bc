/*
 * Starts the application as a single "main" instance: a later process hands its activation to the
 * running one and then kills itself. The first instance builds the main window, connects the
 * window manager, navigator and activity watcher, and subscribes to broadcast notifications. It
 * then sets up the native core in a fixed order: dispatcher bridge, broadcaster, launch
 * preprocessing, core initialization and login. Notifications and later activations from other
 * processes can arrive on any thread, so both are marshalled onto the window's dispatcher queue
 * before they touch windows. Restart reruns the core part of that startup sequence.
 */
using System.Runtime.CompilerServices;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.Windows.AppLifecycle;
using RtpAsio;

namespace SYNCROOM
{
    public partial class App : Application, IApp
    {
        private Window window;

        private readonly Core core = new Core();
        private readonly LanguageSystem languageSystem = new LanguageSystem();
        private readonly CountrySystem countrySystem = new CountrySystem();
        private readonly WebCommunicator webCommunicator = new WebCommunicator();
        private readonly WindowManager windowManager = new WindowManager();
        private readonly Lifecycle lifecycle = new Lifecycle();
        private readonly Navigator navigator = new Navigator();
        private readonly Toolbox toolbox = new Toolbox();
        private readonly StudioManager studioManager = new StudioManager();
        private WindowActivityWatcher windowActivityWatcher;
        /// <summary>
        /// Field initializers run before the constructor body, so this editor already exists when
        /// SetSpecialEnvironmentVariables reads it through IApp.
        /// </summary>
        private readonly ExtraSettingsEditor extraSettingsEditor = new ExtraSettingsEditor(UriConfig.Settings.ExtraSettingsFileUrl);

        Core IApp.Core { get => core; }
        LanguageSystem IApp.LanguageSystem { get => languageSystem; }
        CountrySystem IApp.CountrySystem { get => countrySystem; }
        WebCommunicator IApp.WebCommunicator { get => webCommunicator; }
        Lifecycle IApp.Lifecycle { get => lifecycle; }
        Navigator IApp.Navigator { get => navigator; }
        Toolbox IApp.Toolbox { get => toolbox; }
        StudioManager IApp.StudioManager { get => studioManager; }
        WindowActivityWatcher IApp.WindowActivityWatcher { get => windowActivityWatcher; }
        IExtraSettingsEditor IApp.ExtraSettingsEditor { get => extraSettingsEditor; }

        internal static string VersionString
        {
            get => System.Reflection.Assembly.GetExecutingAssembly().GetName()?.Version?.ToString(3) ?? "";
        }
        internal static DispatcherQueue MainDispatcherQueue
        {
            // Stays null until OnLaunched assigns the window, so every TryEnqueue made through it
            // before then is silently skipped.
            get => (Current as App)?.window?.DispatcherQueue;
        }

        public App()
        {
            // The WebView2 variables are set first so they are already in the process environment
            // when browsers are created later.
            SetSpecialEnvironmentVariables();
            this.InitializeComponent();
            SystemInterop.SetSuspendResumeNotification();
        }

        protected override async void OnLaunched(Microsoft.UI.Xaml.LaunchActivatedEventArgs args)
        {
            // The first process registers the key and becomes current; any later process finds it
            // already registered and takes the redirect branch.
            var mainInstance = AppInstance.FindOrRegisterForKey("main");

            if (!mainInstance.IsCurrent)
            {
                // Redirect the activation (and args) to the "main" instance, and do not launch a new instance.
                await mainInstance.RedirectActivationToAsync(AppInstance.GetCurrent().GetActivatedEventArgs());
                try
                {
                    // Ends the secondary process at once after handing off; if Kill throws, the
                    // error is swallowed and the return still stops the launch.
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
                catch { }
                return;
            }

            windowManager.AppDelegate = this;
            window = new MainWindow { AppDelegate = this, WindowManagerDelegate = windowManager };

            if (window is IToolWindowControllable toolWindowControllable)
            {
                // Held weakly, so the window manager does not keep the window alive.
                windowManager.ToolWindowController = new WeakReference<IToolWindowControllable>(toolWindowControllable);
            }

            Broadcaster.Subscription += OnPosted;
            if (window is MainWindow mainWindow)
            {
                mainWindow.InitializePresenceSender();
                // Only a MainWindow gets a watcher; otherwise IApp.WindowActivityWatcher stays
                // null.
                windowActivityWatcher = new WindowActivityWatcher(mainWindow, Design.App.WindowActivityWatchInterval);
                windowActivityWatcher.StartWatching();
            }

            #region bug-workaround
            // Xamlタイプ情報取得回りのバグ対応
            // 1. Navigatorは《メインウィンドウ上にある》ことが前提なのに、"構造的な"前提として、Delegateをキャッチしてくれることが期待されている
            // 2. 結果、InitializeComponentの実行箇所で発火条件が満たせずバグることがあるので、ここで手動で対応
            navigator.Delegate = window as INavigator;
            // Wired by hand here rather than left to XAML initialization, as the Japanese note
            // above explains.
            navigator.extraSettingsEditorDelegate = extraSettingsEditor;
            #endregion

            window.Activate();

            // アクティベート通知のイベント登録
            mainInstance.Activated += OnActivated;

            // コア初期化前処理
            RtpAsioMachdep.Init();
            BroadcasterInterop.Subscribe();
            // Runs on the UI thread, which lets RtpAsioMachdep.Init capture that thread's context
            // before the core is initialized and logs in.
            Preprocess();

            // コア初期化
            core.InitializeCore(languageSystem.Language);
            // Assigned only after the core is initialized.
            windowManager.ToolInfoProvider = new WeakReference<IToolInfoProvidable>(toolbox);

            // ログイン
            CoreInterop.Login();

            // コマンドライン引数の消化
            var commandLineArgs = Environment.GetCommandLineArgs();
            // Element 0 is the executable path, so a length of 2 means exactly one extra argument,
            // which is run as a URI command after VST mode is applied; any other count runs
            // nothing.
            if (commandLineArgs?.Length == 2)
            {
                NDAppInterop.ReflectVstMode();
                CoreInterop.RunUriCommand(commandLineArgs[1]);
            }
        }

        private void OnActivated(object sender, AppActivationArguments args)
        {
            // Runs when another process redirects its activation here; window activation and
            // command handling are queued on the UI thread at high priority.
            MainDispatcherQueue?.TryEnqueue(DispatcherQueuePriority.High, () =>
            {
                (window as BaseWindow)?.ActivateWindow();

                // アプリ起動時にコマンド(と認められる文字列)が渡された場合、消化する
                if (args.Kind != ExtendedActivationKind.Launch || args.Data is not Windows.ApplicationModel.Activation.ILaunchActivatedEventArgs launchArgs) return;
                // Splits on quotes and drops empty or blank pieces, so a string of the form "a"
                // "b" gives ["a", "b"] and the second part is run; an unquoted single argument
                // gives one part and is ignored.
                var launchArgParts = launchArgs.Arguments.Split('"', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                if (launchArgParts.Length == 2)
                {
                    NDAppInterop.ReflectVstMode();
                    CoreInterop.RunUriCommand(launchArgParts[1]);
                }
            });
        }

        /// <summary>
        /// May be raised on any thread, so each handled key queues its work on the UI thread; other
        /// keys are ignored, and nothing runs while no window exists.
        /// </summary>
        private void OnPosted(Broadcaster.NotificationEventArgs args)
        {
            // UIスレッドで処理する必要のある通知
            switch (args.Notification.Key)
            {
                case NotificationKey.RestartRequired:
                    MainDispatcherQueue?.TryEnqueue(DispatcherQueuePriority.High, () =>
                    {
                        Restart();
                    });
                    return;

                case NotificationKey.PresentToolRequested:
                    MainDispatcherQueue?.TryEnqueue(DispatcherQueuePriority.High, () =>
                    {
                        if (args.Notification.Object is string windowId && windowManager is IWindowManager manager)
                        {
                            manager.PresentTool(windowId);
                            // Opening the chat tool also stops the main window's flashing.
                            if (windowId == Identifier.Tool.Chat)
                                (window as BaseWindow)?.StopFlashWindow();
                        }
                    });
                    return;

                case NotificationKey.CloseToolRequested:
                    MainDispatcherQueue?.TryEnqueue(DispatcherQueuePriority.High, () =>
                    {
                        if (args.Notification.Object is string windowId)
                            (windowManager as IWindowManager)?.CloseTool(windowId);
                    });
                    return;

                case NotificationKey.PinToolRequested:
                    MainDispatcherQueue?.TryEnqueue(DispatcherQueuePriority.High, () =>
                    {
                        // The payload must be a two-element tuple of (string id, bool pin), such
                        // as ("x", true); any other shape is ignored.
                        if (
                            args.Notification.Object is ITuple windowIdAndValue
                            && windowIdAndValue.Length == 2
                            && windowIdAndValue[0] is string windowId
                            && windowIdAndValue[1] is bool isPin
                        ) (windowManager as IWindowManager)?.PinTool(windowId, isPin);
                    });
                    return;
                case NotificationKey.DockToolRequested:
                    MainDispatcherQueue?.TryEnqueue(DispatcherQueuePriority.High, () =>
                    {
                        if (args.Notification.Object is string windowId)
                            (windowManager as IWindowManager)?.CloseTool(windowId);
                    });
                    return;
                case NotificationKey.FlashWindowRequested:
                    MainDispatcherQueue?.TryEnqueue(DispatcherQueuePriority.High, () =>
                    {
                        if (args.Notification.Object is string windowId && windowManager is IWindowManager manager)
                        {
                            // A known tool window flashes itself; an unknown id makes the main
                            // window flash instead.
                            if (windowManager.Windows.ContainsKey(windowId))
                                manager.StartFlashWindow(windowId);
                            else (window as BaseWindow)?.StartFlashWindow();
                        }
                    });
                    return;
            }
        }

        /// <summary>
        /// Builds the extra browser arguments: both options give
        /// "--enable-features=msWebView2CodeCache --disable-gpu", GPU alone gives " --disable-gpu",
        /// and with neither the variable is not set.
        /// </summary>
        private void SetSpecialEnvironmentVariables()
        {
            // ルートプロパティで初期化パラメータとして与える
            Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", UriConfig.System.WebViewUserDataUrl);

            // 付加オプションを一応準備しておく
            var options = String.Empty;

            // CodeCacheのための機能を追加する
            if (System.IO.Directory.Exists(UriConfig.Settings.WebViewEnableCodeCacheUrl))
                options += "--enable-features=msWebView2CodeCache";
            
            // GPU無効オプションを追加する
            var extraSettingsEditor = (this as IApp).ExtraSettingsEditor;
            if (extraSettingsEditor?.IsDisabledGpu == true)
                options += " --disable-gpu";

            // 値を有しているならば、WebViewに設定する
            if (options.Length > 0)
                Environment.SetEnvironmentVariable("WEBVIEW2_ADDITIONAL_BROWSER_ARGUMENTS", options);
        }

        private void Preprocess()
        {
            LaunchSystemInterop.Launch();
        }

        /// <summary>
        /// Follows the launch order: the core is shut down, browsers are reloaded, then the core is
        /// initialized again with the current language and logged in.
        /// </summary>
        private void Restart()
        {
            // コア再起動
            core.FinalizeCore();
            webCommunicator.ReloadBrowsers();
            core.InitializeCore(languageSystem.Language);
            CoreInterop.Login();
        }
    }
}
