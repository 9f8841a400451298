namespace Lormezo.Gpu;

/// <summary>
/// A colour with red, green, blue and alpha components as floats in 0..1.
/// </summary>
public readonly record struct FColor(float R, float G, float B, float A);
