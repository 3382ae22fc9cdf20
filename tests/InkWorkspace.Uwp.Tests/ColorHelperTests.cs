using InkWorkspace.Uwp.Helpers;
using Color = Windows.UI.Color;
using Xunit;

namespace InkWorkspace.Uwp.Tests;

public class ColorHelperTests
{
    [Theory]
    [InlineData("#FF3366CC", 255, 0x33, 0x66, 0xCC)]
    [InlineData("#3366CC", 255, 0x33, 0x66, 0xCC)]
    [InlineData("3366cc", 255, 0x33, 0x66, 0xCC)]
    public void ToColor_ReadsLongAndShortHex(string hex, byte a, byte r, byte g, byte b)
    {
        Assert.Equal(Color.FromArgb(a, r, g, b), hex.ToColor());
    }

    [Fact]
    public void ToHex_GivesAlphaFirst_SoCallersCanStripIt()
    {
        var hex = ColorHelper.ToHex(Color.FromArgb(255, 0x33, 0x66, 0xCC));

        Assert.Equal("#FF3366CC", hex);
        Assert.Equal("#3366CC", hex.Remove(1, 2));
        Assert.Equal(Color.FromArgb(255, 0x33, 0x66, 0xCC), ColorHelper.ToColor(hex));
    }

    [Theory]
    [InlineData(255, 0, 0, 0, 1, 1)]
    [InlineData(0, 255, 0, 120, 1, 1)]
    [InlineData(0, 0, 255, 240, 1, 1)]
    [InlineData(255, 0, 255, 300, 1, 1)]
    [InlineData(128, 128, 128, 0, 0, 128 / 255d)]
    [InlineData(0, 0, 0, 0, 0, 0)]
    public void Hsv_RoundTrips(byte r, byte g, byte b, double h, double s, double v)
    {
        var hsv = ColorHelper.ToHsv(Color.FromArgb(255, r, g, b));

        Assert.Equal(h, hsv.H, 3);
        Assert.Equal(s, hsv.S, 3);
        Assert.Equal(v, hsv.V, 3);
        Assert.Equal(Color.FromArgb(255, r, g, b), ColorHelper.FromHsv(h, s, v));
    }

    [Theory]
    [InlineData(255, 0, 0, 0, 1, 0.5)]
    [InlineData(0x33, 0x66, 0xCC, 220, 0.6, 0.5)]
    [InlineData(255, 255, 255, 0, 0, 1)]
    public void Hsl_RoundTrips(byte r, byte g, byte b, double h, double s, double l)
    {
        var hsl = ColorHelper.ToHsl(Color.FromArgb(255, r, g, b));

        Assert.Equal(h, hsl.H, 3);
        Assert.Equal(s, hsl.S, 3);
        Assert.Equal(l, hsl.L, 3);
        Assert.Equal(Color.FromArgb(255, r, g, b), ColorHelper.FromHsl(h, s, l));
    }

    [Fact]
    public void FromHsl_TakesAlphaAsFraction()
    {
        Assert.Equal(128, ColorHelper.FromHsl(0, 1, 0.5, 0.5).A);
    }

    [Fact]
    public void ToCmyk_HandlesColourAndBlack()
    {
        var cmyk = ColorHelper.ToCmyk(Color.FromArgb(255, 255, 0, 0));
        var black = ColorHelper.ToCmyk(Color.FromArgb(255, 0, 0, 0));

        Assert.Equal((0f, 1f, 1f, 0f), (cmyk.C, cmyk.M, cmyk.Y, cmyk.K));
        Assert.Equal((0f, 0f, 0f, 1f), (black.C, black.M, black.Y, black.K));
    }
}
