using System.Numerics;
using XdlSharp;

namespace Lormezo.Input;

/// <summary>
/// A gamepad button, with SDL's values; <see cref="A"/> to <see cref="Y"/> are the face buttons
/// south, east, west and north.
/// </summary>
public enum GamepadButton
{
    A,
    B,
    X,
    Y,
    Back,
    Guide,
    Start,
    LeftStick,
    RightStick,
    LeftShoulder,
    RightShoulder,
    DPadUp,
    DPadDown,
    DPadLeft,
    DPadRight,
    Misc1,
    RightPaddle1,
    LeftPaddle1,
    RightPaddle2,
    LeftPaddle2,
    Touchpad,
    Misc2,
    Misc3,
    Misc4,
    Misc5,
    Misc6,
}

/// <summary>
/// A connected gamepad, with the state its events last reported.
/// </summary>
public sealed class Gamepad
{
    internal Gamepad(uint deviceId) => DeviceId = deviceId;

    public uint DeviceId { get; }

    internal HashSet<GamepadButton> HeldButtons { get; } = [];

    /// <summary>
    /// Gets where the left and right sticks are, before the dead zone.
    /// </summary>
    internal Vector2[] Sticks { get; } = new Vector2[2];

    internal float[] Triggers { get; } = new float[2];
}

/// <summary>
/// Tells a game of gamepads connecting and disconnecting and of their sticks, triggers and buttons. A
/// lower order is called first.
/// </summary>
public interface IGamepadService
{
    IReadOnlyCollection<Gamepad> Gamepads { get; }

    event InputEventHandler<GamepadStickEventArgs> LeftStickMotion;

    event InputEventHandler<GamepadStickEventArgs> RightStickMotion;

    event InputEventHandler<GamepadTriggerEventArgs> LeftTriggerMotion;

    event InputEventHandler<GamepadTriggerEventArgs> RightTriggerMotion;

    event InputEventHandler<GamepadButtonEventArgs> ButtonPress;

    event InputEventHandler<GamepadButtonEventArgs> ButtonRelease;

    event GamepadConnectionEventHandler GamepadConnected;

    event GamepadConnectionEventHandler GamepadDisconnected;

    void SubscribeLeftStickMotion(int order, InputEventHandler<GamepadStickEventArgs> handler);

    void SubscribeRightStickMotion(int order, InputEventHandler<GamepadStickEventArgs> handler);

    void SubscribeLeftTriggerMotion(int order, InputEventHandler<GamepadTriggerEventArgs> handler);

    void SubscribeRightTriggerMotion(int order, InputEventHandler<GamepadTriggerEventArgs> handler);

    void SubscribeButtonPress(int order, InputEventHandler<GamepadButtonEventArgs> handler);

    void SubscribeButtonRelease(int order, InputEventHandler<GamepadButtonEventArgs> handler);
}

/// <summary>
/// The gamepad service: it keeps each gamepad's held buttons, sticks and triggers, and raises an event
/// only for a change, a stick counting as centred inside its dead zone.
/// </summary>
public sealed class GamepadService : IGamepadService
{
    /// <summary>
    /// How far from the centre a stick must be to count as moved.
    /// </summary>
    private const float StickDeadZone = 0.2f;

    private readonly Dictionary<SDL_JoystickID, Gamepad> _gamepads = [];
    private readonly InputSubscriptions<GamepadStickEventArgs>[] _stickMotion = [new(), new()];
    private readonly InputSubscriptions<GamepadTriggerEventArgs>[] _triggerMotion = [new(), new()];
    private readonly InputSubscriptions<GamepadButtonEventArgs> _buttonPress = new();
    private readonly InputSubscriptions<GamepadButtonEventArgs> _buttonRelease = new();
    private GamepadConnectionEventHandler? _gamepadConnected;
    private GamepadConnectionEventHandler? _gamepadDisconnected;

    public IReadOnlyCollection<Gamepad> Gamepads => _gamepads.Values;

    /// <summary>
    /// Raised at order 0.
    /// </summary>
    public event InputEventHandler<GamepadStickEventArgs> LeftStickMotion
    {
        add => _stickMotion[0].Add(value);
        remove => _stickMotion[0].Remove(value);
    }

    /// <inheritdoc cref="LeftStickMotion" />
    public event InputEventHandler<GamepadStickEventArgs> RightStickMotion
    {
        add => _stickMotion[1].Add(value);
        remove => _stickMotion[1].Remove(value);
    }

    /// <inheritdoc cref="LeftStickMotion" />
    public event InputEventHandler<GamepadTriggerEventArgs> LeftTriggerMotion
    {
        add => _triggerMotion[0].Add(value);
        remove => _triggerMotion[0].Remove(value);
    }

    /// <inheritdoc cref="LeftStickMotion" />
    public event InputEventHandler<GamepadTriggerEventArgs> RightTriggerMotion
    {
        add => _triggerMotion[1].Add(value);
        remove => _triggerMotion[1].Remove(value);
    }

    /// <inheritdoc cref="LeftStickMotion" />
    public event InputEventHandler<GamepadButtonEventArgs> ButtonPress
    {
        add => _buttonPress.Add(value);
        remove => _buttonPress.Remove(value);
    }

