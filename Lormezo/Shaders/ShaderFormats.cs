namespace Lormezo.Shaders;

/// <summary>
/// The shader formats a GPU device takes, one flag a format, as SDL_GPUShaderFormat sets them.
/// </summary>
public readonly record struct ShaderFormats(uint Flags);
