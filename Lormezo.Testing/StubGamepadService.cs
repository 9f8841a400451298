using System.Numerics;
using Lormezo.Input;
using XdlSharp;

namespace Lormezo.Testing;

/// <summary>
/// A <see cref="IGamepadService" /> that keeps gamepads connected for tests instead of
/// discovering real hardware.
/// </summary>
/// <remarks>
/// Drop one in place of the engine's own gamepad service by registering it after
/// <see cref="Lormezo.Hosting.LormezoHost.PreBuildServiceCollectionSetup" /> has registered the
/// real one,
/// and it takes the connection in the container. The synthetic inputs then go through
/// exactly the path
/// <see cref="GamepadService.OnGamepadStickMotion" /> and
/// <see cref="GamepadService.OnGamepadButtonEvent" /> for real input take, so dead zones,
/// per button state and event ordering all behave as they would on hardware.
/// </remarks>
/// <example>
/// <code><![CDATA[
/// var gamepads = new StubGamepadService();
/// host.ServiceCollection.AddSingleton<IGamepadService>(gamepads);
///
/// var gamepad = gamepads.Connect();
/// gamepads.Press(gamepad, GamepadButton.A);
/// gamepads.MoveLeftStick(gamepad, new(1, 0));
/// 
/// gamepads.Disconnect(gamepad);
/// ]]></code>
/// </example>
public sealed class StubGamepadService : IGamepadService
{
    /// <summary>
    /// All input is forwarded to this inner service, so connection tracking, dead zones and event
    /// ordering run through the same code as for real hardware.
    /// </summary>
    private readonly GamepadService _gamepadService = new();
    private uint _lastDeviceId;
    private bool _raising;

    /// <inheritdoc />
    public IReadOnlyCollection<Gamepad> Gamepads => _gamepadService.Gamepads;

    /// <inheritdoc />
    public event InputEventHandler<GamepadStickEventArgs> LeftStickMotion
    {
        add => _gamepadService.LeftStickMotion += value;
        remove => _gamepadService.LeftStickMotion -= value;
    }

    /// <inheritdoc />
    public event InputEventHandler<GamepadStickEventArgs> RightStickMotion
    {
        add => _gamepadService.RightStickMotion += value;
        remove => _gamepadService.RightStickMotion -= value;
    }

    /// <inheritdoc />
    public event InputEventHandler<GamepadTriggerEventArgs> LeftTriggerMotion
    {
        add => _gamepadService.LeftTriggerMotion += value;
        remove => _gamepadService.LeftTriggerMotion -= value;
    }

    /// <inheritdoc />
    public event InputEventHandler<GamepadTriggerEventArgs> RightTriggerMotion
    {
        add => _gamepadService.RightTriggerMotion += value;
        remove => _gamepadService.RightTriggerMotion -= value;
    }

    /// <inheritdoc />
    public event InputEventHandler<GamepadButtonEventArgs> ButtonPress
    {
        add => _gamepadService.ButtonPress += value;
        remove => _gamepadService.ButtonPress -= value;
    }

    /// <inheritdoc />
    public event InputEventHandler<GamepadButtonEventArgs> ButtonRelease
    {
        add => _gamepadService.ButtonRelease += value;
        remove => _gamepadService.ButtonRelease -= value;
    }

    /// <inheritdoc />
    public event GamepadConnectionEventHandler GamepadConnected
    {
        add => _gamepadService.GamepadConnected += value;
        remove => _gamepadService.GamepadConnected -= value;
    }

    /// <inheritdoc />
    public event GamepadConnectionEventHandler GamepadDisconnected
    {
        add => _gamepadService.GamepadDisconnected += value;
        remove => _gamepadService.GamepadDisconnected -= value;
    }

    /// <inheritdoc />
    public void SubscribeLeftStickMotion(
        int order, InputEventHandler<GamepadStickEventArgs> handler
    ) => _gamepadService.SubscribeLeftStickMotion(order, handler);

    /// <inheritdoc />
    public void SubscribeRightStickMotion(
        int order, InputEventHandler<GamepadStickEventArgs> handler
    ) => _gamepadService.SubscribeRightStickMotion(order, handler);

    /// <inheritdoc />
    public void SubscribeLeftTriggerMotion(
        int order, InputEventHandler<GamepadTriggerEventArgs> handler
    ) => _gamepadService.SubscribeLeftTriggerMotion(order, handler);

    /// <inheritdoc />
    public void SubscribeRightTriggerMotion(
        int order, InputEventHandler<GamepadTriggerEventArgs> handler
    ) => _gamepadService.SubscribeRightTriggerMotion(order, handler);

    /// <inheritdoc />
    public void SubscribeButtonPress(
        int order, InputEventHandler<GamepadButtonEventArgs> handler
    ) => _gamepadService.SubscribeButtonPress(order, handler);

    /// <inheritdoc />
    public void SubscribeButtonRelease(
        int order, InputEventHandler<GamepadButtonEventArgs> handler
    ) => _gamepadService.SubscribeButtonRelease(order, handler);

    /// <summary>
    /// Connects a gamepad, raising the connected event for it.
    /// </summary>
    public Gamepad Connect()
    {
        // Device ids start at 1 and are never reused, so a gamepad that was disconnected cannot
        // collide with a later connection.
        _lastDeviceId++;
        Gamepad? gamepad = null;

        // The gamepad is captured inside the delegate because Raise takes an Action and cannot
        // return a value.
        Raise(() => gamepad =
            _gamepadService.AddGamepad((SDL_JoystickID)_lastDeviceId)
        );

        // AddGamepad has run by this point unless Raise threw, so the null-forgiving operator only
        // covers the compiler's flow analysis.
        return gamepad!;
    }

