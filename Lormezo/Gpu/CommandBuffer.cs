using System.Runtime.InteropServices;
using Lormezo.ShaderCommon;

namespace Lormezo.Gpu;

/// <summary>
/// Records GPU work in passes, for the GPU to run once submitted.
/// </summary>
public abstract class CommandBuffer
{
    /// <summary>
    /// Gets the device that acquired this command buffer.
    /// </summary>
    internal GpuDevice GpuDevice { get; set; } = null!;

    /// <summary>
    /// Pushes <paramref name="data"/> to the vertex shaders' uniform <paramref name="slot"/>, for the
    /// draws recorded after it.
    /// </summary>
    public void PushVertexUniformData<T>(uint slot, in T data) where T : unmanaged =>
        PushVertexUniformDataCore(slot, AsBytes(in data));

    /// <inheritdoc cref="PushVertexUniformData" />
    public void PushFragmentUniformData<T>(uint slot, in T data) where T : unmanaged =>
        PushFragmentUniformDataCore(slot, AsBytes(in data));

    /// <inheritdoc cref="PushVertexUniformData" />
    public void PushComputeUniformData<T>(uint slot, in T data) where T : unmanaged =>
        PushComputeUniformDataCore(slot, AsBytes(in data));

    public RenderPass BeginRenderPass(in RenderPassTargets targets, DepthBufferFormat depthBufferFormat, SampleCount sampleCount, ShortSize targetSize) =>
        CreateRenderPassCore(in targets, depthBufferFormat, sampleCount, targetSize);

    /// <summary>
    /// Begins a compute pass that writes <paramref name="readWriteStorageTextures"/> and
    /// <paramref name="readWriteStorageBuffers"/>, whose elements have the sizes
    /// <paramref name="readWriteStorageBufferElementSizes"/> gives.
    /// </summary>
    public ComputePass BeginComputePass(ReadOnlySpan<StorageTextureReadWriteBinding> readWriteStorageTextures, ReadOnlySpan<StorageBufferReadWriteBinding> readWriteStorageBuffers, StorageBufferElementSizes readWriteStorageBufferElementSizes) =>
        CreateComputePassCore(readWriteStorageTextures, readWriteStorageBuffers, readWriteStorageBufferElementSizes);

    /// <summary>
    /// Begins a copy pass, which uploads through the device's transfer buffer.
    /// </summary>
    public CopyPass BeginCopyPass() => BeginCopyPassCore(GpuDevice.UploadTransferBuffer);

    /// <summary>
    /// Uploads <paramref name="data"/> to the start of <paramref name="buffer"/>.
    /// </summary>
    /// <param name="cycle">Whether the GPU may write a fresh copy of the buffer while draws still read the old one.</param>
    public void UploadToBuffer(CopyPass copyPass, GpuBuffer buffer, ReadOnlySpan<byte> data, bool cycle = false) =>
        copyPass.UploadToBufferCore(data, buffer.SdlBuffer, cycle);

    /// <summary>
    /// Uploads <paramref name="data"/> as the whole of <paramref name="layer"/> of <paramref name="texture"/>.
    /// </summary>
    public void UploadToTexture(CopyPass copyPass, Texture texture, ReadOnlySpan<byte> data, uint layer = 0) =>
        copyPass.UploadToTextureCore(data, texture.SdlGpuTexture, layer, texture.Size.Width, texture.Size.Height);

    public void EndCopyPass(CopyPass copyPass) => copyPass.EndCore();

    /// <summary>
    /// Copies <paramref name="source"/> into <paramref name="destination"/>, scaled to its size.
    /// </summary>
    public void BlitTextures(Texture source, Texture destination) => BlitTexturesCore(source, destination);

    public void Submit() => SubmitCore();

    /// <summary>
    /// Submits, and gets a fence that signals when the GPU has finished this command buffer.
    /// </summary>
    public GpuFence SubmitAndAcquireFence() => SubmitAndAcquireFenceCore();

    /// <summary>
    /// Submits, waits for the GPU, and copies layer 0 of <paramref name="texture"/> into
    /// <paramref name="pixels"/>.
    /// </summary>
    public void SubmitAndDownloadTexture(Texture texture, byte[] pixels) => SubmitAndDownloadTextureCore(texture, pixels);

    /// <summary>
    /// Drops this command buffer unsubmitted.
    /// </summary>
    public void Cancel() => CancelCore();

    internal abstract void PushVertexUniformDataCore(uint slot, ReadOnlySpan<byte> data);

    internal abstract void PushFragmentUniformDataCore(uint slot, ReadOnlySpan<byte> data);

    internal abstract void PushComputeUniformDataCore(uint slot, ReadOnlySpan<byte> data);

    internal abstract RenderPass CreateRenderPassCore(in RenderPassTargets targets, DepthBufferFormat depthBufferFormat, SampleCount sampleCount, ShortSize targetSize);

    internal abstract ComputePass CreateComputePassCore(ReadOnlySpan<StorageTextureReadWriteBinding> readWriteStorageTextures, ReadOnlySpan<StorageBufferReadWriteBinding> readWriteStorageBuffers, StorageBufferElementSizes readWriteStorageBufferElementSizes);

    internal abstract CopyPass BeginCopyPassCore(UploadTransferBuffer transferBuffer);

    internal abstract void BlitTexturesCore(Texture source, Texture destination);

    internal abstract void SubmitCore();

    internal abstract GpuFence SubmitAndAcquireFenceCore();

    internal abstract void SubmitAndDownloadTextureCore(Texture texture, byte[] pixels);

    internal abstract void CancelCore();

    private static ReadOnlySpan<byte> AsBytes<T>(in T data) where T : unmanaged =>
        MemoryMarshal.AsBytes(new ReadOnlySpan<T>(in data));
}
