using System.Numerics;

namespace Lormezo.Gpu;

/// <summary>
/// The four joints that move a skinned vertex, by their index in the skin, and the weight of each,
/// summing to 1.
/// </summary>
public readonly record struct SkinVertex(ushort Joint0, ushort Joint1, ushort Joint2, ushort Joint3, Vector4 Weights) : IVertexType;
