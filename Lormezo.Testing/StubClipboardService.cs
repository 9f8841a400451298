using System;

using Lormezo.Input;

namespace Lormezo.Testing;

/// <summary>An in-memory clipboard service for headless text-input tests.</summary>
internal sealed class StubClipboardService : IClipboardService
{
    /// <summary>
    /// Starts empty, so HasText is false until non-empty text is set; setting "" empties it again.
    /// </summary>
    private string _text = "";

    /// <inheritdoc />
    public bool HasText => _text.Length > 0;

    /// <inheritdoc />
    public string GetText() => _text;

    /// <inheritdoc />
    public void SetText(string text)
    {
        ArgumentNullException.ThrowIfNull(text);
        _text = text;
    }
}
