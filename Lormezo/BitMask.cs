using System.Collections;

namespace Lormezo;

/// <summary>
/// A grid of bits, one a pixel, all clear at first; a window's shape keeps the pixels whose bits are set.
/// </summary>
public sealed class BitMask(int width, int height)
{
    private readonly BitArray _bits = new(width * height);

    public int Width { get; } = width;

    public int Height { get; } = height;

    public bool this[int x, int y]
    {
        get => _bits[y * Width + x];
        set => _bits[y * Width + x] = value;
    }
}
