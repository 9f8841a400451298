using XdlSharp;

namespace Lormezo.Content;

/// <summary>
/// Pixels in memory, row after row with no padding, in <see cref="PixelFormat"/>.
/// </summary>
public sealed class Image(ShortSize size, SDL_PixelFormat pixelFormat, byte[] data)
{
    public ShortSize Size { get; } = size;

    public SDL_PixelFormat PixelFormat { get; } = pixelFormat;

    public ReadOnlySpan<byte> Data => data;
}
