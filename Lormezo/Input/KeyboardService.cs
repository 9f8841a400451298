using XdlSharp;

namespace Lormezo.Input;

/// <summary>
/// Tells a game of keys going down and up. A lower order is called first; a handler subscribed with a
/// <see cref="ViewScope"/> hears only the keys of that scope's window.
/// </summary>
public interface IKeyboardService
{
    event InputEventHandler<KeyEventArgs>? KeyDown;

    event InputEventHandler<KeyEventArgs>? KeyUp;

    void SubscribeKeyDown(int order, InputEventHandler<KeyEventArgs> handler);

    void SubscribeKeyUp(int order, InputEventHandler<KeyEventArgs> handler);

    void SubscribeKeyDown(ViewScope viewScope, int order, InputEventHandler<KeyEventArgs> handler);

    void SubscribeKeyUp(ViewScope viewScope, int order, InputEventHandler<KeyEventArgs> handler);
}

/// <summary>
/// The keyboard service: it raises each key event through its handlers in order, keeps which keys are
/// held on each keyboard, and asks the app to quit on Alt+F4.
/// </summary>
public sealed class KeyboardService(AppControl appControl) : IKeyboardService
{
    private readonly InputSubscriptions<KeyEventArgs> _keyDown = new();
    private readonly InputSubscriptions<KeyEventArgs> _keyUp = new();
    private readonly Dictionary<SDL_KeyboardID, HashSet<Scancode>> _heldKeys = [];

    /// <summary>
    /// Raised at order 0 for every scope.
    /// </summary>
    public event InputEventHandler<KeyEventArgs>? KeyDown
    {
        add => _keyDown.Add(value);
        remove => _keyDown.Remove(value);
    }

    /// <inheritdoc cref="KeyDown" />
    public event InputEventHandler<KeyEventArgs>? KeyUp
    {
        add => _keyUp.Add(value);
        remove => _keyUp.Remove(value);
    }

    public void SubscribeKeyDown(int order, InputEventHandler<KeyEventArgs> handler) => _keyDown.Subscribe(null, order, handler);

    public void SubscribeKeyUp(int order, InputEventHandler<KeyEventArgs> handler) => _keyUp.Subscribe(null, order, handler);

    public void SubscribeKeyDown(ViewScope viewScope, int order, InputEventHandler<KeyEventArgs> handler) =>
        _keyDown.Subscribe(viewScope, order, handler);

    public void SubscribeKeyUp(ViewScope viewScope, int order, InputEventHandler<KeyEventArgs> handler) =>
        _keyUp.Subscribe(viewScope, order, handler);

    /// <summary>
    /// Takes a key of <paramref name="keyboardId"/> going down or up in <paramref name="viewScope"/>'s
    /// window, as SDL reports it, and raises <see cref="KeyDown"/> or <see cref="KeyUp"/>.
    /// </summary>
    internal void OnKeyEvent(ViewScope viewScope, SDL_KeyboardID keyboardId, Scancode scancode, VirtualKey virtualKey, bool pressed, ulong timestamp)
    {
        if (!_heldKeys.TryGetValue(keyboardId, out var heldKeys))
        {
            _heldKeys[keyboardId] = heldKeys = [];
        }

        if (pressed)
        {
            heldKeys.Add(scancode);
        }
        else
        {
            heldKeys.Remove(scancode);
        }

        (pressed ? _keyDown : _keyUp).Raise(viewScope, new(viewScope, keyboardId, scancode, virtualKey, timestamp));

        // Alt is held on the same keyboard as F4, so two people at two keyboards never quit by chance.
        if (pressed && scancode is Scancode.SDL_SCANCODE_F4 &&
            (heldKeys.Contains(Scancode.SDL_SCANCODE_LALT) || heldKeys.Contains(Scancode.SDL_SCANCODE_RALT)))
        {
            appControl.RequestQuit();
        }
    }
}
