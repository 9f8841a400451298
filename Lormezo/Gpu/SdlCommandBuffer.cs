/*
 * Implements the command buffer and its render, compute and copy passes over SDL's GPU API through
 * Xdl calls. SdlCommandBuffer wraps one SDL command buffer; beginning a pass turns the engine's
 * target and binding types into SDL structs, begins the SDL pass, and wraps the result (passed
 * through SdlGpuDevice.Made) in a pass object that records into it until End. Uploads stage pieces
 * through the transfer buffer the copy pass is given. Downloads use a transfer buffer of their own
 * and wait on a fence. A failed submit or map throws LormezoException with SDL's error text.
 */
using Lormezo.ShaderCommon;
using XdlSharp;

namespace Lormezo.Gpu;

/// <summary>
/// A command buffer of <see cref="SdlGpuDevice"/>: each call records into SDL's command buffer.
/// </summary>
internal sealed class SdlCommandBuffer(Pointer<SDL_GPUCommandBuffer> commandBuffer) : CommandBuffer
{
    /// <summary>
    /// This relies on GpuDevice, which GpuDevice.AcquireCommandBuffer sets right after making the
    /// buffer, being an SdlGpuDevice.
    /// </summary>
    private SdlGpuDevice Device => (SdlGpuDevice)GpuDevice;

    internal override void PushVertexUniformDataCore(uint slot, ReadOnlySpan<byte> data) => Xdl.SDL_PushGPUVertexUniformData(commandBuffer, slot, data);

    internal override void PushFragmentUniformDataCore(uint slot, ReadOnlySpan<byte> data) => Xdl.SDL_PushGPUFragmentUniformData(commandBuffer, slot, data);

    internal override void PushComputeUniformDataCore(uint slot, ReadOnlySpan<byte> data) => Xdl.SDL_PushGPUComputeUniformData(commandBuffer, slot, data);

    /// <summary>
    /// Each target is cleared where its settings give a clear value and kept otherwise; a
    /// multisampled target resolves into its resolve texture where one is given.
    /// </summary>
    internal override RenderPass CreateRenderPassCore(in RenderPassTargets targets, DepthBufferFormat depthBufferFormat, SampleCount sampleCount, ShortSize targetSize)
    {
        // There is one SDL struct per color target, and ColorTargetSettings is read with the same
        // index, so it must be at least as long as ColorTargets.
        var colorTargets = new SDL_GPUColorTargetInfo[targets.ColorTargets.Length];

        for (var i = 0; i < colorTargets.Length; i++)
        {
            var clearColor = targets.ColorTargetSettings[i].ClearColor;
            // ResolveTextures may be shorter than ColorTargets: with two targets and one resolve
            // texture, target 0 resolves and target 1 is stored.
            var resolves = i < targets.ResolveTextures.Length;
            // A null clear colour gives LOAD, which keeps the existing contents; the default
            // clear_color set then goes unused.
            colorTargets[i] = new()
            {
                texture = targets.ColorTargets[i].SdlGpuTexture,
                clear_color = clearColor is { } color ? new() { r = color.R, g = color.G, b = color.B, a = color.A } : default,
                load_op = clearColor is null ? SDL_GPULoadOp.SDL_GPU_LOADOP_LOAD : SDL_GPULoadOp.SDL_GPU_LOADOP_CLEAR,
                store_op = resolves ? SDL_GPUStoreOp.SDL_GPU_STOREOP_RESOLVE : SDL_GPUStoreOp.SDL_GPU_STOREOP_STORE,
                resolve_texture = resolves ? targets.ResolveTextures[i].SdlGpuTexture : default,
            };
        }

        // This stays null when no depth buffer is given, so SDL begins the pass without a depth
        // target.
        SDL_GPUDepthStencilTargetInfo? depthTarget = null;

        if (targets.DepthBuffer is { } depthBuffer)
        {
            var clearDepth = targets.DepthBufferSettings.ClearDepth;
            // Stencil shares the depth load op, so stencil is cleared whenever depth is;
            // clear_depth 0 is unused when loading.
            var loadOp = clearDepth is null ? SDL_GPULoadOp.SDL_GPU_LOADOP_LOAD : SDL_GPULoadOp.SDL_GPU_LOADOP_CLEAR;
            depthTarget = new SDL_GPUDepthStencilTargetInfo
            {
                texture = depthBuffer.SdlGpuTexture,
                clear_depth = clearDepth ?? 0,
                load_op = loadOp,
                stencil_load_op = loadOp,
            };
        }

        var renderPass = Xdl.SDL_BeginGPURenderPass(commandBuffer, colorTargets, depthTarget);
        // The pass records into this command buffer and keeps the format, sample count and size
        // only as it was given them.
        return new SdlRenderPass(this, SdlGpuDevice.Made(renderPass, "render pass"), depthBufferFormat, sampleCount, targetSize);
    }

