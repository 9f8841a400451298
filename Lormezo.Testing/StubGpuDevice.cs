/*
 * Stands in for a GPU device in tests by handing out counter-based fake handles and keeping byte
 * arrays in place of GPU memory. StubGpuDeviceOptions answers the shader format, texture format
 * and sample count queries. Each create method registers its handle in the dictionaries under one
 * lock, and each release method removes it again. OnSubmitted takes a command buffer, applies its
 * uploads to the stored buffer and texture bytes, and then records it. The read methods copy those
 * bytes back out under the same lock, and fences always report as finished.
 */
using System.Runtime.InteropServices;
using Lormezo.Gpu;
using Lormezo.Shaders;
using XdlSharp;

namespace Lormezo.Testing;

/// <summary>
/// Options for <see cref="StubGpuDevice" />.
/// </summary>
public sealed record StubGpuDeviceOptions
{
    /// <summary>
    /// Gets the shader formats reported as supported by the stub device.
    /// </summary>
    /// <remarks>
    /// Defaults to all flags in <see cref="ShaderFormats" />.
    /// </remarks>
    public ShaderFormats ShaderFormats { get; init; } = new(uint.MaxValue);

    /// <summary>
    /// Gets a delegate determining whether a texture format is supported for a given texture
    /// type and usage.
    /// </summary>
    /// <remarks>
    /// Defaults to a delegate always returning <c>true</c>.
    /// </remarks>
    public Func<TextureFormat, TextureType, TextureUsage, bool> IsTextureFormatSupported { get; init; } = (_, _, _) => true;

    /// <summary>
    /// Gets a delegate determining whether a texture format and sample count are supported.
    /// </summary>
    /// <remarks>
    /// Defaults to a delegate always returning <c>true</c>.
    /// </remarks>
    public Func<TextureFormat, SampleCount, bool> IsSampleCountSupported { get; init; } = (_, _) => true;

    /// <summary>
    /// Gets the default options.
    /// </summary>
    public static readonly StubGpuDeviceOptions Default = new();
}

/// <summary>
/// A <see cref="GpuDevice" /> that reports as ready and runs without creating a GPU device.
/// </summary>
/// <remarks>
/// <para>
/// Records the uploads recorded into each command buffer on submit, in the order submitted.
/// Buffer and texture uploads are also applied to the contents read back by
/// <see cref="ReadVertexBuffer{T}" />, <see cref="ReadIndexBuffer" />,
/// <see cref="ReadStorageBuffer{T}" />, and <see cref="ReadTexture" />.
/// <see cref="GpuDevice.WaitForFences" /> returns without waiting since there is no GPU.
/// </para>
/// </remarks>
/// <example>
/// <code><![CDATA[
/// var device = StubGpuDevice.Create();
/// var buffer = device.CreateVertexBufferFor<Position>(3);
/// var bytes = MemoryMarshal.Cast<Position, byte>(new Position[] { (0, 0), (1, 0), (0, 1) });
///
/// var commandBuffer = device.AcquireCommandBuffer();
/// var copyPass = commandBuffer.BeginCopyPass();
/// commandBuffer.UploadToBuffer(copyPass, buffer, bytes);
/// commandBuffer.EndCopyPass(copyPass);
/// commandBuffer.Submit();
///
/// _ = device.ReadVertexBuffer(buffer); // Positions, as uploaded.
/// ]]></code>
/// </example>
public sealed class StubGpuDevice : GpuDevice
{
    /// <summary>
    /// Supplies the answers to the capability queries. It is never null because Create falls back
    /// to Default.
    /// </summary>
    private readonly StubGpuDeviceOptions _options;
    /// <summary>
    /// One counter is shared by every kind of handle. Interlocked.Increment makes the first handle
    /// 1, so no handle is ever null, and no two handles from this device are equal.
    /// </summary>
    private long _lastHandle;
    /// <summary>
    /// Guards every dictionary and the submitted list. Handle allocation does not take it because
    /// it goes through Interlocked instead.
    /// </summary>
    private readonly Lock _lock = new();
    private readonly List<StubCommandBuffer> _submittedCommandBuffers = [];
    /// <summary>
    /// Holds one zero-filled array per live buffer, sized at creation. Buffer uploads copy into
    /// this array and never replace it.
    /// </summary>
    private readonly Dictionary<nint, byte[]> _bufferContents = [];
    /// <summary>
    /// Doubles as the set of live textures. Apply keeps texture uploads only for handles found
    /// here, and release uses the layer count to know which layer entries to remove.
    /// </summary>
    private readonly Dictionary<nint, uint> _textureLayerCounts = [];
    /// <summary>
    /// A layer gets an entry only when an upload reaches it. ReadTexture returns zeros for any
    /// layer without an entry.
    /// </summary>
    private readonly Dictionary<(nint Texture, uint Layer), byte[]> _textureContents = [];
    /// <summary>
    /// Records each buffer's stride at creation so GetBufferStride can return it later.
    /// </summary>
    private readonly Dictionary<nint, uint> _bufferStrides = [];
    /// <summary>
    /// Maps each shader handle to the structured storage buffer count it was created with.
    /// GetStructuredStorageBuffers reads these counts back.
    /// </summary>
    private readonly Dictionary<nint, byte> _shaderStructuredStorageBuffers = [];

