/*
 * Tests the font stub, which sizes text from a fixed glyph width and line height and keeps track
 * of loaded fonts, scaled variants and released fonts.
 */
using Lormezo.Text;

namespace Lormezo.Testing.Tests;

public class FontStandInTests
{
    private readonly StubGpuDevice _device = StubGpuDevice.Create();

    [Fact]
    public void AFontMeasuresAndRendersTextOnTheStubDevice()
    {
        using var fonts = new StubFontSystem(glyphWidth: 8, lineHeight: 16, _device);
        var font = fonts.Load("fonts/mono.ttf", 16);

        Assert.Same(font, fonts.Load("fonts/mono.ttf", 16));
        // Width is the widest line times the glyph width and height is the line count times the
        // line height: "abc\nd" is 3 × 8 by 2 × 16, and scaled by 1.5 "abc" is 3 × 12 by 24.
        Assert.Equal(new ShortSize(24, 32), fonts.MeasureTextSprite("abc\nd", font));
        var scaled = font.GetScaled(1.5f);
        Assert.Equal(new ShortSize(36, 24), fonts.MeasureTextSprite("abc", scaled));

        var sprite = fonts.CreateTextSprite("ab", font);
        Assert.Equal(new ShortRectangle(0, 0, 16, 16), sprite.Rectangle);
        Assert.Equal(new byte[16 * 16 * 4], _device.ReadTexture(sprite.Texture));

        // Releasing the font also releases its scaled variant, which is recorded first.
        fonts.ReleaseFont(font);
        Assert.Equal([scaled, font], fonts.ReleasedFonts);
    }

    [Fact]
    public void MisusedFontsAndTextThrow()
    {
        using var fonts = new StubFontSystem(gpuDevice: _device);
        using var otherFonts = new StubFontSystem(gpuDevice: _device);
        var font = fonts.Load("fonts/mono.ttf", 16);

        Assert.Throws<LormezoException>(() => fonts.CreateTextSprite("", font));
        Assert.Throws<ArgumentOutOfRangeException>(() => font.GetScaled(0f));
        Assert.Throws<ArgumentOutOfRangeException>(() => font.GetScaled(float.NaN));
        Assert.Throws<ArgumentOutOfRangeException>(() => font.GetScaled(ushort.MaxValue));
        Assert.Throws<InvalidOperationException>(() => otherFonts.ReleaseFont(font));

        fonts.ReleaseFont(font);
        // A repeated release is ignored, but the font can no longer be measured.
        fonts.ReleaseFont(font);
        Assert.Single(fonts.ReleasedFonts);
        Assert.Throws<ObjectDisposedException>(() => fonts.MeasureTextSprite("a", font));
    }
}
