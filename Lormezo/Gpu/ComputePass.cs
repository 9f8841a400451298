using Lormezo.ShaderCommon;

namespace Lormezo.Gpu;

/// <summary>
/// Runs compute dispatches of a command buffer's compute pass, with the storage it writes bound for
/// the whole pass.
/// </summary>
public abstract class ComputePass
{
    private protected ComputePass(uint readWriteStorageTextureCount, uint readWriteStorageBufferCount, StorageBufferElementSizes readWriteStorageBufferElementSizes)
    {
        ReadWriteStorageTextureCount = readWriteStorageTextureCount;
        ReadWriteStorageBufferCount = readWriteStorageBufferCount;
        ReadWriteStorageBufferElementSizes = readWriteStorageBufferElementSizes;
    }

    internal uint ReadWriteStorageTextureCount { get; }

    internal uint ReadWriteStorageBufferCount { get; }

    internal StorageBufferElementSizes ReadWriteStorageBufferElementSizes { get; }

    public void BindComputePipeline(ComputePipeline pipeline) => BindComputePipelineCore(pipeline);

    /// <summary>
    /// Binds each of <paramref name="textures"/>, read with <paramref name="sampler"/>, to the sampler
    /// slots from <paramref name="slot"/> on.
    /// </summary>
    public void BindSamplers(uint slot, ReadOnlySpan<Texture> textures, Sampler sampler) => BindSamplersCore(slot, textures, sampler);

    public void BindReadOnlyStorageTextures(uint slot, ReadOnlySpan<Texture> textures) => BindReadOnlyStorageTexturesCore(slot, textures);

    public void BindReadOnlyStorageBuffers(uint slot, ReadOnlySpan<GpuStorageBuffer> buffers) => BindReadOnlyStorageBuffersCore(slot, buffers);

    public void Dispatch(uint groupCountX, uint groupCountY, uint groupCountZ) => DispatchCore(groupCountX, groupCountY, groupCountZ);

    /// <summary>
    /// Dispatches with the group counts the GPU reads from <paramref name="buffer"/> at
    /// <paramref name="offset"/> bytes.
    /// </summary>
    public void DispatchIndirect(GpuStorageBuffer buffer, uint offset) => DispatchIndirectCore(buffer, offset);

    public void End() => EndCore();

    internal abstract void BindComputePipelineCore(ComputePipeline pipeline);

    internal abstract void BindSamplersCore(uint slot, ReadOnlySpan<Texture> textures, Sampler sampler);

    internal abstract void BindReadOnlyStorageTexturesCore(uint slot, ReadOnlySpan<Texture> textures);

    internal abstract void BindReadOnlyStorageBuffersCore(uint slot, ReadOnlySpan<GpuStorageBuffer> buffers);

    internal abstract void DispatchCore(uint groupCountX, uint groupCountY, uint groupCountZ);

    internal abstract void DispatchIndirectCore(GpuStorageBuffer buffer, uint offset);

    internal abstract void EndCore();
}
