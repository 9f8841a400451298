using System.Numerics;

namespace Lormezo.Models;

/// <summary>
/// The local transform of each node of a model, starting at the rest pose, that animations change.
/// </summary>
public sealed class ModelPose
{
    private readonly Model _model;
    private readonly NodeTransform[] _transforms;

    internal ModelPose(Model model)
    {
        _model = model;
        _transforms = new NodeTransform[model.Nodes.Length];
        Reset();
    }

    internal void Reset()
    {
        for (var node = 0; node < _transforms.Length; node++)
            _transforms[node] = _model.Nodes[node].Transform;
    }

    /// <summary>
    /// Sets each part a channel of <paramref name="animation"/> targets to its value at
    /// <paramref name="time"/> seconds.
    /// </summary>
    internal void Apply(ModelAnimation animation, float time)
    {
        foreach (var channel in animation.Channels)
        {
            var value = channel.Sample(time);
            ref var transform = ref _transforms[channel.Node];
            transform = channel.Path switch
            {
                AnimationPath.Translation => transform with { Translation = new Vector3(value.X, value.Y, value.Z) },
                AnimationPath.Rotation => transform with { Rotation = AnimationChannel.ToQuaternion(value) },
                _ => transform with { Scale = new Vector3(value.X, value.Y, value.Z) },
            };
        }
    }

    /// <summary>
    /// Computes each node's world matrix in parent-first order, so a parent's is ready before its
    /// children's.
    /// </summary>
    internal void ComputeWorldMatrices(Span<Matrix4x4> worldMatrices)
    {
        foreach (var node in _model.ParentFirstOrder)
        {
            var local = _transforms[node].ToMatrix();
            worldMatrices[node] = _model.Nodes[node].Parent is { } parent
                ? local * worldMatrices[parent]
                : local;
        }
    }

    /// <summary>
    /// Computes the matrix of each joint of <paramref name="skin"/>: its inverse bind matrix, then the
    /// joint's world matrix.
    /// </summary>
    internal static void ComputeJointMatrices(
        ModelSkin skin,
        ReadOnlySpan<Matrix4x4> worldMatrices,
        Span<Matrix4x4> jointMatrices)
    {
        for (var joint = 0; joint < skin.Joints.Length; joint++)
            jointMatrices[joint] = skin.InverseBindMatrices[joint] * worldMatrices[skin.Joints[joint]];
    }
}
