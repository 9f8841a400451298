using System.Diagnostics.CodeAnalysis;

namespace Lormezo.Models.Gltf;

/// <summary>
/// glTF texture reference.
/// </summary>
internal sealed record GltfTextureInfoDto
{
    public int? Index { get; init; }
    /// <summary>
    /// Null TexCoord selects TEXCOORD_0.
    /// </summary>
    public int? TexCoord { get; init; }
}
