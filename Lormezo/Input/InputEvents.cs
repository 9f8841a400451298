using System.Numerics;
using XdlSharp;

namespace Lormezo.Input;

public delegate void InputEventHandler<T>(T e);

public delegate void GamepadConnectionEventHandler(Gamepad gamepad);

/// <summary>
/// A key going down or up on keyboard <paramref name="KeyboardId"/>, in the window of
/// <paramref name="ViewScope"/>, at <paramref name="TimestampInNs"/> nanoseconds of app time.
/// </summary>
public readonly record struct KeyEventArgs(ViewScope ViewScope, SDL_KeyboardID KeyboardId, Scancode Scancode, VirtualKey VirtualKey, ulong TimestampInNs);

/// <summary>
/// Where a stick now counts as being, each axis from -1 to 1: (0, 0) inside the dead zone.
/// </summary>
public readonly record struct GamepadStickEventArgs(Gamepad Gamepad, Vector2 Position, ulong TimestampInNs);

/// <summary>
/// How far a trigger is now pulled, from 0 to 1.
/// </summary>
public readonly record struct GamepadTriggerEventArgs(Gamepad Gamepad, float Value, ulong TimestampInNs);

public readonly record struct GamepadButtonEventArgs(Gamepad Gamepad, GamepadButton Button, ulong TimestampInNs);

/// <summary>
/// A mouse button going down or up at <paramref name="Position"/>, in window coordinates of
/// <paramref name="ViewScope"/>'s window.
/// </summary>
public readonly record struct MouseButtonEventArgs(ViewScope ViewScope, MouseButton Button, Vector2 Position, ulong TimestampInNs);

/// <summary>
/// The mouse wheel turned by <paramref name="Delta"/> with the mouse at <paramref name="Position"/>.
/// </summary>
public readonly record struct MouseWheelEventArgs(ViewScope ViewScope, Vector2 Delta, Vector2 Position, ulong TimestampInNs);

/// <summary>
/// Text typed into <paramref name="ViewScope"/>'s window.
/// </summary>
public readonly record struct TextInputEventArgs(ViewScope ViewScope, string Text, ulong TimestampInNs);

/// <summary>
/// The handlers of one input event, called by order, lowest first, ties in the order they subscribed;
/// a handler subscribed with a <see cref="ViewScope"/> is called only for that scope's events.
/// </summary>
internal sealed class InputSubscriptions<T>
{
    /// <summary>
    /// Replaced, never changed, so a handler that subscribes or unsubscribes while an event is raised
    /// takes effect from the next event.
    /// </summary>
    private Subscription[] _subscriptions = [];

    /// <summary>
    /// Adds a handler through the event, at order 0 for every scope; <see langword="null"/> is ignored,
    /// as a delegate would.
    /// </summary>
    public void Add(InputEventHandler<T>? handler)
    {
        if (handler is not null)
        {
            Subscribe(null, 0, handler);
        }
    }

    /// <summary>
    /// Removes the handler's last subscription for every scope, as a delegate would.
    /// </summary>
    public void Remove(InputEventHandler<T>? handler)
    {
        var index = Array.FindLastIndex(_subscriptions, s => s.ViewScope is null && s.Handler.Equals(handler));

        if (index >= 0)
        {
            _subscriptions = [.. _subscriptions[..index], .. _subscriptions[(index + 1)..]];
        }
    }

    public void Subscribe(ViewScope? viewScope, int order, InputEventHandler<T> handler)
    {
        ArgumentNullException.ThrowIfNull(handler);
        // After every subscription of the same order, so ties keep the order they subscribed in.
        var index = Array.FindLastIndex(_subscriptions, s => s.Order <= order) + 1;
        _subscriptions = [.. _subscriptions[..index], new(viewScope, order, handler), .. _subscriptions[index..]];
    }

    public void Raise(ViewScope viewScope, T e)
    {
        foreach (var subscription in _subscriptions)
        {
            if (subscription.ViewScope is not { } scope || scope == viewScope)
            {
                subscription.Handler(e);
            }
        }
    }

    private readonly record struct Subscription(ViewScope? ViewScope, int Order, InputEventHandler<T> Handler);
}
