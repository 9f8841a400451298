namespace Lormezo;

/// <summary>
/// How a window starts out.
/// </summary>
public sealed record WindowConfig
{
    public string Title { get; init; } = string.Empty;

    /// <summary>
    /// Gets the windowed size; <see langword="null"/> gives <see cref="LormezoFactory.DefaultSize"/>.
    /// </summary>
    public Size<uint>? Size { get; init; }

    /// <summary>
    /// Gets the windowed position; <see langword="null"/> centers the window on its display.
    /// </summary>
    public WindowPosition? Position { get; init; }

    public bool Fullscreen { get; init; }

    /// <summary>
    /// Gets a value indicating whether the window is see-through where it draws nothing; only such a
    /// window takes a shape.
    /// </summary>
    public bool Transparent { get; init; }

    public bool InitiallyVisible { get; init; } = true;

    public bool AlwaysOnTop { get; init; }

    public WindowCloseBehavior CloseBehavior { get; init; }
}

/// <summary>
/// What closing a window does.
/// </summary>
public enum WindowCloseBehavior
{
    /// <summary>Asks the app to quit.</summary>
    QuitApp,

    /// <summary>Nothing; the game handles the close request itself.</summary>
    None,
}

/// <summary>
/// Where a window sits on the desktop, or <see cref="Centered"/> on its display.
/// </summary>
public readonly record struct WindowPosition(int SdlX, int SdlY)
{
    /// <summary>
    /// SDL_WINDOWPOS_CENTERED, which SDL reads as centered on the primary display.
    /// </summary>
    private const int SdlCentered = 0x2FFF0000;

    public static WindowPosition Centered { get; } = new(SdlCentered, SdlCentered);

    public bool IsCentered => SdlX == SdlCentered && SdlY == SdlCentered;
}
