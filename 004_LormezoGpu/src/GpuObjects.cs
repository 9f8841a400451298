using XdlSharp;

namespace Lormezo.Gpu;

/// <summary>
/// How a sampler reads a texture.
/// </summary>
public sealed record SamplerConfig;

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
