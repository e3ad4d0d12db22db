/*
 * Shows a fast-forward button that works by press and hold. Holding it down starts fast-forwarding
 * in the game view, and releasing it stops it.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIFastForward : MonoBehaviour
    {
        public UIButton FastForwardButton;
        public UISprite FastForwardSprite;
        public UIKeyboardHint KeyboardHint;
        public bool IsShown
        {
            get
            {
                // Whether the button is shown is read from the button's enabled flag, the same
                // flag that Show and Hide switch.
                return FastForwardButton.enabled;
            }
        }

        public void Show()
        {
            // Show acts only when the button is disabled, so repeated calls leave the sprite and
            // hint untouched.
            if (!FastForwardButton.enabled)
            {
                FastForwardButton.enabled = true;
                if (UIGameView.Instance.IsFastForwarding)
                {
                    // The sprite is fully opaque while fast-forwarding is already active, and
                    // dimmed to 0.3 otherwise.
                    FastForwardSprite.alpha = 1.0f;
                }
                else
                {
                    FastForwardSprite.alpha = 0.3f;
                }
                if (GameConstants.GetKeyboardHintPolicy() == KeyboardHintPolicy.All)
                {
                    KeyboardHint.gameObject.SetActive(true);
                }
            }
        }

        public void Hide()
        {
            if (FastForwardButton.enabled)
            {
                FastForwardButton.enabled = false;
                FastForwardSprite.alpha = 0;
            }
            // The hint is hidden even when the button was already disabled.
            KeyboardHint.gameObject.SetActive(false);
        }

        public void OnPress(bool isDown)
        {
            if (isDown)
            {
                UIGameView.Instance.StartFastForwarding();
            }
            else
            {
                UIGameView.Instance.StopFastForwarding();
            }
        }
    }
}
