/*
 * Registers a context switcher with the shared KeyboardController when it wakes and removes it
 * when it is destroyed. It counts as active while its chosen game object is switched on. The rest
 * of its settings are plain inspector fields.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class KeyboardContextSwitcher : MonoBehaviour
    {
        public GameObject ConsiderActiveWhenEnabled;

        public UIPanel Panel;

        public int Depth;

        public KeyboardContext Context;

        public string Subcontext;

        void Awake()
        {
            // Left unset, the switcher follows its own game object.
            if (ConsiderActiveWhenEnabled == null)
            {
                ConsiderActiveWhenEnabled = this.gameObject;
            }
            if (Panel == null)
            {
                Panel = this.gameObject.GetComponent<UIPanel>();
            }
            // Depth is read once here, so later changes to the panel's depth are not picked up;
            // with no panel it stays 0.
            if (Panel != null)
            {
                Depth = Panel.depth;
            }
            else
            {
                Depth = 0;
            }

            // If no controller instance exists yet at Awake, this switcher is never registered.
            if (KeyboardController.Instance != null)
            {
                KeyboardController.Instance.AddKeyboardContextSwitcher(this);
            }
        }

        public bool IsActiveContext()
        {
            if (ConsiderActiveWhenEnabled != null)
            {
                // activeSelf checks only the object's own flag, so an object under an inactive
                // parent still counts as active.
                if (ConsiderActiveWhenEnabled.activeSelf)
                {
                    return true;
                }
            }
            return false;
        }

        public virtual void OnContextChange()
        {

        }

        void OnDestroy()
        {
            if (KeyboardController.Instance != null)
            {
                KeyboardController.Instance.RemoveKeyboardContextSwitcher(this);
            }
        }
    }
}
