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
