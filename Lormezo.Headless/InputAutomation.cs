/*
 * Synthetic input for headless runs goes through here to the same mouse, keyboard, text and
 * gamepad handlers that platform events reach. Every mouse, key and text method first checks that
 * the view scope maps to a registered window, then calls the service with the frame clock's
 * elapsed nanoseconds as the event time. Gamepad methods take no view scope, skip that check and
 * all address one fixed device id. The press and click helpers send a down event and then an up
 * event in the same call.
 */
using System.Numerics;
using Lormezo.Input;
using XdlSharp;

namespace Lormezo.Headless;

/// <summary>
/// Drives the app's input services as the platform's events would: each input goes to a window's
/// <see cref="ViewScope"/>, stamped with the frame clock's time, through the same dispatch as real
/// input.
/// </summary>
public sealed class InputAutomation
{
    /// <summary>
    /// Every key event reports this one keyboard, as the stub keyboard does.
    /// </summary>
    private const SDL_KeyboardID KeyboardId = (SDL_KeyboardID)1;

    /// <summary>
    /// The one synthetic gamepad's device id.
    /// </summary>
    private const SDL_JoystickID GamepadId = (SDL_JoystickID)1;

    private readonly WindowRegistry _windowRegistry;
    private readonly MouseService _mouseService;
    private readonly KeyboardService _keyboardService;
    private readonly TextInputService _textInputService;
    private readonly GamepadService _gamepadService;
    private readonly FrameClock _frameClock;

    internal InputAutomation(
        WindowRegistry windowRegistry,
        MouseService mouseService,
        KeyboardService keyboardService,
        TextInputService textInputService,
        GamepadService gamepadService,
        FrameClock frameClock)
    {
        _windowRegistry = windowRegistry;
        _mouseService = mouseService;
        _keyboardService = keyboardService;
        _textInputService = textInputService;
        _gamepadService = gamepadService;
        _frameClock = frameClock;
    }

    /// <summary>
    /// Read anew for each event rather than stored, so every event carries the frame clock's time
    /// at the moment it is sent.
    /// </summary>
    private ulong Timestamp => _frameClock.ElapsedNanoseconds;

    public void MouseMoveTo(Vector2 windowPosition, ViewScope viewScope = default)
    {
        ValidateViewScope(viewScope);
        // Motion is handed to the service without a timestamp, unlike the button, wheel and text
        // events below.
        _mouseService.OnMotion(viewScope, windowPosition);
    }

    /// <summary>
    /// Moves the mouse from where it is over the window, or from the window's origin while it is not
    /// over it.
    /// </summary>
    public void MouseMoveBy(Vector2 delta, ViewScope viewScope = default) =>
        MouseMoveTo((_mouseService.GetPosition(viewScope) ?? Vector2.Zero) + delta, viewScope);

    public void MouseDown(MouseButton button, Vector2 windowPosition, ViewScope viewScope = default)
    {
        ValidateViewScope(viewScope);
        _mouseService.OnButtonEvent(viewScope, button, true, windowPosition, Timestamp);
    }

    public void MouseUp(MouseButton button, Vector2 windowPosition, ViewScope viewScope = default)
    {
        ValidateViewScope(viewScope);
        _mouseService.OnButtonEvent(viewScope, button, false, windowPosition, Timestamp);
    }

    public void MouseClick(MouseButton button, Vector2 windowPosition, ViewScope viewScope = default)
    {
        // Each half checks the view scope itself, so an unknown scope throws here before any event
        // is sent.
        MouseDown(button, windowPosition, viewScope);
        MouseUp(button, windowPosition, viewScope);
    }

    public void MouseWheel(Vector2 delta, Vector2 windowPosition, ViewScope viewScope = default)
    {
        ValidateViewScope(viewScope);
        _mouseService.OnWheel(viewScope, delta, windowPosition, Timestamp);
    }

    public void MouseLeave(ViewScope viewScope = default)
    {
        ValidateViewScope(viewScope);
        _mouseService.OnLeave(viewScope);
    }

    /// <summary>
    /// The key and press methods reach the services only through OnKeyEvent, which checks the
    /// scope.
    /// </summary>
    public void KeyDown(Scancode scancode, ViewScope viewScope = default) => OnKeyEvent(scancode, viewScope, true);

    public void KeyUp(Scancode scancode, ViewScope viewScope = default) => OnKeyEvent(scancode, viewScope, false);

    public void KeyPress(Scancode scancode, ViewScope viewScope = default)
    {
        KeyDown(scancode, viewScope);
        KeyUp(scancode, viewScope);
    }

    public void TextInput(string text, ViewScope viewScope = default)
    {
        ValidateViewScope(viewScope);
        _textInputService.OnTextInput(viewScope, text, Timestamp);
    }

    /// <summary>
    /// Every gamepad call uses the same GamepadId, so a second connect or a button event always
    /// refers to that one device.
    /// </summary>
    public void GamepadConnect() => _gamepadService.AddGamepad(GamepadId);

    public void GamepadDisconnect() => _gamepadService.RemoveGamepad(GamepadId, Timestamp);

    public void GamepadButtonDown(GamepadButton button) => _gamepadService.OnGamepadButtonEvent(GamepadId, button, true, Timestamp);

    public void GamepadButtonUp(GamepadButton button) => _gamepadService.OnGamepadButtonEvent(GamepadId, button, false, Timestamp);

    /// <summary>
    /// Sends the down event and then the up event to GamepadService.
    /// </summary>
    public void GamepadButtonPress(GamepadButton button)
    {
        GamepadButtonDown(button);
        GamepadButtonUp(button);
    }

    public void GamepadAxisMotion(SDL_GamepadAxis axis, float value) =>
        _gamepadService.OnGamepadAxisMotion(GamepadId, axis, value, Timestamp);

    /// <summary>
    /// The key is derived with no modifiers, as the stub keyboard derives it.
    /// </summary>
    private void OnKeyEvent(Scancode scancode, ViewScope viewScope, bool pressed)
    {
        ValidateViewScope(viewScope);
        // With SDL_KMOD_NONE the key ignores modifiers: a letter scancode yields its unshifted key
        // even after a KeyDown of a shift key.
        var virtualKey = Xdl.SDL_GetKeyFromScancode(scancode, SDL_Keymod.SDL_KMOD_NONE, key_event: true);
        _keyboardService.OnKeyEvent(viewScope, KeyboardId, scancode, virtualKey, pressed, Timestamp);
    }

    private void ValidateViewScope(ViewScope viewScope)
    {
        // Throwing before the service call means an event for a scope with no window never reaches
        // the input services. The default ViewScope also has to map to a window.
        if (!_windowRegistry.TryGetWindow(viewScope, out _))
        {
            throw new ArgumentException($"No window shows view scope {viewScope.Id}.", nameof(viewScope));
        }
    }
}
