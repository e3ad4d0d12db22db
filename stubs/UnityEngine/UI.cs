// Stand-in for UnityEngine (Unity's engine runtime): UI (UnityEngine.UI), Canvas, RectTransform, audio components, GUIStyle.
// Nothing is drawn or played: the components keep the values set on them.
using System;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() { this.isPlaying = true; }

        public void Stop() { this.isPlaying = false; }
    }

    public class AudioListener : Behaviour
    {
    }

    [Serializable]
    public class GUIStyle
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public Material material { get; set; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";

        public int fontSize { get; set; } = 14;

        /// <summary>One line of fontSize per text line (no font here to measure wrapping).</summary>
        public float preferredHeight { get { return this.text.Split('\n').Length * this.fontSize; } }
    }

    public class Button : MonoBehaviour
    {
        private Image imageValue;

        /// <summary>The button's picture: the one set, else the Image beside it.</summary>
        public Image image { get { return this.imageValue != null ? this.imageValue : this.GetComponent<Image>(); } set { this.imageValue = value; } }
    }

    public class InputField : MonoBehaviour
    {
        public string text { get; set; } = "";

        public bool isFocused { get; private set; }

        /// <summary>Set by Unity when editing ends with Escape; no one edits here.</summary>
        public bool wasCanceled { get; private set; }

        public void ActivateInputField() { this.isFocused = true; }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }
}
