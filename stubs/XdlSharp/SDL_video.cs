// Stand-in for the SDL3 binding XdlSharp: the SDL video, surface, pixel, error and SDL_ttf
// declarations Lormezo uses. The calls hand on to SDL3 (ppy.SDL3-CS); SDL_image is not in it, so
// IMG_SavePNG saves through SDL3's own SDL_SavePNG.
using System.Text;
using N = SDL;

namespace XdlSharp;

public enum SDL_DisplayID : uint { }

public enum SDL_WindowID : uint { }

public enum SDL_PixelFormat : uint
{
    SDL_PIXELFORMAT_ARGB8888 = 0x16362004u,
    SDL_PIXELFORMAT_ABGR8888 = 0x16762004u,
}

[Flags]
public enum SDL_InitFlags : uint
{
    SDL_INIT_VIDEO = 0x20u,
}

[Flags]
public enum SDL_WindowFlags : ulong
{
    Hidden = 0x8,
}

public struct SDL_Window;

public struct SDL_Surface;

public struct TTF_Font;

public static unsafe partial class Xdl
{
    public static bool SDL_InitSubSystem(SDL_InitFlags flags) => N.SDL3.SDL_InitSubSystem((N.SDL_InitFlags)flags);

    public static void SDL_QuitSubSystem(SDL_InitFlags flags) => N.SDL3.SDL_QuitSubSystem((N.SDL_InitFlags)flags);

    public static Pointer<SDL_Window> SDL_CreateWindow(string title, int w, int h, SDL_WindowFlags flags) =>
        (SDL_Window*)N.SDL3.SDL_CreateWindow(title, w, h, (N.SDL_WindowFlags)flags);

    public static void SDL_DestroyWindow(Pointer<SDL_Window> window) => N.SDL3.SDL_DestroyWindow(window.As<N.SDL_Window>());

    public static SDL_WindowID SDL_GetWindowID(Pointer<SDL_Window> window) => (SDL_WindowID)N.SDL3.SDL_GetWindowID(window.As<N.SDL_Window>());

    public static bool SDL_GetWindowSize(Pointer<SDL_Window> window, out int w, out int h)
    {
        fixed (int* width = &w, height = &h)
        {
            return N.SDL3.SDL_GetWindowSize(window.As<N.SDL_Window>(), width, height);
        }
    }

    public static bool SDL_SetWindowSize(Pointer<SDL_Window> window, int w, int h) => N.SDL3.SDL_SetWindowSize(window.As<N.SDL_Window>(), w, h);

    public static bool SDL_GetWindowSizeInPixels(Pointer<SDL_Window> window, out int w, out int h)
    {
        fixed (int* width = &w, height = &h)
        {
            return N.SDL3.SDL_GetWindowSizeInPixels(window.As<N.SDL_Window>(), width, height);
        }
    }

    public static bool SDL_GetWindowPosition(Pointer<SDL_Window> window, out int x, out int y)
    {
        fixed (int* left = &x, top = &y)
        {
            return N.SDL3.SDL_GetWindowPosition(window.As<N.SDL_Window>(), left, top);
        }
    }

    public static bool SDL_SetWindowPosition(Pointer<SDL_Window> window, int x, int y) => N.SDL3.SDL_SetWindowPosition(window.As<N.SDL_Window>(), x, y);

    public static bool SDL_SyncWindow(Pointer<SDL_Window> window) => N.SDL3.SDL_SyncWindow(window.As<N.SDL_Window>());

    public static float SDL_GetWindowPixelDensity(Pointer<SDL_Window> window) => N.SDL3.SDL_GetWindowPixelDensity(window.As<N.SDL_Window>());

    public static float SDL_GetWindowDisplayScale(Pointer<SDL_Window> window) => N.SDL3.SDL_GetWindowDisplayScale(window.As<N.SDL_Window>());

    public static SDL_DisplayID SDL_GetDisplayForWindow(Pointer<SDL_Window> window) => (SDL_DisplayID)N.SDL3.SDL_GetDisplayForWindow(window.As<N.SDL_Window>());

    public static bool SDL_GetDisplayBounds(SDL_DisplayID displayID, out SDL_Rect rect)
    {
        fixed (SDL_Rect* bounds = &rect)
        {
            return N.SDL3.SDL_GetDisplayBounds((N.SDL_DisplayID)displayID, (N.SDL_Rect*)bounds);
        }
    }

    public static bool SDL_GetDisplayUsableBounds(SDL_DisplayID displayID, out SDL_Rect rect)
    {
        fixed (SDL_Rect* bounds = &rect)
        {
            return N.SDL3.SDL_GetDisplayUsableBounds((N.SDL_DisplayID)displayID, (N.SDL_Rect*)bounds);
        }
    }

    public static float SDL_GetDisplayContentScale(SDL_DisplayID displayID) => N.SDL3.SDL_GetDisplayContentScale((N.SDL_DisplayID)displayID);

    /// <summary>
    /// Makes a surface over <paramref name="pixels"/>, which it references without copying.
    /// </summary>
    public static Pointer<SDL_Surface> SDL_CreateSurfaceFrom(int width, int height, SDL_PixelFormat format, nint pixels, int pitch) =>
        (SDL_Surface*)N.SDL3.SDL_CreateSurfaceFrom(width, height, (N.SDL_PixelFormat)format, pixels, pitch);

    public static void SDL_DestroySurface(Pointer<SDL_Surface> surface) => N.SDL3.SDL_DestroySurface(surface.As<N.SDL_Surface>());

    /// <param name="file">The path, as null-terminated UTF-8.</param>
    public static bool IMG_SavePNG(Pointer<SDL_Surface> surface, ReadOnlySpan<byte> file)
    {
        fixed (byte* path = file)
        {
            return N.SDL3.SDL_SavePNG(surface.As<N.SDL_Surface>(), path);
        }
    }
}

/// <summary>
/// SDL's message for the last error on this thread.
/// </summary>
public static class SdlError
{
    public static string GetError() => N.SDL3.SDL_GetError() ?? string.Empty;
}

/// <summary>
/// A string as null-terminated UTF-8, for the SDL calls that take one.
/// </summary>
public sealed class NullTerminatedUtf8(string value) : IDisposable
{
    private readonly byte[] _bytes = Encoding.UTF8.GetBytes(value + '\0');

    public ReadOnlySpan<byte> Span => _bytes;

    public void Dispose()
    {
    }
}