    internal override ComputePass CreateComputePassCore(ReadOnlySpan<StorageTextureReadWriteBinding> readWriteStorageTextures, ReadOnlySpan<StorageBufferReadWriteBinding> readWriteStorageBuffers, StorageBufferElementSizes readWriteStorageBufferElementSizes)
    {
        var textures = new SDL_GPUStorageTextureReadWriteBinding[readWriteStorageTextures.Length];
        // Each binding's Cycle flag is copied as is, so a cycled texture or buffer gets fresh
        // memory while earlier GPU reads of it still see the old contents.
        var buffers = new SDL_GPUStorageBufferReadWriteBinding[readWriteStorageBuffers.Length];

        for (var i = 0; i < textures.Length; i++)
        {
            textures[i] = new() { texture = readWriteStorageTextures[i].Texture.SdlGpuTexture, cycle = readWriteStorageTextures[i].Cycle };
        }

        for (var i = 0; i < buffers.Length; i++)
        {
            buffers[i] = new() { buffer = readWriteStorageBuffers[i].Buffer.SdlBuffer, cycle = readWriteStorageBuffers[i].Cycle };
        }

        var computePass = Xdl.SDL_BeginGPUComputePass(commandBuffer, textures, buffers);
        // The number of read-write textures and buffers bound for the whole pass goes to the
        // ComputePass base along with the element sizes.
        return new SdlComputePass(SdlGpuDevice.Made(computePass, "compute pass"), (uint)textures.Length, (uint)buffers.Length, readWriteStorageBufferElementSizes);
    }

    /// <summary>
    /// The SDL copy pass starts here; the SdlCopyPass it returns then stages every upload through
    /// transferBuffer.
    /// </summary>
    internal override CopyPass BeginCopyPassCore(UploadTransferBuffer transferBuffer) =>
        new SdlCopyPass(Device, SdlGpuDevice.Made(Xdl.SDL_BeginGPUCopyPass(commandBuffer), "copy pass"), transferBuffer);

    /// <summary>
    /// Blits the whole source onto the whole destination from the origin, scaling with linear
    /// filtering when the sizes differ. DONT_CARE drops the old destination contents, all of which
    /// the blit overwrites. The casts rely on TextureFilter's values matching SDL_GPUFilter's.
    /// </summary>
    internal override void BlitTexturesCore(Texture source, Texture destination) =>
        Xdl.SDL_BlitGPUTexture(commandBuffer, new SDL_GPUBlitInfo
        {
            source = new() { texture = source.SdlGpuTexture, w = source.Size.Width, h = source.Size.Height },
            destination = new() { texture = destination.SdlGpuTexture, w = destination.Size.Width, h = destination.Size.Height },
            load_op = SDL_GPULoadOp.SDL_GPU_LOADOP_DONT_CARE,
            filter = (SDL_GPUFilter)TextureFilter.Linear,
        });

    /// <summary>
    /// SDL returns false on failure; the error text is read at once, before another SDL call can
    /// replace it.
    /// </summary>
    internal override void SubmitCore()
    {
        if (!Xdl.SDL_SubmitGPUCommandBuffer(commandBuffer))
        {
            throw new LormezoException("SDL could not submit the command buffer: " + SdlError.GetError());
        }
    }

    /// <summary>
    /// The caller owns the fence, and disposing it releases it through the device's
    /// ReleaseFenceCore.
    /// </summary>
    internal override GpuFence SubmitAndAcquireFenceCore() =>
        new(GpuDevice, SdlGpuDevice.Made(Xdl.SDL_SubmitGPUCommandBufferAndAcquireFence(commandBuffer), "fence"));

