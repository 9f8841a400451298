using System.Collections.Immutable;

namespace Lormezo.Text;

/// <summary>
/// Everything a font is loaded with; two loads with equal keys give the same font.
/// </summary>
internal readonly record struct FontKey(string Path, float Size, FontRasterizationMode RasterizationMode, FontHintingMode HintingMode, FontStyle Style, ImmutableArray<FontVariation> Variations, ImmutableArray<FontFeature> Features, float LetterSpacing)
{
    /// <summary>
    /// Checks the size and copies the variations and features, so a caller changing its lists
    /// afterwards changes no key.
    /// </summary>
    internal static (FontKey Key, ImmutableArray<FontVariation> Variations, ImmutableArray<FontFeature> Features) Create(string path, float size, FontRasterizationMode rasterizationMode, FontHintingMode hintingMode, FontStyle style, IReadOnlyList<FontVariation>? variations, IReadOnlyList<FontFeature>? features, float letterSpacing)
    {
        ArgumentNullException.ThrowIfNull(path);

        if (!float.IsFinite(size) || size <= 0f || size > ushort.MaxValue)
        {
            throw new ArgumentOutOfRangeException(nameof(size), size, $"The size must be greater than 0 and at most {ushort.MaxValue} pixels.");
        }

        var variationArray = variations?.ToImmutableArray() ?? [];
        var featureArray = features?.ToImmutableArray() ?? [];
        return (new FontKey(path, size, rasterizationMode, hintingMode, style, variationArray, featureArray, letterSpacing), variationArray, featureArray);
    }

    public bool Equals(FontKey other) =>
        (Path, Size, RasterizationMode, HintingMode, Style, LetterSpacing) == (other.Path, other.Size, other.RasterizationMode, other.HintingMode, other.Style, other.LetterSpacing) &&
        Variations.SequenceEqual(other.Variations) &&
        Features.SequenceEqual(other.Features);

    public override int GetHashCode() => HashCode.Combine(Path, Size, RasterizationMode, HintingMode, Style, LetterSpacing, Variations.Length, Features.Length);
}
