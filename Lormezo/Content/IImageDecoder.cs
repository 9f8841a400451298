namespace Lormezo.Content;

/// <summary>
/// Decodes an encoded image, such as a PNG or JPEG file, into pixels.
/// </summary>
public interface IImageDecoder
{
    Image Decode(ReadOnlySpan<byte> bytes);
}
