// Stand-in for the SDL3 binding XdlSharp: the SDL_mixer handle declarations Lormezo uses.
namespace XdlSharp;

public struct MIX_Audio;

public struct MIX_Track;
