using XdlSharp;

namespace Lormezo;

/// <summary>
/// What the app knows of the platform it runs on.
/// </summary>
/// <param name="nativeLibArchitectureFolder">
/// The folder, under the app's, that holds the native libraries for this machine's architecture, or
/// <see langword="null"/> where none are loaded from a folder of the app's.
/// </param>
public sealed class PlatformInfo(string? nativeLibArchitectureFolder)
{
    public string? NativeLibArchitectureFolder { get; } = nativeLibArchitectureFolder;
}

/// <summary>
/// Identifies a display connected to the machine.
/// </summary>
public readonly record struct DisplayId(SDL_DisplayID SdlDisplayId);

/// <summary>
/// A display connected to the machine: its desktop bounds, the part of them windows may use, and its
/// scales.
/// </summary>
public sealed record Display(DisplayId Id, Rectangle Bounds, Rectangle UsableBounds, float PixelDensity, float ContentScale);

/// <summary>
/// Lists the displays connected to the machine.
/// </summary>
public interface IDisplayService
{
    Display GetPrimaryDisplay();

    IReadOnlyList<Display> GetDisplays();
}

/// <summary>
/// The colour theme the user chose for the system.
/// </summary>
public enum SystemTheme
{
    Unknown,
    Light,
    Dark,
}

/// <summary>
/// A language, with the country it is spoken in where the user named one.
/// </summary>
public sealed record Locale(string Language, string? Country);

public delegate void SystemThemeChangedHandler(SystemTheme theme);

public delegate void PreferredLocalesChangedHandler(IReadOnlyList<Locale> locales);

/// <summary>
/// The user's system-wide settings an app follows.
/// </summary>
public interface IPlatformSettings
{
    SystemTheme Theme { get; }

    event SystemThemeChangedHandler? ThemeChanged;

    /// <summary>
    /// Returns the user's languages, the most preferred first.
    /// </summary>
    IReadOnlyList<Locale> GetPreferredLocales();

    event PreferredLocalesChangedHandler? PreferredLocalesChanged;
}

/// <summary>
/// Delivers the platform's pending events, such as window resizes, once a frame.
/// </summary>
public interface IEventSource
{
    void Process();
}

/// <summary>
/// Makes the windows an app shows.
/// </summary>
public interface IWindowFactory
{
    Window CreateWindow(ViewScope viewScope, Gpu.GpuDevice gpuDevice, LormezoFrameClock frameClock, WindowConfig config, PlatformInfo platformInfo);
}
