/*
 * Holds one posed copy of a model: its pose, the per-node world matrices, and for each skin the
 * joint matrices plus a GPU storage buffer holding them. Animate resets the pose, applies an
 * animation at a looped time and then calls UpdateMatrices. UpdateMatrices recomputes the world
 * matrices, then each skin's joint matrices, and uploads them. Winding helpers read the sign of
 * the matrix determinants.
 */
using System.Collections.Immutable;
using System.Numerics;
using Lormezo.Gpu;

namespace Lormezo.Models;

public sealed class ModelInstance : IDisposable
{
    private readonly GpuMemorySystem _gpuMemorySystem;
    private readonly Matrix4x4[] _worldMatrices;
    private readonly Matrix4x4[][] _jointMatrices;
    private readonly ImmutableArray<GpuStorageBuffer<Matrix4x4>> _jointBuffers;
    private bool _disposed;

    internal ModelInstance(
        Model model,
        ModelPose pose,
        Matrix4x4[] worldMatrices,
        Matrix4x4[][] jointMatrices,
        ImmutableArray<GpuStorageBuffer<Matrix4x4>> jointBuffers,
        GpuMemorySystem gpuMemorySystem)
    {
        Model = model;
        Pose = pose;
        _worldMatrices = worldMatrices;
        _jointMatrices = jointMatrices;
        _jointBuffers = jointBuffers;
        _gpuMemorySystem = gpuMemorySystem;
    }

    public Model Model { get; }
    public ModelPose Pose { get; }
    public ReadOnlySpan<Matrix4x4> WorldMatrices => _worldMatrices;

    public ReadOnlySpan<Matrix4x4> GetJointMatrices(int skin) => _jointMatrices[skin];

    public GpuStorageBuffer<Matrix4x4> GetJointBuffer(int skin)
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        return _jointBuffers[skin];
    }

    public void Animate(ModelAnimation animation, TimeSpan elapsed)
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        // The ImmutableArray != operator compares the underlying arrays, so the animation must
        // have been built from this model's own node array.
        if (animation.Nodes != Model.Nodes)
            throw new ArgumentException(
                "The animation belongs to another model than the instance.",
                nameof(animation));
        Pose.Reset();
        Pose.Apply(animation, GetLoopTime(elapsed, animation.Duration));
        UpdateMatrices();
    }

    public void UpdateMatrices()
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        Pose.ComputeWorldMatrices(_worldMatrices);
        // Joint matrices are built from the world matrices just computed, so this loop must run
        // after ComputeWorldMatrices.
        for (var skin = 0; skin < _jointMatrices.Length; skin++)
        {
            ModelPose.ComputeJointMatrices(
                Model.Skins[skin],
                _worldMatrices,
                _jointMatrices[skin]);
            _gpuMemorySystem.UpdateStorageBuffer<Matrix4x4>(
                _jointBuffers[skin],
                _jointMatrices[skin]);
        }
    }

    /// <summary>
    /// This reads the current joint matrices, so it reflects the pose only after UpdateMatrices or
    /// Animate has run.
    /// </summary>
    public Winding GetSkinWinding(int skin, Matrix4x4 placement) =>
        GetWinding(_jointMatrices[skin], placement);

    public static Winding GetWinding(Matrix4x4 world) => GetWinding(world.GetDeterminant());

    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;
        foreach (var buffer in _jointBuffers)
            buffer.Dispose();
    }

    internal static float GetLoopTime(TimeSpan elapsed, float duration)
    {
        if (duration <= 0)
            return 0;
        // The modulo wraps elapsed time into the loop. For example, 5.5 s with a duration of 2
        // gives 1.5, and -0.5 s gives -0.5 plus 2, which is 1.5. A duration of zero or less always
        // yields 0.
        var time = elapsed.TotalSeconds % duration;
        return (float)(time < 0 ? time + duration : time);
    }

    internal static Winding GetWinding(
        ReadOnlySpan<Matrix4x4> joints,
        Matrix4x4 placement)
    {
        var placementDeterminant = placement.GetDeterminant();
        Winding? winding = null;
        foreach (var joint in joints)
        {
            // The determinant of a product is the product of the determinants, so each joint's
            // sign times the placement's sign gives the combined transform's orientation.
            var jointWinding = GetWinding(joint.GetDeterminant() * placementDeterminant);
            if (jointWinding == Winding.Mixed || winding is not null && winding != jointWinding)
                return Winding.Mixed;
            winding = jointWinding;
        }
        // A skin with no joints, any zero determinant, or joints that disagree in sign all give
        // Mixed.
        return winding ?? Winding.Mixed;
    }

    private static Winding GetWinding(float determinant) =>
        determinant > 0 ? Winding.CounterClockwise :
        determinant < 0 ? Winding.Clockwise :
        Winding.Mixed;
}
