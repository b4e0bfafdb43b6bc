#pragma warning disable 1591

namespace SYNCROOM.UriConfig {
    // Namespace UriConfig

    internal static class Scheme {
        /// <summary>
        /// The first scheme in the array is the main one, so the array must hold at least one
        /// entry.
        /// </summary>
        internal static global::System.String Main {
            get => Schemes[0];
        }
        internal static readonly global::System.String[] Schemes = new global::System.String[] {
            "syncroom2",
        };
    }
    internal static class Assembly {
        internal static global::System.String DirectoryPath {
            get {
                // Starts empty, so a throw and a null or empty base directory both fall through to
                // the fallback below.
                global::System.String path = "";
                try {
                    path = global::System.AppDomain.CurrentDomain.BaseDirectory;
                }
                catch {
                }
                if (string.IsNullOrEmpty(path)) {
                    // Fallback install folder under Program Files, used when the app base
                    // directory is unavailable.
                    return global::System.IO.Path.Combine(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.ProgramFiles), @"Ralleria\SYNCROOM2");
                }
                return path;
            }
        }
    }
    internal static class Interop {
        /// <summary>
        /// Every DllImport uses this name, so all the interop classes bind to the same native
        /// library.
        /// </summary>
        internal const global::System.String CoreLibraryName = "SYNCROOM_Core";
    }
    internal static class UI {
        internal static global::System.Uri? BaseUri(global::System.String id) {
            try {
                // An id that makes an invalid URI yields null instead of throwing.
                return new global::System.Uri(global::System.IO.Path.Combine(BaseDirectory.ToString(), id + @"/index.html"));
            }
            catch {
                return null;
            }
        }
        internal static global::System.Uri? VirtualBaseUri(global::System.String id) {
            try {
                // The id goes into the path as given. An id that breaks the URI yields null.
                return new global::System.Uri($@"https://{VirtualHostName}/{id}/index.html");
            }
            catch {
                return null;
            }
        }
        internal static global::System.Uri? VirtualUri(global::System.String id, Language language, Country country) {
            var base_uri = VirtualBaseUri(id);
            if (base_uri == null) {
                return null;
            }
            try {
                // Parsing an empty string gives an empty collection. Its ToString URL-encodes the
                // pairs, as in lang=<code>&country=<code>&platform=windows.
                var query = global::System.Web.HttpUtility.ParseQueryString("");
                query.Add(LanguageQueryKey, language.Code());
                query.Add(CountryQueryKey, country.Code());
                query.Add(PlatformQueryKey, "windows");
                // The test flag is added only while the test folder exists, and the folder is
                // checked on every call.
                if (global::System.IO.Directory.Exists(Settings.UITestDirectoryUrl)) {
                    query.Add(UITestModeQueryKey, "1");
                }
                // Setting Query replaces any query the base URI had.
                return new global::System.UriBuilder(base_uri) { Query = query.ToString() }.Uri;
            }
            catch {
                return null;
            }
        }
        internal static readonly global::System.String LanguageQueryKey = "lang";
        internal static readonly global::System.String PlatformQueryKey = "platform";
        internal static readonly global::System.String CountryQueryKey = "country";
        internal static readonly global::System.String UITestModeQueryKey = "uitest";
        internal static readonly global::System.String VirtualHostName = "virtual.syncroom.example";
        /// <summary>
        /// HostName and VirtualHostName are the same value.
        /// </summary>
        internal static global::System.String HostName => VirtualHostName;
        /// <summary>
        /// A static field set at type load, so Assembly.DirectoryPath is read once, not on each
        /// use.
        /// </summary>
        internal static global::System.Uri BaseDirectory = new global::System.Uri(global::System.IO.Path.Combine(Assembly.DirectoryPath, @"Assets\ui"));
        internal static global::System.String Name(global::System.String id) {
            // Any other id gets an empty name, which would leave a window title empty.
            var name = id switch {
                global::SYNCROOM.Identifier.Tool.System => "SYNCROOM",
                global::SYNCROOM.Identifier.Tool.Metronome => "Metronome",
                global::SYNCROOM.Identifier.Tool.AudioPlayer => "Audio Player",
                global::SYNCROOM.Identifier.Tool.Chat => "Chat",
                _ => "",
            };
            return name;
        }
    }
    internal static class Settings {
        internal static global::System.String DirectoryUrl {
            // The v1 settings folder is the parent of this one, so old and new data sit in one
            // tree.
            get => global::System.IO.Path.Combine(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.ApplicationData), @"Ralleria\SYNCROOM");
        }
        internal static global::System.String V1DirectoryUrl {
            get => global::System.IO.Path.Combine(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.ApplicationData), @"Ralleria");
        }
        internal static global::System.String OptionDirectoryUrl {
            // Option data shares the settings folder, so changing that folder moves both.
            get => DirectoryUrl;
        }
        internal static global::System.String InternalLogDirectoryUrl {
            // These getters recompute the path on every read. Nothing is cached.
            get => global::System.IO.Path.Combine(DirectoryUrl, "_log");
        }
        internal static global::System.String SpecialDirectoryUrl {
            get => global::System.IO.Path.Combine(DirectoryUrl, "special");
        }
        internal static global::System.String UITestDirectoryUrl {
            // The existence of this folder turns on UI test mode in VirtualUri.
            get => global::System.IO.Path.Combine(SpecialDirectoryUrl, "uitest");
        }
        internal static global::System.String WindowSettingsFileUrl {
            get => global::System.IO.Path.Combine(DirectoryUrl, "window.json");
        }
        internal static global::System.String ExtraSettingsFileUrl {
            get => global::System.IO.Path.Combine(DirectoryUrl, "extra.json");
        }
        internal static global::System.String WebViewEnableCodeCacheUrl {
            get => global::System.IO.Path.Combine(SpecialDirectoryUrl, "enable-codecache");
        }
    }
    internal static class System {
        internal static global::System.String WebViewUserDataUrl {
            // WebView2 user data lives in the settings folder, next to window.json and extra.json.
            get => global::System.IO.Path.Combine(Settings.DirectoryUrl, "WebView2");
        }
    }
    internal static class AudioFile {
        /// <summary>
        /// Listed without dots. MainWindow adds the dot for the picker filter.
        /// </summary>
        internal static readonly global::System.String[] SupportedFormats = new global::System.String[] {
            "wav",
            "mp3",
            "wma",
        };
    }
    internal static class Record {
        internal const global::System.String DirectoryName = "SYNCROOM_REC";
        internal static global::System.String DirectoryUrl {
            // Recordings go under the user's Music folder, not the settings folder.
            get => global::System.IO.Path.Combine(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.MyMusic), DirectoryName);
        }
    }
    internal static class Resources {
        internal static global::System.String SoundDirectoryUrl {
            // Sounds ship beside the app, under the install base directory.
            get => global::System.IO.Path.Combine(Assembly.DirectoryPath, @"Assets\sound");
        }
        /// <summary>
        /// Each sound comes as a 44.1 kHz and a 48 kHz file, and Core passes all eight to the
        /// engine.
        /// </summary>
        internal static global::System.String Playtest44KHzUrl {
            get => global::System.IO.Path.Combine(SoundDirectoryUrl, "playtest_44khz.wav");
        }
        internal static global::System.String Playtest48KHzUrl {
            get => global::System.IO.Path.Combine(SoundDirectoryUrl, "playtest_48khz.wav");
        }
        internal static global::System.String AlertError44KHzUrl {
            get => global::System.IO.Path.Combine(SoundDirectoryUrl, "alert_error_44khz.wav");
        }
        internal static global::System.String AlertError48KHzUrl {
            get => global::System.IO.Path.Combine(SoundDirectoryUrl, "alert_error_48khz.wav");
        }
        internal static global::System.String AlertJoin44KHzUrl {
            get => global::System.IO.Path.Combine(SoundDirectoryUrl, "alert_join_44khz.wav");
        }
        internal static global::System.String AlertJoin48KHzUrl {
            get => global::System.IO.Path.Combine(SoundDirectoryUrl, "alert_join_48khz.wav");
        }
        internal static global::System.String AlertLoss44KHzUrl {
            get => global::System.IO.Path.Combine(SoundDirectoryUrl, "alert_loss_44khz.wav");
        }
        internal static global::System.String AlertLoss48KHzUrl {
            get => global::System.IO.Path.Combine(SoundDirectoryUrl, "alert_loss_48khz.wav");
        }
    }
}

