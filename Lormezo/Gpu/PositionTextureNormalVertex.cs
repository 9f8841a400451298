using System.Numerics;

namespace Lormezo.Gpu;

/// <summary>
/// A vertex with a position, a texture coordinate and a unit normal.
/// </summary>
public readonly record struct PositionTextureNormalVertex(Vector3 Position, Vector2 TextureCoordinate, Vector3 Normal) : IVertexType;
