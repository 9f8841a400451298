using System.Runtime.CompilerServices;
using Lormezo.Shaders;
using XdlSharp;

namespace Lormezo.Gpu;

/// <summary>
/// The GPU an app renders with: it makes the GPU's resources, releases them once each is disposed, and
/// hands out command buffers.
/// </summary>
public abstract class GpuDevice : IDisposable
{
    /// <summary>
    /// The size of the transfer buffer copy passes upload through.
    /// </summary>
    private const uint UploadTransferBufferSize = 1 << 20;

    private UploadTransferBuffer? _uploadTransferBuffer;
    private bool _disposed;

    /// <param name="driver">The name of the driver the device runs on, such as "vulkan".</param>
    /// <param name="debugName">The name the device shows in GPU debuggers, if any.</param>
    internal GpuDevice(string driver, string? debugName)
    {
        Driver = driver;
        DebugName = debugName;
    }

    internal string Driver { get; }

    internal string? DebugName { get; }

    internal abstract string DeviceName { get; }

    internal abstract string? DriverVersion { get; }

    /// <summary>
    /// Gets the transfer buffer every copy pass uploads through, made on first use.
    /// </summary>
    internal UploadTransferBuffer UploadTransferBuffer => _uploadTransferBuffer ??= CreateUploadTransferBuffer(UploadTransferBufferSize);

    public ShaderFormats GetSupportedShaderFormats() => GetSupportedShaderFormatsCore();

    public bool IsTextureFormatSupported(TextureFormat format, TextureType type, TextureUsage usage) =>
        IsTextureFormatSupportedCore(format, type, usage);

    public bool IsSampleCountSupported(TextureFormat format, SampleCount sampleCount) =>
        IsSampleCountSupportedCore(format, sampleCount);

    public CommandBuffer AcquireCommandBuffer()
    {
        var commandBuffer = AcquireCommandBufferCore();
        commandBuffer.GpuDevice = this;
        return commandBuffer;
    }

    public Sampler CreateSampler(SamplerConfig config) => new(this, CreateSamplerCore(config));

    public Texture CreateTexture(ShortSize size, TextureFormat format, TextureUsage usage, SampleCount sampleCount = SampleCount.One) =>
        new(this, CreateTextureCore(TextureType.Type2D, size, 1, format, usage, sampleCount), size, format, usage);

    public TextureArray CreateTextureArray(ShortSize size, uint layerCount, TextureFormat format, TextureUsage usage) =>
        new(this, CreateTextureCore(TextureType.Type2DArray, size, layerCount, format, usage, SampleCount.One), size, layerCount, format, usage);

    /// <summary>
    /// Makes a vertex buffer of <paramref name="count"/> vertices of type <typeparamref name="T"/>.
    /// </summary>
    public GpuVertexBuffer<T> CreateVertexBufferFor<T>(int count) where T : unmanaged, IVertexType =>
        new(this, CreateBuffer<T>(SDL_GPUBufferUsageFlags.SDL_GPU_BUFFERUSAGE_VERTEX, count), count);

    /// <summary>
    /// Makes an index buffer of <paramref name="count"/> indices of <paramref name="elementSize"/>.
    /// </summary>
    public GpuIndexBuffer CreateIndexBuffer(IndexElementSize elementSize, int count) =>
        new(this, elementSize == IndexElementSize.ThirtyTwoBit
            ? CreateBuffer<uint>(SDL_GPUBufferUsageFlags.SDL_GPU_BUFFERUSAGE_INDEX, count)
            : CreateBuffer<ushort>(SDL_GPUBufferUsageFlags.SDL_GPU_BUFFERUSAGE_INDEX, count), count, elementSize);

    /// <summary>
    /// Makes a storage buffer of <paramref name="count"/> elements of type <typeparamref name="T"/>,
    /// which graphics and compute shaders read, compute shaders write, and indirect dispatches read
    /// their group counts from.
    /// </summary>
    public GpuStorageBuffer<T> CreateStorageBufferFor<T>(int count) where T : unmanaged =>
        new(this, CreateBuffer<T>(
            SDL_GPUBufferUsageFlags.SDL_GPU_BUFFERUSAGE_GRAPHICS_STORAGE_READ |
            SDL_GPUBufferUsageFlags.SDL_GPU_BUFFERUSAGE_COMPUTE_STORAGE_READ |
            SDL_GPUBufferUsageFlags.SDL_GPU_BUFFERUSAGE_COMPUTE_STORAGE_WRITE |
            SDL_GPUBufferUsageFlags.SDL_GPU_BUFFERUSAGE_INDIRECT, count), count);

    public UploadTransferBuffer CreateUploadTransferBuffer(uint sizeInBytes) =>
        new(this, CreateUploadTransferBufferCore(sizeInBytes), sizeInBytes);