    /// <summary>
    /// Maps each compute pipeline to its read-only and read-write structured storage buffer counts.
    /// </summary>
    private readonly Dictionary<nint, (
        byte StructuredReadOnlyStorageBuffers,
        byte StructuredReadWriteStorageBuffers
    )> _computePipelineStructuredStorageBuffers = [];

    private StubGpuDevice(StubGpuDeviceOptions options) : base("stub", null)
    {
        _options = options;
    }

    /// <summary>
    /// Creates a stub GPU device with the specified options.
    /// </summary>
    public static StubGpuDevice Create(StubGpuDeviceOptions? options = null)
    {
        // With no options given, every device shares the single Default instance, which has
        // init-only properties.
        return new StubGpuDevice(options ?? StubGpuDeviceOptions.Default);
    }

    /// <summary>
    /// Gets the command buffers submitted so far, in the order submitted.
    /// </summary>
    public IReadOnlyList<StubCommandBuffer> SubmittedCommandBuffers
    {
        get
        {
            using (_lock.EnterScope())
            {
                // Returns a copy, so callers can enumerate it while other threads keep submitting.
                return _submittedCommandBuffers.ToArray();
            }
        }
    }

    /// <summary>
    /// Clears the recorded submitted command buffers.
    /// </summary>
    public void ClearSubmittedCommandBuffers()
    {
        using (_lock.EnterScope())
        {
            // Only the record is cleared. Uploads already applied to buffer and texture contents
            // remain.
            _submittedCommandBuffers.Clear();
        }
    }

    /// <summary>
    /// Creates a swapchain texture with a synthetic handle.
    /// </summary>
    public SwapchainTexture CreateSwapchainTexture(
        ShortSize size, TextureFormat format = TextureFormat.R8G8B8A8Unorm
    )
    {
        // The handle is not added to _textureLayerCounts, so Apply drops any texture upload that
        // targets it.
        return new SwapchainTexture(
            NextHandle<SDL_GPUTexture>(), size, format, TextureUsage.ColorTarget
        );
    }

    /// <inheritdoc cref="GpuDevice.ReadVertexBuffer{T}" />
    public T[] ReadVertexBuffer<T>(GpuVertexBuffer<T> vertexBuffer) where T : unmanaged, IVertexType
    {
        ArgumentNullException.ThrowIfNull(vertexBuffer);
        // ReadBuffer treats Size as a count of T elements, not bytes.
        return ReadBuffer<T>(vertexBuffer.SdlVertexBuffer, vertexBuffer.Size, nameof(GpuVertexBuffer));
    }