namespace SYNCROOM {
    // Namespace SYNCROOM

    internal enum ActivitySignalType : int {
        Presence,
        Recording,
        Metronome,
        AudioPlayer,
    }
    internal interface IActivitySignalProvidable {
        internal void SignalActivity(ActivitySignalType type);
    }
    internal enum AppState : int {
        Initial,
        Initialized,
        WillRestart,
        ShouldRestart,
        WillFinalize,
    }
    internal interface IApp {
        internal Core Core { get; }
        internal LanguageSystem LanguageSystem { get; }
        internal CountrySystem CountrySystem { get; }
        internal WebCommunicator WebCommunicator { get; }
        internal Lifecycle Lifecycle { get; }
        internal Navigator Navigator { get; }
        internal Toolbox Toolbox { get; }
        internal StudioManager StudioManager { get; }
        internal WindowActivityWatcher WindowActivityWatcher { get; }
        internal IExtraSettingsEditor ExtraSettingsEditor { get; }
    }
    internal interface IExtraSettingsEditor {
        internal bool IsDisabledGpu { get; set; }
        internal void Save();
    }
    internal interface INavigator {
        internal void QuitApplication();
        internal void PresentFileImporter(string id);
    }
    internal interface IToolInfoProvidable {
        internal ToolCatalog? ToolCatalog { get; }
        internal WindowConfig? GetWindowConfig(string id);
        internal WindowStatus? GetWindowStatus(string id);
    }
    internal interface IToolWindowControllable {
        internal void StoreContentFrame(string id, ContentFrame frame);
        internal void StorePresentationState(string id, WindowPresentationState state);
        internal void SetPresented(string id, bool isPresented);
        internal void PinTool(string id, bool isPinned);
        internal void DockTool(string id);
    }
    /// <summary>
    /// Sent to the engine and the web page as Code() strings, not as these ints.
    /// </summary>
    internal enum Language : int {
        English,
        Japanese,
        Korean,
    }
    internal interface IWindowManager {
        void PresentTool(string id);
        void CloseTool(string id);
        void CloseAll();
        void PinTool(string id, bool isPinned);
        void StartFlashWindow(string id);
        void StopFlashWindow(string id);
    }
    internal static class Identifier {
        internal static class App {
            internal const string Platform = "win";
        }
        internal static class Service {
            internal const string System = "DEEB89F6-CF41-40C3-A185-8ECFED0A6CD5";
            internal const string Lifecycle = "4BEBE863-E2D6-4FAC-B8CB-55586F405DD1";
            internal const string Navigation = "B658ACA5-8B4A-4532-8B68-838ABF0CB461";
            internal const string Studio = "5021EF14-B2BC-41AE-B3E3-CA5478D41E05";
            internal const string Toolbox = "87527A9D-3C17-4153-BE5B-402A03ABACA9";
        }
        internal static class Tool {
            internal const string System = "93166F10-210C-4F72-B409-BBD33A9E24AA";
            internal const string Metronome = "81C82FDD-42CC-4C17-ADE5-E5759D7F1607";
            internal const string AudioPlayer = "8185DEA6-768C-4E75-BED3-AFBFDB48BDB6";
            internal const string Chat = "5371CF4B-719A-4C85-B056-938642B3F99D";
        }
        internal static class Transaction {
            /// <summary>
            /// Every command built by CoreInterop.Request carries this transaction id.
            /// </summary>
            internal const int generalAction = 1;
        }
    }
    /// <summary>
    /// Fields are laid out in order and must match the native struct. The first four go as ANSI
    /// strings, the rest as UTF-8.
    /// </summary>
    internal struct CoreParameter {
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPStr)]
        internal string platform;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPStr)]
        internal string language;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPStr)]
        internal string appVersion;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPStr)]
        internal string osVersion;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
        internal string settingsDirectoryPath;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
        internal string recordDirectoryPath;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
        internal string i18nTweetTemplate;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
        internal string i18nEllipsis;
    }
    internal enum Country : int {
        Japan,
        Korea,
    }
    internal enum NotificationKey {
        WindowStatus,
        RestartRequired,
        SessionStateChanged,
        RequestExternalLink,
        ZoomFactorChanged,
        FileDropped,
        PresentToolRequested,
        CloseToolRequested,
        PinToolRequested,
        DockToolRequested,
        FlashWindowRequested,
    }
    /// <summary>
    /// Laid out in order. appVersion goes as ANSI, and the folder paths go as UTF-8 so characters
    /// outside the ANSI code page survive.
    /// </summary>
    internal struct LaunchParameter {
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPStr)]
        internal string appVersion;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
        internal string settingsDirectoryPath;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
        internal string v1SettingsDirectoryPath;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
        internal string optionDirectoryPath;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
        internal string internalLogDirectoryPath;
    }
    /// <summary>
    /// Laid out in order. The fields must keep the order the native side reads them in.
    /// </summary>
    internal struct NDAppParameter {
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
        internal string resPlaytest44KHzPath;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
        internal string resPlaytest48KHzPath;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
        internal string resAlertError44KHzPath;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
        internal string resAlertError48KHzPath;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
        internal string resAlertJoin44KHzPath;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
        internal string resAlertJoin48KHzPath;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
        internal string resAlertLoss44KHzPath;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
        internal string resAlertLoss48KHzPath;
    }
    internal enum SessionState {
        None,
        Preparing,
        Entering,
        Joining,
        InSession,
        SelfExiting,
    }
    /// <summary>
    /// Sent as int by StorePresentationState, so reordering changes what the engine receives.
    /// Minimized is 2.
    /// </summary>
    internal enum WindowPresentationState : int {
        Closed,
        Normal,
        Minimized,
        Maxmized,
        Fullscreen,
    }
}

