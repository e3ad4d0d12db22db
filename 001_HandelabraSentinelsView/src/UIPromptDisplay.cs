/*
 * Shows a prompt label in one of two modes: tap-anywhere, where a timer runs the display, or a
 * continue slider, where the player does. The waitingTime countdown drives the timed waits. Update
 * lowers it only while no other foreground element is showing, and Hide zeroes it so any waiting
 * coroutine ends on its next frame.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIPromptDisplay : MonoBehaviour
	{
		public UILabel label;

		public UIButton PressAnywhereButton;

		public UISlider ContinueSlider;

		public UISprite BlockingSprite;

		public UISprite PriorityBorderSprite;

		[NonSerialized]
		private float waitingTime;

		/// <summary>
		/// Pausing the countdown while another foreground element is present extends the prompt's
		/// visible time by that overlap.
		/// </summary>
		private void Update()
		{
			if (waitingTime > 0f && !UIGameView.Instance.IsForegroundElementPresent(this))
			{
				waitingTime -= Time.deltaTime;
			}
		}

		public void ShowText(string text)
		{
			UIGameActionFactory.Instance.GetComponent<UIDealDamageAction>().HideAllPanelsIfRequested();
			NGUITools.SetActive(base.gameObject, true);
			EnableColliders(true);
			ConfigureButtons(true);
			// The text is wrapped in NGUI color markup that renders it black.
			label.text = "[000000]" + text + "[-]";
		}

		public IEnumerator ShowTextForDuration(string text, float seconds)
		{
			waitingTime = seconds;
			ShowText(text);
			while (waitingTime > 0f)
			{
				yield return null;
			}
			Hide();
		}

		/// <summary>
		/// Low priority switches to slider mode and waits until the slider reaches 1. Any other
		/// priority keeps tap-anywhere mode and waits out GameConstants.PromptDuration.
		/// </summary>
		public IEnumerator ShowTextWithPriority(string text, Priority priority)
		{
			ShowText(text);
			if (priority == Priority.Low)
			{
				ConfigureButtons(false);
				while (ContinueSlider.value < 1f)
				{
					yield return null;
				}
			}
			else
			{
				waitingTime = GameConstants.PromptDuration;
				while (waitingTime > 0f)
				{
					yield return null;
				}
			}
			Hide();
		}

		/// <summary>
		/// Returns true only when the prompt is visible and in tap-anywhere mode. A slider prompt
		/// must be completed by the player.
		/// </summary>
		public bool CanAutoHide()
		{
			return base.gameObject.activeSelf && !ContinueSlider.gameObject.activeSelf;
		}

		public void Hide()
		{
			waitingTime = 0f;
			NGUITools.SetActive(base.gameObject, false);
		}

		private void ConfigureButtons(bool tapAnywhere)
		{
			PressAnywhereButton.gameObject.SetActive(tapAnywhere);
			ContinueSlider.gameObject.SetActive(!tapAnywhere);
			// The slider is reset on every call, so a new slider prompt always starts at 0.
			ContinueSlider.value = 0f;
			BlockingSprite.gameObject.SetActive(!tapAnywhere);
			PriorityBorderSprite.gameObject.SetActive(!tapAnywhere);
		}

		public void EnableColliders(bool enabled)
		{
			BoxCollider[] componentsInChildren = GetComponentsInChildren<BoxCollider>();
			foreach (BoxCollider boxCollider in componentsInChildren)
			{
				boxCollider.enabled = enabled;
			}
		}
	}
}
