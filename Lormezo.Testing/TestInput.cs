/*
 * Collects test-issued input as deferred actions and replays them against an InputAutomation when
 * the runtime calls Update. Each public method checks its arguments at once, then appends a
 * closure, so bad arguments throw at the test's call site rather than during an update. Update
 * swaps out the queue and runs the closures in the order they were added. Stick positions are
 * split into two separate axis motions. Nothing reaches the automation until Update runs, so input
 * must be queued before the update it is meant to affect.
 */
using System.Numerics;
using Lormezo.Headless;
using Lormezo.Input;
using XdlSharp;

namespace Lormezo.Testing;

/// <summary>
/// Queues high-level input to apply at the top of the next runtime update.
/// </summary>
public sealed class TestInput : IUpdatable
{
    /// <summary>
    /// Target for every queued action; it is only invoked from Update, never from the public
    /// methods.
    /// </summary>
    private readonly InputAutomation _automation;
    /// <summary>
    /// Not readonly because Update replaces it with a fresh list before running the old one.
    /// </summary>
    private List<Action<InputAutomation>> _queued = new();

    /// <summary>
    /// Internal, so tests get an instance from the hosting code rather than constructing one with
    /// their own automation.
    /// </summary>
    internal TestInput(InputAutomation automation) => _automation = automation;

    /// <summary>
    /// Fixed at -10_000; the class summary ties this to applying queued input at the top of each
    /// runtime update.
    /// </summary>
    int IUpdatable.UpdateOrder => -10_000;

    public void MouseMoveTo(
        Vector2 windowPosition,
        ViewScope viewScope = default
    ) =>
        _queued.Add((InputAutomation automation) => automation.MouseMoveTo(windowPosition, viewScope));

    public void MouseMoveBy(Vector2 delta, ViewScope viewScope = default) =>
        _queued.Add((InputAutomation automation) => automation.MouseMoveBy(delta, viewScope));

    public void MouseDown(
        MouseButton button,
        Vector2 windowPosition,
        ViewScope viewScope = default
    )
    {
        ValidateMouseButton(button);
        _queued.Add((InputAutomation automation) => automation.MouseDown(button, windowPosition, viewScope));
    }

    public void MouseUp(
        MouseButton button,
        Vector2 windowPosition,
        ViewScope viewScope = default
    )
    {
        ValidateMouseButton(button);
        _queued.Add((InputAutomation automation) => automation.MouseUp(button, windowPosition, viewScope));
    }

    public void MouseClick(
        MouseButton button,
        Vector2 windowPosition,
        ViewScope viewScope = default
    )
    {
        ValidateMouseButton(button);
        _queued.Add((InputAutomation automation) => automation.MouseClick(button, windowPosition, viewScope));
    }

    public void MouseWheel(
        Vector2 delta,
        Vector2 windowPosition,
        ViewScope viewScope = default
    ) =>
        _queued.Add((InputAutomation automation) => automation.MouseWheel(delta, windowPosition, viewScope));

    public void MouseLeave(ViewScope viewScope = default) =>
        _queued.Add((InputAutomation automation) => automation.MouseLeave(viewScope));

    public void KeyDown(Scancode scancode, ViewScope viewScope = default)
    {
        // Validation uses the stub keyboard's own rules, so anything accepted here is also
        // accepted when replayed.
        StubKeyboardService.ValidateScancode(scancode);
        _queued.Add((InputAutomation automation) => automation.KeyDown(scancode, viewScope));
    }

    public void KeyUp(Scancode scancode, ViewScope viewScope = default)
    {
        StubKeyboardService.ValidateScancode(scancode);
        _queued.Add((InputAutomation automation) => automation.KeyUp(scancode, viewScope));
    }

    public void KeyPress(Scancode scancode, ViewScope viewScope = default)
    {
        StubKeyboardService.ValidateScancode(scancode);
        _queued.Add((InputAutomation automation) => automation.KeyPress(scancode, viewScope));
    }

    public void TextInput(string text, ViewScope viewScope = default)
    {
        // Checked now because the closure would otherwise carry a null into the later update.
        ArgumentNullException.ThrowIfNull(text);
        _queued.Add((InputAutomation automation) => automation.TextInput(text, viewScope));
    }

    public void GamepadConnect() =>
        _queued.Add((InputAutomation automation) => automation.GamepadConnect());

    public void GamepadDisconnect() =>
        _queued.Add((InputAutomation automation) => automation.GamepadDisconnect());

    public void GamepadButtonDown(GamepadButton button)
    {
        StubGamepadService.ValidateButton(button);
        _queued.Add((InputAutomation automation) => automation.GamepadButtonDown(button));
    }

    public void GamepadButtonUp(GamepadButton button)
    {
        StubGamepadService.ValidateButton(button);
        _queued.Add((InputAutomation automation) => automation.GamepadButtonUp(button));
    }

    public void GamepadButtonPress(GamepadButton button)
    {
        StubGamepadService.ValidateButton(button);
        _queued.Add((InputAutomation automation) => automation.GamepadButtonPress(button));
    }

    public void GamepadLeftStick(Vector2 position)
    {
        StubGamepadService.ValidateStick(position);
        // The position value is captured by the closure, so it is the value passed at call time
        // that gets applied later.
        _queued.Add((InputAutomation automation) =>
            MoveStick(automation, SDL_GamepadAxis.LeftX, SDL_GamepadAxis.LeftY, position)
        );
    }

    public void GamepadRightStick(Vector2 position)
    {
        StubGamepadService.ValidateStick(position);
        _queued.Add((InputAutomation automation) =>
            MoveStick(automation, SDL_GamepadAxis.RightX, SDL_GamepadAxis.RightY, position)
        );
    }

    public void GamepadLeftTrigger(float value)
    {
        StubGamepadService.ValidateTrigger(value);
        _queued.Add((InputAutomation automation) =>
            automation.GamepadAxisMotion(SDL_GamepadAxis.LeftTrigger, value)
        );
    }

    public void GamepadRightTrigger(float value)
    {
        StubGamepadService.ValidateTrigger(value);
        _queued.Add((InputAutomation automation) =>
            automation.GamepadAxisMotion(SDL_GamepadAxis.RightTrigger, value)
        );
    }

    void IUpdatable.Update()
    {
        // Detaching the list first means actions that queue more input while running add to the
        // new list and apply on the next update, and the list being enumerated is never modified.
        // If an action throws, the rest of the detached list is dropped, since it is no longer
        // referenced.
        var queued = _queued;
        _queued = new List<Action<InputAutomation>>();
        foreach (var action in queued) action(_automation);
    }

    /// <summary>
    /// Sends X then Y as two separate axis events; for (0.5, -1) the automation sees xAxis=0.5
    /// followed by yAxis=-1.
    /// </summary>
    private static void MoveStick(
        InputAutomation automation,
        SDL_GamepadAxis xAxis,
        SDL_GamepadAxis yAxis,
        Vector2 position
    )
    {
        automation.GamepadAxisMotion(xAxis, position.X);
        automation.GamepadAxisMotion(yAxis, position.Y);
    }

    private static void ValidateMouseButton(MouseButton button)
    {
        // Relies on the enum values from Left to X2 being contiguous; any value cast from an
        // integer outside that span, such as one above X2, is rejected.
        if (button is < MouseButton.Left or > MouseButton.X2)
        {
            throw new ArgumentOutOfRangeException(
                nameof(button),
                button,
                "Not a mouse button."
            );
        }
    }
}
