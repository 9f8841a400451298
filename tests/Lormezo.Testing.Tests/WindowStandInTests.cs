namespace Lormezo.Testing.Tests;

public class WindowStandInTests
{
    /// <summary>
    /// The same event source goes into every window, so each Process call in a test pumps that
    /// window's events.
    /// </summary>
    private readonly StubEventSource _events = new(new LormezoFrameClock());

    private Window CreateWindow(WindowConfig config)
    {
        var device = StubGpuDevice.Create();
        return new StubWindowFactory(device, _events).CreateWindow(default, device, new LormezoFrameClock(), config, new PlatformInfo(null));
    }

    [Fact]
    public void ResizesAndFullscreenRaiseOneResizeEachAndLeavingFullscreenRestoresTheSize()
    {
        var window = CreateWindow(new WindowConfig { Size = new(640, 480) });
        var resizes = 0;
        window.PixelSizeChanged += _ => resizes++;

        window.Size = new(320, 200);
        window.Size = new(300, 200);
        // The two size sets before one Process are expected to raise a single resize that carries
        // the last size.
        _events.Process();
        Assert.Equal((1, new ShortSize(300, 200)), (resizes, window.PixelSize));

        window.SetFullscreenBorderless(true);
        _events.Process();
        Assert.Equal((2, new ShortSize(1024, 768)), (resizes, window.PixelSize));

        window.SetFullscreenBorderless(false);
        _events.Process();
        // Leaving fullscreen is checked through Size, not PixelSize, and is expected to bring back
        // the 300 by 200 size set before going fullscreen.
        Assert.Equal((3, new Size<uint>(300, 200)), (resizes, window.Size));
    }

    [Fact]
    public void AShapeNeedsATransparentWindow()
    {
        CreateWindow(new WindowConfig { Transparent = true }).SetShape(new BitMask(2, 2));
        // Without Transparent, the same SetShape call is expected to throw.
        Assert.Throws<LormezoException>(() => CreateWindow(new WindowConfig()).SetShape(new BitMask(2, 2)));
    }
}
