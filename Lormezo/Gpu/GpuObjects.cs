using XdlSharp;

namespace Lormezo.Gpu;

/// <summary>
/// How a sampler reads a texture: its filters, how coordinates outside 0..1 wrap, its mip levels,
/// anisotropy, and the comparison depth samplers make.
/// </summary>
public sealed record SamplerConfig
{
    public SamplerConfig(
        TextureFilter magFilter,
        TextureFilter minFilter,
        SamplerMipmapMode mipmapMode,
        SamplerAddressMode addressModeU,
        SamplerAddressMode addressModeV,
        SamplerAddressMode addressModeW,
        float mipLodBias,
        float minLod,
        float maxLod,
        float maxAnisotropy,
        bool anisotropyEnabled,
        CompareOperation compareOperation,
        bool compareEnabled)
    {
        MagFilter = magFilter;
        MinFilter = minFilter;
        MipmapMode = mipmapMode;
        AddressModeU = addressModeU;
        AddressModeV = addressModeV;
        AddressModeW = addressModeW;
        MipLodBias = mipLodBias;
        MinLod = minLod;
        MaxLod = maxLod;
        MaxAnisotropy = maxAnisotropy;
        AnisotropyEnabled = anisotropyEnabled;
        CompareOperation = compareOperation;
        CompareEnabled = compareEnabled;
    }

    public TextureFilter MagFilter { get; init; }
    public TextureFilter MinFilter { get; init; }
    public SamplerMipmapMode MipmapMode { get; init; }
    public SamplerAddressMode AddressModeU { get; init; }
    public SamplerAddressMode AddressModeV { get; init; }
    public SamplerAddressMode AddressModeW { get; init; }
    public float MipLodBias { get; init; }
    public float MinLod { get; init; }
    public float MaxLod { get; init; }
    public float MaxAnisotropy { get; init; }
    public bool AnisotropyEnabled { get; init; }
    public CompareOperation CompareOperation { get; init; }
    public bool CompareEnabled { get; init; }
}

/// <summary>
/// Reads textures for shaders, as the <see cref="SamplerConfig"/> it was made with sets.
/// </summary>
public sealed class Sampler : GpuResource<SDL_GPUSampler>
{
    internal Sampler(GpuDevice gpuDevice, Pointer<SDL_GPUSampler> pointer) : base(pointer, gpuDevice.ReleaseSamplerCore)
    {
    }
}

/// <summary>
/// A buffer the CPU writes data into for copy passes to upload.
/// </summary>
public sealed class UploadTransferBuffer : GpuResource<SDL_GPUTransferBuffer>
{
    internal UploadTransferBuffer(GpuDevice gpuDevice, Pointer<SDL_GPUTransferBuffer> pointer, uint sizeInBytes)
        : base(pointer, gpuDevice.ReleaseTransferBufferCore) => SizeInBytes = sizeInBytes;

    internal uint SizeInBytes { get; }
}

/// <summary>
/// Signals when the GPU has finished a submitted command buffer.
/// </summary>
public sealed class GpuFence : GpuResource<SDL_GPUFence>
{
    internal GpuFence(GpuDevice gpuDevice, Pointer<SDL_GPUFence> pointer) : base(pointer, gpuDevice.ReleaseFenceCore)
    {
    }
}

/// <summary>
/// A compiled shader stage.
/// </summary>
public sealed class GpuShader : GpuResource<SDL_GPUShader>
{
    internal GpuShader(GpuDevice gpuDevice, Pointer<SDL_GPUShader> pointer) : base(pointer, gpuDevice.ReleaseShaderCore)
    {
    }
}

/// <summary>
/// The vertex and fragment shaders a graphics pipeline runs.
/// </summary>
public sealed record GraphicsShaderProgram(GpuShader VertexShader, GpuShader FragmentShader);

/// <summary>
/// The shaders and fixed-function state draws run with.
/// </summary>
public sealed class GraphicsPipeline : GpuResource<SDL_GPUGraphicsPipeline>
{
    internal GraphicsPipeline(GpuDevice gpuDevice, Pointer<SDL_GPUGraphicsPipeline> pointer) : base(pointer, gpuDevice.ReleaseGraphicsPipelineCore)
    {
    }
}

/// <summary>
/// The compute shader dispatches run.
/// </summary>
public sealed class ComputePipeline : GpuResource<SDL_GPUComputePipeline>
{
    internal ComputePipeline(GpuDevice gpuDevice, Pointer<SDL_GPUComputePipeline> pointer) : base(pointer, gpuDevice.ReleaseComputePipelineCore)
    {
    }
}
