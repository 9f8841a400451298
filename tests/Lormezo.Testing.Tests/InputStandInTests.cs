/*
 * Tests the input stubs used without an app: each one raises its events as soon as a test calls
 * it, so handlers record into _heard in delivery order. The tests cover handler order and scope,
 * the gamepad dead zone and state changes, and cursor and clipboard use. They also cover how bad
 * values, foreign objects and reentrant calls are refused.
 */
using Lormezo.Content;
using Lormezo.Input;
using XdlSharp;

namespace Lormezo.Testing.Tests;

public class InputStandInTests
{
    private readonly List<string> _heard = [];

    [Fact]
    public void KeysReachTheirHandlersInOrderAndOnlyInTheirScopeWithSdlsVirtualKey()
    {
        var keyboard = new StubKeyboardService();
        InputEventHandler<KeyEventArgs> removed = e => _heard.Add("removed");
        // Though subscribed first, this order-1 handler runs after the handlers added with +=, as
        // the expected list shows.
        keyboard.SubscribeKeyDown(1, e => _heard.Add($"late {e.Scancode}"));
        keyboard.SubscribeKeyDown(new ViewScope(2), 0, e => _heard.Add($"scope 2 {e.VirtualKey}"));
        keyboard.KeyDown += removed;
        keyboard.KeyDown += e => _heard.Add($"down {e.VirtualKey}");
        keyboard.SubscribeKeyUp(-1, e => _heard.Add($"up {e.ViewScope.Id} {e.KeyboardId}"));
        keyboard.KeyDown -= removed;

        // Down raises only key down. Press in scope 2 raises down then up; the scope-2 handler
        // runs ahead of unscoped ones, and the up reports scope 2 and keyboard 1.
        keyboard.Down(Scancode.SDL_SCANCODE_A);
        keyboard.Press(Scancode.SDL_SCANCODE_1, new ViewScope(2));

        Assert.Equal(["down SDLK_A", "late SDL_SCANCODE_A", "scope 2 SDLK_1", "down SDLK_1", "late SDL_SCANCODE_1", "up 2 1"], _heard);
    }

    [Fact]
    public void AGamepadRaisesAnEventForEachChangePastTheDeadZone()
    {
        var gamepads = new StubGamepadService();
        gamepads.GamepadConnected += g => _heard.Add($"connected {g.DeviceId}");
        gamepads.ButtonPress += e => _heard.Add($"press {e.Button}");
        gamepads.SubscribeButtonRelease(0, e => _heard.Add($"release {e.Button}"));
        gamepads.LeftStickMotion += e => _heard.Add($"left {e.Position.X} {e.Position.Y}");
        gamepads.SubscribeRightTriggerMotion(0, e => _heard.Add($"trigger {e.Value}"));
        gamepads.GamepadDisconnected += g => _heard.Add($"disconnected {gamepads.Gamepads.Count}");

        var gamepad = gamepads.Connect();
        gamepads.Press(gamepad, GamepadButton.A);
        // A 0.1 push stays inside the dead zone and raises nothing. Moving from (1, -1) back to
        // (0, 0.1) raises one event at (0, 0), the dead zone zeroing it.
        gamepads.MoveLeftStick(gamepad, new(0.1f, 0));
        gamepads.MoveLeftStick(gamepad, new(1, -1));
        gamepads.MoveLeftStick(gamepad, new(0, 0.1f));
        gamepads.MoveRightTrigger(gamepad, 0.5f);
        gamepads.Down(gamepad, GamepadButton.B);
        // A second Down of a button already held is no change and raises nothing.
        gamepads.Down(gamepad, GamepadButton.B);
        // Disconnecting releases the held B first, and by the time the disconnect handler runs the
        // gamepad is gone from the list.
        gamepads.Disconnect(gamepad);

        Assert.Equal(["connected 1", "press A", "release A", "left 1 -1", "left 0 0", "trigger 0.5", "press B", "release B", "disconnected 0"], _heard);
    }

    [Fact]
    public void SystemAndImageCursorsAreMadeSetAndReset()
    {
        using var cursors = new StubCursorService();
        var pointer = cursors.CreateSystemCursor(SystemCursor.Pointer);
        // A 2 by 2 image with 16 bytes gives four bytes per pixel, and the hotspot (1, 1) lies
        // inside it.
        var image = cursors.CreateCursor(new Image(new ShortSize(2, 2), default, new byte[16]), new Vector2Int(1, 1));

        cursors.SetCursor(pointer);
        cursors.SetCursor(image);
        cursors.ResetCursor();
        image.Dispose();

        Assert.Throws<ObjectDisposedException>(() => cursors.SetCursor(image));
    }

