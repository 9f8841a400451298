using System;
using System.Collections.Generic;
using System.Collections.Immutable;

using XdlSharp;

using Lormezo.Gpu;
using Lormezo.ShaderCommon;

namespace Lormezo.Testing;

/// <summary>A headless spy command buffer that records submitted render/compute/blit work and performs no GPU operations.</summary>
public sealed class StubCommandBuffer : CommandBuffer
{
    private readonly StubGpuDevice _gpuDevice;
    private readonly List<StubRenderPass> _renderPasses = [];
    private readonly List<StubComputePass> _computePasses = [];
    private readonly List<StubBlit> _blits = [];
    private readonly List<StubUpload> _uploads = [];

    /// <summary>
    /// Uniform state belongs to the whole buffer, not to one pass, and carries over between passes.
    /// </summary>
    internal StubUniforms VertexUniforms { get; private set; } = StubUniforms.Empty;

    internal StubUniforms FragmentUniforms { get; private set; } = StubUniforms.Empty;

    internal StubUniforms ComputeUniforms { get; private set; } = StubUniforms.Empty;

    internal StubCommandBuffer(StubGpuDevice gpuDevice) => _gpuDevice = gpuDevice;

    /// <summary>Gets the render passes created on this command buffer, in creation order.</summary>
    public IReadOnlyList<StubRenderPass> RenderPasses => _renderPasses;

    /// <summary>Gets the compute passes created on this command buffer, in creation order.</summary>
    public IReadOnlyList<StubComputePass> ComputePasses => _computePasses;

    /// <summary>Gets the texture-to-texture blits recorded on this command buffer, in creation order.</summary>
    public IReadOnlyList<StubBlit> Blits => _blits;

    /// <summary>Gets a value indicating whether this command buffer has been submitted.</summary>
    public bool IsSubmitted { get; private set; }

    /// <summary>Gets a value indicating whether this command buffer has been cancelled.</summary>
    public bool IsCancelled { get; private set; }

    /// <summary>Gets the data uploads recorded on this command buffer, in recording order.</summary>
    internal IReadOnlyList<StubUpload> Uploads => _uploads;

    /// <summary>Records an upload into this command buffer's submission.</summary>
    /// <param name="upload">The upload to record.</param>
    internal void AddUpload(StubUpload upload) => _uploads.Add(upload);

    internal override void SubmitCore()
    {
        IsSubmitted = true;
        // The flag is set before the device is told, so the device already sees this buffer as
        // submitted.
        _gpuDevice.OnSubmitted(this);
    }

    internal override GpuFence SubmitAndAcquireFenceCore()
    {
        SubmitCore();
        // Fence handles come from the device's counter so they never equal another device handle.
        return new GpuFence(_gpuDevice, _gpuDevice.NextHandle<SDL_GPUFence>());
    }

    internal override void SubmitAndDownloadTextureCore(Texture texture, byte[] pixels)
    {
        // Submits first so uploads recorded here reach the device before the texture is read back.
        SubmitCore();
        // Reads layer 0 only; CopyTo throws if pixels is shorter than the texture data.
        _gpuDevice.ReadTexture(texture, 0u).CopyTo(pixels.AsSpan());
    }

    internal override void PushVertexUniformDataCore(uint slot, ReadOnlySpan<byte> data)
        => VertexUniforms = VertexUniforms.With(slot, data);

    internal override void PushFragmentUniformDataCore(uint slot, ReadOnlySpan<byte> data)
        => FragmentUniforms = FragmentUniforms.With(slot, data);

    internal override void PushComputeUniformDataCore(uint slot, ReadOnlySpan<byte> data)
        => ComputeUniforms = ComputeUniforms.With(slot, data);

    internal override RenderPass CreateRenderPassCore(
        in RenderPassTargets targets,
        DepthBufferFormat depthBufferFormat,
        SampleCount sampleCount,
        ShortSize targetSize)
    {
        StubRenderPass renderPass = new(this, in targets, depthBufferFormat, sampleCount, targetSize);
        // Passes are recorded when created, whether or not they are later ended.
        _renderPasses.Add(renderPass);
        return renderPass;
    }

    internal override ComputePass CreateComputePassCore(
        ReadOnlySpan<StorageTextureReadWriteBinding> readWriteStorageTextures,
        ReadOnlySpan<StorageBufferReadWriteBinding> readWriteStorageBuffers,
        StorageBufferElementSizes readWriteStorageBufferElementSizes)
    {
        StubComputePass computePass = new(this, readWriteStorageTextures, readWriteStorageBuffers, readWriteStorageBufferElementSizes);
        _computePasses.Add(computePass);
        return computePass;
    }

    internal override CopyPass BeginCopyPassCore(UploadTransferBuffer transferBuffer)
        => new StubCopyPass(_gpuDevice, this);

    internal override void BlitTexturesCore(Texture source, Texture destination)
        => _blits.Add(new StubBlit(source, destination));

    internal override void CancelCore()
    {
        IsCancelled = true;
        // Cancelling drops pending uploads so they never reach the device; recorded passes and
        // blits are kept for inspection.
        _uploads.Clear();
    }
}

/// <summary>A recorded texture-to-texture blit.</summary>
/// <param name="Source">Gets the blit source texture.</param>
/// <param name="Destination">Gets the blit destination texture.</param>
public readonly record struct StubBlit(Texture Source, Texture Destination);

/// <summary>A recorded upload: the bytes copied into a buffer or texture handle, recorded when uploaded and delivered with the command buffer's submission.</summary>
/// <param name="IsTexture">Gets a value indicating whether <paramref name="Handle"/> is a texture handle, false for a buffer handle.</param>
/// <param name="Handle">Gets the destination buffer or texture handle.</param>
/// <param name="Layer">Gets the destination layer within a texture destination, 0 for a buffer destination.</param>
/// <param name="Data">Gets the recorded bytes.</param>
internal readonly record struct StubUpload(bool IsTexture, nint Handle, uint Layer, byte[] Data);
