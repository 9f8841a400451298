namespace Lormezo.Gpu;

/// <summary>
/// A colour in linear space, with red, green, blue and alpha components as floats in 0..1.
/// </summary>
public readonly record struct LinearColor(float R, float G, float B, float A);