    /// <inheritdoc cref="GpuDevice.ReadIndexBuffer" />
    public uint[] ReadIndexBuffer(GpuIndexBuffer indexBuffer)
    {
        ArgumentNullException.ThrowIfNull(indexBuffer);

        // A 32-bit buffer is read as uint directly. A 16-bit buffer is read as ushort and widened,
        // so bytes 01 00 02 00 give [1, 2] on a little-endian machine.
        if (indexBuffer.ElementSize == IndexElementSize.ThirtyTwoBit)
        {
            return ReadBuffer<uint>(indexBuffer.SdlBuffer, indexBuffer.Size, nameof(GpuIndexBuffer));
        }

        var raw = ReadBuffer<ushort>(indexBuffer.SdlBuffer, indexBuffer.Size, nameof(GpuIndexBuffer));
        return Array.ConvertAll(raw, static index => (uint)index);
    }

    /// <inheritdoc cref="GpuDevice.ReadStorageBuffer{T}" />
    public T[] ReadStorageBuffer<T>(GpuStorageBuffer<T> storageBuffer) where T : unmanaged
    {
        ArgumentNullException.ThrowIfNull(storageBuffer);
        return ReadBuffer<T>(storageBuffer.SdlBuffer, storageBuffer.Size, nameof(GpuStorageBuffer));
    }

    /// <inheritdoc cref="GpuDevice.ReadTexture" />
    public byte[] ReadTexture(Texture texture, uint layer = 0)
    {
        ArgumentNullException.ThrowIfNull(texture);
        ObjectDisposedException.ThrowIf(texture.IsDisposed, texture);

        // For a TextureArray with LayerCount 4, layers 0 to 3 are accepted. Any other texture
        // accepts only layer 0.
        ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(
            layer, texture is TextureArray array ? array.LayerCount : 1
        );

        using (_lock.EnterScope())
        {
            // Returns a copy, so the caller cannot change the stored layer.
            if (_textureContents.TryGetValue((HandleOf(texture.SdlGpuTexture), layer), out var contents))
                return contents.ToArray();
        }

        // A layer that never received an upload, or was removed on release, reads back as zeros.
        // The size comes from the format and the texture dimensions.
        return new byte[texture.Format.CalculateSizeInBytes(texture.Size.Width, texture.Size.Height)];
    }

    /// <summary>
    /// Counts the (texture, layer) entries that currently hold uploaded data.
    /// </summary>
    internal int TextureContentCount
    {
        get
        {
            using (_lock.EnterScope())
            {
                return _textureContents.Count;
            }
        }
    }

    /// <summary>
    /// All uploads are applied in their recorded order under a single lock, so a later upload
    /// overwrites an earlier one. A reader never sees a command buffer only half applied.
    /// </summary>
    internal void OnSubmitted(StubCommandBuffer commandBuffer)
    {
        using (_lock.EnterScope())
        {
            foreach (var upload in commandBuffer.Uploads)
            {
                Apply(upload);
            }

            _submittedCommandBuffers.Add(commandBuffer);
        }
    }

    private void Apply(StubUpload upload)
    {
        // A texture upload replaces the whole layer with upload.Data, storing the same array
        // rather than a copy. An upload to an unknown or released texture is dropped.
        if (upload.IsTexture)
        {
            if (_textureLayerCounts.ContainsKey(upload.Handle))
            {
                _textureContents[(upload.Handle, upload.Layer)] = upload.Data;
            }

            return;
        }

        // Data is copied starting at byte 0 of the buffer's array. Span.CopyTo throws if the data
        // is longer than the buffer, and an upload to a released buffer is ignored.
        if (_bufferContents.TryGetValue(upload.Handle, out var existing))
        {
            upload.Data.CopyTo(existing.AsSpan());
        }
    }

    private T[] ReadBuffer<T>(
        Pointer<SDL_GPUBuffer> buffer, int size, string bufferName
    ) where T : unmanaged
    {
        // A null pointer means the wrapper is disposed, so the error names the wrapper type that
        // was passed in.
        if (buffer.IsNull)
            throw new ObjectDisposedException(bufferName);

        using (_lock.EnterScope())
        {
            // The bytes are reinterpreted as T and then cut to size elements. For example, 36
            // bytes read as Vector3 give 3 elements, and a size of 2 keeps the first two. An
            // unregistered handle throws KeyNotFoundException.
            var contents = MemoryMarshal.Cast<byte, T>(_bufferContents[HandleOf(buffer)]);
            return contents[..size].ToArray();
        }
    }

