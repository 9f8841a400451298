using System.Collections.Immutable;

namespace Lormezo.Models;

/// <summary>
/// A scene: its root nodes, and the nodes with a mesh under them in the order it draws them.
/// </summary>
public sealed record ModelScene(string Name, ImmutableArray<int> Nodes, ImmutableArray<int> MeshNodes);
