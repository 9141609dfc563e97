/*
 * Converts between Unity colors and six-digit RGB hex strings, dropping alpha on output and
 * setting it opaque on input.
 */
using System.Globalization;
using UnityEngine;

public static class ColorExt
{
	public static string ColorToHex(this Color color)
	{
		Color32 color32 = color;
		string hex = color32.r.ToString("X2") + color32.g.ToString("X2") + color32.b.ToString("X2");
		return hex;
	}

	public static Color HexToColor(this string hex)
	{
		hex = hex.Replace("#", string.Empty);
		// Only the first six digits after removing '#' are read, so "#FF8000" gives (255,128,0);
		// shorter input throws.
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		return new Color32(r, g, b, 255);
	}
}
