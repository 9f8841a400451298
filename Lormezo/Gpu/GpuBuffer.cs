using XdlSharp;

namespace Lormezo.Gpu;

/// <summary>
/// A buffer on the GPU of <see cref="Size"/> elements.
/// </summary>
public abstract class GpuBuffer : GpuResource<SDL_GPUBuffer>
{
    private protected GpuBuffer(GpuDevice gpuDevice, Pointer<SDL_GPUBuffer> sdlBuffer, int size)
        : base(sdlBuffer, gpuDevice.ReleaseBufferCore) => Size = size;

    internal Pointer<SDL_GPUBuffer> SdlBuffer => Pointer;

    /// <summary>
    /// Gets the number of elements the buffer holds.
    /// </summary>
    public int Size { get; }
}

/// <summary>
/// A buffer of vertices.
/// </summary>
public abstract class GpuVertexBuffer : GpuBuffer
{
    private protected GpuVertexBuffer(GpuDevice gpuDevice, Pointer<SDL_GPUBuffer> sdlBuffer, int size)
        : base(gpuDevice, sdlBuffer, size)
    {
    }

    internal Pointer<SDL_GPUBuffer> SdlVertexBuffer => Pointer;
}

/// <summary>
/// A buffer of vertices of type <typeparamref name="T"/>.
/// </summary>
public sealed class GpuVertexBuffer<T> : GpuVertexBuffer where T : unmanaged, IVertexType
{
    internal GpuVertexBuffer(GpuDevice gpuDevice, Pointer<SDL_GPUBuffer> sdlBuffer, int size)
        : base(gpuDevice, sdlBuffer, size)
    {
    }
}

/// <summary>
/// A buffer of 16- or 32-bit vertex indices.
/// </summary>
public sealed class GpuIndexBuffer : GpuBuffer
{
    internal GpuIndexBuffer(GpuDevice gpuDevice, Pointer<SDL_GPUBuffer> sdlBuffer, int size, IndexElementSize elementSize)
        : base(gpuDevice, sdlBuffer, size) => ElementSize = elementSize;

    public IndexElementSize ElementSize { get; }
}

/// <summary>
/// A buffer shaders read, and compute shaders write, as structured elements.
/// </summary>
public abstract class GpuStorageBuffer : GpuBuffer
{
    private protected GpuStorageBuffer(GpuDevice gpuDevice, Pointer<SDL_GPUBuffer> sdlBuffer, int size)
        : base(gpuDevice, sdlBuffer, size)
    {
    }
}

/// <summary>
/// A storage buffer of elements of type <typeparamref name="T"/>.
/// </summary>
public sealed class GpuStorageBuffer<T> : GpuStorageBuffer where T : unmanaged
{
    internal GpuStorageBuffer(GpuDevice gpuDevice, Pointer<SDL_GPUBuffer> sdlBuffer, int size)
        : base(gpuDevice, sdlBuffer, size)
    {
    }
}

/// <summary>
/// A vertex struct a vertex buffer holds.
/// </summary>
public interface IVertexType;
