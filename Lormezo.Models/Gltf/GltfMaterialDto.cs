/*
 * Holds one glTF material; every nullable field stays null when not set.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lormezo.Models.Gltf;

/// <summary>
/// glTF material entry.
/// </summary>
internal sealed record GltfMaterialDto
{
    public string? Name { get; init; }
    public GltfPbrMetallicRoughnessDto? PbrMetallicRoughness { get; init; }
    public string? AlphaMode { get; init; }
    /// <summary>
    /// glTF applies this cutoff only when AlphaMode is MASK.
    /// </summary>
    public float? AlphaCutoff { get; init; }
    public bool? DoubleSided { get; init; }
}