    [Fact]
    public void ClipboardTextRoundTrips()
    {
        var clipboard = new StubClipboardService();
        clipboard.SetText("copied");
        Assert.Equal((true, "copied"), (clipboard.HasText, clipboard.GetText()));
    }

    [Fact]
    public void AScancodeMustBeAKey()
    {
        var keyboard = new StubKeyboardService();
        Assert.Throws<ArgumentOutOfRangeException>(() => keyboard.Down(Scancode.SDL_SCANCODE_COUNT));
        // SDL_SCANCODE_COUNT is not itself a key, and neither is the raw value 3.
        Assert.Throws<ArgumentOutOfRangeException>(() => keyboard.Press((Scancode)3));
    }

    [Fact]
    public void InputRaisedFromAHandlerThrowsAndLeavesTheStandInUsable()
    {
        var keyboard = new StubKeyboardService();
        var gamepads = new StubGamepadService();
        var gamepad = gamepads.Connect();
        keyboard.KeyDown += e => keyboard.Up(Scancode.SDL_SCANCODE_A);
        gamepads.ButtonPress += e => gamepads.Up(gamepad, e.Button);

        // Each handler tries to raise more input while an event is being delivered, and that call
        // throws. The calls after it show the stub is not left stuck.
        Assert.Throws<InvalidOperationException>(() => keyboard.Down(Scancode.SDL_SCANCODE_A));
        Assert.Throws<InvalidOperationException>(() => gamepads.Down(gamepad, GamepadButton.A));
        keyboard.Up(Scancode.SDL_SCANCODE_A);
        gamepads.Up(gamepad, GamepadButton.A);
    }

    [Fact]
    public void BadGamepadValuesThrow()
    {
        var gamepads = new StubGamepadService();
        var gamepad = gamepads.Connect();

        Assert.Throws<ArgumentOutOfRangeException>(() => gamepads.Press(gamepad, (GamepadButton)26));
        Assert.Throws<ArgumentOutOfRangeException>(() => gamepads.MoveRightStick(gamepad, new(1.01f, 0)));
        Assert.Throws<ArgumentOutOfRangeException>(() => gamepads.MoveLeftStick(gamepad, new(0, float.NaN)));
        Assert.Throws<ArgumentOutOfRangeException>(() => gamepads.MoveLeftTrigger(gamepad, -0.1f));
        gamepads.Disconnect(gamepad);
        Assert.Throws<InvalidOperationException>(() => gamepads.Press(gamepad, GamepadButton.A));
        // A gamepad from one service is unknown to another, so disconnecting it there fails.
        Assert.Throws<InvalidOperationException>(() => new StubGamepadService().Disconnect(gamepad));
    }

    [Fact]
    public void ForeignCursorsAndBadCursorFramesAreRefused()
    {
        using var cursors = new StubCursorService();
        using var otherCursors = new StubCursorService();
        var small = new Image(new ShortSize(2, 2), default, new byte[16]);
        var large = new Image(new ShortSize(4, 4), default, new byte[64]);

        Assert.Throws<ArgumentException>(() => cursors.SetCursor(otherCursors.CreateSystemCursor(SystemCursor.Default)));
        Assert.Throws<ArgumentOutOfRangeException>(() => cursors.CreateSystemCursor((SystemCursor)20));
        // The hotspot must lie within the image: x = 2 is past the last column of a 2-wide image.
        Assert.Throws<ArgumentOutOfRangeException>(() => cursors.CreateCursor(small, new Vector2Int(2, 0)));
        Assert.Throws<ArgumentException>(() => cursors.CreateCursor([], default));
        // Animated cursor frames must not be empty, must all share one size and may not have
        // negative durations.
        Assert.Throws<ArgumentException>(() => cursors.CreateCursor([new(small, TimeSpan.FromMilliseconds(50)), new(large, TimeSpan.FromMilliseconds(50))], default));
        Assert.Throws<ArgumentOutOfRangeException>(() => cursors.CreateCursor([new(small, TimeSpan.FromMilliseconds(-1))], default));
    }
}
