using System.Collections.Immutable;
using System.Numerics;

namespace Lormezo.Models;

/// <summary>
/// A group of nodes used together to deform a mesh. The joints must be nodes of the <see cref="ModelScene"/>
/// the skin is used in.
/// </summary>
public sealed record ModelSkin(
    string Name,
    ImmutableArray<int> Joints,
    ImmutableArray<Matrix4x4> InverseBindMatrices,
    int? Skeleton);
