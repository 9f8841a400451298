namespace Lormezo.Gpu;

/// <summary>
/// How a texture stores its pixels.
/// </summary>
public enum TextureFormat
{
    R8G8B8A8Unorm,
    R8G8B8A8UnormSrgb,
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
            TextureFormat.R8G8B8A8Unorm or TextureFormat.R8G8B8A8UnormSrgb or TextureFormat.B8G8R8A8UnormSrgb => 4,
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

/// <summary>
/// How a sampler picks the texels of a sample: the nearest one, or a weighted average of the nearest
/// four.
/// </summary>
public enum TextureFilter
{
    Nearest,
    Linear,
}

/// <summary>
/// How a sampler picks between mip levels.
/// </summary>
public enum SamplerMipmapMode
{
    Nearest,
    Linear,
}

/// <summary>
/// How a sampler reads texture coordinates outside 0..1.
/// </summary>
public enum SamplerAddressMode
{
    Repeat,
    MirrorRepeat,
    ClampToEdge,
}

/// <summary>
/// How a comparison sampler compares a sampled depth with the reference value.
/// </summary>
public enum CompareOperation
{
    Never,
    Less,
    Equal,
    LessOrEqual,
    Greater,
    NotEqual,
    GreaterOrEqual,
    Always,
}

public enum IndexElementSize
{
    SixteenBit,
    ThirtyTwoBit,
}