    internal unsafe Pointer<T> NextHandle<T>() where T : unmanaged
    {
        // The counter value is cast to a pointer that is never dereferenced. Its only use is as a
        // unique identity.
        return (T*)Interlocked.Increment(ref _lastHandle);
    }

    internal static nint HandleOf<T>(Pointer<T> pointer) where T : unmanaged
    {
        // The pointer's address value is the key for every dictionary.
        return pointer;
    }

    internal override string DeviceName => "Lormezo stub GPU device";
    internal override string? DriverVersion => null;

    /// <summary>
    /// The capability queries below return whatever the options supply.
    /// </summary>
    internal override ShaderFormats GetSupportedShaderFormatsCore()
    {
        return _options.ShaderFormats;
    }

    internal override bool IsTextureFormatSupportedCore(
        TextureFormat format, TextureType type, TextureUsage usage
    )
    {
        return _options.IsTextureFormatSupported(format, type, usage);
    }

    internal override bool IsSampleCountSupportedCore(TextureFormat format, SampleCount sampleCount)
    {
        return _options.IsSampleCountSupported(format, sampleCount);
    }

    internal override CommandBuffer AcquireCommandBufferCore()
    {
        // Each acquire returns a new StubCommandBuffer given this device.
        return new StubCommandBuffer(this);
    }

    internal override Pointer<SDL_GPUSampler> CreateSamplerCore(SamplerConfig config)
    {
        // Samplers are not tracked, which is why their release does nothing.
        return NextHandle<SDL_GPUSampler>();
    }

    internal override Pointer<SDL_GPUTexture> CreateTextureCore(
        TextureType type,
        ShortSize size,
        uint layerCount,
        TextureFormat format,
        TextureUsage usage,
        SampleCount sampleCount
    )
    {
        var handle = NextHandle<SDL_GPUTexture>();

        using (_lock.EnterScope())
        {
            // Add would throw on a duplicate handle, but the counter never repeats a value.
            _textureLayerCounts.Add(HandleOf(handle), layerCount);
        }

        return handle;
    }

    internal override Pointer<SDL_GPUBuffer> CreateBufferCore(
        SDL_GPUBufferUsageFlags usage, uint sizeInBytes, uint stride
    )
    {
        var handle = NextHandle<SDL_GPUBuffer>();

        using (_lock.EnterScope())
        {
            // The array starts zero-filled, so a buffer that was never uploaded to reads back as
            // zeros.
            _bufferContents.Add(HandleOf(handle), new byte[sizeInBytes]);
            _bufferStrides.Add(HandleOf(handle), stride);
        }

        return handle;
    }

    internal uint GetBufferStride(GpuStorageBuffer buffer)
    {
        using (_lock.EnterScope())
        {
            // Throws KeyNotFoundException once the buffer has been released.
            return _bufferStrides[HandleOf(buffer.SdlBuffer)];
        }
    }

    internal (byte VertexShaderStructuredStorageBuffers,
        byte FragmentShaderStructuredStorageBuffers) GetStructuredStorageBuffers(
            GraphicsShaderProgram program)
    {
        using (_lock.EnterScope())
        {
            // Both shaders must still be registered, or the indexer throws.
            return (
                _shaderStructuredStorageBuffers[HandleOf(program.VertexShader.Pointer)],
                _shaderStructuredStorageBuffers[HandleOf(program.FragmentShader.Pointer)]
            );
        }
    }

    internal (byte StructuredReadOnlyStorageBuffers, byte StructuredReadWriteStorageBuffers)
        GetStructuredStorageBuffers(ComputePipeline pipeline)
    {
        using (_lock.EnterScope())
        {
            return _computePipelineStructuredStorageBuffers[HandleOf(pipeline.Pointer)];
        }
    }