    /// <inheritdoc cref="LeftStickMotion" />
    public event InputEventHandler<GamepadButtonEventArgs> ButtonRelease
    {
        add => _buttonRelease.Add(value);
        remove => _buttonRelease.Remove(value);
    }

    public event GamepadConnectionEventHandler GamepadConnected
    {
        add => _gamepadConnected += value;
        remove => _gamepadConnected -= value;
    }

    public event GamepadConnectionEventHandler GamepadDisconnected
    {
        add => _gamepadDisconnected += value;
        remove => _gamepadDisconnected -= value;
    }

    public void SubscribeLeftStickMotion(int order, InputEventHandler<GamepadStickEventArgs> handler) =>
        _stickMotion[0].Subscribe(null, order, handler);

    public void SubscribeRightStickMotion(int order, InputEventHandler<GamepadStickEventArgs> handler) =>
        _stickMotion[1].Subscribe(null, order, handler);

    public void SubscribeLeftTriggerMotion(int order, InputEventHandler<GamepadTriggerEventArgs> handler) =>
        _triggerMotion[0].Subscribe(null, order, handler);

    public void SubscribeRightTriggerMotion(int order, InputEventHandler<GamepadTriggerEventArgs> handler) =>
        _triggerMotion[1].Subscribe(null, order, handler);

    public void SubscribeButtonPress(int order, InputEventHandler<GamepadButtonEventArgs> handler) =>
        _buttonPress.Subscribe(null, order, handler);

    public void SubscribeButtonRelease(int order, InputEventHandler<GamepadButtonEventArgs> handler) =>
        _buttonRelease.Subscribe(null, order, handler);

    internal Gamepad AddGamepad(SDL_JoystickID deviceId)
    {
        var gamepad = new Gamepad((uint)deviceId);
        _gamepads.Add(deviceId, gamepad);
        _gamepadConnected?.Invoke(gamepad);
        return gamepad;
    }

    /// <summary>
    /// Releases the buttons the gamepad still holds, then disconnects it.
    /// </summary>
    internal void RemoveGamepad(SDL_JoystickID deviceId, ulong timestampInNs)
    {
        if (!_gamepads.TryGetValue(deviceId, out var gamepad))
        {
            return;
        }

        foreach (var button in gamepad.HeldButtons.Order().ToArray())
        {
            OnGamepadButtonEvent(deviceId, button, false, timestampInNs);
        }

        _gamepads.Remove(deviceId);
        _gamepadDisconnected?.Invoke(gamepad);
    }

    /// <summary>
    /// Raises nothing for a press of a held button or a release of one not held.
    /// </summary>
    internal void OnGamepadButtonEvent(SDL_JoystickID deviceId, GamepadButton button, bool pressed, ulong timestampInNs)
    {
        if (_gamepads.TryGetValue(deviceId, out var gamepad) &&
            (pressed ? gamepad.HeldButtons.Add(button) : gamepad.HeldButtons.Remove(button)))
        {
            (pressed ? _buttonPress : _buttonRelease).Raise(default, new(gamepad, button, timestampInNs));
        }
    }

    internal void OnGamepadStickMotion(SDL_JoystickID deviceId, bool left, Vector2 position, ulong timestampInNs)
    {
        if (_gamepads.TryGetValue(deviceId, out var gamepad))
        {
            MoveStick(gamepad, left ? 0 : 1, position, timestampInNs);
        }
    }

    /// <summary>
    /// Takes one axis: a trigger, or one of a stick's two, the other staying where it was.
    /// </summary>
    internal void OnGamepadAxisMotion(SDL_JoystickID deviceId, SDL_GamepadAxis axis, float value, ulong timestampInNs)
    {
        if (!_gamepads.TryGetValue(deviceId, out var gamepad))
        {
            return;
        }

        if (axis is SDL_GamepadAxis.LeftTrigger or SDL_GamepadAxis.RightTrigger)
        {
            var trigger = axis - SDL_GamepadAxis.LeftTrigger;

            if (gamepad.Triggers[trigger] != value)
            {
                gamepad.Triggers[trigger] = value;
                _triggerMotion[trigger].Raise(default, new(gamepad, value, timestampInNs));
            }

            return;
        }

        // LeftX, LeftY, RightX, RightY: the stick, then X or Y.
        var stick = (int)axis / 2;
        var position = gamepad.Sticks[stick];
        MoveStick(gamepad, stick, (int)axis % 2 == 0 ? position with { X = value } : position with { Y = value }, timestampInNs);
    }

    private void MoveStick(Gamepad gamepad, int stick, Vector2 position, ulong timestampInNs)
    {
        var before = ApplyDeadZone(gamepad.Sticks[stick]);
        gamepad.Sticks[stick] = position;
        var after = ApplyDeadZone(position);

        if (after != before)
        {
            _stickMotion[stick].Raise(default, new(gamepad, after, timestampInNs));
        }
    }

    private static Vector2 ApplyDeadZone(Vector2 position) => position.Length() < StickDeadZone ? Vector2.Zero : position;
}
