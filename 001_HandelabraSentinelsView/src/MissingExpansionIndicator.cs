/*
 * Pulses a sprite's alpha down, back up, then down to a floor value and hides the sprite's object,
 * running once at start as a coroutine.
 */
#define DEBUG_CODE

using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using Handelabra.Sentinels;

namespace Handelabra.Sentinels.View
{
    public class MissingExpansionIndicator : MonoBehaviour
    {
        public UISprite fadeSprite;
        public float fadeMin;

        public void Start()
        {
            StartFadeOut();
        }

        public void StartFadeOut()
        {
            // If the sprite's object is inactive, no coroutine starts and the object is left as it
            // is.
            if (fadeSprite.gameObject.activeSelf)
            {
                StartCoroutine(FadeOut());
            }
        }

        public IEnumerator FadeOut()
        {
            // If the object is active but a parent is inactive, the tweens are skipped and alpha
            // jumps straight to the floor.
            if (fadeSprite.gameObject.activeInHierarchy)
            {

                //Fading towards min
                float tweenDuration = GameConstants.MultiplayerMissingExpansionFadeOutDuration;
                float startAlpha = fadeSprite.alpha;
                // The first two legs each take half the configured duration and the last leg takes
                // all of it, so the whole fade lasts twice that setting.
                yield return StartCoroutine(HOTween.To(fadeSprite, tweenDuration / 2, new TweenParms().Prop("alpha", fadeMin).Ease(EaseType.EaseInOutCubic)).WaitForCompletion());

                //Fading back to original alpha
                yield return StartCoroutine(HOTween.To(fadeSprite, tweenDuration / 2, new TweenParms().Prop("alpha", startAlpha).Ease(EaseType.EaseInOutCubic)).WaitForCompletion());

                //Fading to final min
                yield return StartCoroutine(HOTween.To(fadeSprite, tweenDuration, new TweenParms().Prop("alpha", fadeMin).Ease(EaseType.EaseInOutCubic)).WaitForCompletion());
            }
            else
            {
                fadeSprite.alpha = fadeMin;
            }

            fadeSprite.gameObject.SetActive(false);
        }
    }
}
