using Lormezo.Gpu;

namespace Lormezo.Models;

/// <summary>
/// The base colour of a surface, its factor multiplying the texture's texels, and how it blends.
/// </summary>
public sealed record ModelMaterial(
    string Name,
    LinearColor BaseColorFactor,
    ModelTexture? BaseColorTexture,
    AlphaMode AlphaMode,
    float AlphaCutoff,
    bool DoubleSided);
