using XdlSharp;

namespace Lormezo;

/// <summary>
/// Makes the native objects an app runs on.
/// </summary>
public sealed class LormezoFactory
{
    /// <summary>
    /// The size of a window whose <see cref="WindowConfig"/> sets none.
    /// </summary>
    public static readonly Size<uint> DefaultSize = new(800, 600);

    /// <summary>
    /// Starts SDL's video once more; each caller lets go of it again with SDL_QuitSubSystem.
    /// </summary>
    internal static void InitVideo()
    {
        if (!Xdl.SDL_InitSubSystem(SDL_InitFlags.SDL_INIT_VIDEO))
        {
            throw new LormezoInitializationException(
                $"SDL could not start its video ({SdlError.GetError()}); without a display, set SDL_VIDEODRIVER=offscreen.");
        }
    }

    /// <summary>
    /// Makes an SDL window that no GPU device claims, and the window <paramref name="createWindow"/>
    /// makes over it from the SDL window and its id. That window destroys the SDL window and lets go
    /// of SDL's video when it is disposed.
    /// </summary>
    internal Window CreateUnclaimedWindow(SdlWindowParameters parameters, Func<Pointer<SDL_Window>, SDL_WindowID, Window> createWindow)
    {
        InitVideo();
        var sdlWindow = Xdl.SDL_CreateWindow(parameters.Title, (int)parameters.Width, (int)parameters.Height, parameters.Flags);

        if (sdlWindow.IsNull)
        {
            var error = SdlError.GetError();
            Xdl.SDL_QuitSubSystem(SDL_InitFlags.SDL_INIT_VIDEO);
            throw new LormezoInitializationException("SDL could not create a window: " + error);
        }

        return createWindow(sdlWindow, Xdl.SDL_GetWindowID(sdlWindow));
    }
}

/// <summary>
/// What an SDL window is made with: its title, size in window coordinates and flags.
/// </summary>
internal readonly record struct SdlWindowParameters(string Title, uint Width, uint Height, SDL_WindowFlags Flags);
