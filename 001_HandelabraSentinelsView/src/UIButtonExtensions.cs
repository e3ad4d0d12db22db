using UnityEngine;

public static class UIButtonExtensions
{
    // near-white colors get fixed hover and pressed colors, since
    // lerping them toward white would show little change
    public static void SetDynamicColors(this UIButton button, Color color, float lerpFactor = 0.5f, float whiteBoundary = 0.97f)
    {
        // Hover and pressed are derived from this colour, so call again whenever the base colour
        // changes.
        button.defaultColor = color;

        if (color.r >= whiteBoundary && 
            color.g >= whiteBoundary && 
            color.b >= whiteBoundary)
        {
            // Fixed light-blue tints used for near-white buttons.
            button.hover = HexColor.HexToRGB("BBDEEC");
            button.pressed = HexColor.HexToRGB("94B0BB");
        }
        else
        {
            // With the default factor 0.5, red (1,0,0) hovers as (1,0.5,0.5) and presses as
            // (0.5,0,0).
            button.hover = Color.Lerp(color, Color.white, lerpFactor);
            button.pressed = Color.Lerp(color, Color.black, lerpFactor);
        }
    }
}
