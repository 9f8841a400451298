using System.Diagnostics.CodeAnalysis;

namespace Lormezo.Models.Gltf;

/// <summary>
/// glTF animation sample source.
/// </summary>
internal sealed record GltfAnimationSamplerDto
{
    /// <summary>
    /// Input and Output are accessor indices. A null Interpolation is read as LINEAR by glTF.
    /// </summary>
    public int? Input { get; init; }
    public string? Interpolation { get; init; }
    public int? Output { get; init; }
}
