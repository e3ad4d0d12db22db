using UnityEngine;

public static class UITextureExtensions
{
    /// <summary>
    /// If fill is true, extends the "visible area" of the texture until the entire texture aspect is shown.
    /// Otherwise, "zooms out" the texture so the entire width is visible.
    /// Does nothing if texture is null.
    /// </summary>
    private static void AspectFillOrFit(this UITexture texture, bool fill)
    {
        if (texture == null)
            return;

        // width over height of the widget
        float aspectRatio = 1f;
        // A zero-sized widget falls back to ratio 1, which leaves the full UV rect.
        if(texture.width != 0 && texture.height != 0)
            aspectRatio = (float)(texture.width) / (float)(texture.height);

        float newX = 0f;
        float newY = 0f;

        float width = 1f;
        float height = 1f;

        //If the image needs to be fit to fill the screen autofill true
        //else autofill false.
        if ((fill && aspectRatio > 1) || (!fill && aspectRatio < 1))
        {
            // For example, a 200x100 widget with fill gives ratio 2, so height 0.5 and y 0.25,
            // showing the middle half vertically.
            float newH = 1 / aspectRatio;
            newY = (1f - newH) / 2f;
            height = newH;
        }
        else if ((fill && aspectRatio < 1) || (!fill && aspectRatio > 1))
        {
            // For example, a 100x200 widget with fill gives ratio 0.5, so width 0.5 and x 0.25;
            // without fill, ratio 2 gives width 2 and x -0.5.
            float scalar = (aspectRatio);
            float newW = scalar;
            newX = (1f - newW) / 2f;
            width = newW;
        }

        // A square widget keeps (0,0,1,1).
        Rect uv = new Rect(newX, newY, width, height);
        texture.uvRect = uv;
    }

    /// <summary>
    /// Extends the "visible area" of the texture until the entire texture aspect is shown.
    /// </summary>
    public static void AspectFill(this UITexture texture)
    {
        AspectFillOrFit(texture, true);
    }

    /// <summary>
    /// "Zooms out" the texture so the entire width is visible.
    /// </summary>
    public static void AspectFit(this UITexture texture)
    {
        AspectFillOrFit(texture, false);
    }
}
