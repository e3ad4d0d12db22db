// Stand-in for NGUI's drawable elements (global namespace): UIRect with its anchors, UIWidget,
// sprites, textures, labels, atlases, fonts and panels. Values are stored and read back; nothing is
// drawn, and anchored layout is not computed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }

        internal void Set(Transform target, float relative, int absolute)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = absolute;
        }
    }

    public enum AnchorUpdate
    {
        OnEnable,
        OnUpdate,
        OnStart,
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    public abstract float alpha { get; set; }

    public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(gameObject); } }

    public Camera anchorCamera { get { return NGUITools.FindCameraForLayer(gameObject.layer); } }

    public void SetAnchor(GameObject go)
    {
        SetAnchor(go != null ? go.transform : null);
    }

    public void SetAnchor(Transform t)
    {
        SetAnchor(t, 0f, 0, 0f, 0, 1f, 0, 1f, 0);
    }

    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        SetAnchor(go, 0f, left, 0f, bottom, 1f, right, 1f, top);
    }

    public void SetAnchor(GameObject go, float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
    {
        SetAnchor(go != null ? go.transform : null, left, leftOffset, bottom, bottomOffset, right, rightOffset, top, topOffset);
    }

    private void SetAnchor(Transform t, float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
    {
        leftAnchor.Set(t, left, leftOffset);
        bottomAnchor.Set(t, bottom, bottomOffset);
        rightAnchor.Set(t, right, rightOffset);
        topAnchor.Set(t, top, topOffset);
    }

    /// <summary>Anchored layout is not computed here; the anchors are only kept.</summary>
    public void ResetAnchors()
    {
    }

    public void ResetAndUpdateAnchors()
    {
        ResetAnchors();
    }
}

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    public enum AspectRatioSource
    {
        Free,
        BasedOnWidth,
        BasedOnHeight,
    }

    private Color mColor = Color.white;
    private int mWidth = 100;
    private int mHeight = 100;
    private Material mMaterial;
    private Texture mTexture;

    public int depth;
    public Pivot pivot = Pivot.Center;
    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

    public Color color { get { return mColor; } set { mColor = value; } }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int width { get { return mWidth; } set { mWidth = value; } }

    public int height { get { return mHeight; } set { mHeight = value; } }

    public virtual Material material { get { return mMaterial; } set { mMaterial = value; } }

    /// <summary>The texture set on the widget, else its material's.</summary>
    public Texture mainTexture
    {
        get { return mTexture != null ? mTexture : material != null ? material.mainTexture : null; }
        set { mTexture = value; }
    }

    public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }

    /// <summary>Where the pivot sits in the widget's rectangle, from (0,0) bottom-left to (1,1) top-right.</summary>
    internal Vector2 pivotOffset { get { return GetPivotOffset(pivot); } }

    internal static Vector2 GetPivotOffset(Pivot pivot)
    {
        return new Vector2((int)pivot % 3 * 0.5f, (2 - (int)pivot / 3) * 0.5f);
    }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    /// <summary>Nothing is drawn, so there is no geometry to rebuild.</summary>
    public void MarkAsChanged()
    {
    }

    public void SetDirty()
    {
        MarkAsChanged();
    }
}

public abstract class UIBasicSprite : UIWidget
{
    public enum Flip
    {
        Nothing,
        Horizontally,
        Vertically,
        Both,
    }

    public bool applyGradient;
    public Flip flip = Flip.Nothing;
}

/// <summary>One sprite of an atlas.</summary>
public class UISpriteData
{
    public string name;
}

public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
    public string spriteName;
    /// <summary>Added by the project: the sprite's atlas is loaded and released by its MemoryHelper.</summary>
    public bool MemoryHelperManaged;

    /// <summary>The material set on the sprite, else its atlas's.</summary>
    public override Material material
    {
        get { return base.material != null ? base.material : atlas != null ? atlas.spriteMaterial : null; }
    }

    public UISpriteData GetAtlasSprite()
    {
        return atlas != null ? atlas.GetSprite(spriteName) : null;
    }
}

public class UITexture : UIBasicSprite
{
    public bool fixedAspect;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    /// <summary>Added by the project: the texture is loaded and released by its MemoryHelper.</summary>
    public bool MemoryHelperManaged;
}

public class UILabel : UIWidget
{
    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    public string text = "";
    public int fontSize = 16;
    public UIFont bitmapFont;
    public Font trueTypeFont;
    public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
    public Overflow overflowMethod = Overflow.ShrinkContent;
    public int maxLineCount;
    public bool supportEncoding = true;
    public Color effectColor = Color.black;
    public Color gradientTop = Color.white;
    public Color gradientBottom = Color.white;
    /// <summary>Added by the project: the colour of underlined text.</summary>
    public Color UnderlineColor = Color.white;

    /// <summary>Text is neither measured nor drawn here, so there are no text settings to prepare.</summary>
    public void UpdateNGUIText()
    {
    }
}

/// <summary>A sprite atlas: one material whose texture holds the listed sprites.</summary>
public class UIAtlas : MonoBehaviour
{
    public Material spriteMaterial;
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public Texture texture { get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; } }

    public UISpriteData GetSprite(string name)
    {
        return spriteList.FirstOrDefault(s => s.name == name);
    }
}

public class UIFont : MonoBehaviour
{
}

public class UIPanel : UIRect
{
    private float mAlpha = 1f;

    public int depth;
    public Vector2 clipOffset;
    public bool generateNormals;

    public override float alpha { get { return mAlpha; } set { mAlpha = value; } }

    /// <summary>No clipping region is kept here, so no target is ever moved.</summary>
    public bool ConstrainTargetToBounds(Transform target, bool immediate)
    {
        return false;
    }

    /// <summary>Nothing is drawn, so there are no draw calls to rebuild.</summary>
    public void Refresh()
    {
    }
}
