using XdlSharp;

namespace Lormezo.Gpu;

/// <summary>
/// Uploads data into buffers and textures; recorded through <see cref="CommandBuffer.UploadToBuffer"/>
/// and <see cref="CommandBuffer.UploadToTexture"/>.
/// </summary>
public abstract class CopyPass
{
    private protected CopyPass(GpuDevice gpuDevice) => GpuDevice = gpuDevice;

    internal GpuDevice GpuDevice { get; }

    internal abstract void UploadToBufferCore(ReadOnlySpan<byte> data, Pointer<SDL_GPUBuffer> buffer, bool cycle);

    internal abstract void UploadToTextureCore(ReadOnlySpan<byte> data, Pointer<SDL_GPUTexture> texture, uint layer, uint width, uint height);

    internal abstract void EndCore();
}
