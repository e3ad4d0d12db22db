using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Drag control of a window panel (the text chat). The panel's position is its top-left corner
    /// measured from the centre of its window, as TextChatWindow places it.
    /// </summary>
    public class DragPanel : MonoBehaviour
    {
        public RectTransform Panel;
        public RectTransform Window;

        /// <summary>
        /// Moves the panel back inside its window where it sticks out.
        /// </summary>
        public void ClampToWindow()
        {
            float halfWidth = Window.sizeDelta.x / 2f;
            float halfHeight = Window.sizeDelta.y / 2f;
            Vector3 position = Panel.localPosition;
            position.x = Mathf.Clamp(position.x, -halfWidth, halfWidth - Panel.sizeDelta.x);
            position.y = Mathf.Clamp(position.y, -halfHeight + Panel.sizeDelta.y, halfHeight);
            Panel.localPosition = position;
        }
    }
}
