/*
 * Tests headless automation in four ways: a HeadlessWalker child process fed commands on standard
 * input, the command interpreter run against an in-process TestApp, the fixed-step clock, and the
 * LORMEZO_HEADLESS switch. The interpreter tests check both the reply each line gets and the input
 * events it raises, and that a bad line fails with a message saying why.
 */
using System.Buffers.Binary;
using System.Diagnostics;
using System.Numerics;
using Lormezo.App;
using Lormezo.Input;
using Lormezo.Testing;
using XdlSharp;

namespace Lormezo.Headless.Tests;

public class HeadlessTests
{
    [Fact]
    public async Task TheHeadlessAppRunsTheCommandsOnItsInputAndEndsWithIt()
    {
        // A unique name, so runs of this test do not share a file.
        var png = Path.Combine(Path.GetTempPath(), $"lormezo-headless-{Guid.NewGuid():N}.png");
        var start = new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "HeadlessWalker.dll")])
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["LORMEZO_HEADLESS"] = "1";
        // Selects SDL's offscreen video driver; the capture command refuses windows that are not
        // offscreen.
        start.Environment["SDL_VIDEODRIVER"] = "offscreen";

        using var process = Process.Start(start)!;
        // Both pipes are read from the start, so the child cannot block on a full pipe while the
        // test waits for it to exit.
        var output = process.StandardOutput.ReadToEndAsync();
        var errors = process.StandardError.ReadToEndAsync();
        // Closing standard input ends the command stream, after which the app exits by itself. The
        // unknown 'jump' goes to standard error and does not stop the run.
        process.StandardInput.Write($"key down RIGHT\njump\ncapture {png}\n");
        process.StandardInput.Close();

        await process.WaitForExitAsync(new CancellationTokenSource(TimeSpan.FromMinutes(1)).Token);
        var (outputText, errorText) = (await output, await errors);
        Assert.Equal(0, process.ExitCode);
        Assert.Contains("error jump: No command is named 'jump'.", errorText);
        // Only reply lines are compared, and the frame times line is cut to its prefix because its
        // numbers vary.
        var replies = outputText.Split('\n').Where(line => line.StartsWith("ok ") || line.StartsWith("frame times: "));
        var (width, height) = LormezoFactory.DefaultSize;
        Assert.Equal(["ok key down RIGHT", $"ok capture {png} {width}x{height}", "frame times: "], replies.Select(line => line.StartsWith("frame times: ") ? "frame times: " : line));
        Assert.Contains("stepped to x = 1", outputText);
        // A PNG stores the IHDR width and height as big-endian 32-bit values at bytes 16 and 20,
        // after the 8-byte signature and the chunk's length and type.
        var header = File.ReadAllBytes(png).AsSpan(16, 8);
        File.Delete(png);
        Assert.Equal((width, height), (BinaryPrimitives.ReadUInt32BigEndian(header), BinaryPrimitives.ReadUInt32BigEndian(header[4..])));
    }

    [Fact]
    public void TheInterpreterDrivesInputQuitsAndRunsTheAppsCommands()
    {
        using var app = TestApp.CreateBuilder().Build();
        var heard = new List<string>();
        app.Services.GetRequiredService<KeyboardService>().KeyDown += e => heard.Add($"key {e.Scancode}");
        app.Services.GetRequiredService<MouseService>().ButtonUp += e => heard.Add($"click {e.Button} {e.Position}");
        app.Services.GetRequiredService<TextInputService>().TextInput += e => heard.Add($"text {e.Text}");
        app.Services.GetRequiredService<GamepadService>().ButtonPress += e => heard.Add($"pad {e.Button}");
        var commands = new AutomationCommandRegistry();
        // A custom command receives the words after its name, and its result is added to the
        // reply, so 'spawn 2 walkers' reports 2 words.
        commands.Register("spawn", words => $"{words.Length} words");
        var interpreter = Interpreter(app, commands);

        // Replies echo each line with its words joined by single spaces, while the text event
        // keeps the double space. A lower-case key name is accepted, and 'gamepad connect' raises
        // nothing these handlers hear.
        Assert.Equal(
            ["ok key down right", "ok mouse click Left 3 4.5", "ok @0 text a b", "ok gamepad connect", "ok gamepad press A", "ok spawn 2 walkers 2 words"],
            new[] { "key down right", "mouse click Left 3 4.5", "@0 text a  b", "gamepad connect", "gamepad press A", "spawn 2 walkers" }.Select(interpreter.Execute));
        Assert.Equal(["key SDL_SCANCODE_RIGHT", $"click Left {new Vector2(3, 4.5f)}", "text a  b", "pad A"], heard);
        Assert.False(app.Services.GetRequiredService<AppControl>().IsQuitRequested);
        interpreter.Execute("quit");
        Assert.True(app.Services.GetRequiredService<AppControl>().IsQuitRequested);
    }

    [Theory]
    [InlineData("fly", "No command is named 'fly'.")]
    [InlineData("@2", "The line names no command.")]
    [InlineData("mouse move 1", "Usage: mouse move X Y")]
    [InlineData("mouse move one 2", "'one' is no number.")]
    [InlineData("mouse click Sideways 1 2", "'Sideways' is no MouseButton.")]
    [InlineData("key down NOPE", "'NOPE' is no Scancode.")]
    [InlineData("@x key down A", "'x' is no view scope.")]
    [InlineData("@1 key down A", "No window shows view scope 1.")]
    [InlineData("capture frame.png", "Window 0 is no offscreen window")]
    public void TheInterpreterRefusesABadLineSayingWhy(string line, string message)
    {
        // TestApp's window 0 is not offscreen, so capture is refused; @1 fails because no window
        // shows scope 1.
        using var app = TestApp.CreateBuilder().Build();

        // ThrowsAny accepts any exception type, and only the start of each message is fixed.
        var exception = Assert.ThrowsAny<Exception>(() => Interpreter(app, new AutomationCommandRegistry()).Execute(line));

        Assert.StartsWith(message, exception.Message);
    }

    [Fact]
    public void TheFixedStepClockStartsAtZeroThenStepsAThirtiethOfASecondAFrame()
    {
        var clock = new FixedStepFrameClock();
        var frames = new List<(ulong, ulong, double)>();

        // The clock is paused around each StartFrame, and the step stays fixed anyway.
        for (var i = 0; i < 3; i++)
        {
            clock.Pause();
            clock.StartFrame();
            clock.Resume();
            frames.Add((clock.FrameNumber, clock.ElapsedNanoseconds, clock.Delta));
        }

        // Frame 1 has nothing elapsed. Each later frame adds 33_333_334 ns, a thirtieth of a
        // second rounded up, so frame 3 sits at 66_666_668.
        Assert.Equal([(1, 0, 0), (2, 33_333_334, 0.033333334), (3, 66_666_668, 0.033333334)], frames);
    }

    [Theory]
    [InlineData("1", true)]
    [InlineData(" True ", true)]
    [InlineData("0", false)]
    [InlineData("false", false)]
    [InlineData(" ", false)]
    [InlineData("yes", null)]
    public void TheHeadlessVariableTurnsHeadlessModeOnAndOff(string value, bool? headless)
    {
        var builder = new LormezoAppBuilder();

        // A null expectation marks a value that is neither true nor false. The lookup returns it
        // for every name, and the builder throws a message naming the variable.
        if (headless is not { } on)
        {
            Assert.Contains("LORMEZO_HEADLESS", Assert.Throws<LormezoException>(() => builder.AddHeadlessSupport(_ => value)).Message);
            return;
        }

        // '1' and ' True ' turn headless mode on, while '0', 'false' and blank turn it off. Input
        // automation and the event source are registered only when it is on.
        builder.AddHeadlessSupport(name => name == "LORMEZO_HEADLESS" ? value : null);
        Assert.Equal((on, on), (builder.IsRegistered<InputAutomation>(), builder.IsRegistered<IEventSource>()));
    }

    /// <summary>
    /// Builds the interpreter from the app's own input automation, windows and control, with the
    /// given registry supplying app commands.
    /// </summary>
    private static InputAutomationCommandInterpreter Interpreter(LormezoApp app, AutomationCommandRegistry commands) =>
        new(
            app.Services.GetRequiredService<InputAutomation>(),
            app.Services.GetRequiredService<WindowRegistry>(),
            new SdlImageWriter(),
            app.Services.GetRequiredService<AppControl>(),
            commands);
}
