/*
 * Tests the app built by TestApp. Input queued through TestInput or InputAutomation is delivered
 * during the next frame, updatables run in order, each frame submits a command buffer on the stub
 * device, and registrations made before Build survive the defaults. Handlers record into _heard,
 * prefixed with the frame number where timing matters.
 */
using System.Numerics;
using Lormezo.App;
using Lormezo.Headless;
using Lormezo.Input;
using XdlSharp;

namespace Lormezo.Testing.Tests;

public class AppTests
{
    private readonly List<string> _heard = [];

    /// <summary>
    /// Lets a test place a callback at a chosen update order.
    /// </summary>
    private sealed class Updatable(int order, Action update) : IUpdatable
    {
        public int UpdateOrder => order;

        public void Update() => update();
    }

    /// <summary>
    /// Sees input only through IGamepadService and records both event handling and per-frame
    /// updates, so their relative order can be checked.
    /// </summary>
    private sealed class GamepadWatcher : IUpdatable
    {
        private readonly IGamepadService _gamepads;

        public GamepadWatcher(IGamepadService gamepads)
        {
            _gamepads = gamepads;
            gamepads.ButtonPress += e => Seen.Add($"press {e.Button}");
        }

        public List<string> Seen { get; } = [];

        public void Update() => Seen.Add($"{_gamepads.Gamepads.Count} gamepad");
    }

    [Fact]
    public void TestInputReachesTheGameInTheNextFrameAndEachFrameIsSubmitted()
    {
        using var app = TestApp.CreateBuilder().Build();
        var clock = app.Services.GetRequiredService<FrameClock>();
        app.Services.GetRequiredService<KeyboardService>().KeyDown += e => _heard.Add($"{clock.FrameNumber} key {e.VirtualKey} {e.TimestampInNs}");
        app.Services.GetRequiredService<MouseService>().ButtonUp += e => _heard.Add($"{clock.FrameNumber} click {e.Button} {e.Position}");
        app.Services.GetRequiredService<TextInputService>().TextInput += e => _heard.Add($"{clock.FrameNumber} text {e.Text}");
        app.Services.GetRequiredService<GamepadService>().ButtonPress += e => _heard.Add($"{clock.FrameNumber} pad {e.Button}");
        var input = app.Services.GetRequiredService<TestInput>();

        app.RunFrame();
        input.KeyPress(Scancode.SDL_SCANCODE_A);
        input.MouseClick(MouseButton.Left, new Vector2(3, 4));
        input.TextInput("hi");
        input.GamepadConnect();
        input.GamepadButtonPress(GamepadButton.A);
        // Nothing is delivered while input is queued; all of it arrives together during the second
        // frame.
        Assert.Empty(_heard);
        app.RunFrame();

        // KeyPress was sent as a scancode yet the handler reports a virtual key. MouseClick raises
        // ButtonUp at the given position, which the mouse service then keeps as its current
        // position.
        Assert.Equal(["2 key SDLK_A 33333334", "2 click Left <3, 4>", "2 text hi", "2 pad A"], _heard);
        Assert.Equal(new Vector2(3, 4), app.Services.GetRequiredService<MouseService>().GetPosition(default));
        Assert.Equal(2UL, clock.FrameNumber);
        var config = app.Services.GetRequiredService<LormezoConfig>();
        Assert.True(config.IsIsolated);
        Assert.False(config.EnableCommandConsole);
        var submitted = app.Services.GetRequiredService<StubGpuDevice>().SubmittedCommandBuffers;
        // One command buffer per frame run, each of them submitted.
        Assert.Equal(2, submitted.Count);
        Assert.All(submitted, commandBuffer => Assert.True(commandBuffer.IsSubmitted));
    }

    [Fact]
    public void UpdatablesRunByOrderWithTestInputFirst()
    {
        var builder = TestApp.CreateBuilder();
        // One updatable is registered by its own type and one as IUpdatable. Both are expected to
        // run, -3 before 5, after the test input has been dispatched.
        builder.AddSingleton(new Updatable(5, () => _heard.Add("5")));
        builder.AddSingleton<IUpdatable>(new Updatable(-3, () => _heard.Add("-3")));
        using var app = builder.Build();
        app.Services.GetRequiredService<TextInputService>().TextInput += e => _heard.Add(e.Text);
        app.Services.GetRequiredService<TestInput>().TextInput("input");

        app.RunFrame();

        Assert.Equal(["input", "-3", "5"], _heard);
    }

    [Fact]
    public void AGameTakesTheInputInterfacesAndSeesTestInputThroughThem()
    {
        var builder = TestApp.CreateBuilder();
        builder.AddSingleton<GamepadWatcher>();
        using var app = builder.Build();
        var input = app.Services.GetRequiredService<TestInput>();
        input.GamepadConnect();
        input.GamepadButtonPress(GamepadButton.A);

        app.RunFrame();

        // The button press handler fires before the watcher's own update in the same frame, and by
        // that update the connected gamepad is counted.
        Assert.Equal(["press A", "1 gamepad"], app.Services.GetRequiredService<GamepadWatcher>().Seen);
        Assert.Same(app.Services.GetRequiredService<KeyboardService>(), app.Services.GetRequiredService<IKeyboardService>());
    }

    [Fact]
    public void InputToAScopeWithNoWindowIsRefused()
    {
        using var app = TestApp.CreateBuilder().Build();
        var automation = app.Services.GetRequiredService<InputAutomation>();
        app.Services.GetRequiredService<MouseService>().SubscribeButtonDown(new ViewScope(1), 0, e => _heard.Add("down"));

        // View scope 1 has a subscriber but no window, so the automation rejects the input and the
        // subscriber never hears it.
        var error = Assert.Throws<ArgumentException>(() => automation.MouseDown(MouseButton.Left, Vector2.Zero, new ViewScope(1)));

        Assert.Contains("view scope 1", error.Message);
        Assert.Empty(_heard);
    }

    [Fact]
    public void AQuitRequestEndsTheRun()
    {
        using var app = TestApp.CreateBuilder().Build();
        var input = app.Services.GetRequiredService<TestInput>();
        // Holding Alt while F4 is pressed requests quit, so Run stops after the first frame.
        input.KeyDown(Scancode.SDL_SCANCODE_LALT);
        input.KeyPress(Scancode.SDL_SCANCODE_F4);

        app.Run();

        Assert.Equal(1UL, app.Services.GetRequiredService<FrameClock>().FrameNumber);
    }

    [Fact]
    public void DefaultsNeverReplaceARegistrationMadeBeforeBuild()
    {
        var builder = TestApp.CreateBuilder();
        var appControl = new AppControl();
        builder.AddSingleton(appControl);
        builder.AddSingleton(new WindowConfig { Size = new(320, 200) });
        using var app = builder.Build();

        Assert.Same(appControl, app.Services.GetRequiredService<AppControl>());
        // LormezoFrameClock and FrameClock resolve to one instance, whose type derives from
        // LormezoFrameClock rather than being exactly it.
        Assert.Same(app.Services.GetRequiredService<LormezoFrameClock>(), app.Services.GetRequiredService<FrameClock>());
        Assert.IsNotType<LormezoFrameClock>(app.Services.GetRequiredService<FrameClock>());
        // The window config registered before Build sizes the default window.
        Assert.True(app.Services.GetRequiredService<WindowRegistry>().TryGetWindow(default, out var window));
        Assert.Equal(new ShortSize(320, 200), window.PixelSize);
    }
}
