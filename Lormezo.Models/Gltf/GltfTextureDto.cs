using System.Diagnostics.CodeAnalysis;

namespace Lormezo.Models.Gltf;

/// <summary>
/// glTF texture entry.
/// </summary>
internal sealed record GltfTextureDto
{
    /// <summary>
    /// Source indexes images. Null Sampler means repeat wrapping with automatic filtering.
    /// </summary>
    public int? Sampler { get; init; }
    public int? Source { get; init; }
}
