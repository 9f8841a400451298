using System.Collections.Immutable;
using System.Numerics;

namespace Lormezo.Models.Gltf;

/// <summary>Reads the animations of a glTF 2.0 asset into typed, host-neutral animation models.</summary>
internal static class GltfAnimationReader
{
    /// <summary>Reads all <paramref name="animationDtos"/>: validates every channel and builds the typed animations that reference the given model <paramref name="modelNodes"/>.</summary>
    public static ImmutableArray<ModelAnimation> ReadAnimations(GltfAnimationDto[] animationDtos, GltfNodeDto[] nodes, ImmutableArray<ModelNode> modelNodes, AccessorReader accessors)
    {
        // The builder is sized to the exact count so MoveToImmutable at the end can hand over its
        // array; it throws if the count differs, which cannot happen because every animation adds
        // exactly one entry.
        ImmutableArray<ModelAnimation>.Builder animations = ImmutableArray.CreateBuilder<ModelAnimation>(animationDtos.Length);

        // Several channels can read one sampler; timestamps and values are validated - and bound by the resource limits - once and shared.
        Dictionary<int, float[]> timesByInput = [];
        // The key includes the path and the cubic flag because one accessor read as rotation is
        // normalized and read as cubic keeps its tangents, so the same index can yield different
        // arrays.
        Dictionary<(int Accessor, AnimationPath Path, bool Cubic), float[]> outputs = [];

        for (int i = 0; i < animationDtos.Length; i++)
        {
            GltfAnimationDto animationDto = animationDtos[i];
            string animationName = $"animations[{i}]";
            GltfAnimationChannelDto[] channelDtos = animationDto.Channels ?? [];
            GltfAnimationSamplerDto[] samplerDtos = animationDto.Samplers ?? [];

            // Duplicate targets are tracked per animation only; two animations may animate the
            // same node and path.
            HashSet<(int Node, AnimationPath Path)> targets = [];
            ImmutableArray<AnimationChannel>.Builder channels = ImmutableArray.CreateBuilder<AnimationChannel>();

            for (int channelIndex = 0; channelIndex < channelDtos.Length; channelIndex++)
            {
                GltfAnimationChannelDto channelDto = channelDtos[channelIndex];
                string channelName = $"{animationName}.channels[{channelIndex}]";
                GltfAnimationTargetDto target = channelDto.Target ?? throw new InvalidDataException($"{channelName}: target is missing.");

                // A channel without a node is skipped before its path or sampler is checked, so a
                // malformed path on such a channel is never reported.
                if (target.Node is not { } nodeIndex)
                {
                    continue; // Without node there is nothing to animate.
                }

                if (nodeIndex < 0 || nodeIndex >= nodes.Length)
                {
                    throw new InvalidDataException($"{channelName}: node {nodeIndex} is out of range.");
                }

                AnimationPath path = target.Path switch
                {
                    "translation" => AnimationPath.Translation,
                    "rotation" => AnimationPath.Rotation,
                    "scale" => AnimationPath.Scale,
                    "weights" => throw new NotSupportedException($"{channelName}: morph target weights are not supported."),
                    _ => throw new InvalidDataException($"{channelName}: path '{target.Path}' is not translation, rotation, scale or weights."),
                };

                // A matrix is not decomposed, so there is no translation, rotation or scale for a channel to animate.
                if (nodes[nodeIndex].Matrix is not null)
                {
                    throw new InvalidDataException($"{channelName}: node {nodeIndex} has a matrix, which cannot be animated.");
                }

                // Two channels overwriting one part in an unspecified order are malformed rather than guessed at.
                if (!targets.Add((nodeIndex, path)))
                {
                    throw new InvalidDataException($"{channelName}: another channel of the animation already targets the {target.Path} of node {nodeIndex}.");
                }

                // A missing and an out-of-range sampler take the same branch; the message
                // distinguishes them by whether the index was given.
                if (channelDto.Sampler is not { } samplerIndex || samplerIndex < 0 || samplerIndex >= samplerDtos.Length)
                {
                    throw new InvalidDataException(channelDto.Sampler is { } outOfRange ? $"{channelName}: sampler {outOfRange} is out of range." : $"{channelName}: sampler is missing.");
                }

                channels.Add(ReadChannel(samplerDtos[samplerIndex], $"{animationName}.samplers[{samplerIndex}]", nodeIndex, path, accessors, timesByInput, outputs));
            }

            animations.Add(new ModelAnimation(animationDto.Name ?? "", channels.ToImmutable(), modelNodes));
        }

        return animations.MoveToImmutable();
    }

