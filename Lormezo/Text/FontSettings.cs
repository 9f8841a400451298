namespace Lormezo.Text;

/// <summary>
/// How glyphs are turned into pixels.
/// </summary>
public enum FontRasterizationMode
{
    Grayscale,
}

/// <summary>
/// How strongly glyph outlines are fitted to the pixel grid.
/// </summary>
public enum FontHintingMode
{
    Normal,
}

/// <summary>
/// The style a font is drawn in.
/// </summary>
public enum FontStyle
{
    Normal,
}

/// <summary>
/// A value on one of a variable font's axes, by its four-letter OpenType tag, such as "wght".
/// </summary>
public readonly record struct FontVariation(string Tag, float Value);

/// <summary>
/// An OpenType feature turned on with a value, or off with 0, by its four-letter tag, such as "liga".
/// </summary>
public readonly record struct FontFeature(string Tag, uint Value);

/// <summary>
/// Text rendered into a part of a texture.
/// </summary>
/// <param name="Texture">The texture, owned by the font system that rendered the text.</param>
/// <param name="Rectangle">The part of <paramref name="Texture"/> the text covers.</param>
public sealed record TextSpriteAsset(Gpu.BorrowedTexture Texture, ShortRectangle Rectangle);
