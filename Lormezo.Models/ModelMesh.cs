using System.Collections.Immutable;
using Lormezo.Gpu;

namespace Lormezo.Models;

public sealed record ModelMesh(string Name, ImmutableArray<ModelPrimitive> Primitives);

/// <summary>
/// Triangles drawn with one material; <see cref="Skin"/> is null when the primitive is not skinned,
/// and <see cref="Material"/> indexes <see cref="Model.Materials"/>.
/// </summary>
public sealed record ModelPrimitive(
    GpuVertexBuffer<PositionTextureNormalVertex> Vertices,
    GpuVertexBuffer<SkinVertex>? Skin,
    GpuIndexBuffer Indices,
    int? Material);
