namespace Lormezo;

/// <summary>
/// How serious what a message box tells is.
/// </summary>
public enum MessageBoxSeverity
{
    Error,
    Warning,
    Information,
}

/// <summary>
/// A kind of file a file dialog offers, by name and file pattern, such as "Images" and "png;jpg".
/// </summary>
public sealed record FileDialogFilter(string Name, string Pattern);

/// <summary>
/// What a file dialog returned: the chosen paths, or why there are none.
/// </summary>
public sealed record FileDialogResult(IReadOnlyList<string> Paths, string? Error)
{
    public static FileDialogResult Failed(string error) => new([], error);
}
