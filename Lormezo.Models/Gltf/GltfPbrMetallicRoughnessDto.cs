using System.Diagnostics.CodeAnalysis;

namespace Lormezo.Models.Gltf;

/// <summary>
/// glTF PBR metallic-roughness material block.
/// </summary>
internal sealed record GltfPbrMetallicRoughnessDto
{
    /// <summary>
    /// RGBA as four linear factors; absent means all ones.
    /// </summary>
    public float[]? BaseColorFactor { get; init; }
    public GltfTextureInfoDto? BaseColorTexture { get; init; }
}
