// Stand-in for the SDL3 binding XdlSharp: the SDL_gpu handle and create-info declarations Lormezo
// uses, with no members yet.
namespace XdlSharp;

public struct SDL_GPUTexture;

public struct SDL_GPUBuffer;

public struct SDL_GPUSampler;

public struct SDL_GPUTransferBuffer;

public struct SDL_GPUShader;

public struct SDL_GPUGraphicsPipeline;

public struct SDL_GPUComputePipeline;

public struct SDL_GPUFence;

public struct SDL_GPUShaderCreateInfo;

public struct SDL_GPUGraphicsPipelineCreateInfo;

public struct SDL_GPUComputePipelineCreateInfo;

[Flags]
public enum SDL_GPUBufferUsageFlags : uint
{
    SDL_GPU_BUFFERUSAGE_VERTEX = 1u << 0,
    SDL_GPU_BUFFERUSAGE_INDEX = 1u << 1,
    SDL_GPU_BUFFERUSAGE_INDIRECT = 1u << 2,
    SDL_GPU_BUFFERUSAGE_GRAPHICS_STORAGE_READ = 1u << 3,
    SDL_GPU_BUFFERUSAGE_COMPUTE_STORAGE_READ = 1u << 4,
    SDL_GPU_BUFFERUSAGE_COMPUTE_STORAGE_WRITE = 1u << 5,
}
