using System.Globalization;
using UnityEngine;

/// <summary>
/// Converts colours to and from six-digit hex strings such as "3991B5".
/// </summary>
public static class HexColor
{
    public static Color HexToRGB(this string hex)
    {
        int rgb = int.Parse(hex, NumberStyles.HexNumber);
        return new Color((rgb >> 16 & 0xFF) / 255f, (rgb >> 8 & 0xFF) / 255f, (rgb & 0xFF) / 255f);
    }

    public static string RGBToHex(Color color)
    {
        Color32 color32 = color;
        return color32.r.ToString("X2") + color32.g.ToString("X2") + color32.b.ToString("X2");
    }
}
