using System.Collections.Immutable;
using System.Text;
using Lormezo.Content;
using Lormezo.Text;
using XdlSharp;
namespace Lormezo.Testing
{
    /// <summary>Simulates an <see cref="IFontSystem"/>.</summary>
    /// <param name="glyphWidth">The simulated monospaced glyph width, in pixels.</param>
    /// <param name="lineHeight">The simulated line height, in pixels.</param>
    /// <param name="gpuDevice">
    /// The device that stages text-sprite pixels, or <see langword="null"/> to create a stub device the
    /// font system owns and disposes.
    /// </param>
    public sealed class StubFontSystem(ushort glyphWidth = 8, ushort lineHeight = 16, StubGpuDevice? gpuDevice = null) : IFontSystem
    {
        /// <summary>Gets the fonts released by game code.</summary>
        public IReadOnlyList<Font> ReleasedFonts => this._releasedFonts.ToArray();
        /// <inheritdoc />
        public unsafe Font Load(string path, float size, FontRasterizationMode rasterizationMode = FontRasterizationMode.Grayscale, FontHintingMode hintingMode = FontHintingMode.Normal, FontStyle style = FontStyle.Normal, IReadOnlyList<FontVariation>? variations = null, IReadOnlyList<FontFeature>? features = null, float letterSpacing = 0f)
        {
            ObjectDisposedException.ThrowIf(this._disposed, this);
            (FontKey key, ImmutableArray<FontVariation> variationArray, ImmutableArray<FontFeature> featureArray) = FontKey.Create(path, size, rasterizationMode, hintingMode, style, variations, features, letterSpacing);
            // Loading the same key again returns the same Font instance, so identity checks work
            // across repeated loads.
            if (!this._fonts.TryGetValue(key, out Font? loaded))
            {
                // Each Font gets no native handle and no unscaled parent, which marks it as a
                // logical font.
                loaded = new Font(this, default, null, key, variationArray, featureArray, null, 0);
                this._fonts[key] = loaded;
            }
            return loaded;
        }
        /// <inheritdoc />
        public TextSpriteAsset CreateTextSprite(string text, Font font)
        {
            ArgumentNullException.ThrowIfNull(text);
            this.ThrowIfNotLoaded(font);
            // Empty text is rejected to match the real font system; it would measure as zero by
            // zero.
            if (text.Length == 0)
            {
                throw new LormezoException("Text has zero width, so Lormezo's font system cannot rasterize it.");
            }
            // The cache is keyed by text and font, so a repeat request returns the same asset and
            // texture instead of allocating again.
            if (this._textSprites.TryGetValue((text, font), out TextSprite stub))
            {
                return stub.Asset;
            }
            ShortSize size = this.Measure(text, font.Scale);
            // Each side is clamped to at least one pixel because a zero-sized texture cannot be
            // created; the asset's rectangle keeps the true size.
            Gpu.Texture backingTexture = this._gpuDevice.CreateTexture(new ShortSize(Math.Max(size.Width, (ushort)1), Math.Max(size.Height, (ushort)1)), Gpu.TextureFormat.R8G8B8A8Unorm, Gpu.TextureUsage.Sampler, Gpu.SampleCount.One);
            // The asset holds a borrowed view, so Dispose can invalidate it separately from
            // freeing the backing texture.
            Gpu.BorrowedTexture borrowedTexture = new(backingTexture);
            stub = new TextSprite(new TextSpriteAsset(borrowedTexture, new ShortRectangle(0, 0, size.Width, size.Height)), borrowedTexture, backingTexture);
            this._textSprites[(text, font)] = stub;
            return stub.Asset;
        }
        /// <inheritdoc />
        public ShortSize MeasureTextSprite(string text, Font font)
        {
            ArgumentNullException.ThrowIfNull(text);
            this.ThrowIfNotLoaded(font);
            return this.Measure(text, font.Scale);
        }
        /// <inheritdoc />
        Font IFontSystem.GetScaled(Font font, float factor)
        {
            this.ThrowIfNotLoaded(font);
            // Also rejects NaN, since both comparisons fail for it.
            if (!float.IsFinite(factor) || factor <= 0f)
            {
                throw new ArgumentOutOfRangeException(nameof(factor), factor, "The factor must be finite and greater than 0.");
            }
            // A replacement font is already scaled, so only a logical font can be scaled again.
            if (font.Unscaled is not null)
            {
                // The request is handed to the font itself rather than handled here.
                return font.GetScaled(factor);
            }
            // Computed in double so a very large factor cannot overflow before the comparison.
            if ((double)font.Size * factor > ushort.MaxValue)
            {
                throw new ArgumentOutOfRangeException(nameof(factor), factor, $"The scaled size must be at most {ushort.MaxValue} pixels, as a loaded size must.");
            }
            int sizeIn64ths = Font.ToSizeIn64ths(font.Size, factor);
            // If rounding to 64ths leaves the size unchanged, the original font is returned and no
            // new one is created.
            if (sizeIn64ths == font.SizeIn64ths)
            {
                return font;
            }
            if (!this._scaledFonts.TryGetValue((font, sizeIn64ths), out Font? scaled))
            {
                // The replacement keeps the logical font's key and settings and records that font
                // as its parent.
                scaled = new Font(this, default, null, font.Key, font.Variations, font.Features, font, sizeIn64ths);
                this._scaledFonts[(font, sizeIn64ths)] = scaled;
            }
            return scaled;
        }
        /// <inheritdoc />
        public void ReleaseFont(Font font)
        {
            ArgumentNullException.ThrowIfNull(font);
            // Releasing twice, or after disposal, does nothing.
            if (this._disposed || this._releasedFonts.Contains(font))
            {
                return;
            }
            if (!this.IsLoaded(font))
            {
                throw new InvalidOperationException($"The font {font.Path} at {font.Size} was not loaded by this {nameof(StubFontSystem)}.");
            }
            // Only the logical font owns its replacements.
            if (font.Unscaled is not null)
            {
                // Removing the map entry makes IsLoaded false for this replacement from now on.
                this._scaledFonts.Remove((font.Unscaled, font.SizeIn64ths));
                this._releasedFonts.Add(font);
                return;
            }
            // The matches are copied first, because each recursive release removes from the
            // dictionary being searched.
            foreach (Font scaledFont in this._scaledFonts.Values.Where(scaledFont => ReferenceEquals(scaledFont.Unscaled, font)).ToArray())
            {
                this.ReleaseFont(scaledFont);
            }
            // Removing the key lets a later Load with the same settings create a new Font
            // instance.
            this._fonts.Remove(font.Key);
            this._releasedFonts.Add(font);
        }
        /// <inheritdoc />
        public void Dispose()
        {
            if (this._disposed)
            {
                return;
            }
            // A text-sprite asset is invalid once its backing texture is gone.
            this._disposed = true;
            foreach (TextSprite textSprite in this._textSprites.Values)
            {
                // The view is invalidated before the texture is disposed, so the asset never
                // points at a freed texture.
                textSprite.BorrowedTexture.Invalidate();
                textSprite.BackingTexture.Dispose();
            }
            this._textSprites.Clear();
            // A device passed in by the caller is left to the caller to dispose.
            if (this._ownsGpuDevice)
            {
                this._gpuDevice.Dispose();
            }
        }
        /// <summary>Gets a value indicating whether the font was loaded by this font system.</summary>
        private bool IsLoaded(Font font)
        {
            // A replacement font is loaded once its logical font still maps to it.
            if (font.Unscaled is not null)
            {
                // A replacement counts only while its parent still maps to this very instance;
                // once released or replaced it no longer does.
                return this._scaledFonts.TryGetValue((font.Unscaled, font.SizeIn64ths), out Font? scaled) && ReferenceEquals(scaled, font);
            }
            return this._fonts.TryGetValue(font.Key, out Font? loaded) && ReferenceEquals(loaded, font);
        }
        /// <summary>Throws unless the font was loaded by this font system.</summary>
        private void ThrowIfNotLoaded(Font font)
        {
            ArgumentNullException.ThrowIfNull(font);
            ObjectDisposedException.ThrowIf(this._disposed, this);
            // Released fonts are checked before load state, so they report disposal rather than
            // not loaded.
            if (this._releasedFonts.Contains(font))
            {
                throw new ObjectDisposedException("Font", $"The font {font.Path} at {font.Size} was released.");
            }
            if (!this.IsLoaded(font))
            {
                throw new InvalidOperationException($"The font {font.Path} at {font.Size} was not loaded by this {nameof(StubFontSystem)}.");
            }
        }
        /// <summary>Measures text with the simulated glyph size at a scale.</summary>
        private ShortSize Measure(string text, float scale)
        {
            if (text.Length == 0)
            {
                return default;
            }
            // Counts start at one line, so text with no newline is one line high and a trailing
            // newline adds an empty line.
            int maxColumns = 0, column = 0, lineCount = 1;
            // Runes are counted, so a surrogate pair is one column, not two.
            foreach (Rune rune in text.EnumerateRunes())
            {
                // Only '\n' breaks a line; '\r' and other characters each take a column.
                if (rune.Value == '\n')
                {
                    lineCount++;
                    column = 0;
                    continue;
                }
                column++;
                maxColumns = Math.Max(maxColumns, column);
            }
            // For example, width 8 at scale 1.5 gives 12 pixels; 8 at scale 1.0625 gives 8.5,
            // which rounds away from zero to 9.
            int glyphWidth = (int)Math.Round((double)this._glyphWidth * scale, MidpointRounding.AwayFromZero);
            int lineHeight = (int)Math.Round((double)this._lineHeight * scale, MidpointRounding.AwayFromZero);
            // Checked, so a size above 65535 pixels throws OverflowException instead of wrapping.
            return checked(new ShortSize((ushort)(maxColumns * glyphWidth), (ushort)(lineCount * lineHeight)));
        }
        /// <summary>The registered fonts.</summary>
        private readonly Dictionary<FontKey, Font> _fonts = [];
        /// <summary>The created text sprites.</summary>
        private readonly Dictionary<(string Text, Font Font), TextSprite> _textSprites = [];
        /// <summary>The created scaled fonts.</summary>
        private readonly Dictionary<(Font LogicalFont, int SizeIn64ths), Font> _scaledFonts = [];
        /// <summary>The fonts released by game code.</summary>
        private readonly List<Font> _releasedFonts = [];
        /// <summary>The simulated glyph width, in pixels.</summary>
        private readonly ushort _glyphWidth = glyphWidth;
        /// <summary>The simulated line height, in pixels.</summary>
        private readonly ushort _lineHeight = lineHeight;
        /// <summary>The device that stages text-sprite pixels.</summary>
        private readonly StubGpuDevice _gpuDevice = gpuDevice ?? StubGpuDevice.Create();
        /// <summary>Gets or sets a value indicating whether this font system owns and must dispose the device.</summary>
        private readonly bool _ownsGpuDevice = gpuDevice is null;
        /// <summary>Gets or sets a value indicating whether this font system was disposed.</summary>
        private bool _disposed;
        /// <summary>Simulates one allocated text sprite.</summary>
        private readonly record struct TextSprite(TextSpriteAsset Asset, Gpu.BorrowedTexture BorrowedTexture, Gpu.Texture BackingTexture) { }
    }
}
