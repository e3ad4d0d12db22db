/*
 * Registers this object with the game view as a visible foreground element while enabled and
 * unregisters it when disabled, skipping both when no game view exists.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class PauseBackground : MonoBehaviour
    {
        void OnEnable()
        {
            if (UIGameView.Instance != null)
                UIGameView.Instance.AddVisibleForegroundElement(this);
        }

        void OnDisable()
        {
            if (UIGameView.Instance != null)
                UIGameView.Instance.RemoveVisibleForegroundElement(this);
        }
    }
}
