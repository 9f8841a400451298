using System.Diagnostics.CodeAnalysis;

namespace Lormezo.Models.Gltf;

/// <summary>
/// glTF texture sampler block.
/// </summary>
internal sealed record GltfSamplerDto
{
    /// <summary>
    /// These hold the numeric sampler enums that glTF takes from OpenGL.
    /// </summary>
    public int? MagFilter { get; init; }
    public int? MinFilter { get; init; }
    public int? WrapS { get; init; }
    public int? WrapT { get; init; }
}
