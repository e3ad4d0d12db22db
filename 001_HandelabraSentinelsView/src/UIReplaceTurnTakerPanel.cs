/*
 * Plays a full-screen transition from the old villain's defeat art to the new villain's start art.
 * Show loads the four textures and starts two coroutines together. Animate runs the timed
 * sequence: it fades to black, shakes and dissolves the old art, shows the new art, fades back,
 * and ducks the music down and up. WaitForTurnPhaseToPause waits for the new turn taker's
 * play-card phase. The _animating flag links them: the waiter re-registers the panel as a
 * foreground element only while Animate is still running.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Holoville.HOTween;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIReplaceTurnTakerPanel : MonoBehaviour
	{
		public UISprite fadeSprite;

		public UITexture oldTexture;

		public UITexture oldEffectsTexture;

		public UITexture newTexture;

		public UITexture newEffectsTexture;

		private bool _animating;

		/// <summary>
		/// Both main textures and the fade sprite start fully transparent. Only the alpha tweens in
		/// Animate reveal them.
		/// </summary>
		public void Show(ReplaceTurnTakerAction action)
		{
			base.gameObject.SetActive(true);
			ResourceHelper.LoadVillainEndingTexture(oldTexture, action.OldTurnTaker, EndingResult.VillainDestroyedVictory);
			ResourceHelper.LoadVillainEndingTexture(oldEffectsTexture, action.OldTurnTaker, EndingResult.VillainDestroyedVictory, isEffects: true);
			ResourceHelper.LoadVillainStartOfGameTexture(newTexture, action.NewTurnTakerIdentifier, action.NewTurnTakerPromoIdentifier);
			ResourceHelper.LoadVillainStartOfGameTexture(newEffectsTexture, action.NewTurnTakerIdentifier, action.NewTurnTakerPromoIdentifier, isEffects: true);
			oldTexture.alpha = 0f;
			newTexture.alpha = 0f;
			fadeSprite.alpha = 0f;
			UIGameView.Instance.AddVisibleForegroundElement(this);
			_animating = true;
			StartCoroutine(Animate());
			StartCoroutine(WaitForTurnPhaseToPause(action.NewTurnTakerIdentifier, Phase.PlayCard));
		}

		/// <summary>
		/// Polls once per frame. The loop ends only when both the active turn taker's identifier
		/// and its phase match.
		/// </summary>
		public IEnumerator WaitForTurnPhaseToPause(string identifier, Phase phase)
		{
			Debug.LogFormat("WaitForTurnPhaseToPause: waiting for {0} {1}", identifier, phase);
			while (UIGameView.Instance.GameController.ActiveTurnTaker.Identifier != identifier || UIGameView.Instance.GameController.ActiveTurnPhase.Phase != phase)
			{
				yield return null;
			}
			Debug.LogFormat("WaitForTurnPhaseToPause: finished waiting for {0} {1}", identifier, phase);
			if (_animating)
			{
				UIGameView.Instance.AddVisibleForegroundElement(this);
			}
		}

		/// <summary>
		/// Lerps the music category volume over the duration. For example, from 0.8 to 0 over 1
		/// second, the volume is 0.4 at 0.5 seconds. The final set applies the end value even when
		/// the duration is 0 and the loop never runs.
		/// </summary>
		private IEnumerator ChangeMusicVolume(float start, float end, float duration)
		{
			float elapsed = 0f;
			while (elapsed < duration)
			{
				elapsed += Time.deltaTime;
				float volume = Mathf.Lerp(start, end, elapsed / duration);
				if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
				{
					AudioController.SetCategoryVolume(GameConstants.MusicCategory, volume);
				}
				yield return null;
			}
			if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
			{
				AudioController.SetCategoryVolume(GameConstants.MusicCategory, end);
			}
		}

		/// <summary>
		/// The music is ducked only when the saved volume is above 0. The same check guards
		/// restoring it over 2 seconds at the end.
		/// </summary>
		public IEnumerator Animate()
		{
			float originalVolume = PlayerPrefsX.GetFloat(GameConstants.MusicVolumeKey, GameConstants.MusicVolumeDefaultValue);
			if (originalVolume > 0f)
			{
				StartCoroutine(ChangeMusicVolume(originalVolume, 0f, 1f));
			}
			EffectsHelper.PlayEffect("ChallengeSpiteGloomWeaverTransition", "Spite");
			yield return StartCoroutine(HOTween.To(fadeSprite, 2f, new TweenParms().Prop("alpha", 1f)).WaitForCompletion());
			// The panel leaves the foreground list once the screen is black, and the game is
			// fast-forwarded while the art plays.
			UIGameView.Instance.RemoveVisibleForegroundElement(this);
			UIGameView.Instance.IsFastForwardingProgrammatically = true;
			yield return StartCoroutine(HOTween.To(oldTexture, 1f, new TweenParms().Prop("alpha", 1f)).WaitForCompletion());
			yield return new WaitForSeconds(1.2f);
			// A relative offset of 10 units on x is the shake direction for all three shakes.
			TweenParms tweenParms = new TweenParms().Prop("localPosition", new Vector3(10f, 0f, 0f), relative: true);
			yield return StartCoroutine(HOTween.Shake(oldTexture.transform, 2f, tweenParms, 0.1f, 0.12f).WaitForCompletion());
			yield return new WaitForSeconds(0.6f);
			yield return StartCoroutine(HOTween.Shake(oldTexture.transform, 2f, tweenParms, 0.1f, 0.12f).WaitForCompletion());
			yield return new WaitForSeconds(0.75f);
			// These three tweens are not awaited, so the long shake, the old art's fade-out and
			// the new art's fade-in overlap. The 5-second wait covers the longest of the fades.
			HOTween.Shake(oldTexture.transform, 8f, tweenParms, 0.1f, 0.12f);
			HOTween.To(oldTexture, 5f, new TweenParms().Prop("alpha", 0f));
			HOTween.To(newTexture, 3f, new TweenParms().Prop("alpha", 1f));
			yield return new WaitForSeconds(5f);
			HOTween.To(newTexture, 3f, new TweenParms().Prop("alpha", 0f));
			yield return StartCoroutine(HOTween.To(fadeSprite, 3f, new TweenParms().Prop("alpha", 0f)).WaitForCompletion());
			// Clearing the flag before the final removal means a WaitForTurnPhaseToPause that
			// finishes later will not re-add the panel.
			_animating = false;
			yield return null;
			UIGameView.Instance.IsFastForwardingProgrammatically = false;
			UIGameView.Instance.RemoveVisibleForegroundElement(this);
			if (originalVolume > 0f)
			{
				StartCoroutine(ChangeMusicVolume(0f, originalVolume, 2f));
			}
			MemoryHelper.UnloadTexture(oldTexture);
			MemoryHelper.UnloadTexture(oldEffectsTexture);
			MemoryHelper.UnloadTexture(newTexture);
			MemoryHelper.UnloadTexture(newEffectsTexture);
			Debug.Log("UIReplaceTurnTakerPanel finished animating");
		}
	}
}
