/*
 * Stores keyframed node animations and samples them at a given time. Each channel targets one
 * node's translation, rotation or scale. It keeps a flat float array with three components per
 * element, or four for rotation quaternions. Sample clamps the time to the keyframe range, finds
 * the surrounding pair of keys by binary search, then applies step, linear or cubic-spline
 * interpolation.
 */
using System.Collections.Immutable;
using System.Numerics;

namespace Lormezo.Models;

public enum AnimationInterpolation
{
    Step,
    Linear,
    CubicSpline
}

public enum AnimationPath
{
    Translation,
    Rotation,
    Scale
}

public sealed class ModelAnimation
{
    internal ModelAnimation(
        string name,
        ImmutableArray<AnimationChannel> channels,
        ImmutableArray<ModelNode> nodes)
    {
        Name = name;
        Channels = channels;
        Nodes = nodes;
        // Duration is the latest final key time over all channels; for example, channels ending at
        // 1.2 and 3.0 give 3.0. With no channels it is 0, and each channel must have at least one
        // key.
        Duration = channels.IsEmpty ? 0 : channels.Max(channel => channel.Times[^1]);
    }

    public string Name { get; }
    public float Duration { get; }
    public ImmutableArray<AnimationChannel> Channels { get; }
    internal ImmutableArray<ModelNode> Nodes { get; }
}

public sealed class AnimationChannel
{
    private readonly float[] _values;
    private readonly int _componentCount;

    internal AnimationChannel(
        int node,
        AnimationPath path,
        AnimationInterpolation interpolation,
        float[] times,
        float[] values)
    {
        Node = node;
        Path = path;
        Interpolation = interpolation;
        Times = times;
        _values = values;
        // Rotations are stored as four-component quaternions, while translations and scales use
        // three components.
        _componentCount = path == AnimationPath.Rotation ? 4 : 3;
    }

    public int Node { get; }
    public AnimationPath Path { get; }
    public AnimationInterpolation Interpolation { get; }
    internal float[] Times { get; }

    internal Vector4 Sample(float time)
    {
        var keyframes = Times;
        var lastIndex = keyframes.Length - 1;
        if (time <= keyframes[0])
            return GetValue(0);
        if (time >= keyframes[lastIndex])
            return GetValue(lastIndex);

        // BinarySearch returns the index on an exact hit, or else the complement of the first
        // larger index. With times [0,1,2] and time 1.5 it returns ~2, so previous is 1, next is 2
        // and amount is 0.5.
        var found = Array.BinarySearch(keyframes, time);
        var previous = found >= 0 ? found : ~found - 1;
        var next = previous + 1;
        var interval = keyframes[next] - keyframes[previous];
        var amount = (time - keyframes[previous]) / interval;

        switch (Interpolation)
        {
            case AnimationInterpolation.Step:
                return GetValue(previous);

            case AnimationInterpolation.Linear:
            {
                var previousValue = GetValue(previous);
                var nextValue = GetValue(next);
                // Rotations use Slerp instead of component Lerp so that the blended quaternion
                // follows the arc between the two keys.
                if (Path != AnimationPath.Rotation)
                    return Vector4.Lerp(previousValue, nextValue, amount);
                var rotation = Quaternion.Slerp(
                    ToQuaternion(previousValue),
                    ToQuaternion(nextValue),
                    amount);
                return new Vector4(rotation.X, rotation.Y, rotation.Z, rotation.W);
            }

            default:
            {
                var previousValue = GetValue(previous);
                // Cubic-spline data holds three elements per key: in-tangent, value and
                // out-tangent. The previous key's out-tangent and the next key's in-tangent are
                // scaled by the interval length.
                var previousTangent = interval * GetElement(previous * 3 + 2);
                var nextValue = GetValue(next);
                var nextTangent = interval * GetElement(next * 3);

                var amountSquared = amount * amount;
                var amountCubed = amountSquared * amount;
                // This is the cubic Hermite basis, which gives previousValue at amount 0 and
                // nextValue at amount 1.
                var value =
                    (2 * amountCubed - 3 * amountSquared + 1) * previousValue
                    + (amountCubed - 2 * amountSquared + amount) * previousTangent
                    + (-2 * amountCubed + 3 * amountSquared) * nextValue
                    + (amountCubed - amountSquared) * nextTangent;
                var length = value.Length();
                // If the result is not finite, or a rotation is near zero length, the nearer key's
                // value is used instead. Otherwise a rotation is normalized back to unit length.
                return !float.IsFinite(length) || (Path == AnimationPath.Rotation && length < 1e-6f)
                    ? amount < .5f ? previousValue : nextValue
                    : Path == AnimationPath.Rotation ? value / length : value;
            }
        }
    }

    private Vector4 GetValue(int keyframe)
    {
        // In cubic-spline data the key's value is the middle element of its three-element group.
        return GetElement(Interpolation == AnimationInterpolation.CubicSpline
            ? keyframe * 3 + 1
            : keyframe);
    }

    private Vector4 GetElement(int element)
    {
        var offset = element * _componentCount;
        // Three-component values are padded with W = 0.
        return _componentCount == 4
            ? new Vector4(
                _values[offset],
                _values[offset + 1],
                _values[offset + 2],
                _values[offset + 3])
            : new Vector4(_values[offset], _values[offset + 1], _values[offset + 2], 0);
    }

    internal static Quaternion ToQuaternion(Vector4 value) =>
        new(value.X, value.Y, value.Z, value.W);
}
