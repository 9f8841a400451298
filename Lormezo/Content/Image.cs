using XdlSharp;

namespace Lormezo.Content;

/// <summary>
/// Pixels in memory, row after row with no padding, in <see cref="PixelFormat"/>. Disposing the image
/// lets its pixels go; its data is empty afterwards.
/// </summary>
public sealed class Image(ShortSize size, SDL_PixelFormat pixelFormat, byte[] data) : IDisposable
{
    private byte[] _data = data;

    public ShortSize Size { get; } = size;

    public SDL_PixelFormat PixelFormat { get; } = pixelFormat;

    public ReadOnlySpan<byte> Data => _data;

    public void Dispose() => _data = [];
}

/// <summary>
/// Reads the layout of <see cref="Image"/>s as SDL surfaces take it.
/// </summary>
internal static class ImageSurfaces
{
    /// <summary>
    /// Gets the bytes a row of <paramref name="image"/> takes with no padding: its width times the
    /// bytes a pixel of its format takes, which SDL keeps in the format's lowest byte.
    /// </summary>
    internal static int GetPackedPitch(Image image) => image.Size.Width * (int)((uint)image.PixelFormat & 0xFF);
}
