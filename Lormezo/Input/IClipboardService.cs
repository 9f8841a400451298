namespace Lormezo.Input;

/// <summary>
/// The system clipboard's text.
/// </summary>
public interface IClipboardService
{
    bool HasText { get; }

    /// <summary>
    /// Returns the clipboard's text, or "" where it holds none.
    /// </summary>
    string GetText();

    void SetText(string text);
}
