namespace Lormezo.Gpu;

/// <summary>
/// How a texture stores its pixels.
/// </summary>
public enum TextureFormat
{
    R8G8B8A8Unorm,
    B8G8R8A8UnormSrgb,
}

public static class TextureFormatExtensions
{
    /// <summary>
    /// Gets the bytes one layer of <paramref name="width"/> by <paramref name="height"/> pixels takes.
    /// </summary>
    public static int CalculateSizeInBytes(this TextureFormat format, uint width, uint height)
    {
        var bytesPerPixel = format switch
        {
            TextureFormat.R8G8B8A8Unorm or TextureFormat.B8G8R8A8UnormSrgb => 4,
            _ => throw new ArgumentOutOfRangeException(nameof(format), format, null),
        };
        return checked(bytesPerPixel * (int)width * (int)height);
    }
}

public enum TextureType
{
    Type2D,
    Type2DArray,
}

/// <summary>
/// What a texture is used as; one flag a use.
/// </summary>
[Flags]
public enum TextureUsage
{
    Sampler = 1 << 0,
    ColorTarget = 1 << 1,
    DepthStencilTarget = 1 << 2,
    GraphicsStorageRead = 1 << 3,
    ComputeStorageRead = 1 << 4,
    ComputeStorageWrite = 1 << 5,
}

/// <summary>
/// The number of samples a pixel of a render target takes, for multisample antialiasing.
/// </summary>
public enum SampleCount
{
    One,
    Two,
    Four,
    Eight,
}

/// <summary>
/// The format of a render pass's depth buffer, or <see cref="None"/> for a pass without one.
/// </summary>
public enum DepthBufferFormat
{
    None,
    D16Unorm,
    D24UnormS8Uint,
    D32Float,
}

public enum IndexElementSize
{
    SixteenBit,
    ThirtyTwoBit,
}