    /// <summary>
    /// Downloads through a transfer buffer of its own, waiting on a fence before reading it.
    /// </summary>
    internal override unsafe void SubmitAndDownloadTextureCore(Texture texture, byte[] pixels)
    {
        var device = Device;
        var (width, height) = (texture.Size.Width, texture.Size.Height);
        // For a 256 by 128 RGBA8 texture, this is 4 × 256 × 128 = 131072 bytes, and the transfer
        // buffer is made exactly that size.
        var size = texture.Format.CalculateSizeInBytes(width, height);
        var transferBuffer = device.CreateTransferBuffer(SDL_GPUTransferBufferUsage.SDL_GPU_TRANSFERBUFFERUSAGE_DOWNLOAD, (uint)size);

        try
        {
            // The region covers layer 0 from the origin at full width and height, with depth 1.
            var copyPass = SdlGpuDevice.Made(Xdl.SDL_BeginGPUCopyPass(commandBuffer), "copy pass");
            Xdl.SDL_DownloadFromGPUTexture(
                copyPass,
                new SDL_GPUTextureRegion { texture = texture.SdlGpuTexture, w = width, h = height, d = 1 },
                new SDL_GPUTextureTransferInfo { transfer_buffer = transferBuffer });
            Xdl.SDL_EndGPUCopyPass(copyPass);

            // Submits this command buffer, so nothing more may be recorded on it. The using
            // declaration releases the fence when the try block ends.
            using var fence = SubmitAndAcquireFenceCore();
            // Blocks until the GPU has finished the copy; mapping any earlier could read memory
            // the download has not yet written.
            device.WaitForFences([fence], waitAll: true);
            // cycle false maps the very memory the download wrote; Mapped throws if SDL returns a
            // null pointer.
            var mapped = Xdl.SDL_MapGPUTransferBuffer(device.Device, transferBuffer, cycle: false);
            // pixels must hold at least size bytes, or CopyTo throws.
            new ReadOnlySpan<byte>((void*)SdlCopyPass.Mapped(mapped), size).CopyTo(pixels);
            Xdl.SDL_UnmapGPUTransferBuffer(device.Device, transferBuffer);
        }
        finally
        {
            // The transfer buffer is released even when beginning, submitting, waiting or mapping
            // throws.
            Xdl.SDL_ReleaseGPUTransferBuffer(device.Device, transferBuffer);
        }
    }

    /// <summary>
    /// Drops everything recorded on this command buffer without submitting it.
    /// </summary>
    internal override void CancelCore() => Xdl.SDL_CancelGPUCommandBuffer(commandBuffer);
}

