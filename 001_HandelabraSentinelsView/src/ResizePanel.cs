using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Resize control of a window panel (the text chat).
    /// </summary>
    public class ResizePanel : MonoBehaviour
    {
        public RectTransform Panel;
        public RectTransform Window;

        /// <summary>
        /// Keeps the panel no larger than its window: on an axis where its new size does not fit,
        /// it takes back its old size.
        /// </summary>
        public void ClampToWindow(Vector2 oldSize)
        {
            Vector2 size = Panel.sizeDelta;
            if (size.x > Window.sizeDelta.x)
            {
                size.x = oldSize.x;
            }
            if (size.y > Window.sizeDelta.y)
            {
                size.y = oldSize.y;
            }
            Panel.sizeDelta = size;
        }
    }
}
