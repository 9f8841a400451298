/*
 * Plain records that mirror glTF JSON objects: scenes, nodes, meshes and their primitives, skins
 * and animations. Every property is nullable, so a member left out of the source stays null rather
 * than taking a default. Integer properties are indices into the document's top-level arrays, such
 * as nodes, meshes, accessors and materials, not embedded objects.
 */
#pragma warning disable SA1649 // File name should match first type name

namespace Lormezo.Models.Gltf;

internal sealed record GltfSceneDto
{
    public string? Name { get; init; }
    public int[]? Nodes { get; init; }
}

internal sealed record GltfNodeDto
{
    public string? Name { get; init; }
    public int[]? Children { get; init; }
    /// <summary>
    /// In glTF a node carries either a 16-value matrix or separate translation, rotation and scale
    /// arrays.
    /// </summary>
    public float[]? Matrix { get; init; }
    public float[]? Translation { get; init; }
    public float[]? Rotation { get; init; }
    public float[]? Scale { get; init; }
    public int? Mesh { get; init; }
    public int? Skin { get; init; }
}

internal sealed record GltfMeshDto
{
    public string? Name { get; init; }
    public GltfPrimitiveDto[]? Primitives { get; init; }
}

internal sealed record GltfPrimitiveDto
{
    public Dictionary<string, int>? Attributes { get; init; }
    public int? Indices { get; init; }
    public int? Material { get; init; }
    public int? Mode { get; init; }
    /// <summary>
    /// Each entry is one morph target, mapping attribute names to accessor indices just as
    /// Attributes does.
    /// </summary>
    public Dictionary<string, int>[]? Targets { get; init; }
}

internal sealed record GltfSkinDto
{
    public string? Name { get; init; }
    public int? InverseBindMatrices { get; init; }
    public int? Skeleton { get; init; }
    public int[]? Joints { get; init; }
}

internal sealed record GltfAnimationDto
{
    public string? Name { get; init; }
    public GltfAnimationChannelDto[]? Channels { get; init; }
    public GltfAnimationSamplerDto[]? Samplers { get; init; }
}

internal sealed record GltfAnimationChannelDto
{
    public int? Sampler { get; init; }
    public GltfAnimationTargetDto? Target { get; init; }
}

internal sealed record GltfAnimationTargetDto
{
    public int? Node { get; init; }
    /// <summary>
    /// The glTF name of the node property this channel drives.
    /// </summary>
    public string? Path { get; init; }
}
