/*
 * Checks converting colours to and from six-digit hex text.
 */
using System;
using UnityEngine;
using Xunit;

public class ColorExtTests
{
    [Fact]
    public void ColorToHexWritesRgbWithoutAlpha()
    {
        // 0.5 times 255 is 127.5, which is written as 80, that is 128.
        Assert.Equal("FF8000", new Color(1f, 0.5f, 0f).ColorToHex());
    }

    [Fact]
    public void HexToColorReadsSixDigitsWithOrWithoutHash()
    {
        Color32 color = "#FF8000".HexToColor();
        Assert.Equal((255, 128, 0, 255), (color.r, color.g, color.b, color.a));
        // ColorToHex writes no alpha pair. A three-digit string throws rather than being read as
        // shorthand.
        Assert.Equal("33CCFF", "33CCFF99".HexToColor().ColorToHex());
        Assert.Throws<ArgumentOutOfRangeException>(() => "FFF".HexToColor());
    }
}
