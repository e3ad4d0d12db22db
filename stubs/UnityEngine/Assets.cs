// Stand-in for UnityEngine (Unity's engine runtime): textures, materials, shaders, cameras, colliders, renderers, text assets.
// Nothing is drawn: textures hold pixels in memory, a camera with a solid-colour clear only clears its target.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            this.pixels = new Color32[width * height];
        }

        public TextureFormat format { get; private set; }

        /// <summary>Uploads to the graphics card in Unity; nothing to upload here.</summary>
        public void Apply() { }

        /// <summary>Copies the given rectangle of the active render texture to (destX, destY), rows from the bottom.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (dx < this.width && dy < this.height && dx >= 0 && dy >= 0)
                    {
                        bool inside = rt != null && sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height;
                        this.pixels[dy * this.width + dx] = inside ? rt.pixels[sy * rt.width + sx] : new Color32(0, 0, 0, 255);
                    }
                }
            }
        }

        /// <summary>The pixels as a PNG file (8-bit RGBA, rows from the top).</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = this.height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < this.width; x++)
                {
                    Color32 c = this.pixels[y * this.width + x];
                    raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                raw.WriteTo(z);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            WriteChunk(png, "IHDR", BigEndian(this.width).Concat(BigEndian(this.height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>This stand-in has no JPEG encoder.</summary>
        public byte[] EncodeToJPG(int quality) { throw new NotSupportedException("The UnityEngine stand-in encodes no JPEG."); }

        /// <summary>This stand-in decodes no images: the texture is left as it is and false is returned, as Unity does for data it can't read.</summary>
        public bool LoadImage(byte[] data) { return false; }

        private static byte[] BigEndian(int value) { return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }; }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(BigEndian(data.Length), 0, 4);
            s.Write(head, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in head.Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            s.Write(BigEndian((int)~crc), 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        internal Color32[] pixels;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.pixels = new Color32[width * height];
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public bool Create() { return true; }

        public void DiscardContents() { Array.Clear(this.pixels, 0, this.pixels.Length); }

        internal void Fill(Color color)
        {
            for (int i = 0; i < this.pixels.Length; i++)
            {
                this.pixels[i] = color;
            }
        }
    }

    public static class GL
    {
        /// <summary>Clears the active render texture to the colour when clearColor is set (there is no depth buffer here).</summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor && RenderTexture.active != null)
            {
                RenderTexture.active.Fill(backgroundColor);
            }
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Vector4> globalVectors = new Dictionary<string, Vector4>();

        public static void SetGlobalVector(string name, Vector4 value) { globalVectors[name] = value; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        public Material(Material source)
        {
            this.name = source.name;
            this.renderQueue = source.renderQueue;
            this.textures = new Dictionary<string, Texture>(source.textures);
            this.offsets = new Dictionary<string, Vector2>(source.offsets);
            this.scales = new Dictionary<string, Vector2>(source.scales);
        }

        public int renderQueue { get; set; }

        public Texture mainTexture { get { return this.GetTexture("_MainTex"); } set { this.SetTexture("_MainTex", value); } }

        public Texture GetTexture(string name) { return this.textures.TryGetValue(name, out Texture t) ? t : null; }

        public void SetTexture(string name, Texture value) { this.textures[name] = value; }

        public void SetTextureOffset(string name, Vector2 value) { this.offsets[name] = value; }

        public void SetTextureScale(string name, Vector2 value) { this.scales[name] = value; }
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

        public Color backgroundColor { get; set; }

        public float depth { get; set; }

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float fieldOfView { get; set; } = 60f;

        public RenderTexture targetTexture { get; set; }

        public int pixelWidth { get { return this.targetTexture != null ? this.targetTexture.width : Screen.width; } }

        public int pixelHeight { get { return this.targetTexture != null ? this.targetTexture.height : Screen.height; } }

        public float aspect { get { return this.pixelHeight == 0 ? 1f : (float)this.pixelWidth / this.pixelHeight; } }

        /// <summary>Nothing is drawn; a solid-colour camera clears its target texture to its background colour.</summary>
        public void Render()
        {
            if (this.targetTexture != null && this.clearFlags == CameraClearFlags.SolidColor)
            {
                this.targetTexture.Fill(this.backgroundColor);
            }
        }

        /// <summary>Pixels from the bottom-left corner; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(this.transform.rotation) * (position - this.transform.position);
            float halfHeight = this.orthographic ? this.orthographicSize : p.z * Mathf.Tan(this.fieldOfView * Mathf.Deg2Rad / 2);
            if (halfHeight == 0)
            {
                return new Vector3(this.pixelWidth / 2f, this.pixelHeight / 2f, p.z);
            }
            return new Vector3((p.x / (halfHeight * this.aspect) + 1) / 2 * this.pixelWidth, (p.y / halfHeight + 1) / 2 * this.pixelHeight, p.z);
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