    /// <param name="structuredStorageBuffers">How many of the storage buffers the shader binds it reads as structured elements.</param>
    public GpuShader CreateShader(in SDL_GPUShaderCreateInfo createInfo, byte structuredStorageBuffers) =>
        new(this, CreateShaderCore(in createInfo, structuredStorageBuffers));

    public GraphicsPipeline CreateGraphicsPipeline(in SDL_GPUGraphicsPipelineCreateInfo createInfo) =>
        new(this, CreateGraphicsPipelineCore(in createInfo));

    public ComputePipeline CreateComputePipeline(in SDL_GPUComputePipelineCreateInfo createInfo, byte structuredReadOnlyStorageBuffers, byte structuredReadWriteStorageBuffers) =>
        new(this, CreateComputePipelineCore(in createInfo, structuredReadOnlyStorageBuffers, structuredReadWriteStorageBuffers));

    /// <summary>
    /// Gets a value indicating whether the GPU has finished the work <paramref name="fence"/> follows.
    /// </summary>
    public bool QueryFence(GpuFence fence) => QueryFenceCore(fence.Pointer);

    /// <summary>
    /// Waits until the GPU has finished the work of all <paramref name="fences"/>, or with
    /// <paramref name="waitAll"/> false, of any of them.
    /// </summary>
    public void WaitForFences(ReadOnlySpan<GpuFence> fences, bool waitAll) => WaitForFencesCore(fences, waitAll);

    /// <summary>
    /// Releases the device's own transfer buffer, then the device; the resources it made are released
    /// by disposing them.
    /// </summary>
    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        _uploadTransferBuffer?.Dispose();
        DestroyCore();
    }

    private Pointer<SDL_GPUBuffer> CreateBuffer<T>(SDL_GPUBufferUsageFlags usage, int count) where T : unmanaged
    {
        var stride = (uint)Unsafe.SizeOf<T>();
        return CreateBufferCore(usage, checked(stride * (uint)count), stride);
    }

    internal abstract ShaderFormats GetSupportedShaderFormatsCore();

    internal abstract bool IsTextureFormatSupportedCore(TextureFormat format, TextureType type, TextureUsage usage);

    internal abstract bool IsSampleCountSupportedCore(TextureFormat format, SampleCount sampleCount);

    internal abstract CommandBuffer AcquireCommandBufferCore();

    internal abstract Pointer<SDL_GPUSampler> CreateSamplerCore(SamplerConfig config);

    internal abstract Pointer<SDL_GPUTexture> CreateTextureCore(TextureType type, ShortSize size, uint layerCount, TextureFormat format, TextureUsage usage, SampleCount sampleCount);

    internal abstract Pointer<SDL_GPUBuffer> CreateBufferCore(SDL_GPUBufferUsageFlags usage, uint sizeInBytes, uint stride);

    internal abstract Pointer<SDL_GPUTransferBuffer> CreateUploadTransferBufferCore(uint sizeInBytes);

    internal abstract Pointer<SDL_GPUShader> CreateShaderCore(in SDL_GPUShaderCreateInfo createInfo, byte structuredStorageBuffers);

    internal abstract Pointer<SDL_GPUGraphicsPipeline> CreateGraphicsPipelineCore(in SDL_GPUGraphicsPipelineCreateInfo createInfo);

    internal abstract Pointer<SDL_GPUComputePipeline> CreateComputePipelineCore(in SDL_GPUComputePipelineCreateInfo createInfo, byte structuredReadOnlyStorageBuffers, byte structuredReadWriteStorageBuffers);

    internal abstract void ReleaseTextureCore(Pointer<SDL_GPUTexture> texture);

    internal abstract void ReleaseBufferCore(Pointer<SDL_GPUBuffer> buffer);

    internal abstract void ReleaseTransferBufferCore(Pointer<SDL_GPUTransferBuffer> transferBuffer);

    internal abstract void ReleaseSamplerCore(Pointer<SDL_GPUSampler> sampler);

    internal abstract void ReleaseShaderCore(Pointer<SDL_GPUShader> shader);

    internal abstract void ReleaseGraphicsPipelineCore(Pointer<SDL_GPUGraphicsPipeline> pipeline);

    internal abstract void ReleaseComputePipelineCore(Pointer<SDL_GPUComputePipeline> pipeline);

    internal abstract bool QueryFenceCore(Pointer<SDL_GPUFence> fence);

    internal abstract void ReleaseFenceCore(Pointer<SDL_GPUFence> fence);

    internal abstract void WaitForFencesCore(ReadOnlySpan<GpuFence> fences, bool waitAll);

    internal abstract void DestroyCore();
}
