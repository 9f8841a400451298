using XdlSharp;

namespace Lormezo.Gpu;

/// <summary>
/// A 2D texture on the GPU.
/// </summary>
public class Texture : GpuResource<SDL_GPUTexture>
{
    /// <param name="gpuDevice">
    /// The device that made the texture and releases it, or <see langword="null"/> where something
    /// else owns the native texture.
    /// </param>
    internal Texture(GpuDevice? gpuDevice, Pointer<SDL_GPUTexture> sdlGpuTexture, ShortSize size, TextureFormat format, TextureUsage usage)
        : base(sdlGpuTexture, gpuDevice is null ? null : gpuDevice.ReleaseTextureCore)
    {
        Size = size;
        Format = format;
        Usage = usage;
    }

    internal Pointer<SDL_GPUTexture> SdlGpuTexture => Pointer;

    public ShortSize Size { get; }

    public TextureFormat Format { get; }

    public TextureUsage Usage { get; }
}

/// <summary>
/// A texture of several 2D layers of one size and format.
/// </summary>
public sealed class TextureArray : Texture
{
    internal TextureArray(GpuDevice gpuDevice, Pointer<SDL_GPUTexture> sdlGpuTexture, ShortSize size, uint layerCount, TextureFormat format, TextureUsage usage)
        : base(gpuDevice, sdlGpuTexture, size, format, usage) => LayerCount = layerCount;

    public uint LayerCount { get; }
}

/// <summary>
/// The texture a window shows its next frame from; the window owns it, so disposing it releases
/// nothing.
/// </summary>
public sealed class SwapchainTexture : Texture
{
    internal SwapchainTexture(Pointer<SDL_GPUTexture> sdlGpuTexture, ShortSize size, TextureFormat format, TextureUsage usage)
        : base(null, sdlGpuTexture, size, format, usage)
    {
    }
}

/// <summary>
/// A view of a texture that its owner hands out and can invalidate without releasing the texture.
/// </summary>
public sealed class BorrowedTexture : Texture
{
    internal BorrowedTexture(Texture texture)
        : base(null, texture.SdlGpuTexture, texture.Size, texture.Format, texture.Usage)
    {
    }

    /// <summary>
    /// Marks this view disposed; the texture it borrows stays.
    /// </summary>
    internal void Invalidate() => Dispose();
}
