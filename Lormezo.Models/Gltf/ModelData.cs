using System.Collections.Immutable;
using Lormezo.Gpu;

namespace Lormezo.Models.Gltf;

/// <summary>A fully loaded, GPU independent glTF scene.</summary>
/// <remarks>
/// <para>Nodes are stored in the order they are declared, each node carries its own parent index and
/// the parent first iteration order is stored in <see cref="ParentFirstOrder"/>.</para>
/// <para>Materials, meshes, images, skins, and animations are indexed exactly as they are in the
/// glTF document, every <c>*Index</c> field in the other records indexes
/// <see cref="Materials"/>, <see cref="Meshes"/>, <see cref="Images"/> or <see cref="Skins"/>.</para>
/// </remarks>
internal sealed record ModelData(
    ImmutableArray<ModelNode> Nodes,
    ImmutableArray<int> ParentFirstOrder,
    ImmutableArray<ModelScene> Scenes,
    int? DefaultScene,
    ImmutableArray<MeshData> Meshes,
    ImmutableArray<MaterialData> Materials,
    ImmutableArray<ReadOnlyMemory<byte>> Images,
    ImmutableArray<ModelSkin> Skins,
    ImmutableArray<ModelAnimation> Animations);

/// <summary>CPU side mesh data, one entry per Mesh object in the glTF document.</summary>
internal sealed record MeshData(string Name, ImmutableArray<PrimitiveData> Primitives);

/// <summary>CPU side geometry for a single primitive.</summary>
/// <param name="Skin"><c>null</c> when the primitive is not skinned.</param>
/// <param name="Indices16"><c>null</c> when the primitive is 32 bit indexed.</param>
/// <param name="Indices32"><c>null</c> when the primitive is 16 bit indexed.</param>
/// <param name="Material">
/// The index of the material, or <c>null</c> when the primitive does not specify a material.
/// </param>
/// <param name="MaxJoint">
/// For skinned primitives the highest joint index referenced by any vertex, 0 otherwise.
/// </param>
internal sealed record PrimitiveData(
    PositionTextureNormalVertex[] Vertices,
    SkinVertex[]? Skin,
    ushort[]? Indices16,
    uint[]? Indices32,
    int? Material,
    int MaxJoint);

/// <summary>CPU side material, the subset of the glTF pbrMetallicRoughness model that is rendered.</summary>
/// <param name="BaseColorImage">
/// The index into <see cref="ModelData.Images"/>, or <c>null</c> when no texture is bound.
/// </param>
/// <param name="AlphaCutoff">Threshold for <see cref="AlphaMode.Mask"/>.</param>
/// <param name="DoubleSided">When true back face culling is disabled.</param>
internal sealed record MaterialData(
    string Name,
    LinearColor BaseColorFactor,
    int? BaseColorImage,
    SamplerConfig BaseColorSampler,
    AlphaMode AlphaMode,
    float AlphaCutoff,
    bool DoubleSided);
