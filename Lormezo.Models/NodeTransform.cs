using System.Numerics;

namespace Lormezo.Models;

/// <summary>
/// The local transform of a <see cref="ModelNode"/> relative to its parent. The rotation is a unit quaternion
/// stored in XYZW order.
/// </summary>
public readonly record struct NodeTransform(Vector3 Translation, Quaternion Rotation, Vector3 Scale)
{
    /// <summary>
    /// The transform that doesn't change a node's parent's space.
    /// </summary>
    public static NodeTransform Identity { get; } = new(Vector3.Zero, Quaternion.Identity, Vector3.One);

    /// <summary>
    /// The transform as a matrix. In the row-vector convention of System.Numerics the matrix transforms a
    /// point as <c>point * matrix</c>; the scale is applied first, then the rotation, then the translation.
    /// </summary>
    public Matrix4x4 ToMatrix() =>
        Matrix4x4.CreateScale(Scale) *
        Matrix4x4.CreateFromQuaternion(Rotation) *
        Matrix4x4.CreateTranslation(Translation);
}
