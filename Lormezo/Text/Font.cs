using System.Collections.Immutable;
using XdlSharp;

namespace Lormezo.Text;

/// <summary>
/// A font loaded at one size with one set of settings, or a replacement of such a logical font scaled to
/// another size.
/// </summary>
public sealed class Font
{
    private readonly IFontSystem _fontSystem;

    internal Font(IFontSystem fontSystem, Pointer<TTF_Font> handle, byte[]? data, FontKey key, ImmutableArray<FontVariation> variations, ImmutableArray<FontFeature> features, Font? unscaled, int sizeIn64ths)
    {
        _fontSystem = fontSystem;
        Handle = handle;
        Data = data;
        Key = key;
        Variations = variations;
        Features = features;
        Unscaled = unscaled;
        // A logical font is at its loaded size, which it works out itself.
        SizeIn64ths = unscaled is null ? ToSizeIn64ths(key.Size, 1f) : sizeIn64ths;
    }

    /// <summary>
    /// Gets the native font, or the null pointer where the font system has none.
    /// </summary>
    internal Pointer<TTF_Font> Handle { get; }

    /// <summary>
    /// Gets the font file's bytes the native font reads, kept alive with it.
    /// </summary>
    internal byte[]? Data { get; }

    internal FontKey Key { get; }

    internal ImmutableArray<FontVariation> Variations { get; }

    internal ImmutableArray<FontFeature> Features { get; }

    /// <summary>
    /// Gets the size this font renders at, in 64ths of a pixel.
    /// </summary>
    internal int SizeIn64ths { get; }

    public string Path => Key.Path;

    /// <summary>
    /// Gets the size the logical font was loaded at, in pixels.
    /// </summary>
    public float Size => Key.Size;

    /// <summary>
    /// Gets the logical font this one replaces at another size, or <see langword="null"/> for a logical
    /// font.
    /// </summary>
    public Font? Unscaled { get; }

    /// <summary>
    /// Gets the size this font renders at over <see cref="Size"/>: 1 for a logical font.
    /// </summary>
    public float Scale => Unscaled is null ? 1f : SizeIn64ths / 64f / Size;

    /// <summary>
    /// Gets this font at its size times <paramref name="factor"/>; a replacement scales its logical font
    /// by its own scale times <paramref name="factor"/>.
    /// </summary>
    public Font GetScaled(float factor) =>
        Unscaled is { } logical ? _fontSystem.GetScaled(logical, Scale * factor) : _fontSystem.GetScaled(this, factor);

    internal static int ToSizeIn64ths(float size, float factor) => (int)Math.Round((double)size * factor * 64d);
}
