/*
 * Animates a shuffle of cards in a play area. With two or more cards, every view tweens to the
 * centre of the first view's location and the sound plays. Then five rounds scatter the views
 * around that centre and gather them back while swapping draw depths, and the location repositions
 * its container. A single card only triggers the reposition, and zero cards do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	public class UIShuffleCardsInPlayAreaAction : UIGameAction
	{
		public override bool ImplementsDidApplyActionChanges
		{
			get { return true; }
		}

		public override IEnumerator DidApplyActionChanges()
		{
			ShuffleCardsInPlayAreaAction action = gameAction as ShuffleCardsInPlayAreaAction;

			int shuffledCardCount = action.ShuffledCards.Count();
			if (shuffledCardCount > 1)
			{
				float moveDuration = GameConstants.ShuffleMoveDuration;
				float shuffleDuration = GameConstants.ShuffleAnimationDuration;

				// Determine our center.
				IEnumerable<UICardView> views = UIGameView.Instance.FindCardViewsForCards(action.ShuffledCards);
				UICardLocation location = views.First().Location;
				// The centre is in the location's local space, at half the main widget's size; a
				// 400 by 300 widget gives (200, 150).
				Vector3 center = new Vector3(location.mainWidget.width / 2, location.mainWidget.height / 2);

				// One tween setting is built once and reused for every move back to the centre.
				TweenParms toCenter = new TweenParms().Prop("localPosition", center).Ease(EaseType.EaseInOutCubic);

				foreach (UICardView view in views)
				{
					HOTween.To(view.transform, moveDuration, toCenter);
				}

				yield return new WaitForSeconds(moveDuration);
				PlaySoundEffect();

				System.Random rng = new System.Random();
				shuffleDuration = GameConstants.ShuffleAnimationDuration;
				for (int i = 0; i < 5; i++)
				{
					// Move cards to random positions around the center.
					foreach (UICardView cardView in views)
					{
						// The offset lies anywhere inside a circle of radius 100, so each round
						// scatters each card differently.
						Vector2 positionModifier = 100f * UnityEngine.Random.insideUnitCircle;
						Vector3 randomPosition = center + new Vector3(positionModifier.x, positionModifier.y);
						TweenParms toRandomCenter = new TweenParms().Prop("localPosition", randomPosition).Ease(EaseType.EaseInOutCubic);
						HOTween.To(cardView.transform, shuffleDuration, toRandomCenter);
					}

					yield return new WaitForSeconds(shuffleDuration);

					// Move back to the center, and swap depth with a random other card so one will go on top of another.
					foreach (UICardView view in views)
					{
						HOTween.To(view.transform, shuffleDuration, toCenter);

						// Each card swaps depth with one random other card, and later swaps see
						// earlier ones, so the stacking order changes by a chain of exchanges.
						IEnumerable<UICardView> otherViews = views.Where(v => v != view);
						if (otherViews.Count() > 0)
						{
							UICardView otherView = GenericEnumerationExtensions.TakeRandom(otherViews, 1, rng).First();
							int viewDepth = view.dragDropItem.widget.depth;
							int otherViewDepth = otherView.dragDropItem.widget.depth;
							view.dragDropItem.SetDepth(otherViewDepth);
							otherView.dragDropItem.SetDepth(viewDepth);
						}
					}

					// Wait for parity.
					yield return new WaitForSeconds(shuffleDuration);
				}
				// Once the rounds end, the container is repositioned so the views settle back into
				// the layout.
				location.RepositionContainer();
			}
			else if (shuffledCardCount == 1)
			{
				UICardLocation location = UIGameView.Instance.FindCardLocation(action.ShuffledCards.First().Location);
				location.RepositionContainer();
			}
		}
	}
}