    /// <summary>
    /// Disconnects a gamepad, raising the disconnected event for it.
    /// </summary>
    public void Disconnect(Gamepad gamepad)
    {
        // Resolving the id first means an unknown or null gamepad throws before any event is
        // raised.
        var deviceId = GetDeviceId(gamepad);
        Raise(() => _gamepadService.RemoveGamepad(deviceId, 0));
    }

    /// <summary>
    /// Registers a button down for a connected gamepad.
    /// </summary>
    public void Down(Gamepad gamepad, GamepadButton button)
    {
        var deviceId = GetDeviceId(gamepad);
        ValidateButton(button);

        Raise(() => _gamepadService.OnGamepadButtonEvent(deviceId, button, true, 0));
    }

    /// <summary>
    /// Registers a button up for a connected gamepad.
    /// </summary>
    public void Up(Gamepad gamepad, GamepadButton button)
    {
        var deviceId = GetDeviceId(gamepad);
        ValidateButton(button);

        Raise(() => _gamepadService.OnGamepadButtonEvent(deviceId, button, false, 0));
    }

    /// <summary>
    /// Registers a button down and then up for a connected gamepad.
    /// </summary>
    public void Press(Gamepad gamepad, GamepadButton button)
    {
        // Down and Up each go through Raise separately, so handlers see a press event and then a
        // release event, with the guard cleared between them.
        Down(gamepad, button);
        Up(gamepad, button);
    }

    /// <summary>
    /// Moves the left stick of a connected gamepad.
    /// </summary>
    public void MoveLeftStick(Gamepad gamepad, Vector2 position)
    {
        var deviceId = GetDeviceId(gamepad);
        ValidateStick(position);

        Raise(() =>
            _gamepadService.OnGamepadStickMotion(
                deviceId, left: true, position, timestampInNs: 0
            )
        );
    }

    /// <summary>
    /// Moves the right stick of a connected gamepad.
    /// </summary>
    public void MoveRightStick(Gamepad gamepad, Vector2 position)
    {
        var deviceId = GetDeviceId(gamepad);
        ValidateStick(position);

        Raise(() =>
            _gamepadService.OnGamepadStickMotion(
                deviceId, left: false, position, timestampInNs: 0
            )
        );
    }

    /// <summary>
    /// Moves the left trigger of a connected gamepad.
    /// </summary>
    public void MoveLeftTrigger(Gamepad gamepad, float value)
    {
        var deviceId = GetDeviceId(gamepad);
        ValidateTrigger(value);

        Raise(() =>
            _gamepadService.OnGamepadAxisMotion(
                deviceId, SDL_GamepadAxis.SDL_GAMEPAD_AXIS_LEFT_TRIGGER, value,
                timestampInNs: 0
            )
        );
    }

    /// <summary>
    /// Moves the right trigger of a connected gamepad.
    /// </summary>
    public void MoveRightTrigger(Gamepad gamepad, float value)
    {
        var deviceId = GetDeviceId(gamepad);
        ValidateTrigger(value);

        Raise(() =>
            _gamepadService.OnGamepadAxisMotion(
                deviceId, SDL_GamepadAxis.SDL_GAMEPAD_AXIS_RIGHT_TRIGGER, value,
                timestampInNs: 0
            )
        );
    }

    /// <summary>
    /// Runs one synthetic input and rejects re-entry, so an event handler that calls back into this
    /// service throws instead of nesting a second event inside the first.
    /// </summary>
    private void Raise(Action raise)
    {
        if (_raising)
        {
            throw new InvalidOperationException(
                $"{nameof(StubGamepadService)} cannot be called from one of its own event handlers."
            );
        }

        // The flag is cleared in finally so that a handler throwing does not leave the service
        // locked against all later calls.
        _raising = true;
        try
        {
            raise();
        }
        finally
        {
            _raising = false;
        }
    }

    private SDL_JoystickID GetDeviceId(Gamepad gamepad)
    {
        ArgumentNullException.ThrowIfNull(gamepad);

        // Only gamepads connected through this instance are accepted, so a gamepad from another
        // service or one already disconnected throws here.
        if (!_gamepadService.Gamepads.Contains(gamepad))
        {
            throw new InvalidOperationException(
                $"Gamepad {gamepad.DeviceId} is not connected to this {nameof(StubGamepadService)}."
            );
        }

        // The cast mirrors the one in Connect, turning the stored device id back into the joystick
        // id the inner service keys on.
        return (SDL_JoystickID)gamepad.DeviceId;
    }

    internal static void ValidateButton(GamepadButton button)
    {
        // The valid button values are 0 through 25 inclusive; anything else, such as a value cast
        // from an unrelated integer, is rejected.
        if ((int)button < 0 || (int)button >= 26)
            throw new ArgumentOutOfRangeException(nameof(button), button, "Not a gamepad button.");
    }

    internal static void ValidateStick(Vector2 position)
    {
        // The negated patterns also reject NaN, because NaN matches neither bound; for example,
        // (1, -1) passes and (1.01, 0) throws.
        if (position.X is not (>= -1 and <= 1) || position.Y is not (>= -1 and <= 1))
        {
            throw new ArgumentOutOfRangeException(
                nameof(position), position, "Each axis of a stick ranges from -1 to 1."
            );
        }
    }

    internal static void ValidateTrigger(float value)
    {
        // As with the sticks, NaN fails the pattern and throws; 0 and 1 are both accepted.
        if (value is not (>= 0 and <= 1))
        {
            throw new ArgumentOutOfRangeException(
                nameof(value), value, "A trigger ranges from 0 to 1."
            );
        }
    }
}
