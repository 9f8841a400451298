// Stand-in for the SDL3 binding XdlSharp: the SDL video, pixel and SDL_ttf declarations Lormezo
// uses.
namespace XdlSharp;

public enum SDL_DisplayID : uint { }

public enum SDL_PixelFormat : uint
{
    SDL_PIXELFORMAT_ABGR8888 = 0x16762004u,
}

public struct TTF_Font;
