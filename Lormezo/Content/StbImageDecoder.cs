using StbImageSharp;
using XdlSharp;

namespace Lormezo.Content;

/// <summary>
/// Decodes PNG, JPEG and the other formats StbImageSharp reads into 8-bit RGBA pixels.
/// </summary>
internal sealed class StbImageDecoder : IImageDecoder
{
    public Image Decode(ReadOnlySpan<byte> bytes)
    {
        var result = ImageResult.FromMemory(bytes.ToArray(), ColorComponents.RedGreenBlueAlpha);
        return new Image(new ShortSize((ushort)result.Width, (ushort)result.Height), SDL_PixelFormat.SDL_PIXELFORMAT_ABGR8888, result.Data);
    }
}