    internal override Pointer<SDL_GPUTransferBuffer> CreateUploadTransferBufferCore(
        uint sizeInBytes
    )
    {
        // Transfer buffers are not tracked and get no storage.
        return NextHandle<SDL_GPUTransferBuffer>();
    }

    internal override Pointer<SDL_GPUShader> CreateShaderCore(
        in SDL_GPUShaderCreateInfo createInfo, byte structuredStorageBuffers
    )
    {
        var handle = NextHandle<SDL_GPUShader>();

        using (_lock.EnterScope())
        {
            _shaderStructuredStorageBuffers.Add(HandleOf(handle), structuredStorageBuffers);
        }

        return handle;
    }

    internal override Pointer<SDL_GPUGraphicsPipeline> CreateGraphicsPipelineCore(
        in SDL_GPUGraphicsPipelineCreateInfo createInfo
    )
    {
        return NextHandle<SDL_GPUGraphicsPipeline>();
    }

    internal override Pointer<SDL_GPUComputePipeline> CreateComputePipelineCore(
        in SDL_GPUComputePipelineCreateInfo createInfo,
        byte structuredReadOnlyStorageBuffers,
        byte structuredReadWriteStorageBuffers
    )
    {
        var handle = NextHandle<SDL_GPUComputePipeline>();

        using (_lock.EnterScope())
        {
            _computePipelineStructuredStorageBuffers.Add(
                HandleOf(handle),
                (structuredReadOnlyStorageBuffers, structuredReadWriteStorageBuffers)
            );
        }

        return handle;
    }

    internal override void ReleaseTextureCore(Pointer<SDL_GPUTexture> texture)
    {
        var handle = HandleOf(texture);

        using (_lock.EnterScope())
        {
            // Releasing an unknown or already released texture does nothing. Otherwise the loop
            // removes the entries for layers 0 to layerCount minus 1.
            if (!_textureLayerCounts.Remove(handle, out var layerCount))
                return;

            for (var layer = 0u; layer < layerCount; layer++)
            {
                _textureContents.Remove((handle, layer));
            }
        }
    }

    internal override void ReleaseBufferCore(Pointer<SDL_GPUBuffer> buffer)
    {
        using (_lock.EnterScope())
        {
            // Dictionary.Remove does nothing for a missing key, so releasing a buffer twice is
            // harmless.
            _bufferContents.Remove(HandleOf(buffer));
            _bufferStrides.Remove(HandleOf(buffer));
        }
    }

    internal override void ReleaseTransferBufferCore(Pointer<SDL_GPUTransferBuffer> transferBuffer)
    {
    }

    internal override void ReleaseSamplerCore(Pointer<SDL_GPUSampler> sampler)
    {
    }

    internal override void ReleaseShaderCore(Pointer<SDL_GPUShader> shader)
    {
        using (_lock.EnterScope())
        {
            _shaderStructuredStorageBuffers.Remove(HandleOf(shader));
        }
    }

    internal override void ReleaseGraphicsPipelineCore(Pointer<SDL_GPUGraphicsPipeline> pipeline)
    {
    }

    internal override void ReleaseComputePipelineCore(Pointer<SDL_GPUComputePipeline> pipeline)
    {
        using (_lock.EnterScope())
        {
            _computePipelineStructuredStorageBuffers.Remove(HandleOf(pipeline));
        }
    }

    internal override bool QueryFenceCore(Pointer<SDL_GPUFence> fence)
    {
        // Every fence reports as signaled right away, because submission applies uploads
        // synchronously.
        return true;
    }

    internal override void ReleaseFenceCore(Pointer<SDL_GPUFence> fence)
    {
    }

    internal override void WaitForFencesCore(ReadOnlySpan<GpuFence> fences, bool waitAll)
    {
    }

    /// <summary>
    /// No native resources exist, so there is nothing to destroy.
    /// </summary>
    internal override void DestroyCore()
    {
    }
}
