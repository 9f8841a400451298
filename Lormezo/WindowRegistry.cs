using System.Diagnostics.CodeAnalysis;

namespace Lormezo;

/// <summary>
/// The app's open windows, by the <see cref="ViewScope"/> each one shows.
/// </summary>
public sealed class WindowRegistry
{
    private readonly Dictionary<ViewScope, Window> _windows = [];

    public IReadOnlyCollection<Window> Windows => _windows.Values;

    public bool TryGetWindow(ViewScope viewScope, [MaybeNullWhen(false)] out Window window) =>
        _windows.TryGetValue(viewScope, out window);

    internal void Add(Window window) => _windows.Add(window.ViewScope, window);
}
