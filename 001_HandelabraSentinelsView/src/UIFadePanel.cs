/*
 * Fades a UIPanel between two alpha values with HOTween, switching the panel's GameObject on
 * before a fade-in and off after a fade-out. The Start methods launch the coroutines. FadeIn and
 * FadeOut can also be yielded on directly by callers that need to wait.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Handelabra.Sentinels.Engine.Model;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

namespace Handelabra.Sentinels.View
{
    public class UIFadePanel : MonoBehaviour 
    {
        public UIPanel fadePanel;
        public float fadeMax;
        public float fadeMin;

        public void StartFadeIn()
        {
            fadePanel.gameObject.SetActive(true);
            StartCoroutine(FadeIn());
        }

        public void StartFadeOut()
        {
            // Skips starting the coroutine when the panel's own active flag is already off.
            if (fadePanel.gameObject.activeSelf)
            {
                StartCoroutine(FadeOut());
            }
        }

        public IEnumerator FadeIn()
        {
            fadePanel.gameObject.SetActive(true);

            float tweenDuration = GameConstants.FadeInDuration;
            // The coroutine finishes only when the eased tween to fadeMax completes.
            yield return StartCoroutine(HOTween.To(fadePanel, tweenDuration, new TweenParms().Prop("alpha", fadeMax).Ease(EaseType.EaseInOutCubic)).WaitForCompletion());
        }

        public IEnumerator FadeOut()
        {
            // A panel that is not active in the hierarchy is not tweened: its alpha is set to
            // fadeMin at once, and it is still deactivated below.
            if (fadePanel.gameObject.activeInHierarchy)
            {
                float tweenDuration = GameConstants.FadeOutDuration;
                yield return StartCoroutine(HOTween.To(fadePanel, tweenDuration, new TweenParms().Prop("alpha", fadeMin).Ease(EaseType.EaseInOutCubic)).WaitForCompletion());
            }
            else
            {
                fadePanel.alpha = fadeMin;
            }

            fadePanel.gameObject.SetActive(false);
        }
    }
}
