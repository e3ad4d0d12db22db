using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	/// <summary>
	/// Cross-fades the first card's view into a new view of the second card, then updates the
	/// owner's panel.
	/// </summary>
	public class UISwitchCardsAction : UIGameAction
	{
		public override bool ImplementsDidApplyActionChanges
		{
			get { return true; }
		}
		
		// Switch Cards Keyword
		public override IEnumerator DidApplyActionChanges()
		{
			SwitchCardsAction action = gameAction as SwitchCardsAction;

			UICardView oldView = UIGameView.Instance.FindCardViewForCard(action.FirstCard);

			// Animate the switch out.
			if (oldView != null)
			{
				Transform parent = oldView.transform.parent;
				if (parent != null)
				{
					// Create and position the new card view.
					UICardView newView = UICardViewFactory.CreateCard(action.SecondCard, oldView.CardType, parent.gameObject, cardLocation: oldView.Location).GetComponent<UICardView>();
					newView.transform.localPosition = oldView.transform.localPosition;

					// Tween one in and tween the old one out.
					UIWidget oldSprite = oldView.GetComponent<UIWidget>();
					HOTween.To(oldSprite, GameConstants.FadeOutDuration, new TweenParms().Prop("alpha", 0f).Ease(EaseType.EaseInOutCubic));

					UIWidget newSprite = newView.GetComponent<UIWidget>();
					// Alpha starts at zero so the fade-in is visible from the first frame.
					newSprite.alpha = 0f;
					HOTween.To(newSprite, GameConstants.FadeOutDuration, new TweenParms().Prop("alpha", 1f).Ease(EaseType.EaseInOutCubic));
				}
			}

			// If this is a multi-card hero, update the panel.
			string heroIdentifier = action.FirstCard.Owner.Identifier;
			// Only owners with a character panel get the panel switch.
			if (UIGameView.Instance.characterPanels.ContainsKey(heroIdentifier))
			{
				UICharacterPanel panel = UIGameView.Instance.characterPanels[heroIdentifier];
				yield return StartCoroutine(panel.SwitchSkyScraperCard(action.SecondCard));
			}

			// Destroy the old view.
			if (oldView != null)
			{
				// The old view is destroyed only after the panel switch finishes, giving the fade
				// time to run.
				UICardViewFactory.DestroyCardView(oldView);
			}

			yield return null;
		}
	}
}
