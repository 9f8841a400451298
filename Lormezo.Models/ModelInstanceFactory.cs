/*
 * Builds ModelInstance objects for a model. It creates a fresh pose, computes its world matrices,
 * then derives each skin's joint matrices and uploads them into a new GPU storage buffer per skin.
 */
using System.Collections.Immutable;
using System.Numerics;
using Lormezo.Gpu;

namespace Lormezo.Models;

public sealed class ModelInstanceFactory
{
    private readonly GpuMemorySystem _gpuMemorySystem;

    public ModelInstanceFactory(GpuMemorySystem gpuMemorySystem)
    {
        _gpuMemorySystem = gpuMemorySystem;
    }

    public ModelInstance Create(Model model)
    {
        var pose = new ModelPose(model);
        var worldMatrices = new Matrix4x4[model.Nodes.Length];
        // World matrices must exist before the joint matrices, which are derived from them.
        pose.ComputeWorldMatrices(worldMatrices);

        var jointMatrices = new Matrix4x4[model.Skins.Length][];
        var buffers = ImmutableArray.CreateBuilder<GpuStorageBuffer<Matrix4x4>>(model.Skins.Length);
        try
        {
            for (var index = 0; index < model.Skins.Length; index++)
            {
                jointMatrices[index] = new Matrix4x4[model.Skins[index].Joints.Length];
                ModelPose.ComputeJointMatrices(
                    model.Skins[index],
                    worldMatrices,
                    jointMatrices[index]);
                buffers.Add(_gpuMemorySystem.CreateStorageBuffer<Matrix4x4>(
                    jointMatrices[index]));
            }
        }
        catch
        {
            // If any step fails, the buffers created so far are disposed before rethrowing, so
            // nothing leaks on the GPU.
            ResourceScope.DisposeInReverse(buffers);
            throw;
        }

        // MoveToImmutable needs the count to equal the capacity; the loop adds exactly one buffer
        // for each skin, so this holds.
        return new ModelInstance(
            model,
            pose,
            worldMatrices,
            jointMatrices,
            buffers.MoveToImmutable(),
            _gpuMemorySystem);
    }
}
