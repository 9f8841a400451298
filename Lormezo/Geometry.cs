namespace Lormezo;

/// <summary>
/// A point or offset in whole pixels.
/// </summary>
public readonly record struct Vector2Int(int X, int Y);

/// <summary>
/// A rectangle in whole pixels, from its top-left corner.
/// </summary>
public readonly record struct Rectangle(int X, int Y, int Width, int Height);

/// <summary>
/// A width and height in pixels, each at most 65535, as GPU textures take them.
/// </summary>
public readonly record struct ShortSize(ushort Width, ushort Height);

/// <summary>
/// A rectangle within a texture, from its top-left corner, each value at most 65535.
/// </summary>
public readonly record struct ShortRectangle(ushort X, ushort Y, ushort Width, ushort Height);

/// <summary>
/// A width and height in units of <typeparamref name="T"/>.
/// </summary>
public readonly record struct Size<T>(T Width, T Height);
