// Stand-in for UnityEngine (Unity's engine runtime): textures, materials, shaders, cameras, colliders, renderers, text assets.
// Nothing is drawn: textures hold no pixels, cameras render nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        /// <summary>Uploads to the graphics card in Unity; nothing to upload here.</summary>
        public void Apply() { }

        /// <summary>Nothing is drawn, so there are no pixels to read.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        /// <summary>No pixels, so no image: an empty file.</summary>
        public byte[] EncodeToPNG() { return new byte[0]; }

        /// <summary>No pixels, so no image: an empty file.</summary>
        public byte[] EncodeToJPG(int quality) { return new byte[0]; }

        /// <summary>This stand-in decodes no images: the texture is left as it is and false is returned, as Unity does for data it can't read.</summary>
        public bool LoadImage(byte[] data) { return false; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }

        public bool Create() { return true; }

        /// <summary>Nothing is drawn, so there are no contents to discard.</summary>
        public void DiscardContents() { }
    }

    public static class GL
    {
        /// <summary>Nothing is drawn, so there is nothing to clear.</summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public class Shader : Object
    {
        /// <summary>Nothing is drawn, so no shader reads it.</summary>
        public static void SetGlobalVector(string name, Vector4 value) { }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Material source)
        {
            this.name = source.name;
            this.renderQueue = source.renderQueue;
            this.textures = new Dictionary<string, Texture>(source.textures);
        }

        public int renderQueue { get; set; }

        public Texture mainTexture { get { return this.GetTexture("_MainTex"); } set { this.SetTexture("_MainTex", value); } }

        public Texture GetTexture(string name) { return this.textures.TryGetValue(name, out Texture t) ? t : null; }

        public void SetTexture(string name, Texture value) { this.textures[name] = value; }

        /// <summary>Nothing is drawn, so the part of the texture shown is not kept.</summary>
        public void SetTextureOffset(string name, Vector2 value) { }

        public void SetTextureScale(string name, Vector2 value) { }
    }

    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public float depth { get; set; }

        public RenderTexture targetTexture { get; set; }

        /// <summary>Nothing is drawn.</summary>
        public void Render() { }

        /// <summary>Pixels from the bottom-left corner of the target (the screen when none), seen in Unity's default perspective
        /// (60° high); z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(this.transform.rotation) * (position - this.transform.position);
            float width = this.targetTexture != null ? this.targetTexture.width : Screen.width, height = this.targetTexture != null ? this.targetTexture.height : Screen.height;
            float pixelsPerUnit = p.z == 0 ? 0 : height / 2 / (p.z * Mathf.Tan(30 * Mathf.Deg2Rad));
            return new Vector3(width / 2 + p.x * pixelsPerUnit, height / 2 + p.y * pixelsPerUnit, p.z);
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
    }

    public class Collider2D : Behaviour
    {
    }

    public class Renderer : Component
    {
        public Material[] materials { get; set; } = new Material[0];
    }

    public class MeshRenderer : Renderer
    {
    }
}
