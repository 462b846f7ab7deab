/*
 * Converts XNA colors to and from hex text and picks black or white text to contrast with a color.
 * Formatting writes two uppercase hex digits per channel. Parsing accepts six or eight digits,
 * with an optional leading "#".
 */
using System.Globalization;
using Microsoft.Xna.Framework;

public static class ColorExtensions
{
	public static string ToRgbHex(this Color value, bool preSharp)
	{
		string[] colors = new[] {
			value.R.ToString("X2"), value.G.ToString("X2"), value.B.ToString("X2")
		};

		return (preSharp ? "#" : string.Empty) + string.Join(string.Empty, colors);
	}

	public static string ToArgbHex(this Color value, bool preSharp)
	{
		string[] colors = new[] {
			value.A.ToString("X2"),
			value.R.ToString("X2"), value.G.ToString("X2"), value.B.ToString("X2")
		};

		return (preSharp ? "#" : string.Empty) + string.Join(string.Empty, colors);
	}

	public static Color ParseHexColor(this string value)
	{
		//Remove # if present
		if (value.StartsWith("#"))
			  value = value.Substring(1);

		//Convert RGB Hex string to uint
		uint hc = uint.Parse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);

		//ARGB
		Color tmp = Color.White;
		// Eight digits are read as AARRGGBB, so "#80FF0000" gives A=128, R=255, G=0, B=0. Six
		// digits keep the opaque alpha taken from White.
		if (value.Length == 8)
		{ 

			//Get color bytes
			tmp.A = (byte)(hc >> 24);
			tmp.R = (byte)((hc >> 16) & 0xff);
			tmp.G = (byte)((hc >> 8) & 0xff);
			tmp.B = (byte)((hc) & 0xff);
		}
		// RGB
		else if (value.Length == 6)
		{
			//Get color bytes
			tmp.R = (byte)((hc >> 16) & 0xff);
			tmp.G = (byte)((hc >> 8) & 0xff);
			tmp.B = (byte)((hc) & 0xff);
		}
		else
		{
			throw new System.InvalidOperationException("Color not in a correct format");
		}
		return tmp;
	}

	public static Color ToContrastingBlackOrWhite(this Color value)
	{
		int ratio = 0;
		// Darkness is one minus the weighted luminance, so pure red (255,0,0) gives 1 - 0.299 =
		// 0.701, which is 0.5 or more and so gets white.
		double darkness = 1d - (0.299 * value.R + 0.587 * value.G + 0.114 * value.B) / 255d;
		if (darkness < 0.5)
			ratio = 0; // bright colors - black font
		else
			ratio = 255; // dark colors - white font

		return new Color(ratio, ratio, ratio);
	}
}
