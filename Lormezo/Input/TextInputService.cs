namespace Lormezo.Input;

/// <summary>
/// Raises the text typed into a window through its handlers in order, lowest first; a handler
/// subscribed with a <see cref="ViewScope"/> hears only that scope's window.
/// </summary>
public sealed class TextInputService
{
    private readonly InputSubscriptions<TextInputEventArgs> _textInput = new();

    /// <summary>
    /// Raised at order 0 for every scope.
    /// </summary>
    public event InputEventHandler<TextInputEventArgs>? TextInput
    {
        add => _textInput.Add(value);
        remove => _textInput.Remove(value);
    }

    public void SubscribeTextInput(int order, InputEventHandler<TextInputEventArgs> handler) => _textInput.Subscribe(null, order, handler);

    public void SubscribeTextInput(ViewScope viewScope, int order, InputEventHandler<TextInputEventArgs> handler) =>
        _textInput.Subscribe(viewScope, order, handler);

    internal void OnTextInput(ViewScope viewScope, string text, ulong timestamp) =>
        _textInput.Raise(viewScope, new(viewScope, text, timestamp));
}
