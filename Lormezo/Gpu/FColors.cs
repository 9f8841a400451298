/*
 * Named colour values for the GPU code, each built once as a static field from four float
 * components and then read directly by callers. No field refers to another, so their order carries
 * no meaning.
 */
namespace Lormezo.Gpu;

/// <summary>
/// Shared colour constants with components as floats in 0..1, in the order red, green, blue, alpha.
/// Fields are static readonly, so each reference always yields the same value.
/// </summary>
public static class FColors
{
    /// <summary>
    /// White sets every component to 1, the top of the range, giving full intensity that is fully
    /// opaque.
    /// </summary>
    public static readonly FColor White =       new(1f, 1f, 1f, 1f);
    public static readonly FColor Black =       new(0f, 0f, 0f, 1f);
    public static readonly FColor Red =         new(1f, 0f, 0f, 1f);
    public static readonly FColor Green =       new(0f, 1f, 0f, 1f);
    public static readonly FColor Blue =        new(0f, 0f, 1f, 1f);
    /// <summary>
    /// Cyan combines full green and full blue with red at 0, just as Magenta pairs red with blue
    /// and Yellow pairs red with green.
    /// </summary>
    public static readonly FColor Cyan =        new(0f, 1f, 1f, 1f);
    public static readonly FColor Magenta =     new(1f, 0f, 1f, 1f);
    public static readonly FColor Yellow =      new(1f, 1f, 0f, 1f);
    /// <summary>
    /// From Gold on, channels also use fractions written to three decimals; Gold keeps red 1 and
    /// blue 0 with green 0.843, between Yellow (green 1) and Orange (green 0.647).
    /// </summary>
    public static readonly FColor Gold =        new(1f,     0.843f, 0f,     1f);
    public static readonly FColor Orange =      new(1f,     0.647f, 0f,     1f);
    public static readonly FColor Turquoise =   new(0.251f, 0.878f, 0.816f, 1f);
    public static readonly FColor Indigo =      new(0.294f, 0f,     0.51f,  1f);
    public static readonly FColor Azure =       new(0.941f, 1f,     1f,     1f);
    public static readonly FColor AliceBlue =   new(0.941f, 0.973f, 1f,     1f);
    public static readonly FColor AntiqueWhite= new(0.98f,  0.922f, 0.843f, 1f);
    /// <summary>
    /// Aqua has exactly the same components as Cyan, and Lime the same as Green, so either name
    /// gives the same colour.
    /// </summary>
    public static readonly FColor Aqua =        new(0f,     1f,     1f,     1f);
    public static readonly FColor Aquamarine =  new(0.498f, 1f,     0.831f, 1f);
    public static readonly FColor Beige =       new(0.961f, 0.961f, 0.863f, 1f);
    public static readonly FColor Brown =       new(0.647f, 0.165f, 0.165f, 1f);
    public static readonly FColor Coral =       new(1f,     0.498f, 0.314f, 1f);
    public static readonly FColor Crimson =     new(0.863f, 0.078f, 0.235f, 1f);
    public static readonly FColor DarkBlue =    new(0f,     0f,     0.545f, 1f);
    public static readonly FColor DarkGreen =   new(0f,     0.392f, 0f,     1f);
    public static readonly FColor DarkRed =     new(0.545f, 0f,     0f,     1f);
    /// <summary>
    /// The greys keep red, green and blue equal; by brightness they run Grey 0.502, DarkGrey 0.663,
    /// Silver 0.753, LightGrey 0.827.
    /// </summary>
    public static readonly FColor DarkGrey =    new(0.663f, 0.663f, 0.663f, 1f);
    public static readonly FColor DeepPink =    new(1f,     0.078f, 0.576f, 1f);
    public static readonly FColor ForestGreen = new(0.133f, 0.545f, 0.133f, 1f);
    public static readonly FColor Grey =        new(0.502f, 0.502f, 0.502f, 1f);
    public static readonly FColor HotPink =     new(1f,     0.412f, 0.706f, 1f);
    public static readonly FColor Ivory =       new(1f,     1f,     0.941f, 1f);
    public static readonly FColor LightBlue =   new(0.678f, 0.847f, 0.902f, 1f);
    public static readonly FColor LightGreen =  new(0.565f, 0.933f, 0.565f, 1f);
    public static readonly FColor LightGrey =   new(0.827f, 0.827f, 0.827f, 1f);
    public static readonly FColor LightPink =   new(1f,     0.714f, 0.757f, 1f);
    public static readonly FColor Lime =        new(0f,     1f,     0f,     1f);
    public static readonly FColor Maroon =      new(0.502f, 0f,     0f,     1f);
    public static readonly FColor Navy =        new(0f,     0f,     0.502f, 1f);
    public static readonly FColor Olive =       new(0.502f, 0.502f, 0f,     1f);
    public static readonly FColor Pink =        new(1f,     0.753f, 0.796f, 1f);
    public static readonly FColor Purple =      new(0.502f, 0f,     0.502f, 1f);
    public static readonly FColor RoyalBlue =   new(0.255f, 0.412f, 0.882f, 1f);
    public static readonly FColor Silver =      new(0.753f, 0.753f, 0.753f, 1f);
    public static readonly FColor SkyBlue =     new(0.529f, 0.808f, 0.922f, 1f);
    public static readonly FColor Snow =        new(1f,     0.98f,  0.98f,  1f);
    public static readonly FColor Teal =        new(0f,     0.502f, 0.502f, 1f);
    /// <summary>
    /// Transparent is the only entry with alpha 0, and its colour channels are 0 as well; every
    /// other field has alpha 1.
    /// </summary>
    public static readonly FColor Transparent = new(0f,     0f,     0f,     0f);
    /// <summary>
    /// Violet has equal red and blue at 0.933 with green 0.51, brighter on every channel than
    /// Purple's 0.502, 0, 0.502.
    /// </summary>
    public static readonly FColor Violet =      new(0.933f, 0.51f,  0.933f, 1f);
}