/// <summary>
/// A render pass of <see cref="SdlGpuDevice"/>.
/// </summary>
internal sealed class SdlRenderPass(CommandBuffer commandBuffer, Pointer<SDL_GPURenderPass> renderPass, DepthBufferFormat depthBufferFormat, SampleCount sampleCount, ShortSize targetSize)
    : RenderPass(commandBuffer, depthBufferFormat, sampleCount, targetSize)
{
    internal override void BindGraphicsPipelineCore(GraphicsPipeline graphicsPipeline) => Xdl.SDL_BindGPUGraphicsPipeline(renderPass, graphicsPipeline.Pointer);

    internal override void BindVertexBufferCore(uint slot, GpuVertexBuffer buffer) =>
        Xdl.SDL_BindGPUVertexBuffers(renderPass, slot, new SDL_GPUBufferBinding { buffer = buffer.SdlVertexBuffer });

    /// <summary>
    /// The cast relies on IndexElementSize's values matching SDL_GPUIndexElementSize's.
    /// </summary>
    internal override void BindIndexBufferCore(GpuIndexBuffer buffer) =>
        Xdl.SDL_BindGPUIndexBuffer(renderPass, new SDL_GPUBufferBinding { buffer = buffer.SdlBuffer }, (SDL_GPUIndexElementSize)buffer.ElementSize);

    internal override void BindVertexSamplersCore(uint slot, ReadOnlySpan<Texture> textures, Sampler sampler) =>
        Xdl.SDL_BindGPUVertexSamplers(renderPass, slot, SdlGpuDevice.SamplerBindings(textures, sampler));

    internal override void BindFragmentSamplersCore(uint slot, ReadOnlySpan<Texture> textures, Sampler sampler) =>
        Xdl.SDL_BindGPUFragmentSamplers(renderPass, slot, SdlGpuDevice.SamplerBindings(textures, sampler));

    internal override void BindVertexStorageBuffersCore(uint slot, ReadOnlySpan<GpuStorageBuffer> buffers) =>
        Xdl.SDL_BindGPUVertexStorageBuffers(renderPass, slot, SdlGpuDevice.Pointers(buffers, buffer => buffer.SdlBuffer));

    internal override void BindFragmentStorageBuffersCore(uint slot, ReadOnlySpan<GpuStorageBuffer> buffers) =>
        Xdl.SDL_BindGPUFragmentStorageBuffers(renderPass, slot, SdlGpuDevice.Pointers(buffers, buffer => buffer.SdlBuffer));

    internal override void SetStencilReferenceCore(byte reference) => Xdl.SDL_SetGPUStencilReference(renderPass, reference);

    internal override void SetScissorCore(Rectangle scissor) =>
        Xdl.SDL_SetGPUScissor(renderPass, new SDL_Rect { x = scissor.X, y = scissor.Y, w = scissor.Width, h = scissor.Height });

    /// <summary>
    /// Vertex 0 and instance 0 are always the first vertex and instance.
    /// </summary>
    internal override void DrawPrimitivesCore(uint vertexCount, uint instanceCount) => Xdl.SDL_DrawGPUPrimitives(renderPass, vertexCount, instanceCount, 0, 0);

    /// <summary>
    /// The vertex offset added to each index and the first instance are always 0.
    /// </summary>
    internal override void DrawIndexedPrimitivesCore(uint indexCount, uint instanceCount, uint firstIndex) =>
        Xdl.SDL_DrawGPUIndexedPrimitives(renderPass, indexCount, instanceCount, firstIndex, 0, 0);

    internal override void EndCore() => Xdl.SDL_EndGPURenderPass(renderPass);
}

/// <summary>
/// A compute pass of <see cref="SdlGpuDevice"/>.
/// </summary>
internal sealed class SdlComputePass(Pointer<SDL_GPUComputePass> computePass, uint readWriteStorageTextureCount, uint readWriteStorageBufferCount, StorageBufferElementSizes readWriteStorageBufferElementSizes)
    : ComputePass(readWriteStorageTextureCount, readWriteStorageBufferCount, readWriteStorageBufferElementSizes)
{
    internal override void BindComputePipelineCore(ComputePipeline pipeline) => Xdl.SDL_BindGPUComputePipeline(computePass, pipeline.Pointer);

    internal override void BindSamplersCore(uint slot, ReadOnlySpan<Texture> textures, Sampler sampler) =>
        Xdl.SDL_BindGPUComputeSamplers(computePass, slot, SdlGpuDevice.SamplerBindings(textures, sampler));

    internal override void BindReadOnlyStorageTexturesCore(uint slot, ReadOnlySpan<Texture> textures) =>
        Xdl.SDL_BindGPUComputeStorageTextures(computePass, slot, SdlGpuDevice.Pointers(textures, texture => texture.SdlGpuTexture));

    internal override void BindReadOnlyStorageBuffersCore(uint slot, ReadOnlySpan<GpuStorageBuffer> buffers) =>
        Xdl.SDL_BindGPUComputeStorageBuffers(computePass, slot, SdlGpuDevice.Pointers(buffers, buffer => buffer.SdlBuffer));

    internal override void DispatchCore(uint groupCountX, uint groupCountY, uint groupCountZ) => Xdl.SDL_DispatchGPUCompute(computePass, groupCountX, groupCountY, groupCountZ);

    /// <summary>
    /// SDL reads the three group counts from buffer starting at the byte offset.
    /// </summary>
    internal override void DispatchIndirectCore(GpuStorageBuffer buffer, uint offset) => Xdl.SDL_DispatchGPUComputeIndirect(computePass, buffer.SdlBuffer, offset);

    internal override void EndCore() => Xdl.SDL_EndGPUComputePass(computePass);
}

