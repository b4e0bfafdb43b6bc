/*
 * Checks rules that run without the engine: how ContentFrame.Intersects treats shared edges and
 * missing sizes, how a tool window's WindowConfig limits are sanitized, PresenceSender's throttle,
 * the language and country fallbacks, and the virtual address of a tool's page.
 */
using SYNCROOM.Designer;

namespace SYNCROOM;

public class RuleTests
{
    private static ContentFrame Frame(int x, int width) => new() { X = x, Y = 0, Width = width, Height = 10 };

    [Fact]
    public void FramesThatOnlyTouchIntersectOnlyWithEdges()
    {
        // Frames spanning 0 to 10 and 10 to 20 share only the edge at x = 10, which counts only
        // with includesEdges. Widening the first to 11 gives a one-unit overlap, while a
        // zero-width frame or one with no Height never intersects.
        Assert.False(Frame(0, 10).Intersects(Frame(10, 10)));
        Assert.True(Frame(0, 10).Intersects(Frame(10, 10), includesEdges: true));
        Assert.True(Frame(0, 11).Intersects(Frame(10, 10)));
        Assert.False(Frame(0, 0).Intersects(Frame(0, 10), includesEdges: true));
        Assert.False(new ContentFrame { X = 0, Y = 0, Width = 10 }.Intersects(Frame(0, 10)));
    }

    [Fact]
    public void AToolWindowsLimitsAreSanitized()
    {
        WindowDesigner designer = new Design.ToolWindow(new WindowConfig
        {
            MinContentWidth = 500,
            MaxContentWidth = 300,
            DefaultContentWidth = 100,
            MinContentHeight = -1,
            MaxContentHeight = 400,
            DefaultContentHeight = 900,
        });

        // The maximum of 300 wins over the larger minimum of 500 and lifts the default of 100 to
        // 300; the negative minimum height becomes null, and the default of 900 is cut to the
        // maximum of 400.
        Assert.Equal((300, 300, 300), (designer.MinWidth, designer.MaxWidth, designer.DefaultWidth));
        Assert.Equal((null, 400, 400), (designer.MinHeight, designer.MaxHeight, designer.DefaultHeight));
        Assert.Equal((1280, 720), (((WindowDesigner)Design.ToolWindow.Default).DefaultWidth, ((WindowDesigner)Design.ToolWindow.Default).DefaultHeight));
    }

    private class Window : IActivitySignalProvidable
    {
        internal readonly List<ActivitySignalType> Signals = [];
        void IActivitySignalProvidable.SignalActivity(ActivitySignalType type) => Signals.Add(type);
    }

    [Fact]
    public void PresenceIsThrottledUnlessTheThrottleIsIgnored()
    {
        var window = new Window();
        var sender = new PresenceSender(TimeSpan.FromMinutes(10), window);

        // With a ten-minute throttle the second unforced signal is dropped, but passing true sends
        // anyway; both signals sent are Presence.
        Assert.True(sender.Signal(false));
        Assert.False(sender.Signal(false));
        Assert.True(sender.Signal(true));
        Assert.Equal([ActivitySignalType.Presence, ActivitySignalType.Presence], window.Signals);
    }

    [Fact]
    public void UnknownLanguagesAndCountriesFallBack()
    {
        Assert.Equal(Language.Korean, LanguageSystem.ValueOrDefault("ko"));
        Assert.Equal(Language.English, LanguageSystem.ValueOrDefault("fr"));
        Assert.Equal(Country.Korea, CountrySystem.ValueOrDefault("KR"));
        Assert.Equal(Country.Japan, CountrySystem.ValueOrDefault(""));
    }

    [Fact]
    public void APagesAddressCarriesLanguageCountryAndPlatform()
    {
        var uri = UriConfig.UI.VirtualUri(Identifier.Tool.Chat, Language.Japanese, Country.Korea);

        Assert.Equal($"https://{UriConfig.UI.VirtualHostName}/{Identifier.Tool.Chat}/index.html?lang=ja&country=KR&platform=windows", uri?.AbsoluteUri);
    }
}
