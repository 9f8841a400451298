using System.Numerics;

namespace Lormezo.Input;

/// <summary>
/// The mouse service: it keeps where the mouse is over each scope's window and raises its button and
/// wheel events through their handlers in order, lowest first; a handler subscribed with a
/// <see cref="ViewScope"/> hears only that scope's window.
/// </summary>
public sealed class MouseService
{
    private readonly InputSubscriptions<MouseButtonEventArgs> _buttonDown = new();
    private readonly InputSubscriptions<MouseButtonEventArgs> _buttonUp = new();
    private readonly InputSubscriptions<MouseWheelEventArgs> _wheel = new();
    private readonly Dictionary<ViewScope, Vector2> _positions = [];

    /// <summary>
    /// Raised at order 0 for every scope.
    /// </summary>
    public event InputEventHandler<MouseButtonEventArgs>? ButtonDown
    {
        add => _buttonDown.Add(value);
        remove => _buttonDown.Remove(value);
    }

    /// <inheritdoc cref="ButtonDown" />
    public event InputEventHandler<MouseButtonEventArgs>? ButtonUp
    {
        add => _buttonUp.Add(value);
        remove => _buttonUp.Remove(value);
    }

    /// <inheritdoc cref="ButtonDown" />
    public event InputEventHandler<MouseWheelEventArgs>? Wheel
    {
        add => _wheel.Add(value);
        remove => _wheel.Remove(value);
    }

    public void SubscribeButtonDown(int order, InputEventHandler<MouseButtonEventArgs> handler) => _buttonDown.Subscribe(null, order, handler);

    public void SubscribeButtonUp(int order, InputEventHandler<MouseButtonEventArgs> handler) => _buttonUp.Subscribe(null, order, handler);

    public void SubscribeWheel(int order, InputEventHandler<MouseWheelEventArgs> handler) => _wheel.Subscribe(null, order, handler);

    public void SubscribeButtonDown(ViewScope viewScope, int order, InputEventHandler<MouseButtonEventArgs> handler) =>
        _buttonDown.Subscribe(viewScope, order, handler);

    public void SubscribeButtonUp(ViewScope viewScope, int order, InputEventHandler<MouseButtonEventArgs> handler) =>
        _buttonUp.Subscribe(viewScope, order, handler);

    public void SubscribeWheel(ViewScope viewScope, int order, InputEventHandler<MouseWheelEventArgs> handler) =>
        _wheel.Subscribe(viewScope, order, handler);

    /// <summary>
    /// Gets where the mouse is over <paramref name="viewScope"/>'s window, in window coordinates, or
    /// <see langword="null"/> while it is not over it.
    /// </summary>
    public Vector2? GetPosition(ViewScope viewScope) => _positions.TryGetValue(viewScope, out var position) ? position : null;

    internal void OnMotion(ViewScope viewScope, Vector2 position) => _positions[viewScope] = position;

    internal void OnLeave(ViewScope viewScope) => _positions.Remove(viewScope);

    internal void OnButtonEvent(ViewScope viewScope, MouseButton button, bool pressed, Vector2 position, ulong timestamp)
    {
        OnMotion(viewScope, position);
        (pressed ? _buttonDown : _buttonUp).Raise(viewScope, new(viewScope, button, position, timestamp));
    }

    internal void OnWheel(ViewScope viewScope, Vector2 delta, Vector2 position, ulong timestamp)
    {
        OnMotion(viewScope, position);
        _wheel.Raise(viewScope, new(viewScope, delta, position, timestamp));
    }
}
