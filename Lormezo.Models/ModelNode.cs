using System.Collections.Immutable;

namespace Lormezo.Models;

/// <summary>
/// A node of the model's hierarchy, with its rest transform relative to its <see cref="Parent"/>, and
/// the indices of the mesh it draws and the skin that deforms that mesh.
/// </summary>
public sealed record ModelNode(
    string Name,
    int? Parent,
    ImmutableArray<int> Children,
    NodeTransform Transform,
    int? Mesh,
    int? Skin);
