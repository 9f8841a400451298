using Lormezo.Content;
using Lormezo.Gpu;

namespace Lormezo;

/// <summary>
/// A window the app draws into and takes input from.
/// </summary>
/// <remarks>
/// <see cref="PixelSize"/> and <see cref="Scale"/> hold what the window reported at creation and at its
/// last resize or scale event, so they stay the same within a frame; the other members ask the window
/// itself.
/// </remarks>
public abstract class Window : IDisposable
{
    internal Window(ViewScope viewScope, LormezoFrameClock frameClock, PlatformInfo platformInfo, WindowCloseBehavior closeBehavior, ShortSize renderSize, float pixelDensity, float displayScale)
    {
        ViewScope = viewScope;
        FrameClock = frameClock;
        PlatformInfo = platformInfo;
        CloseBehavior = closeBehavior;
        PixelSize = renderSize;
        Scale = (pixelDensity, displayScale);
    }

    public ViewScope ViewScope { get; }

    internal WindowCloseBehavior CloseBehavior { get; }

    internal LormezoFrameClock FrameClock { get; }

    internal PlatformInfo PlatformInfo { get; }

    /// <summary>
    /// Gets the render size in pixels as of the last resize.
    /// </summary>
    public ShortSize PixelSize { get; private set; }

    /// <summary>
    /// Gets the pixel density and display scale as of the last scale change.
    /// </summary>
    public (float PixelDensity, float DisplayScale) Scale { get; private set; }

    /// <summary>
    /// Raised with the event's timestamp, in nanoseconds of app time, once <see cref="PixelSize"/> is
    /// refreshed.
    /// </summary>
    public event Action<ulong>? PixelSizeChanged;

    /// <summary>
    /// Raised with the event's timestamp, in nanoseconds of app time, once <see cref="Scale"/> is
    /// refreshed.
    /// </summary>
    public event Action<ulong>? ScaleChanged;

    public abstract float PixelDensity { get; }

    public abstract float DisplayScale { get; }

    public abstract Display Display { get; }

    public abstract ShortSize RenderSizeInPixels { get; }

    public abstract Size<uint> Size { get; set; }

    public abstract Vector2Int Position { get; set; }

    public abstract TextureFormat ColorTargetFormat { get; }

    public abstract bool MouseGrab { get; set; }

    public abstract bool WindowRelativeMouseMode { get; set; }

    public abstract bool AlwaysOnTop { get; set; }

    public abstract bool IsVisible { get; }

    public abstract bool IsRenderable { get; }

    public abstract bool Draggable { get; set; }

    internal abstract bool IsTextInputActive { get; }

    /// <summary>
    /// Waits for pending window changes to take effect; returns <see langword="false"/> if they did
    /// not in time.
    /// </summary>
    public abstract bool Sync();

    public abstract bool Show();

    public abstract bool Hide();

    public abstract bool Raise();

    public abstract bool Minimize();

    public abstract void SetHitTest(Func<Vector2Int, HitTestResult>? callback);

    public abstract void SetFullscreenBorderless(bool fullscreen);

    public abstract bool SetIcon(Image icon);

    /// <summary>
    /// Waits until the window can take a frame, and gets the texture to render it into.
    /// </summary>
    public abstract bool TryWaitAndAcquireSwapchainTexture(CommandBuffer commandBuffer, out SwapchainTexture swapchainTexture);

    /// <summary>
    /// Keeps only the pixels whose bits are set in <paramref name="shape"/> visible; needs a window
    /// created with <see cref="WindowConfig.Transparent"/>.
    /// </summary>
    public void SetShape(BitMask shape) => SetShapeCore(shape);

    public void ShowModalMessageBox(MessageBoxSeverity severity, string title, string message) =>
        ShowModalMessageBoxCore(severity, title, message);

    public FileDialogResult ShowModalOpenFileDialog(IReadOnlyList<FileDialogFilter> filters, string? defaultLocation, bool allowMany) =>
        ShowModalOpenFileDialogCore(filters, defaultLocation, allowMany);

    public FileDialogResult ShowModalSaveFileDialog(IReadOnlyList<FileDialogFilter> filters, string? defaultLocation) =>
        ShowModalSaveFileDialogCore(filters, defaultLocation);

    public abstract void Dispose();

    internal abstract void SetShapeCore(BitMask shape);

    internal abstract void ShowModalMessageBoxCore(MessageBoxSeverity severity, string title, string message);

    internal abstract FileDialogResult ShowModalOpenFileDialogCore(IReadOnlyList<FileDialogFilter> filters, string? defaultLocation, bool allowMany);

    internal abstract FileDialogResult ShowModalSaveFileDialogCore(IReadOnlyList<FileDialogFilter> filters, string? defaultLocation);

    internal abstract void StartTextInput();

    internal abstract void StopTextInput();

    internal void OnPixelSizeChanged(ulong timestamp)
    {
        PixelSize = RenderSizeInPixels;
        PixelSizeChanged?.Invoke(timestamp);
    }

    internal void OnScaleChanged(ulong timestamp)
    {
        Scale = (PixelDensity, DisplayScale);
        ScaleChanged?.Invoke(timestamp);
    }
}

/// <summary>
/// What the part of a window under a point does when pressed.
/// </summary>
public enum HitTestResult
{
    Normal,
    Draggable,
}