/// <summary>
/// A copy pass of <see cref="SdlGpuDevice"/>: each upload goes through the device's transfer buffer,
/// in pieces where it is larger, the buffer cycled for each piece so none overwrites another.
/// </summary>
internal sealed class SdlCopyPass(SdlGpuDevice gpuDevice, Pointer<SDL_GPUCopyPass> copyPass, UploadTransferBuffer transferBuffer) : CopyPass(gpuDevice)
{
    /// <summary>
    /// SDL returns 0 when mapping fails; this is shared with the download in SdlCommandBuffer.
    /// </summary>
    internal static nint Mapped(nint mapped) =>
        mapped == 0 ? throw new LormezoException("SDL could not map the transfer buffer: " + SdlError.GetError()) : mapped;

    internal override void UploadToBufferCore(ReadOnlySpan<byte> data, Pointer<SDL_GPUBuffer> buffer, bool cycle)
    {
        // With a 1 MiB transfer buffer, 2.5 MiB of data goes up as pieces at offsets 0, 1 MiB and
        // 2 MiB, sized 1, 1 and 0.5 MiB. Empty data records no upload.
        var pieceSize = (int)transferBuffer.SizeInBytes;

        for (var offset = 0; offset < data.Length; offset += pieceSize)
        {
            var piece = data.Slice(offset, Math.Min(pieceSize, data.Length - offset));
            // Each piece lands at the same byte offset in the destination buffer that it had in
            // data.
            Stage(piece);

            // Only the first piece may cycle the buffer, or it would drop the pieces before it.
            Xdl.SDL_UploadToGPUBuffer(
                copyPass,
                new SDL_GPUTransferBufferLocation { transfer_buffer = transferBuffer.Pointer },
                new SDL_GPUBufferRegion { buffer = buffer, offset = (uint)offset, size = (uint)piece.Length },
                cycle && offset == 0);
        }
    }

    internal override void UploadToTextureCore(ReadOnlySpan<byte> data, Pointer<SDL_GPUTexture> texture, uint layer, uint width, uint height)
    {
        // data must hold exactly height rows of equal size; a 256-wide RGBA8 image gives 1024
        // bytes per row. height must be nonzero.
        var rowSize = data.Length / (int)height;
        // With a 1 MiB buffer and 1024-byte rows, this gives 1024 rows per piece; it is never less
        // than 1.
        var rowsPerPiece = (uint)Math.Max(1, (int)transferBuffer.SizeInBytes / rowSize);

        for (var row = 0u; row < height; row += rowsPerPiece)
        {
            // With height 3000 and 1024 rows per piece, the pieces hold 1024, 1024 and 952 rows.
            var rows = Math.Min(rowsPerPiece, height - row);
            Stage(data.Slice((int)row * rowSize, (int)rows * rowSize));
            // Each piece lands at its y offset in the given layer from x 0; the texture is not
            // cycled, so earlier pieces are kept.
            Xdl.SDL_UploadToGPUTexture(
                copyPass,
                new SDL_GPUTextureTransferInfo { transfer_buffer = transferBuffer.Pointer, pixels_per_row = width, rows_per_layer = rows },
                new SDL_GPUTextureRegion { texture = texture, layer = layer, y = row, w = width, h = rows, d = 1 },
                cycle: false);
        }
    }

    internal override void EndCore() => Xdl.SDL_EndGPUCopyPass(copyPass);

    /// <summary>
    /// Mapping with cycle true gives fresh transfer-buffer memory while uploads recorded earlier
    /// still read the old one. piece must fit the transfer buffer, and the buffer is unmapped
    /// before the upload that reads it is recorded.
    /// </summary>
    private unsafe void Stage(ReadOnlySpan<byte> piece)
    {
        var mapped = Mapped(Xdl.SDL_MapGPUTransferBuffer(gpuDevice.Device, transferBuffer.Pointer, cycle: true));
        piece.CopyTo(new Span<byte>((void*)mapped, piece.Length));
        Xdl.SDL_UnmapGPUTransferBuffer(gpuDevice.Device, transferBuffer.Pointer);
    }
}
