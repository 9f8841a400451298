namespace Lormezo.Text;

/// <summary>
/// Loads fonts and renders text with them into sprites the GPU draws.
/// </summary>
public interface IFontSystem : IDisposable
{
    /// <summary>
    /// Loads the font at <paramref name="path"/> at <paramref name="size"/> pixels with the given
    /// settings; loading the same font with the same settings again gives the same <see cref="Font"/>.
    /// </summary>
    Font Load(string path, float size, FontRasterizationMode rasterizationMode = FontRasterizationMode.Grayscale, FontHintingMode hintingMode = FontHintingMode.Normal, FontStyle style = FontStyle.Normal, IReadOnlyList<FontVariation>? variations = null, IReadOnlyList<FontFeature>? features = null, float letterSpacing = 0f);

    /// <summary>
    /// Renders <paramref name="text"/> in <paramref name="font"/> into a sprite.
    /// </summary>
    TextSpriteAsset CreateTextSprite(string text, Font font);

    /// <summary>
    /// Gets the size of the sprite <see cref="CreateTextSprite"/> would make.
    /// </summary>
    ShortSize MeasureTextSprite(string text, Font font);

    /// <summary>
    /// Gets <paramref name="font"/> at its size times <paramref name="factor"/>; games call
    /// <see cref="Font.GetScaled"/>.
    /// </summary>
    Font GetScaled(Font font, float factor);

    /// <summary>
    /// Frees <paramref name="font"/> and the fonts scaled from it.
    /// </summary>
    void ReleaseFont(Font font);
}
