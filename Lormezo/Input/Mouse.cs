using Lormezo.Content;
using XdlSharp;

namespace Lormezo.Input;

/// <summary>
/// A mouse button, with SDL's values.
/// </summary>
public enum MouseButton
{
    Left = 1,
    Middle,
    Right,
    X1,
    X2,
}

/// <summary>
/// A cursor shape the system draws, with SDL's values.
/// </summary>
public enum SystemCursor
{
    Default,
    Text,
    Wait,
    Crosshair,
    Progress,
    NwseResize,
    NeswResize,
    EwResize,
    NsResize,
    Move,
    NotAllowed,
    Pointer,
    NwResize,
    NResize,
    NeResize,
    EResize,
    SeResize,
    SResize,
    SwResize,
    WResize,
}

/// <summary>
/// One image of an animated cursor and how long it shows before the next.
/// </summary>
public readonly record struct CursorFrame(Image Image, TimeSpan Duration);

/// <summary>
/// Makes cursors and sets the one shown over the app's windows.
/// </summary>
public interface ICursorService
{
    bool IsCursorVisible { get; set; }

    Cursor CreateSystemCursor(SystemCursor shape);

    /// <param name="hotspot">The pixel of <paramref name="image"/> that points.</param>
    Cursor CreateCursor(Image image, Vector2Int hotspot);

    /// <summary>
    /// Makes a cursor that shows <paramref name="frames"/> in turn, each the first one's size.
    /// </summary>
    Cursor CreateCursor(ReadOnlySpan<CursorFrame> frames, Vector2Int hotspot);

    /// <summary>
    /// Shows <paramref name="cursor"/>, which this service made.
    /// </summary>
    void SetCursor(Cursor cursor);

    /// <summary>
    /// Shows the system's default cursor again.
    /// </summary>
    void ResetCursor();
}

/// <summary>
/// Destroys the cursors it made.
/// </summary>
internal interface ICursorOwner
{
    void Destroy(Cursor cursor);
}

/// <summary>
/// A cursor a cursor service made, destroyed by it on <see cref="Dispose"/> or when the service is
/// disposed.
/// </summary>
public sealed class Cursor : IDisposable
{
    internal Cursor(ICursorOwner owner, Pointer<SDL_Cursor> handle)
    {
        Owner = owner;
        Handle = handle;
    }

    internal ICursorOwner Owner { get; }

    /// <summary>
    /// Gets the native cursor; the null pointer once destroyed.
    /// </summary>
    internal Pointer<SDL_Cursor> Handle { get; private set; }

    internal bool IsDisposed => Handle.IsNull;

    /// <summary>
    /// Marks the cursor destroyed; its owner calls this as it destroys it.
    /// </summary>
    internal void Invalidate() => Handle = default;

    public void Dispose() => Owner.Destroy(this);
}

/// <summary>
/// What every cursor service checks of the cursors it is asked to make.
/// </summary>
internal static class CursorService
{
    /// <summary>
    /// Checks that <paramref name="frames"/> make a cursor: one frame at least, each the first one's
    /// size, with <paramref name="hotspot"/> inside it and no negative duration. Returns each frame's
    /// duration in whole milliseconds, as SDL takes them.
    /// </summary>
    internal static uint[] GetFrameDurations(ReadOnlySpan<CursorFrame> frames, Vector2Int hotspot)
    {
        if (frames.IsEmpty)
        {
            throw new ArgumentException("A cursor needs a frame.", nameof(frames));
        }

        var size = frames[0].Image.Size;

        if (hotspot.X < 0 || hotspot.Y < 0 || hotspot.X >= size.Width || hotspot.Y >= size.Height)
        {
            throw new ArgumentOutOfRangeException(nameof(hotspot), hotspot, "The hotspot lies outside the cursor's image.");
        }

        var durations = new uint[frames.Length];

        for (var i = 0; i < frames.Length; i++)
        {
            if (frames[i].Image.Size != size)
            {
                throw new ArgumentException("Every frame of a cursor is the first frame's size.", nameof(frames));
            }

            if (frames[i].Duration < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(frames), frames[i].Duration, "A frame's duration is negative.");
            }

            durations[i] = checked((uint)frames[i].Duration.TotalMilliseconds);
        }

        return durations;
    }
}