    /// <summary>Reads one sampler targeting a part of a node. The sampler's times and values are memoized across the channels pointing at it.</summary>
    private static AnimationChannel ReadChannel(GltfAnimationSamplerDto sampler, string name, int node, AnimationPath path, AccessorReader accessors, Dictionary<int, float[]> timesByInput, Dictionary<(int Accessor, AnimationPath Path, bool Cubic), float[]> outputs)
    {
        AnimationInterpolation interpolation = sampler.Interpolation switch
        {
            null or "LINEAR" => AnimationInterpolation.Linear,
            "STEP" => AnimationInterpolation.Step,
            "CUBICSPLINE" => AnimationInterpolation.CubicSpline,
            _ => throw new InvalidDataException($"{name}: interpolation '{sampler.Interpolation}' is not LINEAR, STEP or CUBICSPLINE."),
        };

        int input = sampler.Input ?? throw new InvalidDataException($"{name}: input is missing.");
        int output = sampler.Output ?? throw new InvalidDataException($"{name}: output is missing.");

        // Times are shared by input index alone, since they are validated the same way whatever
        // reads them.
        if (!timesByInput.TryGetValue(input, out float[]? times))
        {
            times = ReadTimes(input, name, accessors);
            timesByInput.Add(input, times);
        }

        bool cubic = interpolation is AnimationInterpolation.CubicSpline;

        // Checked after the shared times are read, so the same input may serve a linear sampler
        // with one keyframe and fail only for a cubic one.
        if (cubic && times.Length < 2)
        {
            throw new InvalidDataException($"{name}: CUBICSPLINE needs at least 2 keyframes.");
        }

        // The output of a rotation is normalized, because the composition assumes unit quaternions.
        if (!outputs.TryGetValue((output, path, cubic), out float[]? values))
        {
            values = ReadOutput(output, name, path, cubic, accessors);
            outputs.Add((output, path, cubic), values);
        }

        int components = path is AnimationPath.Rotation ? 4 : 3;
        // Cubic elements come in threes per keyframe (in-tangent, value, out-tangent): 4 keyframes
        // of rotation need 12 elements, 48 floats.
        int expectedElements = times.Length * (cubic ? 3 : 1);
        // Integer division drops a trailing partial element, so a float count not divisible by the
        // component count is not rejected here by itself.
        if (values.Length / components != expectedElements)
        {
            throw new InvalidDataException($"{name}: output has {values.Length / components} elements, but {times.Length} keyframes need {expectedElements}.");
        }

        return new AnimationChannel(node, path, interpolation, times, values);
    }

    /// <summary>Reads the keyframe times. They are validated because the composition searches a strictly increasing sequence and defines time below the first keyframe.</summary>
    private static float[] ReadTimes(int input, string name, AccessorReader accessors)
    {
        float[] times = accessors.ReadFloats(input, AccessorUse.AnimationInput);

        // Indexing the first time assumes the accessor never returns an empty array; an empty one
        // would throw IndexOutOfRangeException rather than InvalidDataException.
        if (times[0] < 0f)
        {
            throw new InvalidDataException($"{name}: the first keyframe time {times[0]} is negative.");
        }

        for (int i = 1; i < times.Length; i++)
        {
            // Equal neighbouring times are rejected too, which also guarantees the search never
            // meets a zero-length interval.
            if (times[i] <= times[i - 1])
            {
                throw new InvalidDataException($"{name}: keyframe times are not strictly increasing at keyframe {i}.");
            }
        }

        return times;
    }

    /// <summary>Reads the output of a sampler. Rotation quaternions are normalized; the accessor's own array is never modified.</summary>
    private static float[] ReadOutput(int output, string name, AnimationPath path, bool cubic, AccessorReader accessors)
    {
        if (path is not AnimationPath.Rotation)
        {
            // Translation and scale arrays are returned as read, so the same instance may be
            // shared with the accessor reader.
            return accessors.ReadFloats(output, AccessorUse.TranslationOrScaleOutput);
        }

        float[] quaternions = accessors.ReadFloats(output, AccessorUse.RotationOutput);

        // The copy is charged against the resource limits before it is made, as it doubles the
        // memory of the rotation output.
        accessors.Charge(quaternions.Length * (long)sizeof(float), name);
        float[] normalized = (float[])quaternions.Clone();

        for (int i = 0; i < normalized.Length / 4; i++)
        {
            // With CUBICSPLINE only the middle part of each element - of each three - is a quaternion; its tangents are not.
            if (cubic && i % 3 is not 1)
            {
                continue;
            }

            int offset = i * 4;
            Quaternion rotation = GltfValues.NormalizeRotation(
                new Vector4(normalized[offset], normalized[offset + 1], normalized[offset + 2], normalized[offset + 3]), name);
            normalized[offset] = rotation.X;
            normalized[offset + 1] = rotation.Y;
            normalized[offset + 2] = rotation.Z;
            normalized[offset + 3] = rotation.W;
        }

        return normalized;
    }
}