namespace SYNCROOM.Design {
    // Namespace Design

    internal static class Display {
        /// <summary>
        /// 96 is the Windows DPI at 100 % scale.
        /// </summary>
        internal static uint DefaultDpi => 96;
    }
    internal static class App {
        /// <summary>
        /// Activity is watched every 60 s. Presence is throttled to once per 600 s, ten minutes.
        /// </summary>
        internal static global::System.TimeSpan WindowActivityWatchInterval => global::System.TimeSpan.FromSeconds(60);
        internal static global::System.TimeSpan PresenceThrottleDuration => global::System.TimeSpan.FromSeconds(600);
    }
    internal struct MainWindow : SYNCROOM.Designer.WindowDesigner {
        /// <summary>
        /// The default is 1920 by 1080. The window cannot shrink below 700 by 400 and has no upper
        /// bound.
        /// </summary>
        int SYNCROOM.Designer.WindowDesigner.DefaultWidth => 1920;
        int SYNCROOM.Designer.WindowDesigner.DefaultHeight => 1080;
        int? SYNCROOM.Designer.WindowDesigner.MinWidth => 700;
        int? SYNCROOM.Designer.WindowDesigner.MaxWidth => null;
        int? SYNCROOM.Designer.WindowDesigner.MinHeight => 400;
        int? SYNCROOM.Designer.WindowDesigner.MaxHeight => null;
        int SYNCROOM.Designer.WindowDesigner.ZoomFactorStep => 2;
        int SYNCROOM.Designer.WindowDesigner.RailNavigationWidth => 1760;
    }
    internal struct ToolWindow : SYNCROOM.Designer.WindowDesigner, SYNCROOM.Designer.ToolWindowDesigner {
        private WindowConfig Config;
        internal static ToolWindow Default => new ToolWindow();
        /// <summary>
        /// A missing default size falls back to 1280 by 720. Missing minimum and maximum sizes pass
        /// through as null.
        /// </summary>
        int SYNCROOM.Designer.WindowDesigner.DefaultWidth => Config.DefaultContentWidth ?? 1280;
        int SYNCROOM.Designer.WindowDesigner.DefaultHeight => Config.DefaultContentHeight ?? 720;
        int? SYNCROOM.Designer.WindowDesigner.MinWidth => Config.MinContentWidth;
        int? SYNCROOM.Designer.WindowDesigner.MaxWidth => Config.MaxContentWidth;
        int? SYNCROOM.Designer.WindowDesigner.MinHeight => Config.MinContentHeight;
        int? SYNCROOM.Designer.WindowDesigner.MaxHeight => Config.MaxContentHeight;
        int SYNCROOM.Designer.WindowDesigner.ZoomFactorStep => 2;
        /// <summary>
        /// A tool window floats only when its config sets IsFloatable to true.
        /// </summary>
        bool SYNCROOM.Designer.ToolWindowDesigner.IsFloatable => Config.IsFloatable ?? false;
        int SYNCROOM.Designer.WindowDesigner.RailNavigationWidth => 1760;
        internal ToolWindow(WindowConfig config) {
            this.Config = config;
            // Sanitize runs before any getter reads the config.
            this.Config.Sanitize();
        }
    }
}


namespace SYNCROOM.Designer {
    // Namespace Designer

    internal interface ToolWindowDesigner : WindowDesigner {
        internal bool IsFloatable { get; }
    }
    internal interface WindowDesigner {
        internal int DefaultWidth { get; }
        internal int DefaultHeight { get; }
        internal int? MinWidth { get; }
        internal int? MaxWidth { get; }
        internal int? MinHeight { get; }
        internal int? MaxHeight { get; }
        internal int ZoomFactorStep { get; }
        internal int RailNavigationWidth { get; }
    }
}

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS {

    internal static class NativeMethods
    {
        /// <summary>
        /// ExactSpelling keeps the entry point name as written, so no A or W suffix is tried.
        /// </summary>
        [global::System.Runtime.InteropServices.DllImport("Microsoft.WindowsAppRuntime.dll", CharSet=global::System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, EntryPoint="WindowsAppRuntime_EnsureIsLoaded")]
        internal static extern int WindowsAppRuntime_EnsureIsLoaded();
    }
}


#pragma warning restore 1591
